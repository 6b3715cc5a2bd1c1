// The first scene, splashScreen: the logos fade in and out in turn over a click-catching backdrop,
// then SplashScreenMenu loads the main menu through the loading menu; and the loading splash's manager,
// which that first load already asks for.
using UnityEngine;

namespace Player
{
	static class SplashScreenScene
	{
		public static void Make()
		{
			Build.Camera();
			LoadingMenuScene.SplashManager();

			GameObject menu = Build.Object("SplashScreen", null);
			Build.Box(menu, 1400f, 800f);
			SplashScreenMenu splash = menu.AddComponent<SplashScreenMenu>();
			splash.m_SplashScreens = new[]
			{
				Logo(menu, "splashscreenPublisher"),
				Logo(menu, "splashscreenDeveloper"),
				// Its art is swapped for the language's own in SplashScreenMenu.Start.
				Logo(menu, "splashscreenGameLocal"),
			};
			splash.m_FadeInTime = 1f;
			splash.m_FadeOutTime = 1f;
			splash.m_WaitTime = 2f;
			splash.m_BlackTime = 0.5f;
		}

		static Transform Logo(GameObject parent, string name)
		{
			GameObject logo = Build.Object(name, parent);
			Build.Sprite(logo, "splash/" + name);
			logo.AddComponent<SplashScreenControler>();
			return logo.transform;
		}
	}
}
