// The levels of the special objects, made with LevelScenes' Layout: water, the van, a waterwheel
// and a geyser (b04), treasures (a04), the helicopter and the chapel (c01), trading (c05), boats,
// rafts, a glider shack and the water's surface (b02), the pier and the diver (b03) and the
// sailboat (x01). The ids are those the tutorial names each object in, c05 one in the sheet's
// pattern. Each object is built with the parts, serialized values and dynamic fields its script
// reads; the rows the scripts read for them ship in config/levelManager and config/balanceManager,
// their texts in the language sheet.
using System.Collections.Generic;
using UnityEngine;

using static Player.LevelScenes;

namespace Player
{
	public static class SpecialObjectLevels
	{
		public static void Register()
		{
			LevelScenes.Register(Water);
			LevelScenes.Register(Treasures);
			LevelScenes.Register(Trading);
			LevelScenes.Register(Helicopter);
			LevelScenes.Register(Boats);
			LevelScenes.Register(Divers);
			LevelScenes.Register(Sailboat);
		}

		// ---- water (b04, whose tutorial points at the pump) ----

		/// <summary>The van that can be upgraded once, a water stand with its carrier, a flowerbed
		/// that wants water before the way on opens to a pump still to build and a flowerbed beyond
		/// it, a tool stand that draws on a water tank, which a carrier refills, a waterwheel that
		/// turns once mended, and a geyser whose steam a worker stops; by them, a plant that wants
		/// water once planted, an expert shack that hires a resource or a water expert, and a
		/// switchable stand of a worker or a water carrier.</summary>
		public static readonly LevelScenes.Layout Water = new LevelScenes.Layout
		{
			Id = "b04",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -300f, -100f },
				new[] { -200f, -100f }, new[] { -300f, 0f }, new[] { -100f, -300f }, new[] { 200f, -200f },
				new[] { -400f, -100f }, new[] { -300f, -300f }, new[] { -100f, -100f }, new[] { -400f, -300f },
				new[] { 0f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 7, 13, 15 }, new[] { 1, 3, 4, 8 }, new[] { 2 },
				new[] { 2, 5, 10, 14, 16 }, new[] { 4, 6 }, new[] { 5, 11 }, new[] { 1, 8, 9, 12 },
				new[] { 7, 2 }, new[] { 7 }, new[] { 4 }, new[] { 6 },
				new[] { 7 }, new[] { 1 }, new[] { 4 }, new[] { 1 },
				new[] { 4 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Waterstand", "WaterStand", "WaterStand", 10, 1, WaterStand),
				At("Obstacle", "Flowerbed", "Flowerbed", 5),
				At("Pump", "Pump", "Pump", 6, 0, Pump),
				At("Obstacle", "Flowerbed (1)", "Flowerbed", 11),
				At("Stand", "ToolStand", "ToolStand", 8, 1, null, "toolResStandRes"),
				Regrown("toolResStandRes", "toolResStand", 8),
				At("WaterTank", "WaterTank", "WaterTank", 9, 0, WaterTank),
				At("Obstacle", "toolRes", "toolRes", 3),
				At("AnimatedObstacle", "Waterwheel", "Waterwheel", 12, 0, go =>
				{
					go.AddComponent<Animator>();
					return go.AddComponent<AnimatedObstacle>();
				}),
				At("ParticleObstacle", "Geyser", "Geyser", 13, 0, Geyser),
				At("ExpertShack", "ExpertShack", "ExpertShack", 14, 0, WaterExperts),
				At("SwitchableWorkerStand", "SwitchableWorkerStand", "SwitchableWorkerStand", 15, 0, CarrierOrWorker),
				At("Plant", "waterPlant", "waterPlant", 16, 0, go => go.AddComponent<Plant>()),
			},
			Link = placed =>
			{
				placed["WaterTank"].GetComponent<WaterTank>().m_ConnectTo = placed["ToolStand"].GetComponent<Obstacle>();
				StandLevels.WorkerChoices();
			},
		};

		static ObjectBase WaterStand(GameObject go)
		{
			Spawner(go, 1);
			go.AddComponent<HomeObject>().m_HeadPrefabs = Heads("waterguy");
			Waterstand stand = go.AddComponent<Waterstand>();
			stand.m_BuildIcon = Icon("buildIcon", go);
			stand.m_UpgradeIcon = Icon("upgradeIcon", go);
			stand.m_spawnPrefab = Helper<Waterguy>("waterguy", "waterguy");
			return stand;
		}

		/// <summary>Hired for a tool, the water expert fills up at the shack and waters the plants that
		/// want water, one after another.</summary>
		static ObjectBase WaterExperts(GameObject go)
		{
			ExpertShack shack = StandLevels.Shack(go, "tool 1 1", "1 1");
			shack.m_WorkerResourceExpertPrefab = StandLevels.Expert<Worker>("resourceExpert", "worker", CreatureBase.ExpertType.Resource);
			shack.m_WaterguyExpertPrefab = StandLevels.Expert<Waterguy>("waterExpert", "waterguy", CreatureBase.ExpertType.Water);
			return shack;
		}

		static ObjectBase CarrierOrWorker(GameObject go)
		{
			SwitchableWorkerStand stand = StandLevels.Switchable(go);
			stand.m_WorkerPrefab = Helper<Worker>("worker", "worker");
			stand.m_WaterguyPrefab = Helper<Waterguy>("waterguy", "waterguy");
			return stand;
		}

		static ObjectBase Pump(GameObject go)
		{
			Spawner(go, 1);
			Pump pump = go.AddComponent<Pump>();
			pump.m_BuildIcon = Icon("buildIcon", go);
			return pump;
		}

		/// <summary>The tank shows its water on the "Tank" child; its values come from the scene's
		/// dynamic fields: water at start and per refill in eighths, and the actions a full tank holds.</summary>
		static ObjectBase WaterTank(GameObject go)
		{
			Fields(go, "initwater", "1", "refill", "4", "maxactions", "16");
			Sprite("Tank", go, 0f, 0f, -1f);
			WaterTank tank = go.AddComponent<WaterTank>();
			tank.m_EffectPrefab = Effect("waterTankEmpty");
			return tank;
		}

		/// <summary>A geyser is drawn by its steam only, which a worker stops.</summary>
		static ObjectBase Geyser(GameObject go)
		{
			GameObject steam = Build.Object("steam", go, 0f, 10f, -1f);
			steam.AddComponent<ParticleSystem>();
			steam.AddComponent<MeshRenderer>();
			return go.AddComponent<ParticleObstacle>();
		}

		/// <summary>Where carriers stand while they fill up: one place each.</summary>
		static void Spawner(GameObject go, int places)
		{
			WaterSpawner spawner = go.AddComponent<WaterSpawner>();
			spawner.Dummies = new List<GameObject>();
			for (int i = 0; i < places; i++) spawner.Dummies.Add(Build.Object("dummy" + i, go, 20f * i - 20f, -20f, -1f));
		}

		// ---- treasures (a04, whose tutorial points at the locked chest) ----

		/// <summary>Crates holding tools (and a bonus) and seeds, a coin, a balloon, an oil spill, and the rock,
		/// broken in two halves, in the way of the locked silver chest.</summary>
		public static readonly LevelScenes.Layout Treasures = new LevelScenes.Layout
		{
			Id = "a04",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { -100f, -300f }, new[] { -300f, -100f }, new[] { 0f, -200f },
				new[] { -100f, -100f }, new[] { 0f, -100f }, new[] { 100f, -100f }, new[] { -300f, -300f },
				new[] { -400f, -300f }, new[] { -200f, -100f }, new[] { -100f, -350f }, new[] { -300f, 0f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 6, 11, 12 }, new[] { 1, 3, 4, 13 }, new[] { 2 },
				new[] { 2, 5, 7, 8 }, new[] { 4, 14 }, new[] { 1, 15 }, new[] { 4, 9 },
				new[] { 4, 9 }, new[] { 7, 8, 10 }, new[] { 9 }, new[] { 1 },
				new[] { 1 }, new[] { 2 }, new[] { 5 }, new[] { 6 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Crate", "CrateTool", "Crate", 3, 0, go =>
				{
					Fields(go, "addbonus", "fastRun");
					return Crate(go, "toolRes");
				}),
				At("Coin", "Coin", "Coin", 5, 0, CoinObject),
				At("Crate", "CrateSeed", "Crate", 6, 0, go => Crate(go, "seedRes")),
				At("TheRockObstacleFake", "TheRockRight", "TheRockRight", 7, 0, RockHalf),
				At("TheRockObstacleFake", "TheRockLeft", "TheRockLeft", 8, 0, RockHalf),
				At("TheRock", "TheRock", "TheRock", 9, 0, Rock),
				At("LockedChest", "ChestSilverLocked", "ChestSilverLock", 10, 0, LockedChest),
				At("BalloonObstacle", "Balloon", "BalloonCoin", 11, 0, go => go.AddComponent<BalloonObstacle>()),
				At("OilSpill", "OilSpill", "OilSpill", 12, 0, OilSpill),
				At("Obstacle", "toolRes", "toolRes", 13),
				At("Obstacle", "toolRes (1)", "toolRes", 14),
				At("Obstacle", "toolRes (2)", "toolRes", 15),
			},
			// The rock's halves are its children.
			Link = placed =>
			{
				placed["TheRockLeft"].transform.SetParent(placed["TheRock"].transform, true);
				placed["TheRockRight"].transform.SetParent(placed["TheRock"].transform, true);
			},
		};

		/// <summary>A crate opens into a copy of the resource it holds (its switch type), shown by its icon.</summary>
		static ObjectBase Crate(GameObject go, string content)
		{
			go.AddComponent<Animator>();
			Crate crate = go.AddComponent<Crate>();
			crate.m_CrateIcon = Sprite("crateIcon", go, 0f, 20f, -1f);
			crate.m_SwitchType = Resource(content);
			crate.m_SwitchTypeOffset = new Vector2(0f, -40f);
			return crate;
		}

		internal static GameObject Resource(string balanceID)
		{
			GameObject res = Sprite(balanceID, null, 0f, 0f, 0f);
			Build.Box(res, 60f, 60f);
			res.AddComponent<LevelObject>().BalanceID = balanceID;
			res.AddComponent<Obstacle>();
			return Host.Prefab(res);
		}

		/// <summary>The four resources a stand grows or a helicopter or boat fetches, as templates.</summary>
		internal static void ResourcePrefabs(Component owner)
		{
			foreach (string kind in new[] { "Tool", "Seed", "Wood", "Rock" })
				Build.Set(owner, "m_" + kind + "ResPrefab", Resource(kind.ToLower() + "Res"));
		}

		/// <summary>The rock shows four frames: whole, right half gone, left half gone, broken; its halves
		/// are invisible obstacles on the fields beside it, worked through clicks on the rock.</summary>
		static ObjectBase Rock(GameObject go)
		{
			Sprite[] frames = new Sprite[4];
			for (int i = 0; i < frames.Length; i++) frames[i] = Resources.Load<Sprite>("game/theRock" + i);
			Build.Set(go.GetComponent<FrameAssist>(), "m_Frames", frames);
			Build.Object("rockDust", go, 0f, 0f, -1f).AddComponent<ParticleSystem>();
			return go.AddComponent<TheRock>();
		}

		static ObjectBase RockHalf(GameObject go)
		{
			go.GetComponent<BoxCollider2D>().size = Vector2.zero;
			return go.AddComponent<TheRockObstacleFake>();
		}

		/// <summary>The chest's lock is an object of its own, which glows with the chest; what lies in the
		/// chest is a clue to the island's mystery, shown on the story screen.</summary>
		static ObjectBase LockedChest(GameObject go)
		{
			Fields(go, "triggerstory", "Jill storyMysteryA04");
			GameObject lockObject = Sprite("Lock", go, 0f, 10f, -1f);
			lockObject.AddComponent<ObjectBase>();
			LockedChest chest = go.AddComponent<LockedChest>();
			chest.Lock = lockObject.GetComponent<FrameAssist>();
			return chest;
		}

		/// <summary>The spill is drawn by its particles only.</summary>
		static ObjectBase OilSpill(GameObject go)
		{
			Build.Object("oil", go, 0f, 0f, -1f).AddComponent<ParticleSystem>();
			Build.Object("oil (1)", go, 10f, -5f, -1f).AddComponent<ParticleSystem>();
			return go.AddComponent<OilSpill>();
		}

		// ---- trading (c05) ----

		/// <summary>A trader that is rebuilt and then trades seeds for tools, and a cash statue that
		/// throws coins onto the field beside it.</summary>
		public static readonly LevelScenes.Layout Trading = new LevelScenes.Layout
		{
			Id = "c05",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { -100f, -300f }, new[] { 0f, -200f }, new[] { 0f, -300f },
				new[] { -300f, -100f }, new[] { -300f, -300f }, new[] { -200f, -100f }, new[] { -400f, -100f },
				new[] { -400f, -300f }, new[] { -400f, 0f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 8, 9, 12 }, new[] { 1, 3, 4, 10 }, new[] { 2 },
				new[] { 2, 5, 6 }, new[] { 4 }, new[] { 4, 7 }, new[] { 6 },
				new[] { 1, 11 }, new[] { 1 }, new[] { 2 }, new[] { 8, 13 },
				new[] { 1 }, new[] { 11 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Trader", "Trader", "Trader", 5, 0, Trader),
				At("CashStatue", "CashStatue", "CashStatue", 7, 0, CashStatue, "CashStatueCoin"),
				At("Coin", "CashStatueCoin", "Coin", 6, 0, CoinObject),
				At("Obstacle", "seedRes", "seedRes", 9),
				At("Obstacle", "seedRes (1)", "seedRes", 11),
				At("Obstacle", "seedRes (2)", "seedRes", 13),
				At("Obstacle", "toolRes", "toolRes", 10),
				At("Obstacle", "toolRes (1)", "toolRes", 12),
				At("Obstacle", "woodRes", "woodRes", 8),
			},
			// The statue throws its coin across the coin's field, which is drawn.
			Link = placed =>
			{
				Build.Sprite(placed["CashStatueCoin"].GetComponent<ObjectBase>().m_ParentField.gameObject, "game/field");
			},
		};

		/// <summary>The trade is "type value" pairs, paid where negative and gained where positive, and
		/// takes its time in milliseconds; its icons show them.</summary>
		internal static ObjectBase Trader(GameObject go)
		{
			Fields(go, "tradeio", "seed -2 tool 1", "tradetime", "2000");
			Trader trader = go.AddComponent<Trader>();
			// The icons show the trade of the trader's own value.
			trader.m_TradeIO = "seed -2 tool 1";
			trader.m_BuildIcon = Icon("buildIcon", go);
			trader.m_SwitchIcon = Sprite("tradeIcon", go, 0f, 0f, -1f);
			trader.m_PlusIcon = Sprite("tradePlus", go, 0f, 0f, -1f);
			trader.m_ArrowIcon = Sprite("tradeArrow", go, 0f, 0f, -1f);
			trader.m_TimeSprite = Resources.Load<Sprite>("game/tradeTime");
			trader.m_ScoreSprite = Resources.Load<Sprite>("game/tradeScore");
			trader.m_DeadIcons = new Sprite[5];
			trader.m_LiveIcons = new Sprite[5];
			string[] icons = { "Tool", "Seed", "Rock", "Wood", "Score" };
			for (int i = 0; i < icons.Length; i++)
			{
				trader.m_DeadIcons[i] = Resources.Load<Sprite>("game/tradeDead" + icons[i]);
				trader.m_LiveIcons[i] = Resources.Load<Sprite>("game/tradeLive" + icons[i]);
			}
			return trader;
		}

		static ObjectBase CashStatue(GameObject go)
		{
			Build.Object("coinSparkle", go, 0f, 20f, -1f).AddComponent<ParticleSystem>();
			CashStatue statue = go.AddComponent<CashStatue>();
			statue.m_BuildIcon = Icon("buildIcon", go);
			statue.m_UpgradeIcon = Icon("upgradeIcon", go);
			return statue;
		}

		// ---- the helicopter and the chapel (c01, whose tutorial points at the pad and the chapel) ----

		/// <summary>A helicopter waiting by its goals for its pad to be built; then, on a choice of
		/// resource, it flies its round over the goals and comes back with the resource, which it
		/// unpacks by the pad for a worker to carry home. And a chapel that is built into an altar
		/// asking for offerings.</summary>
		public static readonly LevelScenes.Layout Helicopter = new LevelScenes.Layout
		{
			Id = "c01",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { -300f, -100f }, new[] { 200f, 100f }, new[] { 300f, 200f },
				new[] { 100f, 250f }, new[] { -100f, -300f }, new[] { -400f, -100f }, new[] { -200f, -100f },
				new[] { -400f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 5, 10, 12 }, new[] { 1, 3, 4, 9, 11 }, new[] { 2 },
				new[] { 2 }, new[] { 1 }, new int[0], new int[0],
				new int[0], new[] { 2 }, new[] { 1 }, new[] { 2 },
				new[] { 1 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("HeliLanding", "HeliPad", "HeliPad", 3, 0, go => Dock<HeliLanding>(go, "heliSign")),
				At("Heli", "Heli", "Heli", 3, 0, Heli),
				At("Obstacle", "heliRes", "toolResStandOne", 4),
				At("ObjectBase", "HeliGoal1", "HeliGoal", 6, 0, Marker),
				At("ObjectBase", "HeliGoal2", "HeliGoal", 7, 0, Marker),
				At("ObjectBase", "HeliGoal3", "HeliGoal", 8, 0, Marker),
				At("Chapel", "Chapel", "Chapel", 9, 0, Chapel),
				At("Obstacle", "toolRes", "toolRes", 5),
				At("Obstacle", "seedRes", "seedRes", 10),
				At("Obstacle", "toolRes (1)", "toolRes", 11),
				At("Obstacle", "woodRes", "woodRes", 12),
			},
			Link = placed =>
			{
				Heli heli = placed["Heli"].GetComponent<Heli>();
				heli.m_HeliFirstGoal = placed["HeliGoal1"].GetComponent<ObjectBase>();
				heli.m_HeliSecondGoal = placed["HeliGoal2"].GetComponent<ObjectBase>();
				heli.m_HeliThirdGoal = placed["HeliGoal3"].GetComponent<ObjectBase>();
				heli.m_GeneratedResource = placed["heliRes"];
				placed["HeliPad"].GetComponent<HeliLanding>().m_ConnectedHeli = heli;
				ChoiceSet("Heli", "tool", "seed", "rock", "wood");
			},
		};

		/// <summary>The offering asked for is drawn each time within the scene's bounds: "type min max"
		/// for each resource and "min max" for the sum; a prayer takes its time in milliseconds, and
		/// the altar then rests for its timeout.</summary>
		static ObjectBase Chapel(GameObject go)
		{
			Fields(go, "praycosts", "wood 0 1 seed 0 2 tool 0 2", "praysum", "1 3", "praytime", "2000");
			Chapel chapel = go.AddComponent<Chapel>();
			chapel.m_BuildIcon = Icon("buildIcon", go);
			chapel.m_FireObject = Sprite("altarFire", go, 0f, 0f, -1f);
			chapel.m_PrayCosts = "";
			chapel.m_PraySum = "";
			chapel.m_PrayTimeout = 30f;
			return chapel;
		}

		/// <summary>The clickable half of the helicopter is its obstacle; the flying half carries the
		/// pilot, the propeller, the load it brings and the resources it can fetch as templates.</summary>
		static ObjectBase Heli(GameObject go)
		{
			ObstacleCreatureFake fake = go.AddComponent<ObstacleCreatureFake>();
			go.AddComponent<Creature>().BalanceID = "heli";
			Heli heli = go.AddComponent<Heli>();
			heli.m_BodyCarryObject = Sprite("heliLoad", go, 0f, -10f, -1f).GetComponent<SpriteRenderer>();
			heli.m_PropelerrA = Sprite("heliPropeller", go, 0f, 20f, -1f).GetComponent<SpriteRenderer>();
			GameObject pilot = Sprite("heliPilot", go, 20f, -10f, -1f);
			pilot.AddComponent<Animator>();
			pilot.AddComponent<NicoleWorker>().m_Direction = "sw";
			ResourcePrefabs(heli);
			heli.m_SwitchTypes = "tool seed wood";
			heli.m_PreparingTime = 1f;
			return fake;
		}

		/// <summary>The helicopter's pad or the sailboat's pier: its sign shows the resources fetched.</summary>
		static ObjectBase Dock<T>(GameObject go, string name) where T : Obstacle
		{
			GameObject sign = Sprite(name, go, 30f, 20f, -1f);
			NicoleSing sing = sign.AddComponent<NicoleSing>();
			sing.m_SwitchIcon = Sprite(name + "Icon", sign, 0f, 0f, -1f);
			T dock = go.AddComponent<T>();
			Build.Set(dock, "m_NicoleSing", sing);
			return dock;
		}

		/// <summary>A spot the helicopter flies over: off the walk graph, and never clicked.</summary>
		static ObjectBase Marker(GameObject go)
		{
			go.GetComponent<BoxCollider2D>().size = Vector2.zero;
			return go.AddComponent<ObjectBase>();
		}

		// ---- boats and rafts (b02, whose tutorial points at the boat shack) ----

		/// <summary>A boat shack at the shore that opens the water beyond it once built, with a buoy
		/// out on the water, and two bigger shacks by the way; the workbenches its tutorial points at
		/// next; a glider shack to mend; and a channel where rafts come in from their spawner, moor at
		/// a dock with a load to take off, and sail on, under the water's moving surface.</summary>
		public static readonly LevelScenes.Layout Boats = new LevelScenes.Layout
		{
			Id = "b02",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { 0f, -200f }, new[] { -300f, -100f }, new[] { 0f, -100f },
				new[] { 100f, -100f }, new[] { 100f, -200f }, new[] { 100f, -300f }, new[] { 200f, -300f },
				new[] { 300f, -300f }, new[] { -100f, -300f }, new[] { 0f, -300f }, new[] { -100f, -100f },
				new[] { -200f, -100f }, new[] { -400f, -300f }, new[] { -300f, -300f }, new[] { -400f, -100f },
				new[] { -100f, -350f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 6, 17, 18, 19 }, new[] { 1, 3, 4, 13, 16 }, new[] { 2 },
				new[] { 2, 5, 15 }, new[] { 4, 7, 9 }, new[] { 1 }, new[] { 5, 8 },
				new[] { 7, 9 }, new[] { 5, 8 }, new[] { 14, 11 }, new[] { 10, 12 },
				new[] { 11 }, new[] { 2, 14, 20 }, new[] { 13, 10 }, new[] { 4 },
				new[] { 2 }, new[] { 1 }, new[] { 1 }, new[] { 1 },
				new[] { 13 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Obstacle", "toolRes", "toolRes", 3),
				At("Obstacle", "toolRes (1)", "toolRes", 6),
				At("Boatshack", "BoatShackB", "BoatShackB", 4, 0, go => BoatShack(go, "1")),
				At("Boatshack", "BoatShackC", "BoatShackC", 15, 0, go => BoatShack(go, "2")),
				At("Boatshack", "BoatShackC (1)", "BoatShackC", 16, 0, go => BoatShack(go, "2")),
				At("Obstacle", "Buoy", "BuoyCoin", 8),
				At("WorkBench", "WorkBenchTool", "WorkBenchTool", 17, 0, WorkBench),
				At("WorkBench", "WorkBenchRock", "WorkBenchRock", 18, 0, WorkBench),
				At("WorkBench", "WorkBenchWood", "WorkBenchWood", 19, 0, WorkBench),
				At("Glidershack", "GliderShack", "GliderShack", 20, 0, Glidershack),
			},
			// The water, the workers that go on it, and the rafts' spawner with the docks on their way.
			Link = placed =>
			{
				WaterFields(5, 7, 8, 9, 10, 11, 12, 14);
				((GameObject)placed["Van"].GetComponent<Van>().m_spawnPrefabs[0]).GetComponent<Worker>().CanTravelOnWater = true;
				RaftSpawner(300f, -300f);
				RaftGoal("RaftDock", -100f, -300f, "1", "8 10");
				RaftGoal("RaftExit", 300f, -300f, "2", "0 0");
				WaterWaves();
			},
		};

		/// <summary>The shack's boats are made from its prefab, as many as the scene's dynamic field says;
		/// its front shows once it is built.</summary>
		static ObjectBase BoatShack(GameObject go, string boats)
		{
			Fields(go, "boatcount", boats);
			Boatshack shack = go.AddComponent<Boatshack>();
			shack.m_Front = Sprite("boatShackFront", go, 0f, 0f, -1f);
			shack.m_Front.SetActive(false);
			shack.m_BoatPrefab = Boat();
			return shack;
		}

		/// <summary>The glider shack is mended, and then shows its front.</summary>
		static ObjectBase Glidershack(GameObject go)
		{
			Glidershack shack = go.AddComponent<Glidershack>();
			shack.m_Front = Sprite("gliderShackFront", go, 0f, 0f, -1f);
			return shack;
		}

		/// <summary>The water's surface over the whole view, drawn by its texture and animation as the
		/// level's row says; the debug menu's water toggle shows it or hides it.</summary>
		static void WaterWaves()
		{
			GameObject waves = Sprite("waterWaves", null, 0f, 0f, 99f);
			SpriteRenderer renderer = waves.GetComponent<SpriteRenderer>();
			renderer.material.mainTexture = renderer.sprite.texture;
			waves.AddComponent<Animator>();
			waves.AddComponent<WaterWaves>();
		}

		static GameObject Boat()
		{
			GameObject boat = Sprite("boat", null, 0f, 0f, -4f);
			boat.AddComponent<LevelObject>().BalanceID = "Boat";
			BoatParts(boat);
			return Host.Prefab(boat);
		}

		/// <summary>A boat's wake, and its sprites, empty and carrying.</summary>
		static Boat BoatParts(GameObject go)
		{
			Build.Object("wake", go, 0f, 0f, 1f).AddComponent<ParticleSystem>();
			Boat boat = go.AddComponent<Boat>();
			boat.m_BoatNormalSprites = new[] { Resources.Load<Sprite>("game/boat") };
			boat.m_BoatCarrySprites = new[] { Resources.Load<Sprite>("game/boatCarry") };
			return boat;
		}

		/// <summary>A workbench is built, and then turns one resource into another.</summary>
		static ObjectBase WorkBench(GameObject go)
		{
			WorkBench bench = go.AddComponent<WorkBench>();
			bench.m_BuildIcon = Icon("buildIcon", go);
			return bench;
		}

		/// <summary>The spawner keeps its rafts hidden and sends one out now and then, as its dynamic
		/// fields say: the chance and time of a start, how many at once, their loads and speeds.</summary>
		static void RaftSpawner(float x, float y)
		{
			GameObject go = Build.Object("RaftSpawner", null, x, y, 0f);
			Build.Sprite(go, "game/raftSpawner");
			Fields(go, "spawnchance", "100", "spawnlimit", "1", "spawntime", "2 4", "restypes", "Wood Tool", "raftspeed", "100 150");
			go.AddComponent<HomeObject>();
			RaftSpawner spawner = go.AddComponent<RaftSpawner>();
			spawner.m_SpawnPrefab = Raft();
			spawner.m_ResourceTypes = "";
			spawner.m_Time = "";
			spawner.m_CoinProbabs = "";
			spawner.m_RaftSpeed = "";
		}

		/// <summary>A raft carries one load of each kind, shown one at a time, and a coin for the
		/// frenzy levels; what the worker clicks is the load.</summary>
		static GameObject Raft()
		{
			GameObject raft = Sprite("raft", null, 0f, 0f, -3f);
			raft.AddComponent<LevelObject>().BalanceID = "Raft";
			raft.AddComponent<ObstacleCreatureFake>();
			raft.AddComponent<Animator>();
			raft.AddComponent<Creature>().BalanceID = "raft";
			Raft r = raft.AddComponent<Raft>();
			r.CanTravelOnWater = true;
			string[] loads = { "Tool", "Wood", "Rock", "Seed" };
			foreach (string load in loads)
			{
				GameObject res = Sprite(load, raft, 0f, 10f, -1f);
				Build.Box(res, 40f, 40f);
				res.AddComponent<LevelObject>().BalanceID = load.ToLower() + "Res";
				res.AddComponent<Obstacle>();
			}
			GameObject coin = Sprite("CoinRaft", raft, 0f, 10f, -1f);
			coin.AddComponent<CircleCollider2D>().radius = 20f;
			coin.AddComponent<Animator>();
			coin.AddComponent<LevelObject>().BalanceID = "Coin";
			coin.AddComponent<CoinRaft>();
			Build.Object("Wake", raft, 0f, 0f, 1f).AddComponent<ParticleSystem>();
			return Host.Prefab(raft);
		}

		/// <summary>A dock on the rafts' way: its number in the way, the spawner, and the wait there.</summary>
		static void RaftGoal(string name, float x, float y, string id, string wait)
		{
			GameObject go = Sprite(name, null, x, y, 0f);
			Fields(go, "raftgoalid", id, "raftspawnerid", "RaftSpawner", "raftwaittime", wait);
			go.AddComponent<LevelObject>().BalanceID = "RaftGoal";
			go.AddComponent<RaftGoal>().RaftWaitTime = "";
		}

		static void WaterFields(params int[] fields)
		{
			foreach (int i in fields) GameObject.Find("/fields/field" + i).GetComponent<Field>().IsWater = true;
		}

		// ---- the pier and the diver (b03, whose tutorial points at the diver's stand) ----

		/// <summary>A built pier with a boat at it and a second one for its upgrade, a diver's stand,
		/// an oxygen station on the shore, and a wreck out on the water that the diver dives to.</summary>
		public static readonly LevelScenes.Layout Divers = new LevelScenes.Layout
		{
			Id = "b03",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { 0f, -200f }, new[] { -300f, -100f }, new[] { 0f, -100f },
				new[] { 100f, -200f }, new[] { 200f, -200f }, new[] { -100f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 6 }, new[] { 1, 3, 4, 10 }, new[] { 2 },
				new[] { 2, 5, 7 }, new[] { 4, 8 }, new[] { 1 }, new[] { 4, 8 },
				new[] { 5, 7, 9 }, new[] { 8 }, new[] { 2 },
			},
			Objects =
			{
				At("Boat", "Boat", "Boat", 5, 0, PierBoat),
				At("Boat", "Boat (1)", "Boat", 7, 0, PierBoat),
				At("Pier", "Pier", "Pier", 4, 1, Pier),
				At("DiverStand", "DiverStand", "DiverStand", 3, 1, DiverStand),
				At("Obstacle", "OxygenStation", "OxygenStation", 10),
				At("Obstacle", "Shipwreck", "Shipwreck", 9),
				At("Obstacle", "toolRes", "toolRes", 6),
				// The way opens from the van once the pier has launched its boat.
				At("Van", "Van", "Van", 0),
			},
			Link = placed =>
			{
				WaterFields(5, 7, 8, 9);
				placed["Pier"].GetComponent<Pier>().m_BoatBase = new[] { placed["Boat"].GetComponent<Boat>(), placed["Boat (1)"].GetComponent<Boat>() };
			},
		};

		static ObjectBase PierBoat(GameObject go)
		{
			go.GetComponent<BoxCollider2D>().size = Vector2.zero;
			return BoatParts(go);
		}

		/// <summary>The pier's level is its frame; each level launches one more of its boats.</summary>
		static ObjectBase Pier(GameObject go)
		{
			Pier pier = go.AddComponent<Pier>();
			pier.m_BuildIcon = Icon("buildIcon", go);
			pier.m_UpgradeIcon = Icon("upgradeIcon", go);
			return pier;
		}

		/// <summary>The stand counts its oxygen on its "Counter"; its diver dives from a boat.</summary>
		static ObjectBase DiverStand(GameObject go)
		{
			Sprite("Counter", go, 20f, 30f, -1f);
			DiverStand stand = Creaturestand<DiverStand>(go, null);
			stand.m_spawnPrefab = Diver();
			return stand;
		}

		static GameObject Diver()
		{
			GameObject diver = Helper<Diver>("diver", "diver");
			Diver d = diver.GetComponent<Diver>();
			d.CanTravelOnWater = true;
			GameObject bubbles = Build.Object("diverParticles", null, 0f, 0f, -1f);
			foreach (string name in new[] { "BubbleWakeBig", "BubbleWakeSmall", "CircleWake", "CircleWakeShadow" })
				Build.Object(name, bubbles, 0f, 0f, 0f).AddComponent<ParticleSystem>();
			bubbles.AddComponent<DiverParticles>();
			d.m_WaterParticlesPrefab = Host.Prefab(bubbles);
			return diver;
		}

		// ---- the sailboat (x01, whose tutorial points at the sailboat's pier) ----

		/// <summary>A sailboat waiting out on the water for its pier to be built; then, on a choice of
		/// resource, it sails its round over two goals and brings the resource back, unpacked on the
		/// shore for a worker to carry home.</summary>
		public static readonly LevelScenes.Layout Sailboat = new LevelScenes.Layout
		{
			Id = "x01",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { -300f, -100f }, new[] { 100f, -100f }, new[] { -100f, -300f },
				new[] { 200f, 0f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 5 }, new[] { 1, 3, 4, 7 }, new[] { 2 },
				new[] { 2, 6 }, new[] { 1 }, new[] { 4, 8 }, new[] { 2 },
				new[] { 6 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("SailboatPier", "SailDockC", "SailDockC", 3, 0, go => Dock<SailboatPier>(go, "sailSign")),
				At("NicoleBoat", "Sailboat", "Nicole", 4, 0, NicoleBoat),
				At("Obstacle", "sailboatRes", "toolResStandOne", 7),
				At("ObjectBase", "SailGoal1", "HeliGoal", 6, 0, Marker),
				At("ObjectBase", "SailGoal2", "HeliGoal", 8, 0, Marker),
				At("Obstacle", "toolRes", "toolRes", 5),
			},
			Link = placed =>
			{
				WaterFields(4, 6, 8);
				NicoleBoat boat = placed["Sailboat"].GetComponent<NicoleBoat>();
				boat.m_NicoleFirstGoal = placed["SailGoal1"];
				boat.m_NicoleSecondGoal = placed["SailGoal2"];
				boat.m_GeneratedResource = placed["sailboatRes"];
				// The goals are only spots on the water: they stand on no field, so they bar no way.
				placed["SailGoal1"].GetComponent<ObjectBase>().m_ParentField = null;
				placed["SailGoal2"].GetComponent<ObjectBase>().m_ParentField = null;
				placed["SailDockC"].GetComponent<SailboatPier>().m_ConnectedSailBoat = boat;
				ChoiceSet("Nicole", "none", "tool", "seed", "wood", "rock");
			},
		};

		static ObjectBase NicoleBoat(GameObject go)
		{
			ObstacleCreatureFake fake = go.AddComponent<ObstacleCreatureFake>();
			go.AddComponent<Creature>().BalanceID = "sailboat";
			NicoleBoat boat = go.AddComponent<NicoleBoat>();
			boat.CanTravelOnWater = true;
			Build.Object("NicoleWake", go, 0f, -40f, 1f).AddComponent<ParticleSystem>();
			Build.Object("NicoleKilwater", go, 0f, -40f, 1f).AddComponent<ParticleSystem>();
			GameObject sailor = Sprite("sailor", go, 15f, 0f, -1f);
			sailor.AddComponent<Animator>();
			sailor.AddComponent<NicoleWorker>().m_Direction = "sw";
			ResourcePrefabs(boat);
			boat.m_SwitchTypes = "tool wood";
			boat.m_PreparingTime = 1f;
			return fake;
		}

		// ---- parts ----

		/// <summary>A set of icons of the in-game choice menu, under the name of the object it is shown
		/// for; the objects' choices index the icons.</summary>
		internal static void ChoiceSet(string name, params string[] icons)
		{
			ChoiceMenu menu = ((GameObject)Object.FindObjectOfType<IngameMenu>().m_ChoiceMenuPrefab).GetComponent<ChoiceMenu>();
			ChoiceMenu.ChoiceSet set = new ChoiceMenu.ChoiceSet { Name = name, Icons = new Sprite[icons.Length] };
			for (int i = 0; i < icons.Length; i++) set.Icons[i] = Resources.Load<Sprite>("game/menu/choice/" + icons[i]);
			List<ChoiceMenu.ChoiceSet> sets = new List<ChoiceMenu.ChoiceSet>(menu.m_ChoiceSets);
			sets.Add(set);
			menu.m_ChoiceSets = sets.ToArray();
		}

	}
}
