// The menu scene ("mainMenu" and the level-map aliases all load it): MenuWrapper and the main menu
// with its view, buttons, welcome board and decorations, and the dialog prefabs MainMenu makes;
// the level map (LevelMenu) that MenuWrapper also holds is LevelMapScene's, joined to it in MenuScenes.
using UnityEngine;

using static Player.MenuParts;

namespace Player
{
	static class MenuScene
	{
		public static void Make()
		{
			Build.Camera();

			GameObject wrapperObject = Build.Object("MenuWrapper", null);
			wrapperObject.tag = "MenuWrapper";
			MenuWrapper wrapper = wrapperObject.AddComponent<MenuWrapper>();

			GameObject menuObject = Build.Object("MainMenu", null);
			GameObject promoButtons = PromoScenes.MainMenuButtons(menuObject);
			MainMenu menu = menuObject.AddComponent<MainMenu>();
			Build.Set(wrapper, "m_MainMenu", menu);
			Build.Set(menu, "m_MenuWrapper", wrapper);
			Build.Set(menu, "m_PlayerListPrefab", MenuDialogs.PlayerList());
			Build.Set(menu, "m_PlayerCreateMenuPrefab", MenuDialogs.PlayerCreateMenu());
			Build.Set(menu, "m_StandaloneSettingMenuPrefab", MenuDialogs.SettingsMenu());
			Build.Set(menu, "m_CreditsMenuPrefab", MenuDialogs.CreditsMenu());
			Build.Set(menu, "m_DifficultyMenuPrefab", MenuDialogs.DifficultyMenu());
			Build.Set(menu, "m_ConfirmMenuPrefab", MenuDialogs.ConfirmMenu());
			Build.Set(menu, "m_MessageMenuPrefab", MenuDialogs.MessageMenu());
			View(menuObject.GetComponent<MainMenuView>(), promoButtons);
		}

		/// <summary>The view's elements, each placed by a GuiResponsive: the middle column at its offset from
		/// the middle, the side columns from their sides, so that they keep to the window at 4:3.</summary>
		static void View(MainMenuView view, GameObject promoButtons)
		{
			GameObject root = view.gameObject;

			Build.Set(view, "m_Logo", Placed(Build.Object("logo", root), 0f, 200f));
			Build.Set(view, "m_StartButton", Placed(Build.TextButton("mainStartBtn", root, 0f, 0f, "mainMenuStart"), 0f, -248f));
			Build.Set(view, "m_UnlockNowButton", Placed(Build.TextButton("mainUnlockNowBtn", root, 0f, 0f, "mainMenuUnlockNow"), 0f, -334f));
			Build.Set(view, "m_ExtrasButton", Placed(Build.TextButton("mainExtrasBtn", root, 0f, 0f, "mainMenuExtras"), -560f, -20f, true));
			Build.Set(view, "m_SettingsButton", Placed(Build.TextButton("mainSettingsBtn", root, 0f, 0f, "mainMenuSettings"), -560f, -100f, true));
			Build.Set(view, "m_CreditsButton", Placed(Build.TextButton("mainCreditsBtn", root, 0f, 0f, "mainMenuCredits"), -560f, -180f, true));
			Build.Set(view, "m_QuitButton", Placed(Build.TextButton("mainQuitBtn", root, 0f, 0f, "mainMenuQuit"), -560f, -260f, true));

			GameObject board = Placed(Build.Object("playerBoard", root), 520f, 260f, true);
			Build.Set(view, "m_PlayerBoard", board);
			Build.Set(view, "m_WelcomeLabel", Build.Text("welcomeLabel", board));
			Build.Set(view, "m_ChangePlayerButton", Placed(Build.TextButton("mainChangePlayerBtn", root, 0f, 0f, "mainMenuChangePlayer"), 520f, 180f, true));
			Build.Set(view, "m_DiffModeButton", Placed(Build.TextButton("mainDifficultyBtn", root, 0f, 0f, "mainMenuDifficulty"), 520f, 100f, true));

			// The promotion buttons (PromoScenes.MainMenuButtons) show only with the promotion SDK on; the
			// platform buttons start hidden, as a desktop build has no platform sign-in.
			string[] promos = { "m_AMMoreGamesButton", "m_AMNewsletterButton", "m_AMRateButton" };
			for (int i = 0; i < promos.Length; i++)
				Build.Set(view, promos[i], Placed(promoButtons.transform.GetChild(i).GetComponent<SpriteButton>(), 560f, -100f - 80f * i, true));
			string[] socials = { "m_GameCenterButton", "m_GameCircleButton", "m_GoogleAchievementsButton", "m_GoogleLeaderboardsButton" };
			for (int i = 0; i < socials.Length; i++)
			{
				GameObject social = Placed(Build.Object(socials[i].Substring(2), root), 380f + 80f * i, -340f, true);
				social.SetActive(false);
				Build.Set(view, socials[i], social);
			}

			Build.Set(view, "m_BuildVersionLabel", Placed(Build.Text("buildVersion", root), 600f, -370f, true));

			Build.Set(view, "m_DecoBlurBg", Build.Object("decoBlurBg", root));
			Build.Set(view, "m_DecoCharacters", Build.Object("decoCharacters", root));
			Build.Set(view, "m_DecoCharacterRim", Build.Object("decoCharacterRim", root));
			Build.Set(view, "m_DecoLensPulse", Build.Object("decoLensPulse", root).AddComponent<ParticleSystem>());
			Build.Set(view, "m_DecoLensFlare", Build.Object("decoLensFlare", root).AddComponent<ParticleSystem>());
			Build.Set(view, "m_DecoStars", Build.Object("decoStars", root).AddComponent<ParticleSystem>());
			Build.Set(view, "m_DecoBeam", Build.Object("decoBeam", root).AddComponent<ParticleSystem>());
		}
	}
}
