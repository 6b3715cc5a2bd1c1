// Stand-in for the game engine: not the engine itself. There is no social platform: the local user
// is signed out and signing in fails; the platform's screens show nothing.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser s_LocalUser = new SignedOutUser();

		public static ILocalUser localUser { get { return s_LocalUser; } }

		public static void ShowAchievementsUI() {}
		public static void ShowLeaderboardUI() {}

		sealed class SignedOutUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }
			public string userName { get { return ""; } }
			public string id { get { return "0"; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		bool underage { get; }
		string userName { get; }
		string id { get; }
	}
}
