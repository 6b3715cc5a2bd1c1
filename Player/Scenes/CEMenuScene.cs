// The collector's edition level menu, CEMenu: LevelMenuCE (with LevelMenuCEView) and its buttons
// to the main menu, cutscenes, villa, trophies and guide, the play button, the level info panel
// and tooltip, the notice shown while the extras are locked, the guide, the level indicator, and
// the bonus chapter's level nodes (x01 to x08, then the special x09).
using UnityEngine;

namespace Player
{
	static class CEMenuScene
	{
		const int Levels = 9;

		public static void Make()
		{
			Build.Camera();

			GameObject root = Build.Object("CELevelMenu", null);
			root.tag = "LevelMenu";
			Build.Sprite(Build.Object("CEMap", root, 0f, 0f, 2f), "game/menu/levelMenu/images/mapX");
			LevelMenuCE menu = root.AddComponent<LevelMenuCE>();
			LevelMenuCEView view = root.GetComponent<LevelMenuCEView>();

			Build.Set(view, "m_MainMenuButton", LevelMapScene.Top("levelMainMenuButton", root, -600f, 330f));
			Build.Set(view, "m_CutscenesButton", LevelMapScene.Top("levelCutscenesButton", root, 300f, 330f));
			Build.Set(view, "m_VillaButton", LevelMapScene.Top("levelVillaButton", root, 400f, 330f));
			Build.Set(view, "m_TrophyButton", LevelMapScene.Top("levelTrophiesButton", root, 500f, 330f));
			Build.Set(view, "m_GuideButton", LevelMapScene.Top("levelGuideButton", root, 600f, 330f));
			Build.Set(view, "m_PlayButton", LevelMapScene.Top("levelPlayButton", root, 580f, -320f));
			Build.Set(view, "m_LevelInfo", MenuParts.LevelInfoPanel(root));
			Build.Set(view, "m_ButtonTooltip", MenuParts.Tooltip(root));

			GameObject locked = Build.Object("CEExtrasLockedInfo", root, 0f, 0f, -3f);
			Build.Sprite(locked, "game/menu/levelMenu/images/CEExtrasLockedBg");
			Build.Text("CEExtrasLockedText", locked);
			Build.Set(view, "m_ExtrasLockedInfo", locked);

			GameObject group = Build.Object("levels", root);
			LevelButtonCE[] levels = new LevelButtonCE[Levels];
			for (int i = 0; i < Levels; i++)
			{
				float x = -500f + 1000f * i / (Levels - 1);
				float y = (i % 2 == 0 ? -60f : 60f) + (i == Levels - 1 ? 180f : 0f);
				levels[i] = MenuParts.LevelButton<LevelButtonCE>("x" + (i + 1).ToString("00"), group, x, y);
			}
			Build.Set(view, "m_LevelButtons", levels);
			Build.Set(view, "m_GuideMenu", MenuParts.Guide(root));
			Build.Set(view, "m_levelIndicator", MenuParts.Indicator(root));

			Build.Set(menu, "m_ConfirmMenuPrefab", MenuDialogs.ConfirmMenu());
			Build.Set(menu, "m_AmbienName", "amb_lagoon");
		}
	}
}
