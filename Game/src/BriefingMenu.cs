/*
 * Builds and runs the level briefing popup. On Awake it hides itself and fills its named child
 * objects (chapter, title, story, head sprite, bonus clue and button) from the localisation and
 * level data of the current level. On mobile goals it also subscribes to goal and level-start
 * events. Goal rows come either from initGoals, which takes an existing Goal list, or from
 * SetContent, which rebuilds all content and goals for a given level ID; both lay the rows out
 * through updateGoals. The popup stays hidden until show() turns its renderers and colliders back
 * on and fades it in, and its button calls hide(). A goal change received in between sets
 * m_UpdateRequired, so the next show() redoes the layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class BriefingMenu : MonoBehaviour
{
    public GameObject m_BriefGoalPrefab;		            	//Object prefab for the goals
    /// <summary>
    /// Searched by sprite name in setBriefHead; the first sprite whose name matches is used.
    /// </summary>
    public List<Sprite> m_Heads;			        //Takes reference to the heafs from editor
    public float m_BriefFadeTime;               //Takes reference to fade time

    /// <summary>
    /// Applied to each goal object's local scale and folded into m_ScaleX and m_ScaleY, which scale
    /// the layout spacing.
    /// </summary>
    public float m_BriefGoalScale;              //Takes reference to the briefgoalscale
    /// <summary>
    /// One instance of m_BriefGoalPrefab per goal, at the same index as the matching entry in
    /// m_Goals.
    /// </summary>
    GameObject[] m_GoalsObjects;                //Gets a number of goal objects

    string m_LevelID;                           //Gets the current level ID
    bool m_IsBonusDesignGoal;                   //Checks if the bonus design goal is true/false
    /// <summary>
    /// Menu scale times m_BriefGoalScale; multiplies the vertical row step and the offsets in
    /// updateGoals.
    /// </summary>
    float m_ScaleY;
    float m_ScaleX;


    /// <summary>
    /// Largest goal count that updateGoals lays out one per row; with more goals it packs up to two
    /// per line instead.
    /// </summary>
    int m_MaxLines;                             //Have a maxlines of goals

    int m_NumberOfGoals;
    List<Goal> m_Goals;			                //Containes a goal list

    public Vector2 m_InitPosition;              //Sets a initial position
    /// <summary>
    /// Set by GoalUpdated while goal text changes, and consumed by show() to redo the layout once.
    /// </summary>
    bool m_UpdateRequired;

    TextMeshPro m_Chapter;
    TextMeshPro m_Title;

    public float m_AsianLineSpacing;            //Asian line spacing of the briefing menu
    public float m_LatinLineSpacing;            //latin line spacing of the briefing menu
    public float m_RussianLineSpacing;          //Russian line spacing of the briefing menu

    /// <summary>
    /// Kept in step with showComponents and hideComponents so other code can ask whether the popup
    /// is on screen.
    /// </summary>
    public bool m_Visible;
    private void Awake()
    {
        m_UpdateRequired = false;

        transform.position = m_InitPosition;

        m_LevelID = Singleton<LevelManager>.Instance.LevelID;
        // Any non-empty bonus design goal on the current level counts as a bonus; in the QA test
        // scene the flag keeps its default false.
        if(Application.loadedLevelName != "QATestScene")
            m_IsBonusDesignGoal = Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal != string.Empty;

        m_ScaleX = gameObject.transform.localScale.x * m_BriefGoalScale;
        m_ScaleY = gameObject.transform.localScale.y * m_BriefGoalScale;


        // In the QA test scene setup stops here, so the menu is neither hidden nor filled with
        // level text.
        if (Application.loadedLevelName == "QATestScene")
            return;

        // Hidden before filling, so the popup shows nothing until show() is called.
        hideComponents();

        // Brief menu content
        foreach (Transform briefObject in gameObject.transform)
        {
            // Children are matched by exact object name; any child with another name is left
            // untouched.
            switch (briefObject.name)
            {
                case "briefBonus":
                    setBriefBonus(briefObject);
                    break;
                case "briefTitle":
                    setBriefTitle(briefObject);
                    break;
                case "briefChapter":
                    setBriefChapter(briefObject);
                    break;
                case "briefIntroFrameLong":
                    setBriefStory(briefObject);
                    setBriefHead(briefObject);
                    break;
                case "button":
                    setBriefButton(briefObject);
                    break;
            }
        }

        // Goal rows are only refreshed by events when mobile goals are in use; OnDestroy removes
        // both bindings.
        if (MobileUtils.UseMobileGoals)
        {
            Singleton<EventManager>.Instance.Bind(GameEvent.GoalUpdated, this,
                delegate(object param) { GoalUpdated(param as Goal); });

            Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this,
                    delegate(object param) { OnLevelStarted(); });
        }
    }

    void setBriefChapter(Transform briefObject)
    {
        LangManager lang = Singleton<LangManager>.Instance;
        // The localised template holds [CHAPTER], [NUMBER] and [TITLE] placeholders, which are
        // filled in below.
        string chapterTextFormat = lang.GetText("briefChapterTitle");

        string chapterVariable = "chapter";
        // Levels marked "Special" take the "specialChapter" label instead of "chapter".
        if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "Special")
        {
            chapterVariable = "specialChapter";
        }

        chapterTextFormat = chapterTextFormat.Replace("[CHAPTER]", lang.GetText(chapterVariable));
        chapterTextFormat = chapterTextFormat.Replace("[NUMBER]", lang.GetText(m_LevelID + "_number"));
        // The title placeholder is blanked because setBriefTitle writes the level title into its
        // own text object.
        chapterTextFormat = chapterTextFormat.Replace("[TITLE]", string.Empty);
        m_Chapter = briefObject.GetComponentInChildren<TextMeshPro>();
        m_Chapter.text = chapterTextFormat;
        // Rebuilds the text mesh right away so its bounds match the new text within the same
        // frame.
        m_Chapter.ForceMeshUpdate();
    }

    void setBriefTitle(Transform briefObject)
    {
        LangManager lang = Singleton<LangManager>.Instance;

        string title = lang.GetText(m_LevelID + "_title");
        m_Title = briefObject.GetComponentInChildren<TextMeshPro>();
        m_Title.text = title;
        m_Title.ForceMeshUpdate();
    }

    void setBriefStory(Transform briefObject)
    {
        LangManager lang = Singleton<LangManager>.Instance;
        briefObject.GetComponentInChildren<TextMeshPro>().text = lang.GetText(m_LevelID + "_briefing");
    }

    void setBriefHead(Transform briefObject)
    {
        if (Application.loadedLevelName == "QATestScene")
            return;

        // Sprite name is built from the level's Head value; for example a Head of "Owl" looks for
        // a sprite named "briefOwlLong".
        string hName = "brief" + Singleton<LevelManager>.Instance.CurrentLevel.Head + "Long";

        Transform headTransform = briefObject.FindChild("briefHead");
        // If no sprite in m_Heads matches, the head keeps whatever sprite it already had.
        foreach (Sprite head in m_Heads)
        {
            if (head.name == hName)
            {
                headTransform.GetComponent<SpriteRenderer>().sprite = head;
                break;
            }
        }
    }

    void setBriefBonus(Transform briefObject)
    {
        LangManager lang = Singleton<LangManager>.Instance;

        // Without a bonus goal the text is left as is; showComponents later switches off the bonus
        // renderers.
        if (m_IsBonusDesignGoal)
        {
            string clue = lang.GetGoalText(Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal);
            briefObject.GetComponentInChildren<TextMeshPro>().text = lang.GetText("briefBonusGoalClue") + " " + clue;
        }
    }

    void setBriefButton(Transform briefObject)
    {
        briefObject.GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("briefButtonBegin");
        // Clicking the begin button closes the popup through hide().
        briefObject.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior o) { hide(); };
    }

    public void initGoals(List<Goal> goals)
    {
        m_NumberOfGoals = goals.Count;
        // An empty list returns before any field is touched, which matters because updateGoals
        // reads m_GoalsObjects[0].
        if (m_NumberOfGoals == 0)
            return;

        m_GoalsObjects = new GameObject[m_NumberOfGoals];
        m_Goals = goals;
        m_UpdateRequired = false;
        // One fewer single-row slot when the bonus clue is shown, so four goals with a bonus go to
        // the packed two-per-line layout.
        m_MaxLines = m_IsBonusDesignGoal ? 3 : 4;

        // Create goals
        for (int i = 0; i < m_NumberOfGoals; i++)
        {
            m_GoalsObjects[i] = Instantiate(m_BriefGoalPrefab);
            m_GoalsObjects[i].transform.parent = gameObject.transform;
            m_GoalsObjects[i].transform.localScale = new Vector3(m_BriefGoalScale, m_BriefGoalScale, 1);

            // Set text and force update to calculate size bounds
            m_GoalsObjects[i].GetComponentInChildren<TextMeshPro>().text = goals[i].Text;
            // Forcing the mesh update makes the text renderer bounds valid before updateGoals
            // measures them.
            m_GoalsObjects[i].GetComponentInChildren<TextMeshPro>().ForceMeshUpdate();
        }

        // Layout runs while the goals are still hidden; show() makes them visible later.
        updateGoals();

        // Hide goals: only transition to shown when we know the popup is visible
        for (int i = 0; i < m_NumberOfGoals; i++)
            m_GoalsObjects[i].GetComponentInChildren<BriefGoal>().ShowComponents(false);
    }

    void updateGoals()
    {
        // Rows start 20 units below the menu origin and step down 35 units times m_ScaleY; with
        // m_ScaleY of 1, three goals sit at 0, -35 and -70 from that start.
        Vector3 iPosition = gameObject.transform.position - new Vector3(0, 20, 0);
        Vector3 ydStep = new Vector3(0, -35.0f * m_ScaleY, 0);

        // Move one line up for bonus design goal and shift due to text being taller
        float bonusYOffset = -73;
        float nonBonusYOffset = -98;

        // Calculate size before transform
        Bounds bounds = m_GoalsObjects[0].GetComponentInChildren<SpriteRenderer>().GetComponent<Renderer>().bounds;
        // Half-size of the first goal's sprite, kept in x only, used as the icon width when
        // spacing goals side by side.
        Vector3 extents = bounds.extents;
        extents.y = extents.z = 0;

        int lines = 1;
        // Few enough goals: each takes its own row and is shifted left by its text's half-width
        // plus 5.
        if (m_MaxLines >= m_NumberOfGoals)
        {
            for (int i = 0; i < m_NumberOfGoals; i++)
            {
                m_GoalsObjects[i].GetComponentInChildren<TextMeshPro>().ForceMeshUpdate();
                Vector3 bboxExtends = m_GoalsObjects[i].GetComponentInChildren<TextMeshPro>().GetComponent<Renderer>().bounds.extents;
                m_GoalsObjects[i].transform.position = ydStep * i + iPosition;
                m_GoalsObjects[i].transform.position -= new Vector3(bboxExtends.x + 5, 0, 0);
            }
            lines = m_NumberOfGoals;
        }
        else
        {
            // Parent box
            float parentWidth = gameObject.transform.FindChild("briefBgLong").GetComponent<Renderer>().bounds.size.x - 40;
            float lineCursor = 0;
            int lastLine = 0;	// Count the Goals placed on the same line (0, 1 or 2)
            // Horizontal gap between two goals on a line, scaled with the menu.
            Vector3 lineMargin = new Vector3(10 * m_ScaleX, 0, 0);
            // Loop
            for (int i = 0; i < m_NumberOfGoals; i++)
            {
                // Reset to the origin so the later += iPosition sets an absolute position instead
                // of adding to an old one.
                m_GoalsObjects[i].transform.position = new Vector3(0, 0, 0);
                MeshRenderer tmTextRenderer = m_GoalsObjects[i].transform.GetComponentInChildren<MeshRenderer>();
                // Get object dimensions (position is at the center of the object so it is the half the width)
                float currObjXSize = m_GoalsObjects[i].transform.GetComponent<Renderer>().bounds.extents.x + tmTextRenderer.GetComponent<Renderer>().bounds.extents.x;
                float currObjXWidth = 2 * currObjXSize;
                
                // Starts a new line when the goal would not fit or the line already holds two.
                // Example with m_ScaleX 1 and parentWidth 300: a 120-wide goal starts the line
                // (cursor 120), a 150-wide one fits since 150+120+10=280, and a third goal always
                // wraps.
                if ((currObjXWidth + lineCursor + lineMargin.x) > parentWidth || lastLine == 2)
                {
                    // New Line
                    lines++;
                    iPosition += ydStep;
                    lastLine = 0;
                    lineCursor = 0;
                }
                else if (lastLine == 1)
                {
                    // Center all previously set goals -> decrement goal position
                    Vector3 delta = new Vector3(currObjXSize, 0, 0);
                    delta += lineMargin;
                    delta -= extents;
                    // Move the preciding goal to the left
                    m_GoalsObjects[i - 1].transform.position -= delta;
                }
                lastLine++;
                m_GoalsObjects[i].transform.position += iPosition;

                // The second goal on a line sits right of the first goal's text bounds, after the
                // margin and icon half-width, at the current row's height.
                if (lastLine == 2)
                {
                    m_GoalsObjects[(i - 1)].transform.FindChild("briefGoalText").GetComponent<TextMeshPro>().ForceMeshUpdate();
                    Vector3 newPosition = m_GoalsObjects[(i - 1)].transform.FindChild("briefGoalText").GetComponent<Renderer>().bounds.max;
                    newPosition += (lineMargin + extents);
                    newPosition.y = iPosition.y;
                    newPosition.z = 0;
                    m_GoalsObjects[i].transform.position = newPosition;
                }
                else
                {
                    // The first goal on a line is centred on the row origin by moving it left by
                    // its half-width, and its width is added to the line cursor.
                    Vector3 delta = new Vector3(currObjXSize, 0, 0);
                    m_GoalsObjects[i].transform.position -= delta;
                    lineCursor += currObjXWidth;
                }
            }
        }

        // Center all lines vertically, by incrementing goal position y value
        Vector3 yOffset = new Vector3(0, m_IsBonusDesignGoal ? bonusYOffset : nonBonusYOffset, 0);
        yOffset.y *= m_ScaleY;
        yOffset.y -= ydStep.y * (lines / 2f);
        for(int i = 0; i < m_NumberOfGoals; i++)
        {
            m_GoalsObjects[i].transform.position += yOffset;
        }

    }

    public void show()
    {
        // Components are turned on before any relayout so the renderer bounds read by updateGoals
        // are live.
        showComponents();
        
        if (m_UpdateRequired)
        {
            updateGoals();
            m_UpdateRequired = false;
        }

        // Clears the cost tooltip and indicator targets so they do not show over the popup.
        IngameMenu.Instance.CostTooltip.Target = null;
        IngameMenu.Instance.Indicator.Target = null;

        Utils.LeanFadeFrom(gameObject, 0.0f, m_BriefFadeTime, 0.1f, true, true);
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform);
    }

    public void hide()
    {
        hideComponents();
        // IngameMenu is notified after the popup is hidden.
        IngameMenu.Instance.OnHiddenBriefingMenu();
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform);
    }

    private void showComponents()
    {
        // Enables every child renderer, including goal rows and the bonus clue, before the steps
        // below narrow that down.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = true;
        }

        // Reenable brief goal components
        BriefGoal[] goals = transform.GetComponentsInChildren<BriefGoal>();
        foreach (BriefGoal goal in goals)
        {
            // Goal rows also turn on their own components, which initGoals switched off.
            goal.ShowComponents(true);
        }

        PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach (PolygonCollider2D collider in colliders)
        {
            collider.enabled = true;
        }

        // Must come after the blanket enable above; otherwise the bonus frame and text would show
        // on levels with no bonus goal.
        if (!m_IsBonusDesignGoal)
        {
            Transform bonus = gameObject.transform.FindChild("briefBonus");
            bonus.GetComponent<Renderer>().enabled = false;
            bonus.GetComponentInChildren<MeshRenderer>().GetComponent<Renderer>().enabled = false;
        }

        m_Visible = true;
    }

    private void hideComponents()
    {
        // Only renderers and colliders are switched off here; the goal rows need no separate call
        // because their renderers are children too.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = false;
        }

        PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach (PolygonCollider2D collider in colliders)
        {
            collider.enabled = false;
        }
        m_Visible = false;
    }

    private void OnDestroy()
    {
        // Checked first because the EventManager singleton may already be gone when this object is
        // destroyed.
        if (Singleton<EventManager>.Instance != null)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

    private void GoalUpdated(Goal goal)
    {
        // Only marks the layout as stale; the relayout happens on the next show().
        m_UpdateRequired = true;

        // Finds the row by reference identity in the list given to initGoals or built by
        // SetContent.
        int goalId = m_Goals.FindIndex(o => o == goal);
        m_GoalsObjects[goalId].GetComponentInChildren<TextMeshPro>().text = goal.Text;
        m_GoalsObjects[goalId].GetComponentInChildren<TextMeshPro>().ForceMeshUpdate();
        m_GoalsObjects[goalId].GetComponentInChildren<BriefGoal>().Complete = goal.Completed;
    }

    private void OnLevelStarted()
    {
        // Once the level has started, the button label changes from begin to continue.
        transform.FindChild("button").GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("briefButtonContinue");
    }

    /// <summary>
    /// Refills the popup for an arbitrary level ID instead of the current level, and recreates all
    /// goal objects from that level's data.
    /// </summary>
    public void SetContent(string lvlID, string title, string number, string briefing, string goalBonus, GameObject goalPrefab)
    {
        LangManager lang = Singleton<LangManager>.Instance;

        foreach (Transform briefObject in gameObject.transform)
        {
            switch (briefObject.name)
            {
                case "briefBonus":
                    // The bonus object is switched on or off here, unlike Awake, which only sets
                    // its text.
                    if (goalBonus.Length > 0)
                    {
                        briefObject.gameObject.SetActive(true);
                        briefObject.GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("briefBonusGoalClue") + " " + goalBonus;
                    }
                    else
                    {
                        if (briefObject.gameObject.activeInHierarchy)
                        {
                            // The text is cleared only while the object is still active, before it
                            // is deactivated.
                            briefObject.GetComponentInChildren<TextMeshPro>().text = " ";
                        }
                        briefObject.gameObject.SetActive(false);
                    }
                    break;
                case "briefTitle":
                    string fTitle = lang.GetText(lvlID + "_title");
                    m_Title = briefObject.GetComponentInChildren<TextMeshPro>();
                    m_Title.text = fTitle;
                    m_Title.ForceMeshUpdate();
                    break;
                case "briefChapter":
                    string chapterTextFormat = lang.GetText("briefChapterTitle");
                    
                    string chapterVariable = "chapter";
                    if (Singleton<LevelManager>.Instance.getLevelData(lvlID).SpecialValue == "Special")
                    {
                        chapterVariable = "specialChapter";
                    }

                    chapterTextFormat = chapterTextFormat.Replace("[CHAPTER]", lang.GetText(chapterVariable));
                    chapterTextFormat = chapterTextFormat.Replace("[NUMBER]", lang.GetText(lvlID + "_number"));
                    chapterTextFormat = chapterTextFormat.Replace("[TITLE]", string.Empty);
                    m_Chapter = briefObject.GetComponentInChildren<TextMeshPro>();
                    m_Chapter.text = chapterTextFormat;
                    m_Chapter.ForceMeshUpdate();
                    break;
                case "briefIntroFrameLong":
                    briefObject.GetComponentInChildren<TextMeshPro>().text = briefing;
                    break;
                case "button":
                    setBriefButton(briefObject);
                    break;
            }
        }
        // Destroys every Goal and BriefGoal object Unity finds in the scene; this runs before new
        // ones are created, so the new objects are not caught.
        foreach (Goal obj in FindObjectsOfType(typeof(Goal)))
        {
            Destroy(obj.gameObject);

        }
        foreach (BriefGoal bObj in FindObjectsOfType(typeof(BriefGoal)))
        {
            Destroy(bObj.gameObject);
        }

        List<Goal> goals = new List<Goal>();

        var levelData = Singleton<LevelManager>.Instance.getLevelData(lvlID);
        for (var i = 0; i < levelData.Goal.Length; ++i)
        {
            // Each goal entry is a space-separated string; entries with fewer than three tokens
            // are skipped, and the third token is converted to an int.
            var goalData = levelData.Goal[i].Split(' ');
            if (goalData.Length < 3)
                continue;

            Goal goal = Instantiate(goalPrefab).GetComponent<Goal>();
            if (goal == null)
                continue;

            goal.Initialize(goalData[0], goalData[1], Utils.ToInt(goalData[2]), i);
            // New Goal objects are parked at y = Screen.height.
            goal.transform.position = new Vector3(0, Screen.height, 0);
            goals.Add(goal);
        }

        m_NumberOfGoals = goals.Count;
        m_GoalsObjects = new GameObject[m_NumberOfGoals];
        m_Goals = goals;
        // Same goal-state setup as initGoals, but the text is filled a frame later by
        // SetBriefGoalTextDelay.
        m_UpdateRequired = false;
        m_MaxLines = m_IsBonusDesignGoal ? 3 : 4;

        // Create goals
        for (int i = 0; i < m_NumberOfGoals; i++)
        {
            m_GoalsObjects[i] = Instantiate(m_BriefGoalPrefab);
            m_GoalsObjects[i].transform.parent = gameObject.transform;
            m_GoalsObjects[i].transform.localScale = new Vector3(m_BriefGoalScale, m_BriefGoalScale, 1);
            // New rows start with their cross hidden.
            m_GoalsObjects[i].GetComponentInChildren<BriefGoal>().HideCross();
        }
        StartCoroutine(SetBriefGoalTextDelay(goals));
    }
    IEnumerator SetBriefGoalTextDelay(List<Goal> goals)
    {
        // Waits until the end of the current frame before reading goals[i].Text and measuring it
        // for the layout.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < m_NumberOfGoals; i++)
        {    
            m_GoalsObjects[i].GetComponentInChildren<TextMeshPro>().text = goals[i].Text;
            m_GoalsObjects[i].GetComponentInChildren<TextMeshPro>().ForceMeshUpdate();
        }

        updateGoals();
    }
}
