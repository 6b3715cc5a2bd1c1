/*
 * Drives the game's start-up scenes through Player.Program's text commands and Host's stepping to
 * check boot, profile creation, switching and deletion, settings, credits, quitting, loading
 * splashes and save recovery. Most tests begin with DataFolder.NewRun and Boot. Those that check
 * persistence then call DataFolder.Restart and Boot again and look at what the saved files bring
 * back. Small helpers wrap the commands: Click asserts an empty reply, Text and Alpha read
 * components found by root-anchored paths, and SaveFiles lists a profile's .sav files through
 * SaveBackupUtils.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>The start's jobs, played as a player plays them: Player's scenes, stepped and clicked
/// through Player.Program's commands.</summary>
public class StartTests
{
	/// <summary>
	/// Root names of the menus as instantiated prefab clones, joined with child names to form
	/// paths.
	/// </summary>
	const string Create = "PlayerCreateMenu(Clone)";
	const string List = "PlayerList(Clone)";
	const string Settings = "SettingsMenu(Clone)";
	const string Confirm = "ConfirmMenu(Clone)";
	const string Message = "MessageMenu(Clone)";

	static string Run(string command) { return Player.Program.Run(command); }

	/// <summary>
	/// An empty reply means the click hit its target; any other reply fails the assertion.
	/// </summary>
	static void Click(string path) { Assert.Equal("", Run("click " + path)); }

	/// <summary>The first scene, stepped through the splash screens and the loading menu to the main menu.</summary>
	static void Boot()
	{
		// Scenes must be registered before the first load, and 300 frames carry the splash screens
		// and the loading menu through to menu.
		Player.Scenes.RegisterAll();
		Host.LoadScene("splashScreen");
		Host.Step();
		Run("frames 300");
		Assert.Equal("menu", Application.loadedLevelName);
	}

	/// <summary>In the open create dialog: the shown name erased, the name typed, Return.</summary>
	static void CreateProfile(string name)
	{
		// Sixteen backspace escapes erase the prefilled name before the new one is typed.
		Run("type " + string.Concat(Enumerable.Repeat("\\b", 16)) + name);
		Run("key Return");
	}

	static void CreateFromList(string name)
	{
		// Opens the player list from the main menu and then its create dialog.
		Click("MainMenu/mainChangePlayerBtn");
		Click(List + "/playerListCreateBtn");
		CreateProfile(name);
	}

	/// <summary>Drags a settings slider to a value, 0 at its left end and 1 at its right.</summary>
	static void SetSlider(string path, float value)
	{
		SettingsSlider slider = GameObject.Find("/" + path).GetComponent<SettingsSlider>();
		// The slider spans m_SliderSizeX centred on its transform, so 0.5 is the middle; 0.2, for
		// example, lands 0.3 of the width left of centre.
		Vector3 world = slider.transform.position + new Vector3((value - 0.5f) * slider.m_SliderSizeX, 0f, 0f);
		Vector3 point = Camera.main.WorldToScreenPoint(world);
		// Invariant culture keeps a decimal comma from splitting the coordinates in the command.
		Run("clickat " + point.x.ToString(CultureInfo.InvariantCulture) + " " + point.y.ToString(CultureInfo.InvariantCulture));
	}

	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	static SaveManager Saves { get { return Singleton<SaveManager>.Instance; } }
	static string Text(string path) { return GameObject.Find("/" + path).GetComponent<TextMeshPro>().text; }
	static string Welcome { get { return Text("MainMenu/playerBoard/welcomeLabel"); } }
	static float Alpha(string path) { return GameObject.Find("/" + path).GetComponent<SpriteRenderer>().color.a; }
	/// <summary>
	/// The tests treat entry 0 as the save written last.
	/// </summary>
	static string[] SaveFiles(string name) { return SaveBackupUtils.GetSortedFileList(name, ".sav", false).ToArray(); }

	[Fact]
	public void BootFadesTheSplashScreensInTurnThenAsksTheFirstPlayerForAProfile()
	{
		DataFolder.NewRun();
		Player.Scenes.RegisterAll();
		Host.LoadScene("splashScreen");
		// Sixty steps in, the publisher screen is fully shown and the developer screen not yet.
		Host.Step(60);
		Assert.Equal(1f, Alpha("SplashScreen/splashscreenPublisher"), 3);
		Assert.Equal(0f, Alpha("SplashScreen/splashscreenDeveloper"), 3);

		// A click moves on to the next screen.
		Click("SplashScreen");
		Run("frames 60");
		Assert.Equal(0f, Alpha("SplashScreen/splashscreenPublisher"), 3);
		Assert.True(Alpha("SplashScreen/splashscreenDeveloper") > 0f);

		List<string> scenes = new List<string>();
		// Records each scene in the order it first appears, stepping up to 300 times or until the
		// menu loads.
		for (int i = 0; i < 300 && Application.loadedLevelName != "menu"; i++)
		{
			Host.Step();
			if (!scenes.Contains(Application.loadedLevelName)) scenes.Add(Application.loadedLevelName);
		}
		Assert.Equal(new[] { "splashScreen", "loadingMenu", "menu" }, scenes);
		// Two more steps let the create dialog come up with its default name.
		Host.Step(2);
		Assert.True(Find<PlayerCreateMenu>().IsVisible);
		Assert.Contains(Create + "/playerCreateBox \"Player\"", Host.Screen());
		Assert.False(Find<MainMenu>().IsEnabled);
	}

	[Fact]
	public void ACreatedProfileIsGreetedAndSavedAcrossARestart()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Assert.Equal("Welcome, Anna!", Welcome);
		Assert.False(Find<PlayerCreateMenu>().IsVisible);
		Assert.True(Find<MainMenu>().IsEnabled);
		// Creating a profile writes at least one save file.
		Assert.NotEmpty(SaveFiles("Anna"));

		// Restart keeps the data folder, so the next boot greets the saved profile without the
		// dialog.
		DataFolder.Restart();
		Boot();
		Run("frames 2");
		Assert.Equal("Welcome, Anna!", Welcome);
		Assert.False(Find<PlayerCreateMenu>().IsVisible);
	}

	[Fact]
	public void ASecondProfileIsMadeAndThePlayerListSwitchesBetweenThem()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		CreateFromList("Ben");
		Assert.Equal("Welcome, Ben!", Welcome);
		Assert.True(Find<PlayerList>().Visible);
		Assert.Equal("Anna", Text(List + "/playerListPlayer1/label"));
		Assert.Equal("Ben", Text(List + "/playerListPlayer2/label"));

		// Selecting slot 1 and pressing select switches back to the first profile and closes the
		// list.
		Click(List + "/playerListPlayer1");
		Click(List + "/playerListSelectBtn");
		Assert.False(Find<PlayerList>().Visible);
		Assert.Equal("Anna", Saves.CurrentPlayer);
		Assert.Equal("Welcome, Anna!", Welcome);
	}

	[Fact]
	public void AProfileIsDeletedOnlyAfterTheConfirmMenu()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		CreateFromList("Ben");
		Click(List + "/playerListDeleteBtn");
		Assert.True(GameObject.Find("/" + Confirm).GetComponent<ConfirmMenu>().Visible);
		Assert.Equal("Are you sure you want to delete this profile?", Text(Confirm + "/confirmText"));
		// Both profiles still exist while the confirm menu is up.
		Assert.Equal(2, Saves.GeneralData.PlayerCount);

		Click(Confirm + "/confirmYes");
		Assert.Equal(1, Saves.GeneralData.PlayerCount);
		// The remaining profile becomes current.
		Assert.Equal("Anna", Saves.CurrentPlayer);
		Assert.Empty(SaveFiles("Ben"));
		Assert.NotEmpty(SaveFiles("Anna"));
	}

	[Fact]
	public void DeletingTheFirstSlotsProfileMakesTheNextOneCurrent()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		CreateFromList("Ben");
		// Selecting slot 1 makes the first profile the one deleted.
		Click(List + "/playerListPlayer1");
		Click(List + "/playerListDeleteBtn");
		Click(Confirm + "/confirmYes");
		Assert.Equal("Ben", Saves.CurrentPlayer);
		Assert.Empty(SaveFiles("Anna"));

		Click(List + "/playerListSelectBtn");
		Assert.Equal("Welcome, Ben!", Welcome);
	}

	[Fact]
	public void ANameTakenInAnyCaseGetsTheMessageMenuAndNoSecondProfile()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		// The same name in a different letter case counts as taken.
		CreateFromList("aNNA");
		Assert.True(Find<MessageMenu>().Visable);
		Assert.Equal("A profile with this name\nalready exists.", Text(Message + "/messageText"));
		Assert.Equal(1, Saves.GeneralData.PlayerCount);

		Click(Message + "/messageOk");
		Assert.False(Find<MessageMenu>().Visable);
		// OK returns to the create dialog so another name can be typed.
		Assert.True(Find<PlayerCreateMenu>().IsVisible);
	}

	[Fact]
	public void AnEmptyNameGetsTheNextFreeDefaultName()
	{
		DataFolder.NewRun();
		Boot();
		// An empty name takes Player; the next empty one takes Player1, stored as the second
		// player's name.
		CreateProfile("");
		Assert.Equal("Welcome, Player!", Welcome);
		CreateFromList("");
		Assert.Equal("Welcome, Player1!", Welcome);
		Assert.Equal("Player1", Saves.GeneralData.PlayerName2);
	}

	[Fact]
	public void FiveProfilesFillTheListAndItCreatesNoMore()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		CreateFromList("Ben");
		// The list stays open after each profile made from it.
		foreach (string name in new[] { "Cleo", "Dan", "Eve" })
		{
			Click(List + "/playerListCreateBtn");
			CreateProfile(name);
		}
		Assert.Equal(5, Saves.GeneralData.PlayerCount);
		Assert.Equal("Eve", Text(List + "/playerListPlayer5/label"));

		// A sixth create click opens no dialog, and the list stays open.
		Click(List + "/playerListCreateBtn");
		Assert.False(Find<PlayerCreateMenu>().IsVisible);
		Assert.True(Find<PlayerList>().Visible);
	}

	[Fact]
	public void SettingsOkKeepsThemInTheProfileAndTheAudioFollowsAcrossARestart()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Click("MainMenu/mainSettingsBtn");
		Assert.True(Find<SettingsMenu>().Visible);
		// Each toggle click flips its setting from the default.
		Click(Settings + "/profileMenuSettingsMusicMute");
		Click(Settings + "/profileMenuSettingsTutorials");
		Click(Settings + "/profileMenuSettingsProgressBars");
		SetSlider(Settings + "/profileMenuSettingsMusic", 0.2f);
		SetSlider(Settings + "/profileMenuSettingsFX", 0.4f);
		// The audio manager follows the controls at once, before OK is pressed.
		Assert.True(Find<AudioManager>().MuteMusic);
		Assert.Equal(0.2f, Find<AudioManager>().VolumeMusic, 2);
		Assert.Equal(0.4f, Find<AudioManager>().VolumeFX, 2);
		// OK stores the settings in the profile and closes the menu.
		Click(Settings + "/profileMenuButtonOK");
		Assert.False(Find<SettingsMenu>().Visible);
		Assert.True(Find<MainMenu>().IsEnabled);

		DataFolder.Restart();
		Boot();
		SaveData profile = Saves.ProfileData;
		Assert.True(profile.MuteMusic);
		Assert.False(profile.Tutorials);
		Assert.False(profile.ProgressBars);
		Assert.Equal(0.2f, profile.MusicVolume, 2);
		Assert.Equal(0.4f, profile.SoundVolume, 2);
		Assert.True(Find<AudioManager>().MuteMusic);
		Assert.Equal(0.2f, Find<AudioManager>().VolumeMusic, 2);
		Assert.Equal(0.4f, Find<AudioManager>().VolumeFX, 2);
	}

	[Fact]
	public void SettingsDefaultRestoresTheDefaults()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Click("MainMenu/mainSettingsBtn");
		Click(Settings + "/profileMenuSettingsMusicMute");
		Click(Settings + "/profileMenuSettingsFXMute");
		Click(Settings + "/profileMenuSettingsTutorials");
		SetSlider(Settings + "/profileMenuSettingsMusic", 0.1f);
		// Default resets the toggles and sliders and also sets full screen on.
		Click(Settings + "/profileMenuButtonDefault");
		SaveData profile = Saves.ProfileData;
		Assert.False(profile.MuteMusic);
		Assert.False(profile.MuteSound);
		Assert.True(profile.Tutorials);
		Assert.Equal(SaveManager.DEFAULT_MUSIC_VOLUME, profile.MusicVolume, 3);
		Assert.True(Saves.GeneralData.FullScreen);
		Assert.False(Find<AudioManager>().MuteMusic);
		Assert.Equal(SaveManager.DEFAULT_MUSIC_VOLUME, Find<AudioManager>().VolumeMusic, 3);
	}

	[Fact]
	public void SettingsSwitchFullScreenAndChooseTheResolution()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Click("MainMenu/mainSettingsBtn");
		// Full screen is flipped from whatever it was, so the test holds in either starting state.
		bool wasFull = Saves.GeneralData.FullScreen;
		Click(Settings + "/profileMenuSettingsFullscreen");
		Assert.Equal(!wasFull, Saves.GeneralData.FullScreen);
		// Screen.fullScreen only follows after some frames.
		Run("frames 60");
		Assert.Equal(!wasFull, Screen.fullScreen);
		// The slider's left end is the lowest resolution stop, 1024 by 768.
		SetSlider(Settings + "/profileMenuSettingsResolutions", 0f);
		Run("frames 60");
		Assert.Equal(!wasFull, Screen.fullScreen);
		Assert.Equal(1024, Screen.width);
		Assert.Equal(768, Screen.height);
		Click(Settings + "/profileMenuButtonOK");
	}

	[Fact]
	public void TheResolutionStopChosenIsTheScreenSizeKeptForTheNextStart()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Click("MainMenu/mainSettingsBtn");
		SetSlider(Settings + "/profileMenuSettingsResolutions", 0f);
		Click(Settings + "/profileMenuButtonOK");

		DataFolder.Restart();
		Boot();
		// The chosen size is kept in general data and read back after the restart.
		Assert.Equal(1024, Saves.GeneralData.ScreenWidth);
		Assert.Equal(768, Saves.GeneralData.ScreenHeight);
	}

	[Fact]
	public void CreditsOpenTurnThePageAndClose()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Click("MainMenu/mainCreditsBtn");
		Run("frames 10");
		Assert.True(Find<CreditsMenu>().Visible);
		Assert.False(Find<MainMenu>().IsEnabled);
		Assert.Contains("creditsText(Clone) \"Made by the game's development team\"", Host.Screen());

		// Close on the first page closes, rather than turning the page.
		Click("CreditsMenu(Clone)/btnBack");
		Run("frames 10");
		Assert.False(Find<CreditsMenu>().Visible);
		Assert.True(Find<MainMenu>().IsEnabled);

		Click("MainMenu/mainCreditsBtn");
		Run("frames 10");
		// Clicking the background turns to the next page.
		Click("CreditsMenu(Clone)/background");
		Run("frames 10");
		Assert.Contains("creditsText(Clone) \"Thanks for playing!\"", Host.Screen());
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksAndYesEndsTheGame()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Run("key Escape");
		Assert.True(GameObject.Find("/" + Confirm).GetComponent<ConfirmMenu>().Visible);
		Assert.Equal("Are you sure you want\nto quit the game?", Text(Confirm + "/confirmText"));
		Assert.False(Host.QuitRequested);
		// The latest save from before the quit, kept for comparison afterwards.
		string lastSave = SaveFiles("Anna")[0];

		Click(Confirm + "/confirmYes");
		Assert.True(Host.QuitRequested);
		// The profile is saved once more on the way out.
		Assert.NotEqual(lastSave, SaveFiles("Anna")[0]);
	}

	[Fact]
	public void InTheSurveyBuildYesOnTheQuitPromptShowsThePaywallWhoseExitEndsTheGame()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Run("key Escape");
		try
		{
			// BuildConfig.SURVEY selects the path taken; the finally block resets QuitAfterClick
			// so later tests quit normally.
			if (BuildConfig.SURVEY)
				Click(Confirm + "/confirmYes");
			else
			{
				// This project builds the default variant; here is what the Yes does in the survey build
				// (MainMenu.OnQuitConfirmed), which `dotnet test -p:SURVEY=true` takes through the prompt.
				Paywall.QuitAfterClick = true;
				LoadingMenu.LoadScene("paywall");
			}
			Run("frames 10");
			Assert.Equal("paywall", Application.loadedLevelName);
			Assert.False(Host.QuitRequested);

			Click("Paywall/exit");
			Assert.True(Host.QuitRequested);
		}
		finally { Paywall.QuitAfterClick = false; }
	}

	[Fact]
	public void TheLoadingSplashShowsOverTheSceneLeftAndHidesOnceTheNextHasLoaded()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		// No splash exists until a scene load starts.
		Assert.Null(Find<PreLoadingSplash>());

		// Play's way to the level map: the splash covers the main menu until the loading menu is in.
		LoadingMenu.LoadScene("levelMenuWorldView");
		// LoadScene creates the splash at once, before any step.
		PreLoadingSplash splash = Find<PreLoadingSplash>();
		Assert.NotNull(splash);
		Assert.Contains("PreLoadingSplash(Clone)/loadingText \"Loading...\"", Host.Screen());
		Host.Step();
		Assert.Equal("loadingMenu", Application.loadedLevelName);
		// FindObjectOfType skips inactive objects, so the splash hidden here is found again as the
		// same object on the next load.
		Assert.Null(Find<PreLoadingSplash>());

		// The same splash, kept across the loads, covers the map on the way to a level.
		Run("frames 10");
		Assert.Equal("menu", Application.loadedLevelName);
		LoadingMenu.LoadScene("a01");
		Assert.Same(splash, Find<PreLoadingSplash>());
		Run("frames 10");
		Assert.Equal("a01", Application.loadedLevelName);
		Assert.Null(Find<PreLoadingSplash>());
	}

	[Fact]
	public void ADamagedProfileIsRestoredFromItsBackup()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		Click("MainMenu/mainSettingsBtn");
		Click(Settings + "/profileMenuSettingsMusicMute");
		Click(Settings + "/profileMenuButtonOK");
		string[] files = SaveFiles("Anna");
		Assert.True(files.Length >= 2);
		// Overwrites the latest save with text that cannot be read, leaving at least one older
		// backup.
		File.WriteAllText(Path.Combine(DataFolder.Path, "Saves", "SAVE", files[0]), "damaged");

		DataFolder.Restart();
		Boot();
		// The next boot restores from the backup and shows no message.
		Run("frames 2");
		Assert.Equal("Welcome, Anna!", Welcome);
		Assert.False(Find<MessageMenu>().Visable);
		Assert.NotNull(Saves.ProfileData);
	}

	[Fact]
	public void AProfileWithNoGoodBackupIsRemovedAndTheMenuSaysSo()
	{
		DataFolder.NewRun();
		Boot();
		CreateProfile("Anna");
		// With every save damaged, nothing is left to restore from.
		foreach (string file in SaveFiles("Anna"))
			File.WriteAllText(Path.Combine(DataFolder.Path, "Saves", "SAVE", file), "damaged");

		DataFolder.Restart();
		Boot();
		Run("frames 2");
		Assert.True(Find<MessageMenu>().Visable);
		Assert.Equal("Your profile could not be read\nand has been removed.", Text(Message + "/messageText"));
		Assert.Equal(0, Saves.GeneralData.PlayerCount);
		Assert.Empty(SaveFiles("Anna"));
		// The SaveManager of the first scene is kept: the menu's scene makes no new profile in its
		// place and opens on the main menu, not the level map.
		Assert.Null(Saves.ProfileData);
		Assert.True(Find<MainMenu>().IsEnabled);

		// OK leads straight to the create dialog because no profile is left.
		Click(Message + "/messageOk");
		Assert.True(Find<PlayerCreateMenu>().IsVisible);
	}
}
