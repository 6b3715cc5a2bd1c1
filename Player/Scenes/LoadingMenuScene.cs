// The loadingMenu scene: the loading text and bar that LoadingMenu fills while the scene it was
// asked for (LoadingMenu.LevelToLoad) loads; and the loading splash shown before it.
using UnityEngine;

namespace Player
{
	static class LoadingMenuScene
	{
		public static void Make()
		{
			Build.Camera();

			GameObject menu = Build.Object("LoadingMenu", null);
			menu.AddComponent<LoadingMenu>();
			Build.Sprite(Build.Object("loadingBackground", menu), null);
			Build.Text("loadingText", menu, 0f, -250f);
			GameObject bar = Build.Object("loadingBar", menu, 0f, -300f);
			Build.Sprite(bar, "gui/loadingBar");
			bar.AddComponent<GuiProgressbar>().m_Width = 400f;
		}

		/// <summary>The loading splash's manager with its prefab (the splash picture and its loading text),
		/// which LoadingMenu.LoadScene shows over the scene it leaves. It is made in the first scene, where
		/// LoadScene first asks for it, and kept across loads, as the managers are.</summary>
		public static void SplashManager()
		{
			GameObject splash = Build.Object("PreLoadingSplash", null, 0f, 0f, -50f);
			Build.Sprite(splash, null);
			Build.Text("loadingText", splash, 0f, -250f);
			splash.AddComponent<PreLoadingSplash>();

			PreLoadingSplashManager manager = Build.Object("PreLoadingSplashManager", null).AddComponent<PreLoadingSplashManager>();
			manager.m_LoadingSplashPrefab = Host.Prefab(splash);
		}
	}
}
