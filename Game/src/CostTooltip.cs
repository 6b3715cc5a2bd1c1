/*
 * Shows a floating tooltip over a hovered level object with its title, the resources its action
 * costs and yields, and a problem line when the action can't be done. Setting Target hides the
 * tooltip and schedules Show after 0.35 seconds. Show and the bound game events call Prepare,
 * which fills the shared m_Costs array, lays out cost and gain frames through PrepareCosts and
 * PrepareGains, picks a problem text and sizes the green or red background. Update places the
 * tooltip near the target in GUI-camera units each frame and pushes it back inside the screen
 * edges. Awake must run first, since it creates the backgrounds and frame pools and finds the text
 * children.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class CostTooltip : MonoBehaviour
{
  public GameObject m_BackgroundGreenPrefab;
  public GameObject m_BackgroundRedPrefab;
  /// <summary>
  /// Instantiated ResourceCount times for the cost row and again for the gain row in Awake, and
  /// must carry a GuiBehavior with a TMProLabel.
  /// </summary>
  public GameObject m_ResourcePrefab; // frame prefab

  /// <summary>
  /// One signed amount per resource slot, rebuilt by Prepare. Negative entries are costs, positive
  /// ones are gains and zero shows nothing. Slots 0-9 hold creature needs, 10 onward the object
  /// costs, and 15 onward the special costs.
  /// </summary>
  private int[] m_Costs = new int[ResourceCount];

  /// <summary>
  /// Frame i in each pool displays slot i of m_Costs, and each pool is parented to its row's text
  /// so the frames move with it.
  /// </summary>
  private GuiBehavior[] m_CostFrames = new GuiBehavior[ResourceCount];
  private GuiBehavior[] m_GainFrames = new GuiBehavior[ResourceCount];

  private TextMeshPro m_Title;
  private TextMeshPro m_Cost;
  private TextMeshPro m_Gain;
  private TextMeshPro m_Problem;
  private TextMeshPro m_Desc;
  private GameObject m_BackgroundGreen;
  private GameObject m_BackgroundRed;

  /// <summary>
  /// These three flags are reset by Prepare, set by PrepareCosts while it colours the labels, and
  /// read back by Prepare to choose a fallback problem.
  /// </summary>
  private bool m_NoResources;
  private bool m_MaxTnt;
  private bool m_MaxOxygen;
  private ObjectBase m_Target;
  /// <summary>
  /// True while faded in. Show returns early when it is set, and UpdateInternal skips refreshing a
  /// chained target while it is set.
  /// </summary>
  private bool m_Shown;
  private Camera m_MainCamera;
  private Camera m_GuiCamera;
  /// <summary>
  /// Slot numbers for the TNT and oxygen costs, set in Awake to the last two of the 21 slots.
  /// </summary>
  private int m_TntIdx;
  private int m_OxygenIdx;
  private Touch m_LastTouch;
  public bool m_FromTouch;

  /// <summary>
  /// Each frame takes 40 by 50 units, so a row of n frames is 40*n wide; three costs give a
  /// 120-wide row.
  /// </summary>
  private static Vector2 ResourceFrameSize = new Vector2(40.0f, 50.0f);
  private static float VerticalOffset = 45.0f;

  // the height of 150 should be the height of a multiple line text = 4 lines
  private static float ChoosableLowerHalfVerticalOffset = 150f;
  private static float ChoosableUpperHalfVerticalOffset = -150f;
  /// <summary>
  /// Recomputed in every Update as 384 divided by the main camera's orthographic size, so the
  /// choice-menu offsets scale with zoom; at size 384 the ratio is 1 and the lower-half offset adds
  /// 150/2 = 75.
  /// </summary>
  private static float ChoosableOffsetRatio = 1f;

  /// <summary>
  /// The margins are static, so every tooltip instance shares them. The left and right margins come
  /// from SetupLangSpecificSpacing, and MarginBottom is rewritten by each Prepare.
  /// </summary>
  private static float MarginLeft = 0.0f;
  private static float MarginTop = 0.0f;
  private static float MarginRight = 0.0f;
  private static float MarginBottom = 0.0f;
  /// <summary>
  /// Gap between the cost and gain rows, used only when both rows are shown and widened for some
  /// languages.
  /// </summary>
  private static float Space = 25.0f;
  private static float CostAndGainOffset = 2.0f;

  private static float ProblemOffset = -8;

  /// <summary>
  /// Size of m_Costs, both frame pools and m_FrameMap; Awake indexes m_FrameMap up to this count,
  /// so the map needs exactly this many entries.
  /// </summary>
  private static int ResourceCount = 21;


  // array, that reads as the frame indexes as sprites in CostFrames-Prefab
  private int[] m_FrameMap = new int[]
  {
        0,   //LogLog
        5,   //Stone
        6,   //Qilin
        7,   //Uyghur
        8,   //Miner
        11,   //Fisher
        12,   //Panda
        15,   //Mole
        16,   //Expert
        18,    //FallingStar
        0,   //ResourceManaCollector
        1,   //ResourceStone
        2,   //ResourceLog
        3,   //ResourceGold
        9,   //ResourceGoldActor
        4,   //ResourcePU
        10,   //ResourceRubySign
        9,    //NewGoldActorFromLumberJack
        13,    //TntSign
        14, //OxygenSign
        17  //Fish
  };

  public bool IsVisible
  {
    get
    {
      return m_Shown;
    }
  }

  public ObjectBase Target
  {
    get
    {
      return m_Target;
    }

    // Assigning a value hides the tooltip at once. For a non-null target that isn't a Mole, it
    // then restarts a 0.35 second delayed Show, so moving quickly across objects shows only the
    // last one; assigning null leaves the tooltip hidden.
    set
    {
      m_Target = value;
      ShowComponents(false);

      if (m_Target is Mole)
      {
        return;
      }

      if (value != null)
      {
        if (value != null)
        {
          // Cancel a pending Show so the delay counts from this assignment.
          if (IsInvoking("Show"))
          {
            CancelInvoke("Show");
          }

          Invoke("Show", 0.35f);
        }
        else
        {
          //case 3rd: hovered from highlighted unit
          if (IsInvoking("Show"))
          {
            CancelInvoke("Show");
          }
          ShowComponents(false);
        }
      }
    }
  }

  public void SetTouch()
  {
    m_FromTouch = true;
  }

  /// <summary>
  /// Called by Invoke after the hover delay. It returns early if the target was cleared in the
  /// meantime or the tooltip is already open; Prepare runs before the fade so content and
  /// background are sized when the tooltip appears.
  /// </summary>
  private void Show()
  {
    if (m_Target == null || m_Shown)
    {
      return;
    }

    Prepare (m_Target);

    gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
    ShowComponents(true);
  }

  /// <summary>
  /// Showing fades to full opacity over 0.2 seconds, and hiding fades to zero almost instantly and
  /// hides every child recursively; the flag records the requested state either way.
  /// </summary>
  private void ShowComponents(bool isTrue)
  {
    if (isTrue)
    {
      Utils.LeanFadeToWithCancels(gameObject, 1.0f, 0.20f, true, true, LeanTweenType.linear);
    }
    else
    {
      Utils.LeanFadeToWithCancels(gameObject, 0.0f, 0.0001f, true, true, LeanTweenType.linear);
      Utils.SetVisibleRecursively (gameObject, false);
    }

    m_Shown = isTrue;
  }

  /// <summary>
  /// Builds the tooltip once: language spacing, camera lookups, the two backgrounds, text
  /// references and one frame per slot for both the cost and gain pools.
  /// </summary>
  private void Awake()
  {
    SetupLangSpecificSpacing();

    m_Shown = true;

    m_MainCamera = Camera.main;
    // Needs an object tagged GuiCamera in the scene; Update uses its orthographic size and aspect
    // for every placement.
    m_GuiCamera = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();

    m_BackgroundGreen = Instantiate(m_BackgroundGreenPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
    m_BackgroundGreen.transform.parent = gameObject.transform;

    m_BackgroundRed = Instantiate(m_BackgroundRedPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
    m_BackgroundRed.transform.parent = gameObject.transform;

    // Children are matched by exact name; a missing title, cost, gain, problem or desc child
    // leaves its field null, and the later calls on it throw.
    foreach (Transform child in transform)
    {
      switch (child.name)
      {
        case "title":
          m_Title = child.GetComponent<TextMeshPro>();
          break;

        case "cost":
          m_Cost = child.GetComponent<TextMeshPro>();
          break;

        case "gain":
          m_Gain = child.GetComponent<TextMeshPro>();
          break;

        case "problem":
          m_Problem = child.GetComponent<TextMeshPro>();
          break;

        case "desc":
          m_Desc = child.GetComponent<TextMeshPro>();
          break;
      }
    }

    //costframes added from prefab costTooltip
    for (int i = 0; i < m_CostFrames.Length; ++i)
    {
      GameObject obj = Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
      // Parenting to the cost text lets PrepareCosts place each frame relative to that text's
      // position.
      obj.transform.parent = m_Cost.transform;
      Utils.SetVisible(obj, false);
      m_CostFrames[i] = obj.GetComponent<GuiBehavior>();

      // Each slot's frame picks the sprite frame listed for that slot in m_FrameMap.
      m_CostFrames[i].FrameGlobal = m_FrameMap[i];
    }

    for (int i = 0; i < m_GainFrames.Length; ++i)
    {
      GameObject obj = Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
      obj.transform.parent = m_Gain.transform;
      Utils.SetVisible(obj, false);
      m_GainFrames[i] = obj.GetComponent<GuiBehavior>();

      m_GainFrames[i].FrameGlobal = m_FrameMap[i];
    }

    m_Title.text = "Object Name";
    m_Cost.text = Singleton<LangManager>.Instance.GetText("cost");
    m_Gain.text = Singleton<LangManager>.Instance.GetText("gain");
    m_Problem.text = string.Empty;

    var evm = Singleton<EventManager>.Instance;
    // A finished object action, a resource change or the half-price bonus re-runs Prepare for the
    // current target, so amounts and red or yellow colours stay current; OnDestroy removes these
    // bindings.
    evm.Bind(GameEvent.ObjectActionFinish, this, (obj) => UpdateInternal());
    evm.Bind(GameEvent.ResourceChanged, this, (obj) => UpdateInternal());
    evm.Bind(GameEvent.BonusHalfPrice, this, (obj) => UpdateInternal());

    // PrepareCosts and CheckResource compare slot numbers against these two values.
    m_TntIdx = 19;
    m_OxygenIdx = 20;

  }

  private void Start()
  {
    ShowComponents(false);
  }

  private void OnDestroy()
  {
    // Unbinds only while the event manager instance still exists.
    if (Singleton<EventManager>.Instance)
    {
      Singleton<EventManager>.Instance.Unbind(this);
    }
  }

  /// <summary>
  /// Event handler that rebuilds the content for the current target, except that a chained target
  /// already on screen is left as shown.
  /// </summary>
  private void UpdateInternal ()
  {
    if (m_Target == null)
    {
      return;
    }

    if (m_Target.Chained && m_Shown)
    {
      return;
    }

    Prepare (m_Target);
  }

  private void Update()
  {
    if (m_Target != null)
    {
      // Converts the target's world offset from the main camera into GUI units by the ratio of the
      // orthographic sizes. With main size 768 and GUI size 384, a target 200 units right of the
      // camera maps to x = 100.
      Vector2 screenPosition = new Vector2((m_Target.transform.position.x - m_MainCamera.transform.position.x) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize, (m_Target.transform.position.y - m_MainCamera.transform.position.y) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize);
      // The red background is in use whenever a problem text is set, so its size drives placement.
      GuiResizable background = (m_Problem.text == string.Empty) ? m_BackgroundGreen.GetComponent<GuiResizable>() : m_BackgroundRed.GetComponent<GuiResizable>();

      // By default the tooltip sits above the target, raised by half the background height, half
      // of VerticalOffset (22.5) and a sixth of the target's Size.x.
      float y = screenPosition.y + background.PixelSize.y * 0.5f + (VerticalOffset / 2.0f) + m_Target.Size.x / 6.0f;

      ChoosableOffsetRatio = 384.0f / Camera.main.orthographicSize;
      // Special height adjustments when the target is shown in the choice menu
      if (IngameMenu.Instance.ChoiceMenu.Target != null)
      {
        // For the choice menu's own target, or a target matched by this name check, the height
        // depends on the menu level and on whether the target is at screen position 0. Levels
        // below 3 keep the default.
        if (m_Target == IngameMenu.Instance.ChoiceMenu.Target || m_Target.name.Contains("NicoleBoatDynamic"))
        {
          int currentLevel = IngameMenu.Instance.ChoiceMenu.TargetLevel;
          int currentScrPos = IngameMenu.Instance.ChoiceMenu.TargetScreenPosition;
          // Level 3 and higher levels differ only in the non-zero position case: level 3 divides
          // the upper offset by 2 and higher levels divide it by 1.4, giving -75 versus about -107
          // at ratio 1.
          if (currentLevel == 3)
          {
            if (currentScrPos == 0)
              y = screenPosition.y + background.PixelSize.y * 0.5f + ChoosableLowerHalfVerticalOffset/2 * ChoosableOffsetRatio + m_Target.Size.x / 6.0f;
            else
              y = screenPosition.y - background.PixelSize.y * 0.5f + ChoosableUpperHalfVerticalOffset/2 * ChoosableOffsetRatio + m_Target.Size.x / 6.0f;
          }
          else if (currentLevel > 3)
          {
            if (currentScrPos == 0)
              y = screenPosition.y + background.PixelSize.y * 0.5f + ChoosableLowerHalfVerticalOffset/2 * ChoosableOffsetRatio + m_Target.Size.x / 6.0f;
            else
              y = screenPosition.y - background.PixelSize.y * 0.5f + ChoosableUpperHalfVerticalOffset/1.4f * ChoosableOffsetRatio + m_Target.Size.x / 6.0f;
          }
        }
      }

      // If the top edge would pass the top of the GUI view, the tooltip flips below the target
      // using the same margins.
      if (y + background.PixelSize.y * 0.5f > m_GuiCamera.orthographicSize)
        y = screenPosition.y - background.PixelSize.y * 0.5f - VerticalOffset / 2.0f - m_Target.Size.x / 6.0f;

      float xOffsetRight = screenPosition.x + background.PixelSize.x * 0.5f;

      // The right bound is aspect times orthographic size. With bound 512, centre 480 and width
      // 100, the right edge is 530, so the tooltip shifts by -18.
      if (xOffsetRight > m_GuiCamera.aspect * m_GuiCamera.orthographicSize) {
        xOffsetRight = -1.0f * ((screenPosition.x + background.PixelSize.x * 0.5f)
          - (m_GuiCamera.aspect * m_GuiCamera.orthographicSize));
      } else {
        xOffsetRight = 0.0f;
      }

      // The extra 10 units only make the left check trigger earlier; the shift itself is the plain
      // overhang. With bound 512 and a left edge at -520, the tooltip moves right by 8.
      float xOffsetLeft = screenPosition.x - background.PixelSize.x * 0.5f - 10;

      if (xOffsetLeft < -m_GuiCamera.aspect * m_GuiCamera.orthographicSize) {
        xOffsetLeft = -1.0f * ((screenPosition.x - background.PixelSize.x * 0.5f) + (m_GuiCamera.aspect
            * m_GuiCamera.orthographicSize));
      } else {
        xOffsetLeft = 0.0f;
      }

      transform.position = new Vector3(screenPosition.x + xOffsetRight + xOffsetLeft, y, transform.position.z);

      if ((m_Target.isDead() == false) || m_Target.areAnyCreaturesSent())
      {
        Target = null;
      }
    }
    else
    {
      // With no target, a tooltip still marked as shown is hidden here.
      if (IsVisible)
      {
        ShowComponents(false);
      }
    }
  }

  /// <summary>
  /// Rebuilds the content from scratch. It zeroes m_Costs and the flags, fills the slots, and
  /// measures each text after ForceMeshUpdate to grow BackgroundSize. It then picks one problem by
  /// priority, stacks the title, rows and problem downward from the top edge, and sizes the chosen
  /// background. Without a LevelObject or balance data it returns after zeroing, and the earlier
  /// texts and positions stay as they were.
  /// </summary>
  private void Prepare(ObjectBase obj)
  {
    m_NoResources = false;
    m_MaxTnt = false;
    m_MaxOxygen = false;

    for (int i = 0; i < m_Costs.Length; ++i)
    {
      m_Costs[i] = 0;
    }

    LevelObject levelObject = ((Component)obj).GetComponent<LevelObject>();
    if (levelObject == null)
    {
      return;
    }

    BalanceManager.ObjectData data = levelObject.Balance;
    if (data == null)
    {
      return;
    }

    Dictionary<HumanResourceType, int> creatures = obj.getCreatureTypesList ();
    foreach (KeyValuePair<HumanResourceType, int> entry in creatures)
    {
      // Creature needs are stored negated so they count as costs; the enum value picks the slot,
      // and CheckResource reads only slots 0-9 as creatures.
      m_Costs[(int)entry.Key] = -entry.Value;
    }

    int[] manaCosts = obj.getObjectCosts();
    for (int i = 0; i < manaCosts.Length; ++i)
    {
      // Object costs keep their own sign, so a negative entry appears in the cost row and a
      // positive one in the gain row.
      m_Costs[10 + i] = manaCosts[i];
    }

    int[] specialCosts = obj.getObjectSpecialCosts();
    for (int i = 0; i < specialCosts.Length; ++i)
    {
      m_Costs[15 + i] = specialCosts[i];
    }

    // Only the first matching problem applies: missing creatures, unreachable, the cantOpen tag, a
    // stand that is not dead, then a boat with a red indicator. Resource-based problems are
    // decided later, after PrepareCosts has set its flags.
    string problem = string.Empty;
    if (!obj.hasEnoughHumanResorces())
    {
      problem = "noActors";
    }
    else if (!obj.IsReachable && !obj.AllowActionWhenNotReachable)
    {
      problem = "noAccess";
    }
    else if (data.SpecialTag == "cantOpen")
    {
      problem = "cantOpen";
    }
    else if (m_Target is PowerUpStand)
    {
      if (!((PowerUpStand)m_Target).isStandDead())
      {
        problem = "NoManaStand";
      }
    }
    else if (m_Target.GetComponent<NicoleBoat>() != null && m_Target.SetIndicatorRed)
    {
      problem = "UnloadSailboat";
    }


    Vector2 BackgroundSize;
    BackgroundSize = new Vector2();

    // The title key is the balance BaseId plus "Name"; ForceMeshUpdate makes the renderer bounds
    // match the new text before they are measured.
    m_Title.text = Singleton<LangManager>.Instance.GetText(levelObject.Balance.BaseId + "Name");
    m_Title.GetComponent<Renderer>().enabled = true;
    m_Title.ForceMeshUpdate();

    BackgroundSize.x = Mathf.Max(BackgroundSize.x, m_Title.GetComponent<Renderer>().bounds.extents.x * 2);
    BackgroundSize.y += m_Title.GetComponent<Renderer>().bounds.extents.y * 2;

    // Each row label is shown only if at least one slot has that sign.
    m_Cost.GetComponent<Renderer>().enabled = (m_Costs.Count(x => x < 0) > 0);
    m_Gain.GetComponent<Renderer>().enabled = (m_Costs.Count(x => x > 0) > 0);

    // The gap counts only when both rows are present.
    float space = (m_Cost.GetComponent<Renderer>().enabled && m_Gain.GetComponent<Renderer>().enabled) ? Space : 0.0f;

    Vector2 costBounds = PrepareCosts(m_Costs, obj);
    Vector2 gainBounds = PrepareGains(m_Costs);

    m_Cost.ForceMeshUpdate();
    m_Gain.ForceMeshUpdate();

    // The width is the larger of the label widths and the frame row widths. Two costs and one gain
    // with Space 25 give 80 + 25 + 40 = 145.
    BackgroundSize.x = Mathf.Max(BackgroundSize.x, m_Cost.GetComponent<Renderer>().bounds.extents.x * 2 + space
      + m_Gain.GetComponent<Renderer>().bounds.extents.x * 2);

    BackgroundSize.x = Mathf.Max(BackgroundSize.x, costBounds.x + space + gainBounds.x);

    if (m_Cost.GetComponent<Renderer>().enabled || m_Gain.GetComponent<Renderer>().enabled)
    {
      // When either row shows, the height grows by one label line plus one 50-unit frame row.
      BackgroundSize.y += Mathf.Max(m_Cost.GetComponent<Renderer>().bounds.extents.y * 2, m_Gain.GetComponent<Renderer>().bounds.extents.y * 2);
      BackgroundSize.y += Mathf.Max(costBounds.y, gainBounds.y);
    }

    // These fallbacks come from the PrepareCosts flags and never replace an earlier problem; a
    // resource shortage outranks the TNT limit, which outranks oxygen.
    if (problem == string.Empty && m_NoResources)
    {
      problem = "noMana";
    }

    if ((problem == string.Empty) && (m_MaxTnt))
    {
      problem = "MaximumTNT";
    }

    if ((problem == string.Empty) && (m_MaxOxygen))
    {
      problem = "MaximumO2";
    }

    // The displayed text is looked up under "problem" plus the chosen id, and the description is
    // cleared so only the problem line is measured.
    if (problem != string.Empty)
    {
      m_Problem.text = Singleton<LangManager>.Instance.GetText("problem" + problem);

      m_Problem.ForceMeshUpdate();

      BackgroundSize.x = Mathf.Max(BackgroundSize.x, m_Problem.GetComponent<Renderer>().bounds.extents.x * 2);
      BackgroundSize.y += m_Problem.GetComponent<Renderer>().bounds.extents.y * 2;

      m_Desc.text = string.Empty;
      m_Desc.ForceMeshUpdate();
    }
    else if ((obj is ExpertShack) && (obj as ExpertShack).AvailableLevels == 1 && (obj.FrameAssist.Frame != 0))
    {
      // display the worker description if the expert shack is in some level > 0.
      m_Problem.text = string.Empty;
      m_Problem.ForceMeshUpdate();

      // The level-0 worker description is shown and counted into the background only for an expert
      // shack with exactly one available level and a non-zero frame.
      m_Desc.text = (obj as ExpertShack).GetWorkerDesc(0);
      m_Desc.ForceMeshUpdate();

      BackgroundSize.x = Mathf.Max(BackgroundSize.x, m_Desc.GetComponent<Renderer>().bounds.extents.x * 2);
      BackgroundSize.y += m_Desc.GetComponent<Renderer>().bounds.extents.y * 2;

      m_Desc.GetComponent<Renderer>().enabled = true;
    }
    else
    {
      // With neither a problem nor a description, both texts are emptied, which also makes the
      // green background the one chosen below.
      m_Desc.text = string.Empty;
      m_Desc.ForceMeshUpdate();

      m_Problem.text = string.Empty;
      m_Problem.ForceMeshUpdate();
    }

    // always calculate bottom margin before y is used, as bottom margin is also dependant of the visibilty of the description. can lead to dead touch zone if not done!
    if (m_Problem.text != string.Empty)
      MarginBottom = 0.0f;
    else
      MarginBottom = -4;

    // Layout starts at the top edge: the tooltip position is treated as the background centre, so
    // half the height is added. A height of 120 starts 60 above the centre, adjusted by
    // MarginBottom/2 (-2 when there is no problem).
    Vector2 pos = new Vector2(gameObject.transform.position.x + MarginLeft * 0.5f - MarginRight * 0.5f, gameObject.transform.position.y + BackgroundSize.y * 0.5f - MarginTop * 0.5f + MarginBottom * 0.5f);

    pos.y -= m_Title.GetComponent<Renderer>().bounds.extents.y;
    m_Title.transform.position = new Vector3(pos.x, pos.y + 5.0f, m_Title.transform.position.z);

    // Dropping by half the title and half the cost label reaches the row line. The cost label
    // shifts left by half the gain width and the gain label right by half the cost width, so the
    // two rows sit side by side around the centre.
    pos.y -= m_Title.GetComponent<Renderer>().bounds.extents.y + m_Cost.GetComponent<Renderer>().bounds.extents.y + CostAndGainOffset;
    m_Cost.transform.position = new Vector3(pos.x - gainBounds.x * 0.5f - space * 0.5f, pos.y, m_Cost.transform.position.z);
    m_Gain.transform.position = new Vector3(pos.x + costBounds.x * 0.5f + space * 0.5f, pos.y, m_Gain.transform.position.z);

    if (m_Cost.GetComponent<Renderer>().enabled || m_Gain.GetComponent<Renderer>().enabled)
    {
      // Moves past the frame row and the label halves to the line where the problem text goes.
      pos.y -= costBounds.y + m_Cost.GetComponent<Renderer>().bounds.extents.y + m_Problem.GetComponent<Renderer>().bounds.extents.y;
    }
    else
    {
      //if cost and gain are disabled move the title a little lower to keep realtivly lower
      m_Title.transform.position -= new Vector3(0.0f, 7.0f, 0.0f);
    }

    //placing of the problem in middle dependent of the box size to work with different language descriptions
    m_Problem.transform.position = new Vector3(pos.x, pos.y + ProblemOffset, m_Title.transform.position.z);
    pos.y -= m_Cost.GetComponent<Renderer>().bounds.extents.y;

    GuiResizable resizeable;

    // The problem's visibility and the choice of red or green background both follow whether a
    // problem text was set.
    Utils.SetVisible(m_Problem.gameObject, m_Problem.text != string.Empty);

    Utils.SetVisible(m_BackgroundGreen, m_Problem.text == string.Empty);
    Utils.SetVisible(m_BackgroundRed, m_Problem.text != string.Empty);
    resizeable = (m_Problem.text == string.Empty) ? m_BackgroundGreen.GetComponent<GuiResizable>() : m_BackgroundRed.GetComponent<GuiResizable>();
    // The margins are added on top of the measured content size.
    resizeable.PixelSize = new Vector2(BackgroundSize.x + MarginLeft + MarginRight, BackgroundSize.y + MarginTop + MarginBottom);
  }

  /// <summary>
  /// Lays out one frame per negative slot, in slot order, as a row centred under the cost text.
  /// Each label is coloured red when the amount can't be met and yellow otherwise, and the flags
  /// Prepare reads are set. It returns the row size: 40 per cost by 50 high.
  /// </summary>
  private Vector2 PrepareCosts(int[] values, ObjectBase obj)
  {
    int costsCount = values.Count(x => x < 0);
    float cornerX = ResourceFrameSize.x * costsCount;

    int currentCost = 0;
    for (int i = 0; i < m_CostFrames.Length; ++i)
    {
      GuiBehavior frame = m_CostFrames[i];
      Utils.SetVisible(frame.gameObject, false);

      // The TNT and oxygen slots are checked against their stand limits before the sign test, so
      // their colour and flag update even without a cost; for a negative slot the resource check
      // below sets the colour again.
      if ((i == m_TntIdx) && (GameWorld.Instance.Demostand != null))
      {
        if (!GameWorld.Instance.Demostand.CheckStandTNTCount(values[m_TntIdx], false))
        {
          frame.TMProLabel.color = new Color(1.0f, 0.2f, 0.2f, frame.TMProLabel.color.a);
          m_MaxTnt = true;
        }
        else
        {
          frame.TMProLabel.color = new Color(1.0f, 1.0f, 0.4f, frame.TMProLabel.color.a);
        }
      }

      if ((i == m_OxygenIdx) && (GameWorld.Instance.DiverStand != null))
      {
        if (!GameWorld.Instance.DiverStand.CheckStandOxygenCount(values[m_OxygenIdx], false))
        {
          frame.TMProLabel.color = new Color(1.0f, 0.2f, 0.2f, frame.TMProLabel.color.a);
          m_MaxOxygen = true;
        }
        else
        {
          frame.TMProLabel.color = new Color(1.0f, 1.0f, 0.4f, frame.TMProLabel.color.a);
        }
      }

      if (values[i] >= 0)
      {
        continue;
      }

      // Frames without a parent are skipped and stay hidden.
      if (frame.transform.parent == null)
      {
        continue;
      }

      Vector3 parentPosition = frame.transform.parent.transform.position;
      if (!CheckResource(i, -values[i]))
      {
        frame.TMProLabel.color = new Color(1.0f, 0.2f, 0.2f, frame.TMProLabel.color.a);
        m_NoResources = true;
      }
      else
      {
        frame.TMProLabel.color = new Color(1.0f, 1.0f, 0.4f, frame.TMProLabel.color.a);
      }

      // Slot 15 shows the object's HasWater value over the required amount, slot 16 (ResourceCount
      // - 5) is formatted with Utils.TimeToString, and every other slot shows the positive amount.
      if (i == 15)
      {
        frame.TMProLabel.text = obj.HasWater + "/" + (-values[i]).ToString();
      }
      else if (i == ResourceCount - 5)
      {
        frame.TMProLabel.text = Utils.TimeToString(System.Convert.ToSingle(values[i]));
      }
      else
      {
        frame.TMProLabel.text = (-values[i]).ToString();
      }

      float resourceOffset = 4.0f;

      // The first frame sits (cornerX - 40)/2 left of the label, and each next frame sits 40
      // further right. Three costs land at -40, 0 and +40, each 29 units below the label (half of
      // 50 plus 4).
      frame.transform.position = new Vector3(
          parentPosition.x - ((cornerX - ResourceFrameSize.x) * 0.5f)
          + currentCost * ResourceFrameSize.x,
          parentPosition.y - ResourceFrameSize.y * 0.5f - resourceOffset, parentPosition.z);

      Utils.SetVisible(frame.gameObject, true);
      currentCost++;
    }

    return new Vector2(cornerX, ResourceFrameSize.y);
  }

  /// <summary>
  /// Mirrors PrepareCosts for positive slots, without resource checks or colouring, and prefixes
  /// each amount with a plus sign.
  /// </summary>
  private Vector2 PrepareGains(int[] values)
  {
    int costsCount = values.Count(x => x > 0);
    float cornerX = ResourceFrameSize.x * costsCount;

    int currentCost = 0;
    for (int i = 0; i < m_GainFrames.Length; ++i)
    {
      GuiBehavior frame = m_GainFrames[i];
      Utils.SetVisible(frame.gameObject, false);

      if (values[i] <= 0)
      {
        continue;
      }

      if (frame.transform.parent == null)
      {
        continue;
      }

      Vector3 parentPosition = frame.transform.parent.transform.position;

      if (i == ResourceCount-5)
      {
        frame.TMProLabel.text = "+" + Utils.TimeToString(System.Convert.ToSingle(values[i]));
      }
      else if (BonusMenu.AddOneRes && i < 15)
      {
        frame.TMProLabel.text = "+" + (values[i]+1).ToString();
      }
      else if (BonusMenu.DoubleCoins && i ==  ResourceCount-3)
      {
        frame.TMProLabel.text = "+" + (values[i]*2).ToString();
      }
      else
      {
        frame.TMProLabel.text = "+" + values[i].ToString();
      }

      float resourceOffset = 4.0f;

      frame.transform.position = new Vector3(
          parentPosition.x - ((cornerX - ResourceFrameSize.x) * 0.5f)
          + currentCost * ResourceFrameSize.x,
          parentPosition.y - ResourceFrameSize.y * 0.5f - resourceOffset, parentPosition.z);

      Utils.SetVisible(frame.gameObject, true);
      currentCost++;
    }

    return new Vector2(cornerX, ResourceFrameSize.y);
  }

  /// <summary>
  /// Maps a slot number back to its resource kind: 0-9 are creature types, 10-14 are resource types
  /// offset by 10, and the TNT and oxygen slots are compared with the special stock. Any other
  /// index returns true, so costs in slots 15-18 are never coloured red here.
  /// </summary>
  public bool CheckResource(int index, int amount)
  {
    var rm = Singleton<ResourceManager>.Instance;

    if (index >= 0 && index < 10)
    {
      return rm.CheckHumanResource((HumanResourceType)index, amount);
    }
    else if (index >= 10 && index < 15)
    {
      return rm.CheckResource((ResourceType)(index - 10), amount);
    }
    else if (index == m_TntIdx)
    {
      return (amount <= Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Tnt));
    }
    else if (index == m_OxygenIdx)
    {
      return (amount <= Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Oxygen));
    }

    return true;
  }

  private void ForceTMProLabelsMeshUpdate()
  {
    m_Title.ForceMeshUpdate();
    m_Cost.ForceMeshUpdate();
    m_Gain.ForceMeshUpdate();
    m_Problem.ForceMeshUpdate();
  }

  /// <summary>
  /// Widens the row gap and the side margins for languages checked here; other languages keep a gap
  /// of 25 and margins of 0.
  /// </summary>
  private void SetupLangSpecificSpacing()
  {
    if (Singleton<LangManager>.Instance.IsSpanish)
    {
      Space = 50.0f;
      MarginLeft = 5.0f;
      MarginRight = 5.0f;
    }
    else if (Singleton<LangManager>.Instance.IsGerman)
    {
      Space = 50.0f;
      MarginLeft = 5.0f;
      MarginRight = 5.0f;
    }
    else if (Singleton<LangManager>.Instance.IsRussian)
    {
      Space = 35.0f;
      MarginLeft = 5.0f;
      MarginRight = 5.0f;
    }
    else if (Singleton<LangManager>.Instance.IsPortuguese)
    {
      Space = 40.0f;
      MarginLeft = 5.0f;
      MarginRight = 5.0f;
    }
    else if (Singleton<LangManager>.Instance.IsItalian)
    {
      Space = 36.0f;
      MarginLeft = 5.0f;
      MarginRight = 5.0f;
    }
    else if (Singleton<LangManager>.Instance.IsJapanese)
    {
      Space = 40.0f;
      MarginLeft = 5.0f;
    }
    else if (Singleton<LangManager>.Instance.IsPolish)
    {
      Space = 40.0f;
    }
    else if (Singleton<LangManager>.Instance.IsFrench)
    {
      Space = 36.0f;
    }
  }
}
