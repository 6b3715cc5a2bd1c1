// The levels of the raiders, their helpers and the special modes, made with LevelScenes' Layout:
// burglars and vandals (c02), wolves and other animals (b01), insects, scorpions and ghosts (d03), and
// the four modes that a level's SpecialValue turns on: Coin Frenzy (a07), Animal Frenzy (b10), Thief
// Mode (c10) and Explora Mode (d11). Each object is built with the parts and serialized
// values its script reads; the rows the scripts read for them ship in config/levelManager and
// config/balanceManager.
using System.Collections.Generic;
using UnityEngine;

using static Player.LevelScenes;

namespace Player
{
	public static class HazardLevels
	{
		public static void Register()
		{
			LevelScenes.Register(Burglars);
			LevelScenes.Register(Animals);
			LevelScenes.Register(Insects);
			LevelScenes.Register(CoinFrenzy);
			LevelScenes.Register(AnimalFrenzy);
			LevelScenes.Register(ThiefMode);
			LevelScenes.Register(ExploraMode);
		}

		// ---- burglars and vandals (c02) ----

		/// <summary>The van, a security stand with its guard, seeds that burglars steal, a tool stand that
		/// vandals break, a shack that hires a guard who watches the crossing, the spawners at the
		/// east edge, the vandals' behind a weed, and an alarm whose building turns the burglars'
		/// spawner off; by the van, an expert shack that hires a resource or a security expert, and a
		/// switchable stand of a worker or a guard.</summary>
		public static readonly LevelScenes.Layout Burglars = new LevelScenes.Layout
		{
			Id = "c02",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { 200f, -200f }, new[] { -300f, -100f },
				new[] { -100f, -100f }, new[] { 100f, -100f }, new[] { 0f, -300f }, new[] { -200f, -300f },
				new[] { 300f, -200f }, new[] { -200f, -100f }, new[] { -300f, -300f }, new[] { -100f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 7, 14 }, new[] { 1, 3, 11, 13 }, new[] { 2, 4, 8, 15 },
				new[] { 3, 5, 10 }, new[] { 4, 6, 9 }, new[] { 5, 12 }, new[] { 1 },
				new[] { 3 }, new[] { 5 }, new[] { 4 }, new[] { 2 },
				new[] { 6 }, new[] { 2 }, new[] { 1 }, new[] { 3 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Securitystand", "SecurityStand", "SecurityStand", 7, 1, Securitystand),
				At("Obstacle", "seedRes", "seedRes", 8, 0, Stealable),
				At("Obstacle", "seedRes (1)", "seedRes", 9, 0, Stealable),
				At("Stand", "ToolStand", "ToolStand", 11, 1, null, "toolResStandRes"),
				Regrown("toolResStandRes", "toolResStand", 11),
				At("AutoShack", "SecurityShack", "SecurityShack", 10, 0, SecurityShack),
				At("Alarm", "Alarm", "Alarm", 13, 0, go =>
				{
					Build.Object("alarmPulse", go, 0f, 20f, -1f).AddComponent<ParticleSystem>();
					return go.AddComponent<Alarm>();
				}),
				At("Obstacle", "Weed", "Weed", 12, 0, VandalsWay),
				At("ExpertShack", "ExpertShack", "ExpertShack", 14, 0, SecurityExperts),
				At("SwitchableWorkerStand", "SwitchableWorkerStand", "SwitchableWorkerStand", 15, 0, GuardOrWorker),
			},
			Link = placed =>
			{
				Workers(placed["Van"]);
				StandLevels.WorkerChoices();
				placed["SecurityShack"].GetComponent<AutoShack>().m_FieldToWatch = FieldOf(4);
				BurglarSpawner burglars = Spawner<BurglarSpawner>("BurglarSpawner", 6);
				burglars.m_SpawnPrefab = Raider<Burglar>("Burglar", "burglar", "BurglarObjFake", "Burglar");
				burglars.m_SpawnChance = 100;
				burglars.m_SpawnLimit = 2;
				burglars.m_SpawnTime = new Vector2(4f, 8f);
				placed["Alarm"].GetComponent<Alarm>().m_Spawner = burglars;
				VandalSpawner vandals = Spawner<VandalSpawner>("VandalSpawner", 12);
				Fields(vandals.gameObject, "spawnChance", "100", "spawnLimit", "1", "spawnTime", "20 30");
				GameObject vandal = Raider<Vandal>("Vandal", "vandal", "VandalObjFake");
				vandal.GetComponent<Vandal>().m_DestroyEffectPrefab = Effect("vandalDestroy");
				vandals.m_SpawnPrefab = vandal;
			},
		};

		/// <summary>What burglars and crows look for: an object tagged Stealable.</summary>
		static ObjectBase Stealable(GameObject go)
		{
			go.tag = "Stealable";
			return go.AddComponent<Obstacle>();
		}

		/// <summary>The weed on the vandals' way, by their spawner: once it is cut, no more vandals come.</summary>
		static ObjectBase VandalsWay(GameObject go)
		{
			Fields(go, "deactivateburglarspawner", "VandalSpawner");
			return go.AddComponent<Obstacle>();
		}

		static ObjectBase Securitystand(GameObject go)
		{
			return Creaturestand<Securitystand>(go, Helper<Securityguard>("securityguard", "securityguard"));
		}

		/// <summary>A shack whose guard, once hired, goes to the field it watches and chases every
		/// burglar that steps on it, for as many jobs as its counter shows.</summary>
		static ObjectBase SecurityShack(GameObject go)
		{
			return AutoShack(go, Helper<AutoSecurityGuy>("autoSecurityGuy", "securityguard"), "tool 1");
		}

		/// <summary>Hired for a tool, the security expert chases off the nearest burglar in view, one
		/// after another.</summary>
		static ObjectBase SecurityExperts(GameObject go)
		{
			ExpertShack shack = StandLevels.Shack(go, "tool 1 1", "1 1");
			shack.m_WorkerResourceExpertPrefab = StandLevels.Expert<Worker>("resourceExpert", "worker", CreatureBase.ExpertType.Resource);
			shack.m_SecurityExpertPrefab = StandLevels.Expert<Securityguard>("securityExpert", "securityguard", CreatureBase.ExpertType.Security);
			return shack;
		}

		static ObjectBase GuardOrWorker(GameObject go)
		{
			SwitchableWorkerStand stand = StandLevels.Switchable(go);
			stand.m_WorkerPrefab = Helper<Worker>("worker", "worker");
			stand.m_SecurityPrefab = Helper<Securityguard>("securityguard", "securityguard");
			return stand;
		}

		// ---- wolves and other animals (b01, whose tutorial points at the animal stand and the wolf) ----

		/// <summary>The van, an animal stand to build, wolves that sit in the way of crates and seeds, a
		/// tool stand that the spawner's wolves go for, a snake before another crate, seeds that crows
		/// come for, a mole that pops up here and there, and a shack that hires a hunter for the
		/// crossing.</summary>
		public static readonly LevelScenes.Layout Animals = new LevelScenes.Layout
		{
			Id = "b01",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { 200f, -200f }, new[] { -300f, -100f },
				new[] { -200f, -100f }, new[] { -200f, 0f }, new[] { 0f, -100f }, new[] { 0f, -300f },
				new[] { 100f, -300f }, new[] { 200f, -300f }, new[] { -100f, -300f }, new[] { -100f, -100f },
				new[] { -100f, 0f }, new[] { 100f, -100f }, new[] { 100f, 0f }, new[] { 200f, -100f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 7 }, new[] { 1, 3, 8 }, new[] { 2, 4, 14, 15 },
				new[] { 3, 5, 10, 11 }, new[] { 4, 6, 12, 17 }, new[] { 5, 19 }, new[] { 1 },
				new[] { 2, 9 }, new[] { 8 }, new[] { 4 }, new[] { 4 },
				new[] { 5, 13 }, new[] { 12 }, new[] { 3 }, new[] { 3, 16 },
				new[] { 15 }, new[] { 5, 18 }, new[] { 17 }, new[] { 6 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Animalstand", "AnimalStand", "AnimalStand", 7, 0, Animalstand),
				At("WolfStatic", "WolfStatic", "WolfStatic", 8, 0, WolfStatic),
				At("Obstacle", "toolRes", "toolRes", 9),
				At("Stand", "ToolStand", "ToolStand", 10, 1, null, "toolResStandRes"),
				Regrown("toolResStandRes", "toolResStand", 10),
				At("AutoShack", "AnimalShack", "AnimalShack", 11, 0, AnimalShack),
				At("Snake", "Snake", "Snake", 12, 0, Snake),
				At("Obstacle", "toolRes (1)", "toolRes", 13),
				At("Obstacle", "seedRes", "seedRes", 14, 0, Stealable),
				At("WolfStatic", "WolfStatic (1)", "WolfStatic", 15, 0, WolfStatic),
				At("Obstacle", "toolRes (2)", "toolRes", 16),
				At("WolfStatic", "WolfStatic (2)", "WolfStatic", 17, 0, WolfStatic),
				At("Obstacle", "seedRes (1)", "seedRes", 18, 0, Stealable),
				At("WolfStatic", "WolfStatic (3)", "WolfStatic", 19, 0, WolfStatic),
			},
			Link = placed =>
			{
				Workers(placed["Van"]);
				placed["AnimalShack"].GetComponent<AutoShack>().m_FieldToWatch = FieldOf(4);
				WolfSpawner wolves = Spawner<WolfSpawner>("WolfSpawner", 6);
				wolves.m_SpawnPrefab = Wolf<WolfDynamic>("Wolf", "WolfDynamic");
				wolves.m_SpawnChance = 100;
				wolves.m_SpawnLimit = 2;
				wolves.m_SpawnTime = new Vector2(6f, 12f);
				CrowSpawner crows = Spawner<CrowSpawner>("CrowSpawner", 6);
				// Out of the view to the right, where the crows fly in from (and off to), so none waits on screen.
				crows.transform.position = new Vector3(800f, 100f, 0f);
				Fields(crows.gameObject, "spawnChance", "100", "spawnLimit", "1", "spawnTime", "25 35");
				crows.m_SpawnCrowPrefab = Crow("Crow");
				Moles(-300f, 50f, 150f, 0f);
			},
		};

		static ObjectBase Animalstand(GameObject go)
		{
			return Creaturestand<Animalstand>(go, Helper<Animalhunter>("animalhunter", "animalhunter"));
		}

		static ObjectBase AnimalShack(GameObject go)
		{
			return AutoShack(go, Helper<AutoAnimalHunter>("autoAnimalHunter", "animalhunter"), "tool 1");
		}

		/// <summary>A wolf that stays where it sits, in the way, until a hunter sends it off; after that
		/// the spawner's wolves dare to go for the stands.</summary>
		static ObjectBase WolfStatic(GameObject go)
		{
			return Sitter<WolfStatic>(go, "wolf");
		}

		static ObjectBase Snake(GameObject go)
		{
			return Sitter<Snake>(go, "snake");
		}

		/// <summary>A creature placed on its field, which it blocks until it is sent off.</summary>
		static ObjectBase Sitter<T>(GameObject go, string creatureID) where T : Snake
		{
			go.AddComponent<Creature>().BalanceID = creatureID;
			ObstacleCreatureFake fake = go.AddComponent<ObstacleCreatureFake>();
			go.AddComponent<T>().m_DestroyEffectPrefab = Effect("destroyEffect");
			return fake;
		}

		static GameObject Wolf<T>(string name, string fakeID) where T : WolfDynamic
		{
			GameObject wolf = Raider<T>(name, "wolf", fakeID);
			T w = wolf.GetComponent<T>();
			Build.Set(w, "m_AttackSoundName", "g_wolf_growl");
			Build.Set(w, "m_DissapearSoundName", "g_wolf_growl");
			return wolf;
		}

		/// <summary>A crow: it flies to the nearest seed, sits on it a while and flies off with it; its
		/// collider is on while it sits.</summary>
		static GameObject Crow(string name)
		{
			GameObject go = Sprite(name, null, 0f, 0f, -6f);
			go.AddComponent<CircleCollider2D>().radius = 25f;
			go.AddComponent<LevelObject>().BalanceID = "Crow";
			go.AddComponent<Creature>().BalanceID = "crow";
			// The crow answers the raycast before its fake: it is sorted in front of the seed it sits on.
			go.AddComponent<Crow>();
			go.AddComponent<CrowFake>();
			return Host.Prefab(go);
		}

		/// <summary>The mole spawner with its mole and two spawn points (a01's tutorial shows the mole at the second).</summary>
		internal static void Moles(float x0, float y0, float x1, float y1)
		{
			MoleSpawner moles = Build.Object("MoleSpawner", null, 0f, 0f, 0f).AddComponent<MoleSpawner>();
			moles.m_Mole = Mole();
			moles.m_SpawnPoints = new[] { Build.Object("molePoint", moles.gameObject, x0, y0, 0f).transform, Build.Object("molePoint (1)", moles.gameObject, x1, y1, 0f).transform };
			moles.m_SpawnTimeRange = new Vector2(8f, 15f);
			moles.m_StayTimeRange = new Vector2(3f, 5f);
		}

		/// <summary>The mole: a click while it is up pays its bonus; its mound shows where it dug.</summary>
		static Mole Mole()
		{
			GameObject go = Sprite("Mole", null, 0f, 0f, -3f);
			Build.Box(go, 40f, 40f);
			go.AddComponent<LevelObject>().BalanceID = "Mole";
			go.AddComponent<Animator>();
			Mole mole = go.AddComponent<Mole>();
			mole.m_Mound = Sprite("mound", go, 0f, -10f, 1f).GetComponent<SpriteRenderer>();
			mole.m_DirtParticlesPrefab = Effect("moleDirt");
			mole.m_PebbleParticlesPrefab = Effect("molePebbles");
			mole.m_OnMouseUpParticlesPrefab = Effect("moleClick");
			return mole;
		}

		// ---- insects, scorpions and ghosts (d03, whose tutorial points at the insect stand and the mosquitos) ----

		/// <summary>The van, an insect stand to build and an animal stand with its hunter, mosquitos on the
		/// ways, a wasp hive whose swarm turns angry once a swarm is killed, a scorpion by the road, and a
		/// ghost stand with a grave whose clearing lets the ghosts out; by the van, an expert shack that
		/// hires an insect or an animal expert, and a switchable stand of an insect man or a ghost
		/// hunter.</summary>
		public static readonly LevelScenes.Layout Insects = new LevelScenes.Layout
		{
			Id = "d03",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { 200f, -200f }, new[] { -300f, -100f },
				new[] { -200f, -100f }, new[] { -200f, 0f }, new[] { 0f, -100f }, new[] { 0f, -300f },
				new[] { 100f, -100f }, new[] { 200f, -100f }, new[] { -300f, -300f }, new[] { 300f, -200f },
				new[] { -100f, -100f }, new[] { 100f, -300f }, new[] { 200f, -300f }, new[] { -300f, -350f },
				new[] { -200f, -300f }, new[] { -400f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 7, 14, 21 }, new[] { 1, 3, 8, 20 }, new[] { 2, 4, 16 },
				new[] { 3, 5, 10, 11 }, new[] { 4, 6, 12, 17 }, new[] { 5, 15, 18 }, new[] { 1 },
				new[] { 2, 9 }, new[] { 8 }, new[] { 4 }, new[] { 4 },
				new[] { 5, 13 }, new[] { 12 }, new[] { 1, 19 }, new[] { 6 },
				new[] { 3 }, new[] { 5 }, new[] { 6 }, new[] { 14 },
				new[] { 2 }, new[] { 1 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("InsectStand", "InsectStand", "InsectStand", 7, 0, InsectStand),
				At("Wasp", "MosquitosObj", "Mosquitos", 8, 0, Mosquitos),
				At("Obstacle", "toolRes", "toolRes", 9),
				At("WaspHive", "WaspHive", "WaspHive", 10, 0, WaspHive),
				At("Animalstand", "AnimalStand", "AnimalStand", 14, 1, Animalstand),
				At("Scorpion", "ScorpionObj", "ScorpionObj", 3, 0, Scorpion),
				At("Ghoststand", "GhostStand", "GhostStand", 11, 0, Ghoststand),
				At("Obstacle", "Grave", "Grave", 12, 0, Grave),
				At("Obstacle", "toolRes (1)", "toolRes", 13),
				At("Wasp", "MosquitosObj (2)", "Mosquitos", 16, 0, Mosquitos),
				At("Wasp", "MosquitosObj (3)", "Mosquitos", 17, 0, Mosquitos),
				At("Wasp", "MosquitosObj (4)", "Mosquitos", 18, 0, Mosquitos),
				At("Wasp", "MosquitosObj (5)", "Mosquitos", 19, 0, Mosquitos),
				At("ExpertShack", "ExpertShack", "ExpertShack", 20, 0, InsectOrAnimalExperts),
				At("SwitchableWorkerStand", "SwitchableWorkerStand", "SwitchableWorkerStand", 21, 0, InsectOrGhostHunter),
			},
			Link = placed =>
			{
				Workers(placed["Van"]);
				StandLevels.WorkerChoices();
				GhostSpawner ghosts = Spawner<GhostSpawner>("GhostSpawner", 15);
				Fields(ghosts.gameObject, "spawnChance", "100", "spawnLimit", "2", "spawnTime", "5 10");
				ghosts.m_SpawnPrefab = Raider<Ghost>("Ghost", "ghost", "Ghost");
			},
		};

		static ObjectBase InsectStand(GameObject go)
		{
			return Creaturestand<InsectStand>(go, Helper<InsectGuy>("insectguy", "insectguy"));
		}

		static ObjectBase Ghoststand(GameObject go)
		{
			return Creaturestand<Ghoststand>(go, Helper<Ghosthunter>("ghosthunter", "ghosthunter"));
		}

		/// <summary>Hired for a tool, the insect expert sprays the hive's wasps, and the animal expert
		/// chases off the nearest animal a hunter chases, one after another.</summary>
		static ObjectBase InsectOrAnimalExperts(GameObject go)
		{
			ExpertShack shack = StandLevels.Shack(go, "tool 1 1", "1 1");
			shack.m_InsectguyExpertPrefab = StandLevels.Expert<InsectGuy>("insectExpert", "insectguy", CreatureBase.ExpertType.Insect);
			shack.m_AnimalHunterExpertPrefab = StandLevels.Expert<Animalhunter>("animalExpert", "animalhunter", CreatureBase.ExpertType.Animal);
			return shack;
		}

		static ObjectBase InsectOrGhostHunter(GameObject go)
		{
			SwitchableWorkerStand stand = StandLevels.Switchable(go);
			stand.m_InsectguyPrefab = Helper<InsectGuy>("insectguy", "insectguy");
			stand.m_GhostHunterPrefab = Helper<Ghosthunter>("ghosthunter", "ghosthunter");
			return stand;
		}

		/// <summary>A grave whose clearing tells the ghost spawner that its way is open.</summary>
		static ObjectBase Grave(GameObject go)
		{
			Fields(go, "callGhostSpawner", "GhostSpawner");
			return go.AddComponent<Obstacle>();
		}

		/// <summary>A swarm placed on its field, which it blocks until the insect man clears it.</summary>
		static ObjectBase Mosquitos(GameObject go)
		{
			return Swarm(go, "MosquitoLeft", "MosquitoRight");
		}

		/// <summary>A hive: its swarm lives at it, still, until the first swarm dies, and then roams.</summary>
		static ObjectBase WaspHive(GameObject go)
		{
			WaspHive hive = go.AddComponent<WaspHive>();
			GameObject wasp = Sprite("Wasp", null, 0f, 0f, -6f);
			Build.Box(wasp, 40f, 40f);
			wasp.AddComponent<LevelObject>().BalanceID = "Wasp";
			Swarm(wasp, "WaspLeft", "WaspRight");
			wasp.tag = "Wasp";
			hive.m_WaspPrefab = Host.Prefab(wasp);
			return hive;
		}

		/// <summary>A swarm: two particle systems, and a glow it puts on the worker it dazes.</summary>
		static ObjectBase Swarm(GameObject go, string left, string right)
		{
			Build.Object(left, go, -10f, 0f, 0f).AddComponent<ParticleSystem>();
			Build.Object(right, go, 10f, 0f, 0f).AddComponent<ParticleSystem>();
			go.AddComponent<Creature>().BalanceID = "wasp";
			ObstacleCreatureFake fake = go.AddComponent<ObstacleCreatureFake>();
			Wasp wasp = go.AddComponent<Wasp>();
			wasp.m_GlowEffectPrefab = Effect("waspGlow");
			wasp.m_AttackRange = 60;
			wasp.m_AttackCooldown = 6f;
			go.tag = "Wasp";
			return fake;
		}

		static ObjectBase Scorpion(GameObject go)
		{
			go.AddComponent<Creature>().BalanceID = "scorpion";
			ObstacleCreatureFake fake = go.AddComponent<ObstacleCreatureFake>();
			// It keeps within this distance of where it started: the next fields but no further.
			go.AddComponent<Scorpion>().SCORPION_MAX_DISTANCE = 150;
			return fake;
		}

		// ---- Coin Frenzy (a07) ----

		/// <summary>Coins to pick up against the clock, and a friend's van behind weeds: clearing them lets
		/// the friend join. The finish button is there from the start.</summary>
		public static readonly LevelScenes.Layout CoinFrenzy = new LevelScenes.Layout
		{
			Id = "a07",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { 200f, -200f }, new[] { 300f, -200f },
				new[] { -200f, -100f }, new[] { -100f, -300f }, new[] { 0f, -100f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2 }, new[] { 1, 3, 8 }, new[] { 2, 4, 9 },
				new[] { 3, 5, 10 }, new[] { 4, 6 }, new[] { 7, 5 }, new[] { 6 },
				new[] { 2 }, new[] { 3 }, new[] { 4 },
			},
			Objects =
			{
				At("Van", "Van1", "Van", 0),
				At("Coin", "Coin", "Coin", 2, 0, CoinObject),
				At("Coin", "Coin (1)", "Coin", 4, 0, CoinObject),
				At("Coin", "Coin (2)", "Coin", 8, 0, CoinObject),
				At("Coin", "Coin (3)", "Coin", 9, 0, CoinObject),
				At("Coin", "Coin (4)", "Coin", 10, 0, CoinObject),
				At("Obstacle", "Weed", "Weed", 5),
				At("Van", "Van2", "Van", 7),
			},
			Link = placed =>
			{
				Workers(placed["Van1"]);
				Workers(placed["Van2"]);
			},
		};

		// ---- Animal Frenzy (b10) ----

		/// <summary>Flowerbeds that waves of wolves come to eat, hunters to chase them off, an alarm that
		/// warns of a wave, and a friend's van behind weeds.</summary>
		public static readonly LevelScenes.Layout AnimalFrenzy = new LevelScenes.Layout
		{
			Id = "b10",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { 200f, -200f }, new[] { -200f, -100f },
				new[] { 0f, -100f }, new[] { -100f, -300f }, new[] { 100f, -300f }, new[] { 100f, -400f },
				new[] { 200f, -400f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2 }, new[] { 1, 3, 7 }, new[] { 2, 4, 9 },
				new[] { 3, 5, 8 }, new[] { 4, 6, 10 }, new[] { 5 }, new[] { 2 },
				new[] { 4 }, new[] { 3 }, new[] { 5, 11 }, new[] { 12, 10 },
				new[] { 11 },
			},
			Objects =
			{
				At("Van", "Van1", "Van", 0),
				At("Plant", "flowerPlant", "flowerPlant", 7, 5, Plant),
				At("Plant", "flowerPlant (1)", "flowerPlant", 8, 5, Plant),
				At("Plant", "flowerPlant (2)", "flowerPlant", 9, 5, Plant),
				At("Obstacle", "Weed", "Weed", 10),
				At("Van", "Van2", "Van", 12),
			},
			Link = placed =>
			{
				GameObject hunter = Helper<Animalhunter>("worker", "animalhunter");
				foreach (string van in new[] { "Van1", "Van2" })
				{
					Workers(placed[van]);
					Build.Set(placed[van].GetComponent<Van>(), "m_spawnPrefabAnimalFrenzy", hunter);
				}
				// The flowerbeds' particles when a wolf is at them.
				Host.RegisterAsset("game/assets/common/fx/Repair", Effect("Repair"));
				GameObject spawnerObject = Build.Object("WolfFrenzySpawner", null, 200f, -200f, 0f);
				spawnerObject.AddComponent<HomeObject>().m_HeadPrefabs = new List<HomeHead>();
				GameObject wolf = Wolf<WolfAnimalFrenzy>("WolfFrenzy", "WolfDynamicFrenzy");
				WolfAnimalFrenzy frenzyWolf = wolf.GetComponent<WolfAnimalFrenzy>();
				Build.Set(frenzyWolf, "m_DestroyEffectPrefab", Effect("plantDestroy"));
				Build.Set(frenzyWolf, "m_DissapearSound", "g_wolf_growl");
				Build.Set(frenzyWolf, "m_PlantAttackSound", "g_wolf_growl");
				WolfFrenzySpawner waves = spawnerObject.AddComponent<WolfFrenzySpawner>();
				waves.m_SpawnPrefab = wolf;
				Build.Set(waves, "m_WaveList", new[] { new Vector3(5f, 2f, 3f), new Vector3(40f, 3f, 3f) });
				Build.Set(waves, "m_TargetField", FieldOf(4));
				Build.Set(waves, "m_Alarm", Alarm());
				Build.Set(waves, "m_RandomSpawnerActivateOffset", 5f);
				Build.Set(waves, "m_RandomSpawnerDeactivateOffset", 5f);
				WolfFrenzyRandomSpawner random = spawnerObject.AddComponent<WolfFrenzyRandomSpawner>();
				random.m_SpawnPrefab = wolf;
				random.m_SpawnChance = 100;
				random.m_SpawnLimit = 1;
				random.m_SpawnTime = new Vector2(15f, 25f);
			},
		};

		static ObjectBase Plant(GameObject go)
		{
			return go.AddComponent<Plant>();
		}

		/// <summary>The alarm that pulses before a wave: its light is a sprite with a sprite inside.</summary>
		static AlarmFrenzy Alarm()
		{
			GameObject go = Sprite("AlarmFrenzy", null, 250f, -100f, 0f);
			GameObject light = Sprite("AlarmLight", go, 0f, 20f, -1f);
			Sprite("light", Sprite("light", light, 0f, 0f, 0f), 0f, 0f, 0f);
			AlarmLight lights = light.AddComponent<AlarmLight>();
			Build.Set(lights, "m_AngularVelocity", 90f);
			Build.Set(lights, "m_FadeTime", 0.5f);
			Build.Set(lights, "m_MaxAlpha", 200);
			AlarmFrenzy alarm = go.AddComponent<AlarmFrenzy>();
			Build.Set(alarm, "m_Light", lights);
			Build.Set(alarm, "m_AlarmSound", "g_alarm");
			return alarm;
		}

		// ---- Thief Mode (c10, which the scripts' thief-mode gate puzzles name) ----

		/// <summary>The thief comes out where the van stands and walks where the player clicks; loot to
		/// take, and a guard who walks his round between two waypoints and sends the thief back to the
		/// start when he comes near. Off the way, the gate puzzle that the scripts name: switches that
		/// each switch their gates, open or closed, until all five gates are open.</summary>
		public static readonly LevelScenes.Layout ThiefMode = new LevelScenes.Layout
		{
			Id = "c10",
			FieldType = typeof(FieldThiefMode),
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { 0f, -100f }, new[] { 0f, 0f },
				new[] { -100f, -100f }, new[] { -300f, -300f }, new[] { -200f, -300f }, new[] { -100f, -300f },
				new[] { 0f, -300f }, new[] { -400f, -300f }, new[] { -300f, -350f }, new[] { -200f, -350f },
				new[] { -100f, -350f }, new[] { 0f, -350f }, new[] { -400f, -350f }, new[] { -300f, -100f },
				new[] { -200f, -100f }, new[] { -400f, -100f }, new[] { 100f, -100f }, new[] { 100f, -300f },
				new[] { -500f, -200f },
			},
			Neighbors = new[]
			{
				new[] { 1, 24 }, new[] { 0, 2, 9, 13, 19, 21 }, new[] { 1, 3, 8, 10, 20 }, new[] { 2, 4, 11 },
				new[] { 3, 5, 6, 12, 22, 23 }, new[] { 4 }, new[] { 4, 7, 8 }, new[] { 6 },
				new[] { 2, 6 }, new[] { 1, 14 }, new[] { 2, 15 }, new[] { 3, 16 },
				new[] { 4, 17 }, new[] { 1, 18 }, new[] { 9 }, new[] { 10, 16 },
				new[] { 11, 15 }, new[] { 12 }, new[] { 13 }, new[] { 1 },
				new[] { 2 }, new[] { 1 }, new[] { 4 }, new[] { 4 },
				new[] { 0 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("Obstacle", "ThiefLoot", "ThiefLoot", 5),
				At("Obstacle", "ThiefLoot (1)", "ThiefLoot", 7),
				At("SecurityguardGoal", "SecurityguardGoal", "SecurityguardGoal", 6, 0, go => Waypoint(go, 1)),
				At("SecurityguardGoal", "SecurityguardGoal (1)", "SecurityguardGoal", 8, 0, go => Waypoint(go, 2)),
				At("ExploraModeGate", "Gate1", "ExploraGate", 9, 0, go => Gate(go, 14)),
				At("ExploraModeGate", "Gate4", "ExploraGate", 10, 0, go => Gate(go, 15)),
				At("ExploraModeGate", "GateX", "ExploraGate", 11, 0, go => Gate(go, 16)),
				At("ExploraModeGate", "GateBlue3", "ExploraGate", 12, 0, go => Gate(go, 17)),
				At("ExploraModeGate", "GateBlue4", "ExploraGate", 13, 0, go => Gate(go, 18, 1)),
				At("Switch", "Switch1", "ExploraSwitch", 19, 0, go => Switch(go, "exploraswitchgates", "Gate1 Gate4")),
				At("Switch", "Switch2", "ExploraSwitch", 20, 0, go => Switch(go, "exploraswitchgates", "Gate4 GateX")),
				At("Switch", "Switch3", "ExploraSwitch", 21, 0, go => Switch(go, "exploraswitchgates", "GateX GateBlue3")),
				At("Switch", "SwitchX", "ExploraSwitch", 22, 0, go => Switch(go, "exploraswitchgates", "GateX", "exploraignoreadd", "1")),
				At("Switch", "SwitchBlue1", "ExploraSwitch", 23, 0, go => Switch(go, "exploraswitchgates", "GateBlue3 GateBlue4")),
				At("Switch", "SwitchBlue2", "ExploraSwitch", 24, 0, go => Switch(go, "exploraswitchgates", "GateBlue4")),
			},
			Link = placed =>
			{
				Workers(placed["Van"]);
				// The fields take the thief's clicks, behind the objects that stand on them.
				foreach (FieldThiefMode field in GameObject.Find("/fields").GetComponentsInChildren<FieldThiefMode>())
				{
					Build.Box(field.gameObject, 60f, 60f);
					field.transform.localPosition += new Vector3(0f, 0f, 1f);
				}
				Vector3 at = FieldOf(7).transform.position;
				GameObject guard = Sprite("SecurityGuard1", null, at.x, at.y, -5f);
				guard.tag = "ThiefModeSecurityGuards";
				guard.AddComponent<Creature>().BalanceID = "securityguardThief";
				guard.AddComponent<SecurityguardThiefMode>();
			},
		};

		/// <summary>A gate, closed (frame 0) on its field: it opens and closes by switches only, so it takes
		/// no click. Its way leads on to the field behind it, which closing it closes too, unless the
		/// level's ignore count has reached the gate's own (0: never).</summary>
		static ObjectBase Gate(GameObject go, int behind, int ignore = 0)
		{
			go.GetComponent<BoxCollider2D>().size = Vector2.zero;
			ExploraModeGate gate = go.AddComponent<ExploraModeGate>();
			gate.ExploraBlockDir = FieldOf(behind);
			gate.ExploraIgnore = ignore;
			return gate;
		}

		/// <summary>A switch, with the gates it switches as its dynamic fields say.</summary>
		static ObjectBase Switch(GameObject go, params string[] fields)
		{
			Fields(go, fields);
			return go.AddComponent<Switch>();
		}

		/// <summary>A waypoint of the guard's round: its number and how long he waits there.</summary>
		static ObjectBase Waypoint(GameObject go, int number)
		{
			Fields(go, "secgid", "SecurityGuard1", "secggoalid", number.ToString(), "secgwaittime", "1 3");
			return go.AddComponent<SecurityguardGoal>();
		}

		// ---- Explora Mode (d11) ----

		/// <summary>The explorer comes out of the van, which drives off, and has no home: what he picks up
		/// goes straight to the level. The parked van ("Van", its script off) is where the finish
		/// button shows. A gate that a switch opens and one that a lever opens, each before a resource,
		/// and clouds over what lies behind them until the steamer blows them off: behind the lever's
		/// gate the tools that, with the first ones, pay for the steamer and both weeds.</summary>
		public static readonly LevelScenes.Layout ExploraMode = new LevelScenes.Layout
		{
			Id = "d11",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { 100f, -200f }, new[] { -200f, -100f }, new[] { -100f, -300f },
				new[] { -400f, -100f }, new[] { -300f, -300f }, new[] { -300f, -100f }, new[] { -300f, 0f },
				new[] { -100f, -100f }, new[] { -100f, 0f }, new[] { -200f, -300f }, new[] { 0f, -100f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 9, 10 }, new[] { 1, 3, 6, 14 }, new[] { 2, 4, 7, 12, 15 },
				new[] { 3, 5 }, new[] { 4 }, new[] { 2 }, new[] { 3 },
				new[] { 0 }, new[] { 1 }, new[] { 1, 11 }, new[] { 10 },
				new[] { 3, 13 }, new[] { 12 }, new[] { 2 }, new[] { 3 },
			},
			Objects =
			{
				At("Van", "Van1", "Van", 0),
				At("Obstacle", "toolRes", "toolRes", 6),
				At("Obstacle", "Weed", "Weed", 4),
				At("Obstacle", "Weed (1)", "Weed", 7),
				At("Obstacle", "seedRes", "seedRes", 5),
				At("ParkedVan", "Van", "Van", 8, 0, go =>
				{
					go.AddComponent<HomeObject>().m_HeadPrefabs = new List<HomeHead>();
					Van van = go.AddComponent<Van>();
					van.m_VanIndicator = VanHint(go);
					van.enabled = false;
					return van;
				}),
				At("Switch", "Switch", "ExploraSwitch", 9, 0, go => Switch(go, "gateobj", "Gate1")),
				At("ExploraModeGate", "Gate1", "ExploraGate", 10, 0, go => Gate(go, 11)),
				At("Obstacle", "seedRes (1)", "seedRes", 11),
				At("Obstacle", "GateLever", "GateLever", 14, 0, go =>
				{
					Fields(go, "gateid", "Gate2");
					return go.AddComponent<Obstacle>();
				}),
				At("ExploraModeGate", "Gate2", "ExploraGate", 12, 0, go => Gate(go, 13)),
				At("Obstacle", "toolRes (1)", "toolRes", 13),
				At("Obstacle", "Steamer", "Steamer", 15, 0, go =>
				{
					Fields(go, "cloudid", "Cloud1 Cloud2");
					return go.AddComponent<Obstacle>();
				}),
			},
			Link = placed =>
			{
				Workers(placed["Van1"]);
				// The clouds over the far fields, in front of what stands there, until the steamer blows them off.
				Cloud(placed["seedRes (1)"], "Cloud1");
				Cloud(placed["toolRes (1)"], "Cloud2");
			},
		};

		static void Cloud(GameObject over, string name)
		{
			Vector3 at = over.transform.position;
			GameObject cloud = Sprite(name, null, at.x, at.y, -20f);
			Build.Box(cloud, 120f, 120f);
			cloud.AddComponent<Cloud>();
		}

		// ---- parts ----

		/// <summary>The van's workers, who are what the raiders go for: burglars pick their pockets,
		/// wolves, scorpions and wasps daze them and ghosts scare them.</summary>
		static void Workers(GameObject van)
		{
			GameObject worker = Helper<Worker>("worker", "worker");
			Worker w = worker.GetComponent<Worker>();
			w.CanBeStolenFrom = true;
			w.CanBeDazed = true;
			w.CanBeScared = true;
			van.GetComponent<Van>().m_spawnPrefabs = new Object[] { worker };
		}

		/// <summary>A shack of an auto helper: its job counter and lamp are frames of its children.</summary>
		static ObjectBase AutoShack(GameObject go, GameObject helper, string hireCosts)
		{
			Sprite("ActionCounter", go, 20f, 30f, -1f);
			Sprite("Lamp", go, -20f, 30f, -1f);
			go.AddComponent<AutoWorkerHireCost>().m_HireCosts = hireCosts;
			AutoShack shack = Creaturestand<AutoShack>(go, helper);
			shack.m_FieldsToWatch = new List<Field>();
			return shack;
		}

		/// <summary>A raider as its spawner's prefab: the creature's script, and beside it the obstacle
		/// the player clicks to send a helper after it. Its collider is off while it waits in the pool: the
		/// obstacle turns it on as the raider comes out (FakeDead) and off as it goes home.</summary>
		static GameObject Raider<T>(string name, string creatureID, string fakeID, string tag = null) where T : ObstacleCreature
		{
			GameObject go = Sprite(name, null, 0f, 0f, -4f);
			Build.Box(go, 40f, 40f).enabled = false;
			go.AddComponent<LevelObject>().BalanceID = fakeID;
			go.AddComponent<Creature>().BalanceID = creatureID;
			go.AddComponent<ObstacleCreatureFake>();
			go.AddComponent<T>();
			if (tag != null) go.tag = tag;
			return Host.Prefab(go);
		}

		/// <summary>A spawner on a field, with the home its creatures run back to.</summary>
		static T Spawner<T>(string name, int field) where T : Component
		{
			Vector3 at = FieldOf(field).transform.position;
			GameObject go = Build.Object(name, null, at.x, at.y, 0f);
			go.AddComponent<HomeObject>().m_HeadPrefabs = new List<HomeHead>();
			return go.AddComponent<T>();
		}

		static Field FieldOf(int index)
		{
			return GameObject.Find("/fields/field" + index).GetComponent<Field>();
		}

	}
}
