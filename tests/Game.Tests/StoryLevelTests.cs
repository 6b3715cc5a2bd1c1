/*
 * Plays four story levels end to end through the static LevelPlay helpers: each test sets up a
 * timed-mode profile, starts a level, acts on named scene objects and steps frames until a
 * condition holds, then checks scene objects, the menus and the saved profile. Clicks alternate
 * with StepUntil so that each click lands only after the state it depends on has appeared. The e09
 * test enters its level through the world menu instead of StartLevel, and after the summary it
 * follows the cutscene and villa scenes, then loads the extras menu.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>The levels that the scripts name (a06 the escape, b06 the sundial, c06 demolition, e09 the finale), as Player's builders
/// make them, played through Player.Program's commands.</summary>
public class StoryLevelTests : IDisposable
{
	/// <summary>
	/// xUnit creates a new instance of this class for each test, so each test gets its own log,
	/// which Dispose closes when that test ends.
	/// </summary>
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	// ---- a06 ----

	[Fact]
	public void AfterTheOutroTheHiddenGuardsRunToTheirFieldsAndTheirArrivalEndsTheLevel()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a06");
		A06SecurityguardStory[] guards = new A06SecurityguardStory[3];
		// Scene names count guards from 1 while the array counts from 0, so guards[0] is
		// securityguardStory1.
		for (int i = 0; i < 3; i++) guards[i] = Get<A06SecurityguardStory>("SecurityGuardsManager/securityguardStory" + (i + 1));
		Assert.All(guards, g => Assert.False(g.GetComponent<Renderer>().enabled));
		Assert.Equal("fieldStart1", guards[0].ParentField.name);

		Finish("Weed");
		Finish("Weed (1)");
		Click("finishButton(Clone)/button");
		StepUntil(() => Menu.IsDialogueMenuActive, 120);
		SkipDialogue();
		// The guards were hidden at start and become visible only once the outro dialogue has been
		// skipped.
		Assert.All(guards, g => Assert.True(g.GetComponent<Renderer>().enabled));
		// The summary waits for the guards to arrive, so it is still unfinished right after the
		// dialogue.
		Assert.False(Menu.SummaryFinished);

		StepUntil(() => Menu.SummaryFinished, 1200);
		for (int i = 0; i < 3; i++)
		{
			Assert.True(guards[i].hasArrived);
			// Guard i ends on field i+2; for example, guards[0] leaves fieldStart1 for field2.
			Assert.Equal("field" + (i + 2), guards[i].ParentField.name);
		}
		Assert.Equal("field1", Get<Worker>("worker2").ParentField.name);
		Assert.True(Singleton<SaveManager>.Instance.ProfileData.GetLevelData("a06").LevelCompleted);
	}

	[Fact]
	public void TheOutroShowsTheHangarTakesItsMapClosesItAndSetsUpTheEscapeBeforeItsLastLine()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a06");
		SpriteRenderer map = Get<SpriteRenderer>("a06Hangar/hangarMap");
		SpriteRenderer noMap = Get<SpriteRenderer>("a06Hangar/hangarNoMap");
		Finish("Weed");
		Finish("Weed (1)");
		Click("finishButton(Clone)/button");
		StepUntil(() => Text("dialogueMenu(Clone)/fieldForLeft/textForLeft") != "", 120);
		// The hangar map stays transparent until the first line has been clicked past.
		Assert.Equal(0f, map.color.a);

		Click("dialogueMenu(Clone)");
		StepUntil(() => map.color.a == 1f && Text("dialogueMenu(Clone)/fieldForRight/textForRight") != "", 60);
		Click("dialogueMenu(Clone)");
		// Checked without stepping: the same click that ends the map line hides the map and shows
		// the hangar without it.
		Assert.Equal(0f, map.color.a);
		Assert.Equal(1f, noMap.color.a);
		StepUntil(() => Text("dialogueMenu(Clone)/fieldForLeft/textForLeft").StartsWith("We have"), 60);
		Click("dialogueMenu(Clone)");
		StepUntil(() => noMap.color.a == 0f && Text("dialogueMenu(Clone)/fieldForRight/textForRight").StartsWith("Leave"), 60);
		Assert.NotNull(GameObject.Find("/Van"));
		Click("dialogueMenu(Clone)");
		// The van is removed by the click on the "Leave" line, before the "Too late" line appears.
		Assert.Null(GameObject.Find("/Van"));
		StepUntil(() => Text("dialogueMenu(Clone)/fieldForRight/textForRight").StartsWith("Too late"), 60);
	}

	// ---- b06 ----

	[Fact]
	public void TheMendedSundialPlaysItsDialogueWithTheGamePausedAndPlayGoesOnWhenItEnds()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("b06");
		Finish("Sundial");
		Assert.True(Menu.IsDialogueMenuActive);
		// Finishing the sundial opens the dialogue at once and stops game time, which returns to 1
		// when the dialogue closes.
		Assert.Equal(0f, Time.timeScale);

		StepUntil(() => Text("dialogueMenu(Clone)/fieldForLeft/textForLeft") != "", 120);
		Click("dialogueMenu(Clone)");
		StepUntil(() => Text("dialogueMenu(Clone)/fieldForRight/textForRight") != "", 120);
		Click("dialogueMenu(Clone)");
		StepUntil(() => !Menu.IsDialogueMenuActive, 120);
		Assert.Equal(1f, Time.timeScale);
	}

	// ---- c06 ----

	[Fact]
	public void TheBlasterDigsTntForTheStandAndBlowsUpRubbleWithIt()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("c06");
		Demostand stand = Get<Demostand>("DemoStand");
		Assert.Same(stand, GameWorld.Instance.Demostand);
		// Rubble can't be cleared before the stand holds TNT.
		Assert.False(Obj("DemoSmall (1)").canAffordAction());

		Click("DemoPit");
		// Clicking the pit sends the blaster to dig; the pit ends dead and the stand's counter
		// shows one charge.
		StepUntil(() => stand.CheckStandTNTCount(-1, false));
		Assert.True(Obj("DemoPit").isDead());
		Assert.Equal(1, Get<FrameAssist>("DemoStand/Counter").Frame);

		Click("DemoSmall (1)");
		// Clicking the rubble takes the charge right away, so the stand check fails before any
		// frame is stepped.
		Assert.False(stand.CheckStandTNTCount(-1, false));
		StepUntil(() => !Obj("DemoSmall (1)").isDead());
		Assert.NotNull(GameObject.Find("/explosionSmall(Clone)"));
		// Blowing up the rubble adds one to the rubble trophy and sets the counter back to frame
		// 0.
		Assert.Equal(1, Singleton<SaveManager>.Instance.ProfileData.TrophyData.TrophyRubbleCount);
		Assert.Equal(0, Get<FrameAssist>("DemoStand/Counter").Frame);
	}

	// ---- e09 ----

	[Fact]
	public void TheFinalesBedsPlantedAsItsDesignAsksEarnItsBonusThroughTheOutroThatBurstsAndRegrowsThemThenTheLastCutsceneLeadsToTheBabies()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		profile.IntroViewed = true;
		profile.UnlockRegion("E");
		profile.GetLevelData("e09").LevelUnlocked = true;
		profile.SelectedLevel = "e09";
		// The villa's second dialogue was seen after c09: the second bed stands ready.
		profile.GetLevelData("c09").LevelCompleted = true;
		// Marks both villa dialogues as seen, so the profile reaches e09 as after c09.
		profile.DialogueVillaOneSeen = profile.DialogueVillaTwoSeen = true;
		Player.Scenes.RegisterAll();
		LoadingMenu.LoadScene("levelMenuWorldView");
		StepUntil(() => Application.loadedLevelName == "menu");
		Host.Step(40);
		Click("LevelMenu/E/regionButton");
		Host.Step(10);
		Click("LevelMenu/E/levels/e09");
		// The level is entered by clicking through the world menu, so the briefing dialogue opens
		// first.
		StepUntil(() => Application.loadedLevelName == "e09" && IngameMenu.Instance != null && Menu.BriefingMenu != null);
		Host.Step(5);
		Assert.True(Menu.IsDialogueMenuActive);
		SkipDialogue();
		Assert.False(Menu.BriefingMenu.m_Visible);
		Run("clickat 1000 600");

		// The design asks every bed grown as the first flower: neutral until all are, failed while
		// one is grown as the second.
		Plant[] plants = UnityEngine.Object.FindObjectsOfType<Plant>();
		GoalBonus bonus = Get<GoalBonus>("goalBonus(Clone)");
		SpriteRenderer banner = Get<SpriteRenderer>("goalBonus(Clone)/background");
		Finish("seedRes");   // the way to the garden
		foreach (Plant plant in plants)
		{
			// The banner stays neutral until the last bed is planted and turns good only after it.
			Assert.Same(bonus.m_NeutralBackground, banner.sprite);
			Finish(plant.name);
		}
		Assert.Same(bonus.m_GoodBackground, banner.sprite);
		// Regrowing one bed as flower 2 turns the banner bad, and growing it back as flower 1
		// restores good.
		foreach (int flower in new[] { 2, 1 })
		{
			Click("WoodEPlant1");
			Choose(flower);
			StepUntil(() => Get<Plant>("WoodEPlant1").GrownLevel == flower);
			Assert.Same(flower == 2 ? bonus.m_BadBackground : bonus.m_GoodBackground, banner.sprite);
		}
		Finish("Weed");
		Finish("Weed (1)");
		Finish("toolResStand");
		Click("finishButton(Clone)/button");

		FrameAssist cabinet = Get<FrameAssist>("e09Cabinet");
		Assert.Equal(12, plants.Length);
		// The outro first sets all twelve beds back to frame 0.
		StepUntil(() => plants.All(p => p.FrameAssist.Frame == 0), 120);
		StepUntil(() => Get<Collider2D>("dialogueMenu(Clone)/button").enabled, 120);
		for (int click = 1; click <= 6; click++)
		{
			Click("dialogueMenu(Clone)");
			Host.Step(40);
			// The cabinet changes frame from the second click on, and the beds regrow to frame 1
			// from the fourth; the 40 steps after each click let each change show.
			Assert.Equal(click >= 2 ? 1 : 0, cabinet.Frame);
			Assert.All(plants, p => Assert.Equal(click >= 4 ? 1 : 0, p.FrameAssist.Frame));
		}
		StepUntil(() => Menu.SummaryFinished);
		Assert.True(profile.GetLevelData("e09").LevelCompleted);
		Assert.True(Menu.SummaryMenu.E09HackBDG);
		Assert.True(profile.GetLevelData("e09").BonusRewardEarned);
		// Completing e09 with its bonus also unlocks x01.
		Assert.True(profile.GetLevelData("x01").LevelUnlocked);

		Click("summaryMenu(Clone)/summaryContinueButton");
		StepUntil(() => Application.loadedLevelName == "cutsceneMenu");
		Assert.Equal("CutOutro_0", Get<SpriteRenderer>("cutsceneObj1").sprite.name);
		StepUntil(() => Application.loadedLevelName == "villaMenu", 600);
		Host.Step(5);
		// The last cutscene hands over to the villa, which now shows both baby upgrades.
		Assert.NotNull(GameObject.Find("/villa/villaUpBaby"));
		Assert.NotNull(GameObject.Find("/villa/villaUpBabySec"));
		Assert.True(profile.HasUpgrade("villaUpBaby"));

		// The extras of the collector's edition are open to this profile, which isn't gold.
		LoadingMenu.LoadScene("CEMenu");
		StepUntil(() => Application.loadedLevelName == "CEMenu");
		Host.Step(3);
		// The locked notice is absent and x01 is listed, so the extras are open to this profile.
		Assert.Null(GameObject.Find("/CELevelMenu/CEExtrasLockedInfo"));
		Assert.NotNull(GameObject.Find("/CELevelMenu/levels/x01"));
	}
}
