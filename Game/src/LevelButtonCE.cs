using UnityEngine;

/// <summary>
/// Variant of LevelButton that talks to LevelMenuCE and plays an intro cutscene before the first
/// level.
/// </summary>
public class LevelButtonCE : LevelButton
{

    // Reference to main menu
    LevelMenuCE m_LevelMenuCE;

    /// <summary>
    /// Replaces the base handlers rather than adding to them, so the hover actions target
    /// LevelMenuCE and never the unset base m_LevelMenu.
    /// </summary>
    public override void SetButtonActions() {
        OnMouseClick += delegate { OnClick(); };
        OnMouseEnter += delegate { m_LevelMenuCE.View.ShowLevelInfo(this); };
        OnMouseExit += delegate { m_LevelMenuCE.View.LevelInfo.Hide(); };
    }

    /// <summary>
    /// Unlike the base version, this has no demo filter, does not reset star and bonus icons for
    /// incomplete levels, and shows frame 3 for locked special levels here.
    /// </summary>
    public void Initialize(LevelMenuCE levelMenu) {
        // Get stored references
        m_LevelMenuCE = levelMenu; // Set the level menu
        m_isSpecial = LevelData.SpecialValue == "Special";

        ProfileLevelData playerLevelData = PlayerLevelData;

        // If we are not given the level menu, find reference to level menu, only needed for debugging level button
        if (m_LevelMenuCE == null)
            m_LevelMenuCE = GameObject.FindGameObjectWithTag("LevelMenu").GetComponent<LevelMenuCE>();
        if (Frames == null)
            Frames = GetComponent<FrameAssist>();

        // Check completion state and activate visual stars and node frames
        if (playerLevelData.GoldRewardEarned) // Check for gold earned
        {
            Frames.ReplaceFrames(m_GoldNode);
        }
        else if (playerLevelData.SilverRewardEarned) // Check for silver earned
        {
            Frames.ReplaceFrames(m_SilverNode);
        }
        else if (playerLevelData.LevelCompleted) // Check for bronze earned
        {
            Frames.ReplaceFrames(m_BronzeNode);
        }
        // Check for level unlocked status (necessary for demo deactivation settings)
        else if (playerLevelData.LevelJustUnlocked || playerLevelData.LevelUnlocked || SaveManager.Instance.ProfileData.FullAcess) 
        {
            Frames.ReplaceFrames(m_NeutralNode);
        }
        else if (!IsSpecial)
        {
            gameObject.SetActive(false);
            Clickable = false;
        }
        else // Special, but not unlocked
        {
            m_CanBeClicked = false;
            FrameGlobal = 3;
        }

        if (playerLevelData.LevelCompleted)
        {
            m_BDGReward.SetActive(playerLevelData.BonusRewardEarned);
            m_DevReward.SetActive(playerLevelData.DevScoreBeaten);
            SetupStars(playerLevelData);
        }

        if (SaveManager.Instance.ProfileData.SelectedLevel == LevelId)
        {
            Select();
        }
    }

    public override void OnClick()
    {
        // If the selected level was NOT this level, select this level
        if (m_LevelMenuCE.SelectedLevel != this)
        {
            if (m_LevelMenuCE.SelectedLevel != null)
                m_LevelMenuCE.SelectedLevel.Deselect();
            Select();
        }
        else // Start the game
        {
            // Intercept intro for intro cutscene
            if (LevelId == "x01" && !SaveManager.Instance.ProfileData.CEIntroViewed)
            {
                // The flag is set before the cutscene plays, so the intro is shown once and the
                // next second click loads x01 directly.
                SaveManager.Instance.ProfileData.CEIntroViewed = true;
                SaveManager.Instance.SaveProfile();
                CutsceneMenu.PlayCutscene("CutCEIntro", false);
            }
            else
            {
                LoadingMenu.LoadScene(LevelId);
            }
        }
    }

    /// <summary>
    /// Called as soon as this button is selected to inform the LevelMenu to toggle other levelbuttons to false
    /// </summary>
    public override void OnSelectAction()
    {
        m_LevelMenuCE.OnLevelSelect(this);
    }

    // Used by LevelButton if it's attached to a special cutscene level in the campaign
    public override void PostInitAsSpecialButton()
    {
        // Ignore if this is not a special button
        if (!IsSpecial)
            return;

        if (!PlayerLevelData.LevelUnlocked)
        {
            FrameGlobal = 3;
            OnMouseClick = (o) => OnSpecialClick();
        }
        else
        {
            // Unlike the base class, m_CanBeClicked is not reset after this call.
            Initialize(GameObject.FindGameObjectWithTag("LevelMenu").GetComponent<LevelMenuCE>());
        }
    }
}
