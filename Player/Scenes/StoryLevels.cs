// Levels that the scripts name and that no other builder makes, made with LevelScenes' Layout: a06,
// whose escape the dialogue menu and the security guards' manager play, b06, whose sundial's
// dialogue ("b06sundial") the dialogue menu ends by resuming play, c06, the demolition level
// that the tutorial points at, and e09, the finale whose plants and cabinet the dialogue menu's
// outro bursts. Each object is built with the parts, serialized values and
// dynamic fields its script reads; the rows the scripts read for them ship in config/levelManager
// and config/balanceManager, their texts in the language and dialogue sheets.
using UnityEngine;

using static Player.LevelScenes;

namespace Player
{
	public static class StoryLevels
	{
		public static void Register()
		{
			LevelScenes.Register(Escape);
			LevelScenes.Register(Sundial);
			LevelScenes.Register(Demolition);
			LevelScenes.Register(Finale);
		}

		// ---- the escape (a06) ----

		/// <summary>The van with its worker, weeds and tools, the auto worker's shack that the tutorial
		/// points at, and a switch that opens the gate before the seeds. Once the goals are done the
		/// outro ("a06ready") shows the hangar, its map taken, closes it and sets up the escape: the
		/// workers run for the road while the three hidden guards of the guards' manager come out at
		/// their start fields and run to theirs; the level ends when all three have arrived.</summary>
		public static readonly LevelScenes.Layout Escape = new LevelScenes.Layout
		{
			Id = "a06",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -300f, -100f }, new[] { 0f, -100f },
				new[] { 200f, -200f }, new[] { 200f, -100f }, new[] { 200f, -300f }, new[] { -200f, -100f },
				new[] { -100f, -300f }, new[] { 100f, -100f }, new[] { 100f, 0f }, new[] { -100f, -100f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 6 }, new[] { 1, 3, 11 }, new[] { 2, 4, 12, 15 },
				new[] { 3, 5, 7 }, new[] { 4, 8, 9, 10, 13 }, new[] { 1 }, new[] { 4 },
				new[] { 5 }, new[] { 5 }, new[] { 5 }, new[] { 2 },
				new[] { 3 }, new[] { 5, 14 }, new[] { 13 }, new[] { 3 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Obstacle", "Weed", "Weed", 6),
				At("Obstacle", "Weed (1)", "Weed", 12),
				At("Obstacle", "toolRes", "toolRes", 11),
				At("Gate", "Gate", "Gate", 13),
				At("Switch", "Switch", "Switch", 7, 0, go =>
				{
					Fields(go, "gateobj", "Gate");
					return go.AddComponent<Switch>();
				}),
				At("Obstacle", "seedRes", "seedRes", 14),
				At("AutoWorkerStand", "AutoWorkerShack", "AutoWorkerShack", 15, 0, StandLevels.AutoWorkerShack, "AutoWorkerShackRes"),
				Regrown("AutoWorkerShackRes", "toolResStand", 15),
			},
			Link = placed =>
			{
				// The guards start on their own fields beyond the east edge.
				for (int i = 1; i <= 3; i++) GameObject.Find("/fields/field" + (7 + i)).name = "fieldStart" + i;
				GameObject manager = Build.Object("SecurityGuardsManager", null, 0f, 0f, -20f);
				manager.AddComponent<BoxCollider2D>();
				for (int i = 1; i <= 3; i++)
				{
					GameObject guard = Sprite("securityguardStory" + i, manager, 200f, -100f * i, -5f);
					guard.GetComponent<SpriteRenderer>().enabled = false;
					guard.AddComponent<Creature>().BalanceID = "securityguard";
					guard.AddComponent<A06SecurityguardStory>();
				}
				manager.AddComponent<A06SecurityGuards>();

				// The hangar the outro shows, with and without its map; both start faded out.
				GameObject hangar = Build.Object("a06Hangar", null, 0f, 0f, -30f);
				Sprite("hangarMap", hangar, 0f, 0f, 0f);
				Sprite("hangarNoMap", hangar, 0f, 0f, 0f);
				hangar.AddComponent<A06Hangar>();
			},
		};

		// ---- the sundial (b06) ----

		/// <summary>The van, weeds, tools and seeds, the exchange outpost and the worker's shack that the
		/// tutorial points at, and a broken sundial: mended with a tool, it plays the "b06sundial"
		/// dialogue with the game paused, and play goes on when the dialogue ends.</summary>
		public static readonly LevelScenes.Layout Sundial = new LevelScenes.Layout
		{
			Id = "b06",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { -300f, -100f }, new[] { -200f, -300f }, new[] { -100f, -100f },
				new[] { -300f, -300f }, new[] { -100f, -300f }, new[] { -200f, -100f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 5, 8 }, new[] { 1, 3, 6, 10 }, new[] { 2, 4, 7, 9 },
				new[] { 3 }, new[] { 1 }, new[] { 2 }, new[] { 3 },
				new[] { 1 }, new[] { 3 }, new[] { 2 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Obstacle", "toolRes", "toolRes", 5),
				At("Obstacle", "toolRes (1)", "toolRes", 6),
				At("Obstacle", "seedRes", "seedRes", 8),
				At("Obstacle", "Weed", "Weed", 2),
				At("Obstacle", "Weed (1)", "Weed", 7),
				At("Trader", "ExchangeOutpost", "ExchangeOutpost", 9, 0, SpecialObjectLevels.Trader),
				At("WorkerStand", "WorkerShack", "WorkerShack", 10),
				At("Obstacle", "Sundial", "Sundial", 4, 0, go =>
				{
					Fields(go, "triggerdialogue", "b06sundial");
					return go.AddComponent<Obstacle>();
				}),
			},
		};

		// ---- demolition (c06, whose tutorial points at the demolition stand, the rubble and the pit) ----

		/// <summary>The van, a demolition stand with its blaster, the pit where he digs up TNT for the
		/// stand, and rubble in the way: small heaps that take one TNT each and a big one that takes two.</summary>
		public static readonly LevelScenes.Layout Demolition = new LevelScenes.Layout
		{
			Id = "c06",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -300f, -100f }, new[] { -200f, -300f },
				new[] { -100f, -100f }, new[] { -100f, -300f }, new[] { 0f, -100f }, new[] { 0f, -300f },
				new[] { 200f, -200f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 6 }, new[] { 1, 3, 7 }, new[] { 2, 4, 8, 9 },
				new[] { 3, 5, 10, 11 }, new[] { 4, 12 }, new[] { 1 }, new[] { 2 },
				new[] { 3 }, new[] { 3 }, new[] { 4 }, new[] { 4 },
				new[] { 5 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Demostand", "DemoStand", "DemoStand", 6, 1, Demostand),
				At("Obstacle", "DemoPit", "DemoPit", 7),
				At("Obstacle", "DemoSmall (1)", "DemoSmall", 8),
				At("Obstacle", "DemoSmallB (1)", "DemoSmallB", 9),
				At("Obstacle", "DemoSmall (2)", "DemoSmall", 10),
				At("Obstacle", "DemoSmallB (3)", "DemoSmallB", 11),
				At("Obstacle", "DemoSmallB (4)", "DemoSmallB", 5),
				At("Obstacle", "DemoBig", "DemoBig", 12),
			},
		};

		// ---- the finale (e09) ----

		/// <summary>The last level: its opening dialogue ("e09begin") leads straight into play. The van,
		/// tools and seeds, weeds in the way, a tool stand, the garden of twelve flowerbeds that the
		/// player plants with one of two flowers (WoodEPlant1-3, RockEPlant1-3, SpecialEPlant1-3,
		/// PotEPlant1-3) and the cabinet with the diamond (frame 0; frame 1 without it). Its outro
		/// ("e09outro") bursts the plants, takes the diamond and grows the plants back.</summary>
		public static readonly LevelScenes.Layout Finale = new LevelScenes.Layout
		{
			Id = "e09",
			// The beds (9-14, 15-20) are each off the path (21-26) between their rows: a bed that
			// can be planted anew stays to be worked on (Plant.isDead), so no way leads across one.
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -300f, -100f }, new[] { -100f, -100f },
				new[] { 0f, -100f }, new[] { -300f, 0f }, new[] { -200f, 0f }, new[] { -100f, 0f },
				new[] { 0f, 0f }, new[] { 100f, 0f }, new[] { 200f, 0f }, new[] { -300f, 200f },
				new[] { -200f, 200f }, new[] { -100f, 200f }, new[] { 0f, 200f }, new[] { 100f, 200f },
				new[] { 200f, 200f }, new[] { -300f, 100f }, new[] { -200f, 100f }, new[] { -100f, 100f },
				new[] { 0f, 100f }, new[] { 100f, 100f }, new[] { 200f, 100f }, new[] { -400f, 0f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 6, 0, 2 }, new[] { 1, 3 }, new[] { 7, 2, 4 },
				new[] { 8, 3, 5 }, new[] { 4 }, new[] { 27, 1 }, new[] { 3 },
				new[] { 12, 4 }, new[] { 21 }, new[] { 22 }, new[] { 23 },
				new[] { 24, 8 }, new[] { 25 }, new[] { 26 }, new[] { 21 },
				new[] { 22 }, new[] { 23 }, new[] { 24 }, new[] { 25 },
				new[] { 26 }, new[] { 15, 27, 9, 22 }, new[] { 16, 21, 10, 23 }, new[] { 17, 22, 11, 24 },
				new[] { 18, 23, 12, 25 }, new[] { 19, 24, 13, 26 }, new[] { 20, 25, 14 }, new[] { 21, 6 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Obstacle", "toolRes", "toolRes", 2),
				At("Obstacle", "seedRes", "seedRes", 6),
				At("Obstacle", "Weed", "Weed", 3),
				At("Obstacle", "Weed (1)", "Weed", 7),
				At("Stand", "toolResStand", "ToolStand", 5, generates: "toolResStandRes"),
				Regrown("toolResStandRes", "toolResStand", 5),
				Bed("WoodEPlant1", 9), Bed("WoodEPlant2", 10), Bed("WoodEPlant3", 11),
				Bed("RockEPlant1", 12), Bed("RockEPlant2", 13), Bed("RockEPlant3", 14),
				Bed("SpecialEPlant1", 15), Bed("SpecialEPlant2", 16), Bed("SpecialEPlant3", 17),
				Bed("PotEPlant1", 18), Bed("PotEPlant2", 19), Bed("PotEPlant3", 20),
			},
			Link = placed =>
			{
				FrameAssist cabinet = Sprite("e09Cabinet", null, 300f, -100f, 0f).GetComponent<FrameAssist>();
				cabinet.Frames = MenuParts.Frames("game/e09Cabinet", 2);
				SpecialObjectLevels.ChoiceSet("flowerPlant", "flowerPlant1", "flowerPlant2");
			},
		};

		/// <summary>The stand counts its TNT on its "Counter"; built (frame 1) it has its blaster from the start.</summary>
		static ObjectBase Demostand(GameObject go)
		{
			Sprite("Counter", go, 20f, 30f, -1f);
			Demostand stand = Creaturestand<Demostand>(go, null);
			GameObject guy = Helper<Demoguy>("demoguy", "demoguy");
			guy.GetComponent<Demoguy>().SmallExplosionPrefab = Effect("explosionSmall");
			guy.GetComponent<Demoguy>().BigExplosionPrefab = Effect("explosionBig");
			stand.m_spawnPrefab = guy;
			return stand;
		}
	}
}
