using UnityEngine;

/// <summary>
/// Campaign map node for one level: shows medal frame, stars and bonus icons, selects on the first
/// click and loads the level on the second.
/// </summary>
public class LevelButton : GuiBehavior
{
    #region Serialized Member Variables

    [SerializeField] protected string m_LevelId;

    [SerializeField, Header("Icons")] protected GameObject m_TimedStar;
    [SerializeField] protected GameObject m_ExpertStar;
    [SerializeField] protected GameObject m_BDGReward;
    [SerializeField] protected GameObject m_DevReward;

    [SerializeField, Header("Node Sprites")] protected Sprite[] m_NeutralNode;
    [SerializeField] protected Sprite[] m_BronzeNode;
    [SerializeField] protected Sprite[] m_SilverNode;
    [SerializeField] protected Sprite[] m_GoldNode;

    #endregion

    #region Public Member Variables

    public string LevelId { get { return m_LevelId; } }

    #endregion

    #region Private Member Variables

    protected Vector3 m_CenterStarPosition = new Vector3(0.0f, 42.0f, 0.0f);
    protected Vector3 m_TimedStarPosition = new Vector3(-15.0f, 38.8f, 0.0f);
    protected Vector3 m_ExpertStarPosition = new Vector3(13.0f, 39.0f, 0.0f);

    protected Vector3 m_TimedStarDefaultRotation;
    protected Vector3 m_ExpertStarDefaultRotation;

    protected bool m_isSpecial;
    public bool IsSpecial { get { return m_isSpecial; } private set { m_isSpecial = value; } }

    // Reference to main menu
    private LevelMenu m_LevelMenu;

    public ProfileLevelData PlayerLevelData // Profile level data info
    {
        // Read from the save profile on every access rather than cached, so it reflects progress
        // saved since the last Initialize.
        get { return SaveManager.Instance.ProfileData.GetLevelData(LevelId); }
    }

    protected LevelManager.LevelData m_LevelData; // Level data info
    public LevelManager.LevelData LevelData
    { get { if (m_LevelData == null) m_LevelData = LevelManager.Instance.GetById(LevelId); return m_LevelData; } }

    #endregion

    #region Unity Methods

    public override void Awake()
    {
        base.Awake();
        // Rotations are cached before any repositioning, since PositionStars later sets the timed
        // star to identity and needs these to restore the two-star layout.
        m_TimedStarDefaultRotation = m_TimedStar.transform.localRotation.eulerAngles;
        m_ExpertStarDefaultRotation = m_ExpertStar.transform.localRotation.eulerAngles;
        SetButtonActions();
    }

    public virtual void SetButtonActions()
    {
        OnMouseClick += delegate { OnClick(); };
        OnMouseEnter += delegate { m_LevelMenu.View.ShowLevelInfo(this); };
        OnMouseExit += delegate { m_LevelMenu.View.LevelInfo.Hide(); };
    }

    #endregion

    /// <summary>
    /// Initializes the button using level json data
    /// </summary>
    /// <param name="levelMenu">Level menu class for debugging</param>
    public void Initialize(LevelMenu levelMenu)
    {
        // Get stored references
        m_LevelMenu = levelMenu; // Set the level menu
        // Must run before the lookup below and before PositionStars or PostInitAsSpecialButton
        // read IsSpecial.
        IsSpecial = LevelData.SpecialValue == "Special";

        // If we are not given the level menu, find reference to level menu, only needed for debugging level button
        if (m_LevelMenu == null)
            m_LevelMenu = GameObject.FindGameObjectWithTag("LevelMenu").GetComponent<LevelMenu>();
        // Frames may be unset when Initialize runs, so it is fetched here before any ReplaceFrames
        // call.
        if (Frames == null)
            Frames = GetComponent<FrameAssist>();

        // Get player data
        ProfileLevelData playerLevelData = PlayerLevelData;

        // Check if this is a survey build and this level is a demo level, if not deactivate and return
        if ((LevelId.StartsWith("b") || LevelId.StartsWith("c") || LevelId.StartsWith("d") || LevelId.StartsWith("e")) && BuildConfig.SURVEY
            && LevelId != "b01" && LevelId != "b02" && LevelId != "b03" && LevelId != "b04")
        {
            // Deselect runs before hiding so a hidden demo button does not keep selected frames if
            // it is shown again.
            Deselect();
            gameObject.SetActive(false);
            return;
        }

        // Enable button because we got passed the survey conditionals
        Deselect();
        gameObject.SetActive(true);
        // Both stars start hidden; only SetupStars turns them back on, and it runs only for
        // completed levels.
        m_TimedStar.SetActive(false);
        m_ExpertStar.SetActive(false);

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
            // Locked normal levels are hidden entirely, while locked special levels stay visible
            // but unclickable.
            gameObject.SetActive(false);
            Clickable = false;
        }
        else // Special, but not unlocked
        {
            m_CanBeClicked = false;
        }

        if (playerLevelData.LevelCompleted)
        {
            m_BDGReward.SetActive(playerLevelData.BonusRewardEarned);
            m_DevReward.SetActive(playerLevelData.DevScoreBeaten);
            SetupStars(playerLevelData);
        }
        else
        {
            m_BDGReward.SetActive(false);
            m_DevReward.SetActive(false);
        }

        // Restores the saved selection; Select also notifies the menu through OnSelectAction.
        if (SaveManager.Instance.ProfileData.SelectedLevel == LevelId)
        {
            Select();
        }
    }

    /// <summary>
    /// Expert results take priority: silver on expert shows both stars, otherwise a timed bronze or
    /// better shows the timed star alone. Neither shows nothing.
    /// </summary>
    protected void SetupStars(ProfileLevelData data)
    {
        FrameAssist timedStarFrames = m_TimedStar.GetComponent<FrameAssist>();
        FrameAssist expertStarFrames = m_ExpertStar.GetComponent<FrameAssist>();

        if (data.IsSilverEarnedOnExpert)
        {
            timedStarFrames.Frame = 1;
            expertStarFrames.Frame = 1;

            // Gold on expert below overrides this, raising both stars to frame 2.
            if (data.IsGoldEarnedOnTimed)
            {
                timedStarFrames.Frame = 2;
            }

            if (data.IsGoldEarnedOnExpert)
            {
                timedStarFrames.Frame = 2;
                expertStarFrames.Frame = 2;
            }
            // show expert star only
            PositionStars(2);
            m_TimedStar.SetActive(true);
            m_ExpertStar.SetActive(true);
        }
        else if (data.IsBronzeEarnedOnTimed)
        {
            timedStarFrames.Frame = 0;
            
            if (data.IsSilverEarnedOnTimed)
            {
                timedStarFrames.Frame = 1;
            }

            if (data.IsGoldEarnedOnTimed)
            {
                timedStarFrames.Frame = 2;
            }
            // show timed star only
            PositionStars(1);
            m_TimedStar.SetActive(true);
        }
    }

    /// <summary>
    /// A showNumber of 1 centres the timed star; any other value uses the two-star offset layout
    /// with the cached rotations.
    /// </summary>
    private void PositionStars(int showNumber)
    {
        if (showNumber == 1)
        {
            // reposition stars to be central
            m_TimedStar.transform.localRotation = Quaternion.identity;
            m_TimedStar.transform.localPosition = m_CenterStarPosition;
        }
        else
        {
            // reposition stars to offset
            m_ExpertStar.transform.localRotation = Quaternion.Euler(m_ExpertStarDefaultRotation);
            m_ExpertStar.transform.localPosition = m_ExpertStarPosition;
            m_TimedStar.transform.localRotation = Quaternion.Euler(m_TimedStarDefaultRotation);
            m_TimedStar.transform.localPosition = m_TimedStarPosition;
        }
    }

    // Used by LevelButton if it's attached to a special cutscene level in the campaign
    public virtual void PostInitAsSpecialButton()
    {
        // Ignore if this is not a special button
        if (!IsSpecial)
            return;

        // Locked special levels replace every click handler, not just add to them, so OnClick
        // never runs for them.
        if (!PlayerLevelData.LevelUnlocked)
        {
            FrameGlobal = 3;
            OnMouseClick = (o) => OnSpecialClick();
        }
        else
        {
            // Unlocked special levels are rebuilt through Initialize, then made clickable again
            // because Initialize may have cleared m_CanBeClicked.
            Initialize(GameObject.FindGameObjectWithTag("LevelMenu").GetComponent<LevelMenu>());
            m_CanBeClicked = true;
        }
    }

    /// <summary>
    /// First click on a different level only selects it; a second click on the already selected
    /// level loads it.
    /// </summary>
    public virtual void OnClick()
    {
        // If the selected level was NOT this level, select this level
        if (m_LevelMenu.SelectedLevel != this)
        {
            if (m_LevelMenu.SelectedLevel != null)
                m_LevelMenu.SelectedLevel.Deselect();
            Select();
        }
        else // Start the game
        {
            // Without the full version, level b05 goes to the paywall scene instead of loading.
            if (LevelId == "b05" && !SaveManager.IsFullVersion)
            {
                LoadingMenu.LoadScene("paywall");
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
    public virtual void OnSelectAction()
    {
        m_LevelMenu.OnLevelSelect(this);
    }

    public void OnSpecialClick()
    {
        // Don't do anything
    }

    public void Select()
    {
        OnSelectAction();
        FrameGlobal = 2;
        FrameNormal = 2;
        FrameMouseOver = 2;
        FrameMouseClick = 2;
    }

    public void Deselect()
    {
        // Deselected state still uses frame 2 on click so the press looks the same as the selected
        // state.
        FrameGlobal = 0;
        FrameNormal = 0;
        FrameMouseOver = 1;

        FrameMouseClick = 2;
    }
}
