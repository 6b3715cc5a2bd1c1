/*
 * Drives the extras level-selection menu through its companion view. On Start, the view binds its
 * button events to this controller's handlers, and the extras content is shown only when the
 * profile is gold or level "e09" is completed, outside survey builds. Otherwise the level buttons
 * and the trophy, villa and cutscene buttons are hidden. Hover handlers show tooltips and click
 * handlers load other scenes. Picking a level records it and enables Play, which then replays that
 * button's own click. CheckSpecialLevel unlocks the special level once the regular levels meet
 * their goals, then saves the profile.
 */
using UnityEngine;

/// <summary>
/// The view and controller each require the other, and Awake reads the view with GetComponent, so
/// it is never missing.
/// </summary>
[RequireComponent(typeof(LevelMenuCEView))]
public class LevelMenuCE : MonoBehaviour
{
	[SerializeField, Header("GUI Elements")] private Object m_ConfirmMenuPrefab;
	/// <summary>
	/// Stays null until OnLevelSelect runs; while it is null, Play is not clickable and its click
	/// is ignored.
	/// </summary>
	private LevelButtonCE m_SelectedLevel;
	private LevelMenuCEView m_LevelMenuView;
	private ConfirmMenu m_ConfirmMenu;
	/// <summary>
	/// Set by CheckSpecialLevel to the last button flagged IsSpecial, because the loop overwrites
	/// it on each match.
	/// </summary>
	private LevelButtonCE m_SpecialLevelButton;
	private LevelManager m_LevelManager;
	public LevelButtonCE SelectedLevel
	{
		get { return m_SelectedLevel; }
		set { m_SelectedLevel = value; }
	}
	public LevelMenuCEView View
	{
		get { return m_LevelMenuView; }
	}

	[SerializeField, Header("Sound")] private string m_AmbienName;

	private void Awake()
	{
		// Resets the time scale so this menu runs at normal speed whatever scale was in effect
		// before the scene loaded.
		Time.timeScale = 1;
		m_LevelMenuView = GetComponent<LevelMenuCEView>();
	}

	public void Start()
    {
		Initialize();
		View.LevelInfo.Hide();
	}

	private void Initialize()
    {
		View.LevelIndicator.Target = null;
		// The view subscribes its buttons to this controller's handlers and localizes text, so
		// this must run before any input.
		m_LevelMenuView.Initialize(this);
		Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
		View.LevelInfo.Hide();
		
		if (m_SelectedLevel != null)
		{
			View.PlayButton.Clickable = true;
		}
		else
		{
			View.PlayButton.Clickable = false;
		}
		
		// Extras gate: a gold profile, or completion of the level data looked up by that id,
		// unlocks the extras; survey builds never show them.
		if ((Singleton<SaveManager>.Instance.IsGoldProfile || Singleton<SaveManager>.Instance.ProfileData.GetLevelData("e09").LevelCompleted) && !BuildConfig.SURVEY)
		{
			if (View.ExtrasLockedInfo != null)
				View.ExtrasLockedInfo.SetActive(false);
			CheckSpecialLevel();
		}
		else
		{
			View.HideLevelButtons();
			View.HideCEButtons();
		}

		Singleton<AudioManager>.Instance.SetAmbient(m_AmbienName, 2);
		Singleton<AudioManager>.Instance.SetMusic("mm_music", 1.0f, 1.0f);
	}

	public void OnGuideRegionOver()
	{
		View.ButtonTooltip.Show(View.GuideButton, "levelGuideButton");
	}

	public void OnGuideButtonClick()
	{
		// A second click while the guide is open is ignored, so the close callback is not
		// re-registered.
		if (View.GuideMenu.Visable) return;

		// Input is disabled across all view colliders while the guide is open; this close callback
		// turns it back on.
		GuiBehavior.MouseDelegate OnClose = (p) =>
		{
			EnableInput(true);
		};
		View.GuideMenu.SetGuideMenu(OnClose);
		EnableInput(false);
		View.GuideMenu.show("map");
	}

	public void OnMainMenuClick()
	{
		LoadingMenu.LoadScene("mainMenu", Application.loadedLevelName);
	}

	public void OnPlayButtonClick()
	{
		if(m_SelectedLevel == null)
			return;
		// Play reuses the selected button's own click path, so starting a level behaves the same
		// from either control.
		m_SelectedLevel.OnClick();
	}

    // GUI CALLBACKS -----------

	public void OnMainMenuOver()
	{
		View.ButtonTooltip.Show(View.MainMenuButton, "levelMainMenuButton");
	}

	public void OnVillaOver()
	{
		View.ButtonTooltip.Show(View.VillaButton, "levelVillaButton");
	}

	public void OnPlayOver()
	{
		View.ButtonTooltip.Show(View.PlayButton, "levelPlayButton");
	}

	public void OnTrophiesOver()
	{
		View.ButtonTooltip.Show(View.TrophyButton, "levelTrophiesButton");
	}


	public void OnCutscenesOver()
    {
		View.ButtonTooltip.Show(View.CutscenesButton, "levelCutscenesButton");
	}

	public void OnVillaClick()
	{
		LoadingMenu.LoadScene("villaMenu", Application.loadedLevelName);
	}

	public void OnTrophyClick()
    {
		LoadingMenu.LoadScene("CEtrophyMenu", Application.loadedLevelName);
	}

	public void OnCutscenesClick()
    {
		LoadingMenu.LoadScene("cutsceneSelectionMenuCE", Application.loadedLevelName);
	}

	/// <summary>
	/// Called with a level button; moves the indicator to it, shows its info panel, enables Play
	/// and stores its LevelId in the profile.
	/// </summary>
	public void OnLevelSelect(LevelButtonCE level)
	{
		SelectedLevel = level;
		View.LevelIndicator.Target = level.gameObject;
		View.ShowLevelInfo(level);
		View.PlayButton.Clickable = true;
		Singleton<SaveManager>.Instance.ProfileData.SelectedLevel = level.LevelId;
	}
	
	/// <summary>
	/// Every regular level with gold earned, or every regular level that has a bonus goal with its
	/// bonus earned, unlocks the special level. A gold profile unlocks it regardless.
	/// </summary>
	private void CheckSpecialLevel()
    {
		m_SpecialLevelButton = null;
		
		bool designsCompleted = true;
		bool allGoldsEarned = true;
		
		foreach (LevelButtonCE button in View.LevelButtons)
        {
			if (button.IsSpecial)
            {
				m_SpecialLevelButton = button;
				m_SpecialLevelButton.OnMouseEnter += (p) =>
				{
					View.ShowLevelInfo(m_SpecialLevelButton);	
				};
			}
            else
            {
				// An empty BonusDesignGoal means the level has no bonus goal, so it cannot block
				// designsCompleted.
				bool hasBonusGoal = button.LevelData.BonusDesignGoal != string.Empty;
				if (!button.PlayerLevelData.GoldRewardEarned)
                {
					allGoldsEarned = false;
				}
				
				if (hasBonusGoal && !button.PlayerLevelData.BonusRewardEarned)
                {
					designsCompleted = false;
				}
			}
		}

		// Example: three regular levels all have gold but one bonus is missing, so
		// designsCompleted is false, allGoldsEarned is true and the special level unlocks.
		bool envokeSpecial = (designsCompleted || allGoldsEarned);
		if (Singleton<SaveManager>.Instance.IsGoldProfile)
        {
			envokeSpecial = true;
		}
		
		if (m_SpecialLevelButton != null)
        {
			// Unlocks only once; later checks find LevelUnlocked already true and skip this block.
			if (envokeSpecial && !m_SpecialLevelButton.PlayerLevelData.LevelUnlocked)
            {
				m_SpecialLevelButton.PlayerLevelData.LevelUnlocked = true;
				m_SpecialLevelButton.PlayerLevelData.LevelJustUnlocked = true;
				m_SpecialLevelButton.m_CanBeClicked = true;
			}
			// Runs whether or not the button was unlocked this time.
			m_SpecialLevelButton.PostInitAsSpecialButton();
		}
		
		Singleton<SaveManager>.Instance.SaveProfile();
	}

	private void EnableInput(bool enable)
	{
		// Toggles every active Collider2D under the view, which stops clicks and hovers on the
		// menu buttons.
		var colliders = View.gameObject.GetComponentsInChildren<Collider2D>();
		foreach (var collider in colliders)
		{
			collider.enabled = enable;
		}
	}
}
