// Stand-in for the game engine: not the engine itself. A desktop window of 1280x720 on a 1920x1080
// display at first; SetResolution changes the window at once, and the next run starts in the mode
// last set, kept in PlayerPrefs as the engine keeps it.
namespace UnityEngine
{
	public static class Screen
	{
		static readonly Resolution s_Desktop = new Resolution { width = 1920, height = 1080 };

		static Screen() { Reset(); }

		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get { return ScreenOrientation.LandscapeLeft; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// <summary>The display's modes, smallest first.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1024, height = 768 },
					new Resolution { width = 1280, height = 720 },
					new Resolution { width = 1280, height = 800 },
					new Resolution { width = 1366, height = 768 },
					new Resolution { width = 1440, height = 900 },
					new Resolution { width = 1600, height = 900 },
					new Resolution { width = 1680, height = 1050 },
					s_Desktop,
				};
			}
		}

		/// <summary>In a window, the display's own mode; full screen, the mode the game set.</summary>
		public static Resolution currentResolution
		{
			get { return fullScreen ? new Resolution { width = width, height = height } : s_Desktop; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			PlayerPrefs.SetInt("screen.width", width);
			PlayerPrefs.SetInt("screen.height", height);
			PlayerPrefs.SetInt("screen.fullscreen", fullscreen ? 1 : 0);
		}

		/// <summary>The mode the last run set (a 1280x720 window the first time), for the host at a start.</summary>
		internal static void Reset()
		{
			width = PlayerPrefs.GetInt("screen.width", 1280);
			height = PlayerPrefs.GetInt("screen.height", 720);
			fullScreen = PlayerPrefs.GetInt("screen.fullscreen", 0) == 1;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		LandscapeRight = 4,
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
