using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>The levels of the stands that hire, switch and store as Player's builders make them (a05
/// the auto worker's shack, d01 the universal workbench and the expert shack, e01 the switchable
/// worker stands, e03 the general stands, the storage and its power-up stand; d03 and b04 the other
/// experts and worker kinds of the expert shack and the switchable stand): the rule of each.</summary>
public class StandLevelTests : IDisposable
{
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	static void Start(string level)
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel(level);
	}

	static void Add(ResourceType type, int amount) { ResourceManager.Instance.ChangeResource(type, amount); }

	static int All() { return Res(ResourceType.Tool) + Res(ResourceType.Seed) + Res(ResourceType.Wood) + Res(ResourceType.Rock); }

	// ---- a05 ----

	[Fact]
	public void TheShacksWorkerFetchesToTheVanUntilItsCounterRunsOutAndIsHiredAgain()
	{
		Start("a05");
		AutoWorkerStand shack = Get<AutoWorkerStand>("AutoWorkerShack");
		Add(ResourceType.Seed, 3);

		// Built with two seeds, the shack hires its worker at once for three jobs of two tools each.
		Click("AutoWorkerShack");
		StepUntil(() => UnityEngine.Object.FindObjectOfType<AutoWorker>() != null);
		Assert.Equal(1, Res(ResourceType.Seed));
		Assert.Equal(3, shack.ActionsLeft);
		StepUntil(() => Res(ResourceType.Tool) == 6, 8000);
		Assert.Equal(0, shack.ActionsLeft);
		Assert.Equal(1, Get<FrameAssist>("AutoWorkerShack/Lamp").Frame);

		// Ready again, it asks its hire cost, a seed, for the next three.
		Assert.Equal(new[] { 0, -1, 0, 0, 0 }, shack.getObjectCosts());
		Click("AutoWorkerShack");
		StepUntil(() => shack.ActionsLeft == 3);
		Assert.Equal(0, Res(ResourceType.Seed));
		Assert.Equal(2, Get<FrameAssist>("AutoWorkerShack/Lamp").Frame);
	}

	// ---- d01 ----

	[Fact]
	public void TheUniversalBenchMakesTheResourceChosen()
	{
		Start("d01");
		WorkBenchUniversal bench = Get<WorkBenchUniversal>("WorkbenchUniversal");
		Add(ResourceType.Seed, 1);
		Add(ResourceType.Tool, 1);
		Click("WorkbenchUniversal");
		StepUntil(() => bench.Level == 1);

		// The third of tool, rock, wood and seed.
		Click("WorkbenchUniversal");
		Choose(3);
		StepUntil(() => Res(ResourceType.Wood) == 2);
		Assert.Equal(0, Res(ResourceType.Rock));
	}

	[Fact]
	public void TheExpertShackHiresAnExpertWhoFetchesWhatIsLackingForAWhile()
	{
		Start("d01");
		ExpertShack shack = Get<ExpertShack>("ExpertShack");
		Add(ResourceType.Seed, 1);
		Add(ResourceType.Tool, 1);
		Click("ExpertShack");
		StepUntil(() => shack.Level == 1);

		// Of the workbench and the resource expert, the second: he fetches what is lacking, in the
		// end the wood too, without the van's worker.
		Click("ExpertShack");
		Choose(2);
		StepUntil(() => shack.m_State == ExpertShack.ExpertShackState.Active);
		Worker expert = Get<Worker>("resourceExpert(Clone)");
		Assert.Equal(CreatureBase.ExpertType.Resource, expert.m_ExpertType);
		StepUntil(() => Res(ResourceType.Wood) == 2);
		Assert.True(Get<Worker>("worker1").IsAtHome);

		// His time up, he leaves, and the shack rests before it hires again.
		StepUntil(() => shack.m_State == ExpertShack.ExpertShackState.Timeout, 4000);
		StepUntil(() => shack.m_State == ExpertShack.ExpertShackState.Ready, 4000);
		Assert.Null(GameObject.Find("resourceExpert(Clone)"));
	}

	[Fact]
	public void TheVanHandsOutWhatIsLeastOfItsKindsNowAndThen()
	{
		Start("d01");
		StepUntil(() => Res(ResourceType.Tool) == 1);
		Assert.Equal(0, Res(ResourceType.Seed));
		StepUntil(() => Res(ResourceType.Seed) == 1);
		Assert.Equal(0, Res(ResourceType.Wood));
	}

	// ---- e01 ----

	[Fact]
	public void SwitchingTheWheelSwapsTheStandsWorkerForAHunter()
	{
		Start("e01");
		SwitchableWorkerStand stand = Get<SwitchableWorkerStand>("SwitchableWorkerStand (1)");
		Assert.Equal(0, stand.SwitchCurWorkerId);
		Assert.Equal(0, ResourceManager.Instance.GetHumanResourceCount(HumanResourceType.Animalhunter));

		Click("SwitchableWorkerStand (1)");
		Choose(2);
		StepUntil(() => UnityEngine.Object.FindObjectsOfType<Animalhunter>().Length == 1);
		Assert.Equal(1, stand.SwitchCurWorkerId);
		Assert.Equal(1, ResourceManager.Instance.GetHumanResourceCount(HumanResourceType.Animalhunter));
		Assert.Equal(1, SaveManager.Instance.ProfileData.TrophyData.TrophySwitcherCount);
	}

	[Fact]
	public void ABuiltSwitchableStandStartsWithOneWorker()
	{
		Start("e01");
		// The van's worker and the built stand's.
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Worker>().Length);
	}

	// ---- the expert shack and the switchable stand where the other kinds' work is (d03, b04) ----

	[Fact]
	public void TheInsectExpertSendsTheRoamingSwarmBackToItsHive()
	{
		Start("d03");
		ExpertShack shack = Get<ExpertShack>("ExpertShack");
		Click("ExpertShack");
		StepUntil(() => shack.Level == 1);
		Click("ExpertShack");
		Choose(1);
		StepUntil(() => shack.m_State == ExpertShack.ExpertShackState.Active);

		// The first swarm killed sets the hive's swarm roaming; the expert goes after it unasked.
		Finish("MosquitosObj");
		Wasp swarm = System.Array.Find(UnityEngine.Object.FindObjectsOfType<Wasp>(), w => w.HomeHive != null);
		StepUntil(() => swarm.ObstacleCreatureFake.areAnyCreaturesSent());
		Assert.True(Get<InsectGuy>("insectExpert(Clone)").Busy);
		StepUntil(() => swarm.transform.position == swarm.HomeHive.transform.position);
	}

	[Fact]
	public void AStandBuiltForAWaterCarrierHousesOneWhoFillsUpThereAndCarries()
	{
		Start("b04");
		Add(ResourceType.Tool, 1);
		FrameAssist water = Get<FrameAssist>("WaterTank/Tank");
		Click("SwitchableWorkerStand");
		Choose(2);
		Waterguy carrier = null;
		StepUntil(() => (carrier = System.Array.Find(UnityEngine.Object.FindObjectsOfType<Waterguy>(), w => w.Home.name == "SwitchableWorkerStand")) != null);
		StepUntil(() => carrier.GetWater() == 1);

		// The water stand's carrier, nearer the bed, waters it; the stand's carries to the tank.
		Click("Flowerbed");
		Click("WaterTank");
		StepUntil(() => water.Frame == 5);
		Assert.Equal(0, carrier.GetWater());
	}

	[Fact]
	public void AStandBuiltForAWorkerIsSwitchedToAWaterCarrierByItsWheel()
	{
		Start("b04");
		Add(ResourceType.Tool, 1);
		SwitchableWorkerStand stand = Get<SwitchableWorkerStand>("SwitchableWorkerStand");
		Click("SwitchableWorkerStand");
		Choose(1);
		StepUntil(() => stand.Level == 1);

		Click("SwitchableWorkerStand");
		Choose(2);
		StepUntil(() => System.Array.Exists(UnityEngine.Object.FindObjectsOfType<Waterguy>(), w => w.Home.name == "SwitchableWorkerStand"));
		Assert.Equal(1, stand.SwitchCurWorkerId);
	}

	// ---- e03 ----

	[Fact]
	public void TheGeneralStandGrowsWhatThePlayerHasLeastOf()
	{
		Start("e03");
		Add(ResourceType.Seed, 2);
		Add(ResourceType.Tool, 1);
		Add(ResourceType.Rock, 1);
		Click("GeneralStand");
		StepUntil(() => GameObject.Find("woodRes(Clone)") != null && Obj("woodRes(Clone)").isDead());
		Assert.Equal(1, Res(ResourceType.Seed));
		Assert.Null(GameObject.Find("toolRes(Clone)"));
	}

	[Fact]
	public void CarriersUnloadAtTheStorageWhichTheWorkerAtItsPowerUpStandBoosts()
	{
		Start("e03");
		Add(ResourceType.Seed, 2);
		Add(ResourceType.Tool, 2);
		Storage storage = Get<Storage>("StorageStand");
		PowerUpStand power = Get<PowerUpStand>("PowerUpStand");

		// Unbuilt, the storage takes no worker at its power-up stand.
		Click("PowerUpStand");
		Run("frames 60");
		Assert.False(storage.Boosted);

		Click("WorkerStand");
		Click("GeneralStand");
		Click("StorageStand");
		StepUntil(() => !storage.isDead() && Get<StandGeneral>("GeneralStand").Level == 1 && Get<WorkerStand>("WorkerStand").Level == 1);
		Click("PowerUpStand");
		StepUntil(() => storage.Boosted);
		Assert.Equal(1, power.FrameAssist.Frame);

		// What grows at the general stand is nearer the storage than the van: unloaded there, one
		// becomes two.
		Obstacle grown = null;
		StepUntil(() => (grown = System.Array.Find(UnityEngine.Object.FindObjectsOfType<Obstacle>(), o => o.name.EndsWith("Res(Clone)") && o.isDead())) != null);
		int before = All();
		ClickAt(grown);
		StepUntil(() => All() == before + 2);
	}
}
