// The cutscene scenes. cutsceneMenu: CutsceneMenu with its letterbox bars, curtain, big text, label,
// caption (the subtitles) and skip button, the picture objects that the cutscene sheet's actions
// name ("cutsceneObj" and a number), and the frames of every cutscene, which the menu loads by
// folder. cutsceneSelectionMenu and (collector's edition) cutsceneSelectionMenuCE: the map button
// and a replay button for each cutscene ("play" and its name) with its preview picture.
using UnityEngine;

namespace Player
{
	static class CutsceneScenes
	{
		/// <summary>The cutscenes and how many frames each has under game/assets/cutscenes/.</summary>
		static readonly string[] s_Cutscenes = { "CutIntro", "CutOne", "CutTwo", "CutThree", "CutFour", "CutOutro", "CutCEIntro", "CutCEOutro" };
		const int FramesPerCutscene = 3;
		const int PictureObjects = 2;

		/// <summary>The replay buttons of the two selection menus.</summary>
		static readonly string[] s_Replays = { "CutIntro", "CutOne", "CutTwo", "CutThree", "CutFour", "CutOutro" };
		static readonly string[] s_ReplaysCE = { "CutCEIntro", "CutCEOutro" };

		public static void MakeCutscene()
		{
			Build.Camera();

			GameObject root = Build.Object("cutsceneMenu", null);
			for (int i = 1; i <= PictureObjects; i++)
				Build.Sprite(Build.Object("cutsceneObj" + i, null, 0f, 0f, 5f - i), null);
			foreach (string cutscene in s_Cutscenes)
				MenuParts.Sheet("game/assets/cutscenes/" + cutscene, FramesPerCutscene);

			Build.Sprite(Build.Object("cutsceneUp", root, 0f, 330f, -1f), "game/menu/cutsceneMenu/images/cutsceneBar");
			Build.Sprite(Build.Object("cutsceneDown", root, 0f, -330f, -1f), "game/menu/cutsceneMenu/images/cutsceneBar");
			Build.Sprite(Build.Object("cutsceneCurtain", root, 0f, 0f, -2f), "game/menu/cutsceneMenu/images/cutsceneCurtain");
			Build.Text("cutsceneBigText", root, 0f, 0f);
			Build.Text("cutsceneLabel", root, 0f, 100f);
			Build.Text("cutsceneCaption", root, 0f, -330f);
			GuiBehavior skip = MenuParts.IconButton("cutsceneSkipButton", root, 560f, -330f, 160f, 50f);
			Build.Text("label", skip.gameObject);
			MenuParts.Placed(skip, 560f, -330f, true);
			root.AddComponent<CutsceneMenu>();
		}

		public static void MakeSelection()
		{
			MakeSelection(s_Replays, false);
		}

		public static void MakeSelectionCE()
		{
			MakeSelection(s_ReplaysCE, true);
		}

		static void MakeSelection(string[] cutscenes, bool ce)
		{
			Build.Camera();

			GameObject root = Build.Object("cutsceneSelectionMenu", null);
			Build.Sprite(root, "game/menu/cutsceneSelectionMenu/images/cutsceneSelectionBg");
			GuiBehavior map = MenuParts.IconButton("cutMapButton", root, -600f, 330f);
			MenuParts.Placed(map, -600f, 330f, true);
			GameObject buttons = Build.Object("playButtons", root);
			for (int i = 0; i < cutscenes.Length; i++)
			{
				CutsceneSelectionButton play = MenuParts.IconButton<CutsceneSelectionButton>("play" + cutscenes[i], buttons, -400f + 400f * (i % 3), 120f - 250f * (i / 3), 300f, 180f);
				Build.Sprite(Build.Object("preview", play.gameObject, 0f, 0f, -0.1f), "game/menu/cutsceneSelectionMenu/images/preview" + cutscenes[i]);
			}

			CutsceneSelectionMenu menu = root.AddComponent<CutsceneSelectionMenu>();
			Build.Set(menu, "m_MenuTitleLabel", Build.Text("cutsceneSelectionTitle", root, 0f, 320f));
			Build.Set(menu, "m_ButtonsTooltip", MenuParts.Tooltip(root));
			Build.Set(menu, "CEMenu", ce);
		}
	}
}
