using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>a01 as Player's builder makes it, played through Player.Program's commands: leaving and
/// continuing, bonuses, the tutorial, dialogues and trophies, and the rules beneath them.</summary>
public class LevelJobsTests : IDisposable
{
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	static GameStateManager States { get { return Singleton<GameStateManager>.Instance; } }

	static bool HasSavedLevel { get { return PlayerPrefs.HasKey(States.PlayerPrefsKey("Anna")); } }

	/// <summary>Leaves the level through the pause menu's button, confirmed, and goes on to the main
	/// menu: a new profile's first visit shows the map, where region A opens.</summary>
	static void LeaveForTheMainMenu(string button)
	{
		Run("key Escape");
		Click("pauseMenu(Clone)/" + button);
		Click("confirmMenu(Clone)/confirmYes");
		StepUntil(() => Application.loadedLevelName == "menu", 60);
		Run("frames 30");
		Click("LevelMenu/levelMainMenuButton");
		Run("frames 30");
	}

	// ---- leaving and continuing ----

	[Fact]
	public void LeavingForTheMainMenuSavesTheLevelAndContinuingRestoresIt()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		Finish("Weed2");
		float time = GameWorld.Instance.GameTime;

		LeaveForTheMainMenu("pauseButtonMainMenu");
		Click("MainMenu/mainStartBtn");
		ConfirmMenu prompt = System.Array.Find(UnityEngine.Object.FindObjectsOfType<ConfirmMenu>(), c => c.Visible);
		Assert.Equal("Do you want to continue\nthe level you left?", prompt.transform.Find("confirmText").GetComponent<TMPro.TextMeshPro>().text);
		Click("ConfirmMenu(Clone)/confirmYes");
		StepUntil(() => Application.loadedLevelName == "a01" && GameWorld.Instance != null, 60);
		Run("frames 5");

		Assert.Equal(2, Res(ResourceType.Tool));
		// The frame of the Escape key still ran.
		Assert.InRange(GameWorld.Instance.GameTime, time, time + 0.05f);
		Assert.Equal(1, Obj("toolRes").FrameAssist.Frame);
		Assert.Equal(1, Obj("Weed2").FrameAssist.Frame);
		Assert.Equal("1/2", Text("goal(Clone)/goalMenuTile(Clone)/label"));
	}

	[Fact]
	public void ALevelLeftWithEveryGoalMetShowsItsFinishButtonWhenContinued()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		foreach (string done in new[] { "Weed2", "toolResStand", "Weed3 (1)", "Coin (1)" }) Finish(done);

		LeaveForTheMainMenu("pauseButtonMainMenu");
		Click("MainMenu/mainStartBtn");
		Click("ConfirmMenu(Clone)/confirmYes");
		StepUntil(() => Application.loadedLevelName == "a01" && Menu != null && Menu.FinishButton != null, 60);
		Click("finishButton(Clone)/button");
		SkipDialogue();
		StepUntil(() => Menu.SummaryFinished);
	}

	/// <summary>A raft is an ObstacleCreatureFake and a Raft on one object, under one id: the
	/// context saved for it holds what each of them saved. Saved at the dock, it is found again
	/// when it is made anew at its spawner, and so is the load it carries.</summary>
	[Fact]
	public void ContinuingB02RestoresItsRaftsWhereverTheyHadSailed()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("b02");
		Raft raft = UnityEngine.Object.FindObjectOfType<Raft>();
		StepUntil(() => raft.transform.position.x == -100f);
		int frame = raft.GetComponent<ObstacleCreatureFake>().FrameAssist.Frame;
		string load = raft.GeneratedResource().name;

		LeaveForTheMainMenu("pauseButtonMainMenu");
		Click("MainMenu/mainStartBtn");
		Click("ConfirmMenu(Clone)/confirmYes");
		StepUntil(() => Application.loadedLevelName == "b02" && GameWorld.Instance != null, 60);
		Run("frames 5");

		raft = UnityEngine.Object.FindObjectOfType<Raft>();
		Assert.Equal(frame, raft.GetComponent<ObstacleCreatureFake>().FrameAssist.Frame);
		Assert.True(raft.transform.Find(load).GetComponent<Obstacle>().isDead());
	}

	[Fact]
	public void DecliningToContinueDropsTheSavedLevel()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		LeaveForTheMainMenu("pauseButtonMap");
		Assert.True(HasSavedLevel);

		Click("MainMenu/mainStartBtn");
		Click("ConfirmMenu(Clone)/confirmNo");

		Assert.False(HasSavedLevel);
		Assert.False(PortableIO.File.Exists(States.PlayerFilePath("Anna")));
	}

	[Fact]
	public void RestartingALeftLevelStartsItAfresh()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		States.Save();

		Run("key Escape");
		Click("pauseMenu(Clone)/pauseButtonRestart");
		Click("confirmMenu(Clone)/confirmYes");
		StepUntil(() => Application.loadedLevelName == "a01" && Menu != null && Menu.Clock != null, 60);
		Run("frames 5");

		Assert.False(HasSavedLevel);
		Assert.Equal(0, Res(ResourceType.Tool));
		Assert.Equal(0, Obj("toolRes").FrameAssist.Frame);
	}

	[Fact]
	public void ALevelsSavedStateIsNotRestoredIntoAnotherLevel()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		States.Save();

		// a02 laid out as a01, so that every saved id has its object there.
		Player.LevelScenes.Layout a01 = Player.LevelScenes.A01;
		Player.LevelScenes.Register(new Player.LevelScenes.Layout { Id = "a02", Fields = a01.Fields, Neighbors = a01.Neighbors, Objects = a01.Objects });
		Host.LoadScene("a02");
		Run("frames 5");

		Assert.Equal(0, Res(ResourceType.Tool));
		Assert.Equal(0f, GameWorld.Instance.GameTime);
		Assert.Equal(0, Obj("toolRes").FrameAssist.Frame);
		Assert.True(HasSavedLevel);
	}

	// ---- bonuses ----

	const string FastWork = "bonusMenu(Clone)/bonusFastWorkButton";

	[Fact]
	public void TheFastWorkBonusHalvesTheWorkAndIsSpent()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Click("toolRes");
		StepUntil(() => Res(ResourceType.Tool) == 2);
		BonusButton bonus = Get<BonusButton>(FastWork);
		Assert.True(bonus.Visible);

		Click(FastWork);
		Assert.True(BonusMenu.FastWork);
		Assert.False(bonus.Clickable);
		ObjectBase weed = Obj("Weed2");
		Click("Weed2");
		StepUntil(() => weed.IsInvoking("OnActionFinish"));
		int frames = 0;
		StepUntil(() => { frames++; return Text("goal(Clone)/goalMenuTile(Clone)/label") == "1/2"; });
		// The weed's two seconds of work (sixty frames), halved, and the few frames its finish takes.
		Assert.InRange(frames, 30, 36);

		StepUntil(() => !BonusMenu.FastWork, 20 * 30 + 10);
		Assert.False(bonus.Clickable);
		Assert.True(bonus.CurrentCooldown > 0f);
		Assert.Equal(1, Singleton<SaveManager>.Instance.ProfileData.TrophyData.TrophyBonusesUsed);
	}

	[Fact]
	public void ASpentBonusTakesNoClickUntilItsCooldownEnds()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		BonusButton bonus = Get<BonusButton>(FastWork);
		Click(FastWork);
		Click(FastWork);
		Assert.Equal(1, Singleton<SaveManager>.Instance.ProfileData.TrophyData.TrophyBonusesUsed);
		// The other bonuses rest for a moment while one is used.
		Assert.False(Get<BonusButton>("bonusMenu(Clone)/bonusHalfPriceButton").Clickable);

		StepUntil(() => bonus.Clickable, (20 + 60) * 30 + 10);
		Click(FastWork);
		Assert.True(BonusMenu.FastWork);
		Assert.Equal(2, Singleton<SaveManager>.Instance.ProfileData.TrophyData.TrophyBonusesUsed);
	}

	[Fact]
	public void HalfPriceHalvesCostsRoundingThePaymentUp()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		ObjectBase stand = Obj("toolResStand");
		ObjectBase weed = Obj("Weed2");
		Assert.Equal(-2, stand.getObjectCosts()[(int)ResourceType.Seed]);

		// At 4:3 the bonus column lies nearest the field's west side.
		Screen.SetResolution(1024, 768, false);
		Run("frames 2");
		Click("bonusMenu(Clone)/bonusHalfPriceButton");
		Assert.True(BonusMenu.HalfPrice);

		Assert.Equal(-1, stand.getObjectCosts()[(int)ResourceType.Seed]);
		Assert.Equal(-1, weed.getObjectCosts()[(int)ResourceType.Tool]);
	}

	[Fact]
	public void TheExtraWorkerComesWithItsBonusAndGoesWhenItEnds()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Worker>());

		Click("bonusMenu(Clone)/bonusAddOneWorkerButton");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Worker>().Length);
		Assert.Equal(2, ResourceManager.Instance.GetHumanResourceCount(HumanResourceType.Worker));

		StepUntil(() => !BonusMenu.AddOneWorker, 30 * 30 + 10);
		Run("frames 2");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Worker>());
	}

	// ---- the tutorial ----

	const string Hint = "tutorial(Clone)/tutorialDesc";

	/// <summary>A new profile with the tutorials on, as a first start has them.</summary>
	static void TutorialsOn()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		Singleton<SaveManager>.Instance.ToggleTutorials(true);
		Singleton<SaveManager>.Instance.SaveProfile();
		DataFolder.Restart();
	}

	/// <summary>Waits until the hint of that id (in its "Click" wording where there is one) has faded in.</summary>
	static void WaitForHint(string id)
	{
		LangManager lang = Singleton<LangManager>.Instance;
		string text = lang.GetTextOrNull(id + "Click") ?? lang.GetText(id);
		StepUntil(() => Tutorial.Instance.Shown && Text(Hint) == text && Get<SpriteRenderer>("tutorial(Clone)").color.a >= 1f, 900);
	}

	[Fact]
	public void TheA01TutorialLeadsThroughEveryHintToASummaryWithTheBonus()
	{
		TutorialsOn();
		StartLevel("a01");
		WaitForHint("tut_a01_1");

		Click("tutorial(Clone)/tutorialOkButton");
		WaitForHint("tut_a01_1b");
		// An arrow on each of the two, beside the tutorial's own; nothing else takes a click.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<TutorialArrow>().Length);
		Click("Weed2");
		Assert.False(Obj("Weed2").areAnyCreaturesSent());
		Click("toolRes");
		Click("seedRes (1)");
		WaitForHint("tut_a01_2");

		Click("tutorial(Clone)/tutorialOkButton");
		WaitForHint("tut_a01_2b");
		Click("Weed2");
		Click("Weed3 (1)");
		WaitForHint("tut_a01_2c");
		Click("toolResStand");
		WaitForHint("tut_a01_3");
		Click("tutorial(Clone)/tutorialOkButton");
		WaitForHint("tut_a01_3b");
		Click("PotAPlant1");
		WaitForHint("tut_a01_3c");
		Click("tutorial(Clone)/tutorialOkButton");
		WaitForHint("tut_a01_7");
		Click("Mole");
		WaitForHint("tut_a01_8");
		Click("tutorial(Clone)/tutorialOkButton");
		WaitForHint("tut_a01_9");
		Click("tutorial(Clone)/tutorialOkButton");
		Click("Coin (1)");
		WaitForHint("tut_a01_12");
		Click("finishButton(Clone)/button");
		SkipDialogue();
		StepUntil(() => Menu.SummaryFinished);
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		Assert.True(profile.GetLevelData("a01").BonusRewardEarned);

		// Region A's other designs are unmet: its special level a08 stays shut on the map (the villa's first visit seen).
		profile.VillaFirstTime = true;
		Click("summaryMenu(Clone)/summaryContinueButton");
		StepUntil(() => Application.loadedLevelName == "menu");
		Host.Step(40);
		Assert.True(profile.IsRegionUnlocked("A"));
		Assert.False(profile.GetLevelData("a08").LevelUnlocked);
	}

	[Fact]
	public void SkippingTheTutorialEndsItsHintsAndFreesTheLevel()
	{
		TutorialsOn();
		StartLevel("a01");
		WaitForHint("tut_a01_1");

		Click("tutorial(Clone)/tutorialSkipButton");
		Assert.True(Tutorial.Instance.IsTutorialSkipped);
		Assert.False(Tutorial.Instance.Shown);
		Click("toolRes");
		Click("seedRes (1)");
		StepUntil(() => Res(ResourceType.Tool) == 2 && Res(ResourceType.Seed) == 3);
		Run("frames 30");
		Assert.False(Tutorial.Instance.Shown);
		Click("Weed2");
		Assert.True(Obj("Weed2").areAnyCreaturesSent());
	}

	[Fact]
	public void AClickPassesThroughAnObjectTheTutorialBlocks()
	{
		TutorialsOn();
		StartLevel("a01");
		WaitForHint("tut_a01_1");
		Click("tutorial(Clone)/tutorialOkButton");
		WaitForHint("tut_a01_1b");
		// The hint leaves toolRes clickable and moves Weed2 to Ignore Raycast; toolRes is put behind Weed2.
		Vector3 weed = Obj("Weed2").transform.position;
		Obj("toolRes").transform.position = new Vector3(weed.x, weed.y, weed.z + 1f);

		Click("Weed2");

		Assert.True(Obj("toolRes").areAnyCreaturesSent());
		Assert.False(Obj("Weed2").areAnyCreaturesSent());
	}

	// ---- dialogues ----

	const string Dialogue = "dialogueMenu(Clone)";

	/// <summary>The line on the given side: the speaker's name, the text and the portrait.</summary>
	static string Line(string side)
	{
		string field = Dialogue + "/fieldFor" + side + "/";
		return Text(field + "nameFor" + side) + ": " + Text(field + "textFor" + side) + " [" + Get<SpriteRenderer>(Dialogue + "/character" + side).sprite.name + "]";
	}

	/// <summary>Waits for the dialogue's first line, once its mattes have come in.</summary>
	static void WaitForFirstLine()
	{
		StepUntil(() => Menu.IsDialogueMenuActive && GameObject.Find("/" + Dialogue + "/button").GetComponent<Collider2D>().enabled, 120);
	}

	[Fact]
	public void TheIntroAndOutroDialoguesShowTheirLinesAndCanBeSkipped()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		Player.Scenes.RegisterAll();
		Host.LoadScene("a01");
		Host.Step();
		WaitForFirstLine();
		Assert.Equal("Kid: Look at this garden! Weeds everywhere. [DialKid]", Line("Left"));
		Assert.False(Menu.BriefingMenu.m_Visible);

		// A click anywhere goes on to the next line: the other speaker, on the other side.
		Click(Dialogue);
		Run("frames 10");
		Assert.Equal("Mother: Then we clear them. Our worker can fetch tools and seeds for us. [DialMother]", Line("Right"));
		Click(Dialogue);
		Run("frames 10");
		Assert.Equal("Kid: And with seeds we can build a stand that grows new tools! [DialKid]", Line("Left"));
		Click(Dialogue);
		StepUntil(() => !Menu.IsDialogueMenuActive, 60);
		Assert.True(Menu.BriefingMenu.m_Visible);

		Click("briefingMenu(Clone)/button");
		Run("frames 10");
		Run("clickat 1000 600");
		foreach (string done in new[] { "Weed2", "toolResStand", "Weed3 (1)", "Coin (1)" }) Finish(done);
		Click("finishButton(Clone)/button");
		WaitForFirstLine();
		Assert.Equal("Mother: The garden is clear, and the stand is working. Well done! [DialMother]", Line("Right"));
		Assert.False(Menu.SummaryFinished);

		Click(Dialogue + "/button");
		StepUntil(() => Menu.SummaryFinished);
		Assert.True(Singleton<SaveManager>.Instance.ProfileData.GetLevelData("a01").LevelCompleted);
	}

	[Fact]
	public void EscapeSkipsADialogueAsItsLastLineWouldEndIt()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		Player.Scenes.RegisterAll();
		Host.LoadScene("a01");
		Host.Step();
		WaitForFirstLine();

		Run("key Escape");
		StepUntil(() => !Menu.IsDialogueMenuActive, 60);

		Assert.True(Menu.BriefingMenu.m_Visible);
		Assert.False(GameObject.Find("/" + Dialogue).transform.Find("fieldForLeft").gameObject.activeSelf);
		Assert.False(Menu.MenuButton.PauseMenu.Visible);
	}

	// ---- trophies ----

	const string Trophy = "ingameTrophy(Clone)";

	[Fact]
	public void ATrophyEarnedWhilePlayingIsAnnouncedAndKeptInTheProfile()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		Click("toolRes");
		Click("seedRes (1)");
		StepUntil(() => Res(ResourceType.Tool) == 2 && Res(ResourceType.Seed) == 3);

		Click("WorkerStand");
		StepUntil(() => IngameTrophy.Instance.Shown);
		Assert.Equal("A home for workers", Text(Trophy + "/trophyDescTitle"));
		Assert.Equal("trophyRealWorkerStand_3x1_1", Get<SpriteRenderer>(Trophy + "/trophyIcon").sprite.name);
		StepUntil(() => !IngameTrophy.Instance.Shown, 4 * 30);

		DataFolder.Restart();
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		Assert.Equal(1, profile.GetTrophyLevel("trophyRealWorkerStand"));
		Assert.Equal(1, profile.TrophyData.TrophyWorkerStandCount);
	}

	[Fact]
	public void TrophiesEarnedTogetherAreAnnouncedOneAfterAnother()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		StartLevel("a01");
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;

		profile.UnlockTrophy("trophyRealWorkerStand", 1);
		profile.UnlockTrophy("trophyRealA01", 3);
		profile.UnlockTrophy("trophyRealWorkerStand", 1);

		Assert.Equal("A home for workers", Text(Trophy + "/trophyDescTitle"));
		StepUntil(() => Text(Trophy + "/trophyDescTitle") == "First steps", 4 * 30);
		StepUntil(() => !IngameTrophy.Instance.Shown, 4 * 30);
		Run("frames 30");
		// The same trophy at a level it has already reached is not announced again.
		Assert.False(IngameTrophy.Instance.Shown);
	}
}
