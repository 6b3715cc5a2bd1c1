using System.Globalization;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests;

/// <summary>The testers' tools as Player's builders join them: the debug console and the debug menu in
/// a level, the QA tools kept from scene to scene, and the localization tester of the QA test scene.
/// The QA tools' panel and the debug menu that IngameMenu adds are for gold profiles of the
/// ENABLE_GOLD build only; what needs that build is shown by a run of it (README, "The start").</summary>
public class QAToolsTests : IDisposable
{
	readonly ExceptionLog m_Log = new ExceptionLog();

	public void Dispose() { m_Log.Dispose(); }

	/// <summary>The scripts' OnGUI scale: their layout is for a screen 768 pixels high.</summary>
	static float S { get { return Screen.height / 768f; } }

	/// <summary>A click on an OnGUI control at a point in GUI pixels (from the top left), and a frame.</summary>
	static void ClickGui(float x, float y)
	{
		Run(string.Format(CultureInfo.InvariantCulture, "clickat {0} {1}", x, Screen.height - y));
		Host.Step();
	}

	/// <summary>A click on a control of the debug menu's left column, at its top from the top of the screen in layout units.</summary>
	static void DebugMenuButton(float top, float left = 0f) { ClickGui((left + 35f) * S, (top + 20f) * S); }

	static string[] Gui() { return Run("screen").Split('\n').Where(l => l.StartsWith("gui ")).ToArray(); }

	/// <summary>What IngameMenu adds to itself for a gold or silver profile of the ENABLE_GOLD build.</summary>
	static void AddDebugMenu()
	{
		GameObject.Find("/IngameMenu").AddComponent<DebugMenu>();
		Host.Step();
	}

	/// <summary>A saved profile of that name with the tutorials off; then a fresh start that opens the scene.</summary>
	static void Open(string scene, string player = "Anna")
	{
		DataFolder.NewRun();
		SaveManager saves = Singleton<SaveManager>.Instance;
		saves.AddPlayer(player);
		saves.CurrentPlayer = player;
		saves.ToggleTutorials(false);
		saves.SaveProfile();
		DataFolder.Restart();
		Player.Scenes.RegisterAll();
		Host.LoadScene(scene);
		Host.Step(60);
	}

	[Fact]
	public void ErrorOrExceptionLoggedInALevelShowsTheConsoleWithItsStack()
	{
		Open("a01");
		Assert.DoesNotContain("gui window: Console", Gui());

		Debug.LogError("Field missing");
		Host.Step();

		string[] gui = Gui();
		Assert.Contains("gui window: Console", gui);
		Assert.Contains(gui, l => l.StartsWith("gui label: Field missing Stack trace: ") && l.Contains(nameof(ErrorOrExceptionLoggedInALevelShowsTheConsoleWithItsStack)));
		try { throw new InvalidOperationException("Worker lost"); }
		catch (InvalidOperationException e) { Debug.LogException(e); }
		m_Log.Clear();
		Host.Step();
		Assert.Contains(Gui(), l => l.StartsWith("gui label: InvalidOperationException: Worker lost Stack trace: ") && l.Contains(nameof(ErrorOrExceptionLoggedInALevelShowsTheConsoleWithItsStack)));
	}

	[Fact]
	public void DebugMenuInALevelLoadsLevelsAddsResourcesSavesLoadsAndFixesAll()
	{
		Open("a01");
		// a02 is not built yet: a01's layout stands in for it, for Next and Prev to have a level to load.
		Player.LevelScenes.Register(new Player.LevelScenes.Layout { Id = "a02", Fields = Player.LevelScenes.A01.Fields, Neighbors = Player.LevelScenes.A01.Neighbors, Objects = Player.LevelScenes.A01.Objects });
		AddDebugMenu();
		Assert.Contains("gui label: a01", Gui());

		foreach (float top in new[] { 215f, 260f, 305f, 350f, 395f }) DebugMenuButton(top);   // Add Tools, Seed, Wood, Rock, Cash
		// a01 keeps no cash (its clock shows tools, seeds, wood and stone), so Add Cash adds nothing there.
		Assert.Equal(new[] { 5, 6, 5, 5, 0 }, new[] { Res(ResourceType.Tool), Res(ResourceType.Seed), Res(ResourceType.Wood), Res(ResourceType.Rock), Res(ResourceType.Cash) });
		DebugMenuButton(445f);                                                               // All Res
		Assert.Equal(10, Res(ResourceType.Rock));
		DebugMenuButton(495f);                                                               // Save
		DebugMenuButton(445f);
		Assert.Equal(15, Res(ResourceType.Tool));
		DebugMenuButton(540f);                                                               // Load
		Assert.Equal(10, Res(ResourceType.Tool));

		DebugMenuButton(540f, 77f);                                                          // Fix All
		Assert.All(UnityEngine.Object.FindObjectsOfType<Obstacle>(), o => Assert.False(o.isDead(), o.name));
		ClickGui(20f * S, Screen.height * 0.77f + 50f * S);                                  // the time scale slider, near its left
		Assert.True(Time.timeScale > 1f);
		ClickGui(35f * S, Screen.height * 0.77f + 75f * S);                                  // Reset
		Assert.Equal(1f, Time.timeScale);

		DebugMenuButton(165f);                                                               // Next
		Host.Step(10);
		Assert.Equal("a02", Application.loadedLevelName);
		AddDebugMenu();
		Assert.Contains("gui label: a02", Gui());
		DebugMenuButton(120f);                                                               // Prev
		Host.Step(10);
		Assert.Equal("a01", Application.loadedLevelName);
		AddDebugMenu();
		GameWorld world = GameWorld.Instance;
		DebugMenuButton(70f);                                                                // Reload
		Host.Step(10);
		Assert.Equal("a01", Application.loadedLevelName);
		Assert.NotSame(world, GameWorld.Instance);
	}

	[Fact]
	public void QAToolsAreKeptFromSceneToSceneAndShowNoPanelWithoutTheGoldBuild()
	{
		Open("a01", "Gold");
		QAToolsManager tools = UnityEngine.Object.FindObjectOfType<QAToolsManager>();

		Run("key BackQuote");
		Assert.True(tools.DebugGUIVisible);
		Assert.False(Singleton<SaveManager>.Instance.IsGoldProfile);
		Assert.DoesNotContain("gui button: Test Localization", Gui());
		Assert.Null(GameObject.Find("/IngameMenu").GetComponent<DebugMenu>());

		Host.LoadScene("QATestScene");
		Host.Step();
		Assert.Same(tools, UnityEngine.Object.FindObjectsOfType<QAToolsManager>().Single());
		Assert.True(tools.DebugGUIVisible);
	}

	/// <summary>What LangManager reads once the QA tools' panel has switched a gold profile to that language:
	/// without the gold build it reads EN-US whatever the choice, so that language's sheets are served at
	/// EN-US's paths.</summary>
	static void ServeLanguage(string code)
	{
		foreach (string sheet in new[] { "lang", "dialogueManager", "guideManager" })
			Host.RegisterAsset("localization/EN-US/" + sheet, Resources.Load<TextAsset>("localization/" + code + "/" + sheet));
	}

	/// <summary>The panel's language button, which the panel shows to gold profiles only: the scene reloads.</summary>
	static void SetLanguage(string code, SystemLanguage language)
	{
		ServeLanguage(code);
		typeof(QAToolsManager).GetMethod("SetLanguage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
			.Invoke(Singleton<QAToolsManager>.Instance, new object[] { language });
	}

	/// <summary>The briefs the localization tester pages through: each level with a _title row, in the sheet's order.</summary>
	static string[] BriefIds()
	{
		return Singleton<LangManager>.Instance.Data.Keys.Where(k => k.Contains("_title")).Select(k => k.Replace("_title", "")).ToArray();
	}

	[Fact]
	public void A01InAnotherLanguageFindsEveryRowItReadsToItsSummaryAndTheVillasFirstVisit()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		ServeLanguage("ZH-HANS");
		List<string> errors = new List<string>();
		Application.LogCallback log = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
		Application.logMessageReceived += log;
		StartLevel("a01");
		// The mouse rests on each object for its tooltip: at the start (no way there, too few workers), and once the
		// goals are done (too few resources; the tools that the stand has grown).
		Action hoverAll = () => { foreach (ObjectBase o in UnityEngine.Object.FindObjectsOfType<ObjectBase>()) if (Host.ScreenPointOf(o.gameObject) is Vector3 p) { Host.MoveMouse(p.x, p.y); Host.Step(15); } };
		hoverAll();
		foreach (string done in new[] { "Weed2", "toolResStand", "Weed3 (1)", "PotAPlant1", "Coin (1)" }) Finish(done);
		StepUntil(() => Obj("toolResStandRes").isDead());
		hoverAll();
		Click("finishButton(Clone)/button");
		SkipDialogue();
		StepUntil(() => Menu.SummaryFinished);
		Assert.Equal("金牌时间！", Text("summaryMenu(Clone)/summaryTypeText"));
		// The reward line splits at the full-width colon.
		Assert.Equal("总分：", Text("summaryMenu(Clone)/summaryRewardTotal/summaryRewardText"));
		Assert.True(Singleton<SaveManager>.Instance.ProfileData.GetLevelData("a01").LevelCompleted);

		// The way back visits the villa for the first time: its dialogue, then the store and a piece's window.
		Click("summaryMenu(Clone)/summaryContinueButton");
		StepUntil(() => Application.loadedLevelName == "villaMenu", 600);
		Host.Step();
		StepUntil(() => Get<Collider2D>("dialogueMenu/button").enabled, 120);
		Click("dialogueMenu/button");
		Host.Step(30);
		Click("villaGui/villaStoreButton");
		Click("villa/villaUpPalmTree/villaUpgradeBuyButton(Clone)");
		Host.Step(10);
		Application.logMessageReceived -= log;

		Assert.Empty(errors);
		Assert.Equal("棕榈树", Text("villaGui/villaFixWindow/villaUpgradeName"));
	}

	[Fact]
	public void ALanguageSwitchReloadsTheDialoguesAndTheGuidePages()
	{
		Profile(SaveManager.DifficultyModes.TimedMode);
		Player.Scenes.RegisterAll();
		Host.LoadScene("a01");
		Host.Step();
		Func<bool> firstLine = () => Menu.IsDialogueMenuActive && Get<Collider2D>("dialogueMenu(Clone)/button").enabled;
		StepUntil(firstLine, 120);
		Assert.Equal("Look at this garden! Weeds everywhere.", Text("dialogueMenu(Clone)/fieldForLeft/textForLeft"));
		Assert.StartsWith("The map shows", Singleton<GuideManager>.Instance.GetData("mapp1").Text);

		GameWorld world = GameWorld.Instance;
		SetLanguage("RU", SystemLanguage.Russian);
		StepUntil(() => GameWorld.Instance != null && GameWorld.Instance != world, 60);
		Host.Step();
		StepUntil(firstLine, 120);

		Assert.Equal("Посмотри на этот сад! Везде сорняки.", Text("dialogueMenu(Clone)/fieldForLeft/textForLeft"));
		Assert.StartsWith("На карте", Singleton<GuideManager>.Instance.GetData("mapp1").Text);
	}

	[Fact]
	public void LocalizationTesterShowsEachKeyInItsPanelAndPagesThroughThem()
	{
		Open("QATestScene");
		LangManager lang = Singleton<LangManager>.Instance;

		// Every level's briefing, one at a time in the briefing panel, with its own title and text.
		string[] levels = BriefIds();
		ClickGui(100f * S, 195f * S);                                                        // Brief
		foreach (string level in levels)
		{
			Host.Step();
			Assert.Contains("gui button: " + level, Gui());
			Assert.Equal(lang.GetText(level + "_title"), Text("briefingMenu(Clone)/briefTitle"));
			Assert.Equal(lang.GetText(level + "_briefing"), Text("briefingMenu(Clone)/briefIntroFrameLong/label"));
			ClickGui(Screen.width - 150f * S, 195f * S);                                     // Next
		}
		ClickGui(Screen.width - 50f * S, 195f * S);                                          // Prev
		Host.Step();
		Assert.Contains("gui button: " + levels[levels.Length - 2], Gui());

		ClickGui(100f * S, 280f * S);                                                        // Tutorial
		string[] tutorials = lang.Data.Keys.Where(k => k.Contains("tut_")).ToArray();
		Assert.Equal(lang.GetText(tutorials[0]), Text("tutorial(Clone)/tutorialDesc"));
		ClickGui(Screen.width - 150f * S, 195f * S);
		Assert.Equal(lang.GetText(tutorials[1]), Text("tutorial(Clone)/tutorialDesc"));

		ClickGui(100f * S, 110f * S);                                                        // IngameTrophy
		string trophy = lang.Data.Keys.First(k => k.Contains("trophyReal") && k.Contains("Name"));
		Assert.Equal(lang.GetText(trophy), Text("ingameTrophy(Clone)/trophyDescTitle"));
		ClickGui(100f * S, 365f * S);                                                        // Bonus
		string bonus = lang.Data.Keys.First(k => k.Contains("goalBonusDesign"));
		Assert.Equal(lang.GetGoalText(bonus), Text("goalBonus(Clone)/label"));

		ClickGui(100f * S, 450f * S);                                                        // AchievementsTest
		Assert.NotNull(GameObject.Find("/achievementsTest"));
		ClickGui(Screen.width / 2f + 150f * S, Screen.height - 40f * S);                      // Show Debug Options
		Assert.True(Singleton<QAToolsManager>.Instance.DebugGUIVisible);
		Host.Step();
		Assert.Contains("gui button: Hide Debug Options", Gui());

		ClickGui(Screen.width / 2f - 50f * S, Screen.height - 40f * S);                      // MainMenu
		Host.Step(20);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.False(Singleton<QAToolsManager>.Instance.IsQATestScene);
	}

	[Fact]
	public void TheLocalizationTesterPagesThroughEachLanguagesBriefsAndBack()
	{
		Open("QATestScene");
		foreach (string code in new[] { "DE", "ES", "FR", "IT", "JA", "KO", "PL", "PT-BR", "RU", "ZH-HANS" })
		{
			SetLanguage(code, SystemLanguage.Unknown);
			Host.Step(30);
			string[] levels = BriefIds();
			ClickGui(100f * S, 195f * S);                                                    // Brief
			for (int i = 1; i < levels.Length; i++) ClickGui(Screen.width - 150f * S, 195f * S);  // Next
			Host.Step();
			Assert.Contains("gui button: " + levels[levels.Length - 1], Gui());
			for (int i = 1; i < levels.Length; i++) ClickGui(Screen.width - 50f * S, 195f * S);   // Prev
			Host.Step();
			Assert.Contains("gui button: " + levels[0], Gui());
		}
	}
}
