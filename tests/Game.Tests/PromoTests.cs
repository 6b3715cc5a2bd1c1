using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>The paywall, the promotion SDK's test screen and the main menu's promotion buttons, played
/// through Player's scenes; the test screen talks to the SDK's stand-in library through the bridge.
/// This is the default build (the full game, EvneNor off): where only the ENABLE_EVNENOR variant shows
/// a button, the test shows it as that variant does.</summary>
public class PromoTests
{
	static string Run(string command) { return Player.Program.Run(command); }

	static void Click(string path) { Assert.Equal("", Run("click " + path)); }

	static string Text(string path) { return GameObject.Find("/" + path).GetComponent<TextMeshPro>().text; }

	/// <summary>The main menu with a profile: splash screens, loading menu, then a name typed into the
	/// create dialog.</summary>
	static void BootWithProfile()
	{
		Player.Scenes.RegisterAll();
		Host.LoadScene("splashScreen");
		Host.Step();
		Run("frames 300");
		Assert.Equal("menu", Application.loadedLevelName);
		Run("type " + string.Concat(Enumerable.Repeat("\\b", 16)) + "Anna");
		Run("key Return");
		Assert.Equal("Welcome, Anna!", Text("MainMenu/playerBoard/welcomeLabel"));
	}

	/// <summary>A click at screen pixels (from the bottom left), then a frame to draw what it led to.</summary>
	static void ClickAt(int x, int y)
	{
		Run("clickat " + x + " " + y);
		Run("frames 1");
	}

	/// <summary>The GUI controls drawn in the last frame, as "button: Back".</summary>
	static List<string> Gui()
	{
		return Host.Screen().Split('\n').Where(l => l.StartsWith("gui ")).Select(l => l.Substring(4)).ToList();
	}

	[Fact]
	public void UnlockNowShowsThePaywallWithItsTextsAndExitGoesBackToTheMainMenuWithNothingBought()
	{
		DataFolder.NewRun();
		BootWithProfile();
		// The full game hides Unlock now (Play takes its place); the promotion variant shows it. Its click:
		GuiBehavior unlock = GameObject.Find("/MainMenu").transform.Find("mainUnlockNowBtn").GetComponent<GuiBehavior>();
		Assert.False(unlock.gameObject.activeSelf);
		unlock.OnMouseClick(unlock);
		Run("frames 10");
		Assert.Equal("paywall", Application.loadedLevelName);
		Assert.Equal("Unlock now", Text("Paywall/unlockNow/label"));
		Assert.Equal("Every chapter of the island", Text("Paywall/descriptionGallery/label1"));
		Assert.Equal("Relaxed, timed and expert modes", Text("Paywall/descriptionGallery/label4"));
		Assert.Equal("Already paid? Restore your purchase", Text("Paywall/alreadyPaid/label"));

		// Not a gold profile: Unlock now buys nothing and the paywall stays.
		Click("Paywall/unlockNow");
		Run("frames 10");
		Assert.Equal("paywall", Application.loadedLevelName);

		Click("Paywall/exit");
		Run("frames 10");
		Assert.Equal("mainMenu", Application.loadedLevelName);
		Assert.Equal("Welcome, Anna!", Text("MainMenu/playerBoard/welcomeLabel"));
	}

	[Fact]
	public void TheSurveyPaywallShowsItsTextAndAnyClickGoesBackToTheMainMenu()
	{
		DataFolder.NewRun();
		BootWithProfile();
		LoadingMenu.LoadScene("paywallSurvey", "");
		Run("frames 10");
		Assert.Equal("paywallSurvey", Application.loadedLevelName);
		Assert.Equal("Thanks for playing the trial!" + Environment.NewLine + "Unlock the full game to play on.", Text("PaywallSurvey/paywallText"));

		Run("clickat 100 100");
		Run("frames 10");
		Assert.Equal("menu", Application.loadedLevelName);
	}

	/// <summary>testScene in one go: the dashboard and
	/// more-games screens open and close, the store sells and restores nothing and finds no product,
	/// Rate marks the rating done, and the newsletter and tell-a-friend sends fail. The clicks are at
	/// the screen pixels (from the bottom left of the 1280x720 window) where the screens lay out their
	/// buttons.</summary>
	[Fact]
	public void TheTestScreenOpensTheSdkScreensAndTheStoreSellsNothingWhileRatingAndSendingAnswer()
	{
		DataFolder.NewRun();
		Player.Scenes.RegisterAll();
		Host.LoadScene("testScene");
		Host.Step();
		Assert.True(EvneNorClient.IsInitialized);
		// The dashboard opens at the start, with the tester's Back over it.
		Assert.Equal(new[] { "button: Back" }, Gui());
		ClickAt(80, 690);
		Assert.Contains("button: Show Dashboard", Gui());

		ClickAt(80, 640);  // Show MoreGames
		Assert.Equal(new[] { "button: Back" }, Gui());
		Run("key Escape");  // the SDK's screen closes on Escape
		Run("frames 2");
		Assert.Contains("button: Show MoreGames", Gui());

		ClickAt(80, 590);  // Show Paywall
		Assert.Contains("button: Purchase\\nfull-version", Gui());
		ClickAt(340, 600);  // Purchase
		Assert.Contains(Gui(), l => l.StartsWith("label: Purchase finished with status Failed"));
		ClickAt(640, 600);  // Restore
		Assert.Contains(Gui(), l => l.StartsWith("label: Purchase record not found."));
		ClickAt(940, 600);  // Get Product Details
		Assert.Contains("label: Product info not found.", Gui());
		Assert.DoesNotContain("label: Mock title", Gui());
		ClickAt(80, 690);  // Back

		ClickAt(80, 440);  // Rating
		ClickAt(325, 370);  // Rate
		Assert.Contains("label: Was Rated: Yes", Gui());
		ClickAt(80, 690);

		foreach (string screen in new[] { "Newsletter", "TellAFriend" })
		{
			ClickAt(80, screen == "Newsletter" ? 540 : 490);
			Assert.Contains("label: " + screen, Gui());
			ClickAt(472, 423);  // Send
			Run("frames 2");
			Assert.Contains("label: OnSendFailed()\\nSend operation failed with error: offline: sending failed", Gui());
			Assert.Contains("label: Was Sent: No", Gui());
			ClickAt(80, 690);
		}
		Run("frames 1");
		Assert.Contains("button: Next Scene", Gui());
	}

	/// <summary>Next Scene loads testScene again: the tester leaving ends the SDK's session, and the
	/// new one starts it again and opens its dashboard.</summary>
	[Fact]
	public void NextSceneStartsTheSdkAgainInTheNewTestScreen()
	{
		DataFolder.NewRun();
		Player.Scenes.RegisterAll();
		Host.LoadScene("testScene");
		Host.Step();
		PromoTester first = UnityEngine.Object.FindObjectOfType<PromoTester>();
		ClickAt(80, 690);  // Back
		ClickAt(80, 390);  // Next Scene
		Run("frames 2");

		Assert.False(first);
		Assert.True(EvneNorClient.IsInitialized);
		Assert.Equal(new[] { "button: Back" }, Gui());
	}

	[Fact]
	public void TheMainMenusPromoButtonsShowTheirLanguagesArtAndStayOnTheMenuWhenClicked()
	{
		DataFolder.NewRun();
		BootWithProfile();
		// The promotion variant shows these buttons; here the test shows them.
		GameObject root = Resources.FindObjectsOfTypeAll<AMPromoButtonLocalizer>()[0].transform.parent.gameObject;
		root.SetActive(true);
		foreach (Transform button in root.transform) button.gameObject.SetActive(true);
		Run("frames 2");

		SpriteRenderer moreGames = GameObject.Find("/MainMenu/mmAMPromoButtons/mmAMMoreGamesButton").GetComponent<SpriteRenderer>();
		Assert.Equal("ambutton_more_games_local", moreGames.sprite.name);
		Assert.Equal("ambutton_newsletter_local", GameObject.Find("/MainMenu/mmAMPromoButtons/mmAMPromoButton").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("ambutton_rate_local", GameObject.Find("/MainMenu/mmAMPromoButtons/mmAMRateMe").GetComponent<SpriteRenderer>().sprite.name);
		// No discount is known, so the discount tag shows its language's art and hides.
		Transform tag = moreGames.transform.Find("discountTag");
		Assert.False(tag.gameObject.activeSelf);
		Assert.Equal("discount_blank_nftd_2_local", tag.GetComponent<SpriteRenderer>().sprite.name);

		Vector3 point = Host.ScreenPointOf(moreGames.gameObject).Value;
		Host.MoveMouse(point.x, point.y);
		Run("frames 1");
		Assert.Equal("ambutton_more_games_over_local", moreGames.sprite.name);

		foreach (Transform button in root.transform)
		{
			Click("MainMenu/mmAMPromoButtons/" + button.name);
			Run("frames 10");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.True(UnityEngine.Object.FindObjectOfType<MainMenu>().IsEnabled);
		}
		Assert.Equal("ambutton_more_games_local", moreGames.sprite.name);
	}
}
