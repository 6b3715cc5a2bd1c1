/*
 * Top-level client contract: it is set up by one of two Initialize overloads, the second adding a
 * language id, each returning a bool, and takes Update, Pause and Resume calls. Drawing is
 * bracketed by BeginScene and EndScene, panels come from CreateDashboard and CreateMoreGames as
 * IUI, and the properties expose the newsletter, tell-a-friend, rating, reporting, store and
 * store-info services.
 */
using System;


namespace EvneNor.Bridge.API.Internal
{
	public interface IClient : IDisposable
	{
		bool Initialize (IUnityRenderer renderer, string gameId, string dataDir, string cacheDir, string assetsDir);
		bool Initialize (IUnityRenderer renderer, string gameId, string langId, string dataDir, string cacheDir, string assetsDir);
		void Update ();
		void Pause ();
		void Resume ();
		
		void BeginScene ();
		void EndScene ();
		
		IUI CreateDashboard ();
		IUI CreateMoreGames ();

		ISubscription Newsletter { get; }
		ISubscription TellAFriend { get; }
		IRating Rating { get; }
		IReporting Reporting { get; }
		IStore Store { get; }
		IStoreInfo StoreInfo { get; }
	}
}
