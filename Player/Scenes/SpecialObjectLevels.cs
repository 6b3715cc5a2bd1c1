// The levels of the special objects, made with LevelScenes' Layout: water (b04), ... Each object is
// built with the parts and serialized values its script reads; the rows the scripts read for them
// ship in config/levelManager and config/balanceManager.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class SpecialObjectLevels
	{
		public static void Register()
		{
			LevelScenes.Register(Water);
			LevelScenes.Register(Treasures);
			LevelScenes.Register(Offerings);
		}

		static LevelScenes.Placed At(string kind, string name, string balanceID, int field, int frame = 0, System.Func<GameObject, ObjectBase> make = null)
		{
			return new LevelScenes.Placed { Kind = kind, Name = name, BalanceID = balanceID, Field = field, Frame = frame, Make = make };
		}

		static LevelScenes.Placed Regrown(string name, string balanceID, int field)
		{
			return new LevelScenes.Placed { Kind = "Obstacle", Name = name, BalanceID = balanceID, Field = field, Dy = 30f, Z = -1f };
		}

		// ---- water (b04, whose tutorial points at the pump) ----

		/// <summary>The van that can be upgraded once, a water stand with its carrier, a flowerbed
		/// that wants water before the way on opens to a pump still to build and a flowerbed beyond
		/// it, and a tool stand that draws on a water tank, which a carrier refills.</summary>
		public static readonly LevelScenes.Layout Water = new LevelScenes.Layout
		{
			Id = "b04",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -300f, -100f },
				new[] { -200f, -100f }, new[] { -300f, 0f }, new[] { -100f, -300f }, new[] { 200f, -200f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 7 }, new[] { 1, 3, 4, 8 }, new[] { 2 },
				new[] { 2, 5, 10 }, new[] { 4, 6 }, new[] { 5, 11 }, new[] { 1, 8, 9 },
				new[] { 7, 2 }, new[] { 7 }, new[] { 4 }, new[] { 6 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Waterstand", "WaterStand", "WaterStand", 10, 1, WaterStand),
				At("Obstacle", "Flowerbed", "Flowerbed", 5),
				At("Pump", "Pump", "Pump", 6, 0, Pump),
				At("Obstacle", "Flowerbed (1)", "Flowerbed", 11),
				new LevelScenes.Placed { Kind = "Stand", Name = "ToolStand", BalanceID = "ToolStand", Field = 8, Frame = 1, Generates = "toolResStandRes" },
				Regrown("toolResStandRes", "toolResStand", 8),
				At("WaterTank", "WaterTank", "WaterTank", 9, 0, WaterTank),
				At("Obstacle", "toolRes", "toolRes", 3),
			},
			Link = placed =>
			{
				placed["WaterTank"].GetComponent<WaterTank>().m_ConnectTo = placed["ToolStand"].GetComponent<Obstacle>();
			},
		};

		static ObjectBase WaterStand(GameObject go)
		{
			Spawner(go, 1);
			HomeObject home = go.AddComponent<HomeObject>();
			home.m_HeadPrefabs = new List<HomeHead> { new HomeHead("waterguy", Host.Prefab(Sprite("waterguyHead", null, 0f, 0f, 0f))) };
			Waterstand stand = go.AddComponent<Waterstand>();
			stand.m_BuildIcon = Sprite("buildIcon", go, 0f, 50f, -1f);
			stand.m_UpgradeIcon = Sprite("upgradeIcon", go, 0f, 50f, -1f);
			stand.m_spawnPrefab = Waterguy();
			return stand;
		}

		static ObjectBase Pump(GameObject go)
		{
			Spawner(go, 1);
			Pump pump = go.AddComponent<Pump>();
			pump.m_BuildIcon = Sprite("buildIcon", go, 0f, 50f, -1f);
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

		/// <summary>Where carriers stand while they fill up: one place each.</summary>
		static void Spawner(GameObject go, int places)
		{
			WaterSpawner spawner = go.AddComponent<WaterSpawner>();
			spawner.Dummies = new List<GameObject>();
			for (int i = 0; i < places; i++) spawner.Dummies.Add(Obj("dummy" + i, go, 20f * i - 20f, -20f, -1f));
		}

		static GameObject Waterguy()
		{
			GameObject guy = Sprite("waterguy", null, 0f, 0f, -5f);
			guy.AddComponent<Creature>().BalanceID = "waterguy";
			Waterguy w = guy.AddComponent<Waterguy>();
			w.IsPlayerCreature = true;
			w.m_CarryIcon = Sprite("carryIcon", guy, 0f, 40f, 0f);
			return Host.Prefab(guy);
		}

		// ---- treasures (a04, whose tutorial points at the locked chest) ----

		/// <summary>Crates holding tools and seeds, a coin, a balloon, an oil spill, and the rock,
		/// broken in two halves, in the way of the locked silver chest.</summary>
		public static readonly LevelScenes.Layout Treasures = new LevelScenes.Layout
		{
			Id = "a04",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { -100f, -300f }, new[] { -300f, -100f }, new[] { 0f, -200f },
				new[] { -100f, -100f }, new[] { 0f, -100f }, new[] { 100f, -100f }, new[] { -300f, -300f },
				new[] { -400f, -300f }, new[] { -200f, -100f }, new[] { -100f, -400f }, new[] { -300f, 0f },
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
				At("Crate", "CrateTool", "Crate", 3, 0, go => Crate(go, "toolRes")),
				At("Coin", "Coin", "Coin", 5, 0, Coin),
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

		static GameObject Resource(string balanceID)
		{
			GameObject res = Sprite(balanceID, null, 0f, 0f, 0f);
			Build.Box(res, 60f, 60f);
			res.AddComponent<LevelObject>().BalanceID = balanceID;
			res.AddComponent<Obstacle>();
			return Host.Prefab(res);
		}

		static ObjectBase Coin(GameObject go)
		{
			go.AddComponent<Animator>();
			return go.AddComponent<Coin>();
		}

		/// <summary>The rock shows four frames: whole, right half gone, left half gone, broken; its halves
		/// are invisible obstacles on the fields beside it, worked through clicks on the rock.</summary>
		static ObjectBase Rock(GameObject go)
		{
			Sprite[] frames = new Sprite[4];
			for (int i = 0; i < frames.Length; i++) frames[i] = Resources.Load<Sprite>("game/theRock" + i);
			Build.Set(go.GetComponent<FrameAssist>(), "m_Frames", frames);
			Obj("rockDust", go, 0f, 0f, -1f).AddComponent<ParticleSystem>();
			return go.AddComponent<TheRock>();
		}

		static ObjectBase RockHalf(GameObject go)
		{
			go.GetComponent<BoxCollider2D>().size = Vector2.zero;
			return go.AddComponent<TheRockObstacleFake>();
		}

		/// <summary>The chest's lock is an object of its own, which glows with the chest.</summary>
		static ObjectBase LockedChest(GameObject go)
		{
			GameObject lockObject = Sprite("Lock", go, 0f, 10f, -1f);
			lockObject.AddComponent<ObjectBase>();
			LockedChest chest = go.AddComponent<LockedChest>();
			chest.Lock = lockObject.GetComponent<FrameAssist>();
			return chest;
		}

		/// <summary>The spill is drawn by its particles only.</summary>
		static ObjectBase OilSpill(GameObject go)
		{
			Obj("oil", go, 0f, 0f, -1f).AddComponent<ParticleSystem>();
			Obj("oil (1)", go, 10f, -5f, -1f).AddComponent<ParticleSystem>();
			return go.AddComponent<OilSpill>();
		}

		// ---- offerings (c05) ----

		/// <summary>A chapel that is built into an altar asking for offerings, a trader that is rebuilt
		/// and then trades seeds for tools, and a cash statue that throws coins onto the field
		/// beside it.</summary>
		public static readonly LevelScenes.Layout Offerings = new LevelScenes.Layout
		{
			Id = "c05",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -300f },
				new[] { -100f, -200f }, new[] { -100f, -300f }, new[] { 0f, -200f }, new[] { 0f, -300f },
				new[] { -300f, -100f }, new[] { -300f, -300f }, new[] { -200f, -100f }, new[] { -400f, -100f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 8, 9 }, new[] { 1, 3, 4, 10 }, new[] { 2 },
				new[] { 2, 5, 6 }, new[] { 4 }, new[] { 4, 7 }, new[] { 6 },
				new[] { 1, 11 }, new[] { 1 }, new[] { 2 }, new[] { 8 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Chapel", "Chapel", "Chapel", 3, 0, Chapel),
				At("Trader", "Trader", "Trader", 5, 0, Trader),
				At("CashStatue", "CashStatue", "CashStatue", 7, 0, CashStatue),
				At("Coin", "CashStatueCoin", "Coin", 6, 0, Coin),
				At("Obstacle", "seedRes", "seedRes", 9),
				At("Obstacle", "seedRes (1)", "seedRes", 11),
				At("Obstacle", "toolRes", "toolRes", 10),
				At("Obstacle", "woodRes", "woodRes", 8),
			},
			// The statue throws its coin across the coin's field, which is drawn.
			Link = placed =>
			{
				Build.Set(placed["CashStatue"].GetComponent<Stand>(), "m_GeneratedResource", placed["CashStatueCoin"]);
				Build.Sprite(placed["CashStatueCoin"].GetComponent<ObjectBase>().m_ParentField.gameObject, "game/field");
			},
		};

		/// <summary>The offering asked for is drawn each time within the scene's bounds: "type min max"
		/// for each resource and "min max" for the sum; a prayer takes its time in seconds, and the
		/// altar then rests for its timeout.</summary>
		static ObjectBase Chapel(GameObject go)
		{
			Chapel chapel = go.AddComponent<Chapel>();
			chapel.m_BuildIcon = Sprite("buildIcon", go, 0f, 50f, -1f);
			chapel.m_FireObject = Sprite("altarFire", go, 0f, 0f, -1f);
			chapel.m_PrayCosts = "wood 0 1 seed 0 2 tool 0 2";
			chapel.m_PraySum = "1 3";
			chapel.m_PrayTime = 2f;
			chapel.m_PrayTimeout = 30f;
			return chapel;
		}

		/// <summary>The trade is "type value" pairs, paid where negative and gained where positive, and
		/// takes its time in milliseconds; its icons show them.</summary>
		static ObjectBase Trader(GameObject go)
		{
			Trader trader = go.AddComponent<Trader>();
			trader.m_TradeIO = "seed -2 tool 1";
			trader.m_TradeTime = 2000f;
			trader.m_BuildIcon = Sprite("buildIcon", go, 0f, 50f, -1f);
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
			Obj("coinSparkle", go, 0f, 20f, -1f).AddComponent<ParticleSystem>();
			CashStatue statue = go.AddComponent<CashStatue>();
			statue.m_BuildIcon = Sprite("buildIcon", go, 0f, 50f, -1f);
			statue.m_UpgradeIcon = Sprite("upgradeIcon", go, 0f, 50f, -1f);
			return statue;
		}

		// ---- parts ----

		static void Fields(GameObject go, params string[] nameValues)
		{
			List<DynamicFields.NameValue> fields = new List<DynamicFields.NameValue>();
			for (int i = 0; i < nameValues.Length; i += 2) fields.Add(new DynamicFields.NameValue { Name = nameValues[i], Value = nameValues[i + 1] });
			Build.Set(go.AddComponent<DynamicFields>(), "m_Fields", fields);
		}

		static GameObject Obj(string name, GameObject parent, float x, float y, float z)
		{
			return Build.Object(name, parent, x, y, z);
		}

		/// <summary>An object drawn by a (blank) sprite named after it, shown through its frame assist.</summary>
		static GameObject Sprite(string name, GameObject parent, float x, float y, float z)
		{
			GameObject go = Obj(name, parent, x, y, z);
			Build.Sprite(go, "game/" + name);
			go.AddComponent<FrameAssist>();
			return go;
		}

		static GameObject Effect(string name)
		{
			GameObject fx = Obj(name, null, 0f, 0f, 0f);
			fx.AddComponent<ParticleSystem>();
			return Host.Prefab(fx);
		}
	}
}
