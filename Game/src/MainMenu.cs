/*
 * Runs the main menu scene: it creates the dialog prefabs, wires them to each other and back to
 * itself, and routes button clicks and the Escape key to them. Awake creates the dialogs and loads
 * localized text, and Start wires their cross-references, starts the menu audio and sets the
 * welcome line. When a dialog opens, EnableInput turns off the main menu's colliders, and the
 * dialog's callback (OnSettingsChanged, OnCreditsClosed, OnPlayerProfileSelected or a confirm
 * delegate) turns them back on. Starting the game chooses between the paywall, resuming a saved
 * level, the level menu, the difficulty menu and the intro cutscene.
 */
using UnityEngine;

[RequireComponent(typeof(MainMenuView))]
public class MainMenu: MonoBehaviour
{
    [SerializeField]
    [Header("Wrapper")]
    private MenuWrapper m_MenuWrapper;

    [SerializeField]
    [Header("Menu Prefabs")]
    private Object m_PlayerListPrefab;
    [SerializeField]
    private Object m_PlayerCreateMenuPrefab;
    [SerializeField]
    private Object m_SettingsMenuPrefab;
    [SerializeField]
    private Object m_MobileSettingsMenuPrefab;
    [SerializeField]
    private Object m_StandaloneSettingMenuPrefab;
    [SerializeField]
    private Object m_CreditsMenuPrefab;
    [SerializeField]
    private Object m_DifficultyMenuPrefab;
    [SerializeField]
    private Object m_ConfirmMenuPrefab;
    [SerializeField]
    private Object m_MessageMenuPrefab;

    private MessageMenu m_MessageMenu;
    private ConfirmMenu m_ConfirmMenu;
    private ConfirmMenu m_ContinueLevelMenu;
    private PlayerList m_PlayerList;
    private PlayerCreateMenu m_PlayerCreateDialog;
    private SettingsMenu m_Settings;
    private DifficultyMenu m_DifficultyMenu;
    private VillaMenu m_VillaMenu;
    private CreditsMenu m_credits;

    /// <summary>
    /// Mirrors whether the view's colliders are enabled; only EnableInput writes it, and Update
    /// uses it to allow the quit prompt from Escape.
    /// </summary>
    private bool m_IsInputEnabled = true;

    private TMPro.TextMeshPro m_WelcomeMessageObj;
    private string m_QuitMessage;
    private string m_ContinueLevelMessage;

    private string m_WelcomeMessageTemplate;
    /// <summary>
    /// Static, so it outlives scene reloads: the social login in SetWelcomeMessage runs at most
    /// once per application run, not each time the menu opens.
    /// </summary>
    private static bool s_SignShown = false;

    private MainMenuView m_MainMenuView;
    public MainMenuView View { get { return m_MainMenuView; } }

    public bool IsEnabled { get { return m_IsInputEnabled; } }

    private void Awake()
    {
        SaveManager saveManager = Singleton<SaveManager>.Instance;
        AudioManager audioManager = Singleton<AudioManager>.Instance;

        // Resets the global time scale to normal, so the menu's timed effects run at full speed
        // even if the scene that loaded it had changed the scale.
        Time.timeScale = 1f;
        MobileUtils.CheckMobileDevice();

        LangManager langManager = Singleton<LangManager>.Instance;
        m_WelcomeMessageTemplate = langManager.GetText("mainWelcome");

        // The dialogs must exist before Start runs, because Start wires them together and
        // SetWelcomeMessage may open the create dialog.
        InstantiatePrefabs();

        m_MainMenuView = GetComponent<MainMenuView>();
        m_MainMenuView.Initialize(this);

        m_QuitMessage = langManager.GetTextWithNewLines("areYouSureYouWantToExitGame");
        m_ContinueLevelMessage = langManager.GetTextWithNewLines("doYouWantToContinueLevel");
    }

    private void Start()
    {
        // The wiring is done in Start rather than Awake; by then the components on the objects
        // InstantiatePrefabs created have run their own Awake.
        m_PlayerList.MainMenu = this;
        m_PlayerList.PlayerCreateMenu = m_PlayerCreateDialog;
        m_PlayerList.ConfirmMenu = m_ConfirmMenu;

        m_PlayerCreateDialog.MainMenu = this;
        m_PlayerCreateDialog.PlayerList = m_PlayerList;

        m_Settings.MainMenu = this;

        Singleton<AudioManager>.Instance.PlayFX("mm_menu_show", 1f);
        Singleton<AudioManager>.Instance.SetMusic("mm_music", 1f, 1f);
        Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2f);

        SetWelcomeMessage();
        Singleton<LangManager>.Instance.SetLocalizedTMProFonts();

        // SetWelcomeMessage has already run above with the old current player; after the warning's
        // OK, OnOkErrorClicked runs it again with the reassigned player.
        if (SaveManager.ShowProfileFixWarning)
            ShowProfileCoruptedMessage();
    }

    private void Update()
    {
        // Escape is ignored while credits or settings are open. The first chain below and the
        // second chain after it are checked separately, so a single press can both hide the
        // message menu or the create dialog and then act on the confirm menu, the player list or
        // the quit prompt.
        if (Input.GetKeyUp(KeyCode.Escape) && !m_credits.Visible && !m_Settings.Visible)
        {
            if (Singleton<EvneNorManager>.Instance.IsActiveUI)
            {
                 // Closing the external overlay consumes the key press; nothing else is handled on
                 // this frame.
                 Camera.main.GetComponent<EvneNorCameraHelper>().Close();
                 return;
            }
            else if(m_MessageMenu.Visable)
            {
                m_MessageMenu.hide();
            }
            else if (m_PlayerCreateDialog.IsVisible)
            {
                // If cancel is not clickable, the create dialog takes its own escape path instead
                // of a plain cancel.
                if(m_PlayerCreateDialog.CancelButton.Clickable) 
                    m_PlayerCreateDialog.OnCancelButtonClicked();
                else m_PlayerCreateDialog.OnStartEscapeClicked();
                
            }

            // After OnQuitButtonClicked, input is disabled and the confirm menu is visible, so a
            // second Escape lands here and hides it through its action instead of opening another
            // prompt.
            if (m_ConfirmMenu.Visible)
            {
                m_ConfirmMenu.hideWithAction();
            }
            else if (m_PlayerList.Visible)
            {
                m_PlayerList.SelectButtonAction();
            }
            else if (m_IsInputEnabled)
            {
                Debug.Log("Exiting");
                OnQuitButtonClicked();
            }
        }
    }

    public void Show(bool instant)
    {
        m_MainMenuView.Show(instant);
        EnableInput(true);
    }

    public void Hide(bool instant)
    {
        m_MainMenuView.Hide(instant);
        EnableInput(false);
    }

    /// <summary>
    /// Shows a notice with an empty callback, so dismissing it changes no state and leaves input as
    /// it is.
    /// </summary>
    public void OnSameProfileName()
    {
        if (m_MessageMenu != null)
        {
            m_MessageMenu.setMessage(Singleton<LangManager>.Instance.GetTextWithNewLines("profileNotUnique"), 
                            delegate(GuiBehavior gui)
                            {
                            });
            m_MessageMenu.show();
        }
    }

    public void ShowProfileCoruptedMessage()
    {
        if (m_MessageMenu != null)
        {
            // Cleared before anything else, so the warning shows at most once for each time the
            // flag is set.
            SaveManager.ShowProfileFixWarning = false;
            m_MessageMenu.setMessage(Singleton<LangManager>.Instance.GetTextWithNewLines("profileDeleted"),
                    delegate(GuiBehavior gui)
                    {
                        OnOkErrorClicked();
                    });
            m_MessageMenu.show();
            // Removes the current profile, then makes the profile in the slot numbered by the
            // remaining count current. For example, with 3 profiles left, PlayerName3 is chosen. A
            // count above 5 matches no case and leaves the current player unchanged.
            Singleton<SaveManager>.Instance.RemovePlayer(Singleton<SaveManager>.Instance.CurrentPlayer);

            int playerCount = Singleton<SaveManager>.Instance.GeneralData.PlayerCount;
            if (playerCount < 0) //should never happen, but its a safeguard
                playerCount = 0;

            switch (playerCount)
            {
                case 0:
                    playerCount = 0;
                    // With no profiles left, the current name becomes empty; the OK callback then
                    // runs SetWelcomeMessage, which opens the first-time create dialog.
                    Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer = string.Empty;
                    break;
                case 1:
                    Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.GeneralData.PlayerName1;
                    break;
                case 2:
                    Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.GeneralData.PlayerName2;
                    break;
                case 3:
                    Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.GeneralData.PlayerName3;
                    break;
                case 4:
                    Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.GeneralData.PlayerName4;
                    break;
                case 5:
                    Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.GeneralData.PlayerName5;
                    break;
            }
        }
    }

    public void SetWelcomeMessage()
    {
        var currentName = Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer;

        // An empty current name means no profile exists yet. The player must create one, so the
        // main menu stays locked until the create dialog hands control back.
        if (currentName == string.Empty)
        {
            m_MainMenuView.WelcomeMessage = string.Empty;
            m_PlayerCreateDialog.showFirstTime();
            EnableInput(false); // Disable input
        }
        else
        {
            // The template comes from the "mainWelcome" text. Every "[PLAYERNAME]" in it is
            // replaced with the profile name, so a template of "Hi [PLAYERNAME]" with the name Ann
            // gives "Hi Ann".
            m_MainMenuView.WelcomeMessage = m_WelcomeMessageTemplate.Replace("[PLAYERNAME]", currentName);
            if (!s_SignShown) // Player wouldnt see login form while loading the initial cloud save
            {
                Singleton<SocialManager>.Instance.LogIn(null);
                s_SignShown = true;
            }
        }
    }

    private void EnableInput(bool enable)
    {

        // Every 2D collider under the view is switched, so all clickable main-menu elements are
        // blocked or restored together. Colliders added to the view later are covered on the next
        // call.
        Collider2D[] m_Colliders = m_MainMenuView.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in m_Colliders) 
            col.enabled = enable;
        m_IsInputEnabled = enable;
    }

    /// <summary>
    /// Each prefab is optional: a null prefab leaves its field null, and the casts assume each
    /// prefab is a GameObject.
    /// </summary>
    private void InstantiatePrefabs()
    {
        if (m_PlayerCreateMenuPrefab != null)
        {
            m_PlayerCreateDialog = ((GameObject)Instantiate(m_PlayerCreateMenuPrefab)).GetComponentInChildren<PlayerCreateMenu>();
        }
        if (m_PlayerListPrefab != null)
        {
            m_PlayerList = ((GameObject)Instantiate(m_PlayerListPrefab)).GetComponent<PlayerList>();
        }
        if (m_ConfirmMenuPrefab != null)
        {
            m_ConfirmMenu = ((GameObject)Instantiate(m_ConfirmMenuPrefab)).GetComponent<ConfirmMenu>();
            // The same prefab is instantiated a second time, so the quit prompt and the
            // continue-level prompt are separate objects that keep their own message and
            // delegates.
            m_ContinueLevelMenu = ((GameObject)Instantiate(m_ConfirmMenuPrefab)).GetComponentInChildren<ConfirmMenu>();
        }
        if (m_MessageMenuPrefab != null)
        {
            m_MessageMenu = ((GameObject)Instantiate(m_MessageMenuPrefab)).GetComponent<MessageMenu>();
        }

        // Non-mobile builds use only the standalone settings prefab. Mobile builds prefer the
        // mobile prefab and fall back to the generic one.
        if (!MobileUtils.UseMobileGoals) {
            if (m_StandaloneSettingMenuPrefab != null) {
                m_Settings = ((GameObject)Instantiate(m_StandaloneSettingMenuPrefab)).GetComponentInChildren<SettingsMenu>();
                m_Settings.MainMenu = this;
            }
        } else if(m_MobileSettingsMenuPrefab != null)
        {
            m_Settings = ((GameObject)Instantiate(m_MobileSettingsMenuPrefab)).GetComponentInChildren<SettingsMenu>();
            m_Settings.MainMenu = this;
        }
        else if (m_SettingsMenuPrefab != null)
        {
            m_Settings = ((GameObject)Instantiate(m_SettingsMenuPrefab)).GetComponentInChildren<SettingsMenu>();
            m_Settings.MainMenu = this;
        }
        if (m_CreditsMenuPrefab != null)
        {
            m_credits = ((GameObject)Instantiate(m_CreditsMenuPrefab)).GetComponent<CreditsMenu>();
            m_credits.MainMenu = this;
        }
        if (m_DifficultyMenuPrefab != null)
        {
            m_DifficultyMenu = ((GameObject)Instantiate(m_DifficultyMenuPrefab)).GetComponent<DifficultyMenu>();
            m_DifficultyMenu.MainMenu = this;
        }
    }

    public void OnOkErrorClicked()
    {
        SetWelcomeMessage();
    }

    // BUTTON CLICK ACTIONS

    public void OnMoreGamesButtonClicked()
    {
        Singleton<EvneNorManager>.Instance.ShowMoreGames();
    }

    public void OnNewsletterButtonClicked()
    {
        Singleton<EvneNorManager>.Instance.SendNewsletter();
    }

    public void OnRateMeButtonClicked()
    {
        Singleton<EvneNorManager>.Instance.RateApp();
    }

    /// <summary>
    /// The paywall is checked first: once level "b04" is completed without the full game purchased,
    /// starting always goes to the paywall, even if a saved level exists. After that, a PlayerPrefs
    /// key for the current player means a level was left in progress.
    /// </summary>
    public void OnStartButtonClicked()
    {
        if (Singleton<SaveManager>.Instance.ProfileData.GetLevelData("b04").LevelCompleted && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
            LoadingMenu.LoadScene("paywall");
        else if (PlayerPrefs.HasKey(Singleton<GameStateManager>.Instance.PlayerPrefsKey(Singleton<SaveManager>.Instance.CurrentPlayer)))
            ShowContinueLevelMenu();
        else
            OnStartButtonClickedInternal(); 
    }

    /// <summary>
    /// Asks whether to continue the level the player left. Yes loads it, and the level restores its
    /// saved state; No drops that state and starts as usual.
    /// </summary>
    private void ShowContinueLevelMenu()
    {
        GameStateManager gameStateManager = Singleton<GameStateManager>.Instance;
        // The stored string is used as the scene name to load if the player answers Yes.
        string level = PlayerPrefs.GetString(gameStateManager.PlayerPrefsKey(gameStateManager.CurrentPlayer));

        GuiBehavior.MouseDelegate yesDelegate = delegate(GuiBehavior o)
        {
            LoadingMenu.LoadScene(level);
        };

        GuiBehavior.MouseDelegate noDelegate = delegate(GuiBehavior o)
        {
            gameStateManager.Delete();
            // Input is enabled again before the normal start, because that path may keep the main
            // menu visible, for example by opening the difficulty menu.
            EnableInput(true);
            OnStartButtonClickedInternal();
        };

        m_ContinueLevelMenu.setConfirmMenu(m_ContinueLevelMessage, yesDelegate, noDelegate);
        m_ContinueLevelMenu.show();

        // Disabled after showing the prompt. Yes leaves the scene through LoadScene; No re-enables
        // input itself.
        EnableInput(false);
    }

    private void OnStartButtonClickedInternal()
    {
        // A profile that has seen the intro goes straight to level selection: the main menu hides
        // (with animation, since instant is false) and the wrapper shows the level menu.
        if (Singleton<SaveManager>.Instance.ProfileData.IntroViewed)
        {
            Hide(false);
            if (m_MenuWrapper != null)
            {
                m_MenuWrapper.ShowLevelMenu();
            }
            else
            {
                Debug.LogError("MainMenu:OnStartButtonClickedInternal(): No MenuWrapper Instance detected!");
            }
        }
        else if(m_DifficultyMenu != null)
        {
           // Before the first intro, the difficulty menu is shown first when one exists.
           m_DifficultyMenu.ShowBeforeIntro();
        }
        else
        {
            // Without a difficulty menu, the intro is marked as viewed and saved before the
            // cutscene starts, so later starts skip it.
            Singleton<SaveManager>.Instance.ProfileData.IntroViewed = true;
            Singleton<SaveManager>.Instance.SaveProfile();
            CutsceneMenu.PlayCutscene("CutIntro", false);
        }
    }

    public void OnCreditsButtonClicked()
    {
        m_credits.Show();
        EnableInput(false);
    }

    public void OnOptionsButtonClicked()
    {
        m_Settings.show();
        EnableInput(false);
    }

    public void OnDifficultyModeButtonClicked()
    {
        m_DifficultyMenu.Show();
        EnableInput(false);
    }

    /// <summary>
    /// The no delegate only restores input; the yes delegate calls OnQuitConfirmed.
    /// </summary>
    public void OnQuitButtonClicked()
    {
        GuiBehavior.MouseDelegate yesDelegate = delegate(GuiBehavior o)
        {
            OnQuitConfirmed();
        };

        GuiBehavior.MouseDelegate noDelegate = delegate(GuiBehavior o)
        {
            EnableInput(true);
        };

        
        m_ConfirmMenu.setConfirmMenu(m_QuitMessage, yesDelegate, noDelegate);
        m_ConfirmMenu.show();

        EnableInput(false);
    }

    private void OnQuitConfirmed() {
        if (BuildConfig.SURVEY) {
            // In builds where this flag is set, quitting first loads the paywall scene, with a
            // flag set on Paywall beforehand.
            Paywall.QuitAfterClick = true;
            LoadingMenu.LoadScene("paywall");
        }
        else {
            // Application.Quit ends a built player; it has no effect in the Unity editor.
            Application.Quit();
        }
    }

    public void OnChangePlayerButtonClicked()
    {
        // The player list's selection callback, OnPlayerProfileSelected, turns input back on.
        m_PlayerList.show();
        EnableInput(false);
    }

    public void OnPlayerProfileSelected()
    {
        EnableInput(true);
        SetWelcomeMessage();
        // The level menu is reloaded so it shows the newly selected profile's progress.
        m_MenuWrapper.ReloadLevelMenu();
    }

    public void OnSettingsChanged()
    {
        EnableInput(true);
    }

    public void OnCreditsClosed()
    {
        EnableInput(true);
    }

    public void OnUnlockNowClicked()
    {
        LoadingMenu.LoadScene("paywall");
    }

    public void OnGameCenterClick()
    {
        // Clicks are ignored while the social manager reports an internal request in progress.
        if (Singleton<SocialManager>.Instance.IsProcessingInternalRequest)
            return;

        Singleton<SocialManager>.Instance.ShowAchievementUI();
    }

    public void OnGameCircleClick()
    {
        Singleton<SocialManager>.Instance.ShowAchievementUI();
    }

    public void OnGoogleLeaderboardsClick()
    {
        Singleton<SocialManager>.Instance.ShowLeaderbordUI();
    }

    public void OnGoogleAchievementsClick()
    {
        Singleton<SocialManager>.Instance.ShowAchievementUI();
    }

    public void OnExtrasButtonClick()
    {
        LoadingMenu.LoadScene("CEMenu");
    }
}
