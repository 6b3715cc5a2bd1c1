using System.Collections.Generic;
using UnityEngine;

/**
 * @class MainMenuView
 * @brief Main menu page's view.
 */
[RequireComponent(typeof(MainMenu))]
public class MainMenuView : MonoBehaviour {
    // GUI Elements.
    [Header("GUI Elements")]
    [SerializeField] private bool m_ShowBuildVersion = true;

    // Menu game object components.
    [Header("Menu Buttons")]
    [SerializeField] private GuiBehavior m_StartButton = null;
    [SerializeField] private GuiBehavior m_SettingsButton = null;
    [SerializeField] private GuiBehavior m_CreditsButton = null;
    [SerializeField] private GuiBehavior m_ExtrasButton = null;
    [SerializeField] private GuiBehavior m_DiffModeButton = null;
    [SerializeField] private GuiBehavior m_ChangePlayerButton = null;
    [SerializeField] private GuiBehavior m_QuitButton = null;
    [SerializeField] private GuiBehavior m_UnlockNowButton = null;

    // Sides.
    [Header("AM Promo Buttons")]
    [SerializeField] private SpriteButton m_AMMoreGamesButton = null;
    [SerializeField] private SpriteButton m_AMNewsletterButton = null;
    [SerializeField] private SpriteButton m_AMRateButton = null;

    // Social Buttons.
    [Header("Social Buttons")]
    [SerializeField] private GameObject m_GameCenterButton = null;
    [SerializeField] private GameObject m_GameCircleButton = null;
    [SerializeField] private GameObject m_GoogleAchievementsButton = null;
    [SerializeField] private GameObject m_GoogleLeaderboardsButton = null;

    // Version label.
    [SerializeField] private TMPro.TextMeshPro m_BuildVersionLabel = null;

    // Logo.
    [SerializeField] private GameObject m_Logo = null;
    [SerializeField] private GameObject m_PlayerBoard = null;
    [SerializeField] private TMPro.TextMeshPro m_WelcomeLabel = null;

    // Decorations.
    [Header("Decorations")]
    [SerializeField] private GameObject m_DecoBlurBg = null;
    [SerializeField] private GameObject m_DecoCharacters = null;
    [SerializeField] private GameObject m_DecoCharacterRim = null;
    [SerializeField] private ParticleSystem m_DecoLensPulse = null;
    [SerializeField] private ParticleSystem m_DecoLensFlare = null;
    [SerializeField] private ParticleSystem m_DecoStars = null;
    [SerializeField] private ParticleSystem m_DecoBeam = null;

    // Other variables.
    [Header("Other")]
    [SerializeField] private Sprite[] m_StartFullButtonSprites = null;
    private FrameAssist m_StartButtonAssist = null;

    // Responsive variables.
    private MainMenu m_MainMenuController = null;
    private GuiResponsive m_LogoResponsive = null;
    private GuiResponsive m_StartButtonResponsive = null;
    private GuiResponsive m_SettingsButtonResponsive = null;
    private GuiResponsive m_CreditsButtonResponsive = null;
    private GuiResponsive m_ExtrasButtonResponsive = null;
    private GuiResponsive m_DiffModeButtonResponsive = null;
    private GuiResponsive m_ChangePlayerButtonResponsive = null;
    private GuiResponsive m_QuitButtonResponsive = null;
    private GuiResponsive m_UnlockNowButtonResponsive = null;
    private GuiResponsive m_AMMoreGamesButtonResponsive = null;
    private GuiResponsive m_AMNewsletterButtonResponsive = null;
    private GuiResponsive m_AMRateButtonResponsive = null;
    private GuiResponsive m_GameCenterResponsive = null;
    private GuiResponsive m_GameCircleResponsive = null;
    private GuiResponsive m_GoogleAchievementsResponsive = null;
    private GuiResponsive m_GoogleLeaderboardsResponsive = null;
    private GuiResponsive m_PlayerBoardResponsive = null;

    // Animation-related variables.
    [Header("Animation")]
    [SerializeField] private float m_AnimationTime = 0.5f;
    [SerializeField] private LeanTweenType m_AnimationCurve = LeanTweenType.linear;

    // Other private variables.
    IList<ILocalizable> m_LocalizableObjects = null;

    /// <summary>
    /// This is write-only and sets the label text at once. It throws if m_WelcomeLabel is not
    /// assigned.
    /// </summary>
    public string WelcomeMessage { set { m_WelcomeLabel.text = value; } }

    /**
     * @brief Returns the Localized objects we are handling.
     */
    private IList<ILocalizable> LocalizableObjects { get { return m_LocalizableObjects; } set { m_LocalizableObjects = value; } }

    /**
     * @brief Initialize the View, setting it up to send button events to the
     *        Controller.
     * @param controller the main menu position that this View is reporting to.
     */
    public void Initialize(MainMenu controller) {
        // Save the controller's reference.
        m_MainMenuController = controller;

        // Initialize version labels and visibility.
        if (m_ShowBuildVersion) {
            // When the version is shown, AnimateTransition also turns the label on and off with
            // the view. When it is hidden here, it stays hidden for good.
            m_BuildVersionLabel.text = BuildConfig.BUILD_VERSION;
        } else {
            m_BuildVersionLabel.gameObject.SetActive(false);
        }

        // Save some components
        m_StartButtonAssist = m_StartButton.GetComponent<FrameAssist>();

        // Setup the buttons.
        SetupButtonActions(controller);

        // Find localized items.
        LocalizableObjects = InterfaceHelper.FindObjects<ILocalizable>(false);
        // This needs LocalizableObjects to have been filled by the line above. LocalizeAll walks
        // that list and would throw if the list were null.
        LocalizeAll();

        // Setup the responsive action.
        SetupResponsiveVars();

        // Setup visibility.
        SetupVisibility();
    }

    /***************************************************************************
     * Animations
     **************************************************************************/
    /**
     * @brief Show the View on the screen.
     * @param instant whether or not we should have the transition done instantly;
     *                if false, an animation is done.
     */
    public void Show(bool instant) {
        // Snaps every element to its responsive on-screen spot, then shifts it off-screen by 800
        // units. The AnimateTransition call below then brings it back by the same 800. Without
        // this step, a Show that follows an earlier Show would push the elements 800 units past
        // their resting place.
        UpdateResponsiveVarsPosition();

        // Do not let responsive variables control.
        EnableResponsiveVars(false);

        // Handle transitions.
        AnimateTransition(instant, true);

        // Re-allow responsive variables.
        EnableResponsiveVars(true);
    }

    /**
     * @brief Updates all responsive variables to "natural position."
     * @details What we mean by natural is that they're right where they should
     *          be, no "hiding" off-screen for animation purposes. If we know that
     *          the variables are in "Show" position, we don't need to do that to
     *          make other positions more responsive.
     */
    public void UpdateResponsiveVarsPosition() {
        // Update all the responsive variables.
        EnableResponsiveVars(true);
        // Set() is called only while the responsive components are active. They are switched off
        // again afterwards, so the off-screen shift below is not snapped back.
        m_LogoResponsive.Set();
        m_StartButtonResponsive.Set();
        m_SettingsButtonResponsive.Set();
        m_CreditsButtonResponsive.Set();
        m_ExtrasButtonResponsive.Set();
        m_DiffModeButtonResponsive.Set();
        m_ChangePlayerButtonResponsive.Set();
        m_QuitButtonResponsive.Set();
        m_UnlockNowButtonResponsive.Set();
        m_AMMoreGamesButtonResponsive.Set();
        m_AMNewsletterButtonResponsive.Set();
        m_AMRateButtonResponsive.Set();
        m_GameCenterResponsive.Set();
        m_GameCircleResponsive.Set();
        m_GoogleAchievementsResponsive.Set();
        m_GoogleLeaderboardsResponsive.Set();
        m_PlayerBoardResponsive.Set();
        EnableResponsiveVars(false);

        // Move everything before animating anything ("hide" the transition).
        Vector3 changeVector = new Vector3(-800f, 0.0f, 0.0f);
        // The left-hand group moves -800 on x and the right-hand group moves +800, so each group
        // slides in from its own side. This list must match the one in AnimateTransition, and each
        // element must move the opposite way there. Otherwise an element ends up off by 800 after
        // Show.
        m_Logo.transform.Translate(changeVector);
        m_StartButton.transform.Translate(changeVector);
        m_SettingsButton.transform.Translate(changeVector);
        m_CreditsButton.transform.Translate(changeVector);
        m_ExtrasButton.transform.Translate(changeVector);
        m_UnlockNowButton.transform.Translate(changeVector);
        m_QuitButton.transform.Translate(changeVector);
        // Promo, social, player board, change-player and difficulty elements go the opposite way
        // to the left column. That is why these lines pass -changeVector.
        m_AMMoreGamesButton.transform.Translate(-changeVector);
        m_AMNewsletterButton.transform.Translate(-changeVector);
        m_AMRateButton.transform.Translate(-changeVector);
        m_GameCenterButton.transform.Translate(-changeVector);
        m_GameCircleButton.transform.Translate(-changeVector);
        m_GoogleAchievementsButton.transform.Translate(-changeVector);
        m_GoogleLeaderboardsButton.transform.Translate(-changeVector);
        m_PlayerBoard.transform.Translate(-changeVector);
        m_ChangePlayerButton.transform.Translate(-changeVector);
        m_DiffModeButton.transform.Translate(-changeVector);
    }

    /**
     * @brief Hide the View on the screen.
     * @param instant whether or not we should have the transition done instantly;
     *                if false, an animation is done.
     */
    public void Hide(bool instant) {
        // Do not let responsive variables control.
        EnableResponsiveVars(false);

        // Handle transitions.
        AnimateTransition(instant, false);
    }

    /***************************************************************************
     * View Setup
     **************************************************************************/
    /**
     * @brief Set the button behaviors so that we send the events to the Controller.
     * @param controller the controller to forward the events to.
     */
    private void SetupButtonActions(MainMenu controller) {
        // Each lambda ignores its GuiBehavior argument and calls the controller through the field
        // saved in Initialize. It does not use the controller parameter, so the field must already
        // be set before any click.
        m_StartButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnStartButtonClicked();
        };

        m_SettingsButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnOptionsButtonClicked();
        };

        m_CreditsButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnCreditsButtonClicked();
        };

        m_ExtrasButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnExtrasButtonClick();
        };

        m_DiffModeButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnDifficultyModeButtonClicked();
        };

        m_ChangePlayerButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnChangePlayerButtonClicked();
        };

        m_QuitButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnQuitButtonClicked();
        };

        m_AMMoreGamesButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnMoreGamesButtonClicked();
        };

        m_AMNewsletterButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnNewsletterButtonClicked();
        };

        m_AMRateButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnRateMeButtonClicked();
        };

        m_UnlockNowButton.OnMouseClick = (GuiBehavior o) => {
            // Forward event to controller.
            m_MainMenuController.OnUnlockNowClicked();
        };
    }

    private void SetupVisibility() {
        // Remove any buttons (CE-only)
        if (!BuildConfig.CE) {
            m_ExtrasButton.gameObject.SetActive(false);
        }

        // Remove any promo buttons if disabled
        if (!BuildConfig.ENABLE_EVNENOR) {
            m_AMMoreGamesButton.gameObject.SetActive(false);
            m_AMNewsletterButton.gameObject.SetActive(false);
            m_AMRateButton.gameObject.SetActive(false);
        }

        // Remove the "unlock now" button if the game is already purchased.
        if (!Singleton<EvneNorManager>.Instance.IsFullgamePurchased) {
            m_UnlockNowButton.gameObject.SetActive(true);
        }
        else {
            // Once bought, the start button takes over the space of the removed unlock button. Its
            // collision shapes are rebuilt from the FrameAssist, and its responsive offset and
            // label position change.
            FrameAssist.CreateCollionShapes(m_StartButtonAssist);
            m_UnlockNowButton.gameObject.SetActive(false);

            // Include changed position
            if (!BuildConfig.CE) {
                // The y offset depends on the edition. -334 is used when the extras button is
                // hidden (not CE) and -248 when it is shown, a difference of 86 units.
                m_StartButtonResponsive.Offset = new Vector2(0f, -334f);
            } else {
                m_StartButtonResponsive.Offset = new Vector2(0f, -248f);
            }

            // Include move text down slightly because our sprite has it at the center
            m_StartButton.GetComponentInChildren<TMPro.TextMeshPro>().transform.localPosition = new Vector3(1f, -21.5f, 0f);
        }
    }

    /**
     * @brief Set up responsive variables so we can move the elements.
     */
    private void SetupResponsiveVars() {
        // Each GetComponent may return null if the object has no GuiResponsive.
        // EnableResponsiveVars checks for null, but UpdateResponsiveVarsPosition calls Set()
        // without a check, so every listed object needs the component.
        m_LogoResponsive = m_Logo.GetComponent<GuiResponsive>();

        m_StartButtonResponsive = m_StartButton.GetComponent<GuiResponsive>();
        m_SettingsButtonResponsive = m_SettingsButton.GetComponent<GuiResponsive>();
        m_CreditsButtonResponsive = m_CreditsButton.GetComponent<GuiResponsive>();
        m_ExtrasButtonResponsive = m_ExtrasButton.GetComponent<GuiResponsive>();
        m_DiffModeButtonResponsive = m_DiffModeButton.GetComponent<GuiResponsive>();
        m_ChangePlayerButtonResponsive = m_ChangePlayerButton.GetComponent<GuiResponsive>();
        m_QuitButtonResponsive = m_QuitButton.GetComponent<GuiResponsive>();
        m_UnlockNowButtonResponsive = m_UnlockNowButton.GetComponent<GuiResponsive>();

        m_AMMoreGamesButtonResponsive = m_AMMoreGamesButton.GetComponent<GuiResponsive>();
        m_AMNewsletterButtonResponsive = m_AMNewsletterButton.GetComponent<GuiResponsive>();
        m_AMRateButtonResponsive = m_AMRateButton.GetComponent<GuiResponsive>();

        m_GameCenterResponsive = m_GameCenterButton.GetComponent<GuiResponsive>();
        m_GameCircleResponsive = m_GameCircleButton.GetComponent<GuiResponsive>();
        m_GoogleAchievementsResponsive = m_GoogleAchievementsButton.GetComponent<GuiResponsive>();
        m_GoogleLeaderboardsResponsive = m_GoogleLeaderboardsButton.GetComponent<GuiResponsive>();
        m_PlayerBoardResponsive = m_PlayerBoard.GetComponent<GuiResponsive>();
    }

    /**
     * @brief Enable or disable all the responsive variables accordingly.
     * @param enable whether or not to enable the responsive variables.
     */
    private void EnableResponsiveVars(bool enable) {
        // The null checks let this run before SetupResponsiveVars has filled the fields.
        if (m_LogoResponsive != null) { m_LogoResponsive.IsActive = enable; }

        if (m_StartButtonResponsive != null) { m_StartButtonResponsive.IsActive = enable; }
        if (m_SettingsButtonResponsive != null) { m_SettingsButtonResponsive.IsActive = enable; }
        if (m_CreditsButtonResponsive != null) { m_CreditsButtonResponsive.IsActive = enable; }
        if (m_ExtrasButtonResponsive != null) { m_ExtrasButtonResponsive.IsActive = enable; }
        if (m_DiffModeButtonResponsive != null) { m_DiffModeButtonResponsive.IsActive = enable; }
        if (m_ChangePlayerButtonResponsive != null) { m_ChangePlayerButtonResponsive.IsActive = enable; }
        if (m_QuitButtonResponsive != null) { m_QuitButtonResponsive.IsActive = enable; }
        if (m_UnlockNowButtonResponsive != null) { m_UnlockNowButtonResponsive.IsActive = enable; }

        if (m_AMMoreGamesButtonResponsive != null) { m_AMMoreGamesButtonResponsive.IsActive = enable; }
        if (m_AMNewsletterButtonResponsive != null) { m_AMNewsletterButtonResponsive.IsActive = enable; }
        if (m_AMRateButtonResponsive != null) { m_AMRateButtonResponsive.IsActive = enable; }

        if (m_GameCenterResponsive != null) { m_GameCenterResponsive.IsActive = enable; }
        if (m_GameCircleResponsive != null) { m_GameCircleResponsive.IsActive = enable; }
        if (m_GoogleAchievementsResponsive != null) { m_GoogleAchievementsResponsive.IsActive = enable; }
        if (m_GoogleLeaderboardsResponsive != null) { m_GoogleLeaderboardsResponsive.IsActive = enable; }
        if (m_PlayerBoardResponsive != null) { m_PlayerBoardResponsive.IsActive = enable; }
    }

    /***************************************************************************
     * Animating
     **************************************************************************/
    /**
     * @brief Performs a transition animation based on input parameters.
     * @param instant whether or not to do the animation instantly.
     * @param show whether or not we're in "shown" mode
     */
    private void AnimateTransition(bool instant, bool show) {
        // Version number label.
        if (m_ShowBuildVersion) {
            // When m_ShowBuildVersion is false, the label was turned off in Initialize and is left
            // alone here.
            m_BuildVersionLabel.gameObject.SetActive(show);
        }

        // Get the direction.
        float dir = 0.0f;
        // show moves the left group +800 and the right group -800, which reverses the offset
        // applied in UpdateResponsiveVarsPosition. Hide does the opposite. Hide(true) after
        // Show(true) puts everything back where Show started.
        if (show) {
            dir = 800f;
        }
        else {
            dir = -800f;
        }
        Vector3 changeVector = new Vector3(dir, 0.0f, 0.0f);

        // If instant, no animation. Otherwise, animate.
        if (instant) {
            // Move everything.
            m_Logo.transform.Translate(changeVector);
            // In the instant branch each element moves by the same ±800 that the animated branch
            // tweens to, so both branches end in the same place.
            m_StartButton.transform.Translate(changeVector);
            m_SettingsButton.transform.Translate(changeVector);
            m_CreditsButton.transform.Translate(changeVector);
            m_ExtrasButton.transform.Translate(changeVector);
            m_UnlockNowButton.transform.Translate(changeVector);
            m_QuitButton.transform.Translate(changeVector);

            m_AMMoreGamesButton.transform.Translate(-changeVector);
            m_AMNewsletterButton.transform.Translate(-changeVector);
            m_AMRateButton.transform.Translate(-changeVector);

            m_GameCenterButton.transform.Translate(-changeVector);
            m_GameCircleButton.transform.Translate(-changeVector);
            m_GoogleAchievementsButton.transform.Translate(-changeVector);
            m_GoogleLeaderboardsButton.transform.Translate(-changeVector);
            m_PlayerBoard.transform.Translate(-changeVector);

            m_ChangePlayerButton.transform.Translate(-changeVector);
            m_DiffModeButton.transform.Translate(-changeVector);

            // Show the decorations
            Utils.SetOpacity(m_DecoCharacters, Utils.ToInt(show), true);
            // Utils.ToInt(show) gives the target opacity, 1 when showing and 0 when hiding.
            Utils.SetOpacity(m_DecoBlurBg, Utils.ToInt(show), true);
        }
        else {
            // Move everything.
            LeanTween.moveX(m_Logo.gameObject, m_Logo.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;

            // Each target x is taken from the current position when the tween is set up. If a new
            // transition starts before the last one ends, the target is worked out from a point
            // partway along, so the end position moves.
            LeanTween.moveX(m_StartButton.gameObject, m_StartButton.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_SettingsButton.gameObject, m_SettingsButton.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_CreditsButton.gameObject, m_CreditsButton.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_ExtrasButton.gameObject, m_ExtrasButton.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_UnlockNowButton.gameObject, m_UnlockNowButton.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_QuitButton.gameObject, m_QuitButton.transform.position.x + dir, m_AnimationTime).tweenType = m_AnimationCurve;

            LeanTween.moveX(m_AMMoreGamesButton.gameObject, m_AMMoreGamesButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_AMNewsletterButton.gameObject, m_AMNewsletterButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_AMRateButton.gameObject, m_AMRateButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;

            LeanTween.moveX(m_GameCenterButton.gameObject, m_GameCenterButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_GameCircleButton.gameObject, m_GameCircleButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_GoogleAchievementsButton.gameObject, m_GoogleAchievementsButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_GoogleLeaderboardsButton.gameObject, m_GoogleLeaderboardsButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_PlayerBoard.gameObject, m_PlayerBoard.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;

            LeanTween.moveX(m_ChangePlayerButton.gameObject, m_ChangePlayerButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;
            LeanTween.moveX(m_DiffModeButton.gameObject, m_DiffModeButton.transform.position.x - dir, m_AnimationTime).tweenType = m_AnimationCurve;

            // Fade in/out the decorations
            Utils.LeanFadeTo(m_DecoCharacters, Utils.ToInt(show), m_AnimationTime, true, true, m_AnimationCurve);
            Utils.LeanFadeTo(m_DecoBlurBg, Utils.ToInt(show), m_AnimationTime, true, true, m_AnimationCurve);
        }

        // Animate the rim, separately
        if (show) {
            // Showing always restarts the rim loop, even on an instant show.
            StartRimAnimation();
        } else {
            if (!instant) {
                // The looping ping-pong tweens on the rim are cancelled first. Otherwise they
                // would keep changing alpha and scale during and after the fade-out. The scale is
                // reset to 1 because the loop may have left it anywhere up to 1.15.
                LeanTween.cancel(m_DecoCharacterRim.gameObject);
                LeanTween.alpha(m_DecoCharacterRim.gameObject, Utils.ToInt(show), m_AnimationTime);
                m_DecoCharacterRim.transform.localScale = Vector3.one;
            } else {
                LeanTween.cancel(m_DecoCharacterRim.gameObject);
                Utils.SetOpacity(m_DecoCharacterRim, 0, true);
                m_DecoCharacterRim.transform.localScale = Vector3.one;
            }
        }

        // Show LensFlare's particles that appear before showing the logo.
        m_DecoLensFlare.gameObject.SetActive(show);
        m_DecoLensPulse.gameObject.SetActive(show);
        m_DecoBeam.gameObject.SetActive(show);
        m_DecoStars.gameObject.SetActive(show);
    }

    /**
     * @brief Starts the character rim animation
     */
    public void StartRimAnimation() {
        // Cancelling first keeps repeated Show calls from stacking loops on the same object. The
        // rim then starts from opacity 0.4 at scale 1.
        LeanTween.cancel(m_DecoCharacterRim.gameObject);
        Utils.SetOpacity(m_DecoCharacterRim, 0.4f, true);
        m_DecoCharacterRim.transform.localScale = Vector3.one;
        // Each half of the ping-pong lasts four times m_AnimationTime. With the default 0.5 that
        // is 2 seconds going from 0.4 up to 1 alpha and from scale 1 up to 1.15, then 2 seconds
        // back.
        LeanTween.alpha(m_DecoCharacterRim.gameObject, 1, m_AnimationTime * 4).setLoopPingPong().tweenType = LeanTweenType.easeInOutSine;
        LeanTween.scale(m_DecoCharacterRim.gameObject, new Vector3(1.15f, 1.15f, 1f), m_AnimationTime * 4).setLoopPingPong().tweenType = LeanTweenType.easeInOutSine;
    }

    /**
     * @brief Localize all objects that are Localize-able.
     */
    private void LocalizeAll() {
        // Go through all localized objects, localize it.
        foreach (ILocalizable obj in LocalizableObjects) {
            // Every object found when Initialize ran gets localized, not only those under this
            // view, because FindObjects searches the whole scene.
            obj.Localize();
        }
    }
}
