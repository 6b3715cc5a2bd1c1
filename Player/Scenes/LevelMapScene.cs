// The level map that the menu scene holds beside the main menu (LevelMenu, with LevelMenuView): the
// top buttons to the main menu, back, cutscenes, villa, trophies and guide, the play and region
// buttons, the level info, region info and tooltip panels, the villa money summary, the guide,
// the tutorial bubble, and the five regions, each with its button on the world map, its minimap,
// its map, its memorial and its level nodes. Region and top buttons take polygon colliders, which
// LevelMenu switches as the map shows and hides; level nodes, Back and Play, shown only in a region's
// view, take box colliders, as the special region show turns polygon colliders back on only where active.
using UnityEngine;

namespace Player
{
	static class LevelMapScene
	{
		/// <summary>A region: its name in the scene, where its button sits on the world map, its levels
		/// in order (the last is its special level) and its ambient sound.</summary>
		class RegionLayout
		{
			public string Name;
			public float X, Y;
			public string[] Levels;
			public string Ambient;
		}

		static readonly RegionLayout[] s_Regions =
		{
			new RegionLayout { Name = "A", X = -420f, Y = 150f, Levels = Ids("a", 8), Ambient = "amb_forest" },
			new RegionLayout { Name = "B", X = -120f, Y = 210f, Levels = Ids("b", 11), Ambient = "amb_beach" },
			new RegionLayout { Name = "C", X = 200f, Y = 160f, Levels = Ids("c", 11), Ambient = "amb_jungle" },
			new RegionLayout { Name = "D", X = -250f, Y = -150f, Levels = Ids("d", 12), Ambient = "amb_mountain" },
			new RegionLayout { Name = "E", X = 250f, Y = -150f, Levels = Ids("e", 10), Ambient = "amb_lagoon" },
		};

		static string[] Ids(string region, int count)
		{
			string[] ids = new string[count];
			for (int i = 0; i < count; i++) ids[i] = region + (i + 1).ToString("00");
			return ids;
		}

		/// <summary>Makes the level map and returns its controller. It is made before the menu wrapper, whose
		/// Start looks up the chosen level's region, which LevelMenu.Start has to have set up first.</summary>
		public static LevelMenu Make()
		{
			GameObject root = Build.Object("LevelMenu", null);
			root.tag = "LevelMenu";
			LevelMenu menu = root.AddComponent<LevelMenu>();
			LevelMenuView view = root.GetComponent<LevelMenuView>();

			Build.Set(view, "m_MainMenuButton", Top("levelMainMenuButton", root, -600f, 330f));
			Build.Set(view, "m_BackButton", Top("levelBackButton", root, -600f, 330f, false));
			Build.Set(view, "m_CutscenesButton", Top("levelCutscenesButton", root, 300f, 330f));
			Build.Set(view, "m_VillaButton", Top("levelVillaButton", root, 400f, 330f));
			Build.Set(view, "m_TrophyButton", Top("levelTrophiesButton", root, 500f, 330f));
			Build.Set(view, "m_GuideButton", Top("levelGuideButton", root, 600f, 330f));
			Build.Set(view, "m_PlayButton", Top("levelPlayButton", root, 580f, -320f, false));
			Build.Set(view, "m_SelectRegionButton", Top("levelSelectRegionButton", root, 580f, -230f));

			LevelInfo info = MenuParts.LevelInfoPanel(root);
			MenuParts.Placed(info, 0f, -250f);
			Build.Set(view, "m_LevelInfo", info);
			Build.Set(view, "m_ButtonTooltip", MenuParts.Tooltip(root));
			Build.Set(view, "m_RegionInfo", RegionInfoPanel(root));
			// Beside the view, not under it: LevelMenu switches every polygon collider under the view.
			Build.Set(view, "m_GuideMenu", MenuParts.Guide(null));
			Build.Set(view, "m_VillaSummary", MenuParts.VillaSummary(root, "villaSummary", -560f, -320f).gameObject);

			GameObject blur = Build.Object("mapBlur", root, 0f, 0f, 1f);
			Build.Sprite(blur, "game/menu/levelMenu/images/mapBlur");
			blur.SetActive(false);
			Build.Set(view, "m_Blur", blur);
			Build.Set(view, "m_levelIndicator", MenuParts.Indicator(root));

			GameObject particles = Build.Object("levelUnlockParticles", null);
			particles.AddComponent<ParticleSystem>();
			particles.AddComponent<LevelUnlockParticles>();
			Build.Set(view, "m_UnlockParticlesPrefab", Host.Prefab(particles));

			Region[] regions = new Region[s_Regions.Length];
			for (int i = 0; i < s_Regions.Length; i++) regions[i] = MakeRegion(s_Regions[i], root);
			Build.Set(view, "m_Regions", regions);

			// Under the view: LevelMenu keeps the colliders named "tutorial" on while the guide is open.
			Tutorial tutorial = MenuParts.Tutorial(root);
			tutorial.gameObject.SetActive(false);
			Build.Set(menu, "m_Tutorial", tutorial);
			Build.Set(menu, "m_ConfirmMenuPrefab", MenuDialogs.ConfirmMenu());
			return menu;
		}

		/// <summary>Links the level map and the menu wrapper to each other.</summary>
		public static void Join(LevelMenu menu, MenuWrapper wrapper)
		{
			Build.Set(wrapper, "m_LevelMenu", menu);
			Build.Set(menu, "m_MenuWrapper", wrapper);
		}

		/// <summary>A button of the map's own: its polygon collider is off while the map is hidden
		/// (LevelMenu.EnablePolygonInput), so that it takes no click meant for the main menu. Back and
		/// Play, inactive whenever the map hides, take a box.</summary>
		internal static GuiBehavior Top(string name, GameObject parent, float x, float y, bool polygon = true)
		{
			GuiBehavior button = MenuParts.IconButton(name, parent, x, y, polygon: polygon);
			MenuParts.Placed(button, x, y, true);
			return button;
		}

		static RegionInfo RegionInfoPanel(GameObject parent)
		{
			GameObject go = Build.Object("regionInfo", parent, 0f, 0f, -3f);
			Build.Sprite(go, "game/menu/levelMenu/images/regionInfoBg");
			RegionInfo info = go.AddComponent<RegionInfo>();
			Build.Set(info, "m_Title", Build.Text("regionInfoTitle", go, 0f, 20f));
			Build.Set(info, "m_LevelsInfoLabel", Build.Text("regionInfoLevels", go, 0f, -20f));
			MenuParts.Placed(go, 0f, 0f);
			return info;
		}

		static Region MakeRegion(RegionLayout layout, GameObject parent)
		{
			GameObject go = Build.Object(layout.Name, parent);
			Region region = go.AddComponent<Region>();

			GameObject minimap = Build.Object("minimap", go, layout.X, layout.Y, 2f);
			Build.Sprite(minimap, "game/menu/levelMenu/images/minimap" + layout.Name);

			RegionButton button = MenuParts.IconButton<RegionButton>("regionButton", go, layout.X, layout.Y, 220f, 160f, true);
			GameObject number = Build.Object("levelNumber", button.gameObject, 80f, 60f, -0.1f);
			Build.Sprite(number, "game/menu/levelMenu/images/regionExclamation");
			Build.Set(button, "m_LevelNumber", number);
			Build.Set(button, "m_Region", region);

			// The region's own map, shown behind its level nodes in the region view.
			GameObject map = Build.Object("map", go, 0f, 0f, -1.5f);
			Build.Sprite(map, "game/menu/levelMenu/images/map" + layout.Name);
			map.SetActive(false);

			GameObject memorial = Build.Object("memorial" + layout.Name, go, layout.X + 90f, layout.Y - 60f, 1f);
			Build.Sprite(memorial, "game/menu/levelMenu/images/memorial" + layout.Name);
			Build.Object("particleSpot", memorial, 0f, 30f);

			GameObject group = Build.Object("levels", go);
			LevelButton[] levels = new LevelButton[layout.Levels.Length];
			for (int i = 0; i < levels.Length; i++)
			{
				// Nodes run left to right across the map in a wave, inside the 4:3 width.
				float x = -470f + 940f * i / (levels.Length - 1);
				float y = (i % 2 == 0 ? -60f : 60f) + (i == levels.Length - 1 ? 180f : 0f);
				levels[i] = MenuParts.LevelButton<LevelButton>(layout.Levels[i], group, x, y);
			}
			group.SetActive(false);

			Build.Set(region, "m_LangNameKey", "region" + layout.Name);
			Build.Set(region, "m_RegionButton", button);
			Build.Set(region, "m_Minimap", minimap);
			Build.Set(region, "m_Map", map);
			Build.Set(region, "m_Memorial", memorial);
			Build.Set(region, "m_LevelButtonGroup", group);
			Build.Set(region, "m_FirstLevel", levels[0]);
			Build.Set(region, "m_LastLevel", levels[levels.Length - 2]);
			Build.Set(region, "m_AudioAmbientName", layout.Ambient);
			return region;
		}
	}
}
