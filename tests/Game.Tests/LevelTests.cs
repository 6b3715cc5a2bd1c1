/*
 * Plays level a01 through the LevelPlay helpers and checks both the rules under its objects and
 * whole runs. The rules cover paying for actions, waiting for creatures and counting goals. The
 * runs cover playing to the summary, failing on the expert clock, pausing and restarting, and
 * going on to a02. Each test first picks a difficulty with Profile, then starts the level, then
 * clicks, finishes objects or steps frames. It reads the outcome from resources, menu state,
 * on-screen labels and the saved profile. Time limits are checked through TimeLeft plus GameTime,
 * which add up to the level's limit at any moment.
 */
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>A level as Player's builder makes it (a01), played through Player.Program's commands:
/// the rules its objects rest on, and the jobs of playing it to the goal, failing and pausing.</summary>
public class LevelTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it, so every test gets its
	/// own log and releases it when the test ends.
	/// </summary>
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	static void StartA01() { StartLevel("a01"); }

	// ---- the rules of a level's objects ----

	[Fact]
	public void ActionTheResourcesCoverIsPaidAndStarts()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		// Only toolRes is brought to life, and one tool is added by hand, so the weed can be
		// afforded without collecting anything first.
		Obj("toolRes").makeAlive();
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 1);
		ObjectBase weed = Obj("Weed2");
		Assert.True(weed.canAffordAction());

		Click("Weed2");

		// The assert comes straight after the click with no stepping, so the single tool is paid
		// at the click, before any creature arrives.
		Assert.Equal(0, Res(ResourceType.Tool));
		Assert.True(weed.areAnyCreaturesSent());
		// IsInvoking is true once OnActionFinish has been scheduled on the weed, which is the
		// point at which the work has begun.
		StepUntil(() => weed.IsInvoking("OnActionFinish"));
	}

	[Fact]
	public void ActionTheResourcesDoNotCoverIsRefused()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		Obj("toolRes").makeAlive();
		ObjectBase weed = Obj("Weed2");
		// No tool was added here, so the same weed that was affordable in the test above is not.
		Assert.False(weed.canAffordAction());

		Click("Weed2");

		// A refused click sends no creature, chains nothing and leaves worker1 at its home.
		Assert.False(weed.areAnyCreaturesSent());
		Assert.False(weed.Chained);
		Assert.True(Get<Worker>("worker1").IsAtHome);
	}

	[Fact]
	public void WorkWaitsUntilAllItsCreaturesHaveArrived()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		foreach (string opened in new[] { "toolRes", "seedRes (1)", "Weed2", "Weed3 (1)", "seedRes" }) Obj(opened).makeAlive();
		ResourceManager.Instance.ChangeResource(ResourceType.Tool, 2);
		ResourceManager.Instance.ChangeResource(ResourceType.Seed, 1);
		// The worker stand yields a second Worker, and the wait ends at two, so the stump has two
		// creatures to wait for.
		Click("WorkerStand");
		StepUntil(() => UnityEngine.Object.FindObjectsOfType<Worker>().Length == 2);

		ObjectBase stump = Obj("Stump");
		Click("Stump");
		// Both creatures are entered in the sent table at the click, but they arrive one by one.
		Assert.Equal(2, stump.CreaturesSentTable.Count);
		StepUntil(() => stump.CreaturesArrivedTable.Count == 1);
		// With one of the two arrived, nothing is scheduled yet; OnActionFinish is pending only
		// once the arrived count matches the sent count.
		Assert.False(stump.haveAllCreaturesArrived());
		Assert.False(stump.IsInvoking("OnActionFinish"));
		StepUntil(() => stump.CreaturesArrivedTable.Count == 2);
		Assert.True(stump.haveAllCreaturesArrived());
		Assert.True(stump.IsInvoking("OnActionFinish"));
	}

	[Fact]
	public void FinishedActionReachesTheGoalThroughItsEvent()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		Goal weeds = Menu.Goals[0];
		Assert.Equal("heal", weeds.m_Type);
		Assert.Equal("Weed", weeds.m_Subtype);
		object heard = null;
		// The handler keeps the payload of ObjectActionFinish so the test can check which object
		// raised it.
		Singleton<EventManager>.Instance.Bind(GameEvent.ObjectActionFinish, this, o => heard = o);

		Finish("Weed2");

		Assert.Same(Obj("Weed2"), heard);
		// One of the two weeds is healed, so the tile reads 1/2 and the goal stays open, with the
		// count appended to its text.
		Assert.Equal("1/2", Text("goal(Clone)/goalMenuTile(Clone)/label"));
		Assert.False(weeds.Completed);
		Assert.Equal("Clear the weeds (1/2)", weeds.Text);
	}

	// ---- the jobs ----

	[Fact]
	public void PlayingA01ToItsGoalsFinishesTheLevelAndRecordsIt()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		Click("toolRes");
		Click("seedRes (1)");
		StepUntil(() => Res(ResourceType.Tool) == 2 && Res(ResourceType.Seed) == 3);
		Assert.Equal("2", Text("clock(Clone)/resFrame0/label"));
		Click("Weed2");
		StepUntil(() => Res(ResourceType.Tool) == 1);
		// The stand takes a click only once the way to it has opened, so the test waits on
		// IsReachable rather than clicking at once.
		StepUntil(() => Obj("toolResStand").IsReachable);
		Click("toolResStand");
		Click("Weed3 (1)");
		// These are read right after the clicks: the stand and the second weed pay on the click,
		// which leaves 0 tools and 1 seed.
		Assert.Equal(0, Res(ResourceType.Tool));
		Assert.Equal(1, Res(ResourceType.Seed));
		StepUntil(() => Obj("Coin (1)").IsReachable);
		Click("Coin (1)");
		StepUntil(() => Menu.AreGoalsCompleted());
		Assert.Equal("2/2", Text("goal(Clone)/goalMenuTile(Clone)/label"));

		// The finish button exists only once every goal is met, and the summary finishes only
		// after the dialogue is skipped.
		StepUntil(() => Menu.FinishButton != null);
		Click("finishButton(Clone)/button");
		LevelPlay.SkipDialogue();
		StepUntil(() => Menu.SummaryFinished);

		int score = (int)GameWorld.Instance.ScoreNumber;
		Assert.True(score > 0);
		// The level's score with the silver (10%) and gold (20%) time bonuses of its row.
		int levelScore = score + Mathf.CeilToInt(0.1f * score) + Mathf.CeilToInt(0.2f * score);
		// Text and amount are separate labels, so they are joined before comparing. Each bonus
		// rounds up: a score of 101 gives 101 + 11 + 21 = 133.
		Assert.Equal("Level score: " + levelScore, Text("summaryMenu(Clone)/summaryReward1/summaryRewardText") + Text("summaryMenu(Clone)/summaryReward1/summaryRewardAmountText"));
		Assert.Equal("Gold time!", Text("summaryMenu(Clone)/summaryTypeText"));
		Assert.StartsWith("Level time: ", Text("summaryMenu(Clone)/summaryTime/summaryRewardText") + Text("summaryMenu(Clone)/summaryTime/summaryRewardAmountText"));

		// The restart makes a fresh start, so the checks below read what was saved rather than
		// what is in memory.
		DataFolder.Restart();
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		ProfileLevelData a01 = profile.GetLevelData("a01");
		Assert.True(a01.LevelCompleted);
		Assert.True(a01.GoldRewardEarned);
		// The best time is stored as seconds, above 0 and under 120.
		Assert.True(a01.BestCompletionTime > 0f && a01.BestCompletionTime < 120f);
		Assert.True(profile.GetLevelData("a02").LevelUnlocked);
		Assert.Equal("a02", profile.SelectedLevel);
	}

	[Fact]
	public void ExpertClockRunningOutShowsTheFailScreenAndRetryRestarts()
	{
		Profile(SaveManager.DifficultyModes.ExpertMode);
		StartA01();
		// On expert, TimeLeft plus GameTime comes to 120 seconds, against 180 on the timed mode
		// below.
		Assert.Equal(120f, GameWorld.Instance.TimeLeft + GameWorld.Instance.GameTime, 3);

		// The fail screen must show after these frames, so the count has to carry play past the
		// expert limit; fewer frames would leave time on the clock.
		Run("frames 3650");
		Assert.True(Menu.FailScreen.Visible);
		// While the level is failed, the menu button takes no clicks.
		Assert.False(Menu.MenuButton.Clickable);

		Click("failScreen(Clone)/retryButton");
		StepUntil(() => Application.loadedLevelName == "a01" && GameWorld.Instance != null && Menu.Clock != null, 60);
		// The reloaded level has not started yet and no longer shows the fail screen.
		Assert.False(GameWorld.Instance.IsLevelStarted);
		Assert.False(Menu.FailScreen.Visible);
	}

	[Fact]
	public void EscapeOrThePauseButtonPausesResumeGoesOnAndRestartStartsOver()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		Click("toolRes");

		Run("key Escape");
		Assert.True(Menu.MenuButton.PauseMenu.Visible);
		// Pausing sets timeScale to 0, so GameTime is the same after the 30 frames that follow.
		Assert.Equal(0f, Time.timeScale);
		float paused = GameWorld.Instance.GameTime;
		Run("frames 30");
		Assert.Equal(paused, GameWorld.Instance.GameTime);

		Click("pauseMenu(Clone)/pauseButtonResume");
		Assert.False(Menu.MenuButton.PauseMenu.Visible);
		// After resuming, the collection clicked before the pause runs on to 2 tools.
		StepUntil(() => Res(ResourceType.Tool) == 2);

		// The pause button pauses as Escape does.
		Click("menuButton(Clone)");
		Assert.True(Menu.MenuButton.PauseMenu.Visible);
		Click("pauseMenu(Clone)/pauseButtonRestart");
		Click("confirmMenu(Clone)/confirmYes");
		// Restart goes through its confirm menu and reloads a01; the wait holds until the new menu
		// and clock exist.
		StepUntil(() => Application.loadedLevelName == "a01" && Menu != null && Menu.Clock != null, 60);
		Run("frames 2");
		Assert.False(GameWorld.Instance.IsLevelStarted);
		// The level is back at its start: nothing collected, and toolRes back on frame 0.
		Assert.Equal(0, Res(ResourceType.Tool));
		Assert.Equal(0, Obj("toolRes").FrameAssist.Frame);
	}

	[Fact]
	public void TheBriefingListsTheGoalsOnceTheyHaveStarted()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		// Here a01 is loaded directly through Host after the scenes are registered, and five
		// frames are run before the screen is read.
		Player.Scenes.RegisterAll();
		Host.LoadScene("a01");
		Run("frames 5");

		// IngameMenu.Start makes the goals and hands them to the briefing by a zero-delay Invoke.
		string screen = Run("screen");
		// Run("screen") returns lines of object path and quoted label. The stand's goal is matched
		// only up to its opening words, since no closing quote follows.
		Assert.Contains("briefingMenu(Clone)/briefGoal(Clone)/briefGoalText \"Clear the weeds (0/2)\"", screen);
		Assert.Contains("briefingMenu(Clone)/briefGoal(Clone)/briefGoalText \"Build the tool stand", screen);
	}

	// ---- the levels made with a01's layout under their own ids ----

	[Fact]
	public void A02FollowsA01ThroughItsSummaryAndTheMapAndIsPlayedToItsSummary()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		// The tutorials on, as a new profile has them; the map's tutorial and the villa's first visit seen.
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		profile.Tutorials = profile.MapTutorialSeen = profile.VillaFirstTime = true;
		StartA01();
		Finish("Weed2");
		Finish("Weed3 (1)");
		Finish("toolResStand");
		Finish("Coin (1)");
		// Unlike the full run above, the finish button is clicked straight after the last Finish,
		// with no wait on FinishButton.
		Click("finishButton(Clone)/button");
		LevelPlay.SkipDialogue();
		StepUntil(() => Menu.SummaryFinished);
		Click("summaryMenu(Clone)/summaryContinueButton");
		StepUntil(() => Application.loadedLevelName == "menu");
		Host.Step(40);

		Click("LevelMenu/A/regionButton");
		Host.Step(10);
		// a02 is unlocked by finishing a01, so its button is on region A's map and one click
		// starts it.
		Click("LevelMenu/A/levels/a02");
		StepUntil(() => Application.loadedLevelName == "a02" && IngameMenu.Instance != null && Menu.BriefingMenu != null);
		Host.Step(5);
		Click("briefingMenu(Clone)/button");
		Run("frames 10");
		Run("clickat 1000 600");
		// No tutorial step of a02's own waits on objects that a01's layout doesn't hold: the objects take clicks.
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		Finish("Weed2");
		Finish("Weed3 (1)");
		Finish("toolResStand");
		Click("finishButton(Clone)/button");
		StepUntil(() => Menu.SummaryFinished);
		// Finishing a02 unlocks a03, the same way a01 unlocked a02.
		Assert.True(profile.GetLevelData("a02").LevelCompleted);
		Assert.True(profile.GetLevelData("a03").LevelUnlocked);
	}

	// ---- the goal tooltip, the way's blink and the van's hint ----

	[Fact]
	public void AGoalTileShowsItsDescriptionWhileTheMouseIsOverAndHidesItOnRelease()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		TextMeshPro desc = Get<TextMeshPro>("goalTooltip(Clone)/desc");
		// ScreenPointOf gives a nullable point, and Value is read without a check, so the tile
		// must be on screen.
		Vector3 tile = Host.ScreenPointOf(GameObject.Find("/goal(Clone)/goalMenuTile(Clone)")).Value;
		Host.MoveMouse(tile.x, tile.y);
		Run("frames 10");
		// The tooltip shows the goal text without its count; the trailing space is where "(1/2)"
		// stands in the goal's Text.
		Assert.Equal("Clear the weeds ", desc.text);
		Assert.Equal(1f, desc.color.a);

		// The click on the tile is the release that hides the description: its alpha is 0 ten
		// frames later.
		Click("goal(Clone)/goalMenuTile(Clone)");
		Run("frames 10");
		Assert.Equal(0f, desc.color.a);
	}

	[Fact]
	public void ClickingWhatCantBeReachedYetBlinksTheWayFromTheVan()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		// seedRes cannot be reached yet, so the click draws PathDots from the van; the wait then
		// expects all of them to be gone.
		Click("seedRes");
		Assert.NotEmpty(PathIndicator.Instance.GetComponentsInChildren<PathDot>());
		StepUntil(() => PathIndicator.Instance.GetComponentsInChildren<PathDot>().Length == 0, 90);
	}

	[Fact]
	public void TheVansHintStopsAsTheLevelStartsAndPulsesAgainAtTheFinish()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		SpriteRenderer white = Get<SpriteRenderer>("Van/vanIndicator/vanWhite");
		Assert.False(white.enabled);
		// Finishing all four objects meets every goal, and ten frames later the white sprite is on
		// again with some alpha.
		foreach (string done in new[] { "Weed2", "toolResStand", "Weed3 (1)", "Coin (1)" }) Finish(done);
		Run("frames 10");
		Assert.True(white.enabled);
		Assert.True(white.color.a > 0f);
	}

	// ---- the rules beneath ----

	[Fact]
	public void AllGoalsMetBringsTheFinishButton()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		Finish("Weed2");
		Finish("toolResStand");
		Finish("Weed3 (1)");
		// Three objects done complete two goals, and no finish button exists yet.
		Assert.Equal(2, Menu.GetGoalsCompletedCount());
		Assert.Null(Menu.FinishButton);

		Finish("Coin (1)");

		Assert.True(Menu.AreGoalsCompleted());
		Assert.NotNull(Menu.FinishButton);
		// The button appears, but the level counts as finished only after it is clicked.
		Assert.False(GameWorld.Instance.IsLevelFinished);
	}

	[Fact]
	public void FinishingAfterTheGoldTimeEarnsSilver()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		// After 1830 frames, the clock has left its gold span for silver.
		Run("frames 1830");
		Assert.Equal(Clock.ELevelTimeState.Silver, Menu.Clock.LevelTimeState);
		foreach (string done in new[] { "Weed2", "toolResStand", "Weed3 (1)", "Coin (1)" }) Finish(done);
		Click("finishButton(Clone)/button");
		LevelPlay.SkipDialogue();
		StepUntil(() => Menu.SummaryFinished);

		Assert.Equal("Silver time", Text("summaryMenu(Clone)/summaryTypeText"));
		ProfileLevelData a01 = Singleton<SaveManager>.Instance.ProfileData.GetLevelData("a01");
		Assert.True(a01.SilverRewardEarned);
		Assert.False(a01.GoldRewardEarned);
		Assert.True(a01.IsSilverEarnedOnTimed);
	}

	[Fact]
	public void RelaxedClockHasNoLimit()
	{
		Profile(SaveManager.DifficultyModes.RelaxedMode);
		StartA01();
		Run("frames 300");
		// The relaxed clock shows no time and stays at Gold while GameTime keeps growing.
		Assert.Equal("", Text("clock(Clone)/time"));
		Assert.Equal(Clock.ELevelTimeState.Gold, Menu.Clock.LevelTimeState);
		Assert.True(GameWorld.Instance.GameTime > 9f);
	}

	[Fact]
	public void TimedClockRunsOutToBronzeWithoutFailing()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartA01();
		Assert.Equal(180f, GameWorld.Instance.TimeLeft + GameWorld.Instance.GameTime, 3);
		// This takes 178 of the 180 seconds, so about two remain. The 90 frames after it run those
		// out, and TimeLeft is expected to stop at exactly 0.
		GameWorld.Instance.ModifyTime(-178);
		Run("frames 90");

		Assert.Equal(0f, GameWorld.Instance.TimeLeft);
		Assert.Equal(Clock.ELevelTimeState.Bronze, Menu.Clock.LevelTimeState);
		// On the timed mode, running out only drops the clock to Bronze; no fail screen appears,
		// unlike expert.
		Assert.False(Menu.FailScreen.Visible);
	}
}
