/*
 * Runs a single level as a scene-wide singleton. Awake registers Instance, keeps the screen awake,
 * reads the profile difficulty and the level's SpecialValue to set the mode flags, and in relaxed
 * difficulty swaps traders for stands; Start then turns the level data into a time limit, music,
 * ambience and trophy coin totals. Nothing counts as played until GameEvent.LevelStarted calls
 * StartLevel, after which Update accumulates m_GameTime, feeds TimeLeft to the clock, and a
 * coroutine sorts obstacles and workbenches into per-resource lists. Spawners call the On...Spawn
 * and On...Killed pairs, whose counters decide caps, scared mode and restart-spawn events.
 * Finishing is two-step: OnLevelFinished only shows the finish button, and
 * OnLevelFinishedAfterDialoguePart marks the level finished, awards trophies and saves the
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Other objects reach this through the static Instance, which Awake fills and OnDestroy clears
/// only while it still points at this object.
/// </summary>
public class GameWorld : StateBehaviour
{
    // instance
    public static GameWorld Instance = null;
    /// <summary>
    /// These three view values are written by CalculateBounds at the end of Start, so code that
    /// reads them before then sees their initial values.
    /// </summary>
    public float m_CameraAspect;
    public float m_HalfWidht;
    public float m_HalfHeight;
    /// <summary>
    /// While true, Update returns before touching game time or the clock, so the countdown freezes
    /// during a tutorial.
    /// </summary>
    public bool TutorialOpen { get; set; }
    private IngameMenu m_IngameMenu;
    /// <summary>
    /// Filled by GetAllObjectsGroups and used there as the source for the per-resource obstacle
    /// lists.
    /// </summary>
    private Obstacle[] m_AllObstacles;
    public List<Obstacle> m_AllResources;
    /// <summary>
    /// The wood, tool, seed and rock lists are rebuilt by GetAllObjectsGroups a few frames after
    /// StartLevel; each holds obstacles that yield exactly one kind of resource, so an obstacle
    /// appears in at most one of them.
    /// </summary>
    public List<Obstacle> m_WoodResources;
    public List<Obstacle> m_ToolResources;
    public List<Obstacle> m_SeedResources;
    public List<Obstacle> m_RockResources;
    /// <summary>
    /// Replaced by GetAllObjectsGroups with every Plant that Resources.FindObjectsOfTypeAll
    /// returns, inactive ones included.
    /// </summary>
    public List<Plant> m_AllPlants;

    /// <summary>
    /// Built by GetAllObjectsGroups; a universal workbench can sit in several of the four
    /// per-resource lists at once, one entry per resource it offers.
    /// </summary>
    public List<WorkBench> m_AllWorkbenches;
    public List<WorkBench> m_ToolWorkbenches;
    public List<WorkBench> m_WoodWorkbenches;
    public List<WorkBench> m_RockWorkbenches;
    public List<WorkBench> m_SeedWorkbenches;

    /// <summary>
    /// Prefabs and offsets used only by CasualModeHack, which places one of these stands next to a
    /// timed trader and then removes the trader.
    /// </summary>
    [Header("Casual mode hack")]
    [SerializeField] private GameObject m_WoodStandPrefab;
    [SerializeField] private GameObject m_RockStandPrefab;
    [SerializeField] private GameObject m_SeedStandPrefab;
    [SerializeField] private GameObject m_ToolStandPrefab;
    [SerializeField] private Vector3 m_WoodStandOffset;
    [SerializeField] private Vector3 m_RockStandOffset;
    [SerializeField] private Vector3 m_SeedStandOffset;
    [SerializeField] private Vector3 m_ToolStandOffset;



    // Level Specific
    private float m_LevelTime;
    /// <summary>
    /// Both limits are in seconds, parsed from level data in Start; in modes where Start parses
    /// nothing they keep their default of zero.
    /// </summary>
    private float m_LevelExpertTime;
    /// <summary>
    /// Raised by addToScore and lowered by subtractFromScore, which floors it at zero; the display
    /// shows it truncated to an int.
    /// </summary>
    private float m_scoreNumber = 0;
    /// <summary>
    /// Seconds of play since StartLevel, built from Time.deltaTime, so it stops when Time.timeScale
    /// is zero as well as when BonusMenu.TimeHalt is set; Save and Load persist it.
    /// </summary>
    private float m_GameTime;
    /// <summary>
    /// Added to the level time by TimeLeft, so ModifyTime can grant or take away seconds without
    /// touching m_GameTime; persisted by Save and Load.
    /// </summary>
    private float m_TimeOffset;
    private bool m_bLevelStarted;
    private bool m_bLevelFinished = false;
    /// <summary>
    /// Set in relaxed difficulty by Awake and cleared again by Start for frenzy levels; when true,
    /// Update stops sending TimeLeft to the clock, though m_GameTime keeps counting.
    /// </summary>
    private bool m_IsTimeStopped = false;
    /// <summary>
    /// True from the first counted ghost until the ghost count drops back to zero; SetScaredMode is
    /// its only writer.
    /// </summary>
    private bool m_bScaredMode;
    private bool m_PiersPresent;
    private bool m_BurglarsPresent;
    private bool m_WaterTanksPresent;
    
    public bool IsLevelStarted
    {
        get { return m_bLevelStarted; }
    }

    public bool IsLevelFinished
    {
        get { return m_bLevelFinished; }
    }

    /// <summary>
    /// Write-only, so other objects can mark the level finished without a getter; IsLevelFinished
    /// is the read side.
    /// </summary>
    public bool SetLevelFinished
    {
        set { m_bLevelFinished = value; }
    }

    /// <summary>
    /// Write-only switch for m_IsTimeStopped, which decides whether Update refreshes the clock.
    /// </summary>
    public bool StopTime
    {
        set { m_IsTimeStopped = value; }
    }

    public bool IsScaredMode
    {
        get { return m_bScaredMode; }
    }

    public bool PiersPresent
    {
        get { return m_PiersPresent; }
        set { m_PiersPresent = value; }
    }

    public bool BurglarsPresent
    {
        get { return m_BurglarsPresent; }
        set { m_BurglarsPresent = value; }
    }

    /// <summary>
    /// Read-only; Awake sets it from whether any WaterTank exists in the scene.
    /// </summary>
    public bool WaterTanksPresent
    {
        get { return m_WaterTanksPresent; }
    }

    public float GameTime
    {
        get { return m_GameTime; }
    }

    public float ScoreNumber
    {
        get { return m_scoreNumber; }
    }

    public Demostand Demostand { get; set; }

    public DiverStand DiverStand { get; set; }

    /// <summary>
    /// Reset in Start and set only by CheckAnimalFrenzyEnd when no plant has a nonzero frame.
    /// </summary>
    public bool FailedByWolfes { get; private set; }

    /// <summary>
    /// Remaining seconds, floored at zero. Example: level time 300, offset 30, game time 100 gives
    /// 230; at game time 400 the raw value is -70 and the property returns 0.
    /// </summary>
    public float TimeLeft
    {
        get
        {
            float result = m_LevelTime + m_TimeOffset - m_GameTime;
            if (result < 0.0f)
                return 0.0f;
            return result;
        }
    }

    
    bool m_bExploraMode = false;
    /// <summary>
    /// Awake sets this for all four recognized SpecialValue modes, so it is true in every frenzy
    /// and ThiefMode level as well.
    /// </summary>
    public bool ExploraMode
    {
        get { return m_bExploraMode;  }
    }

    bool m_bThiefMode = false;
    public bool ThiefMode
    {
        get { return m_bThiefMode; }
    }

    bool m_bCoinFrenzy = false;
    public bool CoinFrenzy
    {
        get { return m_bCoinFrenzy; }
    }

    bool m_bAnimalFrenzy = false;
    public bool AnimalFrenzy
    {
        get { return m_bAnimalFrenzy; }
    }

    /// <summary>
    /// True when the level ID starts with "x"; OnLevelFinishedAfterDialoguePart repeats the same
    /// prefix test inline to route trophy counting.
    /// </summary>
    public bool CELevel
    {
        get
        {
            return Singleton<LevelManager>.Instance.LevelID.StartsWith("x");
        }
    }

    int m_CoinFrenzyTotalFriends = 0;
    public int CoinFrenzyTotalFriends
    {
        get { return m_CoinFrenzyTotalFriends; }
        set { m_CoinFrenzyTotalFriends = value; }
    }

    int m_CoinFrenzyCollectedFriends = 0;
    public int CoinFrenzyCollectedFriends
    {
        get { return m_CoinFrenzyCollectedFriends; }
        set { m_CoinFrenzyCollectedFriends = value; }
    }

    int m_AnimalFrenzyTotalFriends = 0;
    public int AnimalFrenzyTotalFriends
    {
        get { return m_AnimalFrenzyTotalFriends; }
        set { m_AnimalFrenzyTotalFriends = value; }
    }
    int m_AnimalFrenzyCollectedFriends = 0;
    public int AnimalFrenzyCollectedFriends
    {
        get { return m_AnimalFrenzyCollectedFriends; }
        set { m_AnimalFrenzyCollectedFriends = value; }
    }

    /// <summary>
    /// Created and filled in Awake only when the level's SpecialValue is ThiefMode, from the
    /// SecurityguardThiefMode components on objects tagged ThiefModeSecurityGuards;
    /// ThiefMode_CheckCatchToleration walks it.
    /// </summary>
    List<SecurityguardThiefMode> m_ThiefModeSecurityGuards;
    Worker m_ThiefModeWorker;
    public Worker ThiefModeWorker
    {
        get { return m_ThiefModeWorker; }
        set { m_ThiefModeWorker = value; }
    }

    bool m_bExploraPuzzleSolved = false;
    public bool ExploraPuzzleSolved
    {
        get { return m_bExploraPuzzleSolved; }
        set { m_bExploraPuzzleSolved = value; }
    }

    int m_ExploraIgnore = 0;
    public int ExploraIgnore
    {
        get { return m_ExploraIgnore; }
        set { m_ExploraIgnore = value; }
    }

    int m_ExploraModeTrophyPuzzleCounter = 0;
    public int ExploraModeTrophyPuzzleCounter
    {
        get { return m_ExploraModeTrophyPuzzleCounter; }
        set { m_ExploraModeTrophyPuzzleCounter = value; }
    }

    int m_ThiefModeTrophyCaughtCounter = 0;
    public int ThiefModeTrophyCaughtCounter
    {
        get { return m_ThiefModeTrophyCaughtCounter; }
        set { m_ThiefModeTrophyCaughtCounter = value; }
    }

    int m_iTrophyStandLevelFourCount = 0;
    public int TrophyStandLevelFourCount
    {
        get { return m_iTrophyStandLevelFourCount; }
        set { m_iTrophyStandLevelFourCount = value; }
    }

    int m_iTrophyStandCount = 0;
    public int TrophyStandCount
    {
        get { return m_iTrophyStandCount; }
        set { m_iTrophyStandCount = value; }
    }

    /// <summary>
    /// Starts true and is checked at finish together with BurglarsPresent, so the security trophy
    /// needs both a burglar spawner in the scene and this flag still set.
    /// </summary>
    bool m_TrophyBurglarsNothingDestroyed = true;
    public bool TrophyBurglarsNothingDestroyed
    {
        get { return m_TrophyBurglarsNothingDestroyed; }
        set { m_TrophyBurglarsNothingDestroyed = value; }
    }
    
    bool m_TrophyWatertankNeverEmpty = true;
    public bool TrophyWatertankNeverEmpty
    {
        get { return m_TrophyWatertankNeverEmpty; }
        set { m_TrophyWatertankNeverEmpty = value; }
    }

    bool m_TrophySwitchesMade = false;
    public bool TrophySwitchesMade
    {
        get { return m_TrophySwitchesMade; }
        set { m_TrophySwitchesMade = value; }
    }

    int m_TrophySwitchesBuilt = 0;
    public int TrophySwitchesBuilt
    {
        get { return m_TrophySwitchesBuilt; }
        set { m_TrophySwitchesBuilt = value; }
    }

    int m_TrophyCoinsCollected = 0;
    public int TrophyCoinsCollected
    {
        get { return m_TrophyCoinsCollected; }
        set { m_TrophyCoinsCollected = value; }
    }

    /// <summary>
    /// Set in Start as the Coin count minus the CashStatue count, then compared with
    /// TrophyCoinsCollected when the level finishes.
    /// </summary>
    int m_TrophyAllCoinsCount = 0;
    public int TrophyAllCoinsCount
    {
        get { return m_TrophyAllCoinsCount; }
    }

    /// <summary>
    /// Number of active objects tagged CoinBuoy, counted in Start; the buoy trophy needs it above
    /// zero and equal to TrophyCoinsBuoyCollected.
    /// </summary>
    int m_TrophyAllCoinBouyCount = 0;

    int m_TrophyCoinsBuoyCollected = 0;
    public int TrophyCoinsBuoyCollected
    {
        get { return m_TrophyCoinsBuoyCollected; }
        set { m_TrophyCoinsBuoyCollected = value; }
    }

    /// <summary>
    /// Number of active objects tagged CoinBalloon, counted in Start; the balloon trophy needs it
    /// above zero and equal to TrophyCoinsBalloonCollected.
    /// </summary>
    int m_TrophyAllCoinBalloonsCount = 0;

    int m_TrophyCoinsBalloonCollected = 0;
    public int TrophyCoinsBalloonCollected
    {
        get { return m_TrophyCoinsBalloonCollected; }
        set { m_TrophyCoinsBalloonCollected = value; }
    }

    /// <summary>
    /// Reset to false in Awake on every level load.
    /// </summary>
    public bool TrophyAllowZeroTrophy { get; set; }

    int m_A06GateOpen = 0;
    public int A06GateOpen
    {
        get { return m_A06GateOpen; }
        set { m_A06GateOpen = value; }
    }

    public GameObject m_CoinPrefab;
    /// <summary>
    /// Live counts of spawned enemies, changed only by the matching On...Spawn and On...Killed
    /// methods and compared against the caps below.
    /// </summary>
    int m_CurrentGhostCount;
    int m_CurrentBurglarCount;
    int m_CurrentWolfCount;
    int m_CurrentVandalCount;
    /// <summary>
    /// -1 means no value was captured; Awake stores the screen timeout found before forcing
    /// NeverSleep, and OnDestroy restores it only when this is no longer -1.
    /// </summary>
    int m_DefaultSleepTimeout = -1;

    /// <summary>
    /// Runs before any Start, so the mode flags, BurglarsPresent and the relaxed-mode trader swap
    /// are ready when other objects and this object's own Start read them.
    /// </summary>
    void Awake()
    {
        // The first GameWorld becomes Instance; a second one only logs an error, keeps the first
        // as Instance, and still runs the rest of its own setup.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("CRITICAL ERROR: Two GameWorlds? Hello? Why?");
        }

        // The old timeout must be read before it is overwritten, or OnDestroy would have nothing
        // to restore.
        m_DefaultSleepTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        m_bLevelFinished = false;
        m_bLevelStarted = false;
        TutorialOpen = false;
        // Relaxed difficulty starts with the clock stopped; Start turns it back on for CoinFrenzy
        // and AnimalFrenzy levels so their countdown can end the level.
        if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.RelaxedMode)
            m_IsTimeStopped = true;
        else
            m_IsTimeStopped = false;
        TrophyAllowZeroTrophy = false;
        m_IngameMenu = IngameMenu.Instance;

        // Each recognized SpecialValue also sets the exploration flag; ThiefMode additionally
        // resets its puzzle and caught counters and gathers the guards. Any other value leaves
        // every mode flag false.
        if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "ExploraMode")
        {
            m_bExploraMode = true;
        }
        else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "CoinFrenzy")
        {
            m_bCoinFrenzy = true;
            m_bExploraMode = true;
        } 
        else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "ThiefMode")
        {
            m_bThiefMode = true;
            m_bExploraMode = true;
            m_bExploraPuzzleSolved = false;
            ThiefModeTrophyCaughtCounter = 0;
            m_ExploraIgnore = 0;
            m_ThiefModeSecurityGuards = new List<SecurityguardThiefMode>();
            
            // FindGameObjectsWithTag returns only active objects, so a guard disabled at load is
            // left out of the list.
            var guards = GameObject.FindGameObjectsWithTag("ThiefModeSecurityGuards");

            foreach(var guard in guards)
            {
                m_ThiefModeSecurityGuards.Add(guard.GetComponent<SecurityguardThiefMode>());
            }
        }
        else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "AnimalFrenzy")
        {
            m_bExploraMode = true;
            m_bAnimalFrenzy = true;
        }

        // Any BurglarSpawner marks burglars present; if the level gives no vandal cap it becomes
        // 3, so IsVandalLimitReached caps at 3 and OnVandalKilled fires the restart event when the
        // count drops to 2.
        if (FindObjectOfType<BurglarSpawner>() != null || FindObjectOfType<BurglarSpawner>() != null)
        {
            BurglarsPresent = true;
            if (Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount == 0)
            {
                Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount = 3;
            }
        }
        else
            BurglarsPresent = false;

        if(FindObjectOfType<WaterTank>() != null)
            m_WaterTanksPresent = true;
        else
            m_WaterTanksPresent = false;

        // Done in Awake so traders are already swapped for stands before Start runs.
        if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.RelaxedMode)
            CasualModeHack();
    }

    /// <summary>
    /// Turns the current level's data into timers, audio and trophy totals, and binds StartLevel to
    /// GameEvent.LevelStarted.
    /// </summary>
    void Start()
    {
        FailedByWolfes = false;

        LevelManager.LevelData levelData = Singleton<LevelManager>.Instance.CurrentLevel;
        Shader.WarmupAllShaders();
        // Expert uses the HarderTime and HarderExpert fields, Timed uses Time and Expert; each
        // string goes through DateTime.Parse and only its time of day is kept, so "00:05:00"
        // becomes 300 seconds.
        if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.ExpertMode)
        {
            m_LevelTime = (float)DateTime.Parse(levelData.HarderTime).TimeOfDay.TotalSeconds;
            m_LevelExpertTime = (float)DateTime.Parse(levelData.HarderExpert).TimeOfDay.TotalSeconds;
            m_TimeOffset = 0;
            m_IngameMenu.Clock.Initialize(m_LevelTime, m_LevelExpertTime);
        }
        else if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.TimedMode)
        {
            m_LevelTime = (float)DateTime.Parse(levelData.Time).TimeOfDay.TotalSeconds;
            m_LevelExpertTime = (float)DateTime.Parse(levelData.Expert).TimeOfDay.TotalSeconds;
            m_TimeOffset = 0;
            m_IngameMenu.Clock.Initialize(m_LevelTime, m_LevelExpertTime);
        }
        else
        {
            // Outside Expert and Timed, only frenzy levels in relaxed difficulty get a real limit
            // and a running clock; every other level calls the parameterless Clock.Initialize and
            // leaves the limits at zero.
            if (CoinFrenzy || AnimalFrenzy)
            {
                if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.RelaxedMode)
                {
                    if (CoinFrenzy || AnimalFrenzy) m_IsTimeStopped = false;
                    m_LevelTime = (float)DateTime.Parse(levelData.Time).TimeOfDay.TotalSeconds;
                    m_LevelExpertTime = (float)DateTime.Parse(levelData.Expert).TimeOfDay.TotalSeconds;
                    m_TimeOffset = 0;
                    m_IngameMenu.Clock.Initialize(m_LevelTime, m_LevelExpertTime);
                }
            }
            else
            {
                m_TimeOffset = 0;
                m_IngameMenu.Clock.Initialize();
            }
        }

        // Soundtrack
        string music = "g_music" + levelData.Soundtrack.ToString("00");
        // The soundtrack number is padded to two digits, so 7 selects "g_music07".
        Singleton<AudioManager>.Instance.SetMusic(music, 1.0f, 1.0f);

        // Ambience
        string[] ambients = levelData.Ambient.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        // The Ambient field is split on spaces with empty entries dropped, so "a  b" yields two
        // names, not three; the 2.0f is passed straight to SetAmbient.
        Singleton<AudioManager>.Instance.SetAmbient(ambients, 2.0f);

        // Game events
        Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, delegate (object ok) { StartLevel(); });

        // StartLevel runs only when GameEvent.LevelStarted fires through the binding above; until
        // then m_bLevelStarted stays false and game time does not advance.
        Singleton<AudioManager>.Instance.PlayFX("g_level_show");

        // Cash statues are subtracted from the Coin total, so 12 coins with 2 statues leave a
        // target of 10 coins for the trophy check at finish.
        m_TrophyAllCoinsCount = FindObjectsOfType<Coin>().Length;
        int cashStatues = (FindObjectsOfType<CashStatue>().Length);
        if(cashStatues > 0)
        {
            m_TrophyAllCoinsCount = m_TrophyAllCoinsCount - cashStatues;
        }
        // Tag lookups see only active objects, so balloons or buoys inactive at Start are not part
        // of the totals.
        m_TrophyAllCoinBalloonsCount = GameObject.FindGameObjectsWithTag("CoinBalloon").Length;
        m_TrophyAllCoinBouyCount = GameObject.FindGameObjectsWithTag("CoinBuoy").Length;

        // Needs an object named "background" with a SpriteRenderer and a main camera present when
        // Start runs.
        CalculateBounds();
    }

    /// <summary>
    /// Sets the global time scale, which also zeroes Time.deltaTime, so m_GameTime stops growing in
    /// Update.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// Restores a time scale of exactly 1 rather than any scale that was active before Pause.
    /// </summary>
    public void Play()
    {
        Time.timeScale = 1;
    }

    // state
    public override string UniqueID { get { return "gameWorld"; } }
    /// <summary>
    /// Only game time and offset are stored; the limits are recomputed from level data in Start,
    /// and together these rebuild TimeLeft.
    /// </summary>
    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["gameTime"] = m_GameTime;
        ctx["timeOffset"] = m_TimeOffset;
    }
    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        m_GameTime = (float)Convert.ToDouble(ctx["gameTime"]);
        m_TimeOffset = (float)Convert.ToDouble(ctx["timeOffset"]);
    }

    /// <summary>
    /// Half width is aspect times half height: a background half height of 5 with a 16:9 camera
    /// gives about 8.89.
    /// </summary>
    void CalculateBounds()
    {
        SpriteRenderer back = GameObject.Find("background").GetComponent<SpriteRenderer>();
        m_HalfHeight = back.bounds.extents.y;
        m_HalfWidht = Camera.main.aspect * m_HalfHeight;
        m_CameraAspect = Camera.main.aspect;
    }

    /// <summary>
    /// Each frame: stop if finished or a tutorial is open, advance game time, refresh the clock,
    /// handle the multi-touch chain undo, and end frenzy levels whose time is up.
    /// </summary>
    void Update()
    {
        if (m_bLevelFinished)
        {
            return;
        }

        if (TutorialOpen)
        {
            return;
        }

        // BonusMenu.TimeHalt freezes the level timer without pausing the rest of the game.
        if (m_bLevelStarted == true && !BonusMenu.TimeHalt) 
        {
            m_GameTime += Time.deltaTime;
        }
        // The clock is fed even before the level starts, showing the full limit until m_GameTime
        // begins to grow.
        if (m_IngameMenu != null && !m_IsTimeStopped)
        {
            m_IngameMenu.Clock.TimeLeft = TimeLeft;
        }

        // A right-button release while two or more touches are down, with the first touch moving,
        // removes the last link from the current chain.
        if (Input.GetMouseButtonUp(1) && Input.touchCount > 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Singleton<ChainManager>.Instance.RemoveLastFromChainList();
            }
        }

        // In frenzy levels, running out of time ends play through the outro; with a nonzero
        // TimeLeft this branch does nothing.
        if (AnimalFrenzy || CoinFrenzy)
        {
            if (TimeLeft == 0.0f)
            {
                IngameMenu.Instance.ShowOutroDialogue();
                return;
            }
        }
    }

    /// <summary>
    /// Started by StartLevel; the five yields let other objects finish setting up before the scan.
    /// Resources.FindObjectsOfTypeAll also returns inactive objects.
    /// </summary>
    IEnumerator GetAllObjectsGroups()
    {
        // wait until everything is loaded
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        m_AllObstacles = Resources.FindObjectsOfTypeAll<Obstacle>();

        m_WoodResources = new List<Obstacle>();
        m_ToolResources = new List<Obstacle>();
        m_RockResources = new List<Obstacle>();
        m_SeedResources = new List<Obstacle>();

        foreach (var obstacle in m_AllObstacles)
        {
            // Obstacles without balance data are skipped entirely and join no list.
            if (obstacle.ObjectLevelObject == null || obstacle.ObjectLevelObject.Balance == null)
                continue;
            BalanceManager.ObjectData odata = obstacle.ObjectLevelObject.Balance;

            // A resource needs no work time and no negative amount. Example: Wood 2 and the rest 0
            // joins the wood list; Wood 1 with Seed 1 joins the general list only, since the
            // groups below require a single kind.
            if (odata.WorkTime <= 0.0f
                && odata.Wood >= 0
                && odata.Tool >= 0
                && odata.Seed >= 0
                && odata.Rock >= 0)
            {
                m_AllResources.Add(obstacle);

                // Add to unique groups -- Wood in Tree should not have Tool, Seed & Rock
                if (odata.Wood > 0 && odata.Tool == 0 && odata.Seed == 0 && odata.Rock == 0)
                {
                    m_WoodResources.Add(obstacle);
                }

                // Add to unique groups -- Tool in Crate should not have Wood, Seed & Rock
                if (odata.Wood == 0 && odata.Tool > 0 && odata.Seed == 0 && odata.Rock == 0)
                {
                    m_ToolResources.Add(obstacle);
                }

                // Add to unique groups -- Seed in drop should not have Tool, Wood & Rock
                if (odata.Wood == 0 && odata.Tool == 0 && odata.Seed > 0 && odata.Rock == 0)
                {
                    m_SeedResources.Add(obstacle);
                }

                // Add to unique groups -- Rock in bush should not have Tool, Seed & Wood
                if (odata.Wood == 0 && odata.Tool == 0 && odata.Seed == 0 && odata.Rock > 0)
                {
                    m_RockResources.Add(obstacle);
                }
            }
        }

        m_AllPlants = new List<Plant>(Resources.FindObjectsOfTypeAll<Plant>());

        m_AllWorkbenches = new List<WorkBench>(Resources.FindObjectsOfTypeAll<WorkBench>());
        m_WoodWorkbenches = new List<WorkBench>();
        m_SeedWorkbenches = new List<WorkBench>();
        m_RockWorkbenches = new List<WorkBench>();
        m_ToolWorkbenches = new List<WorkBench>();

        foreach (WorkBench workbench in m_AllWorkbenches)
        {
            // Universal benches are sorted by their resource indexes: 0 tool, 1 seed, 2 rock, 3
            // wood; other values are ignored, and a repeated index adds the bench twice.
            if (workbench is WorkBenchUniversal)
            {
                var uwb = workbench as WorkBenchUniversal;

                // Skip workbenches that offer no resources
                if (uwb.AvailableResources == null)
                    continue;

                foreach (int resource in uwb.AvailableResources)
                {
                    switch (resource)
                    {
                        case 0:
                            m_ToolWorkbenches.Add(uwb);
                            break;
                        case 1:
                            m_SeedWorkbenches.Add(uwb);
                            break;
                        case 2:
                            m_RockWorkbenches.Add(uwb);
                            break;
                        case 3:
                            m_WoodWorkbenches.Add(uwb);
                            break;
                    }
                }
            }
            else if (workbench.name.ToLower().Contains("tool"))
            {
                m_ToolWorkbenches.Add(workbench);
            }
            else if (workbench.name.ToLower().Contains("seed"))
            {
                m_SeedWorkbenches.Add(workbench);
            }
            else if (workbench.name.ToLower().Contains("rock"))
            {
                m_RockWorkbenches.Add(workbench);
            }
            else if (workbench.name.ToLower().Contains("wood"))
            {
                m_WoodWorkbenches.Add(workbench);
            }
        }
    }

    /// <summary>
    /// Shifts TimeLeft by timeVal seconds: +20 adds 20, -20 removes 20. TimeLeft still floors at
    /// zero, but the offset itself can go negative.
    /// </summary>
    public void ModifyTime(int timeVal)
    {
        m_TimeOffset += timeVal;
    }

    /// <summary>
    /// Shows the fail screen without setting m_bLevelFinished, so Update keeps running after a
    /// failure.
    /// </summary>
    public void OnLevelFailed()
    {
        // A finished or failed level has nothing left to continue.
        Singleton<GameStateManager>.Instance.Delete();
        IngameMenu.Instance.ShowFailScreen();
    }

    /// <summary>
    /// Only shows the finish button; trophies and the finished flag wait for
    /// OnLevelFinishedAfterDialoguePart, and the guard stops the button from reappearing once that
    /// has run.
    /// </summary>
    public void OnLevelFinished()
    {
        if (m_bLevelFinished)
        {
            return;
        }
        IngameMenu.Instance.ShowFinishButton();
    }

    /// <summary>
    /// Setting the flag first makes Update return early and makes any later OnLevelFinished call
    /// return without showing the button again.
    /// </summary>
    public void OnLevelFinishedAfterDialoguePart()
    {
        m_bLevelFinished = true;
        Singleton<GameStateManager>.Instance.Delete();
        m_IngameMenu.ShowSummaryWithCoroutine();
        SocialManager sm = Singleton<SocialManager>.Instance;
        LevelManager lm = Singleton<LevelManager>.Instance;
        string lid = lm.LevelID;
        SaveData sdata = Singleton<SaveManager>.Instance.ProfileData;
        ProfileLevelData levelData = sdata.GetLevelData(Singleton<LevelManager>.Instance.LevelID);

        // Each listed level ID unlocks its own trophy at level 3 and reports it at 100 percent;
        // any other ID skips this chain.
        if (lid == "a01")
        {
            sdata.UnlockTrophy("trophyRealA01", 3);
            sm.ReportAchievement("trophyRealA01", 100, true);
        }
        else if (lid == "a03")
        {
            sdata.UnlockTrophy("trophyRealStoryA04", 3);
            sm.ReportAchievement("trophyRealStoryA04", 100, true);
        }
        else if (lid == "b06")
        {
            sdata.UnlockTrophy("trophyRealStoryA05", 3);
            sm.ReportAchievement("trophyRealStoryA05", 100, true);
        }
        else if (lid == "a06")
        {
            sdata.UnlockTrophy("trophyRealA06", 3);
            sm.ReportAchievement("trophyRealA06", 100, true);
        }
        else if (lid == "c01")
        {
            sdata.UnlockTrophy("trophyRealStoryB02", 3);
            sm.ReportAchievement("trophyRealStoryB02", 100, true);
        }
        else if (lid == "d08")
        {
            sdata.UnlockTrophy("trophyRealStoryB08", 3);
            sm.ReportAchievement("trophyRealStoryB08", 100, true);
        }
        else if (lid == "b09")
        {
            sdata.UnlockTrophy("trophyRealB10", 3);
            sm.ReportAchievement("trophyRealB10", 100, true);
        }
        else if (lid == "e01")
        {
            sdata.UnlockTrophy("trophyRealStoryC02", 3);
            sm.ReportAchievement("trophyRealStoryC02", 100, true);
        }
        else if (lid == "e04")
        {
            sdata.UnlockTrophy("trophyRealStoryC09", 3);
            sm.ReportAchievement("trophyRealStoryC09", 100, true);
        }
        else if (lid == "c09")
        {
            sdata.UnlockTrophy("trophyRealC10", 3);
            sm.ReportAchievement("trophyRealC10", 100, true);
        }
        else if (lid == "d10")
        {
            sdata.UnlockTrophy("trophyRealD10", 3);
            sm.ReportAchievement("trophyRealD10", 100, true);
        }
        else if (lid == "e09")
        {
            sdata.UnlockTrophy("trophyRealE09", 3);
            sm.ReportAchievement("trophyRealE09", 100, true);
        }
        else if (lid == "x08" )
        {
            sdata.UnlockTrophy("trophyCEX09", 3);
            sm.ReportAchievement("trophyCEX09", 100, true);
        }

        // trophy
        Burglar.BURGLAR_STEAL_ON_LEVEL = 0;

        // Both conditions are needed, so a level without a burglar spawner never grants this
        // trophy however the flag stands.
        if (m_TrophyBurglarsNothingDestroyed && BurglarsPresent)
        {
            sdata.UnlockTrophy("trophyRealChalSecurity", 3);
            sm.ReportAchievement("trophyRealChalSecurity", 100, true);
        }


         // Needs at least one balloon and all of them collected. CoinsBalloonsOnLevelCleared makes
         // each level count once toward the profile total, although the profile is saved on every
         // qualifying finish.
         if (m_TrophyAllCoinBalloonsCount > 0 && m_TrophyAllCoinBalloonsCount == TrophyCoinsBalloonCollected)
         {
            if (!levelData.CoinsBalloonsOnLevelCleared)
            {
                levelData.CoinsBalloonsOnLevelCleared = true;
                if (!lid.StartsWith("x"))
                {
                    // Tiers follow the running total: 1 unlocks level 1, 2 unlocks level 2, and 4
                    // or more unlocks level 3. With progressive reporting the percent is total
                    // over TrophyForGold, so 2 of 4 reports 50.
                    sdata.TrophyData.TrophyCoinsBaloonsOnLevelsCollected += 1;
                    if (Singleton<SocialManager>.Instance.IsProgressive) 
                    {
                        float progress1 = sdata.TrophyData.TrophyCoinsBaloonsOnLevelsCollected;
                        float progress2 = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBalloons").TrophyForGold;
                        float progress = Mathf.Clamp(progress1 / progress2 * 100, 0, 100);
                        sm.ReportAchievement("trophyRealBalloons", progress, true);
                    }

                    switch (sdata.TrophyData.TrophyCoinsBaloonsOnLevelsCollected)
                    {
                        case 1:
                            sdata.UnlockTrophy("trophyRealBalloons", 1);
                            break;
                        case 2:
                            sdata.UnlockTrophy("trophyRealBalloons", 2);
                            break;
                        case 4:
                            if (!Singleton<SocialManager>.Instance.IsProgressive) sm.ReportAchievement("trophyRealBalloons", 100, true);
                            sdata.UnlockTrophy("trophyRealBalloons", 3);
                            break;
                    }

                    if (sdata.TrophyData.TrophyCoinsBaloonsOnLevelsCollected > 4)
                    {
                        if (!Singleton<SocialManager>.Instance.IsProgressive) sm.ReportAchievement("trophyRealBalloons", 100, true);
                        sdata.UnlockTrophy("trophyRealBalloons", 3);
                    }

                }
                else
                {
                    // Levels whose ID starts with "x" add to one shared counter, also fed by the
                    // buoy and coin checks below; the trophy unlocks when that counter becomes
                    // exactly 7.
                    sdata.TrophyData.TrophyCECoinsOnLevelsCollected += 1;
                    if (sdata.TrophyData.TrophyCECoinsOnLevelsCollected == 7)
                    {
                        sm.ReportAchievement("trophyCECoins", 100, true);
                        sdata.UnlockTrophy("trophyCECoins", 3);
                    }
                    Singleton<SaveManager>.Instance.SaveProfile();
                }
            }
            Singleton<SaveManager>.Instance.SaveProfile();
         }

        // Same shape as the balloon check, with tiers unlocked only when the total is exactly 1, 4
        // or 8.
        if (m_TrophyAllCoinBouyCount > 0 && m_TrophyAllCoinBouyCount == TrophyCoinsBuoyCollected)
        {
            if (!levelData.CoinsBuoysOnLevelCleared)
            {
                levelData.CoinsBuoysOnLevelCleared = true;
                if (!lid.StartsWith("x"))
                {
                    sdata.TrophyData.TrophyCoinsBuoysOnLevelsCollected += 1;
                    if (Singleton<SocialManager>.Instance.IsProgressive) 
                    {
                        float progress1 = sdata.TrophyData.TrophyCoinsBuoysOnLevelsCollected;
                        float progress2 = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBuoys").TrophyForGold;
                        float progress = Mathf.Clamp(progress1 / progress2 * 100, 0, 100);
                        sm.ReportAchievement("trophyRealBuoys", progress, true);
                    }

                    switch (sdata.TrophyData.TrophyCoinsBuoysOnLevelsCollected)
                    {
                        case 1:
                            sdata.UnlockTrophy("trophyRealBuoys", 1);
                            break;
                        case 4:
                            sdata.UnlockTrophy("trophyRealBuoys", 2);
                            break;
                        case 8:
                            if (!Singleton<SocialManager>.Instance.IsProgressive) sm.ReportAchievement("trophyRealBuoys", 100, true);
                            sdata.UnlockTrophy("trophyRealBuoys", 3);
                            break;
                    }
                }
                else
                {
                    sdata.TrophyData.TrophyCECoinsOnLevelsCollected += 1;
                    if (sdata.TrophyData.TrophyCECoinsOnLevelsCollected == 7)
                    {
                        sm.ReportAchievement("trophyCECoins", 100, true);
                        sdata.UnlockTrophy("trophyCECoins", 3);
                    }
                    Singleton<SaveManager>.Instance.SaveProfile();
                }
            }
            Singleton<SaveManager>.Instance.SaveProfile();
        }

        // Uses "at least" rather than equality, so collecting more than the Start total still
        // qualifies; tiers are unlocked when the total is exactly 1, 18 or 37.
        if (TrophyAllCoinsCount > 0 && TrophyAllCoinsCount <= TrophyCoinsCollected)
        {
            if (!levelData.CoinsOnLevelCleared)
            {
                levelData.CoinsOnLevelCleared = true;
                if (!lid.StartsWith("x"))
                {
                    sdata.TrophyData.TrophyCoinsOnLevelsCollected += 1;
                    if (Singleton<SocialManager>.Instance.IsProgressive) 
                    {
                        float progress1 = sdata.TrophyData.TrophyCoinsOnLevelsCollected;
                        float progress2 = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealCoins").TrophyForGold;
                        float progress = Mathf.Clamp(progress1 / progress2 * 100, 0, 100);
                        sm.ReportAchievement("trophyRealCoins", progress, true);
                    }

                    switch (sdata.TrophyData.TrophyCoinsOnLevelsCollected)
                    {
                        case 1:
                            sdata.UnlockTrophy("trophyRealCoins", 1);
                            break;
                        case 18:
                            sdata.UnlockTrophy("trophyRealCoins", 2);
                            break;
                        case 37:
                            if (!Singleton<SocialManager>.Instance.IsProgressive) sm.ReportAchievement("trophyRealCoins", 100, true);
                            sdata.UnlockTrophy("trophyRealCoins", 3);
                            break;
                    }
                    Singleton<SaveManager>.Instance.SaveProfile();

                }
                else
                {
                    sdata.TrophyData.TrophyCECoinsOnLevelsCollected += 1;
                    if (sdata.TrophyData.TrophyCECoinsOnLevelsCollected == 7)
                    {
                        sm.ReportAchievement("trophyCECoins", 100, true);
                        sdata.UnlockTrophy("trophyCECoins", 3);
                    }

                    Singleton<SaveManager>.Instance.SaveProfile();
                }

                Singleton<SaveManager>.Instance.SaveProfile();
            }
        }

        // Counts only in CoinFrenzy levels without the "x" prefix and when every friend was
        // collected; if both friend counters are zero they are equal and the level still counts.
        if (CoinFrenzy && !Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
        {
            if (CoinFrenzyTotalFriends == CoinFrenzyCollectedFriends && !levelData.TrophyCoinFrenzyFriendsOnLevel)
            {
                levelData.TrophyCoinFrenzyFriendsOnLevel = true;
                sdata.TrophyData.TrophyCoinFrenzyFriends += 1;
                if (Singleton<SocialManager>.Instance.IsProgressive) 
                {
                    float progress1 = sdata.TrophyData.TrophyCoinFrenzyFriends;
                    float progress2 = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealSaveFriends").TrophyForGold;
                    float progress = Mathf.Clamp(progress1 / progress2 * 100, 0, 100);
                    sm.ReportAchievement("trophyRealSaveFriends", progress, true);
                }

                switch (sdata.TrophyData.TrophyCoinFrenzyFriends)
                {
                    case 1:
                        sdata.UnlockTrophy("trophyRealSaveFriends", 1);
                        break;
                    case 2:
                        sdata.UnlockTrophy("trophyRealSaveFriends", 2);
                        break;
                    case 4:
                        if (!Singleton<SocialManager>.Instance.IsProgressive) sm.ReportAchievement("trophyRealSaveFriends", 100, true);
                        sdata.UnlockTrophy("trophyRealSaveFriends", 3);
                        break;
                }
                Singleton<SaveManager>.Instance.SaveProfile();
            } 
        }
        else if (AnimalFrenzy)
        {
            if (AnimalFrenzyTotalFriends == AnimalFrenzyCollectedFriends && !Singleton<LevelManager>.Instance.LevelID.StartsWith("x") && !levelData.TrophyAnimalFrenzyFriendsOnLevel)
            {
                levelData.TrophyAnimalFrenzyFriendsOnLevel = true;
                sdata.TrophyData.TrophyHuntFriends += 1;
                if (Singleton<SocialManager>.Instance.IsProgressive) 
                {
                    float progress1 = sdata.TrophyData.TrophyHuntFriends;
                    float progress2 = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealHunt").TrophyForGold;
                    float progress = Mathf.Clamp(progress1 / progress2 * 100, 0, 100);
                    sm.ReportAchievement("trophyRealHunt", progress, true);
                }

                switch (sdata.TrophyData.TrophyHuntFriends)
                {
                    case 1:
                        sdata.UnlockTrophy("trophyRealHunt", 1);
                        break;
                    case 2:
                        sdata.UnlockTrophy("trophyRealHunt", 2);
                        break;
                    case 4:
                        if (!Singleton<SocialManager>.Instance.IsProgressive) sm.ReportAchievement("trophyRealHunt", 100, true);
                        sdata.UnlockTrophy("trophyRealHunt", 3);
                        break;
                }
                Singleton<SaveManager>.Instance.SaveProfile();
            }
        }


        // A thief level finished with no catches is recorded once per level. Non-"x" levels only
        // raise the profile counter here; "x" levels other than "x03" unlock the infiltrate
        // trophy; for "x03" nothing is recorded but the profile is still saved.
        if (m_bThiefMode)
        {
            if (ThiefModeTrophyCaughtCounter == 0 && !levelData.ThiefModeCaughtOnLevel)
            {
                if (!lid.StartsWith("x"))
                {
                    levelData.ThiefModeCaughtOnLevel = true;
                    sdata.TrophyData.TrophyThiefModeCaught += 1;
                }
                else if (lid != "x03")
                {
                    levelData.ThiefModeCaughtOnLevel = true;
                    sm.ReportAchievement("trophyCEInfiltrate", 100, true);
                    sdata.UnlockTrophy("trophyCEInfiltrate", 3);

                }
                Singleton<SaveManager>.Instance.SaveProfile();
            }
        }
        // Looping until IsPlayingFX turns false clears every overlapping goal sound before the
        // completion sound starts.
        var am = Singleton<AudioManager>.Instance;
        while (am.IsPlayingFX("g_goal_complete"))
            am.StopFX("g_goal_complete");
        am.PlayFX("g_level_complete");
        // The profile is saved before ChainManager and the LevelFinished event run, so anything
        // triggered from there sees the updated trophies.
        Singleton<SaveManager>.Instance.SaveProfile();
        Singleton<ChainManager>.Instance.OnLevelFinished();
        Singleton<EventManager>.Instance.Trigger(GameEvent.LevelFinished);
    }

    /// <summary>
    /// Has an empty body, so callers get no effect from it.
    /// </summary>
    public void OnSpecialDialogueEnd(string dialogue, bool skipped)
    {
    }
    /// <summary>
    /// Bound to GameEvent.LevelStarted in Start. It lets time run, signals burglar and wolf
    /// spawners to start, shows the finish button right away in frenzy levels, and launches the
    /// grouping coroutine.
    /// </summary>
    void StartLevel()
    {
        m_bLevelStarted = true;

        Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarCanRestartSpawn);
        Singleton<EventManager>.Instance.Trigger(GameEvent.WolfCanRestartSpawn);

        if (CoinFrenzy || AnimalFrenzy)
        {
            IngameMenu.Instance.ShowFinishButton();
        }

        StartCoroutine(GetAllObjectsGroups());
    }

    /// <summary>
    /// Every call at or above 100000 unlocks and reports the trophy again. Example: 99,950 plus 60
    /// gives 100,010, which unlocks it, and the display shows 100010.
    /// </summary>
    public void addToScore(float value)
    {
        m_scoreNumber += value;
        IngameMenu.Instance.Score.ScoreText = (int)m_scoreNumber;

        if (m_scoreNumber >= 100000)
        {
            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealCoinFrenzy", 3);
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealCoinFrenzy", 100, true);
        }
    }

    /// <summary>
    /// Floors the score at zero: 30 minus 50 leaves 0, not -20.
    /// </summary>
    public void subtractFromScore(int value)
    {
        m_scoreNumber -= value;
        if (m_scoreNumber < 0)
        {
            m_scoreNumber = 0;
        }
        IngameMenu.Instance.Score.ScoreText = (int)m_scoreNumber;
    }

    /// <summary>
    /// Only the 0 to 1 step enters scared mode, so later spawns do not fire GhostSpawned again.
    /// </summary>
    public void OnGhostSpawn()
    {
        ++m_CurrentGhostCount;
        if (m_CurrentGhostCount == 1)
            SetScaredMode(true);
    }

    /// <summary>
    /// Falling from the cap of 3 to 2 lets ghosts spawn again, and reaching 0 leaves scared mode; a
    /// drop from 2 to 1 does neither.
    /// </summary>
    public void OnGhostKilled()
    {
        --m_CurrentGhostCount;
        if (m_CurrentGhostCount == 2)
            Singleton<EventManager>.Instance.Trigger(GameEvent.GhostCanRestartSpawn);
        if (m_CurrentGhostCount == 0)
            SetScaredMode(false);
    }

    /// <summary>
    /// Fires GhostSpawned or GhostAllCleared and then refreshes chain ticks, in that order.
    /// </summary>
    private void SetScaredMode(bool scared)
    {
        m_bScaredMode = scared;

        if (scared)
            Singleton<EventManager>.Instance.Trigger(GameEvent.GhostSpawned);
        else
            Singleton<EventManager>.Instance.Trigger(GameEvent.GhostAllCleared);

        UpdateChainedTicks();
    }

    /// <summary>
    /// Calls SwitchChainTick(false) on every active ObjectBase whether scared mode is being entered
    /// or left.
    /// </summary>
    private void UpdateChainedTicks()
    {
        ObjectBase[] objects = FindObjectsOfType<ObjectBase>();
        foreach (ObjectBase objBase in objects)
            objBase.SwitchChainTick(false);
    }

    /// <summary>
    /// Ghost cap of 3, matching the restart trigger at 2 in OnGhostKilled.
    /// </summary>
    public bool IsGhostLimitReached()
    {
        return m_CurrentGhostCount >= 3;
    }

    public void OnBurglarSpawn()
    {
        ++m_CurrentBurglarCount;
    }

    /// <summary>
    /// Mirrors the ghost logic: dropping from the cap of 3 to 2 sends BurglarCanRestartSpawn.
    /// </summary>
    public void OnBurglarKilled()
    {
        --m_CurrentBurglarCount;
        if (m_CurrentBurglarCount == 2)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarCanRestartSpawn);
        }
    }

    public bool AreAnyBurglarsActive()
    {
        return m_CurrentBurglarCount > 0;
    }

    public bool IsBurglarLimitReached()
    {
        return m_CurrentBurglarCount >= 3;
    }



    public bool AreAnyWolvesActive()
    {
        return m_CurrentWolfCount > 0;
    }

    public void OnWolfSpawn()
    {
        ++m_CurrentWolfCount;
    }

    /// <summary>
    /// Returns false regardless of m_CurrentWolfCount, so this check never blocks a wolf spawn.
    /// </summary>
    public bool IsWolfLimitReached()
    {
        return false;
    }

    /// <summary>
    /// Each wolf kill sends WolfCanRestartSpawn, with no threshold on the remaining count.
    /// </summary>
    public void OnWolfKilled()
    {
        --m_CurrentWolfCount;
        Singleton<EventManager>.Instance.Trigger(GameEvent.WolfCanRestartSpawn);
    }

    public void OnVandalSpawn()
    {
        ++m_CurrentVandalCount;
    }

    /// <summary>
    /// The restart event fires only on the drop to one below the level's cap: with a cap of 3, 3 to
    /// 2 fires it and 2 to 1 does not.
    /// </summary>
    public void OnVandalKilled()
    {
        --m_CurrentVandalCount;
        if (m_CurrentVandalCount == Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount - 1)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.VandalCanRestartSpawn);
        }
    }

    /// <summary>
    /// Compares against the level's VandalsMaxCount, which Awake sets to 3 when it was zero and a
    /// burglar spawner exists.
    /// </summary>
    public bool IsVandalLimitReached()
    {
        return m_CurrentVandalCount >= Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount;
    }

    /// <summary>
    /// Forwards the check to each guard gathered in Awake for ThiefMode levels.
    /// </summary>
    public void ThiefMode_CheckCatchToleration()
    {
        foreach(var guard in m_ThiefModeSecurityGuards)
        {
            guard.CheckCatchToleration();
        }
    }

    /// <summary>
    /// The EventManager is tested through Unity's object truth check before unbinding, so a manager
    /// already torn down is not touched.
    /// </summary>
    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        if (m_DefaultSleepTimeout != -1)
            Screen.sleepTimeout = m_DefaultSleepTimeout;
        if (Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);
    }
    
    /// <summary>
    /// Returns at the first plant with a nonzero frame; if every plant is at frame 0, or there are
    /// none, it unlocks the trophy, sets FailedByWolfes and shows the outro.
    /// </summary>
    public void CheckAnimalFrenzyEnd()
    {
        Plant[] anThings = FindObjectsOfType<Plant>();
        int i;
        for(i = 0; i < anThings.Length; ++i)
        {
            if(anThings[i].FrameAssist.Frame > 0)
            {
                return;
            }
        }

        SaveData sdata = Singleton<SaveManager>.Instance.ProfileData;
        sdata.UnlockTrophy("trophyRealChalFailDefend", 3);
        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChalFailDefend", 100, true);

        FailedByWolfes = true;
        IngameMenu.Instance.ShowOutroDialogue();
    }

    /// <summary>
    /// Only active objects tagged Worker are found, and each must carry a Worker component.
    /// </summary>
    public void SetIdleAllWorkers(){

        GameObject[] workerList = GameObject.FindGameObjectsWithTag("Worker");
        foreach(GameObject g in workerList){
            g.GetComponent<Worker>().setIdle();
        }
    }

    /// <summary>
    /// Rewrites traders whose trade text contains "time". When "time" is the second-to-last token,
    /// "wood 3 time 30" becomes "wood 3 score 600" and the trader becomes a score trader. Otherwise
    /// the second-to-last token picks the stand, so "time 30 wood 5" places a wood stand.
    /// </summary>
    private void CasualModeHack()
    {
        var traders = FindObjectsOfType<Trader>();
        foreach(Trader trader in traders)
        {
            if(trader.m_TradeIO.ToLower().Contains("time"))
            {
                // Splitting on single spaces keeps empty tokens, so the position test below counts
                // them too.
                string[] splitResult = trader.m_TradeIO.Split(new char[] {' '});
                List<string> foolproof = splitResult.ToList();
                int index = foolproof.FindIndex(delegate(string val)
                {
                    return val.ToLower() == "time";
                });
                if(index == foolproof.Count - 2)
                {
                    //there is no resource number for time
                    trader.m_TradeIO = string.Empty;
                    for (int i = 0; i < foolproof.Count - 2; ++i )
                    {
                        trader.m_TradeIO += foolproof[i];
                        trader.m_TradeIO += ' ';
                    }
                    trader.m_TradeIO += "score 600";
                    trader.IsScoreTrader = true;
                    Debug.Log(trader.name + "Last" + trader.GetInstanceID());
                }
                else
                {
                    string resource = foolproof[foolproof.Count - 2];
                    // The stand copies the trader's display state: any nonzero trader frame
                    // becomes frame 1 on the stand, zero stays 0.
                    bool isInStandMode = trader.GetComponent<FrameAssist>().Frame != 0;

                    switch (resource.ToLower())
                    {
                        case "wood":
                            GameObject woodStand = (Instantiate(m_WoodStandPrefab, trader.transform.position + m_WoodStandOffset, Quaternion.identity)) as GameObject;
                            woodStand.GetComponent<FrameAssist>().Frame = isInStandMode ? 1 : 0;
                            break;
                        case "seed":
                            GameObject seedStand = (Instantiate(m_SeedStandPrefab, trader.transform.position + m_SeedStandOffset, Quaternion.identity)) as GameObject;
                            seedStand.GetComponent<FrameAssist>().Frame = isInStandMode ? 1 : 0;
                            break;
                        case "tool":
                            GameObject toolStand = (Instantiate(m_ToolStandPrefab, trader.transform.position + m_ToolStandOffset, Quaternion.identity)) as GameObject;
                            toolStand.GetComponent<FrameAssist>().Frame = isInStandMode ? 1 : 0;
                            break;
                        case "rock":
                            GameObject rockStand = (Instantiate(m_RockStandPrefab, trader.transform.position + m_RockStandOffset, Quaternion.identity)) as GameObject;
                            rockStand.GetComponent<FrameAssist>().Frame = isInStandMode ? 1 : 0;
                            break;
                        default:
                            break;
                    }
                    // Runs after the switch, so a trader whose resource token matches none of the
                    // four stands is still removed with no stand placed.
                    Destroy(trader.gameObject);
                }
            }
        }
    }
}
