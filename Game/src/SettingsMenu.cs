/*
 * Builds and runs the settings panel: at start it walks its child objects by name, sets their
 * localized labels and links each slider or switch to the SaveManager call that stores that
 * setting. SettingsSlider and SettingsSwitchButton first load their values from the save data, and
 * only afterwards are their change callbacks attached. After that, every user change goes straight
 * to SaveManager. The resolution slider is the one exception: it reports only on release, and
 * OnResolutionConfirmed maps its snapped value onto the static ResolutionList. That list is shared
 * with SettingsSlider, and whether it has two or three entries decides both the layout and the
 * mapping. Showing and hiding fade the panel, switch its colliders on or off and clear the pending
 * resolution value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SettingsMenu : MonoBehaviour
{
	public const int LowHeight = 768;
	public const int HighHeight = 1080;
	public const int LowWidth = 1024;
	public const int LowWidescreen = 1366;
	public const int HighWidth = 1920;
	public const int LowNarrowWidth = 1280;
	public const int LowNarrowHeight = 800;
	public const int HighNarrowWidth = 1680;
	public const int HighNarrowHeight = 1050;
	public float m_FadeInTime;
	private SettingsSwitchButton m_ToggleMusicButton;
	private SettingsSwitchButton m_ToggleFXButton;
	private SettingsSwitchButton m_ToggleTutorialButton;
	private SettingsSwitchButton m_ToggleProgressBarButton;
	private SettingsSwitchButton m_ToogleFullscreen;
	private SettingsSwitchButton m_ToggleVOButton;
	private SettingsSlider m_VOSlider;
	private SettingsSlider m_MusicSlider;
	private SettingsSlider m_SoundSlider;
	private SettingsSlider m_ResolutionSlider;
	private float m_ResVal;
	/// <summary>
	/// Shared with SettingsSlider; index 0 pairs with the slider's left end. A count of 3 gives
	/// three stops and a count of 2 gives two, and CheckResolutions hides labels to match.
	/// </summary>
	public static List<Resolution> ResolutionList = new List<Resolution>();

	public MainMenu MainMenu  {get; set;}
	public PauseMenu PauseMenu { get; set; }

	private bool m_Visible;
	public bool Visible {
		get { return m_Visible; }
	}

	private GuiBehavior m_OkBeh;
	private GuiBehavior m_DefaultBeh;

	/// <summary>
	/// Found by tag in Awake and may be null, in which case resolution changes skip the GUI
	/// recalculation.
	/// </summary>
	private GameObject m_MenuWrapper;
	void Awake ()
	{
		// The panel starts invisible and unclickable. m_ResVal set to float.MaxValue means no
		// resolution has been picked yet, and OnResolutionConfirmed returns early on it.
		Utils.SetOpacity (gameObject, 0f, true);
		showComponents (false);
		m_ResVal = float.MaxValue;
		m_MenuWrapper = GameObject.FindGameObjectWithTag ("MenuWrapper");
	}

	void Start ()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		foreach (Transform child in gameObject.transform) {
			switch (child.name) {
			case "profileMenuButtonOK":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("profileMenuButtonOK");
				m_OkBeh = child.GetComponentInChildren<GuiBehavior>();
				m_OkBeh.OnMouseClick = (o) => OnOkButtonClicked();
				break;
			case "profileMenuButtonDefault":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("profileMenuButtonDefault");
				m_DefaultBeh = child.GetComponentInChildren<GuiBehavior>();
				m_DefaultBeh.OnMouseClick = (o) => OnDefaultButtonClicked();
				break;
			// In each control case SettingName is assigned before the callback. The setter loads
			// the stored value, and any callback already attached would fire at once and write
			// that value straight back.
			case "profileMenuSettingsMusic":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("music");
				m_MusicSlider = child.GetComponent<SettingsSlider> ();
				m_MusicSlider.SettingName = "MusicVolume";
				m_MusicSlider.OnSliderChange = Singleton<SaveManager>.Instance.ChangeMusicVolume;
				break;
			case "profileMenuSettingsFX":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("FX");
				m_SoundSlider = child.GetComponent<SettingsSlider> ();
				m_SoundSlider.SettingName = "SoundVolume";
				m_SoundSlider.OnSliderChange = Singleton<SaveManager>.Instance.ChangeSoundVolume;
				break;
			case "profileMenuSettingsMusicMute":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("mute");
				m_ToggleMusicButton = child.GetComponent<SettingsSwitchButton> ();
				m_ToggleMusicButton.SettingName = "MuteMusic";
				m_ToggleMusicButton.OnSettingChange = Singleton<SaveManager>.Instance.MuteMusic;
				break;
			case "profileMenuSettingsFXMute":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("mute");
				m_ToggleFXButton = child.GetComponent<SettingsSwitchButton> ();
				m_ToggleFXButton.SettingName = "MuteSound";
				m_ToggleFXButton.OnSettingChange = Singleton<SaveManager>.Instance.MuteSound;
				break;
			case "profileMenuSettingsTutorials":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("tutorialsOn");
				m_ToggleTutorialButton = child.GetComponent<SettingsSwitchButton> ();
				m_ToggleTutorialButton.SettingName = "Tutorials";
				m_ToggleTutorialButton.OnSettingChange = Singleton<SaveManager>.Instance.ToggleTutorials;
				break;
			case "profileMenuSettingsProgressBars":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("progressbarsAlwaysOn");
				m_ToggleProgressBarButton = child.GetComponent<SettingsSwitchButton> ();
				m_ToggleProgressBarButton.SettingName = "ProgressBars";
				m_ToggleProgressBarButton.OnSettingChange = Singleton<SaveManager>.Instance.ToggleProgressBars;
				break;
			case "profileMenuSettingsFullscreen":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("fullScreenOn");
				m_ToogleFullscreen = child.GetComponent<SettingsSwitchButton> ();
				m_ToogleFullscreen.SettingName = "FullScreen";
				// Runs before OnSettingChange is attached, so it only shows the current fullscreen
				// state and calls nothing in SaveManager. It must also come after SettingName,
				// which is what looks up the tick renderer that UpdateTick uses.
				m_ToogleFullscreen.UpdateTick (Screen.fullScreen);
				m_ToogleFullscreen.OnSettingChange = Singleton<SaveManager>.Instance.ToggleFullscreen;
				break;
			case "profileMenuSettingsVO":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("vo");
				m_VOSlider = child.GetComponent<SettingsSlider> ();
				m_VOSlider.SettingName = "VOVolume";
				m_VOSlider.OnSliderChange = Singleton<SaveManager>.Instance.ChangeVOVolume;
				break;
			case "profileMenuSettingsVOMute":
				child.GetComponentInChildren<TextMeshPro> ().text = lang.GetText ("mute");
				m_ToggleVOButton = child.GetComponent<SettingsSwitchButton> ();
				m_ToggleVOButton.SettingName = "MuteVO";
				m_ToggleVOButton.OnSettingChange = Singleton<SaveManager>.Instance.MuteVO;
				break;
			case "profileMenuSettingsResolutions":
				TextMeshPro Wide = null;
				TextMeshPro Low = null;
				TextMeshPro High = null;
				// Each label is matched by object name. If one is missing, CheckResolutions may
				// receive null for it.
				foreach (var texts in child.GetComponentsInChildren<TextMeshPro>()) {
					switch (texts.gameObject.name) {
					case "HighLabel":
						texts.text = lang.GetText ("high");
						High = texts;
						break;
					case "label":
						texts.text = lang.GetText ("resolution");
						break;
					case "LowLabel":
						texts.text = lang.GetText ("low");
						Low = texts;
						break;
					case "WideLabel":
						texts.text = lang.GetText ("widescreen");
						Wide = texts;
						break;
					}
				}
				m_ResolutionSlider = child.GetComponent<SettingsSlider> ();
				m_ResolutionSlider.SettingName = "ScreenWidth";
				// Unlike the other sliders, this callback runs only on mouse release; see
				// SettingsSlider.OnMouseUp.
				m_ResolutionSlider.OnSliderChange = OnResolutionChange;
				CheckResolutions (Low, Wide, High);
				break;
			case "settingsLabel":
				child.GetComponent<TextMeshPro> ().text = lang.GetText ("settings");
				break;
			case "AudioDisabledInfo":
				child.GetComponent<TextMeshPro> ().lineSpacing = 0.5f;
				Utils.SetTextCustom (child.GetComponent<TextMeshPro> (), lang.GetText ("audioDisabled"), 400f);
				child.GetComponent<TextMeshPro> ().alignment = TextAlignmentOptions.Center;
				break;
			}
		}
		Singleton<EventManager>.Instance.Bind (GameEvent.ProfileChanged, this, (o) => OnProfileChanged());
	}

	/// <summary>
	/// Pushes the new profile's values into the controls. Setting SliderValue and calling
	/// UpdateTick also fire the controls' callbacks, so each value passes back through its
	/// SaveManager setter. The progress bar switch is optional and only updated when it exists.
	/// </summary>
	private void OnProfileChanged() 
	{
		m_VOSlider.SliderValue = Singleton<SaveManager>.Instance.ProfileData.VOVolume;
		m_MusicSlider.SliderValue = Singleton<SaveManager>.Instance.ProfileData.MusicVolume;
		m_SoundSlider.SliderValue = Singleton<SaveManager>.Instance.ProfileData.SoundVolume;
		m_ToggleMusicButton.UpdateTick(Singleton<SaveManager>.Instance.ProfileData.MuteMusic);
		m_ToggleFXButton.UpdateTick (Singleton<SaveManager> .Instance.ProfileData.MuteSound);
		m_ToggleVOButton.UpdateTick (Singleton<SaveManager> .Instance.ProfileData.MuteVO);
		m_ToggleTutorialButton.UpdateTick (Singleton<SaveManager> .Instance.ProfileData.Tutorials);
		if (m_ToggleProgressBarButton != null) {
			m_ToggleProgressBarButton.UpdateTick (Singleton<SaveManager> .Instance.ProfileData.ProgressBars);
		}
	}

	/// <summary>
	/// Recording the value first is what lets OnResolutionConfirmed pass its float.MaxValue guard.
	/// </summary>
	private void OnResolutionChange(float val) 
	{
		m_ResVal = val;
		OnResolutionConfirmed (val);
		if (m_MenuWrapper != null) {
			Debug.LogError("RSP_TEST");
			m_MenuWrapper.GetComponent<MenuWrapper>().RecalculateGuiResponsiveVars();
		}
	}

	/// <summary>
	/// Maps a snapped slider value to a resolution and requests it only when the screen width
	/// differs, then stores the choice in GeneralData. With three entries, 0.5 lies between 0.25
	/// and 0.75 and picks entry 1. Otherwise a value of 0.5 or more picks entry 1 and anything
	/// lower picks the fixed 1024 by 768 constants.
	/// </summary>
	private void OnResolutionConfirmed(float val) 
	{
		// Returns early when no resolution has been picked since the panel was last shown or
		// hidden, so nothing is applied or saved.
		if (m_ResVal == float.MaxValue) {
			return;
		}
		if (ResolutionList.Count == 3) {
			if (val >= 0.75f) {
				if (Screen.width != ResolutionList [2].width) {
					Singleton<ResolutionManager>.Instance.SetNewResolution (ResolutionList [2].width, ResolutionList [2].height, Screen.fullScreen);
				}
			} else if (val >= 0.25f) {
				if (Screen.width != ResolutionList [1].width) {
					Singleton<ResolutionManager>.Instance.SetNewResolution (ResolutionList [1].width, ResolutionList [1].height, Screen.fullScreen);
				}
			} else {
				if (Screen.width != ResolutionList [0].width) {
					Singleton<ResolutionManager>.Instance.SetNewResolution (ResolutionList [0].width, ResolutionList [0].height, Screen.fullScreen);
				}
			}
		} else {
			// This branch indexes entry 1, so it expects at least two entries whenever val is 0.5
			// or more.
			if (val >= 0.5f) {
				if (Screen.width != ResolutionList [1].width) {
					Singleton<ResolutionManager>.Instance.SetNewResolution (ResolutionList [1].width, ResolutionList [1].height, Screen.fullScreen);
				}
			} else {
				if (Screen.width != SettingsMenu.LowWidth) {
					Singleton<ResolutionManager>.Instance.SetNewResolution (SettingsMenu.LowWidth, SettingsMenu.LowHeight, Screen.fullScreen);
				}
			}
		}

		// Stores the resolution chosen above, which the screen may not report yet.
		Resolution chosen = ResolutionList.Count == 3
			? ResolutionList [val >= 0.75f ? 2 : (val >= 0.25f ? 1 : 0)]
			: (val >= 0.5f ? ResolutionList [1] : CreateResolution (SettingsMenu.LowWidth, SettingsMenu.LowHeight));
		Singleton<SaveManager>.Instance.GeneralData.ScreenWidth = chosen.width;
		Singleton<SaveManager>.Instance.GeneralData.ScreenHeight = chosen.height;
		Singleton<SaveManager>.Instance.SaveGeneralData ();
	}

	private Resolution CreateResolution(int width, int height)
	{
		return new Resolution () { width = width, height = height };
	}

	/// <summary>
	/// A count below 3 hides the high label and right-aligns the wide label. A count below 2 also
	/// hides the wide label and centers the low one, so with one entry both steps apply.
	/// </summary>
	private void CheckResolutions(TextMeshPro low, TextMeshPro wide, TextMeshPro high)
	{
		if (ResolutionList.Count < 3) {
			wide.alignment = TextAlignmentOptions.Right;
			high.gameObject.SetActive (false);
		}
		if (ResolutionList.Count < 2) {
			low.alignment = TextAlignmentOptions.Center;
			wide.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Escape acts like OK, which saves and closes, but only while the panel is visible.
	/// </summary>
	public void Update() 
	{
		if (!m_Visible) {
			return;
		}
		if (Input.GetKeyUp (KeyCode.Escape)) {
			OnOkButtonClicked ();
		}
	}

	public void show() 
	{
		showComponents (true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1f);
	}

	public void hide() 
	{
		showComponents (false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1f);
	}

	/// <summary>
	/// Switching every child Collider2D keeps a hidden panel from taking clicks. Both directions
	/// reset m_ResVal, so a resolution picked in an earlier session is never applied later.
	/// </summary>
	private void showComponents(bool isTrue) 
	{
		if (isTrue) {
			Utils.LeanFadeTo (gameObject, 1f, m_FadeInTime, true, true, LeanTweenType.linear);
		} else {
			Utils.SetOpacity (gameObject, 0f, true);
		}
		foreach (var comp in gameObject.transform.GetComponentsInChildren<Collider2D> ()) {
			comp.enabled = isTrue;
		}
		m_Visible = isTrue;
		m_ResVal = float.MaxValue;
	}

	/// <summary>
	/// Saves the settings and closes through showComponents rather than hide, so no close sound
	/// plays. It then notifies whichever of MainMenu or PauseMenu has been set.
	/// </summary>
	private void OnOkButtonClicked() 
	{
		Singleton<SaveManager>.Instance.SaveSettings ();
		showComponents (false);

		if (MainMenu != null) {
			MainMenu.OnSettingsChanged ();
		}

		if (PauseMenu != null) {
			PauseMenu.OnSettingsChanged ();
		}
	}

	/// <summary>
	/// Every UpdateTick and SliderValue assignment fires its callback, so each default is written
	/// through SaveManager immediately.
	/// </summary>
	private void OnDefaultButtonClicked() 
	{
		m_ToggleMusicButton.UpdateTick(false);
		m_ToggleFXButton.UpdateTick(false);
		m_ToggleTutorialButton.UpdateTick(true);
		if (m_ToggleProgressBarButton != null) {
			m_ToggleProgressBarButton.UpdateTick(true);
		}
		m_ToggleVOButton.UpdateTick (false);

		m_VOSlider.SliderValue = .7f;
		m_MusicSlider.SliderValue = .7f;
		m_SoundSlider.SliderValue = .7f;
		m_ToogleFullscreen.UpdateTick (true);
		// Sets the slider to its right end. OnResolutionConfirmed only applies it if m_ResVal was
		// set by a slider release since the panel was shown; otherwise it returns at its guard.
		if (ResolutionList.Count >= 2) {
			m_ResolutionSlider.SliderValue = 1f;
			OnResolutionConfirmed (1f);
		}
		Singleton<SaveManager>.Instance.SaveGeneralData ();
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Removes the ProfileChanged binding made in Start. The check covers the EventManager instance
	/// being gone, for example during shutdown.
	/// </summary>
	public void OnDestroy()
	{
		if (Singleton<EventManager>.Instance != null)
			Singleton<EventManager>.Instance.Unbind(this);
	}
}
