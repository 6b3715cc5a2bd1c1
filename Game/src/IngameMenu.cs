/*
 * Runs the in-level interface: Start instantiates each assigned GUI prefab once, keeps the created
 * components in private fields, turns the current level's goal strings into Goal objects and binds
 * the clock's resource frames to the ResourceManager. Goal setup is deferred with Invoke so the
 * briefing menu gets the goals after every Start has run, and then either the intro dialogue or
 * the briefing menu opens. The briefing, story, fail and summary screens share one pattern: they
 * set Time.timeScale, ObjectBase.IgnoreCollisionsOnObjects, the menu button, the bonus menu and
 * MenuVisible, and the matching OnHidden method undoes that. Floating resource indicators are
 * coroutines that fade in, rise and destroy themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using TMPro;
using Object = UnityEngine.Object;

public class IngameMenu : MonoBehaviour
{
    /// <summary>
    /// Each prefab here is instantiated at most once, in Start, and only when assigned; an
    /// unassigned prefab leaves the matching private field null, and most show methods below then
    /// fail on that null.
    /// </summary>
    [Header ("GUI Elements Prefabs")]
    public Object m_ResFramePrefab = null;
    public GameObject m_ResourceImage = null;
    public Object m_CostTooltipPrefab = null;
    public Object m_GoalTooltipPrefab = null;
    public Object m_IndicatorPrefab = null;
    public Object m_ChoiceMenuPrefab = null;
    public Object m_GoalPrefab = null;
    public Object m_GoalBonusPrefab = null;
    public Object m_ClockPrefab = null;
    public Object m_ScorePrefab = null;
    public Object m_BriefingMenuPrefab = null;
    public Object m_DialogueMenuPrefab = null;
    public Object m_SummaryMenuPrefab = null;
    public Object m_StoryMenuPrefab = null;
    public Object m_IngameSubtitlesPrefab = null;
    public Object m_MenuButtonPrefab = null;
    public Object m_TutorialPrefab = null;
    public Object m_BonusMenuPrefab = null;
    public Object m_TrophyPrefab = null;
    public Object m_ProgressBarPrefab = null;
    public Object m_FailScreenPrefab = null;
    public GameObject m_ChainTickPrefab = null;
    public Object m_finishButtonPrefab;
    public Object m_PathIndicatorPrefab;
    public Object m_FadeObjectPrefab;
    public GameObject m_GuideMenuPrefab;
    public GameObject m_GuideButtonPrefab;
 
    /// <summary>
    /// Effect prefabs spawned on demand: the goal effect when the briefing first closes, the
    /// fireworks at level end, and the one-shot particles next to the finish button.
    /// </summary>
    [Header ("GUI FX Prefabs")]
    public Object m_GoalEffectPrefab = null;
    public Object m_GoalStarsPrefab = null;
    public Object m_FireworksPrefab = null;
    public Object m_finishButtonForeworksPrefab;
    public Object m_UpgradeBigFxPrefab;
    public Object m_UpgradeFxPrefab;

    [Header ("Position variables")]
    public Vector2 m_ResFramesPosition;
    public Vector2 m_GoalsOffset;
    public float m_LumiaOffset;

    [Header ("Animation variables")]
    public float m_SpawnResDist;
    public float m_SpawnResFadeIn;
    public float m_SpawnResVisible;
    public float m_SpawnResFadeOut;
    public float m_SummaryMenuFadeInDelay;

    /// <summary>
    /// These four defaults are captured from each element's GuiResponsive in Start, so
    /// LumiaGUICorrection can restore or shift from them; calling it before Start has run uses zero
    /// vectors.
    /// </summary>
    private Vector2 m_MenuButtonDefaultRspOffset;     // for iPhone5 correction
    private Vector2 m_ClockDefaultRspOffset;          // for iPhone5 correction
    private Vector2 m_GoalMenuDefaultRspOffset;       // for iPhone5 correction
    private Vector2 m_ScoreDefaultRspOffset;          // for iPhone5 correction
    private ScreenOrientation m_LastScreenOrientation;
    private bool m_MenuVisible = false;
    private CostTooltip m_CostTooltip = null;
    private GoalTooltip m_GoalTooltip = null;
    private Indicator m_Indicator = null;
    private GoalBonus m_GoalBonus = null;
    private Clock m_Clock = null;
    private Score m_Score = null;
    private List<Goal> m_Goals = null;
    private ChoiceMenu m_ChoiceMenu = null;
    private BriefingMenu m_BriefingMenu = null;
    private DialogueMenu m_DialogueMenu = null;
    private SummaryMenu m_SummaryMenu = null;
    private StoryMenu m_StoryMenu = null;
    private IngameSubtitles m_IngameSubtitles = null;
    private MenuButton m_MenuButton = null;
    private Tutorial m_Tutorial = null;
    private BonusMenu m_BonusMenu = null;
    private IngameTrophy m_Trophy = null;
    private GuiBehavior m_GuideButtonBeh = null;
    private GuideMenu m_GuideMenu = null;
    /// <summary>
    /// Live regular resource indicators, used only to push a new indicator up when another sits at
    /// the exact same position; special indicators are never added here.
    /// </summary>
    private List<GameObject> m_ResourceIndicators;

    /// <summary>
    /// Cached by the Instance getter and cleared in OnDestroy, so a destroyed menu is not returned
    /// after a scene change.
    /// </summary>
    private static IngameMenu m_Instance = null;

    private GameObject m_FinishButton;
    private FailScreen m_FailScreen;

	/// <summary>
	/// Set when the level-end fireworks start, and reset to false by Awake and by
	/// InterruptSummaryCoroutine.
	/// </summary>
	private bool m_fireworksTriggered = false;
    
   
    /// <summary>
    /// Whenever a menu is visible, the guide button's collider is turned off so it cannot be
    /// clicked through the menu; hiding the menu turns it back on.
    /// </summary>
    public bool MenuVisible 
    {
        get { return m_MenuVisible; }
        set { 
            m_MenuVisible = value;
            if (m_GuideButtonBeh != null)
                m_GuideButtonBeh.GetComponent<Collider2D>().enabled = !value;
        }
    }
    
    public bool SummaryFinished 
    {
        get;
        set;
    }

    public BriefingMenu BriefingMenu
    {
        get { return m_BriefingMenu; }
    }

    public SummaryMenu SummaryMenu
    {
        get { return m_SummaryMenu; }
    }

    public MenuButton MenuButton 
    {
        get { return m_MenuButton; }
    }

    public GuiBehavior GuideMenuButton
    {
        get { return m_GuideButtonBeh; }
    }
    
    public GuideMenu GuideMenu
    {
        get { return m_GuideMenu; }
    }

    public GameObject FinishButton
    {
        get { return m_FinishButton; }
    }

    public FailScreen FailScreen
    {
        get { return m_FailScreen; }
    }

    public CostTooltip CostTooltip
    {
        get { return m_CostTooltip; }
    }

    public GoalTooltip GoalTooltip
    {
        get { return m_GoalTooltip; }
    }

    public Indicator Indicator
    {
        get { return m_Indicator; }
    }
	
	public ChoiceMenu ChoiceMenu
	{
		get { return m_ChoiceMenu; }
	}

    public Clock Clock
    {
        get { return m_Clock; }
    }

    public Score Score
    {
        get { return m_Score; }
    }

    public IngameTrophy IngameTrophy
    {
        get { return m_Trophy; }
    }

    public List<Goal> Goals
    {
        get { return m_Goals; }
    }

    public GoalBonus GoalBonus
    {
        get { return m_GoalBonus; }
    }

    public bool FireworksTriggered
    {
        get { return m_fireworksTriggered; }
        set { m_fireworksTriggered = value; }
    }

    /// <summary>
    /// Reads straight from the dialogue menu, so it throws if the dialogue menu prefab was not
    /// assigned or Start has not run yet.
    /// </summary>
    public bool IsDialogueMenuActive
    {
        get { return m_DialogueMenu.IsDialogueActive; }
    }

    /// <summary>
    /// Lazy lookup: the first call after a reset finds the object tagged IngameMenu and caches its
    /// component. It returns null when no such object exists, and it retries on every call until
    /// one does.
    /// </summary>
    public static IngameMenu Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = GameObject.FindWithTag("IngameMenu");
                if (go != null)
                    m_Instance = go.GetComponent<IngameMenu>();
            }
            return m_Instance;
        }
    }
       
    /// <summary>
    /// Time.timeScale is reset to 1 because an earlier screen may have left time frozen. The
    /// MenuVisible setter does not touch the guide collider here, as the guide button is only
    /// created in Start.
    /// </summary>
    void Awake ()
    {
        Time.timeScale = 1;
        MenuVisible = false;
        SummaryFinished = false;
		m_fireworksTriggered = false;
    }
    
    void Start ()
    {
        // The resource manager is initialized before any frames are created, because the clock
        // loop below registers each frame with it.
        ResourceManager resourceManager = Singleton <ResourceManager>.Instance;
        resourceManager.Initialize ();

        // The position in this array selects the clock frame: entry i is bound to
        // m_Clock.m_ResFrames[i], so the clock prefab needs at least four frames in this order.
        ResourceType[] displayOrder = new ResourceType[]{ResourceType.Tool, ResourceType.Seed, ResourceType.Wood, ResourceType.Rock};

        float frameCountOffset = 0;
        List<GuiBehavior> frames = new List<GuiBehavior>();
        // The goal bonus widget exists only when the level defines a non-empty BonusDesignGoal;
        // OnHiddenBriefingMenu checks for null before using it.
        if (m_GoalBonusPrefab != null && Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal != string.Empty)
        {
            m_GoalBonus = (Instantiate(m_GoalBonusPrefab) as GameObject).GetComponent<GoalBonus>();
        }
        if (m_CostTooltipPrefab != null)
        {
            m_CostTooltip = (Instantiate(m_CostTooltipPrefab) as GameObject).GetComponent<CostTooltip>();
        }
        if (m_GoalTooltipPrefab != null)
        {
            m_GoalTooltip = (Instantiate(m_GoalTooltipPrefab) as GameObject).GetComponent<GoalTooltip>();
        }
        if (m_IndicatorPrefab != null)
        {
            m_Indicator = (Instantiate(m_IndicatorPrefab) as GameObject).GetComponent<Indicator>();
        }
        if (m_ChoiceMenuPrefab != null)
        {
            m_ChoiceMenu = (Instantiate(m_ChoiceMenuPrefab) as GameObject).GetComponent<ChoiceMenu>();
        }
        if (m_DialogueMenuPrefab != null)
        {
            m_DialogueMenu = (Instantiate (m_DialogueMenuPrefab) as GameObject).GetComponentInChildren<DialogueMenu>();
        }
        if (m_BriefingMenuPrefab != null)
        {
            m_BriefingMenu = (Instantiate(m_BriefingMenuPrefab) as GameObject).GetComponentInChildren<BriefingMenu>();
        }
        if (m_SummaryMenuPrefab != null)
        {
            m_SummaryMenu = (Instantiate(m_SummaryMenuPrefab) as GameObject).GetComponentInChildren<SummaryMenu>();
        }
        if (m_StoryMenuPrefab != null)
        {
            m_StoryMenu = (Instantiate(m_StoryMenuPrefab) as GameObject).GetComponentInChildren<StoryMenu>();
        }
        if (m_IngameSubtitlesPrefab != null)
        {
            m_IngameSubtitles = (Instantiate(m_IngameSubtitlesPrefab) as GameObject).GetComponentInChildren<IngameSubtitles>();
        }
        if (m_MenuButtonPrefab != null)
        {
            m_MenuButton = (Instantiate(m_MenuButtonPrefab) as GameObject).GetComponentInChildren<MenuButton>();
            m_MenuButtonDefaultRspOffset = m_MenuButton.GetComponent<GuiResponsive>().Offset;                // for iPhone5 correction
        }
        if (m_TutorialPrefab != null)
        {
            m_Tutorial = (Instantiate(m_TutorialPrefab) as GameObject).GetComponentInChildren<Tutorial>();
        }
        if (m_BonusMenuPrefab != null)
        {
            m_BonusMenu = (Instantiate(m_BonusMenuPrefab) as GameObject).GetComponentInChildren<BonusMenu>();
        }
        if (m_PathIndicatorPrefab != null)
        {
            var pointer = (Instantiate(m_PathIndicatorPrefab) as GameObject).GetComponentInChildren<PathIndicator>();
        }
        if (m_TrophyPrefab != null)
        {
            m_Trophy = (Instantiate(m_TrophyPrefab) as GameObject).GetComponentInChildren<IngameTrophy>();
        }
        if (m_FailScreenPrefab != null)
        {
            m_FailScreen = (Instantiate(m_FailScreenPrefab) as GameObject).GetComponentInChildren<FailScreen>();
        }

        // Both the guide button and the guide menu need the CE build flag and ENABLE_GUIDE as well
        // as their prefabs; in other builds the fields stay null and the null checks on
        // m_GuideButtonBeh skip all guide handling.
        if (null != m_GuideButtonPrefab && BuildConfig.CE && BuildConfig.ENABLE_GUIDE)
        {   
            m_GuideButtonBeh = Instantiate(m_GuideButtonPrefab).GetComponentInChildren<GuiBehavior>();
            m_GuideButtonBeh.OnMouseClick                 = g => {OnGuideButtonClick();};
        }

        if (null != m_GuideMenuPrefab && BuildConfig.CE && BuildConfig.ENABLE_GUIDE)
        {
            m_GuideMenu = Instantiate(m_GuideMenuPrefab).GetComponentInChildren<GuideMenu>();
        }
          
        LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
        m_Goals = new List<Goal> ();
        for (int i = 0; i < level.Goal.Length; i++)
        {
            // Each goal entry is a space-separated string. Entries with fewer than three tokens
            // are skipped, the third token goes through Utils.ToInt, and the loop index i is
            // passed on. For example, an entry of "x y 5" at index 2 gives Initialize("x", "y", 5,
            // 2).
            string[] goalProperties = level.Goal[i].Split (' ');
            if (goalProperties.Length < 3)
                continue;
            Goal goal = (Instantiate (m_GoalPrefab) as GameObject).GetComponent<Goal> ();
            // A goal prefab without a Goal component is skipped, so m_Goals can hold fewer entries
            // than level.Goal.
            if (goal == null)
                continue;
            goal.Initialize (goalProperties[0], goalProperties[1], Utils.ToInt (goalProperties[2]), i);
            m_Goals.Add (goal);
        }
        // A zero-delay Invoke runs on a later frame, after every object's Awake and Start, so the
        // briefing and dialogue menus created above are fully set up before they receive goals.
        Invoke("InitializeGoals", 0);   // Do this after start execution (after all awakes and starts)

        if (m_ClockPrefab != null)
        {
            m_Clock = (Instantiate(m_ClockPrefab) as GameObject).GetComponent<Clock>();
            m_ClockDefaultRspOffset = m_Clock.GetComponent<GuiResponsive>().Offset;                         // for iPhone5 correction
            for (int i = 0; i < displayOrder.Length; i++)
            {
                ResourceType type = displayOrder[i];
                GuiBehavior behavior = null;
                ResFrame resFrame = null;
                GameObject resFrameObject = m_Clock.m_ResFrames[i].gameObject;
                behavior = resFrameObject.GetComponent<GuiBehavior>();
                resFrame = resFrameObject.GetComponent<ResFrame>();
                if (behavior != null)
                {
                    // The frame stores the resource enum's integer value, not the loop index, so
                    // display order and resource identity stay separate.
                    int modIndex = (int)type;
                    resFrame.ResourceFrame = modIndex;
                    frameCountOffset += (behavior.GetComponent<Renderer>() as SpriteRenderer).bounds.size.x;
                    frames.Add(behavior);
                }
                    // Every resource type is registered with the resource manager, even when its
                    // frame has no GuiBehavior.
                    resourceManager.InitializeResource(type, resFrame);     
            }
        }

        if (m_ScorePrefab != null)
        {
            m_Score = (Instantiate(m_ScorePrefab) as GameObject).GetComponent<Score>();   
            m_ScoreDefaultRspOffset = m_Score.GetComponent<GuiResponsive>().Offset;                       // for iPhone5 correction
        }
        
        // The DebugMenu component is added only for gold or silver save profiles.
        if (Singleton<SaveManager>.Instance.IsGoldProfile || Singleton<SaveManager>.Instance.IsSilverProfile)
        {
            gameObject.AddComponent<DebugMenu> ();
        }
 
        Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
        // Clears input state so a click or key held during the scene load does not act on the
        // first frame of the level.
        Input.ResetInputAxes();
        
    }

    void Update()
    {
        // Escape skips only while a dialogue is playing; OnEscPressed does the same for callers
        // outside the Update loop.
        if (Input.GetKeyUp(KeyCode.Escape) && m_DialogueMenu.IsDialogueActive)
        {
            m_DialogueMenu.SkipAction();
        }
    }

    /// <summary>
    /// The offsets are always rebuilt from the defaults captured in Start, so repeated calls do not
    /// accumulate. LandscapeLeft moves the menu button left by m_LumiaOffset and resets the clock
    /// and score. LandscapeRight moves the clock and score right by m_LumiaOffset and resets the
    /// menu button. Any other orientation changes nothing.
    /// </summary>
    public void LumiaGUICorrection()
    {
        if (UnityEngine.Screen.orientation == ScreenOrientation.LandscapeLeft)
        { 
            m_MenuButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_MenuButtonDefaultRspOffset.x - m_LumiaOffset, m_MenuButtonDefaultRspOffset.y);
            m_Clock.GetComponent<GuiResponsive>().Offset = new Vector2(m_ClockDefaultRspOffset.x, m_ClockDefaultRspOffset.y);
            m_Score.GetComponent<GuiResponsive>().Offset = new Vector2(m_ScoreDefaultRspOffset.x, m_ScoreDefaultRspOffset.y);
        }
        else if (UnityEngine.Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            m_Clock.GetComponent<GuiResponsive>().Offset = new Vector2(m_ClockDefaultRspOffset.x + m_LumiaOffset, m_ClockDefaultRspOffset.y);
            m_MenuButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_MenuButtonDefaultRspOffset.x, m_MenuButtonDefaultRspOffset.y);
            m_Score.GetComponent<GuiResponsive>().Offset = new Vector2(m_ScoreDefaultRspOffset.x + m_LumiaOffset, m_ScoreDefaultRspOffset.y);
        }
    }


    /// <summary>
    /// Unbinds this object from the EventManager only while that singleton still exists, since
    /// during shutdown it may already be gone.
    /// </summary>
    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
        if (Singleton<EventManager>.Instance)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

    void InitializeGoals()
    {
        // Goals are not handed to the briefing menu in the scene named QATestScene.
        if (Application.loadedLevelName != "QATestScene")
        {
            m_BriefingMenu.initGoals(m_Goals);
        }
            
        
        // The intro dialogue, when present, takes the place of opening the briefing here.
        if (Singleton <LevelManager>.Instance.CurrentLevel.IntroDialogue != string.Empty)
        {
            m_DialogueMenu.PlayDialogue(Singleton<LevelManager>.Instance.CurrentLevel.IntroDialogue);
        }
        else
        {
            // Passing true resumes time instead of freezing it.
            showBriefingMenu (true);
        }
    }

    public void TriggerDialogue(string dialogue)
    {
        // The game world is paused before the dialogue starts, so play is halted for the whole
        // dialogue.
        GameWorld.Instance.Pause();
        m_DialogueMenu.PlayDialogue(dialogue);
    }

    /// <summary>
    /// Shows one floating label per nonzero amount of the chosen sign: positive amounts when
    /// positive is true, negative ones otherwise. The labels are stacked so the first shown is
    /// highest. Resource values are matched to ResourceType by array index and special values to
    /// SpecialResourceType the same way.
    /// </summary>
    public void SpawnResourceIndicators(GameObject target, int[] values, int[] valuesSpecial, bool reverse = false, bool positive = true)
    {
        if (m_ResourceIndicators == null)
        {
            m_ResourceIndicators = new List<GameObject>();
        }

        float sizeUnit = 0;
        int count = 0;
        int add;
        
        // count is the total number of labels to be shown across both arrays, which sets the
        // height of the top label.
        if (positive)
        {
            if (values != null)
            {
                count += values.Count(x => x > 0);
           }
            if (valuesSpecial != null)
            {
                count += valuesSpecial.Count(x => x > 0);
            }
        }
        else
        {
            if (values != null)
            {
                count += values.Count(x => x < 0);
            }
            if (valuesSpecial != null)
            {
                count += valuesSpecial.Count(x => x < 0);
            }
        }

        Renderer renderer = m_ResourceImage.GetComponent<Renderer>();
       
        if (renderer != null)
        {
            // Labels are spaced by 80% of the indicator sprite's width, and all sit at one spot if
            // the prefab has no Renderer.
            sizeUnit = renderer.bounds.size.x * 0.8f;
        }

        float offset;

        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
               // Zero entries and entries of the other sign get no label and do not use up a stack
               // slot.
               if (values[i] == 0 || (positive && values[i] < 0) || (!positive && values[i] > 0))
                {
                    continue;
                }
                // With BonusMenu.AddOneRes, each positive resource amount is shown one higher;
                // special values never get this bonus.
                if (BonusMenu.AddOneRes && values[i] > 0)
                {
                    add = 1;
                }
                else
                {
                    add = 0;
                }
                // The offset counts down as labels are spawned. For example, values {2, 0, -1, 3}
                // with positive true and a sizeUnit of 10 give count 2: index 0 is placed at
                // offset 10 and index 3 at offset 0.
                offset = sizeUnit * (count - 1);
                // The conditional binds looser than the addition, so the AddOneRes bonus is
                // applied only when reverse is false; a reversed value is just negated.
                StartCoroutine(SpawnResourceIndicatorImpl(target, (ResourceType)i, reverse ? -values[i] : values[i] + add, offset));
                --count;
            }
        }
        if (valuesSpecial != null)
        {
            for (int i = 0; i < valuesSpecial.Length; i++)
            {
               if (valuesSpecial[i] == 0 || (positive && valuesSpecial[i] < 0) || (!positive && valuesSpecial[i] > 0))
                {
                    continue;
                }
                   
               // With BonusMenu.DoubleCoins, the score entry is doubled in the caller's array
               // itself, so the caller sees the doubled value after this call.
               if (i == (int)SpecialResourceType.Score && BonusMenu.DoubleCoins)
                {
                    valuesSpecial[i] = valuesSpecial[i] * 2;
                }
                   
               offset = sizeUnit * (count - 1);
               StartCoroutine(SpawnSpecialResourceIndicatorImpl(target, (SpecialResourceType)i, reverse ? -valuesSpecial[i] : valuesSpecial[i], offset));
               --count;
            }
        }
    }

    /// <summary>
    /// Each indicator runs as its own coroutine on this menu, so it stops if this object is
    /// destroyed. Its WaitForSeconds use scaled time, so indicators stall while Time.timeScale is
    /// 0.
    /// </summary>
    IEnumerator SpawnResourceIndicatorImpl(GameObject target, ResourceType type, int value, float offset)
    {
        if (m_ResourceIndicators == null)
        {
            m_ResourceIndicators = new List<GameObject>();
        }

        GameObject image = Instantiate(m_ResourceImage) as GameObject;
        TextMeshPro[] labels = image.GetComponentsInChildren<TextMeshPro>();

        foreach (TextMeshPro label in labels)
        {
            // A char plus a string concatenates, so 3 becomes "+3" and -2 becomes " -2" with a
            // leading space.
            label.text = (value > 0 ? '+' : ' ') + value.ToString();
        }
        
        image.GetComponent<ResourceImage>().ResourceType = type;
        Vector3 pos = target.transform.position;
        image.transform.parent = transform;
        pos.y += offset;
        image.transform.position = pos;
        image.transform.parent = transform;
        foreach (var ind in m_ResourceIndicators)
        {
            // An indicator at the exact same position as a live one is moved up by its own sprite
            // height, measured from the base position.
            if (ind.transform.position == image.transform.position)
            {
                image.transform.position = pos + new Vector3(0,image.GetComponent<Renderer>().bounds.size.y, 0);
            }
        }

        m_ResourceIndicators.Add(image);
        Utils.LeanFadeTo(image, 1, m_SpawnResFadeIn, true, true);
        ResourceImage resImage = image.GetComponent<ResourceImage>();
        // MoveUp runs for the full lifetime while the fades run alongside it, so the label is
        // still rising as it fades out.
        resImage.m_Seconds = m_SpawnResFadeIn + m_SpawnResVisible + m_SpawnResFadeOut;
        resImage.m_Startpos = image.transform.position;
        resImage.m_To = image.transform.position + new Vector3(0, m_SpawnResDist, 0);
        resImage.m_Endpos = image.transform.position + new Vector3(0, m_SpawnResDist, 0);
        StartCoroutine(resImage.MoveUp());

        yield return new WaitForSeconds(m_SpawnResFadeIn + m_SpawnResVisible);
        Utils.LeanFadeTo(image, 0, m_SpawnResFadeOut, true, true);
        yield return new WaitForSeconds(m_SpawnResFadeOut);
        // Removed from the overlap list before destruction, so later spawns do not compare against
        // a destroyed object.
        m_ResourceIndicators.Remove(image);
        DestroyImmediate(image);
    }

    /// <summary>
    /// Works like the regular indicator, but sits 20 units higher on top of its stack offset, shows
    /// time values through Utils.TimeToString, and is not tracked for overlap.
    /// </summary>
    IEnumerator SpawnSpecialResourceIndicatorImpl(GameObject target, SpecialResourceType type, int value, float offset)
    {
        GameObject image = Instantiate(m_ResourceImage) as GameObject;
        TextMeshPro[] labels = image.GetComponentsInChildren<TextMeshPro>();
        foreach (TextMeshPro label in labels)
        {
            if (type == SpecialResourceType.Time)
            {
                label.text = (value > 0 ? '+' : ' ') + Utils.TimeToString(Convert.ToSingle(value));
            }
            else
            {          
                label.text = (value > 0 ? '+' : ' ') + value.ToString();
            }
        }
        image.GetComponent<ResourceImage>().SpecialResourceType = type;        
        Vector3 pos = target.transform.position;
        pos.y += offset + 20;
        image.transform.position = pos;
        image.transform.parent = transform;

        Utils.LeanFadeTo(image, 1, m_SpawnResFadeIn, true, true);
        ResourceImage resImage = image.GetComponent<ResourceImage>();
        resImage.m_Seconds = m_SpawnResFadeIn + m_SpawnResVisible + m_SpawnResFadeOut;
        resImage.m_Startpos = image.transform.position;
        resImage.m_To = image.transform.position + new Vector3(0, m_SpawnResDist, 0);
        resImage.m_Endpos = image.transform.position + new Vector3(0, m_SpawnResDist, 0);	
        StartCoroutine(resImage.MoveUp());
        
        yield return new WaitForSeconds(m_SpawnResFadeIn + m_SpawnResVisible);
        Utils.LeanFadeTo(image, 0, m_SpawnResFadeOut, true, true);
        yield return new WaitForSeconds(m_SpawnResFadeOut);
        DestroyImmediate(image);
    }
    
    /// <summary>
    /// Time.timeScale also drives every WaitForSeconds in this class, so pausing here halts
    /// indicator and summary delays as well as play.
    /// </summary>
    public void ResumeGame() 
    {
        Time.timeScale = 1;
    }
    
    public void PauseGame() 
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// Does nothing once the level has finished. The first showing at level start resumes time,
    /// while a later showing freezes time until OnHiddenBriefingMenu resumes it.
    /// </summary>
    public void showBriefingMenu (bool isFirstTime = false)
    {
        if (GameWorld.Instance.IsLevelFinished)
            return;

        if (isFirstTime)
            ResumeGame ();
        else
            Time.timeScale = 0; // Force time stop
     
        // Collisions on game objects are ignored while the menu is open, so clicks do not reach
        // the world; OnHiddenBriefingMenu decides whether to enable them again.
        ObjectBase.IgnoreCollisionsOnObjects = true;
        m_MenuButton.Activate = false;
        m_BonusMenu.EnableComponents(false);
        MenuVisible = true;
        m_BriefingMenu.show ();

        if (m_GuideButtonBeh != null)
            m_GuideButtonBeh.GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// Marks the level finished first, so showBriefingMenu refuses to open afterwards. With an
    /// outro dialogue, the OutroDialogue event fires and the dialogue plays. Without one, GameWorld
    /// continues its level-finished handling at once.
    /// </summary>
    public void ShowOutroDialogue ()
    {
        GameWorld.Instance.SetLevelFinished = true;
        if (Singleton<LevelManager>.Instance.CurrentLevel.OutroDialogue != string.Empty)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.OutroDialogue, null);
            m_DialogueMenu.PlayDialogue (Singleton<LevelManager>.Instance.CurrentLevel.OutroDialogue);
        }
        else
        {
            GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
        }
    }

    /// <summary>
    /// Time is not changed here, unlike the briefing and story menus.
    /// </summary>
    public void ShowFailScreen ()
    {
        ObjectBase.IgnoreCollisionsOnObjects = true;
		m_BonusMenu.EnableComponents(false);
        MenuVisible = true;
		m_FailScreen.Show();
    }

    /// <summary>
    /// Not shown while the fail screen is up. The button and its particle effect are placed 8 units
    /// left of the object named Van, or Van1 if there is no Van; when neither exists, reading its
    /// position throws.
    /// </summary>
    public void ShowFinishButton()
    {
        if (m_FailScreen.Visible)
        {
            return;
        }
        GameObject van = GameObject.Find("Van");
        if (van == null)
        {
            van = GameObject.Find("Van1");
        }
        Vector3 p = van.transform.position;
        p.x -= 8;
        if (m_finishButtonPrefab != null)
        {
            m_FinishButton = Instantiate(m_finishButtonPrefab) as GameObject;
            m_FinishButton.transform.position = p;
            // Clicking hides the tutorial, starts the outro, removes the button, stops the menu
            // button from taking clicks, and destroys every ProgressBar in the scene.
            m_FinishButton.GetComponentInChildren<GuiBehavior>().OnMouseClick = o =>
            {
                Tutorial.Instance.HideTutorial();
                ShowOutroDialogue();
                Destroy(m_FinishButton);
                m_MenuButton.Clickable = false;

                var progBars = GameObject.FindObjectsOfType<ProgressBar>();
                foreach (var prog in progBars)
                {
                    Destroy(prog.gameObject);
                }

            };
        }
        if (m_finishButtonForeworksPrefab != null)
        {
            ParticleSystem p2 = (Instantiate(m_finishButtonForeworksPrefab, p, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
            // The particle system is set not to loop, so the burst plays once.
            p2.loop = false;
        }

        van.GetComponent<Van>().OnFinishButtonAppeared();
        // The tutorial is told about the finish button only on the level with ID a01.
        if (Singleton<LevelManager>.Instance.LevelID == "a01")
        {
            Tutorial.Instance.OnFinishButtonAppeared();
        }
    }

	private void TriggerFireworks()
	{
        // The array is read as seven x,y pairs, one per fireworks instance, each placed at z 1.
        int[] pos = {300, -200, -200, -200, 0, -200, -150, 0, -350, 200, 0, 300, 350, 150};
        this.m_fireworksTriggered = true;
        for (int i = 0; i < 7; i++)
        {
            GameObject fireworks = Instantiate(m_FireworksPrefab, new Vector3(pos[i*2], pos[i*2+1], 1), Quaternion.identity) as GameObject;
            StartCoroutine(Utils.PlayEffect(fireworks.GetComponentInChildren<ParticleSystem>(), false));
        }
	}

	/// <summary>
	/// Started by name through ShowSummaryWithCoroutine, so InterruptSummaryCoroutine can stop it
	/// with StopCoroutine("showSummaryMenu"). The summary is prepared and saved at once, while the
	/// menu itself only appears after m_SummaryMenuFadeInDelay in scaled time.
	/// </summary>
	public IEnumerator showSummaryMenu ()
    {
        Debug.Log("now level has ended");
        showSubtitle(IngameSubtitles.SubtitleType.LevelCompleted, true);
        ObjectBase.IgnoreCollisionsOnObjects = true;
		m_BonusMenu.EnableComponents(false);
		MenuVisible = true;

        // Show fireworks and summary menu
		TriggerFireworks();
        m_SummaryMenu.prepareAndSaveSummary();
        yield return new WaitForSeconds (m_SummaryMenuFadeInDelay);
        m_MenuButton.Clickable = false;
        m_IngameSubtitles.hide();
        // The show coroutine runs on the SummaryMenu component, so it continues even if this
        // coroutine is stopped.
        m_SummaryMenu.StartCoroutine("show");
    }

    /// <summary>
    /// Ends the fade-in wait early and opens the summary at once. The fireworks flag is reset,
    /// though fireworks already spawned keep playing.
    /// </summary>
    void InterruptSummaryCoroutine()
    {
        StopCoroutine("showSummaryMenu");
        m_fireworksTriggered = false;
        m_MenuButton.Activate = false;
        m_IngameSubtitles.hide();
        m_SummaryMenu.StartCoroutine("show");
    }

	public void ShowSummaryWithCoroutine() {
		StartCoroutine("showSummaryMenu");
	}

    /// <summary>
    /// The story menu freezes time; OnHiddenStoryMenu resumes it and restores the controls.
    /// </summary>
    public void showStoryMenu (string triggerStory)
    {
        m_StoryMenu.show (triggerStory);
        m_MenuButton.Activate = false;
		m_BonusMenu.EnableComponents(false);
		MenuVisible = true;
        ObjectBase.IgnoreCollisionsOnObjects = true;
        Time.timeScale = 0;
    }

    public void showSubtitle(IngameSubtitles.SubtitleType type, bool notAProblem=false)
    {
        m_IngameSubtitles.show(type, notAProblem);
    }

    public void showSubtitleWithResources(ObjectBase obj, IngameSubtitles.SubtitleType type, bool notAProblem = false)
    {
        m_IngameSubtitles.showWithResources(obj, type, notAProblem);
    }

    public void hideSubtitles()
    {
        m_IngameSubtitles.hide();
    }

    /// <summary>
    /// Collisions come back only while goals remain incomplete; once every goal is done they stay
    /// off. A blocking tutorial unlocks only its own objects instead of all objects.
    /// </summary>
    public void OnHiddenStoryMenu ()
    {
        ResumeGame ();
        if (!AreGoalsCompleted())
        {
            if (Tutorial.Instance.IsBlocking)
                Tutorial.Instance.UnlockTutorialObjects();
            else
                ObjectBase.IgnoreCollisionsOnObjects = false;
        }
        m_MenuButton.Activate = true;
		m_BonusMenu.EnableComponents(true);
		MenuVisible = false;
    }

    public void OnHiddenBriefingMenu ()
    {
        ResumeGame ();

        // Whether the level has started decides the path: a started level restores play as after a
        // pause, while a level not yet started shows the click-to-start prompt.
        if (GameWorld.Instance.IsLevelStarted)
        {
            if (!AreGoalsCompleted())
            {
                if (Tutorial.Instance.IsBlocking)
                    Tutorial.Instance.UnlockTutorialObjects();
                else
                {
                    ObjectBase.IgnoreCollisionsOnObjects = false;
                    // In thief mode, fields keep their own ignore flag, which is cleared together
                    // with the global one.
                    if (GameWorld.Instance.ThiefMode)
                    {
                        var fs = FindObjectsOfType<FieldThiefMode>();
                        foreach (var f in fs)
                        {
                            f.IgnoreCollisionsOnField = false;
                        }
                    }
                }
                    
            }
            else
            {
                // With every goal completed, collisions are still enabled, unlike
                // OnHiddenStoryMenu, which leaves them off in that case.
                ObjectBase.IgnoreCollisionsOnObjects = false; // Re enable collisons in case level was resumed after it was finished/won
            }
        }
        else
        {
            showSubtitle(IngameSubtitles.SubtitleType.ClickToStart, true);
            // When the tutorial runs first, collisions stay off so the tutorial controls what
            // becomes clickable.
            if (!m_Tutorial.TutorialFirst)
            {
                ObjectBase.IgnoreCollisionsOnObjects = false;
                if (GameWorld.Instance.ThiefMode)
                {
                    var fs = FindObjectsOfType<FieldThiefMode>();
                    foreach (var f in fs)
                    {
                        f.IgnoreCollisionsOnField = false;
                    }
                }
            }
            // The goal effect plays only with non-mobile goals and only when both the effect
            // prefab and the goal bonus widget exist.
            if (!MobileUtils.UseMobileGoals)
            {
                if (m_GoalEffectPrefab != null && m_GoalBonus != null)
                {
                    GameObject fx = Instantiate(m_GoalEffectPrefab) as GameObject;
                    m_GoalBonus.PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());
                }   
            }
        }

        m_MenuButton.Activate = true;
        m_BonusMenu.EnableComponents(true);
        MenuVisible = false;

        if (m_GuideButtonBeh != null)
            m_GuideButtonBeh.GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// Returns false when goals were never created, but true for an empty list, since the loop
    /// finds no incomplete goal.
    /// </summary>
    public bool AreGoalsCompleted () 
    {
        if (m_Goals == null)
            return false;
        for (int i = 0; i < m_Goals.Count; i++)
        {
            if (!m_Goals [i].Completed)
            {
                return false;
            }
        }
        
        return true;
    }

    public int GetGoalsCompletedCount()
    {
        if (m_Goals == null)
            return 0;
        int completed = 0;
        for (int i = 0; i < m_Goals.Count; i++)
        {
            if (m_Goals[i].Completed)
            {
                ++completed;
            }
        }
        return completed;
    }

    /// <summary>
    /// A second click while the guide is open is ignored. The close action only sets Time.timeScale
    /// back to 1, while opening goes through GameWorld.Pause, and the guide shown depends on the
    /// current level ID.
    /// </summary>
    private void OnGuideButtonClick()
    {
        if (m_GuideMenu.Visable)
            return;

        var guideCloseAction = new GuiBehavior.MouseDelegate((GuiBehavior o) =>
        {
            ResumeGame();
        });

        m_GuideMenu.SetGuideMenu(guideCloseAction);
        GameWorld.Instance.Pause();
        m_GuideMenu.show(Singleton<LevelManager>.Instance.LevelID);
    }

    public void OnEscPressed()
    {
        if (m_DialogueMenu.IsDialogueActive)
            m_DialogueMenu.SkipAction();
    }
    
}
