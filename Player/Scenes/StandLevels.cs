// The levels of the stands that hire, switch and store, made with LevelScenes' Layout: the shack
// of an auto worker (a05), the universal workbench and the expert shack (d01), the stands whose
// worker is switched (e01), and the general stands with a storage and its power-up stand (e03). The
// ids are those whose tutorial points at each, by the names it looks up; the storage and the
// power-up stand, which no tutorial names, stand with the general stands. Each object is built
// with the parts, serialized values and dynamic fields its script reads; the rows the scripts
// read for them ship in config/levelManager and config/balanceManager.
using System.Collections.Generic;
using UnityEngine;

using static Player.LevelScenes;

namespace Player
{
	public static class StandLevels
	{
		public static void Register()
		{
			LevelScenes.Register(AutoWorkers);
			LevelScenes.Register(Experts);
			LevelScenes.Register(SwitchableWorkers);
			LevelScenes.Register(GeneralStands);
		}

		// ---- the auto worker's shack (a05, whose tutorial points at it) ----

		/// <summary>The van, seeds to build the shack and hire its worker, and the shack, whose worker,
		/// once hired, fetches the tools that grow at the shack to the van for as many jobs as its
		/// counter shows.</summary>
		public static readonly LevelScenes.Layout AutoWorkers = new LevelScenes.Layout
		{
			Id = "a05",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -200f, -100f },
				new[] { -100f, -200f }, new[] { -300f, -100f }, new[] { -200f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 5 }, new[] { 1, 3, 4, 6 }, new[] { 2 },
				new[] { 2 }, new[] { 1 }, new[] { 2 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("AutoWorkerStand", "AutoWorkerShack", "AutoWorkerShack", 4, 0, AutoWorkerShack, "AutoWorkerShackRes"),
				Regrown("AutoWorkerShackRes", "toolResStand", 4),
				At("Obstacle", "seedRes", "seedRes", 3),
				At("Obstacle", "seedRes (1)", "seedRes", 5),
				At("Obstacle", "seedRes (2)", "seedRes", 6),
			},
		};

		/// <summary>The shack counts its jobs on its "ActionCounter" and shows its state on its "Lamp";
		/// its one kind of resource grows in front of it, and each job brings that many to the van.</summary>
		internal static ObjectBase AutoWorkerShack(GameObject go)
		{
			Sprite("ActionCounter", go, 20f, 30f, -1f);
			Sprite("Lamp", go, -20f, 30f, -1f);
			go.AddComponent<AutoWorkerHireCost>().m_HireCosts = "seed 1";
			go.AddComponent<HomeObject>().m_HeadPrefabs = new List<HomeHead>();
			AutoWorkerStand stand = StandParts(go, go.AddComponent<AutoWorkerStand>());
			Wheel(go, stand);
			SpecialObjectLevels.ResourcePrefabs(stand);
			stand.m_SwitchTypes = "tool";
			stand.m_spawnPrefab = Helper<AutoWorker>("autoWorker", "worker");
			stand.m_ResourcesCount = 2;
			stand.m_ActionsCount = 3;
			return stand;
		}

		// ---- the universal workbench and the expert shack (d01, whose tutorial points at the bench) ----

		/// <summary>The van, which hands out a tool or a seed now and then, a workbench that makes the
		/// resource chosen of four, an expert shack that hires a resource or a workbench expert for a
		/// while, and resources to pay with.</summary>
		public static readonly LevelScenes.Layout Experts = new LevelScenes.Layout
		{
			Id = "d01",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { -200f, -100f }, new[] { -300f, -100f }, new[] { -200f, -300f }, new[] { -300f, -300f },
				new[] { -100f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 5, 7 }, new[] { 1, 3, 4, 6, 8 }, new[] { 2 },
				new[] { 2 }, new[] { 1 }, new[] { 2 }, new[] { 1 },
				new[] { 2 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("WorkBenchUniversal", "WorkbenchUniversal", "WorkBenchUniversal", 3, 0, WorkbenchUniversal),
				At("ExpertShack", "ExpertShack", "ExpertShack", 4, 0, ExpertShack),
				At("Obstacle", "woodRes", "woodRes", 5),
				At("Obstacle", "seedRes", "seedRes", 6),
				At("Obstacle", "toolRes", "toolRes", 7),
				At("Obstacle", "toolRes (1)", "toolRes", 8),
			},
			// The van's resource generation comes from its dynamic fields: every so many seconds, one
			// of the listed kinds, the one the player has least of.
			Link = placed =>
			{
				Fields(placed["Van"], "resgentime", "20", "resgentypes", "tool seed");
				SpecialObjectLevels.ChoiceSet("WorkBenchUniversal", "tool", "seed", "rock", "wood");
				WorkerChoices();
			},
		};

		/// <summary>The bench shows the resources it makes on copies of its icon; once built, each job
		/// makes two of the one chosen. They are listed as the workbench expert reads them, his second
		/// and third crosswise (Worker.StartExpertWork).</summary>
		static ObjectBase WorkbenchUniversal(GameObject go)
		{
			WorkBenchUniversal bench = go.AddComponent<WorkBenchUniversal>();
			bench.m_BuildIcon = Icon("buildIcon", go);
			bench.m_SwitchIcon = Sprite("switchIcon", go, 0f, 0f, -2f);
			bench.m_SwitchTypes = "tool rock wood seed";
			bench.m_GainValue = 2;
			return bench;
		}

		static ObjectBase ExpertShack(GameObject go)
		{
			ExpertShack shack = Shack(go);
			shack.m_WorkerResourceExpertPrefab = Expert<Worker>("resourceExpert", "worker", CreatureBase.ExpertType.Resource);
			shack.m_WorkerWorkbenchExpertPrefab = Expert<Worker>("workbenchExpert", "worker", CreatureBase.ExpertType.Workbench);
			return shack;
		}

		/// <summary>Built, the shack hires the expert chosen of its prefabs (at most four, told apart by
		/// their names) for a price drawn within its bounds ("type min max" for each resource, "min
		/// max" for the sum); the expert works for the hire time, and the shack then rests for its
		/// timeout. A water expert fills up at it.</summary>
		internal static ExpertShack Shack(GameObject go, string hireCosts = "seed 1 2 tool 0 1", string praySum = "1 2")
		{
			go.AddComponent<WaterSpawner>().Dummies = new List<GameObject>();
			ExpertShack shack = Creaturestand<ExpertShack>(go, null);
			Wheel(go, shack);
			shack.m_HireCosts = hireCosts;
			shack.m_PraySum = praySum;
			shack.m_HireTime = 30f;
			shack.m_HireTimeout = 20f;
			return shack;
		}

		/// <summary>A creature of the given script and balance row that works as an expert of its type.</summary>
		internal static GameObject Expert<T>(string name, string creatureID, CreatureBase.ExpertType type) where T : CreatureBase
		{
			GameObject expert = Helper<T>(name, creatureID);
			expert.GetComponent<T>().m_ExpertType = type;
			return expert;
		}

		/// <summary>The icons of the expert shack's and the switchable stand's menus, indexed by the kind
		/// each tells from its prefabs' names.</summary>
		internal static void WorkerChoices()
		{
			SpecialObjectLevels.ChoiceSet("ExpertShack", "expertResource", "expertWater", "expertAnimal", "expertWorkbench", "expertSecurity", "expertInsect");
			SpecialObjectLevels.ChoiceSet("SwitchableWorkerStand", "worker", "waterguy", "animalhunter", "ghosthunter", "securityguard", "insectguy");
		}

		// ---- the switchable worker stands (e01, whose tutorial points at them) ----

		/// <summary>The van, a stand still to build and one built with its worker, each housing a worker
		/// or a hunter as its wheel is switched, and resources to build with.</summary>
		public static readonly LevelScenes.Layout SwitchableWorkers = new LevelScenes.Layout
		{
			Id = "e01",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { -200f, -100f }, new[] { -300f, -100f }, new[] { -200f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 5 }, new[] { 1, 3, 4, 6 }, new[] { 2 },
				new[] { 2 }, new[] { 1 }, new[] { 2 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("SwitchableWorkerStand", "SwitchableWorkerStand", "SwitchableWorkerStand", 3, 0, SwitchableWorkerStand),
				At("SwitchableWorkerStand", "SwitchableWorkerStand (1)", "SwitchableWorkerStand", 4, 1, SwitchableWorkerStand),
				At("Obstacle", "seedRes", "seedRes", 5),
				At("Obstacle", "toolRes", "toolRes", 6),
			},
			Link = placed =>
			{
				WorkerChoices();
			},
		};

		static ObjectBase SwitchableWorkerStand(GameObject go)
		{
			SwitchableWorkerStand stand = Switchable(go);
			stand.m_WorkerPrefab = Helper<Worker>("worker", "worker");
			stand.m_AnimalHunterPrefab = Helper<Animalhunter>("animalhunter", "animalhunter");
			return stand;
		}

		/// <summary>The kinds a stand can house (two to four) are the prefabs it is given, told apart by
		/// their names; a stand built in the scene starts with the first, one still to build with the
		/// kind chosen. A water carrier fills up at it.</summary>
		internal static SwitchableWorkerStand Switchable(GameObject go)
		{
			go.AddComponent<WaterSpawner>().Dummies = new List<GameObject>();
			SwitchableWorkerStand stand = Creaturestand<SwitchableWorkerStand>(go, null);
			Wheel(go, stand);
			return stand;
		}

		// ---- the general stands, the storage and its power-up stand (e03, whose tutorial points at the stands) ----

		/// <summary>The van, two general stands that each grow the resource the player has least of, a
		/// storage by them where carriers unload nearer than the van, the power-up stand beside it
		/// where a worker keeps it boosted, a worker stand for a second worker, and resources to build
		/// with.</summary>
		public static readonly LevelScenes.Layout GeneralStands = new LevelScenes.Layout
		{
			Id = "e03",
			Fields = new[]
			{
				new[] { -400f, -200f }, new[] { -300f, -200f }, new[] { -200f, -200f }, new[] { -100f, -200f },
				new[] { 0f, -200f }, new[] { -100f, -100f }, new[] { -100f, -300f }, new[] { -300f, -100f },
				new[] { -200f, -100f }, new[] { -300f, -300f }, new[] { -200f, -300f }, new[] { -400f, -300f },
			},
			Neighbors = new[]
			{
				new[] { 1 }, new[] { 0, 2, 7, 9, 11 }, new[] { 1, 3, 8, 10 }, new[] { 2, 4, 5, 6 },
				new[] { 3 }, new[] { 3 }, new[] { 3 }, new[] { 1 },
				new[] { 2 }, new[] { 1 }, new[] { 2 }, new[] { 1 },
			},
			Objects =
			{
				At("Van", "Van", "Van", 0),
				At("StandGeneral", "GeneralStand", "GeneralStand", 4, 0, GeneralStand, "GeneralStandRes"),
				Regrown("GeneralStandRes", "toolResStand", 4),
				At("StandGeneral", "GeneralStand (1)", "GeneralStand", 5, 0, GeneralStand, "GeneralStandRes (1)"),
				Regrown("GeneralStandRes (1)", "toolResStand", 5),
				At("Storage", "StorageStand", "StorageStand", 6, 0, Storage),
				new Placed { Kind = "PowerUpStand", Name = "PowerUpStand", BalanceID = "PowerUpStand", Field = 6, Make = PowerUpStand, Dx = 50f },
				At("Obstacle", "seedRes", "seedRes", 7),
				At("Obstacle", "toolRes", "toolRes", 8),
				At("Obstacle", "seedRes (1)", "seedRes", 9),
				At("Obstacle", "toolRes (1)", "toolRes", 10),
				At("WorkerStand", "WorkerStand", "WorkerStand", 11),
			},
			Link = placed =>
			{
				placed["PowerUpStand"].GetComponent<PowerUpStand>().m_ConnectedStand = placed["StorageStand"].GetComponent<Storage>();
			},
		};

		static ObjectBase GeneralStand(GameObject go)
		{
			StandGeneral stand = StandParts(go, go.AddComponent<StandGeneral>());
			SpecialObjectLevels.ResourcePrefabs(stand);
			return stand;
		}

		static ObjectBase Storage(GameObject go)
		{
			Storage storage = go.AddComponent<Storage>();
			storage.m_BuildIcon = Icon("buildIcon", go);
			return storage;
		}

		/// <summary>The stand pulses while its worker boosts the storage: one more of each kind a
		/// carrier unloads there.</summary>
		static ObjectBase PowerUpStand(GameObject go)
		{
			Build.Object("powerPulse", go, 0f, 0f, -1f).AddComponent<ParticleSystem>();
			PowerUpStand stand = go.AddComponent<PowerUpStand>();
			stand.m_PowerUpValue = 1;
			return stand;
		}

		// ---- parts ----

		/// <summary>The wheel of a stand that switches what it makes or houses: unbuilt, built and
		/// spinning, shown by the script, and the icon it copies for each kind.</summary>
		static void Wheel(GameObject go, Obstacle stand)
		{
			foreach (string part in new[] { "SwitchWheelA", "SwitchWheelB", "SwitchWheelAnim" })
			{
				GameObject wheel = Sprite(part, go, 0f, 0f, -1f);
				wheel.SetActive(false);
				Build.Set(stand, "m_" + part, wheel);
			}
			Build.Set(stand, "m_SwitchIcon", Sprite("switchIcon", go, 0f, 0f, -2f));
		}
	}
}
