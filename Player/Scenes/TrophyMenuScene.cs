// The trophy rooms, trophyMenu and (collector's edition) CEtrophyMenu: TrophyMenu with its map
// button, title, the hover description with its progress bar, and one trophy a child of
// "trophies", named by its row of the balance sheet's trophy sheet, with the art sheets the menu
// loads for earned trophies.
using UnityEngine;

namespace Player
{
	static class TrophyMenuScene
	{
		/// <summary>
		/// Eight trophies, four to a row in Make, so they fill two full rows.
		/// </summary>
		static readonly string[] s_Trophies =
		{
			"trophyRealVilla", "trophyRealSpecials", "trophyRealGoldTimes", "trophyRealBonusDesign",
			"trophyRealDevScore", "trophyRealTime", "trophyRealBirth", "trophyRealAllTrophies",
		};

		/// <summary>
		/// Five trophies: four fill the first row and the fifth sits alone at the left of the
		/// second.
		/// </summary>
		static readonly string[] s_TrophiesCE =
		{
			"trophyCEMole", "trophyCEGhost", "trophyCECoins", "trophyCEGoldTimes", "trophyCEBonusDesign",
		};

		public static void Make()
		{
			Make(s_Trophies, "trophyGeneric_3x1");
		}

		public static void MakeCE()
		{
			Make(s_TrophiesCE, "trophyCEGeneric_3x1");
		}

		/// <summary>
		/// Both trophy rooms share this one builder; only the list of trophy names and the generic
		/// sheet's name differ.
		/// </summary>
		static void Make(string[] trophies, string generic)
		{
			Build.Camera();

			GameObject root = Build.Object("trophyMenu", null);
			Build.Sprite(root, "game/menu/trophyMenu/images/trophyMenuBg");
			GuiBehavior map = MenuParts.IconButton("trophyMapButton", root, -600f, 330f);
			MenuParts.Placed(map, -600f, 330f, true);
			Build.Text("label", Build.Object("trophyText", root, 0f, 320f));

			GameObject desc = Build.Object("trophyDesc", root, -52.5f, -541f, -5f);
			Build.Sprite(desc, "game/menu/trophyMenu/images/trophyDescBg");
			Build.Text("label", Build.Object("trophyDescTitle", desc));
			Build.Text("label", Build.Object("trophyDescWhatFor", desc));
			Build.Text("label", Build.Object("trophyDescNextUnlock", desc));
			GameObject bar = Build.Object("trophyDescBar", desc, 0f, -60f);
			Build.Sprite(bar, "game/menu/trophyMenu/images/trophyBarBg");
			Build.Sprite(Build.Object("trophyGold", bar), "game/menu/trophyMenu/images/trophyBarGold");
			Build.Text("trophyDescBarText", bar);
			TrophyDesc trophyDesc = desc.AddComponent<TrophyDesc>();
			// The three text rows of the description all get the same line length of 600.
			trophyDesc.m_TitleLineLength = 600f;
			trophyDesc.m_WhatForLineLength = 600f;
			trophyDesc.m_UnlockLineLength = 600f;
			trophyDesc.m_ProgressBg = Resources.Load<Sprite>("game/menu/trophyMenu/images/trophyDescProgressBg");
			// The bar handed over is the object that holds the gold fill and the bar's text as its
			// children.
			trophyDesc.m_Bar = bar.transform;

			MenuParts.Sheet("game/assets/common/images/trophies/" + generic, 3);
			GameObject list = Build.Object("trophies", root);
			for (int i = 0; i < trophies.Length; i++)
			{
				// Columns come from i % 4 and rows from i / 4: x is -450, -150, 150 or 450, and y
				// starts at 150 and steps down by 250, so i = 5 gives x = -150, y = -100.
				GameObject trophy = Build.Object(trophies[i], list, -450f + 300f * (i % 4), 150f - 250f * (i / 4), -1f);
				Build.Sprite(trophy, null);
				Build.Box(trophy, 120f, 120f);
				trophy.AddComponent<GuiBehavior>();
				trophy.AddComponent<TrophyAward>();
				// Each trophy's own sheet of three frames is loaded in addition to the generic
				// sheet loaded before the loop.
				MenuParts.Sheet("game/assets/common/images/trophies/" + trophies[i] + "_3x1", 3);
			}

			TrophyMenu menu = root.AddComponent<TrophyMenu>();
			Build.Set(menu, "m_ButtonsTooltip", MenuParts.Tooltip(root));
		}
	}
}
