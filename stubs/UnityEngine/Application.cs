// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// GAME_DATA_PATH points the data folder elsewhere, for the start and the tests.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".portable-game");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
