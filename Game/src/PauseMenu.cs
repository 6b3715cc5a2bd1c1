/*
 * Runs the in-game pause overlay. Awake places the root, wires its child buttons through
 * InitComponents, creates the confirm dialog and, on tablets, the settings menu, and then hides
 * everything. show() draws the buttons and sets Time.timeScale to 0, and hide() undraws them and
 * hands the game back to IngameMenu. Buttons that leave the level open the shared confirm dialog
 * with an OK action that loads a scene and a cancel action that turns this menu's colliders back
 * on. While the dialog is up, enableComponents(false) keeps the overlay drawn but unclickable, and
 * Update maps the Escape key onto whichever layer is on top.
 */
using EvneNor.Bridge;
using System;
using TMPro;
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public float m_FadeInTime;
	
	public UnityEngine.Object m_ConfirmMenuPrefab;
	
	public UnityEngine.Object m_SettingsMenuPrefab;
	
	public UnityEngine.Object m_StandaloneSettingsMenuPrefab;
	
	public UnityEngine.Object m_MobileSettingsMenuPrefab;
	
	/// <summary>
	/// World position the root is moved to in Awake.
	/// </summary>
	public Vector2 m_InitPosition;
	
	/// <summary>
	/// Local position the unlock button is given on every InitComponents call.
	/// </summary>
	public Vector2 m_UnlockButtonPos;
	
	/// <summary>
	/// Base vertical shift added to each stacked button while EvneNor is in use and the full game
	/// is not purchased, and subtracted again on a call made after a purchase.
	/// </summary>
	public float m_ChangedOffsetY;
	
	/// <summary>
	/// Extra shift per row. Main menu gets four steps, map three, settings two, restart one and
	/// resume none, so the gaps between neighbours in that order each change by this amount.
	/// </summary>
	private float m_OffsetYSqueeze = 13f;
	
	/// <summary>
	/// Set only by showComponents. It stays true while enableComponents(false) has made the buttons
	/// unclickable.
	/// </summary>
	private bool m_Visible;
	
	/// <summary>
	/// Assigned through the MenuButton property. Resume and the Escape handling call into it, so it
	/// must be set before either runs.
	/// </summary>
	private MenuButton m_MenuButton;
	
	/// <summary>
	/// Single dialog instance created in Awake, reused by each leaving button with new text and
	/// delegates.
	/// </summary>
	private ConfirmMenu m_ConfirmMenu;
	
	private SettingsMenu m_SettingsMenu;
	
	private string m_RestartConfirmText;
	
	private string m_MapConfirmText;
	
	private string m_MainMenuConfirmText;
	
	private string m_UnlockConfirmText;
	
	/// <summary>
	/// Filled by InitComponents with the unlock button's GuiBehavior. NonSerialized keeps Unity
	/// from storing it with the scene.
	/// </summary>
	[NonSerialized]
	public GuiBehavior pauseMenuUnlockButtonRef;
	
	/// <summary>
	/// One delegate shared as the cancel action of every confirm dialog; it turns this menu's
	/// colliders back on.
	/// </summary>
	private GuiBehavior.MouseDelegate m_EnableComponentsDelegate;

	/// <summary>
	/// Null unless Awake created the tablet settings menu.
	/// </summary>
	public SettingsMenu SettingsMenu
	{
		get
		{
			return this.m_SettingsMenu;
		}
	}

	public bool Visible
	{
		get
		{
			return this.m_Visible;
		}
	}
	
	public MenuButton MenuButton
	{
		set
		{
			this.m_MenuButton = value;
		}
	}
	
	private void Awake()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		// The Vector2 converts implicitly with z = 0, so the root sits at depth 0.
		base.transform.position = this.m_InitPosition;
		// Passing false wires the buttons and applies the unpurchased shift, but moves nothing
		// back.
		this.InitComponents(false);
		// Without the prefab m_ConfirmMenu stays null, and the restart, map, main menu and unlock
		// buttons all rely on it.
		if (this.m_ConfirmMenuPrefab != null)
		{
			UnityEngine.GameObject confirmMenuObject = UnityEngine.Object.Instantiate(this.m_ConfirmMenuPrefab) as UnityEngine.GameObject;
			this.m_ConfirmMenu = confirmMenuObject.GetComponentInChildren<ConfirmMenu>();
		}
		// Only tablets with a standalone prefab get a settings menu. The back-reference gives that
		// menu access to this one.
		if (MobileUtils.IsTablet && this.m_StandaloneSettingsMenuPrefab != null)
		{
			UnityEngine.GameObject settingsMenuObject = UnityEngine.Object.Instantiate(this.m_StandaloneSettingsMenuPrefab) as UnityEngine.GameObject;
			this.m_SettingsMenu = settingsMenuObject.GetComponentInChildren<SettingsMenu>();
			this.m_SettingsMenu.PauseMenu = this;
		}
		// Texts are looked up once and stored, so they keep the language active at this point.
		this.m_MainMenuConfirmText = lang.GetTextWithNewLines("areYouSureYouWantToExitToMenu");
		this.m_MapConfirmText = lang.GetTextWithNewLines("areYouSureYouWantToExitToMap");
		this.m_RestartConfirmText = lang.GetTextWithNewLines("areYouSureYouWantToRestartLevel");
		this.m_EnableComponentsDelegate = new GuiBehavior.MouseDelegate((GuiBehavior b) =>
		{
			this.enableComponents(true);
		});
		// The root's box is sized to the whole GUI camera view. orthographicSize is half the view
		// height, so with size 5 and aspect 1.6 the box is 16 by 10 units.
		BoxCollider2D screenBlocker = base.GetComponent<BoxCollider2D>();
		if (screenBlocker != null)
		{
			// Needs an object tagged GuiCamera, otherwise FindWithTag yields null and this line
			// throws.
			UnityEngine.Camera guiCamera = UnityEngine.GameObject.FindWithTag("GuiCamera").GetComponent<UnityEngine.Camera>();
			screenBlocker.size = new Vector2(guiCamera.orthographicSize * guiCamera.aspect * 2f, guiCamera.orthographicSize * 2f);
		}
		// The menu starts hidden until show() is called.
		this.showComponents(false);
	}
	
	private void Start()
	{
	}

	/// <summary>
	/// Walks only the root's direct children, since iterating a Transform yields immediate
	/// children, and dispatches on each child's name. Children with other names are untouched. The
	/// stacked buttons get their handlers with +=, so each call adds one more handler to each of
	/// them.
	/// </summary>
	public void InitComponents(bool fromSuccesfullPurchase = false)
	{
		LangManager instance = Singleton<LangManager>.Instance;
		foreach (UnityEngine.Transform transform in base.gameObject.transform)
		{
			string name = transform.name;
            switch (name)
            {
            case "pauseButtonMainMenu":
            {
                transform.GetComponentInChildren<TextMeshPro>().text = instance.GetText("pauseButtonMainMenu");
                transform.GetComponent<GuiBehavior>().OnMouseClick += delegate (GuiBehavior g)
                {
                    this.OnMainMenuButtonClicked();
                };
                // With m_ChangedOffsetY 10 and a squeeze of 13, this button moves up 10 + 4 × 13 =
                // 62 units. A call after a purchase moves it down by the same 62, undoing the
                // shift.
                if (EvneNorManager.USE_EVNENOR && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
                {
                    UnityEngine.Transform transform2 = transform;
                    Vector3 vector = transform.localPosition;
                    float x = vector.x;
                    Vector3 vector2 = transform.localPosition;
                    float y = vector2.y + this.m_ChangedOffsetY + 4f * this.m_OffsetYSqueeze;
                    Vector3 vector3 = transform.localPosition;
                    transform2.localPosition = new Vector3(x, y, vector3.z);
                }
                else if (fromSuccesfullPurchase)
                {
                    UnityEngine.Transform transform3 = transform;
                    Vector3 vector4 = transform.localPosition;
                    float x2 = vector4.x;
                    Vector3 vector5 = transform.localPosition;
                    float y2 = vector5.y - this.m_ChangedOffsetY - 4f * this.m_OffsetYSqueeze;
                    Vector3 vector6 = transform.localPosition;
                    transform3.localPosition = new Vector3(x2, y2, vector6.z);
                }
                break;
            }
            case "pauseButtonMap":
            {
                transform.GetComponentInChildren<TextMeshPro>().text = instance.GetText("pauseButtonMap");
                transform.GetComponent<GuiBehavior>().OnMouseClick += delegate (GuiBehavior g)
                {
                    this.OnMapButtonClicked();
                };
                // Three squeeze steps here: with the same numbers, 10 + 39 = 49 units.
                if (EvneNorManager.USE_EVNENOR && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
                {
                    UnityEngine.Transform transform4 = transform;
                    Vector3 vector7 = transform.localPosition;
                    float x3 = vector7.x;
                    Vector3 vector8 = transform.localPosition;
                    float y3 = vector8.y + this.m_ChangedOffsetY + 3f * this.m_OffsetYSqueeze;
                    Vector3 vector9 = transform.localPosition;
                    transform4.localPosition = new Vector3(x3, y3, vector9.z);
                }
                else if (fromSuccesfullPurchase)
                {
                    UnityEngine.Transform transform5 = transform;
                    Vector3 vector10 = transform.localPosition;
                    float x4 = vector10.x;
                    Vector3 vector11 = transform.localPosition;
                    float y4 = vector11.y - this.m_ChangedOffsetY - 3f * this.m_OffsetYSqueeze;
                    Vector3 vector12 = transform.localPosition;
                    transform5.localPosition = new Vector3(x4, y4, vector12.z);
                }
                break;
            }
            case "pauseButtonSettings":
            {
                transform.GetComponentInChildren<TextMeshPro>().text = instance.GetText("pauseButtonSettings");
                transform.GetComponent<GuiBehavior>().OnMouseClick += delegate (GuiBehavior g)
                {
                    this.OnSettingsButtonClicked();
                };
                // Two steps: 10 + 26 = 36 units.
                if (EvneNorManager.USE_EVNENOR && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
                {
                    UnityEngine.Transform transform6 = transform;
                    Vector3 vector13 = transform.localPosition;
                    float x5 = vector13.x;
                    Vector3 vector14 = transform.localPosition;
                    float y5 = vector14.y + this.m_ChangedOffsetY + 2f * this.m_OffsetYSqueeze;
                    Vector3 vector15 = transform.localPosition;
                    transform6.localPosition = new Vector3(x5, y5, vector15.z);
                }
                else if (fromSuccesfullPurchase)
                {
                    UnityEngine.Transform transform7 = transform;
                    Vector3 vector16 = transform.localPosition;
                    float x6 = vector16.x;
                    Vector3 vector17 = transform.localPosition;
                    float y6 = vector17.y - this.m_ChangedOffsetY - 2f * this.m_OffsetYSqueeze;
                    Vector3 vector18 = transform.localPosition;
                    transform7.localPosition = new Vector3(x6, y6, vector18.z);
                }
                break;
            }
            case "pauseButtonRestart":
            {
                transform.GetComponentInChildren<TextMeshPro>().text = instance.GetText("pauseButtonRestart");
                transform.GetComponent<GuiBehavior>().OnMouseClick += delegate (GuiBehavior g)
                {
                    this.OnRestartButtonClicked();
                };
                // One step: 10 + 13 = 23 units.
                if (EvneNorManager.USE_EVNENOR && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
                {
                    UnityEngine.Transform transform8 = transform;
                    Vector3 vector19 = transform.localPosition;
                    float x7 = vector19.x;
                    Vector3 vector20 = transform.localPosition;
                    float y7 = vector20.y + this.m_ChangedOffsetY + 1f * this.m_OffsetYSqueeze;
                    Vector3 vector21 = transform.localPosition;
                    transform8.localPosition = new Vector3(x7, y7, vector21.z);
                }
                else if (fromSuccesfullPurchase)
                {
                    UnityEngine.Transform transform9 = transform;
                    Vector3 vector22 = transform.localPosition;
                    float x8 = vector22.x;
                    Vector3 vector23 = transform.localPosition;
                    float y8 = vector23.y - this.m_ChangedOffsetY - 1f * this.m_OffsetYSqueeze;
                    Vector3 vector24 = transform.localPosition;
                    transform9.localPosition = new Vector3(x8, y8, vector24.z);
                }
                break;
            }
            case "pauseButtonResume":
            {
                transform.GetComponentInChildren<TextMeshPro>().text = instance.GetText("pauseButtonResume");
                transform.GetComponent<GuiBehavior>().OnMouseClick += delegate (GuiBehavior g)
                {
                    this.OnResumeButtonClicked();
                };
                // Resume gets only the base offset, with no squeeze steps.
                if (EvneNorManager.USE_EVNENOR && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
                {
                    UnityEngine.Transform transform10 = transform;
                    Vector3 vector25 = transform.localPosition;
                    float x9 = vector25.x;
                    Vector3 vector26 = transform.localPosition;
                    float y9 = vector26.y + this.m_ChangedOffsetY;
                    Vector3 vector27 = transform.localPosition;
                    transform10.localPosition = new Vector3(x9, y9, vector27.z);
                }
                else if (fromSuccesfullPurchase)
                {
                    UnityEngine.Transform transform11 = transform;
                    Vector3 vector28 = transform.localPosition;
                    float x10 = vector28.x;
                    Vector3 vector29 = transform.localPosition;
                    float y10 = vector29.y - this.m_ChangedOffsetY;
                    Vector3 vector30 = transform.localPosition;
                    transform11.localPosition = new Vector3(x10, y10, vector30.z);
                }
                break;
            }
            case "pauseUnlockNowButton":
                transform.GetComponentInChildren<TextMeshPro>().text = instance.GetText("paywallUnlock");
                transform.GetComponent<GuiBehavior>().OnMouseClick += delegate (GuiBehavior g)
                {
                    this.OnUnlockButtonClicked();
                };
                // Placed at a fixed position on every call, so the shifts never touch it. It is
                // shown only while EvneNor is in use and the full game is unpurchased.
                transform.localPosition = this.m_UnlockButtonPos;
                if (EvneNorManager.USE_EVNENOR && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
                {
                    transform.gameObject.SetActive(true);
                }
                else
                {
                    transform.gameObject.SetActive(false);
                }
                this.pauseMenuUnlockButtonRef = transform.GetComponent<GuiBehavior>();
                break;
            case "pauseGameCenterButton":
                // Hidden on every platform by this code.
                transform.gameObject.SetActive(false);
                break;
            case "pauseGameCircleButton":
                if (Singleton<SocialManager>.Instance.IsAmazon)
                {
                    transform.gameObject.SetActive(true);
                    // Assignment replaces any handler already on the button, unlike the += used
                    // for the stacked buttons.
                    transform.GetComponent<GuiBehavior>().OnMouseClick = delegate (GuiBehavior g)
                    {
                        Singleton<SocialManager>.Instance.ShowAchievementUI();
                    };
                }
                else
                {
                    transform.gameObject.SetActive(false);
                }
                break;
            case "pauseGoogleAchievementsButton":
                // Both Google buttons are shown only when SocialManager reports Google, and each
                // replaces its click handler.
                if (Singleton<SocialManager>.Instance.IsGoogle)
                {
                    transform.gameObject.SetActive(true);
                    transform.GetComponent<GuiBehavior>().OnMouseClick = delegate (GuiBehavior g)
                    {
                        Singleton<SocialManager>.Instance.ShowAchievementUI();
                    };
                }
                else
                {
                    transform.gameObject.SetActive(false);
                }
                break;
            case "pauseGoogleLeaderboardsButton":
                if (Singleton<SocialManager>.Instance.IsGoogle)
                {
                    transform.gameObject.SetActive(true);
                    transform.GetComponent<GuiBehavior>().OnMouseClick = delegate (GuiBehavior g)
                    {
                        Singleton<SocialManager>.Instance.ShowLeaderbordUI();
                    };
                }
                else
                {
                    transform.gameObject.SetActive(false);
                }
                break;
            }
		}
	}

    /// <summary>
    /// showComponents toggles only renderers and colliders, so this Update keeps running while the
    /// menu is hidden. Each Escape press handles one layer, checked in order: briefing, then
    /// opening the pause menu through the menu button when no dialogue is active and the menu is
    /// hidden, then the confirm dialog, and otherwise resume. An open settings menu blocks all of
    /// these.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !m_SettingsMenu.Visible)
        {
            if (IngameMenu.Instance.BriefingMenu.m_Visible)
            {
                IngameMenu.Instance.BriefingMenu.hide();
            }
            else if (!IngameMenu.Instance.IsDialogueMenuActive && !m_MenuButton.PauseMenu.Visible)
            {
                m_MenuButton.OnApplicationPause(true);
            }
            else if (m_ConfirmMenu.Visible)
            {
                m_ConfirmMenu.hideWithAction();
            }
            else
            {
                hideWithAction();
            }
        }
    }
	
	/// <summary>
	/// Toggles renderers and colliders on this object and its active children.
	/// GetComponentsInChildren skips inactive children, so an unlock button turned off with
	/// SetActive stays hidden.
	/// </summary>
	private void showComponents(bool isTrue)
	{
		Renderer[] renderers = base.gameObject.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			Renderer renderer = renderers[i];
			renderer.enabled = isTrue;
		}
		Collider2D[] colliders = base.gameObject.GetComponentsInChildren<Collider2D>();
		for (int j = 0; j < colliders.Length; j++)
		{
			Collider2D collider2D = colliders[j];
			collider2D.enabled = isTrue;
		}
		BoxCollider2D component = base.GetComponent<BoxCollider2D>();
		if (component != null)
		{
			component.enabled = isTrue;
		}
		this.m_Visible = isTrue;
	}

	/// <summary>
	/// Touches colliders only: the menu stays drawn but ignores clicks while a dialog or settings
	/// menu sits on top. m_Visible is not changed, so Visible still reports true.
	/// </summary>
	private void enableComponents(bool isTrue)
	{
		Collider2D[] colliders = base.gameObject.GetComponentsInChildren<Collider2D>();
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider2D collider2D = colliders[i];
			collider2D.enabled = isTrue;
		}
		BoxCollider2D component = base.GetComponent<BoxCollider2D>();
		if (component != null)
		{
			component.enabled = isTrue;
		}
	}
	
	public void show()
	{
		this.showComponents(true);
		// Stops time-scaled motion and physics. Time.timeScale carries across scene loads, which
		// is why the map, main menu and unlock OK actions set it back to 1 before loading.
		Time.timeScale = 0f;
		// hide() re-enables the bonus menu and, outside the tutorial cases, clears this collision
		// flag.
		ObjectBase.IgnoreCollisionsOnObjects = true;
		BonusMenu.Instance.EnableComponents(false);
		IngameMenu.Instance.MenuVisible = true;
	}
	
	public void hide()
	{
		this.showComponents(false);
		IngameMenu.Instance.ResumeGame();
		// During a blocking tutorial, or a tutorial-first level that has not started, the tutorial
		// unlocks its objects instead. In that case this method leaves the collision flag set.
		if (Tutorial.Instance != null && (Tutorial.Instance.IsBlocking || (Tutorial.Instance.TutorialFirst && !GameWorld.Instance.IsLevelStarted)))
		{
			Tutorial.Instance.UnlockTutorialObjects();
		}
		else
		{
			ObjectBase.IgnoreCollisionsOnObjects = false;
		}
		BonusMenu.Instance.EnableComponents(true);
		IngameMenu.Instance.MenuVisible = false;
	}
	
	/// <summary>
	/// Takes the same path as the resume button, so the menu button is reactivated as well as the
	/// menu hidden.
	/// </summary>
	public void hideWithAction()
	{
		this.OnResumeButtonClicked();
	}
	
	private void OnUnlockButtonClicked()
	{
		// Time is restored before the paywall scene loads, and the saved game state is then
		// deleted.
		GuiBehavior.MouseDelegate okDelegate = delegate (GuiBehavior button)
		{
			Time.timeScale = 1f;
			LoadingMenu.LoadScene("paywall", string.Empty);
			Singleton<GameStateManager>.Instance.Delete();
		};
		GuiBehavior.MouseDelegate cancelDelegate = this.m_EnableComponentsDelegate;
		this.m_ConfirmMenu.setConfirmMenu(this.m_MainMenuConfirmText, okDelegate, cancelDelegate);
		this.m_ConfirmMenu.show();
		// This menu's buttons stop taking clicks until the cancel action turns them back on.
		this.enableComponents(false);
	}

	private void OnResumeButtonClicked()
	{
		this.hide();
		// The menu button is reactivated only after hide() has handed the game back to IngameMenu.
		this.m_MenuButton.Activate = true;
		this.m_MenuButton.SetFrameDisabled = 3;
	}
	
	private void OnRestartButtonClicked()
	{
		// Unlike the other leaving actions, this one turns off active bonuses and reloads the
		// current LevelID.
		GuiBehavior.MouseDelegate okDelegate = delegate (GuiBehavior button)
		{
			BonusMenu.Instance.TurnOffAllBonuses();
			// A level left earlier and saved is not restored into the new start.
			Singleton<GameStateManager>.Instance.Delete();
			LoadingMenu.LoadScene(Singleton<LevelManager>.Instance.LevelID, string.Empty);
		};
		GuiBehavior.MouseDelegate cancelDelegate = this.m_EnableComponentsDelegate;
		this.m_ConfirmMenu.setConfirmMenu(this.m_RestartConfirmText, okDelegate, cancelDelegate);
		this.m_ConfirmMenu.show();
		this.enableComponents(false);
	}
	
	private void OnSettingsButtonClicked()
	{
		// Requires m_SettingsMenu, which Awake creates only on tablets with the standalone prefab.
		this.m_SettingsMenu.show();
		this.enableComponents(false);
	}
	
	private void OnMapButtonClicked()
	{
		GuiBehavior.MouseDelegate okDelegate;
		// Scenes whose name starts with "x" return to CEMenu and all others to menu. Both actions
		// restore time first.
		if (Application.loadedLevelName.StartsWith("x"))
		{
			okDelegate = delegate (GuiBehavior button)
			{
				Time.timeScale = 1f;
				// Leaving keeps the level as it is, for the main menu to continue it.
				Singleton<GameStateManager>.Instance.Save();
				LoadingMenu.LoadScene("CEMenu", string.Empty);
			};
		}
		else
		{
			okDelegate = delegate (GuiBehavior button)
			{
				Time.timeScale = 1f;
				Singleton<GameStateManager>.Instance.Save();
				LoadingMenu.LoadScene("menu", string.Empty);
			};
		}
		GuiBehavior.MouseDelegate cancelDelegate = this.m_EnableComponentsDelegate;
		this.m_ConfirmMenu.setConfirmMenu(this.m_MapConfirmText, okDelegate, cancelDelegate);
		this.m_ConfirmMenu.show();
		this.enableComponents(false);
	}
	
	private void OnMainMenuButtonClicked()
	{
		// Restores time and saves the state before loading mainMenu, as the map actions do.
		GuiBehavior.MouseDelegate okDelegate = delegate (GuiBehavior button)
		{
			Time.timeScale = 1f;
			Singleton<GameStateManager>.Instance.Save();
			LoadingMenu.LoadScene("mainMenu", string.Empty);
		};
		GuiBehavior.MouseDelegate cancelDelegate = this.m_EnableComponentsDelegate;
		this.m_ConfirmMenu.setConfirmMenu(this.m_MainMenuConfirmText, okDelegate, cancelDelegate);
		this.m_ConfirmMenu.show();
		this.enableComponents(false);
	}

	/// <summary>
	/// Turns clicks back on, which are off from the time the settings button opened the settings
	/// menu.
	/// </summary>
	public void OnSettingsChanged()
	{
		this.enableComponents(true);
	}
}
