/*
 * Drives the menus outside a level: the world and region map, difficulty, guide, trophies,
 * cutscenes, the villa store and the collector's edition menu. Each test first writes a profile
 * with MakeProfile. MakeProfile saves the profile and restarts, so what the menus read is what was
 * stored. The test then loads a scene through LoadingMenu and clicks, hovers or clicks at screen
 * points. It checks labels, colliders and the profile, sometimes after another restart to show a
 * change was saved. Some tests set a 4:3 resolution to check that hidden menus parked over visible
 * buttons take no clicks.
 */
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>The menus from the main menu's play button on, as Player's builders make them and played
/// through Player.Program's commands: the level map, difficulty, guide, trophies, cutscenes, the
/// villa and the collector's edition menu; and the rules beneath them.</summary>
public class MenuTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test and disposes it afterwards, so each test has its own
	/// log.
	/// </summary>
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	/// <summary>The mouse moves over the object and stays there.</summary>
	static void Hover(string path)
	{
		// Value is read without a check, so the object must have a screen point. The two steps let
		// the hover register before the caller reads labels.
		Vector3 point = Host.ScreenPointOf(GameObject.Find("/" + path)).Value;
		Host.MoveMouse(point.x, point.y);
		Host.Step(2);
	}

	static GameObject Find(string path) { return GameObject.Find("/" + path); }

	static SaveData Profile() { return Singleton<SaveManager>.Instance.ProfileData; }

	/// <summary>A profile that has seen the intro, with the tutorials off and what the test sets up,
	/// saved; then a fresh start of the program.</summary>
	static void MakeProfile(System.Action<SaveData> setup = null)
	{
		// Starting a new run first means that a second MakeProfile in the same test begins empty
		// and does not inherit the first profile.
		DataFolder.NewRun();
		SaveManager saves = Singleton<SaveManager>.Instance;
		saves.AddPlayer("Anna");
		saves.CurrentPlayer = "Anna";
		saves.ToggleTutorials(false);
		saves.ProfileData.IntroViewed = true;
		// The setup changes the in-memory profile before SaveProfile, so every change it makes is
		// in what the restart reads back.
		if (setup != null) setup(saves.ProfileData);
		saves.SaveProfile();
		// After the restart, the scenes are registered again on the fresh start before any Load.
		DataFolder.Restart();
		Player.Scenes.RegisterAll();
	}

	/// <summary>A scene loaded as the scripts load one, through the loading menu.</summary>
	static void Load(string scene, string loaded)
	{
		LoadingMenu.LoadScene(scene);
		// The name asked for and the scene that loads can differ; both map views load as "menu",
		// so callers pass the two separately.
		StepUntil(() => Application.loadedLevelName == loaded);
		// The resolution the settings ask for is applied within the first second.
		Host.Step(40);
	}

	/// <summary>The level's intro dialogue skipped with its button, once the button has come in.</summary>
	static void SkipIntroDialogue()
	{
		// Levels without an intro dialogue return at once.
		if (!IngameMenu.Instance.IsDialogueMenuActive) return;
		Collider2D skip = Get<Collider2D>("dialogueMenu(Clone)/button");
		// The skip button's collider is off while the button comes in, so clicking before it is
		// enabled would not land.
		StepUntil(() => skip.enabled, 120);
		Click("dialogueMenu(Clone)/button");
		StepUntil(() => !IngameMenu.Instance.IsDialogueMenuActive, 120);
	}

	/// <summary>
	/// Marks the levels unlocked and completed without playing them, leaving rewards, times and
	/// scores as they were.
	/// </summary>
	static void Completed(SaveData profile, params string[] levels)
	{
		foreach (string level in levels)
		{
			ProfileLevelData data = profile.GetLevelData(level);
			data.LevelUnlocked = true;
			data.LevelCompleted = true;
		}
	}

	// ---- the rules beneath ----

	[Fact]
	public void LevelIsUnlockedOnlyByItsPredecessor()
	{
		// a01 done unlocks a02, as the summary does; a03 waits for a02.
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			Completed(profile, "a01");
			profile.GetLevelData("a02").LevelUnlocked = true;
			profile.SelectedLevel = "a02";
		});
		// Levels are chained by Prev and Next, and a02 sits between a01 and a03.
		Assert.Equal("a01", Singleton<LevelManager>.Instance.GetById("a02").Prev);
		Assert.Equal("a03", Singleton<LevelManager>.Instance.GetById("a02").Next);

		Load("levelMenuRegionView", "menu");
		Assert.NotNull(Find("LevelMenu/A/levels"));
		Assert.NotNull(Find("LevelMenu/A/levels/a01"));
		Assert.NotNull(Find("LevelMenu/A/levels/a02"));
		// Locked levels are not placed on the map at all, so Find returns null for each of them.
		foreach (string locked in new[] { "a03", "a04", "a05", "a06", "a07" })
			Assert.Null(Find("LevelMenu/A/levels/" + locked));
	}

	[Fact]
	public void RegionIsUnlockedByTheLevelThatLeadsIntoIt()
	{
		// Region A is open; b01 is not unlocked yet.
		MakeProfile(profile => profile.UnlockRegion("A"));
		Load("levelMenuWorldView", "menu");
		Assert.NotNull(Find("LevelMenu/A/regionButton"));
		// Only region A's button exists, and the profile confirms that B is still locked.
		Assert.Null(Find("LevelMenu/B/regionButton"));
		Assert.False(Profile().IsRegionUnlocked("B"));

		// a07, the last of A, done: the summary unlocks b01 and selects it; the map opens region B.
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			Completed(profile, "a01", "a02", "a03", "a04", "a05", "a06", "a07");
			profile.GetLevelData("b01").LevelUnlocked = true;
			profile.SelectedLevel = "b01";
		});
		Load("levelMenuWorldView", "menu");
		Assert.NotNull(Find("LevelMenu/B/regionButton"));
		Assert.NotNull(Find("LevelMenu/B/minimap"));
		Assert.Null(Find("LevelMenu/C/regionButton"));
		DataFolder.Restart();
		// After the restart B is still unlocked, so opening it on the map was saved, while C stays
		// locked.
		Assert.True(Profile().IsRegionUnlocked("B"));
		Assert.False(Profile().IsRegionUnlocked("C"));
	}

	[Fact]
	public void RegionsSpecialLevelOpensWhenAllItsLevelsHaveGold()
	{
		// Region B's bonus designs are not met, so b11 waits for the golds.
		string[] levels = { "b01", "b02", "b03", "b04", "b05", "b06", "b07", "b08", "b09", "b10" };
		MakeProfile(profile =>
		{
			profile.UnlockRegion("B");
			Completed(profile, levels);
			// Gold goes to all but the last: levels.Length - 1 is 9, so b01 to b09 get gold and
			// b10 does not.
			for (int i = 0; i < levels.Length - 1; i++) profile.GetLevelData(levels[i]).GoldRewardEarned = true;
			profile.SelectedLevel = "b10";
		});
		Load("levelMenuRegionView", "menu");
		Assert.False(Profile().GetLevelData("b11").LevelUnlocked);
		// The special level stands on the map locked: a click on it starts nothing.
		Click("LevelMenu/B/levels/b11");
		Host.Step(10);
		Assert.Equal("menu", Application.loadedLevelName);
		// The click on the locked button neither loads a scene nor changes the selected level.
		Assert.Equal("b10", Profile().SelectedLevel);

		MakeProfile(profile =>
		{
			profile.UnlockRegion("B");
			Completed(profile, levels);
			foreach (string level in levels) profile.GetLevelData(level).GoldRewardEarned = true;
			profile.SelectedLevel = "b10";
		});
		Load("levelMenuRegionView", "menu");
		Assert.True(Profile().GetLevelData("b11").LevelUnlocked);
		// With all ten golds, loading the map unlocks b11 and its button takes clicks.
		Assert.True(Get<LevelButton>("LevelMenu/B/levels/b11").m_CanBeClicked);
	}

	[Fact]
	public void VillaUpgradeIsAffordableWithEnoughMoneyAndItsRequirementBought()
	{
		MakeProfile();
		SaveData profile = Profile();
		// The garden, costing 40, is the cheapest upgrade offered at the start, so 39 falls short
		// and 40 is enough.
		profile.VillaMoneyAmount = 39;
		Assert.False(VillaMenu.HasEnoughMoneyForUpgrades());
		profile.VillaMoneyAmount = 40;
		Assert.True(VillaMenu.HasEnoughMoneyForUpgrades());

		// The garden bought: the fountain (150) needs it, the gazebo (400) needs the fountain, the
		// cribs cost 200 each.
		profile.AddUpgrade("villaUpGarden1");
		profile.VillaMoneyAmount = 149;
		Assert.False(VillaMenu.HasEnoughMoneyForUpgrades());
		profile.VillaMoneyAmount = 150;
		Assert.True(VillaMenu.HasEnoughMoneyForUpgrades());
		profile.AddUpgrade("villaUpFountain1");
		profile.AddUpgrade("villaUpCribBedding1");
		profile.AddUpgrade("villaUpCribBeddingSec1");
		// With the fountain and both cribs bought, the gazebo at 400 is what remains in reach, so
		// the line moves to 399 and 400.
		profile.VillaMoneyAmount = 399;
		Assert.False(VillaMenu.HasEnoughMoneyForUpgrades());
		profile.VillaMoneyAmount = 400;
		Assert.True(VillaMenu.HasEnoughMoneyForUpgrades());
	}

	// ---- the jobs ----

	[Fact]
	public void LevelMapShowsTheProfilesRegionsAndLevelsAndAChosenLevelOpensItsBriefing()
	{
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			Completed(profile, "a01");
			profile.GetLevelData("a01").BestCompletionTime = 95f;
			profile.GetLevelData("a01").BestLevelScore = 1234;
			profile.GetLevelData("a02").LevelUnlocked = true;
			profile.SelectedLevel = "a02";
		});
		Load("levelMenuWorldView", "menu");
		Assert.NotNull(Find("LevelMenu/A/regionButton"));
		foreach (string region in new[] { "B", "C", "D", "E" })
			Assert.Null(Find("LevelMenu/" + region + "/regionButton"));

		Hover("LevelMenu/A/regionButton");
		Assert.Equal("Forest Valley", Text("LevelMenu/regionInfo/regionInfoTitle"));
		// The count is completed chapters against the eight in region A; only a01 is done.
		Assert.Equal("Chapters completed: 1/8", Text("LevelMenu/regionInfo/regionInfoLevels"));

		Click("LevelMenu/A/regionButton");
		Host.Step(10);
		Assert.NotNull(Find("LevelMenu/levelBackButton"));
		Assert.NotNull(Find("LevelMenu/levelPlayButton"));
		Hover("LevelMenu/A/levels/a01");
		Assert.Equal("Chapter 1", Text("LevelMenu/levelInfo/levelInfoTitle"));
		// The 95 seconds are shown as 1:35 (60 + 35), with the best score on the next line.
		Assert.Equal("Best time: 1:35\nBest score: 1234", Text("LevelMenu/levelInfo/levelInfoScore"));
		Hover("LevelMenu/A/levels/a02");
		Assert.Equal("Not completed yet", Text("LevelMenu/levelInfo/levelInfoScore"));

		// A first click chooses a level, the second starts it: a01 opens with its briefing.
		Click("LevelMenu/A/levels/a01");
		// The first click only selects the level; nothing loads until the second.
		Assert.Equal("a01", Profile().SelectedLevel);
		Click("LevelMenu/A/levels/a01");
		StepUntil(() => Application.loadedLevelName == "a01" && IngameMenu.Instance != null && IngameMenu.Instance.BriefingMenu != null);
		Host.Step(5);
		SkipIntroDialogue();
		Assert.True(IngameMenu.Instance.BriefingMenu.m_Visible);
		// The briefing lists three goals, and the clock is the timed mode's 180 seconds.
		Assert.Equal(3, IngameMenu.Instance.BriefingMenu.GetComponentsInChildren<BriefGoal>().Length);
		Assert.Equal(180f, GameWorld.Instance.TimeLeft + GameWorld.Instance.GameTime, 3);
	}

	[Fact]
	public void DifficultyChosenInTheMenuIsKeptInTheProfileAndTheLevelFollowsIt()
	{
		MakeProfile(profile => profile.UnlockRegion("A"));
		Load("mainMenu", "menu");
		// A new profile is on the timed mode.
		Assert.Equal((int)SaveManager.DifficultyModes.TimedMode, Profile().DifficultyMode);

		Click("MainMenu/mainDifficultyBtn");
		Host.Step(10);
		Click("DifficultyMenu(Clone)/difficultyExpertBtn");
		// Each difficulty button writes its mode to the profile at once, before OK is pressed.
		Assert.Equal((int)SaveManager.DifficultyModes.ExpertMode, Profile().DifficultyMode);
		Click("DifficultyMenu(Clone)/difficultyRelaxedBtn");
		Assert.Equal((int)SaveManager.DifficultyModes.RelaxedMode, Profile().DifficultyMode);
		Click("DifficultyMenu(Clone)/difficultyExpertBtn");
		Click("DifficultyMenu(Clone)/difficultyOkBtn");
		Host.Step(20);

		// Play opens the map; region A, then a01 (the chosen level), starts it on the expert clock.
		Click("MainMenu/mainStartBtn");
		Host.Step(30);
		Click("LevelMenu/A/regionButton");
		Host.Step(10);
		Click("LevelMenu/A/levels/a01");
		StepUntil(() => Application.loadedLevelName == "a01" && GameWorld.Instance != null);
		Host.Step(5);
		SkipIntroDialogue();
		Assert.True(IngameMenu.Instance.BriefingMenu.m_Visible);
		// The level runs the expert 120 seconds, and after the restart the mode is still expert,
		// so it was saved.
		Assert.Equal(120f, GameWorld.Instance.TimeLeft + GameWorld.Instance.GameTime, 3);
		DataFolder.Restart();
		Assert.Equal((int)SaveManager.DifficultyModes.ExpertMode, Profile().DifficultyMode);
	}

	[Fact]
	public void AtFourToThreeTheMainMenusQuitTakesItsClickAfterAVisitToTheMap()
	{
		MakeProfile(profile => profile.UnlockRegion("A"));
		Load("mainMenu", "menu");
		// A 1024 by 768 window gives the 4:3 layout.
		Screen.SetResolution(1024, 768, false);
		Host.Step(5);
		Click("MainMenu/mainStartBtn");
		Host.Step(60);
		Click("LevelMenu/levelMainMenuButton");
		Host.Step(60);

		// The hidden map's buttons, parked over the main menu's left column at 4:3, take no click.
		Click("MainMenu/mainQuitBtn");
		Assert.True(Get<ConfirmMenu>("ConfirmMenu(Clone)").Visible);
		// The quit click reached the main menu, since the confirm menu opened with the quit
		// question.
		Assert.Equal("Are you sure you want\nto quit the game?", Get<TMPro.TextMeshPro>("ConfirmMenu(Clone)/confirmText").text);
	}

	[Fact]
	public void AfterTheShowOfASpecialLevelOpenedWithTheNextRegionTheRegionsNodesBackAndPlayTakeTheirClicks()
	{
		// a07 done with a gold time, as all of region A: the map opens region B and a08 in one pass.
		string[] levels = { "a01", "a02", "a03", "a04", "a05", "a06", "a07" };
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			Completed(profile, levels);
			foreach (string level in levels) profile.GetLevelData(level).GoldRewardEarned = true;
			profile.GetLevelData("b01").LevelUnlocked = true;
			profile.SelectedLevel = "b01";
		});
		Load("levelMenuWorldView", "menu");
		// The show holds region A's view for 2.1 seconds, then goes back to the world map.
		Host.Step(200);
		// After the show, a08 is unlocked in the profile.
		Assert.True(Profile().GetLevelData("a08").LevelUnlocked);

		Click("LevelMenu/A/regionButton");
		Host.Step(10);
		Click("LevelMenu/levelBackButton");
		Host.Step(10);
		// Back closes the region's level list, which is gone from the scene.
		Assert.Null(Find("LevelMenu/A/levels"));
		Click("LevelMenu/A/regionButton");
		Host.Step(10);
		Click("LevelMenu/A/levels/a08");
		// A click on a08 selects it, and the play button then starts the selected level.
		Assert.Equal("a08", Profile().SelectedLevel);
		Click("LevelMenu/levelPlayButton");
		StepUntil(() => Application.loadedLevelName == "a08");
	}

	[Fact]
	public void AtFourToThreeTheHiddenMapAndGuideTakeNoClickAfterAProfileIsChosenOrPlayIsPressedAgain()
	{
		MakeProfile(profile => { profile.UnlockRegion("A"); profile.UnlockRegion("D"); profile.UnlockRegion("E"); });
		Load("mainMenu", "menu");
		Screen.SetResolution(1024, 768, false);
		Host.Step(5);
		// The profile chosen again reloads the hidden map; region D's button lies over Credits' right part.
		Click("MainMenu/mainChangePlayerBtn");
		Host.Step(10);
		Click("PlayerList(Clone)/playerListSelectBtn");
		Host.Step(10);
		// At 4:3 this point is on the Credits button's right part, where region D's button lies;
		// Credits opening shows the hidden map took no click.
		Run("clickat 200 204");
		Host.Step(10);
		Assert.True(UnityEngine.Object.FindObjectOfType<CreditsMenu>().Visible);
		Click("CreditsMenu(Clone)/btnBack");
		Host.Step(10);

		// The map shown by Play a second time: the hidden guide's next arrow lies inside region E's button.
		Click("MainMenu/mainStartBtn");
		Host.Step(60);
		Click("LevelMenu/levelMainMenuButton");
		Host.Step(60);
		Click("MainMenu/mainStartBtn");
		Host.Step(60);
		// This point falls inside region E's button. E's level list opening shows that the hidden
		// guide's next arrow did not take the click.
		Run("clickat 812 184");
		Host.Step(10);
		Assert.NotNull(Find("LevelMenu/E/levels"));
	}

	[Fact]
	public void GuidePagesThroughItsEntries()
	{
		MakeProfile(profile => profile.UnlockRegion("A"));
		Load("levelMenuWorldView", "menu");
		// The guide button is wired only in the collector's edition; its handler opens the guide.
		UnityEngine.Object.FindObjectOfType<LevelMenu>().OnGuideButtonClick();
		Host.Step(2);
		GuideMenu guide = UnityEngine.Object.FindObjectOfType<GuideMenu>();
		Assert.True(guide.Visable);
		Assert.StartsWith("The map shows", Text("guideMenu/guideTextFrame/guideText"));
		// The first page has no left arrow, and while the guide is open the map's region button
		// has its collider disabled.
		Assert.Null(Find("guideMenu/guideLeft"));
		Assert.False(Get<Collider2D>("LevelMenu/A/regionButton").enabled);

		Click("guideMenu/guideRight");
		Assert.StartsWith("In a region", Text("guideMenu/guideTextFrame/guideText"));
		Assert.NotNull(Find("guideMenu/guideLeft"));
		Click("guideMenu/guideRight");
		Assert.StartsWith("Money earned", Text("guideMenu/guideTextFrame/guideText"));
		// The third page is the last and has no right arrow; left goes back one page.
		Assert.Null(Find("guideMenu/guideRight"));
		Click("guideMenu/guideLeft");
		Assert.StartsWith("In a region", Text("guideMenu/guideTextFrame/guideText"));

		Click("guideMenu/guideX");
		Assert.False(guide.Visable);
		// Closing the guide enables the map's collider again.
		Assert.True(Get<Collider2D>("LevelMenu/A/regionButton").enabled);
	}

	[Fact]
	public void TrophyRoomShowsEarnedAndUnearnedTrophiesWithTheirDescriptions()
	{
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			profile.UnlockTrophy("trophyRealVilla", 1);
			profile.TrophyData.TrophyVillaUpgrades = 3;
		});
		Load("levelMenuWorldView", "menu");
		Click("LevelMenu/levelTrophiesButton");
		StepUntil(() => Application.loadedLevelName == "trophyMenu");
		Host.Step(3);

		Assert.True(Get<SpriteRenderer>("trophyMenu/trophies/trophyRealVilla").enabled);
		// The earned trophy is shown at the sprite for its level; the unearned one is not drawn.
		Assert.Equal("trophyRealVilla_3x1_0", Get<SpriteRenderer>("trophyMenu/trophies/trophyRealVilla").sprite.name);
		Assert.False(Get<SpriteRenderer>("trophyMenu/trophies/trophyRealSpecials").enabled);

		Hover("trophyMenu/trophies/trophyRealVilla");
		Assert.True(Get<SpriteRenderer>("trophyMenu/trophyDesc").enabled);
		Assert.Equal("Villa Builder (Bronze)", Text("trophyMenu/trophyDesc/trophyDescTitle/label").Replace("\n", " "));
		Assert.Equal("Earned for 1 villa upgrades bought.", Text("trophyMenu/trophyDesc/trophyDescWhatFor/label").Replace("\n", " "));
		Assert.Equal("Next: 11 villa upgrades bought for silver.", Text("trophyMenu/trophyDesc/trophyDescNextUnlock/label").Replace("\n", " "));
		// The bar counts the 3 upgrades against the silver's 11, not the bronze's 1 already
		// earned.
		Assert.Equal("3 / 11", Text("trophyMenu/trophyDesc/trophyDescBar/trophyDescBarText"));

		Hover("trophyMenu/trophies/trophyRealSpecials");
		Assert.Equal("Explorer", Text("trophyMenu/trophyDesc/trophyDescTitle/label"));
		// For an unearned trophy the title carries no level, and the text states what earns
		// bronze.
		Assert.Equal("Not earned yet: 1 bonus chapters completed for bronze.", Text("trophyMenu/trophyDesc/trophyDescWhatFor/label").Replace("\n", " "));

		Click("trophyMenu/trophyMapButton");
		StepUntil(() => Application.loadedLevelName == "menu");
	}

	[Fact]
	public void CutscenePlaysItsFramesWithSubtitlesCanBeSkippedAndSeenOnesReplay()
	{
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			Completed(profile, "a01", "a02", "a03", "a04", "a05", "a06");
		});
		Load("levelMenuWorldView", "menu");
		Click("LevelMenu/levelCutscenesButton");
		StepUntil(() => Application.loadedLevelName == "cutsceneSelectionMenu");
		Host.Step(3);
		Assert.True(Get<CutsceneSelectionButton>("cutsceneSelectionMenu/playButtons/playCutIntro").Clickable);
		Assert.True(Get<CutsceneSelectionButton>("cutsceneSelectionMenu/playButtons/playCutOne").Clickable);
		// Only cutscenes the profile has seen are clickable; CutTwo is not.
		Assert.False(Get<CutsceneSelectionButton>("cutsceneSelectionMenu/playButtons/playCutTwo").Clickable);

		// A cutscene not seen yet does not play.
		Click("cutsceneSelectionMenu/playButtons/playCutTwo");
		Host.Step(10);
		// Clicking an unseen cutscene leaves the selection scene in place.
		Assert.Equal("cutsceneSelectionMenu", Application.loadedLevelName);

		Click("cutsceneSelectionMenu/playButtons/playCutOne");
		StepUntil(() => Application.loadedLevelName == "cutsceneMenu");
		Assert.Equal("The forest was cleared at last.", Text("cutsceneMenu/cutsceneCaption"));
		Assert.Equal("CutOne_0", Get<SpriteRenderer>("cutsceneObj1").sprite.name);
		// After 95 steps the cutscene is on its second frame and caption.
		Host.Step(95);
		Assert.Equal("But the beach beyond was full of wreckage.", Text("cutsceneMenu/cutsceneCaption"));
		Assert.Equal("CutOne_1", Get<SpriteRenderer>("cutsceneObj1").sprite.name);

		Click("cutsceneMenu/cutsceneSkipButton");
		StepUntil(() => Application.loadedLevelName == "cutsceneSelectionMenu");

		// Played through to its end, it comes back to the selection too.
		Click("cutsceneSelectionMenu/playButtons/playCutIntro");
		StepUntil(() => Application.loadedLevelName == "cutsceneMenu");
		// Left to run, the intro ends within the wait and returns to the selection.
		StepUntil(() => Application.loadedLevelName == "cutsceneSelectionMenu", 400);

		Click("cutsceneSelectionMenu/cutMapButton");
		StepUntil(() => Application.loadedLevelName == "menu");
	}

	[Fact]
	public void VillaShowsItsUpgradesAndSellsOnlyWhatTheProfileCanAfford()
	{
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			profile.VillaMoneyAmount = 200;
			profile.DialogueVillaOneSeen = true;
			profile.VillaTutorialSeen = true;
		});
		Load("levelMenuWorldView", "menu");
		Click("LevelMenu/levelVillaButton");
		StepUntil(() => Application.loadedLevelName == "villaMenu");
		Host.Step(3);
		Assert.Equal("200", Text("villaGui/VillaSummary/villaSummaryCash"));

		Click("villaGui/villaStoreButton");
		Assert.NotNull(Find("villa/villaUpGarden/villaUpgradeBuyButton(Clone)"));
		Assert.NotNull(Find("villa/villaUpPool/villaUpgradeBuyButton(Clone)"));
		// The fountain needs the garden first.
		Assert.Null(Find("villa/villaUpFountain/villaUpgradeBuyButton(Clone)"));

		Click("villa/villaUpGarden/villaUpgradeBuyButton(Clone)");
		Host.Step(10);
		Assert.Equal("Garden", Text("villaGui/villaFixWindow/villaUpgradeName"));
		Assert.Equal("40", Text("villaGui/villaFixWindow/villaUpgradeCost"));
		Click("villaGui/villaFixWindow/villaIconBuy");
		Host.Step(10);
		// The garden's 40 is paid at the buy: 200 - 40 = 160, both in the profile and on the
		// summary.
		Assert.Equal(160, Profile().VillaMoneyAmount);
		Assert.Equal("160", Text("villaGui/VillaSummary/villaSummaryCash"));
		Assert.True(Profile().HasUpgrade("villaupgarden1"));
		Assert.Equal(1, Get<VillaUpgradeElement>("villa/villaUpGarden").UpgradeLevel);
		// The first upgrade bought raises the villa trophy to level 1.
		Assert.Equal(1, Profile().GetTrophyLevel("trophyRealVilla"));
		Assert.NotNull(Find("villa/villaUpFountain/villaUpgradeBuyButton(Clone)"));

		// The pool costs more than is left: its window is red, without the buy icon.
		Click("villa/villaUpPool/villaUpgradeBuyButton(Clone)");
		Host.Step(10);
		Assert.Equal("2500", Text("villaGui/villaFixWindow/villaUpgradeCost"));
		Assert.Equal(Color.red, Get<TextMeshPro>("villaGui/villaFixWindow/villaUpgradeCost").color);
		// Run returns the command's message; with the buy icon's collider gone, the click is
		// refused.
		Assert.Equal("no collider to click at villaGui/villaFixWindow/villaIconBuy", Run("click villaGui/villaFixWindow/villaIconBuy"));
		Click("villaGui/villaFixWindow/villaIconProblem");
		Host.Step(10);
		Assert.Equal(160, Profile().VillaMoneyAmount);
		Assert.Equal(0, Get<VillaUpgradeElement>("villa/villaUpPool").UpgradeLevel);

		DataFolder.Restart();
		// After the restart, the money and the garden are kept and the pool is still not bought.
		Assert.Equal(160, Profile().VillaMoneyAmount);
		Assert.True(Profile().HasUpgrade("villaupgarden1"));
		Assert.False(Profile().HasUpgrade("villauppool"));
	}

	[Fact]
	public void TheHouseIsBoughtAndRaisedThroughItsChoiceMenuItsRoofsAndSecondBaseFollowTheChoiceIsKeptAndTheFullVillaEarnsGold()
	{
		MakeProfile(profile =>
		{
			profile.VillaMoneyAmount = 3000;
			profile.DialogueVillaOneSeen = true;
			profile.VillaTutorialSeen = true;
		});
		Load("villaMenu", "villaMenu");
		Click("villaGui/villaStoreButton");
		// The base's roof has no buy button until the base itself is bought.
		Assert.Null(Find("villa/villaUpHouseBaseRoof/villaUpgradeBuyButton(Clone)"));
		// Opens the piece's buy window, picks a level with Choose when one is given (0 skips the
		// choice), then buys.
		System.Action<string, int> buy = (piece, level) =>
		{
			Click("villa/" + piece + "/villaUpgradeBuyButton(Clone)");
			Host.Step(10);
			if (level > 0) Choose(level);
			Click("villaGui/villaFixWindow/villaIconBuy");
			Host.Step(10);
		};
		System.Func<string, int> level = piece => Get<VillaUpgradeElement>("villa/" + piece).UpgradeLevel;

		buy("villaUpHouseBase", 2);
		buy("villaUpHouseBaseRoof", 1);
		// Buying the roof after the base was chosen at level 2 brings villaUpHouseBaseB to level 2
		// as well.
		Assert.Equal(2, level("villaUpHouseBaseB"));
		buy("villaUpHouseExtension", 0);
		Assert.Equal(new[] { 2, 1 }, new[] { level("villaUpHouseExtension"), level("villaUpExtensionRoof") });
		// The three purchases cost 2400 together: 3000 - 2400 = 600.
		Assert.Equal(600, Profile().VillaMoneyAmount);
		Assert.Equal(3, Profile().TrophyData.TrophyVillaUpgrades);

		// Raised a level, free of charge: what follows the base is raised with it.
		buy("villaUpHouseBase", 3);
		Assert.Equal(new[] { 3, 3, 3 }, new[] { level("villaUpHouseBase"), level("villaUpHouseBaseB"), level("villaUpHouseExtension") });
		Assert.Equal(600, Profile().VillaMoneyAmount);

		Click("villaGui/villaMapButton");
		StepUntil(() => Application.loadedLevelName == "menu");
		Load("villaMenu", "villaMenu");
		// After leaving for the map and coming back, the raised base and extension are still at 3
		// and the extension roof is at 1.
		Assert.Equal(new[] { 3, 3, 1 }, new[] { level("villaUpHouseBase"), level("villaUpHouseExtension"), level("villaUpExtensionRoof") });
		Assert.Equal(1f, Get<SpriteRenderer>("villa/villaUpHouseBase/villaUpHouseBase3").color.a);
		// The kept level is what is drawn: level 3's sprite is opaque and level 2's is
		// transparent.
		Assert.Equal(0f, Get<SpriteRenderer>("villa/villaUpHouseBase/villaUpHouseBase2").color.a);

		// The rest of the villa, each piece as it is offered: 23 purchases, the villa trophy's gold.
		Profile().VillaMoneyAmount = 12000;
		Click("villaGui/villaStoreButton");
		VillaUpgradeBuyButton next;
		// Each pass buys the first offered piece not yet bought. The search runs again after every
		// buy, since a buy can bring new buttons, and it stops when none is left.
		while ((next = UnityEngine.Object.FindObjectsOfType<VillaUpgradeBuyButton>().FirstOrDefault(b => !b.Upgrade.IsBought)) != null)
			buy(next.Upgrade.name, 0);
		Assert.Equal(23, Profile().TrophyData.TrophyVillaUpgrades);
		Assert.Equal(3, Profile().GetTrophyLevel("trophyRealVilla"));
	}

	[Fact]
	public void BuyingTheLastWeddingUpgradeMakesTheNextVisitPlayTheWeddingThenShowTheVillaAgain()
	{
		MakeProfile(profile =>
		{
			profile.UnlockRegion("A");
			profile.VillaMoneyAmount = 400;
			profile.DialogueVillaOneSeen = true;
			profile.VillaTutorialSeen = true;
			profile.AddUpgrade("villaupgarden1");
			profile.AddUpgrade("villaupfountain1");
			// With the count at 2 and the garden and fountain bought, the gazebo is the upgrade
			// bought next.
			profile.TrophyData.TrophyWeddingReadinesCount = 2;
		});
		Load("villaMenu", "villaMenu");
		Click("villaGui/villaStoreButton");
		Click("villa/villaUpGazebo/villaUpgradeBuyButton(Clone)");
		Host.Step(10);
		Click("villaGui/villaFixWindow/villaIconBuy");
		Host.Step(10);
		Assert.NotNull(Find("villaGui/VillaSummary"));
		Click("villaGui/villaMapButton");
		StepUntil(() => Application.loadedLevelName == "menu");

		// Back in the villa: the GUI hides while the outro splash fades in (1 s), holds (7 s) and fades out
		// (1 s, at 30 frames a second); then the GUI shows again.
		LoadingMenu.LoadScene("villaMenu");
		StepUntil(() => Application.loadedLevelName == "villaMenu");
		Host.Step(2);
		// Two steps into the visit the GUI is already hidden for the splash.
		Assert.Null(Find("villaGui/VillaSummary"));
		Host.Step(30);
		// After 30 more steps the fade-in has finished and the splash is opaque.
		Assert.Equal(1f, Get<SpriteRenderer>("villaGui/villaOutroSplash").color.a, 3);
		Host.Step(200);
		// Two hundred steps later the splash is still holding, and the GUI is still hidden.
		Assert.Equal(1f, Get<SpriteRenderer>("villaGui/villaOutroSplash").color.a, 3);
		Assert.Null(Find("villaGui/VillaSummary"));
		StepUntil(() => Find("villaGui/VillaSummary") != null, 60);
		Assert.Equal(0f, Get<SpriteRenderer>("villaGui/villaOutroSplash").color.a, 3);
		Host.Step();
		// The cash shows 0, since the gazebo took all 400.
		Assert.Equal("0", Text("villaGui/VillaSummary/villaSummaryCash"));
	}

	[Fact]
	public void CollectorsEditionMenuOpensItsLevelsTrophiesAndCutscenesOnceTheStoryIsDone()
	{
		MakeProfile();
		Load("CEMenu", "CEMenu");
		Assert.NotNull(Find("CELevelMenu/CEExtrasLockedInfo"));
		// With no story done, the menu shows its locked info and neither the bonus levels nor the
		// trophies button.
		Assert.Null(Find("CELevelMenu/levels/x01"));
		Assert.Null(Find("CELevelMenu/levelTrophiesButton"));

		// e09 done: the summary unlocked x01.
		MakeProfile(profile =>
		{
			Completed(profile, "e09");
			profile.GetLevelData("x01").LevelUnlocked = true;
			profile.UnlockTrophy("trophyCEMole", 2);
		});
		Load("CEMenu", "CEMenu");
		Assert.Null(Find("CELevelMenu/CEExtrasLockedInfo"));
		Assert.NotNull(Find("CELevelMenu/levels/x01"));
		Assert.Null(Find("CELevelMenu/levels/x02"));
		// x09 is on the map even though x02, still locked, is not.
		Assert.NotNull(Find("CELevelMenu/levels/x09"));
		Hover("CELevelMenu/levels/x01");
		Assert.Equal("Chapter X1", Text("CELevelMenu/levelInfo/levelInfoTitle"));

		Click("CELevelMenu/levelTrophiesButton");
		StepUntil(() => Application.loadedLevelName == "CEtrophyMenu");
		Host.Step(3);
		Hover("trophyMenu/trophies/trophyCEMole");
		Assert.Equal("Mole Catcher (Silver)", Text("trophyMenu/trophyDesc/trophyDescTitle/label").Replace("\n", " "));
		Assert.False(Get<SpriteRenderer>("trophyMenu/trophies/trophyCEGhost").enabled);
		Click("trophyMenu/trophyMapButton");
		StepUntil(() => Application.loadedLevelName == "CEMenu");
		Host.Step(3);

		Click("CELevelMenu/levelCutscenesButton");
		StepUntil(() => Application.loadedLevelName == "cutsceneSelectionMenuCE");
		Host.Step(3);
		// The CE intro has not been seen yet, so its button cannot be clicked.
		Assert.False(Get<CutsceneSelectionButton>("cutsceneSelectionMenu/playButtons/playCutCEIntro").Clickable);
		Click("cutsceneSelectionMenu/cutMapButton");
		StepUntil(() => Application.loadedLevelName == "CEMenu");
		Host.Step(3);

		// x01 chosen and started: the bonus chapter's intro plays first, once.
		Click("CELevelMenu/levels/x01");
		Click("CELevelMenu/levels/x01");
		StepUntil(() => Application.loadedLevelName == "cutsceneMenu");
		Assert.Equal("A message in a bottle washed ashore.", Text("cutsceneMenu/cutsceneCaption"));
		// Starting x01 for the first time plays the CE intro instead of the level and marks the
		// intro as viewed in the profile.
		Assert.True(Profile().CEIntroViewed);
	}
}
