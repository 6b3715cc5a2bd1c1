/*
 * Builds and plays the end-of-level summary. It works out the final score from the run's score,
 * medal and bonus-goal results, leftover time and leftover resources. It writes completion,
 * medals, best times, funds and trophy progress into the save profile, then reveals each line with
 * counting animations. prepareAndSaveSummary must run before show: setUp fills the score fields
 * and snapshots the old funds, setUpLayout pays funds and gives the six SummaryReward lines their
 * values from those fields, and the profile is saved last. show reveals title, awards and rewards
 * in a fixed order and records its progress in m_CurrentReward; a click, touch or Escape in Update
 * stops it, and instantShow finishes whatever remains from that index.
 */
using UnityEngine;
using System.Collections;

public class SummaryMenu : MonoBehaviour
{
    /// <summary>
    /// Points per whole second of time left; setUp also adds 60 times this value as a flat extra in
    /// expert mode.
    /// </summary>
    public int m_TimeBonus;
    /// <summary>
    /// Points per unit of each non-cash resource left at the end; cash is added at face value
    /// instead.
    /// </summary>
    public int m_ResBonus;
    /// <summary>
    /// Used both as the fade length of the whole panel and as the pause after the panel, title and
    /// award steps in show.
    /// </summary>
    public float m_SummaryBlendTime;
    /// <summary>
    /// Fade length for single children such as reward lines, award, ribbon, bravo text and buttons.
    /// </summary>
    public float m_ComponentsBlendTime;
    public Vector2 m_initPosition;
    /// <summary>
    /// Speeds passed to each reward's startCounter, which reports back through its out parameter
    /// how long the count takes; the time speed drives both the completion time line and the
    /// time-left bonus line.
    /// </summary>
    public float m_LevelScoreCounterSpeed;
    public float m_TimeBonusCounterSpeed;
    public float m_ResBonusCounterSpeed;
    public float m_TotalScoreCounterSpeed;
    public float m_TotalFundsCounterSpeed;
    /// <summary>
    /// Index 0 is used for a silver time and index 1 for a plain completion; the gold and frenzy
    /// branches in setUpLayout assign no sprite here.
    /// </summary>
    public Sprite[] m_Awards;
    /// <summary>
    /// The reward effect is instantiated once per highlighted element; the line effect once per
    /// reward line in setUpLayout.
    /// </summary>
    public Object m_SummaryRewardEffectPrefab;
    public Object m_SummaryLineEffectPrefab;

    /// <summary>
    /// Score parts are written in setUp and later only read by setUpLayout and the animations.
    /// </summary>
    private int m_TotalScore = 0;
    private int m_LevelScore = 0;
    /// <summary>
    /// Compared with the current level ID in setUp; a match unlocks level x01 instead of the
    /// level's configured next level.
    /// </summary>
    private string m_LastLevelID = "e09";
    private int m_ResourceLeftBonus = 0;
    private int m_TimeLeftBonus = 0;
    /// <summary>
    /// Villa funds before this summary's payout; the funds line counts up from here to the new
    /// amount.
    /// </summary>
    private int m_LastVillaMoneyAmount = 0;
    private bool m_IsFullyShown = false;
    private bool m_IsShowing = false;

    /// <summary>
    /// Six lines cached in Start by child name, in display order: completion time, level score,
    /// time-left bonus, resource bonus, total score, funds.
    /// </summary>
    private SummaryReward[] m_Rewards;

    /// <summary>
    /// Index of the first reward line whose count has not finished; instantShow resumes from here.
    /// </summary>
    private int m_CurrentReward = 0;
    private bool m_IsTitleShown = false;
    private bool m_AreButtonShown = false;

    /// <summary>
    /// Seconds of play, one less than GameWorld's game time and never below zero.
    /// </summary>
    private float m_CompletionTime = 0;
    /// <summary>
    /// Both medal flags are forced to true during a coin or animal frenzy.
    /// </summary>
    private bool m_IsSilverTime = false;
    private bool m_IsGoldTime = false;
    private bool m_IsBonusCompleted = false;
    private float m_TimeLeft = 0;

    [SerializeField]
    private int m_AnimalFrenzyPlantBonusScore;
    /// <summary>
    /// When the level ID is "e09", this flag replaces the bonus design goal result in setUp.
    /// </summary>
    public bool E09HackBDG = false;

    public bool IsFullyShown { get { return m_IsFullyShown; } }
    public bool IsShowing { get { return m_IsShowing; } }

    /// <summary>
    /// Hides every renderer and collider first so nothing is visible before show runs, then caches
    /// the reward lines and resets all progress flags. FindChild returns null for a missing child,
    /// so each of the six named children must exist or the GetComponent call throws.
    /// </summary>
    void Start()
    {
        hideComponents();
        m_Rewards = new SummaryReward[6];
        m_Rewards[0] = gameObject.transform.FindChild("summaryTime").GetComponent<SummaryReward>();
        m_Rewards[1] = gameObject.transform.FindChild("summaryReward1").GetComponent<SummaryReward>();
        m_Rewards[2] = gameObject.transform.FindChild("summaryReward2").GetComponent<SummaryReward>();
        m_Rewards[3] = gameObject.transform.FindChild("summaryReward3").GetComponent<SummaryReward>();
        m_Rewards[4] = gameObject.transform.FindChild("summaryRewardTotal").GetComponent<SummaryReward>();
        m_Rewards[5] = gameObject.transform.FindChild("summaryRewardFunds").GetComponent<SummaryReward>();

        m_IsTitleShown = false;
        m_AreButtonShown = false;

        m_TotalScore = 0;
        m_ResourceLeftBonus = 0;
        m_TimeLeftBonus = 0;

        m_IsShowing = false;
        m_IsFullyShown = false;

        m_CompletionTime = 0;
        m_IsSilverTime = false;
        m_IsGoldTime = false;
        m_IsBonusCompleted = false;
        m_TimeLeft = 0;
    }

    void Update()
    {
        // Any mouse release, any active touch or Escape during the animation skips to the end.
        // StopCoroutine with a string only stops a coroutine started through the string overload
        // of StartCoroutine, so show has to be started by name for the skip to halt it.
        if(m_IsShowing && (Input.GetMouseButtonUp(0) || Input.touchCount > 0 
            || Input.GetKeyUp(KeyCode.Escape)))
        {
            StopCoroutine("show");
            instantShow();
        }
        
    }

    /**
     * Set up all object datas
     */
    private void setUp()
    {
        // Works out every score part and writes completion data into the in-memory profile; saving
        // happens afterwards in prepareAndSaveSummary. AnimalFrenzyBonusIndicator runs first, so
        // any frenzy plant score is granted before ScoreNumber is read below.
        LevelManager.LevelData levelSettings = Singleton<LevelManager>.Instance.CurrentLevel;
        ResourceManager resManager = Singleton<ResourceManager>.Instance;
        AnimalFrenzyBonusIndicator();
        // Time bonus properties
        float goldMedalBonusPct = levelSettings.RewardGold;
        // Medal bonuses are fractions of the base score rounded up, while the bonus-goal reward is
        // a flat amount.
        float silverMedalBonusPct = levelSettings.RewardSilver;
        int levelCompleteBonus = levelSettings.RewardBonus;

        // Level score
        // We create a secondary variable to not to messup with the value on other parts of the game
        int levelTotalScore = (int)GameWorld.Instance.ScoreNumber;
        // Both medal bonuses are taken from this unchanged base, so the gold bonus does not
        // compound on the silver one.
        int initialScore = levelTotalScore;

        // Calculation of time elapsed and state
        m_CompletionTime = GameWorld.Instance.GameTime - 1;
        // GameTime minus one second is clamped here, so a very short run records 0 rather than a
        // negative time.
        if (m_CompletionTime < 0)
        {
            m_CompletionTime = 0;
        }
        // The clock's final state decides the medals; the frenzy branch below can still raise
        // them.
        Clock levelClock = IngameMenu.Instance.Clock;

        m_IsGoldTime = levelClock.LevelTimeState == Clock.ELevelTimeState.Gold;
        // Silver is any state whose enum value is at or above Silver, so a gold state also counts
        // as silver and earns both bonuses.
        m_IsSilverTime = (int)levelClock.LevelTimeState >= (int)Clock.ELevelTimeState.Silver;

        

        // Analise bonus design goals
        m_IsBonusCompleted = BonusDesignGoals.CurrentResult() == BonusResult.Complete;
        // For level e09 the serialized E09HackBDG flag decides bonus-goal completion instead of
        // BonusDesignGoals.
        if (Singleton<LevelManager>.Instance.LevelID == "e09")
        {
            m_IsBonusCompleted = E09HackBDG;
        }
        
        // Time Left
        m_TimeLeft = GameWorld.Instance.TimeLeft;
        
        // Bonus calculations
        if(GameWorld.Instance.CoinFrenzy || GameWorld.Instance.AnimalFrenzy)
        {
            // In a coin or animal frenzy both medals are granted for the save and the award
            // display, but no medal or bonus-goal score is added.
            m_IsSilverTime = true;
            m_IsGoldTime = true;
        }
        else
        {
            // Example: base 1000, silver 0.1, gold 0.2 and bonus 500 give 1000 + 100 + 200 + 500 =
            // 1800 on a gold run with the goals done.
            if (m_IsSilverTime)
            {
                // Completion bonus
                levelTotalScore += Mathf.CeilToInt(silverMedalBonusPct * initialScore);

                if (m_IsGoldTime)
                {
                    levelTotalScore += Mathf.CeilToInt(goldMedalBonusPct * initialScore);
                }
            }

            if (m_IsBonusCompleted)
            {
                levelTotalScore += levelCompleteBonus;
            }
        }
		
        // The displayed level score is captured before the bonuses below; cash enters the total
        // once, inside resourceLeftBonus.
        m_LevelScore = levelTotalScore;        
        

        // Time left
        int timeLeftBonus = Mathf.FloorToInt(m_TimeLeft) * m_TimeBonus;
        // Only whole seconds count: 12.7 s left at 10 points each gives 120, and expert mode adds
        // another 60 seconds' worth, 600, for 720.
        if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.ExpertMode)
        {
            timeLeftBonus += 60 * m_TimeBonus;
        }
        // Clamped so a negative time left cannot take points off the total.
        if (timeLeftBonus < 0)
        {
            timeLeftBonus = 0;
        }        

        // Resource left
        int resourceLeftBonus = 0;
        // Sums every resource type whose index is below Cash, so it relies on Cash coming after
        // the regular resources in ResourceType.
        for (int res = 0; res < (int)ResourceType.Cash; res++)
        {
            resourceLeftBonus += resManager.GetResource((ResourceType)res);
        }
        // Example: 3 and 5 units with m_ResBonus 20 give 160; 40 cash then makes 200.
        resourceLeftBonus *= m_ResBonus;

        // Add Money Bonus
        resourceLeftBonus += resManager.GetResource(ResourceType.Cash);

        if (resourceLeftBonus < 0)
        {
            resourceLeftBonus = 0;
        }
        
        // Continuing the example, 1800 + 720 + 200 = 2720 is the total shown and compared with the
        // stored best score.
        levelTotalScore += timeLeftBonus + resourceLeftBonus;

        // Save this values for display
        m_TimeLeftBonus = timeLeftBonus;
        // Kept for setUpLayout and the counters; setUp itself writes no score into the profile.
        m_ResourceLeftBonus = resourceLeftBonus;
        m_TotalScore = levelTotalScore;

        // Save completion
        SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;

        // Ref data from saveData
        ProfileLevelData currLvlData = saveData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
        // Read from CurrentLevel again, just as levelSettings was.
        LevelManager.LevelData levelData = Singleton<LevelManager>.Instance.CurrentLevel;
        
        // Snapshot taken before setUpLayout adds the score payout, so the funds line can count
        // from the old amount to the new one.
        m_LastVillaMoneyAmount = saveData.VillaMoneyAmount;

        // Check special level completion trophy
        if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "Special" && !Singleton<LevelManager>.Instance.LevelID.StartsWith("x") )
        {
            if (!currLvlData.LevelCompleted)
            {
                saveData.TrophyData.TrophySpecialLevelCount += 1;
                SocialManager socialManager = Singleton<SocialManager>.Instance;
                // On progressive platforms a percentage of the gold-tier target is reported every
                // time, e.g. 3 of 5 reports 60; otherwise 100 is reported only at the final tier.
                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    float currentSpecial = saveData.TrophyData.TrophySpecialLevelCount;
                    float totalSpecial = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealSpecials").TrophyForGold;
                    // Clamped to 0–100, so counts past the target still report 100.
                    float percentage = Mathf.Clamp(currentSpecial / totalSpecial * 100f, 0f, 100f);
                    socialManager.ReportAchievement("trophyRealSpecials", percentage, true);
                }
                // Tiers match exact counts, so each tier unlocks once, when the counter passes
                // through that value.
                switch (saveData.TrophyData.TrophySpecialLevelCount)
                {
                    case 1:
                        saveData.UnlockTrophy("trophyRealSpecials", 1);
                        break;
                    case 3:
                        saveData.UnlockTrophy("trophyRealSpecials", 2);
                        break;
                    case 5:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        { 
                            socialManager.ReportAchievement("trophyRealSpecials", 100d, true);
                        }
                        saveData.UnlockTrophy("trophyRealSpecials", 3);
                        break;
                }
            }
        }

        // Set completion to true
        currLvlData.LevelCompleted = true;

        // Set time played for the current level
        SetCompletedDifficultyInfo(saveData, currLvlData, m_CompletionTime, false, false);
        // Marks the coin icon when every trophy coin in the level was collected.
        SetLevelInfoIconCompletion(currLvlData);
       
        // Stored on save next level to go to
        string nextLevelSaveName = levelData.Next;

		// In survey version unlock b05 but keep the current level as the next one
        if (BuildConfig.SURVEY && nextLevelSaveName.StartsWith ("b05"))
        {
            // In the survey build, b05 is unlocked directly while nextLevelSaveName falls back to
            // the current level, so the unlock and selection below point at the level just played.
            ProfileLevelData data = saveData.GetLevelData (nextLevelSaveName);
            data.LevelUnlocked = true;
            data.LevelJustUnlocked = true;
            nextLevelSaveName = Singleton<LevelManager>.Instance.LevelID;
        }

        // Turn the end level bonus chapter icon if we are completing the last level
        if (Singleton<LevelManager>.Instance.LevelID == m_LastLevelID)
        {
            // Finishing the level named by m_LastLevelID unlocks x01 and, unlike the else branch,
            // sets no just-unlocked flag.
            saveData.GetLevelData("x01").LevelUnlocked = true;
        }
        else
        {
            ProfileLevelData nextLevelData = saveData.GetLevelData(nextLevelSaveName);
            nextLevelData.LevelUnlocked = true;
            nextLevelData.LevelJustUnlocked = true;
        }

        // Mark next level as selected
        if(levelData.SpecialValue != "Special")
        {
            // Special levels leave the selected level where it was.
            saveData.SelectedLevel = nextLevelSaveName;
        }

        // Store levelBest time
        if (m_CompletionTime < currLvlData.BestCompletionTime)
        {
            // Keeps the lowest completion time across runs of this level.
            currLvlData.BestCompletionTime = m_CompletionTime;
        }

        // Achievements
        // Silver & Bronze Time Medal
        if (m_IsSilverTime)
        {
            // Called again for each medal after the base call above. Each call only raises flags
            // and lowers best times, so repeating the mode's best-time check changes nothing more,
            // and the expert trophy is counted once.
            SetCompletedDifficultyInfo(saveData, currLvlData, m_CompletionTime, false, true);
        }

        // Gold Time Medal
        if (m_IsGoldTime)
        {
            SetCompletedDifficultyInfo(saveData, currLvlData, m_CompletionTime, true, true);
        }

        // Silver Reward Earned
        if (m_IsSilverTime && !currLvlData.SilverRewardEarned)
        {
            // Reward flags are set once per level; the gold and bonus trophies below depend on
            // that first-time change.
            currLvlData.SilverRewardEarned = true;
        }

        // Gold Reward Earned
        if (m_IsGoldTime && !currLvlData.GoldRewardEarned)
        {
            currLvlData.GoldRewardEarned = true;

            // Regular trophy
            if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
            {
                // Same counter-and-tier pattern as the special-level trophy, with tiers at 5, 25
                // and 50 gold times.
                saveData.TrophyData.TrophyGoldCount += 1;
                SocialManager socialManager = Singleton<SocialManager>.Instance;
                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    float currentGold = saveData.TrophyData.TrophyGoldCount;
                    float totalGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealGoldTimes").TrophyForGold;
                    float percentage = Mathf.Clamp(currentGold / totalGold * 100f, 0f, 100f);
                    socialManager.ReportAchievement("trophyRealGoldTimes", percentage, true);
                }

                switch (saveData.TrophyData.TrophyGoldCount)
                {
                    case 5:
                        saveData.UnlockTrophy("trophyRealGoldTimes", 1);
                        break;
                    case 25:
                        saveData.UnlockTrophy("trophyRealGoldTimes", 2);
                        break;
                    case 50:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            socialManager.ReportAchievement("trophyRealGoldTimes", 100d, true);
                        }
                        saveData.UnlockTrophy("trophyRealGoldTimes", 3);
                        break;
                }
            }
            else // CEMenu trophy
            {
                saveData.TrophyData.TrophyCEGoldCount += 1;
                // Compares with >= rather than an exact count, so every CE gold time from the
                // tenth on repeats the unlock and the report.
                if (saveData.TrophyData.TrophyCEGoldCount >= 10)
                {
                    saveData.UnlockTrophy("trophyCEGoldTimes", 3);
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyCEGoldTimes", 100d, true);
                }
            }
        }

        // Bonus Reward Earned
        if (m_IsBonusCompleted && !currLvlData.BonusRewardEarned)
        {
            currLvlData.BonusRewardEarned = true;
            // Regular Trophy
            if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
            {
                // Tiers at 5, 20 and 41 bonus-goal completions on regular levels.
                saveData.TrophyData.TrophyBonusCount += 1;
                SocialManager socialManager = Singleton<SocialManager>.Instance;
                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    float currentBonus = saveData.TrophyData.TrophyBonusCount;
                    float totalBonus = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBonusDesign").TrophyForGold;
                    float percentage = Mathf.Clamp(currentBonus / totalBonus * 100f, 0f, 100f);
                    socialManager.ReportAchievement("trophyRealBonusDesign", percentage, true);
                }
                switch (saveData.TrophyData.TrophyBonusCount)
                {
                    case 5:
                        saveData.UnlockTrophy("trophyRealBonusDesign", 1);
                        break;
                    case 20:
                        saveData.UnlockTrophy("trophyRealBonusDesign", 2);
                        break;
                    case 41:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            socialManager.ReportAchievement("trophyRealBonusDesign", 100d, true);
                        }
                        saveData.UnlockTrophy("trophyRealBonusDesign", 3);
                        break;
                }
            }
            else // CEMenu trophy
            {
                saveData.TrophyData.TrophyCEBonusCount += 1;
                // The CE bonus trophy fires only when the count is exactly 7.
                if (saveData.TrophyData.TrophyCEBonusCount == 7)
                {
                    saveData.UnlockTrophy("trophyCEBonusDesign", 3);
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyCEBonusDesign", 100d, true);
                }
            }
        }
    }

    /// <summary>
    /// Records best time and medal flags for the profile's difficulty mode. Higher modes also set
    /// the lower modes' flags, so an expert gold also marks timed gold, silver and bronze. Flags
    /// are only ever set to true and times only ever lowered.
    /// </summary>
    private void SetCompletedDifficultyInfo(SaveData profileData, ProfileLevelData levelData, float time, bool isGoldTime, bool isSilverTime)
    {
        // Captured before the switch so the expert trophy counter rises only on the call where
        // IsSilverEarnedOnExpert turns from false to true; later calls in the same setUp find it
        // already set.
        bool unlockSilverinExpert = !levelData.IsSilverEarnedOnExpert;
        
        switch (profileData.DifficultyMode)
        {
            case (int)SaveManager.DifficultyModes.ExpertMode:
                // A stored best time is replaced only when it is larger than this run's time.
                if (levelData.ExpertBestTime > time)
                {
                    levelData.ExpertBestTime = time;                   
                }
                if (isGoldTime)
                {
                    levelData.IsGoldEarnedOnExpert = true;
                    levelData.IsSilverEarnedOnExpert = true;
                    levelData.IsGoldEarnedOnTimed = true;
                    levelData.IsSilverEarnedOnTimed = true;
                    levelData.IsBronzeEarnedOnTimed = true;                    
                }
                else if (isSilverTime)
                {
                    levelData.IsSilverEarnedOnExpert = true;
                    levelData.IsSilverEarnedOnTimed = true;
                    levelData.IsBronzeEarnedOnTimed = true;                   
                }
                break;
            // In timed mode any completion earns at least bronze.
            case (int)SaveManager.DifficultyModes.TimedMode:
                if (levelData.TimedBestTime > time)
                {
                    levelData.TimedBestTime = time;
                }
                if (isGoldTime)
                {
                    levelData.IsGoldEarnedOnTimed = true;
                    levelData.IsSilverEarnedOnTimed = true;
                    levelData.IsBronzeEarnedOnTimed = true;
                }
                else if (isSilverTime)
                {
                    levelData.IsSilverEarnedOnTimed = true;
                    levelData.IsBronzeEarnedOnTimed = true;
                }
                else
                {
                    levelData.IsBronzeEarnedOnTimed = true;
                }
                break;
            case (int)SaveManager.DifficultyModes.RelaxedMode:
                // Relaxed mode grants its single flag on any completion, whatever medal arguments
                // are passed.
                levelData.IsGoldEarnedOnRelaxed = true;
                if (levelData.RelaxedBestTime > time)
                {
                    levelData.RelaxedBestTime = time;
                }
                break;
        }

        // Expert trophy with tiers at 10, 25 and 50 levels that have expert silver, reported the
        // same way as the other trophies.
        if (levelData.IsSilverEarnedOnExpert && unlockSilverinExpert)
        {
            // Reads the profile from SaveManager rather than the profileData parameter; setUp
            // passes that same profile.
            SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
            saveData.TrophyData.TrophyExpertDiffCount += 1;
            SocialManager socialManager = Singleton<SocialManager>.Instance;
            if (Singleton<SocialManager>.Instance.IsProgressive)
            {
                float currentExpert = saveData.TrophyData.TrophyExpertDiffCount;
                float totalExpert = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealExpertDiff").TrophyForGold;
                float percentage = Mathf.Clamp(currentExpert / totalExpert * 100f, 0f, 100f);
                socialManager.ReportAchievement("trophyRealExpertDiff", percentage, true);
            }
            switch (saveData.TrophyData.TrophyExpertDiffCount)
            {
                case 10:
                    saveData.UnlockTrophy("trophyRealExpertDiff", 1);
                    break;
                case 25:
                    saveData.UnlockTrophy("trophyRealExpertDiff", 2);
                    break;
                case 50:
                    if (!Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        socialManager.ReportAchievement("trophyRealExpertDiff", 100d, true);
                    }
                    saveData.UnlockTrophy("trophyRealExpertDiff", 3);
                    break;
            }
        }
    }

    private void SetLevelInfoIconCompletion(ProfileLevelData data)
    {
        // Compares with <=, so a level with no trophy coins counts as complete.
        if (GameWorld.Instance.TrophyAllCoinsCount <= GameWorld.Instance.TrophyCoinsCollected)
        {
            data.HasCompletedCoins = true;
        }
    }

    /**
     * Set up internal layout
     */
    private void setUpLayout()
    {
        // Sets texts from LangManager keys, pays funds and stores the best score, wires the
        // buttons, and gives the six reward lines their final values. It reads the fields written
        // by setUp, so it must run after it.
        LangManager langManager = Singleton<LangManager>.Instance;
        LevelManager.LevelData levelData = Singleton<LevelManager>.Instance.CurrentLevel;

        // Reward awards
        Transform awards = gameObject.transform.FindChild("summaryAward");
        Transform awardText = gameObject.transform.FindChild("summaryTypeText");

        // Frenzy runs and gold runs show the gold text and keep whatever sprite the award renderer
        // already has; silver and plain completion swap in a sprite from m_Awards.
        if (GameWorld.Instance.CoinFrenzy || GameWorld.Instance.AnimalFrenzy)
        {
            awardText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryGoldTime");
        }
        else if (m_IsGoldTime)
        {
            awardText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryGoldTime");
        }
        else if (m_IsSilverTime)
        {
            awards.GetComponent<SpriteRenderer>().sprite = m_Awards[0];
            awardText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summarySilverTime");
        }
        else
        {
            awards.GetComponent<SpriteRenderer>().sprite = m_Awards[1];
            awardText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryChapterCompleted");
        }

        // Store information
        SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
        ProfileLevelData currLvlData = saveData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);

        // Score high score
        int currentScore = currLvlData.BestLevelScore;

        // Score text
        Transform scoreText = gameObject.transform.FindChild("summaryBravoText");
        
        //Fail By Mole.
        if (!currLvlData.HasCompletedMole)
        {
            // Runs whenever the level data does not have HasCompletedMole set, unlocking the top
            // tier and reporting 100.
            saveData.UnlockTrophy("trophyRealChalFailMole", 3);
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChalFailMole", 100d, true);
        }

        // Beated the initial game score
        if (m_TotalScore > levelData.DevScore && m_IsGoldTime)
        {
            scoreText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryDevScoreBeaten");
            if (currentScore < m_TotalScore)
            {
                // Funds are a tenth of the improvement, rounded up: best 1000 and total 1805 give
                // 80.5, so 81. Only an improvement pays, so a replay with a lower score earns
                // nothing.
                saveData.VillaMoneyAmount += Mathf.CeilToInt((m_TotalScore - currentScore) / 10.0f);
                currLvlData.BestLevelScore = m_TotalScore;
            }

            if (!currLvlData.DevScoreBeaten)
            {
                currLvlData.DevScoreBeaten = true;

                // Regular trophy
                if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
                {
                    saveData.TrophyData.TrophyDevRecordCount += 1;
                    SocialManager socialManager = Singleton<SocialManager>.Instance;

                    if (Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        float currentDev = saveData.TrophyData.TrophyDevRecordCount;
                        float totalDev = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealDevScore").TrophyForGold;
                        float percentage = Mathf.Clamp(currentDev / totalDev * 100f, 0f, 100f);
                        socialManager.ReportAchievement("trophyRealDevScore", percentage, true);
                    }
                    // After the progressive percentage, a value of 1 is also reported on every
                    // first dev-score beat of a regular level.
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyRealDevScore", 1d, true);

                    // Tiers at 1, 25 and 50 dev scores beaten.
                    switch (saveData.TrophyData.TrophyDevRecordCount)
                    {
                        case 1:
                            saveData.UnlockTrophy("trophyRealDevScore", 1);
                            break;
                        case 25:
                            saveData.UnlockTrophy("trophyRealDevScore", 2);
                            break;
                        case 50:
                            if (!Singleton<SocialManager>.Instance.IsProgressive)
                            {
                                socialManager.ReportAchievement("trophyRealDevScore", 100d, true);
                            }
                            saveData.UnlockTrophy("trophyRealDevScore", 3);
                            break;
                    }
                }
                else // CEMenu trophy
                {
                    saveData.TrophyData.TrophyCEDevRecordCount += 1;
                    if (saveData.TrophyData.TrophyCEDevRecordCount == 10)
                    {
                        saveData.UnlockTrophy("trophyCEDevScore", 3);
                        Singleton<SocialManager>.Instance.ReportAchievement("trophyCEDevScore", 100d, true);
                    }
                }
            }
        }
        else if (currentScore < m_TotalScore)
        {
            // A stored best of 0 counts as a first completion and gets the well-done text instead
            // of the best-score text.
            if (currentScore != 0)
            {
                scoreText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryBestScore");
            }
            else
            {
                scoreText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryWellDone");
            }
            saveData.VillaMoneyAmount += Mathf.CeilToInt((m_TotalScore - currentScore) / 10.0f);
            currLvlData.BestLevelScore = m_TotalScore;

            
        }
        else
        {
            scoreText.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryWellDone");
        }

        // Load and set all others texts
        foreach (Transform buttonTransform in gameObject.transform)
        {
            string buttonName = buttonTransform.name;
            switch(buttonName)
            {
                case "summarySuccessText":
                    // The failure wording is used only for an animal frenzy lost to wolves; the
                    // summary still runs the full completion path.
                    if (GameWorld.Instance.AnimalFrenzy && GameWorld.Instance.FailedByWolfes)
                    {
                        buttonTransform.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summaryAnimalFrenzyFailed");
                    }
                    else
                    {
                        buttonTransform.GetComponent<TMPro.TextMeshPro>().text = langManager.GetText("summarySuccess");
                    }
                    break;
                case "summaryContinueButton":
                    buttonTransform.GetComponentInChildren<TMPro.TextMeshPro>().text = langManager.GetText("summaryButtonContinue");
                    // Handlers are added with +=, one for each call of setUpLayout.
                    buttonTransform.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior o)
                    {
                        continueAction();
                        return;
                    };
                    break;
                case "summaryRestartButton":
                    buttonTransform.GetComponentInChildren<TMPro.TextMeshPro>().text = langManager.GetText("summaryButtonReplay");
                    buttonTransform.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior o)
                    {
                        restartAction();
                        return;
                    };
                    break;
            }
        }

        // Time reward
        m_Rewards[0].IsTime = true;
        // Reward indices match the order fixed in Start and the order in which show animates them.
        m_Rewards[0].FinalValue = m_CompletionTime;
        m_Rewards[0].RewardText = langManager.GetText("summaryLevelTime");
        
        // Level score reward
        m_Rewards[1].FinalValue = m_LevelScore;
        m_Rewards[1].RewardText = langManager.GetText("summaryReward1");

        // Time reward
        m_Rewards[2].FinalValue = m_TimeLeftBonus;
        m_Rewards[2].RewardText = langManager.GetText("summaryReward2");

        // Resource reward
        m_Rewards[3].FinalValue = m_ResourceLeftBonus;
        m_Rewards[3].RewardText = langManager.GetText("summaryReward3");

        m_Rewards[4].FinalValue = m_TotalScore;
        m_Rewards[4].RewardText = langManager.GetText("summaryTotalScore");

        // Funds show the new total after the payout above, and show uses m_LastVillaMoneyAmount as
        // the counting start.
        m_Rewards[5].FinalValue = Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount;
        m_Rewards[5].RewardText = langManager.GetText("summaryTotalFunds");

        foreach (SummaryReward reward in m_Rewards)
        {
            // Each line gets its own particle system from the line prefab; the cast needs the
            // prefab to be a GameObject with a ParticleSystem.
            reward.SummaryLineEffect = (Object.Instantiate(m_SummaryLineEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        }
    }

    /**
     * Prepare all data like level completion save and show info
     */
    public void prepareAndSaveSummary()
    {
        // Manage summary screen information
        setUp();

        // Show it in the interface
        setUpLayout();

        // Save profile data
        Singleton<SaveManager>.Instance.SaveProfile();        
    }

    /// <summary>
    /// Reveals the summary step by step. Each counter reports its length through the out parameter,
    /// and the coroutine waits exactly that long before finalizing the line. m_CurrentReward moves
    /// forward after each onCounterEnd, so instantShow picks up only the lines that are not done.
    /// </summary>
    public IEnumerator show()
    {        
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform);

        float time = 0f;

        m_IsShowing = true;

        m_CurrentReward = 0;

        // Show the summary menu
        gameObject.GetComponent<Renderer>().enabled = true;
        // The whole panel fades in from zero opacity, and the yield waits for it to finish before
        // the title appears.
        Utils.LeanFadeFrom(gameObject, 0, m_SummaryBlendTime, 0, false, true, LeanTweenType.linear);
        yield return new WaitForSeconds(m_SummaryBlendTime);

        // Show title
        showTitle();
        yield return new WaitForSeconds(m_SummaryBlendTime);

        // First reward
        blendSummaryReward(m_Rewards[0]);
        m_Rewards[0].startCounter(0, m_CompletionTime, true, m_TimeBonusCounterSpeed, out time);
        yield return new WaitForSeconds(time);
        m_Rewards[0].onCounterEnd();
        // The awards step sits between the time line and the score lines, which is why instantShow
        // shows awards only when m_CurrentReward is still 0.
        m_CurrentReward = 1;

        // Show awards
        showAwards();
        yield return new WaitForSeconds(m_SummaryBlendTime);

        // First reward
        blendSummaryReward(m_Rewards[1]);
        m_Rewards[1].startCounter(0, m_LevelScore, false, m_LevelScoreCounterSpeed, out time);
        yield return new WaitForSeconds(time);
        m_Rewards[1].onCounterEnd();
        m_CurrentReward = 2;

        // Second reward
        blendSummaryReward(m_Rewards[2]);
        m_Rewards[2].startCounter(0, m_TimeLeftBonus, false, m_TimeBonusCounterSpeed, out time);
        yield return new WaitForSeconds(time);
        m_Rewards[2].onCounterEnd();
        m_CurrentReward = 3;

        // Third reward
        blendSummaryReward(m_Rewards[3]);
        m_Rewards[3].startCounter(0, m_ResourceLeftBonus, false, m_ResBonusCounterSpeed, out time);
        yield return new WaitForSeconds(time);
        m_Rewards[3].onCounterEnd();
        m_CurrentReward = 4;

        blendSummaryReward(m_Rewards[4]);
        m_Rewards[4].startCounter(0, m_TotalScore, false, m_TotalScoreCounterSpeed, out time);
        yield return new WaitForSeconds(time);
        m_Rewards[4].onCounterEnd();
        m_CurrentReward = 5;
        // Bravo text appears once the total has counted, when m_CurrentReward becomes 5;
        // instantShow shows it for any index up to 4.
        showBravoText(); // show earned money

        // Funds earned / received
        blendSummaryReward(m_Rewards[5]);
        // Counts from the funds snapshot taken in setUp to the amount after setUpLayout's payout,
        // so only the earned part animates.
        m_Rewards[5].startCounter(m_LastVillaMoneyAmount, Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount, false, m_TotalFundsCounterSpeed, out time);
        yield return new WaitForSeconds(time);
        m_Rewards[5].onCounterEnd();

        // Remove the audio when all the values are inserted
        stopCountAudio();
        // Show buttons
        showButtons();
        // Finishing animation cycle
        m_IsShowing = false;
        // Clearing m_IsShowing makes Update stop listening for skip input.
        m_IsFullyShown = true;
        // Notify ingame menu a summary wa shown
        IngameMenu.Instance.SummaryFinished = true;
    }

    /**
     * Instantaneous show
     */
    private void instantShow()
    {
        // Skip path: it finishes every line from m_CurrentReward on, then any title, awards, bravo
        // text and buttons that show had not reached. It returns at once when already complete, so
        // clicks after the end do nothing.
        if(m_IsFullyShown) { return; }

        stopCountAudio();

        // Set back the opacity of the button
        Utils.SetOpacity(gameObject, 1f, true);

        // Remaining rewards
        for (int k = m_CurrentReward; k < 6; ++k)
        {
            // Lines that report not Started get their renderers enabled and faded in before being
            // completed.
            if (!m_Rewards[k].Started)
            {
                Renderer[] components = m_Rewards[k].GetComponentsInChildren<Renderer>();
                Utils.LeanFadeFrom(m_Rewards[k].gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
                foreach (Renderer comp in components)
                {
                    comp.enabled = true;
                }
            }

            m_Rewards[k].instantShow();
        }

        // Show title
        if (!m_IsTitleShown)
        {
            showTitle(true);
        }

        // Awards are shown by show right after reward 0 ends, so only an index of 0 means they are
        // still hidden.
        if (m_CurrentReward == 0)
        {
            // Show awards
            showAwards();
        }

        if(m_CurrentReward <= 4)
        {
            showBravoText();
        }

        // Show buttons
        if (!m_AreButtonShown) 
        {
            showButtons();
        }

        // Finishing animation cycle
        m_IsShowing = false;
        m_IsFullyShown = true;

        // Notify ingame menu a summary wa shown
        IngameMenu.Instance.SummaryFinished = true;
    }

    /**
     * Show title of the summary screen
     */
    private void showTitle(bool skip = false)
    {
        // The title fades over a fixed 0.2 seconds rather than a configured time, with a sound and
        // a reward effect at its position.
        Transform title = gameObject.transform.FindChild("summarySuccessText");
        title.GetComponent<Renderer>().enabled = true;
        Utils.LeanFadeFrom(title.gameObject, 0, 0.2f, 0, true, true, LeanTweenType.linear);
        Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", title); 
        PlayRewardEffect(title.transform.position);
        m_IsTitleShown = true;
    }

    /**
     * Show award of the summary screen
     */
    private void showAwards()
    {
        Transform awards = gameObject.transform.FindChild("summaryAward");
        Transform awardsRibbon = gameObject.transform.FindChild("summaryRibbon");
        Transform awardText = gameObject.transform.FindChild("summaryTypeText");

        awards.GetComponent<Renderer>().enabled = true;
        awardText.GetComponent<Renderer>().enabled = true;

        Utils.LeanFadeFrom(awards.gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
        Utils.LeanFadeFrom(awardText.gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
        PlayRewardEffect(awards.position);
        PlayRewardEffect(awardText.position);

        // The ribbon appears only when the bonus design goals count as completed, including the
        // e09 override.
        if (m_IsBonusCompleted)
        {
            awardsRibbon.GetComponent<Renderer>().enabled = true;
            Utils.LeanFadeFrom(awardsRibbon.gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
            PlayRewardEffect(awardsRibbon.position);
        }

        Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", awardText);
    }

    /**
     * Show bravo text of the summary screen
     */
    private void showBravoText()
    {
        Transform bravoText = gameObject.transform.FindChild("summaryBravoText");
        bravoText.GetComponent<Renderer>().enabled = true;
        Utils.LeanFadeFrom(bravoText.gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
        Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", bravoText); 
        PlayRewardEffect(bravoText.position);            
    }

    /**
     * Show buttons of the summary screen
     */
    private void showButtons()
    {
        // Relies on child names: any name containing Ornament is faded in, and any containing
        // Button also gets its child renderer and collider enabled so it can be clicked again
        // after hideComponents.
        foreach (Transform button in gameObject.transform)
        {
            if (button.name.Contains("Ornament"))
            {                
                button.GetComponent<Renderer>().enabled = true;               
                Utils.LeanFadeFrom(button.gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
            }

            else if (button.name.Contains("Button"))
            {
                button.GetComponent<Renderer>().enabled = true;
                button.GetComponentInChildren<MeshRenderer>().GetComponent<Renderer>().enabled = true;
                button.GetComponentInChildren<PolygonCollider2D>().enabled = true;
                Utils.LeanFadeFrom(button.gameObject, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
            }
        }
        m_AreButtonShown = true;
    }

    /**
     * Blend summary reward in
     */
    private void blendSummaryReward(SummaryReward reward)
    {
        GameObject target = reward.gameObject;
        // The root renderer is enabled first, then every renderer in the hierarchy, which includes
        // the root again, before the group fades in.
        target.GetComponent<Renderer>().enabled = true;
        Renderer[] comps = target.GetComponentsInChildren<Renderer>();
        foreach (Renderer comp in comps)
        {
            comp.enabled = true;
        }
        Utils.LeanFadeFrom(target, 0, m_ComponentsBlendTime, 0, true, true, LeanTweenType.linear);
    }

    private void stopCountAudio()
    {
        // Stops the count sound only when it is playing; used both at the natural end and on skip.
        if (Singleton<AudioManager>.Instance.IsPlayingFX("gui_points_count"))
        {
            Singleton<AudioManager>.Instance.StopFX("gui_points_count");
        }        
    }

    private void continueAction()
    {
        continueActionInternal();
    }

    private void continueActionInternal()
    {
        hideComponents();
        // Restores normal time scale before leaving the scene.
        Time.timeScale = 1.0f;

        // Destinations in order of priority: a level cutscene, then the survey paywall for b04,
        // then the purchase paywall for b04 when the full game is not bought, then the villa, the
        // CE menu for x levels, or the main menu.
        string cutsceneToPlay = Singleton<CutsceneManager>.Instance.GetLevelCutscene(Application.loadedLevelName);
        if (!string.IsNullOrEmpty(cutsceneToPlay))
        {
            CutsceneMenu.PlayCutscene(cutsceneToPlay);
            return;
        }
        
		if (BuildConfig.SURVEY && Singleton<LevelManager>.Instance.LevelID == "b04")
		{
            LoadingMenu.LoadScene("paywallSurvey", "");
            return;
		}
        if (Singleton<LevelManager>.Instance.LevelID == "b04" && !Singleton<EvneNorManager>.Instance.IsFullgamePurchased)
        {
            Paywall.QuitAfterClick = false;
            Singleton<EvneNorManager>.Instance.PaywallRequestFromGame = true;
            LoadingMenu.LoadScene("paywall", "");
            return;
        }

        if (VillaMenu.IsGotoVilla())
        {
            LoadingMenu.LoadScene("villaMenu");
        }
        else if (Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
        {
            LoadingMenu.LoadScene("CEMenu");
        }
        else
        {
            LoadingMenu.LoadScene("menu");
        }
    }

    private void restartAction()
    {
        restartActionInternal();
    }

    private void restartActionInternal()
    {
        // Reloads by level ID, so the scene name must equal the ID.
        LoadingMenu.LoadScene(Singleton<LevelManager>.Instance.LevelID);
    }

    /**
     * Hide all objects including buttons
     */
    private void hideComponents()
    {
        // GetComponentsInChildren includes this object's own components, so the panel itself is
        // hidden too; disabling the colliders keeps hidden buttons from receiving clicks.
        Renderer[] components = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer comp in components)
        {
            comp.enabled = false;
        }

        PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach (PolygonCollider2D collider in colliders)
        {
            collider.enabled = false;
        }
    }

    private void PlayRewardEffect(Vector3 pos)
    {
        // A new effect is made on each call, and Utils.PlayEffect runs as a coroutine on this
        // component.
        ParticleSystem effect = (Object.Instantiate(m_SummaryRewardEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        effect.transform.position = pos;
        StartCoroutine(Utils.PlayEffect(effect));
    }

    public void AnimalFrenzyBonusIndicator()
    {
        // Acts only when an animal frenzy ended with no time left. Each plant with a frame above 0
        // earns score: frames 1 to 3 get half, floored so 25 becomes 12, and frame 4 and above get
        // the full m_AnimalFrenzyPlantBonusScore.
        if (GameWorld.Instance.AnimalFrenzy && GameWorld.Instance.TimeLeft <= 0)
        {
            Plant[] plants = FindObjectsOfType<Plant>();
            for (int i = 0; i < plants.Length; i++)
            {
                if (plants[i].FrameAssist.Frame > 0)
                {
                    // Six slots indexed by SpecialResourceType; only the Score slot is filled.
                    int[] specialBonus = { 0, 0, 0, 0, 0, 0 };
                    if (plants[i].FrameAssist.Frame < 4)
                    {
                        specialBonus[(int)SpecialResourceType.Score] = (int)Mathf.Floor(m_AnimalFrenzyPlantBonusScore / 2f);
                    }
                    else
                    {
                        specialBonus[(int)SpecialResourceType.Score] = m_AnimalFrenzyPlantBonusScore;
                    }
                    Singleton<ResourceManager>.Instance.AddSpecialResources(specialBonus, plants[i].gameObject);
                }
            }
            SaveData save = Singleton<SaveManager>.Instance.ProfileData;
            SocialManager socialManager = Singleton<SocialManager>.Instance;
            ProfileLevelData currentProfileData = Singleton<SaveManager>.Instance.ProfileData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);

            //Regular Trophy.
            if (!currentProfileData.TrophyAnimalFrenzySuccesOnLevel && !Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
            {
                currentProfileData.TrophyAnimalFrenzySuccesOnLevel = true;
                save.TrophyData.TrophyAnimalSucces += 1;
                switch (save.TrophyData.TrophyAnimalSucces)
                {
                    case 1:
                        save.UnlockTrophy("trophyRealAnimalFrenzy", 1);
                        break;
                    case 2:
                        save.UnlockTrophy("trophyRealAnimalFrenzy", 2);
                        break;
                    case 4:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimalFrenzy", 100d, true);
                        }
                        save.UnlockTrophy("trophyRealAnimalFrenzy", 3);

                        break;
                }
            }
            // Levels x03 and x09 each unlock their own garden trophy on every such frenzy success,
            // regardless of the per-level flag above.
            if (Singleton<LevelManager>.Instance.LevelID == "x03")
            {
                save.UnlockTrophy("trophyCEGardenProtectorA", 3);
                socialManager.ReportAchievement("trophyCEGardenProtectorA", 100d, true);
            }
            else if (Singleton<LevelManager>.Instance.LevelID == "x09")
            {
                save.UnlockTrophy("trophyCEGardenProtectorB", 3);
                socialManager.ReportAchievement("trophyCEGardenProtectorB", 100d, true);
            }
        }
    }
}
