/*
 * Plays scripted levels through the shared LevelPlay helpers and checks how special objects
 * behave. Each test loads a level in timed mode, grants resources through ResourceManager, clicks
 * objects, steps frames until a condition holds, and then asserts on sprite frames, resource
 * counts, goals and profile trophies. The class implements IDisposable, so xUnit creates one
 * instance per test and disposes it afterwards, and each test therefore gets its own ExceptionLog.
 * Start must run before any lookup, because Get, Obj and Click resolve objects in the level that
 * has just been loaded.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>The levels of the special objects as Player's builders make them (b04 water, waterwheel
/// and geyser, a04 treasures, c01 helicopter and chapel, c05 trading, b02 boats, rafts, glider shack
/// and the water's surface, b03 pier and diver, x01 sailboat): the job of playing them, and the rules of the objects beneath.</summary>
public class SpecialObjectTests : IDisposable
{
	/// <summary>
	/// Created with each test instance and released by Dispose when that test ends.
	/// </summary>
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	/// <summary>
	/// Chooses the profile's difficulty before the level loads; every test calls this first.
	/// </summary>
	static void Start(string level)
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel(level);
	}

	// ---- the job ----

	[Fact]
	public void WaterIsCarriedToTheBedsAndThePumpServesTheFarOne()
	{
		Start("b04");
		Waterguy carrier = Get<Waterguy>("waterguy1");
		// One tool, which the pump repair below spends, leaving zero.
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);

		Click("Flowerbed");
		// Watering the near bed uses the carrier's only unit, so he holds none afterwards.
		StepUntil(() => !Obj("Flowerbed").isDead());
		Assert.Equal(0, carrier.GetWater());
		Click("Pump");
		StepUntil(() => !Obj("Pump").isDead());
		Assert.Equal(0, Res(ResourceType.Tool));
		// The far bed can only be watered once the mended pump has let the carrier refill to one
		// unit.
		StepUntil(() => carrier.GetWater() == 1);
		Click("Flowerbed (1)");
		StepUntil(() => Menu.AreGoalsCompleted());
		// Both beds watered puts 2/2 on the goal tile.
		Assert.Equal("2/2", Text("goal(Clone)/goalMenuTile(Clone)/label"));

		// Empty by the far bed, the carrier fills at the pump rather than at his stand.
		StepUntil(() => ((Pump)Obj("Pump")).Reserved);
		StepUntil(() => carrier.GetWater() == 1);
		// field6 is where the carrier stands after this refill; the test takes it as the pump's
		// field rather than his stand's.
		Assert.Equal("field6", carrier.ParentField.name);
	}

	// ---- the rules beneath ----

	[Fact]
	public void TheStandsRegrowthIsPaidFromTheTankAndAnEmptyTankSlowsIt()
	{
		Start("b04");
		WaterTank tank = Get<WaterTank>("WaterTank");
		FrameAssist water = Get<FrameAssist>("WaterTank/Tank");
		ParticleSystem slowed = Get<ParticleSystem>("ToolStand/standWorker(Clone)/waterTankEmpty(Clone)");
		ObjectBase tools = Obj("toolResStandRes");
		// The tank's frame counts its eighths of water, and it starts with one.
		Assert.Equal(1, water.Frame);

		// A full eighth holds two actions: one regrowth each.
		Finish("toolResStandRes");
		Assert.Equal(1, water.Frame);
		// Waits, for at most 400 steps, until the stand's resource is back in its state that takes
		// the next action.
		StepUntil(() => tools.isDead(), 400);
		Finish("toolResStandRes");
		// The second action uses up the rest of the eighth: the tank reads empty at frame 0 and
		// the never-empty trophy flag is cleared.
		Assert.True(tank.IsEmpty);
		Assert.Equal(0, water.Frame);
		Assert.False(GameWorld.Instance.TrophyWatertankNeverEmpty);
		Assert.Equal(3, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealChalNoWater"));
		// Emptying the tank does not slow anything at once; the effect only starts on the regrowth
		// that follows.
		Assert.False(slowed.isPlaying);
		StepUntil(() => tools.isDead(), 400);
		Finish("toolResStandRes");
		Assert.True(slowed.isPlaying);

		// The carrier pours a unit into the tank, which refills it by four eighths.
		Click("WaterTank");
		// Frame 4 after the pour means the single unit added four eighths to an empty tank.
		StepUntil(() => water.Frame == 4);
		Assert.False(tank.IsEmpty);
		Assert.True(tank.isDead());
	}

	[Fact]
	public void UpgradingTheVanBringsAnotherWorkerUpToTheLevelsCap()
	{
		Start("b04");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		// The van starts in the same isDead state as the objects still waiting for work, so a
		// click on it starts the upgrade.
		Assert.True(Obj("Van").isDead());

		Click("Van");
		// The upgrade spends the single tool granted.
		Assert.Equal(0, Res(ResourceType.Tool));
		StepUntil(() => GameObject.Find("worker2") != null);

		Assert.False(Obj("Van").isDead());
		// The first upgrade moves both the van's frame and its indicator to 1.
		Assert.Equal(1, Obj("Van").FrameAssist.Frame);
		Assert.Equal(1, Get<FrameAssist>("Van/vanIndicator/vanWhite").Frame);
		Assert.Equal(1, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealVan"));
		// A further click chains nothing, because the level allows no more workers.
		Click("Van");
		Assert.False(Obj("Van").Chained);
	}

	[Fact]
	public void TheWaterwheelTurnsOnlyOnceMended()
	{
		Start("b04");
		Animator wheel = Get<Animator>("Waterwheel");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);

		Click("Waterwheel");
		// Thirty frames into the repair the animator is still off; only a finished repair turns it
		// on.
		Run("frames 30");
		Assert.False(wheel.enabled);
		StepUntil(() => !Obj("Waterwheel").isDead());
		Assert.True(wheel.enabled);
	}

	[Fact]
	public void TheGeyserIsDrawnByItsSteamWhichStopsWhenAWorkerCleansIt()
	{
		Start("b04");
		ParticleSystem steam = Get<ParticleSystem>("Geyser/steam");
		// The geyser's own sprite is hidden, so only its steam shows where it is.
		Assert.False(Get<SpriteRenderer>("Geyser").enabled);
		Assert.True(Obj("Geyser").isDead());
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);

		Click("Geyser");
		StepUntil(() => !Obj("Geyser").isDead());
		// enableEmission is the legacy ParticleSystem switch; false means the steam has stopped.
		Assert.False(steam.enableEmission);
	}

	[Fact]
	public void ACratesContentIsGivenOnce()
	{
		Start("a04");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		Click("CrateSeed");
		StepUntil(() => !Obj("CrateSeed").isDead());
		// Opening the crate spawns a seed resource, found by its clone name.
		Obstacle seeds = Get<Obstacle>("seedRes(Clone)");
		StepUntil(() => seeds.isDead());
		// The crate cost one tool and holds one more than that.
		Assert.Equal(new[] { 0, 2, 0, 0, 0 }, seeds.getObjectCosts());

		Click("seedRes(Clone)");
		StepUntil(() => Res(ResourceType.Seed) == 2);
		// Once collected, the resource leaves the isDead state and stays out of it.
		Assert.False(seeds.isDead());
		// The opened crate takes no new action, which the Chained checks below confirm.
		Click("CrateSeed");
		// The emptied seeds take no click.
		Assert.Equal("no collider to click at seedRes(Clone)", Run("click seedRes(Clone)"));
		Assert.False(Obj("CrateSeed").Chained);
		Assert.False(seeds.Chained);
		// Three hundred frames with the seed count unchanged show the content is not given a
		// second time.
		Run("frames 300");
		Assert.Equal(2, Res(ResourceType.Seed));
	}

	[Fact]
	public void TheRockBreaksInTwoHalvesAndThenOpensTheWay()
	{
		Start("a04");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 2);
		Assert.False(Get<Field>("fields/field10").IsReachable);

		Click("TheRock");
		// A frame other than 0 shows the first half broken; the rock is still isDead and field10
		// still closed.
		StepUntil(() => Obj("TheRock").FrameAssist.Frame != 0);
		Assert.True(Obj("TheRock").isDead());
		Assert.False(Get<Field>("fields/field10").IsReachable);
		Assert.Equal(1, Res(ResourceType.Tool));

		Click("TheRock");
		// Frame 3 is the fully broken rock, after which field10 is reachable and the first goal is
		// done.
		StepUntil(() => Obj("TheRock").FrameAssist.Frame == 3);
		Assert.False(Obj("TheRock").isDead());
		Assert.True(Get<Field>("fields/field10").IsReachable);
		Assert.True(Menu.Goals[0].Completed);
	}

	[Fact]
	public void TheLockedChestOpensOnlyWhenPaidAndMarksTheLevelsChest()
	{
		Start("a04");
		// Both rock halves are finished first so the chest can be reached.
		Finish("TheRock/TheRockLeft");
		Finish("TheRock/TheRockRight");
		ObjectBase lockObject = Get<ObjectBase>("ChestSilverLocked/Lock");

		// Without tools the click queues nothing, and both the chest and its lock start the glow
		// that removeGlowEvent later ends.
		Click("ChestSilverLocked");
		Assert.False(Obj("ChestSilverLocked").Chained);
		Assert.True(Get<LockedChest>("ChestSilverLocked").IsInvoking("removeGlowEvent"));
		Assert.True(lockObject.IsInvoking("removeGlowEvent"));

		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 2);
		Click("ChestSilverLocked");
		StepUntil(() => !Obj("ChestSilverLocked").isDead());
		// Frame 1 shows the lock opened.
		Assert.Equal(1, lockObject.FrameAssist.Frame);
		ProfileLevelData a04 = SaveManager.Instance.ProfileData.GetLevelData("a04");
		Assert.True(a04.HasCompletedChest);
		Assert.True(a04.ChestFound);
		Assert.Equal(1, SaveManager.Instance.ProfileData.TrophyData.TrophyChestsCollectedA);
	}

	[Fact]
	public void TheChestsClueShowsTheStoryScreenUntilItsButtonGoesOn()
	{
		Start("a04");
		Finish("ChestSilverLocked");
		// Finishing the chest pauses the game: timeScale is 0 while the story screen is up.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("A clue to the mystery!", Get<TextMesh>("storyMenu(Clone)/storyDiscoveryText").text);
		Assert.StartsWith("In the chest lies a torn photo of Jill", Get<TextMesh>("storyMenu(Clone)/storyMysteryText").text);

		Click("storyMenu(Clone)/storyButton");
		// The story button restores normal time and hides the photo.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Get<Renderer>("storyMenu(Clone)/storyPhoto").enabled);
	}

	[Fact]
	public void TheToolCrateGivesTheBonusItHolds()
	{
		Start("a04");
		// The button is found as a child of the bonus menu clone, not by a global path.
		BonusButton button = GameObject.Find("bonusMenu(Clone)").transform.Find("bonusFastRunButton").GetComponent<BonusButton>();
		Assert.False(button.Visible);
		Finish("CrateTool");
		Assert.True(button.Visible);
	}

	[Fact]
	public void ACoinIsCollectedOnceForItsScore()
	{
		Start("a04");
		Click("Coin");
		StepUntil(() => GameObject.Find("Coin") == null);
		Assert.Equal(1, GameWorld.Instance.TrophyCoinsCollected);
		// One coin is worth 100 points of score.
		Assert.Equal(100, (int)GameWorld.Instance.ScoreNumber);
	}

	[Fact]
	public void TheChapelBecomesAnAltarThatAsksForAnOfferingAndThenRests()
	{
		Start("c01");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 5);
		ResourceManager.Instance.ChangeResource(ResourceType.Seed, 5);
		ResourceManager.Instance.ChangeResource(ResourceType.Wood, 5);
		Click("Chapel");
		// Building the chapel takes one tool and one seed out of five of each, leaving four.
		StepUntil(() => Obj("Chapel").ObjectLevelObject.BalanceID == "ChapelChapel");
		Assert.Equal(4, Res(ResourceType.Tool));
		Assert.Equal(4, Res(ResourceType.Seed));

		// The offering: wood 0-1, seeds 0-2, tools 0-2, one to three in all.
		int[] offering = Obj("Chapel").getObjectCosts();
		// Costs are stored as negative numbers, so the sum is negated to give a positive count.
		int sum = -(offering[0] + offering[1] + offering[2] + offering[3] + offering[4]);
		Assert.InRange(sum, 1, 2);
		Assert.InRange(-offering[(int)ResourceType.Wood], 0, 1);
		// The offering is clicked only once worker1 is back home from the build.
		StepUntil(() => Get<Worker>("worker1").IsAtHome);
		Click("Chapel");
		// The tool part of the offering is zero or negative, so adding it lowers the four tools by
		// what was offered.
		Assert.Equal(4 + offering[(int)ResourceType.Tool], Res(ResourceType.Tool));
		// A pending OnTimeoutEnd marks the start of the altar's rest.
		StepUntil(() => Obj("Chapel").IsInvoking("OnTimeoutEnd"));
		Assert.Equal(1, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealAltar"));
		Assert.True(Menu.Goals[1].Completed);

		// After 850 frames of rest the chapel is still not back in its isDead state; it must
		// return within 100 more steps.
		Run("frames 850");
		Assert.False(Obj("Chapel").isDead());
		StepUntil(() => Obj("Chapel").isDead(), 100);
	}

	[Fact]
	public void TheRebuiltTraderTradesAgainAndAgain()
	{
		Start("c05");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		ResourceManager.Instance.ChangeResource(ResourceType.Seed, 4);
		Click("Trader");
		StepUntil(() => Obj("Trader").ObjectLevelObject.BalanceID == "TraderTrader");
		Assert.Equal(0, Res(ResourceType.Tool));

		// Each trade takes two seeds and pays back one tool: seeds go 4, 2, 0 and tools go 1, 2.
		for (int trade = 1; trade <= 2; trade++)
		{
			StepUntil(() => Get<Worker>("worker1").IsAtHome);
			Click("Trader");
			Assert.Equal(4 - 2 * trade, Res(ResourceType.Seed));
			StepUntil(() => Res(ResourceType.Tool) == trade);
		}
		// With no seeds left, a third click queues nothing.
		Click("Trader");
		Assert.False(Obj("Trader").Chained);
	}

	[Fact]
	public void TheCashStatueThrowsAnotherCoinOnceOneIsCollected()
	{
		Start("c05");
		// The coin is the first object assigned to field6 and starts inactive.
		ObjectBase coin = Get<Field>("fields/field6").AssignedObjects[0];
		Assert.False(coin.gameObject.activeSelf);
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		ResourceManager.Instance.ChangeResource(ResourceType.Wood, 1);

		Click("CashStatue");
		StepUntil(() => coin.gameObject.activeSelf && coin.isDead());
		Click("CashStatueCoin");
		StepUntil(() => !coin.gameObject.activeSelf);
		Assert.Equal(1, GameWorld.Instance.TrophyCoinsCollected);
		// After the pickup the statue throws the same coin object again.
		StepUntil(() => coin.gameObject.activeSelf && coin.isDead());
	}

	[Fact]
	public void TheHelicopterWaitsForItsPadAndFetchesTheChosenResource()
	{
		Start("c01");
		Heli heli = Get<Heli>("Heli");
		Assert.False(heli.ObstacleCreatureFake.FakeDead);
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		Click("HeliPad");
		// Once the pad is mended, the helicopter waits on field3 in its fake-dead state.
		StepUntil(() => heli.ParentField.name == "field3" && heli.ObstacleCreatureFake.FakeDead);

		Click("Heli");
		// Option 2 of the choice menu picks seeds.
		Choose(2);
		Assert.False(heli.ObstacleCreatureFake.FakeDead);
		StepUntil(() => heli.ParentField.name == "field3" && heli.ObstacleCreatureFake.FakeDead);
		// The indicator stays red while the helicopter is on its errand and clears once the seeds
		// are ready to take.
		Assert.True(heli.ObstacleCreatureFake.SetIndicatorRed);
		StepUntil(() => GameObject.Find("seedRes(Clone)") != null && Get<Obstacle>("seedRes(Clone)").isDead());
		Assert.False(heli.ObstacleCreatureFake.SetIndicatorRed);

		Click("seedRes(Clone)");
		StepUntil(() => Res(ResourceType.Seed) == 1);
		Assert.Equal(3, SaveManager.Instance.ProfileData.TrophyData.TrophyNicoleCount);
	}

	[Fact]
	public void TheSailboatSailsOnceItsPierIsBuiltAndBringsTheChosenResource()
	{
		Start("x01");
		NicoleBoat boat = Get<NicoleBoat>("Sailboat");
		Assert.False(Get<Renderer>("Sailboat/sailor").enabled);
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		Click("SailDockC");
		StepUntil(() => !Obj("SailDockC").isDead());
		// The sailor appears, and the boat sits exactly on field4, once the dock is built.
		StepUntil(() => Get<Renderer>("Sailboat/sailor").enabled && boat.transform.position == Get<Transform>("fields/field4").position);

		Click("Sailboat");
		// Option 2 here picks wood.
		Choose(2);
		StepUntil(() => GameObject.Find("woodRes(Clone)") != null && Get<Obstacle>("woodRes(Clone)").isDead());
		Click("woodRes(Clone)");
		StepUntil(() => Res(ResourceType.Wood) == 1);
	}

	[Fact]
	public void TheBoatShackOpensTheWaterBeyondIt()
	{
		Start("b02");
		Assert.False(Get<Field>("fields/field8").IsReachable);
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		Click("BoatShackB");
		StepUntil(() => !Obj("BoatShackB").isDead());
		// Mending the shack opens field8 and shows the shack's front.
		Assert.True(Get<Field>("fields/field8").IsReachable);
		Assert.True(GameObject.Find("BoatShackB/boatShackFront").activeSelf);

		Click("Buoy");
		StepUntil(() => !Obj("Buoy").isDead());
		Assert.Equal(1, GameWorld.Instance.TrophyCoinsBuoyCollected);
	}

	[Fact]
	public void TheMendedGliderShackShowsItsFrontAndCountsForItsTrophy()
	{
		Start("b02");
		FrameAssist front = Get<FrameAssist>("GliderShack/gliderShackFront");
		Assert.True(front.gameObject.activeSelf);
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);

		Click("GliderShack");
		StepUntil(() => !Obj("GliderShack").isDead());
		Assert.Equal(1, front.Frame);
		// The mended front's sprite moves to the Particle sorting layer.
		Assert.Equal("Particle", front.GetComponent<SpriteRenderer>().sortingLayerName);
		Assert.Equal(1, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealGlider"));
	}

	[Fact]
	public void TheWaterPansAsTheLevelsRowSays()
	{
		Start("b02");
		Material water = Get<SpriteRenderer>("waterWaves").material;
		// The blend colour is set from the level's own settings as it loads.
		Assert.Equal(new Vector4(0.6f, 0.8f, 1f, 1f), water.GetVector("_BlendColor"));
		Run("frames 30");
		float pan = water.GetFloat("_PanX");
		// _PanX has moved off zero after 30 frames and keeps changing, so two reads 30 frames
		// apart must differ.
		Assert.InRange(pan, 0.0001f, 1f);
		Run("frames 30");
		Assert.NotEqual(pan, water.GetFloat("_PanX"));
	}

	[Fact]
	public void ABuiltWorkBenchTurnsAToolIntoTwoWood()
	{
		Start("b02");
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 2);
		Click("WorkBenchWood");
		// The BalanceID switch to WorkBenchWoodWorking marks the build as done; it cost one of the
		// two tools.
		StepUntil(() => Obj("WorkBenchWood").ObjectLevelObject.BalanceID == "WorkBenchWoodWorking");
		Assert.Equal(1, Res(ResourceType.Tool));

		StepUntil(() => Get<Worker>("worker1").IsAtHome);
		// Working the bench turns the other tool into two wood.
		Click("WorkBenchWood");
		StepUntil(() => Res(ResourceType.Wood) == 2);
		Assert.Equal(0, Res(ResourceType.Tool));
	}

	[Fact]
	public void ARaftWaitsAtTheDockWhileItsLoadIsTakenOffAndSailsOn()
	{
		Start("b02");
		// One raft at a time, as the spawner's limit says.
		Raft raft = null;
		// The assignment inside the lambda keeps the latest raft found; the wait ends when the
		// raft is on field13 with its next move scheduled.
		StepUntil(() => (raft = UnityEngine.Object.FindObjectOfType<Raft>()) != null && raft.ParentField.name == "field13" && raft.IsInvoking("MoveToNextGoal"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Raft>());
		// The raft's load starts out collectible.
		Obstacle load = raft.GeneratedResource();
		Assert.True(load.isDead());
		int wood = Res(ResourceType.Wood), tools = Res(ResourceType.Tool);

		Click(raft.name + "/" + load.name);
		// Clicking the load cancels the pending move and holds the raft at the dock.
		Assert.False(raft.IsInvoking("MoveToNextGoal"));
		// The load yields two units of wood or tools, so only their total is checked.
		StepUntil(() => Res(ResourceType.Wood) + Res(ResourceType.Tool) == wood + tools + 2);
		Assert.False(load.isDead());
		// Once emptied, the raft sails on to field12.
		StepUntil(() => raft.ParentField.name == "field12");
	}

	[Fact]
	public void TheDiverDivesOnTheStandsOxygenFromABoat()
	{
		Start("b03");
		DiverStand stand = Get<DiverStand>("DiverStand");
		Diver diver = Get<Diver>("Diver1");
		// The wreck cannot be afforded until the stand has oxygen.
		Assert.False(Obj("Shipwreck").canAffordAction());

		Click("OxygenStation");
		// This check turns true once the station has delivered oxygen to the stand.
		StepUntil(() => stand.CheckStandOxygenCount(-1, false));
		Assert.True(Obj("OxygenStation").isDead());
		bool boarded = false;
		Click("Shipwreck");
		// Clicking the wreck uses up that oxygen, so the check turns false.
		Assert.False(stand.CheckStandOxygenCount(-1, false));
		// The diver is in a boat only for part of the trip, so boarding is OR-ed in on every step
		// until the score reaches 150.
		StepUntil(() => { boarded |= diver.InBoat != null; return GameWorld.Instance.ScoreNumber >= 150; });
		Assert.True(boarded);
		Assert.False(Obj("Shipwreck").isDead());
		Assert.Equal(1, SaveManager.Instance.ProfileData.TrophyData.TrophyDiveCount);
	}

	[Fact]
	public void UpgradingThePierLaunchesItsSecondBoat()
	{
		Start("b03");
		// m_BoatBase holds the pier's boats; at the start only the first is spawned.
		Boat[] boats = Get<Pier>("Pier").m_BoatBase;
		Assert.True(boats[0].isSpawned());
		Assert.False(boats[1].isSpawned());
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);

		Click("Pier");
		StepUntil(() => !Obj("Pier").isDead());
		// The upgrade spawns and activates the second boat and completes the second goal.
		Assert.True(boats[1].isSpawned());
		Assert.True(boats[1].gameObject.activeSelf);
		Assert.True(Menu.Goals[1].Completed);
	}
}
