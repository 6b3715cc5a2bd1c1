/*
 * A world-map region that owns a group of LevelButtons. LevelMenu calls Initialize, which collects
 * and initializes the buttons, shows the memorial once the last level is completed, counts
 * completed levels, then runs SetupRegion. SetupRegion wires the region button and unlocks the
 * region when the menu's selected level belongs to it. It also shows an exclamation mark while
 * levels remain incomplete, runs the special-level check, and shows the minimap and button only
 * for unlocked or full-access regions. The special-level check applies the same unlock rule as the
 * extras menu. It also reports the region to the menu and spawns unlock particles once.
 */
using System.Linq;
using UnityEngine;

public class Region : MonoBehaviour {

	[SerializeField] private string m_LangNameKey;
	[SerializeField] private RegionButton m_RegionButton;
	[SerializeField] private GameObject m_Minimap;
	[SerializeField] private GameObject m_Map;
	[SerializeField] private GameObject m_Memorial;
	[SerializeField] private GameObject m_LevelButtonGroup;
	[SerializeField] private LevelButton m_FirstLevel;
	[SerializeField] private LevelButton m_LastLevel;
	[SerializeField] private string m_AudioAmbientName;
	private LevelButton m_SpecialLevelButton;
	private LevelButton[] m_LevelButtons;
	private LevelMenu m_LevelMenu;
	/// <summary>
	/// Set by CountLevels; m_LevelsCount is the total number of level buttons found.
	/// </summary>
	private int m_LevelComplateCount;
	private int m_LevelsCount;

	public string LangNameKey
    {
		get {return m_LangNameKey;}
	}

	public RegionButton RegionButton
    {
		get {return m_RegionButton;}
	}
	
	public GameObject Minimap
    {
		get {return m_Minimap;}
        private set {m_Minimap = value;}
	}

	public GameObject Map
	{
		get {return m_Map;}
        private set {m_Map = value;}
	}

	public GameObject Memorial
	{
		get {return m_Memorial;}
		private set {m_Memorial = value;}
	}

	public GameObject LevelButtonGroup
    {
		get {return m_LevelButtonGroup;}
	}

	public LevelButton LastLevel
    {
		get {return m_LastLevel;}
	}

	public LevelButton SpecialLevel
    {
		get {return m_SpecialLevelButton;}
	}

	public int LevelCompleteCount
    {
		get{return m_LevelComplateCount;}
		private set{m_LevelComplateCount = value;}
	}

	public int LevelsCount
    {
		get{return m_LevelsCount;}
		set{m_LevelsCount = value;}
	}

	public string AudioAmbientName
	{
		get{ return m_AudioAmbientName; }
		set{ m_AudioAmbientName = value; }
	}

	public void Initialize(LevelMenu levelMenu)
    {
		m_LevelMenu = levelMenu;
		// The true argument includes inactive children, so hidden level buttons are counted too.
		m_LevelButtons = m_LevelButtonGroup.GetComponentsInChildren<LevelButton>(true);
		foreach (LevelButton button in m_LevelButtons)
        {
			button.Initialize(m_LevelMenu);
		}

		if (m_LastLevel.PlayerLevelData.LevelCompleted)
		{
			Memorial.SetActive(true);
		}
		else
		{
			Memorial.SetActive(false);
		}
        
		// CountLevels must run before SetupRegion, which compares the two counts.
		CountLevels();
		SetupRegion();
	}

	/// <summary>
	/// Records the memorial by its GameObject name only after the last level is completed; it does
	/// not save the profile.
	/// </summary>
	public void UnlockMemo()
	{
		if (m_LastLevel.PlayerLevelData.LevelCompleted)
		{
			Singleton<SaveManager>.Instance.ProfileData.UnlockMemorial(Memorial.name);
		}
	}

	private void SetupRegion()
    {
		// The assignment replaces any click handler on the button, while enter and exit add to
		// theirs.
		m_RegionButton.OnMouseClick = (p) =>
        {
			m_LevelMenu.OnRegionSelectClick(this);
		};

		m_RegionButton.OnMouseEnter += (p) =>
        {
			m_LevelMenu.View.ShowRegionInfo(this);
		};

		m_RegionButton.OnMouseExit += (p) =>
        {
			m_LevelMenu.View.RegionInfo.Hide();
		};

		SaveData data = Singleton<SaveManager>.Instance.ProfileData;

		// Example: the selected level is one of this region's buttons and the profile has not
		// unlocked this region name, so it is unlocked, the indicator moves to the region button,
		// the profile is saved and the world-map view is chosen unless the view is IN_APP.
		if (m_LevelMenu.SelectedLevel != null && 
		    m_LevelButtons.Contains(m_LevelMenu.SelectedLevel) &&
		    !data.IsRegionUnlocked(name)) 
        {
			// SpecialRegionUnlocked is set by CheckSpecialLevel, which runs later in this method,
			// so here it reflects regions set up earlier.
			if(m_LevelMenu.SpecialRegionUnlocked != null && MenuWrapper.VIEW != MenuWrapper.VIEW_TYPES.IN_APP)
				StartCoroutine(m_LevelMenu.StartSpecialRegionShow());
			
			data.UnlockRegion(name);
			m_LevelMenu.View.LevelIndicator.Target = RegionButton.gameObject;
			Singleton<SaveManager>.Instance.SaveProfile();
			
			if(MenuWrapper.VIEW != MenuWrapper.VIEW_TYPES.IN_APP)
				MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.LevelMenuWorldMap;
		} 
		
		// Example: 6 levels with 4 completed shows the mark; with all 6 completed it is hidden.
		RegionButton.SetExclamationMark(LevelsCount > LevelCompleteCount);
		
		CheckSpecialLevel();
		
		bool isRegionVisible = data.IsRegionUnlocked(name) || data.FullAcess;
		
		// Survey builds hide regions named c, d or e, matched without regard to case, even when
		// unlocked.
		if (BuildConfig.SURVEY)
		{
			if (name.ToLower() == "c" || name.ToLower() == "d" || name.ToLower() == "e")
				isRegionVisible = false;
		}

		Minimap.SetActive(isRegionVisible);
		RegionButton.gameObject.SetActive(isRegionVisible);
	}

	private void CountLevels()
    {
		LevelCompleteCount = 0;
		LevelsCount = m_LevelButtons.Length;
		foreach (LevelButton button in m_LevelButtons)
        {
			if (button.PlayerLevelData.LevelCompleted)
            {
				LevelCompleteCount++;
			}
		}
	}
	
	private void CheckSpecialLevel()
    {
		// Cleared on each call and set to the last IsSpecial button found in the loop.
		m_SpecialLevelButton = null;
		
		bool designsCompleted = true;
		bool allGoldsEarned = true;
		foreach (LevelButton button in m_LevelButtons)
        {
			if (button.IsSpecial)
            {
				m_SpecialLevelButton = button;
				m_SpecialLevelButton.OnMouseEnter += (p) =>
				{
					m_LevelMenu.View.ShowLevelInfo(m_SpecialLevelButton);	
				};
			}
            else
            {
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
		
		bool envokeSpecial = (designsCompleted || allGoldsEarned);
		if (Singleton<SaveManager>.Instance.IsGoldProfile)
        {
			envokeSpecial = true;
		}
		
		if (m_SpecialLevelButton != null)
        {
			if (envokeSpecial && !m_SpecialLevelButton.PlayerLevelData.LevelUnlocked)
            {
				m_SpecialLevelButton.PlayerLevelData.LevelUnlocked = true;
				m_SpecialLevelButton.PlayerLevelData.LevelJustUnlocked = true;
				m_SpecialLevelButton.m_CanBeClicked = true;
				// Tells the menu which region's special level unlocked, which SetupRegion later
				// checks to start the special-region show.
				m_LevelMenu.SpecialRegionUnlocked = this;
				Debug.LogError("slvl unlocked");
			}

			m_SpecialLevelButton.PostInitAsSpecialButton();
			
			// LevelJustUnlocked drives the particles, then is cleared so later checks do not spawn
			// them again; the save at the end persists the cleared flag.
			if (m_SpecialLevelButton.PlayerLevelData.LevelJustUnlocked)
            {
				Debug.LogError("slvl just unlocked");
				// Logs whether the spawned prefab carries a LevelUnlockParticles component.
				LevelUnlockParticles p = Object.Instantiate<GameObject>(
					m_LevelMenu.View.UnlockParticlesPrefab).GetComponent<LevelUnlockParticles>();
				if (p == null)
				{
					Debug.Log("Region: special particles are null!");
				}
                else
                {
					Debug.Log("Region: special particles initiated!");
				}

				// The view tracks the effect; Target places it on the special button and SetActive
				// starts the particles.
				m_LevelMenu.View.UnlockParticles.Add(p);
				p.Region = this;
				p.name = m_SpecialLevelButton.name + "_unlockParticles";
				p.Target = m_SpecialLevelButton.gameObject;
				p.SetActive(true);
				m_SpecialLevelButton.PlayerLevelData.LevelJustUnlocked = false;
			}
		}
		
		Singleton<SaveManager>.Instance.SaveProfile();
	}

	/// <summary>
	/// Checks against the buttons collected in Initialize, so it needs Initialize to have run.
	/// </summary>
	public bool HasButton(LevelButton b)
	{
		return m_LevelButtons.Contains(b);
	}
}
