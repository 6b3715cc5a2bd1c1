// The menu scenes from the main menu's play button on: the level map in the menu scene, the trophy
// rooms, the cutscene and cutscene selection scenes, the villa, and the collector's edition menu.
using UnityEngine;

namespace Player
{
	public static class MenuScenes
	{
		public static void Register()
		{
			// The menu scene holds the level map beside the main menu ("mainMenu", "levelMenuWorldView"
			// and "levelMenuRegionView" are LoadingMenu's names for it); the map is made first, as the
			// menu wrapper's Start reads what the map's Start sets up.
			Host.RegisterScene("menu", Menu);
			// Paywall's Exit and Unlock now load "mainMenu" by itself, not through LoadingMenu: the menu
			// scene by its old name, which opens on the main menu whatever view was last chosen.
			Host.RegisterScene("mainMenu", delegate
			{
				MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.MainMenu;
				Menu();
			});
			Host.RegisterScene("trophyMenu", TrophyMenuScene.Make);
			Host.RegisterScene("cutsceneSelectionMenu", CutsceneScenes.MakeSelection);
			Host.RegisterScene("cutsceneMenu", CutsceneScenes.MakeCutscene);
			Host.RegisterScene("villaMenu", VillaScene.Make);
			Host.RegisterScene("CEMenu", CEMenuScene.Make);
			Host.RegisterScene("CEtrophyMenu", TrophyMenuScene.MakeCE);
			Host.RegisterScene("cutsceneSelectionMenuCE", CutsceneScenes.MakeSelectionCE);
		}

		static void Menu()
		{
			LevelMenu map = LevelMapScene.Make();
			MenuScene.Make();
			LevelMapScene.Join(map, Object.FindObjectOfType<MenuWrapper>());
		}
	}
}
