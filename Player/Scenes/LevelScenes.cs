// The levels: each is a scene the scripts load by its id. A level's builder makes what its scene
// held: the cameras and managers, GameWorld, the in-game menu with its parts as prefabs, the walk
// graph of fields and the objects standing on them. The rows the scripts read for it ship in
// Game/Resources (config/levelManager, config/balanceManager, config/animationManager and
// the language sheet).
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class LevelScenes
	{
		/// <summary>What one level's scene holds beyond the parts every level shares.</summary>
		public class Layout
		{
			public string Id;
			public float[][] Fields;        // x, y of each field
			public int[][] Neighbors;       // each field's neighbours, by index; the first is NORTH
			public List<Placed> Objects = new List<Placed>();
			public System.Action<Dictionary<string, GameObject>> Link;   // once all are placed: what refers to what, by name
			public System.Type FieldType;   // the fields' script when not Field (a thief's level clicks FieldThiefMode)
		}

		/// <summary>An object on a field: its kind of script, its name in the scene, its balance row and its frame.</summary>
		public class Placed
		{
			public string Kind;             // Obstacle, Stand, Van, WorkerStand
			public string Name;
			public string BalanceID;
			public int Field;
			public int Frame;
			public string Generates;        // a stand: the name of the resource object it regrows
			public System.Func<GameObject, ObjectBase> Make;   // any other kind: adds its script and parts
			public float Dx, Dy, Z;         // where it stands from its field's middle; the lower z in front
		}

		internal static Placed At(string kind, string name, string balanceID, int field, int frame = 0, System.Func<GameObject, ObjectBase> make = null, string generates = null)
		{
			return new Placed { Kind = kind, Name = name, BalanceID = balanceID, Field = field, Frame = frame, Make = make, Generates = generates };
		}

		/// <summary>A flowerbed (a01's pot, e09's beds): planted with a flower it grows as that plant type.</summary>
		internal static Placed Bed(string name, int field)
		{
			return At("Plant", name, "flowerPlant", field, 0, go => go.AddComponent<Plant>());
		}

		/// <summary>The resource a stand regrows: on the stand's own field, in front of it.</summary>
		internal static Placed Regrown(string name, string balanceID, int field)
		{
			return new Placed { Kind = "Obstacle", Name = name, BalanceID = balanceID, Field = field, Dy = 30f, Z = -1f };
		}

		/// <summary>The first level: the van with its worker, resources to pick up, weeds in the way, a tool
		/// stand that regrows tools, a worker stand, a stump that takes two workers, the pot that the bonus
		/// design asks to be planted, a coin and the mole spawner; named as a01's tutorial looks them up.</summary>
		public static readonly Layout A01 = new Layout
		{
			Id = "a01",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -300f, -100f },
				new[] { -100f, -200f }, new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -300f, 0f },
				new[] { -300f, 100f }, new[] { 0f, -300f }, new[] { -200f, -100f }, new[] { 0f, -100f },
				new[] { -200f, 0f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 3 }, new[] { 1, 4, 9 }, new[] { 1, 7, 10 },
				new[] { 2, 5, 10 }, new[] { 4, 6, 9, 11 }, new[] { 5 }, new[] { 3, 8, 12 },
				new[] { 7 }, new[] { 5, 2 }, new[] { 3, 4 }, new[] { 5 },
				new[] { 7 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Obstacle", "toolRes", "toolRes", 2),
				At("Obstacle", "seedRes (1)", "seedRes", 3),
				At("Obstacle", "Weed2", "Weed", 4),
				At("Obstacle", "Weed3 (1)", "Weed", 7),
				At("Obstacle", "seedRes", "seedRes", 8),
				At("Stand", "toolResStand", "ToolStand", 6, generates: "toolResStandRes"),
				Regrown("toolResStandRes", "toolResStand", 6),
				At("WorkerStand", "WorkerStand", "WorkerStand", 9),
				At("Obstacle", "Stump", "Stump", 10),
				Bed("PotAPlant1", 11),
				// East of Weed3 (1), clear of the bonus column at 4:3.
				At("Coin", "Coin (1)", "Coin", 12, 0, CoinObject),
			},
			Link = placed => HazardLevels.Moles(200f, 0f, 200f, 100f),
		};

		/// <summary>The trophies the scripts award.</summary>
		static readonly string[] Trophies =
		{
			"trophyCEBonusDesign", "trophyCEChalNicole", "trophyCECoins", "trophyCEDevScore", "trophyCEGardenProtectorA",
			"trophyCEGardenProtectorB", "trophyCEGhost", "trophyCEGoldTimes", "trophyCEInfiltrate", "trophyCEMole",
			"trophyCEPirahnas", "trophyCEX09", "trophyRealA01", "trophyRealA06", "trophyRealAll8Bonuses", "trophyRealAllTrophies",
			"trophyRealAltar", "trophyRealAnimalFrenzy", "trophyRealAnimals", "trophyRealB10", "trophyRealBalloons",
			"trophyRealBirth", "trophyRealBonusDesign", "trophyRealBonusUsed", "trophyRealBuildings", "trophyRealBuoys",
			"trophyRealBurglars", "trophyRealC10", "trophyRealChalFailDefend", "trophyRealChalFailMole", "trophyRealChalNoWater",
			"trophyRealChalSecurity", "trophyRealChalWasp", "trophyRealChestsA", "trophyRealChestsB", "trophyRealChestsC",
			"trophyRealChestsD", "trophyRealChestsE", "trophyRealCoinFrenzy", "trophyRealCoins", "trophyRealD10",
			"trophyRealDevScore", "trophyRealDiver", "trophyRealE09", "trophyRealExpertDiff", "trophyRealExpertHunter",
			"trophyRealGlider", "trophyRealGoldTimes", "trophyRealHeli", "trophyRealHunt", "trophyRealMole", "trophyRealPier",
			"trophyRealPlants", "trophyRealPuzzleB05", "trophyRealPuzzleC10", "trophyRealResources", "trophyRealRubbles",
			"trophyRealSaveFriends", "trophyRealSpecials", "trophyRealStoryA04", "trophyRealStoryA05", "trophyRealStoryB02",
			"trophyRealStoryB08", "trophyRealStoryC02", "trophyRealStoryC09", "trophyRealSucker", "trophyRealSupplier",
			"trophyRealSwitches", "trophyRealTrader", "trophyRealUpgrades", "trophyRealVan", "trophyRealVilla", "trophyRealWasp",
			"trophyRealWatering", "trophyRealWolfes", "trophyRealWorkbench", "trophyRealWorkerStand",
		};

		/// <summary>The levels of the map whose rows ask for a01's first two goals (two weeds and a tool
		/// stand) and name its bonus design, and that no other builder makes: each is made with a01's
		/// layout under its own id, without the tutorial steps of its own id.</summary>
		static readonly string[] LikeA01 =
		{
			"a02", "a03", "a08", "b05", "b07", "b08", "b09", "b11", "c03", "c04", "c07", "c08", "c09", "c11",
			"d02", "d04", "d05", "d06", "d07", "d08", "d09", "d10", "d12", "e02", "e04", "e05", "e06", "e07",
			"e08", "e10", "x02", "x03", "x04", "x05", "x06", "x07", "x08", "x09",
		};

		public static void Register()
		{
			Register(A01);
			foreach (string id in LikeA01) Host.RegisterScene(id, () => { Make(A01); new GameObject("LevelStartUntutored").AddComponent<Untutored>(); });
		}

		public static void Register(Layout layout)
		{
			Host.RegisterScene(layout.Id, () => Make(layout));
		}

		// ---- the level ----

		static void Make(Layout layout)
		{
			new GameObject("LevelStart").AddComponent<ProfileGuard>();

			// Each trophy's picture is a sheet of three, one for each level of the trophy.
			foreach (string trophy in Trophies)
			{
				string sheet = "game/assets/common/images/trophies/" + trophy + "_3x1";
				for (int level = 1; level <= 3; level++)
					Host.RegisterAsset(sheet + "/" + level, Resources.Load<Sprite>(sheet + "_" + level));
			}

			Build.Camera(-1000f);
			Build.Camera(-1000f, "GuiCamera", "GuiCamera");

			// The testers' tools: the console that shows logged errors, and the QA tools kept from scene to scene.
			Build.Object("DebugConsole").AddComponent<DebugConsole>();
			QAScenes.Tools();

			// The background spans the view: GameWorld takes the world's bounds from it.
			Sprite("background", null, 0f, 0f, 100f).transform.localScale = new Vector3(2f * Build.ViewHalfHeight * 16f / 9f, 2f * Build.ViewHalfHeight, 100f) / 100f;

			Build.Object("ResourceManager").AddComponent<ResourceManager>();
			Build.Object("ChainManager").AddComponent<ChainManager>();
			Build.Object("PathfindingManager").AddComponent<PathfindingManager>();
			Build.Object("SortedRaycastManager").AddComponent<SortedRaycastManager>();

			// The menu starts before GameWorld, which hands the clock its time in its own Start.
			GameObject menu = Build.Object("IngameMenu", null, 0f, 0f, -50f);
			menu.tag = "IngameMenu";
			IngameMenuParts(menu.AddComponent<IngameMenu>());

			GameObject world = Build.Object("GameWorld");
			world.AddComponent<GameWorld>();
			Build.Set(world.GetComponent<GameWorld>(), "m_AllResources", new List<Obstacle>());

			Field[] fields = new Field[layout.Fields.Length];
			GameObject walk = Build.Object("fields");
			for (int i = 0; i < fields.Length; i++)
				fields[i] = (Field)Build.Object("field" + i, walk, layout.Fields[i][0], layout.Fields[i][1]).AddComponent(layout.FieldType ?? typeof(Field));
			for (int i = 0; i < fields.Length; i++)
			{
				Field[] neighbors = new Field[layout.Neighbors[i].Length];
				for (int n = 0; n < neighbors.Length; n++) neighbors[n] = fields[layout.Neighbors[i][n]];
				fields[i].Neighbors = neighbors;
			}

			Dictionary<string, GameObject> placed = new Dictionary<string, GameObject>();
			foreach (Placed p in layout.Objects)
				placed[p.Name] = Place(p, fields[p.Field]);
			foreach (Placed p in layout.Objects)
				if (p.Generates != null) Build.Set(placed[p.Name].GetComponent<Stand>(), "m_GeneratedResource", placed[p.Generates]);
			if (layout.Link != null) layout.Link(placed);

			// Restores the level as the player left it, when its state was saved (GameStateManager).
			Build.Object("GameStateInitializer").AddComponent<GameStateInitializer>();
		}

		static GameObject Place(Placed p, Field field)
		{
			Vector3 at = field.transform.position;
			GameObject go = Sprite(p.Name, null, at.x + p.Dx, at.y + p.Dy, p.Z);
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(60f, 60f);
			go.AddComponent<LevelObject>().BalanceID = p.BalanceID;
			Build.Set(go.GetComponent<FrameAssist>(), "m_Frame", p.Frame);
			ObjectBase obj;
			switch (p.Kind)
			{
				case "Van":
					Van van = go.AddComponent<Van>();
					go.AddComponent<HomeObject>().m_HeadPrefabs = Heads("worker");
					van.m_UpgradeIcon = Icon("upgradeIcon", go);
					van.m_VanIndicator = VanHint(go);
					van.m_spawnPrefabs = new Object[] { Helper<Worker>("worker", "worker") };
					obj = van;
					break;
				case "Stand":
					obj = StandParts(go, go.AddComponent<Stand>());
					break;
				case "WorkerStand":
					WorkerStand home = go.AddComponent<WorkerStand>();
					go.AddComponent<HomeObject>().m_HeadPrefabs = Heads("worker");
					home.m_BuildIcon = Icon("buildIcon", go);
					home.m_UpgradeIcon = Icon("upgradeIcon", go);
					home.m_spawnPrefab = Helper<Worker>("worker", "worker");
					obj = home;
					break;
				default:
					obj = p.Make != null ? p.Make(go) : go.AddComponent<Obstacle>();
					break;
			}
			obj.m_ParentField = field;
			return go;
		}

		/// <summary>A player's creature as its home's prefab: the given script and balance row, and the
		/// icon of what it carries.</summary>
		internal static GameObject Helper<T>(string name, string creatureID) where T : CreatureBase
		{
			GameObject guy = Sprite(name, null, 0f, 0f, -5f);
			guy.AddComponent<Creature>().BalanceID = creatureID;
			T helper = guy.AddComponent<T>();
			helper.IsPlayerCreature = true;
			helper.m_CarryIcon = Sprite("carryIcon", guy, 0f, 40f, 0f);
			return Host.Prefab(guy);
		}

		/// <summary>A stand that houses helpers: built (frame 1) it has one from the start.</summary>
		internal static T Creaturestand<T>(GameObject go, GameObject helper) where T : Creaturestand
		{
			go.AddComponent<HomeObject>().m_HeadPrefabs = new List<HomeHead>();
			T stand = go.AddComponent<T>();
			stand.m_BuildIcon = Icon("buildIcon", go);
			stand.m_spawnPrefab = helper;
			return stand;
		}

		/// <summary>The head a home shows for its creature of that kind.</summary>
		internal static List<HomeHead> Heads(string creature)
		{
			return new List<HomeHead> { new HomeHead(creature, Host.Prefab(Sprite(creature + "Head", null, 0f, 0f, 0f))) };
		}

		/// <summary>A stand's build and upgrade icons, and the placeholder its worker is made from.</summary>
		internal static T StandParts<T>(GameObject go, T stand) where T : Stand
		{
			stand.m_BuildIcon = Icon("buildIcon", go);
			stand.m_UpgradeIcon = Icon("upgradeIcon", go);
			GameObject standWorker = Sprite("standWorker", null, 0f, 0f, 0f);
			standWorker.AddComponent<Animator>();
			Build.Object("standWorkerDummy", go, 30f, 0f, -1f).AddComponent<standWorkerDummy>().standWorkerPrefab = Host.Prefab(standWorker);
			return stand;
		}

		internal static GameObject Icon(string name, GameObject parent)
		{
			return Sprite(name, parent, 0f, 50f, -1f);
		}

		/// <summary>The van's pulsing hint: a white van in the frame of the van's level over it, and a
		/// circle behind it.</summary>
		internal static GameObject VanHint(GameObject van)
		{
			GameObject hint = Build.Object("vanIndicator", van);
			VanIndicator v = hint.AddComponent<VanIndicator>();
			v.m_VanWhite = Sprite("vanWhite", hint, 0f, 0f, 0f);
			v.m_WhiteOffset = new Vector3(0f, 0f, -1f);
			v.m_VanCircle = Sprite("vanCircle", hint, 0f, 0f, 0f);
			v.m_CircleOffset = new Vector3(0f, 0f, 1f);
			return hint;
		}

		// ---- the in-game menu ----

		static void IngameMenuParts(IngameMenu menu)
		{
			menu.m_ResourceImage = ResourceImagePrefab();
			menu.m_CostTooltipPrefab = CostTooltipPrefab();
			menu.m_GoalTooltipPrefab = GoalTooltipPrefab();
			menu.m_IndicatorPrefab = Host.Prefab(Sprite("indicator", null, 0f, 0f, 0f).AddComponent<Indicator>().gameObject);
			menu.m_ChoiceMenuPrefab = ChoiceMenuPrefab();
			menu.m_GoalPrefab = GoalPrefab();
			menu.m_GoalBonusPrefab = GoalBonusPrefab();
			menu.m_ClockPrefab = ClockPrefab();
			menu.m_ScorePrefab = ScorePrefab();
			menu.m_BriefingMenuPrefab = BriefingMenuPrefab();
			menu.m_DialogueMenuPrefab = DialogueMenuPrefab();
			menu.m_SummaryMenuPrefab = SummaryMenuPrefab();
			menu.m_IngameSubtitlesPrefab = SubtitlesPrefab();
			menu.m_MenuButtonPrefab = MenuButtonPrefab();
			// The guide and its button, as the level map has them; IngameMenu makes them in the CE build.
			menu.m_GuideMenuPrefab = Host.Prefab(MenuParts.Guide(null).gameObject);
			menu.m_GuideButtonPrefab = Host.Prefab(MenuParts.Placed(MenuParts.IconButton("levelGuideButton", null, 500f, 340f), 500f, 340f, true).gameObject);
			menu.m_TutorialPrefab = TutorialPrefab();
			menu.m_BonusMenuPrefab = BonusMenuPrefab();
			menu.m_TrophyPrefab = TrophyPrefab();
			menu.m_ProgressBarPrefab = ProgressBarPrefab();
			menu.m_FailScreenPrefab = FailScreenPrefab();
			menu.m_finishButtonPrefab = FinishButtonPrefab();
			menu.m_StoryMenuPrefab = StoryMenuPrefab();
			menu.m_PathIndicatorPrefab = PathIndicatorPrefab();
			menu.m_FadeObjectPrefab = Host.Prefab(Build.Object("fadeObject").AddComponent<FadingObject>().gameObject);
			menu.m_ChainTickPrefab = Host.Prefab(Sprite("chainTick", null, 0f, 0f, 0f));
			menu.m_GoalEffectPrefab = Effect("goalEffect");
			menu.m_GoalStarsPrefab = Effect("goalStars");
			menu.m_FireworksPrefab = Effect("fireworks");
			menu.m_SpawnResDist = 30f;
			menu.m_SpawnResFadeIn = 0.2f;
			menu.m_SpawnResVisible = 0.5f;
			menu.m_SpawnResFadeOut = 0.2f;
			menu.m_SummaryMenuFadeInDelay = 1f;
		}

		static GameObject ResourceImagePrefab()
		{
			GameObject image = Sprite("resourceImage", null, 0f, 0f, 0f);
			image.AddComponent<ResourceImage>().m_Map = new List<ResourceImage.ResourceMap>();
			Build.Text("amount", image);
			return Host.Prefab(image);
		}

		static GameObject CostTooltipPrefab()
		{
			GameObject tip = Build.Object("costTooltip", null, 0f, 0f, -60f);
			foreach (string part in new[] { "title", "cost", "gain", "problem", "desc" }) Build.Text(part, tip);
			CostTooltip cost = tip.AddComponent<CostTooltip>();
			cost.m_BackgroundGreenPrefab = Host.Prefab(Resizable("costTooltipGreen"));
			cost.m_BackgroundRedPrefab = Host.Prefab(Resizable("costTooltipRed"));
			cost.m_ResourcePrefab = Host.Prefab(Frame("resourceFrame", null, 0f, 0f));
			return Host.Prefab(tip);
		}

		/// <summary>The goal tiles' tooltip: the goal's description on a background that grows with it,
		/// below the tile.</summary>
		static GameObject GoalTooltipPrefab()
		{
			GameObject tip = Resizable("goalTooltip");
			GoalTooltip t = tip.AddComponent<GoalTooltip>();
			Build.Set(t, "m_DescLabel", Build.Text("desc", tip));
			Build.Set(t, "m_FadeTime", 0.2f);
			Build.Set(t, "m_TooltipOffsetY", -70f);
			return Host.Prefab(tip);
		}

		static GameObject ChoiceMenuPrefab()
		{
			GameObject button = Button<ChoiceMenuBtn>("choiceMenuButton", null, 0f, 0f);
			Sprite("icon", button, 0f, 0f, -1f);
			// The description of the expert a button of the expert shack's menu hires, on mouse over.
			GameObject tip = Build.Object("choiceMenuButtonTooltip", button, 0f, 0f, -5f);
			Sprite("background", tip, 0f, 0f, 1f);
			Build.Text("Desc", tip);
			tip.AddComponent<GuiResizable>();
			tip.AddComponent<ChoiceMenuButtonTooltip>().m_FadeTime = 0.2f;
			GameObject choice = Build.Object("choiceMenu", null, 0f, 0f, -55f);
			ChoiceMenu menu = choice.AddComponent<ChoiceMenu>();
			menu.m_Button = Host.Prefab(button);
			menu.m_Radius = 60f;
			menu.m_ChoiceSets = new[] { new ChoiceMenu.ChoiceSet { Name = "default", Icons = new Sprite[0] } };
			return Host.Prefab(choice);
		}

		internal static GameObject GoalPrefab()
		{
			GameObject tile = Sprite("goalMenuTile", null, 0f, 340f, -50f);
			// Along the top, placed by its GuiResponsive; the collider takes the mouse for the goal's tooltip.
			Build.Set(tile.AddComponent<GuiResponsive>(), "mOffset", new Vector2(0f, 340f));
			Build.Box(tile, 60f, 60f);
			GoalMenuTile t = tile.AddComponent<GoalMenuTile>();
			Build.Set(t, "m_GoalIncomplete", Resources.Load<Sprite>("game/menu/goalIncomplete"));
			Build.Set(t, "m_GoalComplete", Resources.Load<Sprite>("game/menu/goalComplete"));
			Build.Set(t, "m_TickRenderer", Sprite("tick", tile, 0f, 0f, -1f).GetComponent<SpriteRenderer>());
			Build.Set(t, "m_Label", Build.Text("label", tile));
			Build.Set(t, "m_IconRenderer", Sprite("icon", tile, 0f, 0f, -1f).GetComponent<SpriteRenderer>());
			GameObject goal = Build.Object("goal");
			goal.AddComponent<Goal>().m_GoalMenuTilePrefab = Host.Prefab(tile);
			return Host.Prefab(goal);
		}

		/// <summary>The banner of the level's bonus design goal, display only; made when the level's row
		/// names one.</summary>
		internal static GameObject GoalBonusPrefab()
		{
			GameObject banner = MenuParts.Placed(Frame("goalBonus", null, 0f, 290f), 0f, 290f);
			banner.AddComponent<BoxCollider2D>().size = new Vector2(400f, 40f);
			Sprite("background", banner, 0f, 0f, 1f);
			GoalBonus goal = banner.AddComponent<GoalBonus>();
			goal.m_NeutralBackground = Resources.Load<Sprite>("game/menu/goalBonusNeutral");
			goal.m_GoodBackground = Resources.Load<Sprite>("game/menu/goalBonusGood");
			goal.m_BadBackground = Resources.Load<Sprite>("game/menu/goalBonusBad");
			return Host.Prefab(banner);
		}

		static GameObject ClockPrefab()
		{
			GameObject clock = MenuParts.Placed(Frame("clock", null, -500f, 340f), -500f, 340f, true);
			Clock c = clock.AddComponent<Clock>();
			Bar("gold", clock);
			Bar("silver", clock);
			Sprite("tag", clock, 0f, 0f, -1f);
			c.m_Label = Build.Text("time", clock);
			c.m_ResFrames = new ResFrame[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject frame = Frame("resFrame" + i, clock, 100f * (i + 1), 0f);
				Frame("resRedFrame", frame, 0f, 0f);
				c.m_ResFrames[i] = frame.AddComponent<ResFrame>();
			}
			return Host.Prefab(clock);
		}

		static void Bar(string name, GameObject parent)
		{
			GameObject bar = Sprite(name, parent, 0f, -20f, -1f);
			bar.AddComponent<GuiProgressbar>().m_Width = 100f;
		}

		static GameObject ScorePrefab()
		{
			GameObject score = MenuParts.Placed(Frame("score", null, 500f, 340f), 500f, 340f, true);
			score.AddComponent<Score>();
			return Host.Prefab(score);
		}

		internal static GameObject BriefingMenuPrefab()
		{
			GameObject brief = Sprite("briefingMenu", null, 0f, 0f, -70f);
			BriefingMenu b = brief.AddComponent<BriefingMenu>();
			b.m_Heads = new List<Sprite>();
			b.m_BriefGoalScale = 1f;
			b.m_BriefFadeTime = 0.2f;
			b.m_InitPosition = Vector2.zero;
			Sprite("briefBgLong", brief, 0f, 0f, 1f);
			Build.Text("briefTitle", brief);
			Build.Text("briefChapter", brief);
			GameObject bonus = Sprite("briefBonus", brief, 0f, -100f, -1f);
			Build.Text("label", bonus);
			GameObject story = Sprite("briefIntroFrameLong", brief, 0f, 100f, -1f);
			Build.Text("label", story);
			Sprite("briefHead", story, -200f, 0f, -1f);
			Button("button", brief, 0f, -250f);

			GameObject goal = Sprite("briefGoal", null, 0f, 0f, 0f);
			Sprite("cross", goal, 0f, 0f, -1f);
			Build.Text("briefGoalText", goal);
			goal.AddComponent<BriefGoal>();
			b.m_BriefGoalPrefab = Host.Prefab(goal);
			return Host.Prefab(brief);
		}

		static GameObject DialogueMenuPrefab()
		{
			// The skip button is placed by its GuiResponsive, on the GUI plane (z 0); the menu's click
			// catcher stands there too, drawn above the level's objects and below the button, so a
			// click advances the dialogue and the button skips it.
			GameObject dialogue = Sprite("dialogueMenu", null, 0f, 0f, 0f);
			dialogue.GetComponent<SpriteRenderer>().sortingOrder = 50;
			dialogue.AddComponent<BoxCollider2D>();
			Sprite("characterLeft", dialogue, -400f, 0f, 0f);
			Sprite("characterRight", dialogue, 400f, 0f, 0f);
			Sprite("dialogueUp", dialogue, 0f, 450f, 0f);
			Sprite("dialogueDown", dialogue, 0f, -450f, 0f);
			foreach (string side in new[] { "Left", "Right" })
			{
				GameObject field = Sprite("fieldFor" + side, dialogue, 0f, -300f, -1f);
				Build.Text("nameFor" + side, field);
				Build.Text("textFor" + side, field);
				Build.Text("continueFor" + side, field);
			}
			GameObject skip = Button("button", dialogue, 500f, -330f);
			skip.GetComponent<SpriteRenderer>().sortingOrder = 60;
			Build.Set(skip.AddComponent<GuiResponsive>(), "mOffset", new Vector2(500f, -330f));
			// The bursts of the finale's outro (e09), at its plants and its cabinet.
			DialogueMenu menu = dialogue.AddComponent<DialogueMenu>();
			menu.BoomFlower = Effect("BoomFlower");
			menu.BoomFlowerGrow = Effect("BoomFlowerGrow");
			return Host.Prefab(dialogue);
		}

		static GameObject SummaryMenuPrefab()
		{
			GameObject summary = Sprite("summaryMenu", null, 0f, 0f, -90f);
			SummaryMenu s = summary.AddComponent<SummaryMenu>();
			s.m_TimeBonus = 5;
			s.m_ResBonus = 10;
			s.m_SummaryBlendTime = 0.3f;
			s.m_ComponentsBlendTime = 0.3f;
			s.m_LevelScoreCounterSpeed = 1f;
			s.m_TimeBonusCounterSpeed = 1f;
			s.m_ResBonusCounterSpeed = 1f;
			s.m_TotalScoreCounterSpeed = 1f;
			s.m_TotalFundsCounterSpeed = 1f;
			s.m_Awards = new[] { Resources.Load<Sprite>("game/menu/summary/awardSilver"), Resources.Load<Sprite>("game/menu/summary/awardBronze") };
			s.m_SummaryRewardEffectPrefab = Effect("summaryRewardEffect");
			s.m_SummaryLineEffectPrefab = Effect("summaryLineEffect");
			string[] rewards = { "summaryTime", "summaryReward1", "summaryReward2", "summaryReward3", "summaryRewardTotal", "summaryRewardFunds" };
			for (int i = 0; i < rewards.Length; i++)
			{
				GameObject line = Sprite(rewards[i], summary, 0f, 150f - 40f * i, -1f);
				Build.Text("summaryRewardText", line);
				Build.Text("summaryRewardAmountText", line);
				line.AddComponent<SummaryReward>();
			}
			Sprite("summaryAward", summary, -250f, 0f, -1f);
			Sprite("summaryRibbon", summary, -250f, -60f, -1f);
			Build.Text("summaryTypeText", summary);
			Build.Text("summaryBravoText", summary);
			Build.Text("summarySuccessText", summary);
			Sprite("summaryOrnament", summary, 0f, 250f, -1f);
			Button("summaryContinueButton", summary, 150f, -250f);
			Button("summaryRestartButton", summary, -150f, -250f);
			return Host.Prefab(summary);
		}

		static GameObject SubtitlesPrefab()
		{
			GameObject subtitles = Build.Object("ingameSubtitles", null, 0f, 0f, -60f);
			subtitles.AddComponent<IngameSubtitles>().m_ResourcePrefab = Host.Prefab(Frame("subtitleResource", null, 0f, 0f));
			IngameSubtitles sub = subtitles.GetComponent<IngameSubtitles>();
			sub.m_SubtitlePosition = new Vector2(0f, 250f);
			sub.m_FadeInTime = 0.2f;
			sub.m_FadeOutTime = 0.2f;
			sub.m_FadeOutDelay = 2f;
			Sprite("ingameProblemMid", subtitles, 0f, 0f, 0f);
			Sprite("ingameProblemE", subtitles, 60f, 0f, 0f);
			Sprite("ingameProblemW", subtitles, -60f, 0f, 0f);
			Build.Text("ingameSubtitlesText", subtitles);
			return Host.Prefab(subtitles);
		}

		static GameObject MenuButtonPrefab()
		{
			GameObject button = Button<MenuButton>("menuButton", null, 600f, 340f);
			MenuParts.Placed(button, 600f, 340f, true);
			button.GetComponent<MenuButton>().m_PauseMenuPrefab = PauseMenuPrefab();
			return Host.Prefab(button);
		}

		static GameObject PauseMenuPrefab()
		{
			GameObject pause = Sprite("pauseMenu", null, 0f, 0f, -100f);
			pause.AddComponent<BoxCollider2D>();
			PauseMenu p = pause.AddComponent<PauseMenu>();
			p.m_ConfirmMenuPrefab = ConfirmMenuPrefab();
			p.m_StandaloneSettingsMenuPrefab = SettingsMenuPrefab();
			string[] buttons = { "pauseButtonResume", "pauseButtonRestart", "pauseButtonSettings", "pauseButtonMap", "pauseButtonMainMenu", "pauseUnlockNowButton" };
			for (int i = 0; i < buttons.Length; i++) Button(buttons[i], pause, 0f, 150f - 60f * i);
			return Host.Prefab(pause);
		}

		static GameObject ConfirmMenuPrefab()
		{
			GameObject confirm = Sprite("confirmMenu", null, 0f, 0f, -120f);
			confirm.AddComponent<ConfirmMenu>();
			Button("confirmYes", confirm, -100f, -80f);
			Button("confirmNo", confirm, 100f, -80f);
			Build.Text("confirmText", confirm);
			return Host.Prefab(confirm);
		}

		static GameObject SettingsMenuPrefab()
		{
			GameObject settings = Sprite("settingsMenu", null, 0f, 0f, -120f);
			settings.AddComponent<SettingsMenu>();
			Build.Text("settingsLabel", settings);
			Button("profileMenuButtonOK", settings, 0f, -200f);
			return Host.Prefab(settings);
		}

		internal static GameObject TutorialPrefab()
		{
			GameObject tutorial = Sprite("tutorial", null, 0f, 0f, -110f);
			Tutorial t = tutorial.AddComponent<Tutorial>();
			t.m_FadeInTime = 0.2f;
			t.m_FadeOutTime = 0.2f;
			GameObject arrow = Sprite("tutorialArrow", null, 0f, 0f, 0f);
			arrow.AddComponent<TutorialArrow>().m_ArrowLightTransform = Sprite("arrowLight", arrow, 0f, 0f, 0f).transform;
			t.m_TutorialArrowPrefab = Host.Prefab(arrow);
			Build.Text("tutorialDesc", tutorial);
			Button("tutorialOkButton", tutorial, 100f, -80f);
			Button("tutorialSkipButton", tutorial, -100f, -80f);
			return Host.Prefab(tutorial);
		}

		/// <summary>The bonuses a level's row can unlock, each with its button in the bonus column.</summary>
		static readonly string[] Bonuses = { "fastRun", "fastWork", "fastStand", "timeHalt", "halfPrice", "addOneRes", "doubleCoins", "addOneWorker" };

		/// <summary>The bonus column: a button for each bonus (e.g. bonusFastWorkButton), hidden until the
		/// level's row unlocks it, placed by the menu down the left edge, and the tooltip they share.</summary>
		static GameObject BonusMenuPrefab()
		{
			GameObject bonus = Build.Object("bonusMenu", null, -600f, 0f, -50f);
			GameObject tip = Build.Object("bonusTooltip", bonus, 0f, 0f, -5f);
			Sprite("background", tip, 0f, 0f, 1f);
			foreach (string part in new[] { "bonusName", "bonusDesc", "bonusStatus" }) Build.Text(part, tip);
			tip.AddComponent<GuiResizable>();
			tip.AddComponent<BonusTooltip>();
			foreach (string name in Bonuses)
			{
				GameObject button = Button("bonus" + char.ToUpper(name[0]) + name.Substring(1) + "Button", bonus, 0f, 0f);
				button.SetActive(false);
				// BonusMenu lays the column out along y; the button's own width keeps it inside the left edge.
				Build.Set(MenuParts.Placed(button, -600f, 0f, true).GetComponent<GuiResponsive>(), "mBounds", true);
				Sprite("bonusButtonActive", button, 0f, 0f, -1f);
				button.AddComponent<BonusButton>().m_BonusName = name;
			}
			BonusMenu b = bonus.AddComponent<BonusMenu>();
			b.m_BtnPositionOffset = new Vector2(0f, -80f);
			b.m_ActivationEffectPrefab = DrawnEffect("bonusActivation");
			b.m_RespawnEffectPrefab = DrawnEffect("bonusRespawn");
			return Host.Prefab(bonus);
		}

		/// <summary>An effect with the renderer its particles are drawn by, whose sorting the bonus
		/// buttons set.</summary>
		static GameObject DrawnEffect(string name)
		{
			GameObject fx = Build.Object(name);
			fx.AddComponent<ParticleSystem>();
			fx.AddComponent<MeshRenderer>();
			return Host.Prefab(fx);
		}

		internal static GameObject TrophyPrefab()
		{
			GameObject trophy = Sprite("ingameTrophy", null, 0f, 300f, -60f);
			Sprite("trophyIcon", trophy, -100f, 0f, -1f);
			Build.Text("trophyDescTitle", trophy);
			IngameTrophy t = trophy.AddComponent<IngameTrophy>();
			t.m_FadeTime = 0.5f;
			t.m_TrophyVisibleTime = 3f;
			return Host.Prefab(trophy);
		}

		static GameObject ProgressBarPrefab()
		{
			GameObject bar = Sprite("progressBar", null, 0f, 0f, -10f);
			Sprite("GoldenBar", bar, 0f, 0f, -1f);
			bar.AddComponent<ProgressBar>().m_GoldenBarWidth = 50;
			return Host.Prefab(bar);
		}

		static GameObject FailScreenPrefab()
		{
			GameObject fail = Sprite("failScreen", null, 0f, 0f, -90f);
			fail.AddComponent<FailScreen>().m_FadeInTime = 0.3f;
			Build.Text("label", fail);
			Button("retryButton", fail, -150f, -150f);
			Button("menuButton", fail, 150f, -150f);
			return Host.Prefab(fail);
		}

		/// <summary>The story screen that a found clue shows: the victim's photo, what was found and the
		/// mystery, and the button that goes on; its texts are text meshes.</summary>
		static GameObject StoryMenuPrefab()
		{
			GameObject story = Sprite("storyMenu", null, 0f, 0f, -80f);
			story.AddComponent<StoryMenu>().m_Heads = new List<Sprite> { Resources.Load<Sprite>("game/menu/storyJill"), Resources.Load<Sprite>("game/menu/storyVictim") };
			Build.Object("text", Button("storyButton", story, 0f, -250f), 0f, 0f, -1f).AddComponent<TextMesh>();
			Build.Object("storyDiscoveryText", story, 0f, 200f, -1f).AddComponent<TextMesh>();
			Build.Object("storyMysteryText", story, 0f, 0f, -1f).AddComponent<TextMesh>();
			Sprite("storyPhoto", story, -300f, 0f, -1f);
			return Host.Prefab(story);
		}

		/// <summary>The dots that blink the way from a worker's home to an object it can't reach yet.</summary>
		static GameObject PathIndicatorPrefab()
		{
			GameObject dot = Sprite("pathDot", null, 0f, 0f, 0f);
			dot.AddComponent<PathDot>();
			GameObject path = Build.Object("pathIndicator");
			path.AddComponent<PathIndicator>().m_PathDotPrefab = Host.Prefab(dot);
			return Host.Prefab(path);
		}

		static GameObject FinishButtonPrefab()
		{
			GameObject finish = Build.Object("finishButton", null, 0f, 0f, -40f);
			Button("button", finish, 0f, 0f);
			return Host.Prefab(finish);
		}

		// ---- parts ----

		/// <summary>An object drawn by a sprite (blank, named after the object), with the frame assist
		/// that sprites are shown through.</summary>
		internal static GameObject Sprite(string name, GameObject parent, float x, float y, float z)
		{
			GameObject go = Build.Object(name, parent, x, y, z);
			go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("game/" + name);
			go.AddComponent<FrameAssist>();
			return go;
		}

		/// <summary>A background that grows with its content.</summary>
		static GameObject Resizable(string name)
		{
			GameObject go = Build.Object(name);
			Sprite("background", go, 0f, 0f, 0f);
			go.AddComponent<GuiResizable>();
			return go;
		}

		/// <summary>A GUI sprite that takes no clicks of its own.</summary>
		static GameObject Frame(string name, GameObject parent, float x, float y)
		{
			return Frame<GuiBehavior>(name, parent, x, y);
		}

		static GameObject Frame<T>(string name, GameObject parent, float x, float y) where T : GuiBehavior
		{
			GameObject go = Sprite(name, parent, x, y, parent == null ? 0f : -1f);
			go.AddComponent<T>();
			Build.Text("label", go);
			return go;
		}

		/// <summary>A clickable GUI button with its label, in front of its panel.</summary>
		static GameObject Button(string name, GameObject parent, float x, float y)
		{
			return Button<GuiBehavior>(name, parent, x, y);
		}

		static GameObject Button<T>(string name, GameObject parent, float x, float y) where T : GuiBehavior
		{
			GameObject go = Frame<T>(name, parent, x, y);
			go.transform.localPosition = new Vector3(x, y, -2f);
			go.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-60f, -20f), new Vector2(60f, -20f), new Vector2(60f, 20f), new Vector2(-60f, 20f) };
			return go;
		}

		internal static GameObject Effect(string name)
		{
			GameObject fx = Build.Object(name);
			fx.AddComponent<ParticleSystem>();
			return Host.Prefab(fx);
		}

		/// <summary>The values an object carries from its scene (DynamicFields), given as name, value, name, value, ...</summary>
		internal static void Fields(GameObject go, params string[] nameValues)
		{
			List<DynamicFields.NameValue> fields = new List<DynamicFields.NameValue>();
			for (int i = 0; i < nameValues.Length; i += 2) fields.Add(new DynamicFields.NameValue { Name = nameValues[i], Value = nameValues[i + 1] });
			Build.Set(go.AddComponent<DynamicFields>(), "m_Fields", fields);
		}

		internal static ObjectBase CoinObject(GameObject go)
		{
			go.AddComponent<Animator>();
			return go.AddComponent<Coin>();
		}

		/// <summary>A level made with a01's layout under another id: the tutorial steps of that id (a02's,
		/// a03's, b05's, ...) point at that level's own objects, which this layout doesn't hold, so they
		/// are not started, and the level starts as after a skipped tutorial, its objects taking clicks.</summary>
		class Untutored : MonoBehaviour
		{
			void Start()
			{
				EventManager.Instance.Unbind(Tutorial.Instance);
				EventManager.Instance.Bind(GameEvent.LevelStarted, this, o => ObjectBase.IgnoreCollisionsOnObjects = false);
			}

			void OnDestroy()
			{
				if (EventManager.Instance) EventManager.Instance.Unbind(this);
			}
		}

		/// <summary>A level opened directly, with no profile made yet through the menus, plays on a
		/// profile named "Player", as the first start of the main menu would make one.</summary>
		class ProfileGuard : MonoBehaviour
		{
			void Awake()
			{
				SaveManager saves = Singleton<SaveManager>.Instance;
				if (string.IsNullOrEmpty(saves.CurrentPlayer))
				{
					saves.AddPlayer("Player");
					saves.CurrentPlayer = "Player";
				}
			}
		}
	}
}
