// The loadingMenu scene: the loading text and bar that LoadingMenu fills while the scene it was
// asked for (LoadingMenu.LevelToLoad) loads.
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
	}
}
