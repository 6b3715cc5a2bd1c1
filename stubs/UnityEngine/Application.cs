// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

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

		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) { Host.RequestLoad(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Host.RequestLoadAsync(name); }

		/// <summary>Ends the run at the end of this frame: OnApplicationQuit goes to every object, the
		/// prefs are saved, and the host stops stepping frames.</summary>
		public static void Quit() { Host.RequestQuit(); }

		public static bool HasProLicense() { return false; }

		/// <summary>Nothing is drawn, so a screenshot writes nothing.</summary>
		public static void CaptureScreenshot(string filename) {}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}
}
