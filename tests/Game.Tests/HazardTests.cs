using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>The raiders and their helpers (c02 burglars and the alarm, b01 wolves, d03 wasps and ghosts) and the
/// special modes (a07 Coin Frenzy, b10 Animal Frenzy, c10 Thief Mode, d11 Explora Mode), as Player's
/// builders make the levels, played through Player.Program's commands; and the rules beneath them.</summary>
public class HazardTests : IDisposable
{
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	static SaveData ProfileData { get { return Singleton<SaveManager>.Instance.ProfileData; } }

	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

	static Burglar[] LiveBurglars() { return System.Array.FindAll(All<Burglar>(), b => b.IsAlive); }

	/// <summary>Nothing else is under the raider to take a click: it has walked off its spawner, where
	/// its pooled fellows wait, and stands clear of the level's objects.</summary>
	static bool InTheOpen(ObstacleCreature raider, string spawner)
	{
		Vector3 home = GameObject.Find(spawner).transform.position;
		return Vector3.Distance(raider.transform.position, home) > 60f
			&& System.Array.TrueForAll(All<ObjectBase>(), o => o == raider.ObstacleCreatureFake || !o.GetComponent<Collider2D>() || Vector3.Distance(o.transform.position, raider.transform.position) > 60f);
	}

	// ---- raiders ----

	[Fact]
	public void BurglarsComeStealAndTheGuardChasesThemOff()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c02");
		Assert.True(GameWorld.Instance.BurglarsPresent);
		Assert.False(GameWorld.Instance.AreAnyBurglarsActive());

		// Both burglars come; one of them gets away with a seed.
		StepUntil(() => LiveBurglars().Length == 2);
		Assert.True(GameWorld.Instance.AreAnyBurglarsActive());
		StepUntil(() => Obj("seedRes").FrameAssist.Frame == 1 || Obj("seedRes (1)").FrameAssist.Frame == 1);
		Assert.False(GameWorld.Instance.TrophyBurglarsNothingDestroyed);

		// Another, still looking around, is clicked: the guard comes and it runs home, into its
		// spawner's pool.
		Burglar chased = null;
		StepUntil(() => (chased = System.Array.Find(LiveBurglars(), b => b.CurrentAction == null && InTheOpen(b, "BurglarSpawner"))) != null);
		ClickAt(chased);
		Securityguard guard = Get<Securityguard>("Securityguard1");
		Assert.True(guard.Busy);
		StepUntil(() => chased.CurrentAction == "escape");
		Assert.Equal(1, ProfileData.TrophyData.TrophyBurglarCount);
		StepUntil(() => !chased.IsAlive);
		Assert.False(chased.ObstacleCreatureFake.isDead());
	}

	[Fact]
	public void CuttingTheWeedOnTheVandalsWayStopsTheVandals()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c02");
		VandalSpawner spawner = Get<VandalSpawner>("VandalSpawner");
		Assert.True(spawner.IsInvoking("SpawnVandal"));
		Finish("Weed");

		// The spawn already drawn comes to nothing, and no other is drawn.
		StepUntil(() => !spawner.IsInvoking("SpawnVandal"), 1000);
		Assert.DoesNotContain(All<Vandal>(), v => v.IsAlive);
	}

	[Fact]
	public void BurglarSpawnerStopsAtItsLimitAndStartsAgainWhenOneIsHome()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c02");
		BurglarSpawner spawner = Get<BurglarSpawner>("BurglarSpawner");
		StepUntil(() => LiveBurglars().Length == 2);
		Assert.False(spawner.IsInvoking("SpawnBurglar"));

		Burglar burglar = LiveBurglars()[0];
		burglar.PerformAIAction("escape");
		StepUntil(() => !burglar.IsAlive);

		Assert.True(spawner.IsInvoking("SpawnBurglar"));
		StepUntil(() => LiveBurglars().Length == 2);
	}

	/// <summary>Built before any burglar came, the alarm keeps them all away, and c02 is still won.</summary>
	[Fact]
	public void TheBuiltAlarmSoundsAndTurnsTheBurglarsSpawnerOffAndC02IsWonWithoutThem()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c02");
		Finish("Alarm");
		Assert.True(Get<ParticleSystem>("Alarm/alarmPulse").isPlaying);

		Run("frames 1200");
		Assert.Empty(LiveBurglars());
		Finish("SecurityShack");
		Assert.True(Menu.AreGoalsCompleted());
	}

	[Fact]
	public void WolfAtAStandStopsItsRegrowthUntilTheHunterChasesItOff()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("b01");
		Finish("AnimalStand");
		// Once the sitting wolf is sent off, the others dare to go for the stands.
		Click("WolfStatic");
		StepUntil(() => WolfDynamic.m_CanAttack);
		WolfDynamic wolf = null;
		StepUntil(() => (wolf = System.Array.Find(All<WolfDynamic>(), w => w.IsAlive)) != null);

		// The worker picks up the stand's tools, so the stand starts regrowing them; the wolf goes for it.
		Stand stand = Get<Stand>("ToolStand");
		Click("toolResStandRes");
		StepUntil(() => wolf.AttackedStand == stand && !stand.IsInvoking("respawnResource"), 1500);
		Assert.True(stand.IsAttacked);

		StepUntil(() => InTheOpen(wolf, "WolfSpawner"));
		ClickAt(wolf);
		StepUntil(() => wolf.CurrentAction == "escape");
		Assert.False(stand.IsAttacked);
		Assert.True(stand.IsInvoking("respawnResource"));
		Assert.Equal("Chase away wolves (1/2)", Menu.Goals[0].Text);
	}

	[Fact]
	public void ACrowSittingOnASeedIsDrivenOffByTheHunterAndTheSeedStays()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("b01");
		Finish("AnimalStand");
		// The crows go for the seed by their spawner, behind a sitting wolf.
		Finish("WolfStatic (2)");
		Crow crow = null;
		StepUntil(() => (crow = System.Array.Find(All<Crow>(), c => c.IsAlive && c.IsInvoking("StealAction"))) != null);

		int chased = ProfileData.TrophyData.TrophyAnimalCount;
		ClickAt(crow);
		StepUntil(() => !crow.IsAlive, 1500);
		Assert.Equal(chased + 1, ProfileData.TrophyData.TrophyAnimalCount);
		Assert.True(Obj("seedRes (1)").isDead());
	}

	[Fact]
	public void WaspsDazeAWorkerUntilTheInsectManSendsThemBackToTheirHive()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("d03");
		Click("ScorpionObj");
		Assert.True(Get<Scorpion>("ScorpionObj").GettingKilled);
		Finish("InsectStand");
		// The first swarm killed makes the hive's swarm angry: it roams, and dazes who passes.
		Finish("MosquitosObj");
		Wasp swarm = System.Array.Find(All<Wasp>(), w => w.HomeHive != null);
		Worker worker = Get<Worker>("worker1");
		Click("Grave");
		StepUntil(() => worker.Dazed && swarm.ParentField == worker.ParentField);

		ClickAt(swarm);
		StepUntil(() => !worker.Dazed, 600);
		Assert.Equal(swarm.HomeHive.transform.position, swarm.transform.position);
		StepUntil(() => Obj("Grave").FrameAssist.Frame == 1);
	}

	[Fact]
	public void GhostsComeOutOfTheClearedGraveAndScareUntilTheHunterSendsThemOff()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("d03");
		bool cleared = false;
		Singleton<EventManager>.Instance.Bind(GameEvent.GhostAllCleared, this, o => cleared = true);
		// The ghosts wait for both: a ghost hunter, and their way out through the grave.
		Finish("GhostStand");
		Run("frames 400");
		Assert.False(All<Ghost>().Any(g => g.IsAlive));
		Finish("Grave");

		Ghost ghost = null;
		StepUntil(() => (ghost = System.Array.Find(All<Ghost>(), g => g.IsAlive)) != null);
		Assert.True(GameWorld.Instance.IsScaredMode);
		StepUntil(() => InTheOpen(ghost, "GhostSpawner"));
		ClickAt(ghost);
		StepUntil(() => !ghost.IsAlive);
		Assert.StartsWith("Chase away ghosts (1/2)", Menu.Goals[1].Text);
		StepUntil(() => cleared || !All<Ghost>().Any(g => g.IsAlive));
		Assert.True(cleared);
	}

	// ---- special modes ----

	[Fact]
	public void CoinFrenzyRunsToTheEndOfItsClockAndSavesTheFriend()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a07");
		Assert.True(GameWorld.Instance.CoinFrenzy && GameWorld.Instance.ExploraMode);
		Assert.NotNull(Menu.FinishButton);
		Assert.Equal(1, GameWorld.Instance.CoinFrenzyTotalFriends);

		Click("Coin");
		StepUntil(() => GameWorld.Instance.TrophyCoinsCollected == 1);
		Assert.Equal(100, (int)GameWorld.Instance.ScoreNumber);
		Click("Weed");
		StepUntil(() => GameWorld.Instance.CoinFrenzyCollectedFriends == 1);

		GameWorld.Instance.ModifyTime(-(int)GameWorld.Instance.TimeLeft + 1);
		StepUntil(() => Menu.SummaryFinished, 600);
		Assert.True(GameWorld.Instance.IsLevelFinished);
		Assert.Equal(1, ProfileData.TrophyData.TrophyCoinFrenzyFriends);
		Assert.Equal(1, ProfileData.GetTrophyLevel("trophyRealSaveFriends"));
		Assert.True(ProfileData.GetLevelData("a07").TrophyCoinFrenzyFriendsOnLevel);
	}

	[Fact]
	public void AnimalFrenzyEndsFailedOnceTheWolvesHaveEatenEveryBed()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("b10");
		Assert.True(GameWorld.Instance.AnimalFrenzy);
		Plant[] beds = All<Plant>();
		foreach (Plant bed in beds) bed.DamageMe();
		Assert.False(GameWorld.Instance.IsLevelFinished);
		Assert.All(beds, bed => Assert.Equal(1, bed.FrameAssist.Frame));

		foreach (Plant bed in beds) bed.DamageMe();

		Assert.True(GameWorld.Instance.FailedByWolfes);
		Assert.True(GameWorld.Instance.IsLevelFinished);
		StepUntil(() => Menu.SummaryFinished, 600);
		Assert.Equal(3, ProfileData.GetTrophyLevel("trophyRealChalFailDefend"));
	}

	[Fact]
	public void AFrenzyWolfClickedIsDrivenOffByAHunterFromTheVan()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("b10");
		WolfAnimalFrenzy[] live = null;
		StepUntil(() => (live = System.Array.FindAll(All<WolfAnimalFrenzy>(), w => w.IsAlive)).Length > 0 && System.Array.TrueForAll(live, w => InTheOpen(w, "WolfFrenzySpawner")));

		// By name: of the pooled wolves and those in play, the click reaches one in play.
		Click("WolfFrenzy(Clone)");
		WolfAnimalFrenzy wolf = System.Array.Find(live, w => w.ObstacleCreatureFake.areAnyCreaturesSent());
		Assert.NotNull(wolf);
		StepUntil(() => Menu.Goals[0].Text.Contains("1/3"), 1500);
		StepUntil(() => !wolf.IsAlive);
	}

	[Fact]
	public void ThiefModeEndsAsTheLootIsTakenAndCountsAThiefNeverCaught()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c10");
		Worker thief = GameWorld.Instance.ThiefModeWorker;
		Assert.Equal("worker1", thief.name);
		Assert.False(GameObject.Find("Van"));

		Finish("ThiefLoot");
		Assert.False(GameWorld.Instance.IsLevelFinished);
		Finish("ThiefLoot (1)");

		Assert.True(GameWorld.Instance.IsLevelFinished);
		Assert.Null(Menu.FinishButton);
		StepUntil(() => Menu.SummaryFinished, 600);
		Assert.Equal(1, ProfileData.TrophyData.TrophyThiefModeCaught);
	}

	[Fact]
	public void ThiefCaughtByTheGuardGoesBackToTheStart()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c10");
		Worker thief = GameWorld.Instance.ThiefModeWorker;
		SecurityguardThiefMode guard = Get<SecurityguardThiefMode>("SecurityGuard1");
		thief.transform.position = guard.transform.position;

		GameWorld.Instance.ThiefMode_CheckCatchToleration();

		Assert.True(thief.ThiefModeEscaping);
		Assert.Equal(1, GameWorld.Instance.ThiefModeTrophyCaughtCounter);
		StepUntil(() => !thief.ThiefModeEscaping);
		Assert.Same(thief.ThiefModeStartingPosition, thief.ParentField);
	}

	static bool Reachable(int field) { return Get<Field>("fields/field" + field).IsReachable; }

	static bool Open(string gate) { return !Obj(gate).isDead(); }

	/// <summary>Uses the switch, and waits for it to be set back for the next try.</summary>
	static void Use(string lever)
	{
		Finish(lever);
		if (!GameWorld.Instance.ExploraPuzzleSolved) StepUntil(() => Obj(lever).isDead(), 60);
	}

	[Fact]
	public void ASwitchTogglesItsGatesAndAClosedGateClosesOnlyTheWayThatLedThroughIt()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c10");
		Assert.False(Reachable(14) || Reachable(15) || Reachable(16));
		Use("Switch1");
		Assert.True(Open("Gate1") && Open("Gate4"));
		Assert.True(Reachable(14) && Reachable(15) && Reachable(16));

		// Gate4 closes as GateX opens: the fields behind it are still reached through GateX.
		Use("Switch2");
		Assert.False(Open("Gate4"));
		Assert.True(Reachable(15) && Reachable(16));
		// Gate1 closes: the field behind it was reached through it alone.
		Use("Switch1");
		Assert.False(Open("Gate1"));
		Assert.False(Reachable(14));
		Assert.True(Reachable(15) && Reachable(9));
	}

	[Fact]
	public void TheSwitchXLeavesTheWayBehindALaterGateOpenAndAllGatesOpenSolveThePuzzle()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c10");
		Use("SwitchBlue2");
		Assert.True(Reachable(18));
		Use("SwitchX");
		Assert.Equal(1, GameWorld.Instance.ExploraIgnore);
		Use("SwitchBlue2");
		Assert.False(Open("GateBlue4"));
		Assert.True(Reachable(18));

		Use("Switch1");
		Use("SwitchBlue1");
		Assert.True(GameWorld.Instance.ExploraPuzzleSolved);
		Assert.All(new[] { "Switch1", "Switch2", "Switch3", "SwitchX", "SwitchBlue1", "SwitchBlue2" }, s => Assert.False(Obj(s).isDead()));
		Assert.Equal(3, ProfileData.GetTrophyLevel("trophyRealPuzzleC10"));
	}

	/// <summary>A gate's collider is of zero size, so a click on it reaches nothing: it opens by its switch alone.</summary>
	[Fact]
	public void AGateTakesNoClick()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("d11");
		Click("Gate1");
		Run("frames 600");
		Assert.False(Open("Gate1"));
	}

	[Fact]
	public void ExploraModesSwitchAndLeverOpenTheirGatesAndTheSteamerBlowsTheCloudsOff()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("d11");
		Assert.False(Reachable(11) || Reachable(13));
		Click("Switch");
		StepUntil(() => Open("Gate1"));
		Assert.True(Reachable(11));
		Click("GateLever");
		StepUntil(() => Open("Gate2"));
		Assert.True(Reachable(13));

		// The clouds over the fields behind take the clicks until the steamer is worked.
		Assert.Equal("", Run("click seedRes (1)"));
		Assert.False(Obj("seedRes (1)").Chained);
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		Click("Steamer");
		StepUntil(() => GameObject.Find("Cloud1") == null && GameObject.Find("Cloud2") == null);
		Click("seedRes (1)");
		StepUntil(() => !Obj("seedRes (1)").isDead());

		// With the tools found behind the clouds, both weeds are cut: the level is done.
		Click("toolRes (1)");
		StepUntil(() => Res(ResourceType.Tool) == 3);
		Click("Weed");
		Click("Weed (1)");
		StepUntil(() => Menu.AreGoalsCompleted());
	}

	[Fact]
	public void ExploraModeEndsThroughTheFinishButtonOnceItsGoalsAreMet()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("d11");
		Assert.True(GameWorld.Instance.ExploraMode);
		Worker explorer = Get<Worker>("worker1");
		Assert.Null(explorer.Home);

		// What he picks up is the level's at once; he carries nothing home.
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		Assert.False(explorer.isCarrying());
		Click("Weed");
		StepUntil(() => Obj("Weed").FrameAssist.Frame == 1);
		Finish("Weed (1)");
		Finish("seedRes");
		Assert.True(Menu.AreGoalsCompleted());
		Assert.NotNull(Menu.FinishButton);

		Click("finishButton(Clone)/button");
		StepUntil(() => Menu.SummaryFinished, 600);
		Assert.True(ProfileData.GetLevelData("d11").LevelCompleted);
	}
}
