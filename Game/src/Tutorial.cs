/*
 * Runs the in-level tutorial windows as a singleton MonoBehaviour. When the save data has
 * tutorials switched on, it opens a level's first step on LevelStarted. Later steps come from the
 * OK button, finished object actions, object clicks and calls from other game code. ShowInfo is
 * the central entry point: it places the window and an optional free-standing arrow, puts marker
 * arrows on named scene objects, and for blocking steps moves the listed objects to the Ignore
 * Raycast layer. HideTutorial undoes this according to the clear-on-close flag. Progress is kept
 * in m_CurrentTutorial and in per-level counters and flags, and m_SkipTutorial stops the object,
 * click, resource and finish-button handlers once the player skips.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TMPro;

using EvneNor;

/// class Tutorial
///
/// Handles the tutorials in the game
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Duration handed to Utils.LeanFadeTo when showComponents fades the window in.
    /// </summary>
    public float m_FadeInTime;
    /// <summary>
    /// Duration handed to Utils.LeanFadeTo, with linear easing, when showComponents fades the
    /// window out.
    /// </summary>
    public float m_FadeOutTime;
    /// <summary>
    /// Instantiated once in Awake as m_CustomArrow and again in ShowInfo for each marked object.
    /// Both places cast it with "as GameObject" and fetch a TutorialArrow, so the asset must be a
    /// GameObject carrying that component.
    /// </summary>
    public UnityEngine.Object m_TutorialArrowPrefab;

    /// <summary>
    /// Copied from the save data in Awake and set to true by OnSkipButtonClicked. After Awake
    /// nothing here sets it back to false, so a skip silences the guarded handlers for the rest of
    /// the level.
    /// </summary>
    private bool m_SkipTutorial = false;
    /// <summary>
    /// When true, HideTutorial turns object collisions back on instead of moving the unlocked list
    /// back to the Default layer, and it also destroys the marker arrows. ShowInfo sets it anew for
    /// every step.
    /// </summary>
    private bool m_ClearBlocklistOnClose = false;

    /// <summary>
    /// Read once in Awake from LevelManager; every per-level switch below compares against it.
    /// </summary>
    private string m_LevelID;

    /// <summary>
    /// Id of the open step as ShowTutorial received it. HideTutorial resets it, and
    /// OnOkButtonClicked saves it first to pick the follow-up step.
    /// </summary>
    private string m_CurrentTutorial;
    /// <summary>
    /// Names of the scene objects a blocking step concerns. ShowInfo moves them to Ignore Raycast
    /// and UnlockTutorialObjects moves them back to Default; null means there is no list.
    /// </summary>
    private List<string> m_CurrentUnlockedList = null;
    /// <summary>
    /// Mirrors the isBlocking argument of the latest ShowInfo call. OnEObjectActionFinish clears it
    /// in level a02 before hiding, so HideTutorial destroys the arrows.
    /// </summary>
    private bool m_IsBlocking = false;
    public bool IsTutorialSkipped
    {
        get { return m_SkipTutorial; }
    }
    public bool IsBlocking
    {
        // Example: m_IsBlocking true, m_ClearBlocklistOnClose false, Shown false and no skip give
        // (true && true) || false, which is true. So a blocking step without clear-on-close keeps
        // blocking after its window hides, while a skip makes the result false in every case.
        get { return ((m_IsBlocking && !m_ClearBlocklistOnClose) || Shown) && !m_SkipTutorial; }
    }

    /// <summary>
    /// Window positions shared by several steps of the same level and passed unchanged to
    /// ShowTutorial.
    /// </summary>
    Vector2 m_a01TutWindowPosition = new Vector2(-285f, 120f);
    Vector2 m_a02TutWindowPosition = new Vector2(0f, 148f);
    Vector2 m_a03TutWindowPosition = new Vector2(-300f, 0f);
    Vector2 m_b02TutWindowPosition = new Vector2(-196f, 140f);
    Vector2 m_b03TutWindowPosition = new Vector2(0f, -200f);
    Vector2 m_b10TutWindowPosition = new Vector2(180f, 142f);

    /// <summary>
    /// Free-standing arrow switched to the GUI layer in Awake. ShowInfo points it at arrow_pos when
    /// one is given and hides it otherwise.
    /// </summary>
    TutorialArrow m_CustomArrow;

    /// <summary>
    /// Keyed by scene object name, so one object carries at most one marker arrow. RemoveArrow
    /// drops an entry when that object's action finishes; HideTutorial or a skip destroys the rest.
    /// </summary>
    Dictionary<string, TutorialArrow> m_TutorialArrows;

    //Description reference
    TextMeshPro m_DescriptionObj;

    /// <summary>
    /// Written only by showComponents. It turns true as soon as a fade-in starts and false as soon
    /// as a fade-out starts, whatever the tween's progress.
    /// </summary>
    public bool Shown { get; set; }

    /// <summary>
    /// Set by the first Tutorial to wake. A second one only logs an error and leaves this pointing
    /// at the first.
    /// </summary>
    public static Tutorial Instance = null;

    /// <summary>
    /// Reads the save data each time, unlike m_SkipTutorial, which is a copy taken in Awake plus
    /// the skip button. OnLevelStarted checks this one.
    /// </summary>
    public bool SkipTutorialSaveManager
    {
        get
        {
            return !SaveManager.Instance.AreTutorialsOn;
        }
    }

    /// <summary>
    /// Dereferences the SaveManager, LevelManager, LangManager and EventManager instances directly,
    /// so all four must exist before this component wakes.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("CRITICAL ERROR: Two Tutorials? Hello? Why?");
        }

        if (SaveManager.Instance.AreTutorialsOn)
        {
            m_SkipTutorial = false;
        }
        else
        {
            m_SkipTutorial = true;
        }

        m_ClearBlocklistOnClose = false;
        m_LevelID = LevelManager.Instance.LevelID;

        LangManager lang = LangManager.Instance;
        // Only direct children are examined, matched by exact name. The description text and the
        // two localized buttons are wired here, and any other child is left alone.
        foreach(Transform child in transform)
        {
            switch(child.name)
            {
                case "tutorialDesc":
                    m_DescriptionObj = child.GetComponentInChildren<TextMeshPro>();
                    break;
                case "tutorialOkButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lang.GetText("tutorialOKButton");
					child.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o) => { OnOkButtonClicked(); };
					break;
                case "tutorialSkipButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lang.GetText("tutorialSkipButton");
					child.GetComponentInChildren<GuiBehavior>().OnMouseClick =  (o) => { OnSkipButtonClicked(); };
					break;
            }
        }
        
        // Outside the QA test scene the window starts fully transparent and, after
        // showComponents(false) below, with its colliders off. Nothing is visible or clickable
        // until ShowTutorial.
        if (Application.loadedLevelName != "QATestScene")
        {
            Utils.SetOpacity(this.gameObject,0, true);
        }

        // This component is passed as the owner so that OnDestroy can remove all three bindings
        // with one Unbind(this).
        EventManager.Instance.Bind(GameEvent.ObjectActionFinish, this, (o) => { OnEObjectActionFinish(o as ObjectBase); });
        EventManager.Instance.Bind(GameEvent.LevelStarted, this, (o) => { OnLevelStarted(); });

        m_TutorialArrows = new Dictionary<string, TutorialArrow>();
        if (m_TutorialArrowPrefab != null)
        {
            // Created only when a prefab is assigned, then moved to the GUI layer so it is placed
            // in GUI camera space.
            m_CustomArrow = (Instantiate(m_TutorialArrowPrefab) as GameObject).GetComponent<TutorialArrow>();
            m_CustomArrow.ChangeToGuiLayer(true);
        }

        if (Application.loadedLevelName != "QATestScene")
        {
            showComponents(false);
        }
        EventManager.Instance.Bind(GameEvent.LevelFinished, this, (object param) => { OnLevelFinished(); });
    }
    float m_GuiCameraHalfWidth;
    /// <summary>
    /// Caches the GUI camera's half width for ShowInfo's sticky arrow positions. It prefers the
    /// object tagged GuiCamera and falls back to MainCamera.
    /// </summary>
    void Start()
    {
        var guiCam = GameObject.FindGameObjectWithTag("GuiCamera");
        if (guiCam == null)
        {
            guiCam = GameObject.FindGameObjectWithTag("MainCamera");
        }
        var cam = guiCam.GetComponent<Camera>();
        // orthographicSize is half the view height in world units, so multiplying by aspect gives
        // half the width. Example: aspect 16/9 and size 360 give 640.
        m_GuiCameraHalfWidth = cam.aspect * cam.orthographicSize;
    }

    void OnDestroy()
    {
        // Unity's implicit bool on an object is false once that object is destroyed, so Unbind is
        // skipped if the EventManager went first during unload.
        if (EventManager.Instance)
        {
            EventManager.Instance.Unbind(this);
        }
    }

	/// <summary>
	/// True only when tutorials are on in the save data and the level id is among those
	/// OnLevelStarted opens a first step for. The two lists hold the same 24 ids and must be
	/// changed together.
	/// </summary>
	public bool TutorialFirst 
	{
		get
		{
			if (!SaveManager.Instance.AreTutorialsOn)
			{
				return false;
			}
			
			if (m_LevelID=="a01"||m_LevelID =="a02"||m_LevelID=="a03"||m_LevelID=="a04"||m_LevelID=="a05"||m_LevelID=="a06"||
				m_LevelID=="b01"||m_LevelID=="b02"||m_LevelID=="b03"||m_LevelID=="b04"||m_LevelID=="b05"||m_LevelID=="b06"||
			    m_LevelID=="b08"||m_LevelID =="b10"||
				m_LevelID=="c01"||m_LevelID=="c03"||m_LevelID=="c06"||
				m_LevelID=="d01"||m_LevelID=="d03"||m_LevelID=="d07"||
				m_LevelID=="e01"||m_LevelID=="e03" ||
				m_LevelID =="x01" || m_LevelID =="x05")
			{
				return true;
			}
			
			return false;
		}
	}


    /// <summary>
    /// Opens a window with the localized text for id at pos. It flags GameWorld as having a
    /// tutorial open, fades the window in, enables its colliders, plays the show sound and zooms
    /// any CameraPinch out.
    /// </summary>
    public void ShowTutorial(string id, Vector2 pos)
    {
        if (GameWorld.Instance != null)
        {
			GameWorld.Instance.TutorialOpen = true;
        }

        m_CurrentTutorial = id;

        showComponents(true);
        this.gameObject.transform.position = pos;

        AudioManager.Instance.PlayFX("g_tut_show");
        // The Click variant of the key is tried first and the plain key is the fallback. Example:
        // id "tut_a02_1" looks up "tut_a02_1Click" first and, if that is missing, logs and uses
        // "tut_a02_1".
        string text = LangManager.Instance.GetTextOrNull(id + "Click");
        if(text == null)
        {
            Debug.Log("Tutorial #" + id + "#\tClick version not found!");
            text = LangManager.Instance.GetTextOrNull(id);
        }
        m_DescriptionObj.text = text;
        CameraPinch pinch = GameObject.FindObjectOfType<CameraPinch>();
        if (pinch != null)
        {
            pinch.ZoomOut();
        }
    }

    /// <summary>
    /// Compares against the value HideTutorial writes when a window closes.
    /// </summary>
    public bool TutorialOn {
        get {
            return this.m_CurrentTutorial != string.Empty;
        }
    }

    /// <summary>
    /// Central entry point for a tutorial step. name is the text key and pos the window position.
    /// objs lists scene object names to mark with arrows, which isBlocking also locks. clearOnClose
    /// chooses how HideTutorial restores things. arrow_pos and arrow_dir place the free arrow, and
    /// arrow_posOffset shrinks the marker arrows' size argument.
    /// </summary>
    public void ShowInfo(string name, Vector2 pos, List<string> objs=null, bool isBlocking=false, bool clearOnClose=false, Vector2? arrow_pos=null, string arrow_dir = "SW", bool? isStickyLeft=null, bool stopTime=true, Vector3? arrow_posOffset = null)
    {
        // Closing the open step first lets HideTutorial restore its objects and arrows before the
        // new step overwrites the shared fields. The same happens whenever the save data has
        // tutorials off.
        if( m_CurrentTutorial != string.Empty || !SaveManager.Instance.AreTutorialsOn ) {
            HideTutorial();
        }

        // Sticky positions count x from a screen edge. With a half width of 640 and x = 30,
        // sticky-left gives 30 - 640 = -610, and sticky-right gives 640 - 30 = 610.
        if (arrow_pos.HasValue && isStickyLeft.HasValue)
        {
            if (isStickyLeft.Value )
            {
                Vector2 aPos = arrow_pos.Value;
                aPos.x -= m_GuiCameraHalfWidth;
                arrow_pos = aPos;
            }
            else
            {
                Vector2 aPos = arrow_pos.Value;
                aPos.x = m_GuiCameraHalfWidth - aPos.x;
                arrow_pos = aPos;
            }
        }

        // Every step turns object collisions off. They come back through HideTutorial with
        // clear-on-close, a skip, OnFinishButtonAppeared, OnFastWorkBonusA04Hack or the
        // level-specific branches of OnEObjectActionFinish.
        if (!ObjectBase.IgnoreCollisionsOnObjects)
        {
            ObjectBase.IgnoreCollisionsOnObjects = true;
        }
        m_CustomArrow.hide();

        m_ClearBlocklistOnClose = false;

        m_IsBlocking = isBlocking;
        if (isBlocking)
        {
            // Both the stored list and the new list go to Ignore Raycast before the new list
            // replaces the stored one. Unity's default raycasts skip that layer.
            UnlockListObjects(m_CurrentUnlockedList, false);
            UnlockListObjects(objs, false);
            m_CurrentUnlockedList = objs;
        }

        //Add arrow
        if (objs != null)
        {
            foreach (string ob in objs)
            {
                // An object that already has an arrow keeps it, so a follow-up step naming the
                // same object does not stack a second arrow.
                if (!m_TutorialArrows.ContainsKey(ob))
                {
                    TutorialArrow arrow = (Instantiate(m_TutorialArrowPrefab) as GameObject).GetComponent<TutorialArrow>();
                    GameObject foundGameObj = GameObject.Find(ob);
                    // A missing object ends this call before ShowTutorial, so the step never
                    // appears. The skip it requests only takes effect if the window's
                    // SpriteRenderer is fully opaque at that moment.
                    if (foundGameObj == null)
                    {
                        OnSkipButtonClicked();
                        Debug.LogError("Tutorial object not found! Object name: " + ob);
                        return;
                    }

                    ObjectBase obj = foundGameObj.GetComponent<ObjectBase>();
                    // The offset is subtracted from the object's renderer bounds before they reach
                    // the arrow. Example: bounds (128,128,0) minus (64,64,0) pass (64,64,0).
                    if (arrow_posOffset.HasValue)
                    {
                        arrow.show(obj.transform.position, "SW", obj.Renderer.bounds.size - arrow_posOffset.Value, obj.ObjectLevelObject.BalanceID);
                    }
                    else
                    {
                        arrow.show(obj.transform.position, "SW", obj.Renderer.bounds.size, obj.ObjectLevelObject.BalanceID);
                    }
                    
                    m_TutorialArrows[ob] = arrow;
                }
            }
        }
            
        // Assigned only after the arrow loop. A HideTutorial reached through the missing-object
        // skip above therefore still sees false and moves the unlocked list back to Default.
        m_ClearBlocklistOnClose = clearOnClose;

        // With stopTime set, this method only logs. With it cleared, the current list goes
        // straight back to the Default layer, so the listed objects stay clickable while the
        // window is open.
        if (stopTime)
        {
            Debug.Log(name+" Stop time");
        }
        else
        {
            UnlockTutorialObjects();
        }
        // The window opens after all locking and marker arrows are in place. The free arrow is
        // placed last, once ShowTutorial has moved the window.
        ShowTutorial(name, pos);
        //display the arrow
        if (arrow_pos.HasValue)
        {
            m_CustomArrow.show(arrow_pos.Value, arrow_dir, null);
        }
        else
        {
            m_CustomArrow.hide();
        }
    }

    /// <summary>
    /// Passes every argument unchanged to ShowInfo; the tap or click wording is chosen in
    /// ShowTutorial through the Click key lookup.
    /// </summary>
    public void ShowInfoTapOrClick(string name, Vector2 pos, List<string> objs = null, bool isBlocking = false, bool clearOnClose = false, Vector2? arrow_pos = null, string arrow_dir = "SW",  bool? isStickyLeft = null, bool stopTime = true, Vector3? arrow_posOffset = null)
    {

        ShowInfo(name, pos, objs, isBlocking, clearOnClose, arrow_pos, arrow_dir, isStickyLeft, stopTime, arrow_posOffset);
    }

    /// <summary>
    /// Fades the window out and restores state according to m_ClearBlocklistOnClose. It also resets
    /// Time.timeScale to 1 and clears the current id and GameWorld's TutorialOpen flag.
    /// </summary>
    public void HideTutorial()
    {
        showComponents(false);

        // The clear-on-close path only turns collisions back on, including fields in thief mode.
        // Otherwise the stored list is moved back to the Default layer.
        if (m_ClearBlocklistOnClose)
        {
            ObjectBase.IgnoreCollisionsOnObjects = false;
            if (GameWorld.Instance != null)
            {
                if (GameWorld.Instance.ThiefMode)
                {
                    FieldThiefMode[] ftm = GameObject.FindObjectsOfType<FieldThiefMode>();
                    foreach (var f in ftm)
                    {
                        f.IgnoreCollisionsOnField = false;
                    }
                }
            }
        }
        else
        {
            UnlockTutorialObjects();
        }

        Time.timeScale = 1;
        m_CurrentTutorial = string.Empty;
        // Blocking steps without clear-on-close keep their marker arrows and the stored list,
        // which lets a chained step opened right after still show and lock the same objects.
        if (!m_IsBlocking || m_ClearBlocklistOnClose)
        {
            m_CustomArrow.hide();
            foreach (var elem in m_TutorialArrows)
            {
                Destroy(elem.Value.gameObject);
            }
            m_TutorialArrows.Clear();

        }

        if (GameWorld.Instance != null)
        {
            GameWorld.Instance.TutorialOpen = false;
        }
    }

    /// <summary>
    /// Replaces the text of the window without touching the current id or any lock state.
    /// </summary>
    public void SetContent(string content)
    {
        m_DescriptionObj.text = content;
    }

    /// <summary>
    /// Public route into the skip path, subject to the same opacity check.
    /// </summary>
    public void Skip()
    {
        OnSkipButtonClicked();
    }

    /// <summary>
    /// Moves the stored list back to the Default layer so its objects receive raycasts again.
    /// </summary>
    public void UnlockTutorialObjects()
    {
        UnlockListObjects(m_CurrentUnlockedList, true);
    }
    
    /// <summary>
    /// Names with no arrow are ignored. The entry is removed from the map before its GameObject is
    /// destroyed.
    /// </summary>
    void RemoveArrow(string objName)
    {
        if (m_TutorialArrows.ContainsKey(objName))
        {
            TutorialArrow arrow = m_TutorialArrows[objName];
            m_TutorialArrows.Remove(objName);
            Destroy(arrow.gameObject);
        }
    }

    /// <summary>
    /// isTrue selects the Default layer and false selects Ignore Raycast. The first missing name
    /// requests a skip and stops the loop, leaving later names unchanged. Unlocking also stores
    /// objs as the current list.
    /// </summary>
    void UnlockListObjects(List<string> objs, bool isTrue)
    {
        if (objs != null)
        {
            foreach (string ob in objs)
            {
                GameObject foundGameObject = GameObject.Find(ob);
                if (foundGameObject == null)
                {
                    OnSkipButtonClicked();
                    Debug.LogError("Tutorial object not found! Object name: " + ob);
                    return;
                }
                if (isTrue)
                {
                    m_CurrentUnlockedList = objs;
                }
                foundGameObject.layer = isTrue ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("Ignore Raycast");
            }
        }
    }

    /// <summary>
    /// Colliders are switched together with the fade, so a window that is fading out no longer
    /// takes clicks.
    /// </summary>
    void showComponents(bool isTrue)
    {
        if (isTrue)
        {
            Utils.LeanFadeTo(this.gameObject, 1, m_FadeInTime, true, true);
        }
        else
        {
            Utils.LeanFadeTo(this.gameObject, 0, m_FadeOutTime, true, true, LeanTweenType.linear);
        }

        Collider2D[] cols = transform.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D collider in cols)
        {
            collider.enabled = isTrue;
        }
        
        Shown = isTrue;
    }

    /// <summary>
    /// Any fade still running on the window is cancelled before HideTutorial starts the fade-out.
    /// </summary>
    public void OnOkButtonClicked()
    {
        if (LeanTween.isTweening(this.gameObject))
        {
            LeanTween.cancelAll(this.gameObject);
        }

        // Saved because HideTutorial resets m_CurrentTutorial.
        string oldTutName = m_CurrentTutorial;

        AudioManager.Instance.PlayFX("gui_dialog_close", transform);

        HideTutorial();

        // Chains steps: each listed id, plain or with Click appended, opens its successor right
        // after the hide. Example: closing "tut_a01_1" opens "tut_a01_1b", which marks and locks
        // "toolRes" and "seedRes (1)". Ids not listed just close.
        if (oldTutName == "tut_a01_1" || oldTutName == "tut_a01_1Click")
        {
            ShowInfo("tut_a01_1b", m_a01TutWindowPosition, new List<string>() { "toolRes", "seedRes (1)" }, true, false, null, "SW", null, false);
        }
        else if (oldTutName == "tut_a01_2" || oldTutName == "tut_a01_2Click")
        {
            ShowInfo("tut_a01_2b", m_a01TutWindowPosition, new List<string>() { "Weed3 (1)", "Weed2" }, true, false, null, "SW", null, false);
        }
        else if (oldTutName == "tut_a01_3" || oldTutName == "tut_a01_3Click")
        {
            ShowInfoTapOrClick("tut_a01_3b", m_a01TutWindowPosition, new List<string>() { "PotAPlant1" }, true, false, null, "SW", null, false);
        }
        else if (oldTutName == "tut_a01_7" || oldTutName == "tut_a01_7Click")
        {
            // Opens tut_a01_8 only while the Mole's A01Hack is false. MoleHack sets it to true
            // just after it opens tut_a01_7.
            if (!GameObject.FindObjectOfType<Mole>().A01Hack)
            {
                var gpos = GameObject.Find("clock(Clone)").transform.position;
                ShowInfoTapOrClick("tut_a01_8", m_a01TutWindowPosition, null, true, false, new Vector2(gpos.x + 170f, gpos.y + 30f), "NW", null, true);
            }
        }
        else if (oldTutName == "tut_a01_8" || oldTutName == "tut_a01_8Click")
        {
            var gpos = GameObject.Find("Coin (1)").transform.position;
            ShowInfoTapOrClick("tut_a01_9", m_a01TutWindowPosition, null, true, true, new Vector2(gpos.x + 25f, gpos.y + 25f), "SW", null, true);
            // The level a01 chain ends at tut_a01_9, and the choice menu block set in
            // OnObjectClicked is lifted here.
            IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu = false;
        }
        else if (oldTutName == "tut_a02_1" || oldTutName == "tut_a02_1Click")
        {
            var gpos = GameObject.Find("bonusFastWorkButton").transform.position;
            ShowInfoTapOrClick("tut_a02_2", m_a02TutWindowPosition, null, true, false, new Vector2(gpos.x - 30f, gpos.y), "E", null, true);
        }
        else if (oldTutName == "tut_a02_2" || oldTutName == "tut_a02_2Click")
        {
            ShowInfoTapOrClick("tut_a02_3", m_a02TutWindowPosition, new List<string>() { "toolRes (8)", "toolRes (9)", "toolRes (1)", "Van" }, true, false, null, "SW", null, false);
        }
        else if (oldTutName == "tut_a03_1" || oldTutName == "tut_a03_1Click")
        {
            ShowInfoTapOrClick("tut_a03_1b", m_a03TutWindowPosition, new List<string>() { "SwitchStand" }, false, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_a03_1b" || oldTutName == "tut_a03_1bClick")
        {
            ShowInfoTapOrClick("tut_a03_2", m_a03TutWindowPosition, null, false, true, new Vector2(82f, 80f), "SW", null, true);
        }
        else if (oldTutName == "tut_a05_1" || oldTutName == "tut_a05_1Click")
        {
            var gpos = GameObject.Find("AutoWorkerShack").transform.position;
            ShowInfoTapOrClick("tut_a05_2", new Vector2(0f, 0f), null, true, true, new Vector2(gpos.x + 20f, gpos.y + 10f), "SW", null, true);
        }
        else if (oldTutName == "tut_b02_1" || oldTutName == "tut_b02_1Click")
        {
            ShowInfoTapOrClick("tut_b02_2", m_b02TutWindowPosition, new List<string>() { "WorkBenchTool", "WorkBenchRock", "WorkBenchWood" }, true, true);
        }
        else if (oldTutName == "tut_b03_1" || oldTutName == "tut_b03_1Click")
        {
            ShowInfoTapOrClick("tut_b03_1b", m_b03TutWindowPosition, new List<string>() { "OxygenStation" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_b03_1b" || oldTutName == "tut_b03_1bClick")
        {
            ShowInfoTapOrClick("tut_b03_2", m_b03TutWindowPosition, null, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_b05_1" || oldTutName == "tut_b05_1Click")
        {
            ShowInfoTapOrClick("tut_b05_2", new Vector2(0f, 100f), null, true, true, new Vector2(-150f, -160f), "SW", null, true);

        }else if (oldTutName == "tut_b05_2" || oldTutName == "tut_b05_2Click"){
            ShowInfoTapOrClick("tut_b05_3", new Vector2(0f, 100f), null, true, true, null, "SW", null, true);

        }else if (oldTutName == "tut_b05_3" || oldTutName == "tut_b05_3Click"){
            ShowInfoTapOrClick("tut_b05_4", new Vector2(0f, 100f), new List<string>() { "Van1" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_b06_1" || oldTutName == "tut_b06_1Click")
        {
            ShowInfoTapOrClick("tut_b06_2", new Vector2(210f, 0f), new List<string>() { "WorkerShack" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_b08_1" || oldTutName == "tut_b08_1Click")
        {
            ShowInfoTapOrClick("tut_b08_2", new Vector2(0f, 0f), new List<string>() { "AutoAnimalHunterShack (1)" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_b10_1" || oldTutName == "tut_b10_1Click")
        {
            ShowInfoTapOrClick("tut_b10_2", m_b10TutWindowPosition, new List<string>() { "Van1" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_c01_1" || oldTutName == "tut_c01_1Click")
        {
            ShowInfoTapOrClick("tut_c01_2", new Vector2(0f, 0f), new List<string>() { "Chapel" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_c02_1" || oldTutName == "tut_c02_1Click")
        {
            ShowInfoTapOrClick("tut_c02_2", new Vector2(0f, 0f), new List<string>() { "OxygenStation" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_c03_1" || oldTutName == "tut_c03_1Click")
        {
            ShowInfoTapOrClick("tut_c03_2", new Vector2(0f, 0f), new List<string>() { "SecurityStand", "AutoSecurityShack (1)", "AutoSecurityShack" }, true, true, null, "SW", null, true);

        }
        else if (oldTutName == "tut_c06_1" || oldTutName == "tut_c06_1Click")
        {
            ShowInfoTapOrClick("tut_c06_2", new Vector2(0f, 150f), new List<string>() { "DemoPit" }, true, true, null, "SW", null, true);

        }

    }

    /// <summary>
    /// Ignored unless the window's SpriteRenderer alpha is exactly 1, so it does nothing while a
    /// fade runs or the window is hidden.
    /// </summary>
    void OnSkipButtonClicked()
    {
        SpriteRenderer ren = this.gameObject.GetComponent<SpriteRenderer>();
        if (ren.color.a < 1)
        {
            return;
        }

        m_SkipTutorial = true;

        if (m_CustomArrow != null)
        {
            m_CustomArrow.hide();
        }

        // Arrows and collisions are only reset when a GameWorld exists. HideTutorial below runs in
        // either case and restores the stored list if clear-on-close is off.
        if (GameWorld.Instance != null)
        {
            foreach (var elem in m_TutorialArrows.Values)
            {
                UnityEngine.Object.Destroy(elem.gameObject);
            }
            m_TutorialArrows.Clear();

            ObjectBase.IgnoreCollisionsOnObjects = false;
            if (GameWorld.Instance.ThiefMode)
            {
                FieldThiefMode[] ftm = GameObject.FindObjectsOfType<FieldThiefMode>();
                foreach (var f in ftm)
                {
                    f.IgnoreCollisionsOnField = false;
                }
            }
        }

        HideTutorial();
        AudioManager.Instance.PlayFX("gui_dialog_close", transform);
    }

    /// <summary>
    /// Opens the first step of the level, matched by the level id read in Awake. It checks the save
    /// data rather than m_SkipTutorial.
    /// </summary>
    void OnLevelStarted()
    {
        if (SkipTutorialSaveManager)
        {
            return;
        }

        IngameMenu.Instance.hideSubtitles();

        switch(m_LevelID)
        {
            case "a01":
                // The free arrow points just above the goal menu tile, which must exist under that
                // exact name.
                var gpos = GameObject.Find("goalMenuTile(Clone)").transform.position;
                ShowInfoTapOrClick("tut_a01_1", m_a01TutWindowPosition, null, true, false, new Vector2(gpos.x + 10f, gpos.y + 50f), "S", null, true);
                break;
            case "a02":
                ShowInfoTapOrClick("tut_a02_1", m_a02TutWindowPosition, null, false, false);

                break;
            case "a03":
                ShowInfoTapOrClick("tut_a03_1", m_a03TutWindowPosition, new List<string>() { "SwitchStand"}, true, true);

                break;
            case "a04":
                ShowInfoTapOrClick("tut_a04_1", new Vector2(0f, 0f), new List<string>() { "ChestSilverLocked" }, true, true);

                break;
            case "a05":
                var gpos5 = GameObject.Find("AutoWorkerShack").transform.position;
                ShowInfoTapOrClick("tut_a05_1", new Vector2(0f, 0f), null, true, true, new Vector2(gpos5.x + 20f, gpos5.y + 10f), "SW", null, true);

                break;
            case "a06":
                // The (64,64,0) offset reaches ShowInfo as arrow_posOffset and shrinks each marked
                // object's bounds before its arrow is placed.
                ShowInfoTapOrClick("tut_a06_1", new Vector2(0f, 0f), new List<string>() { "AutoWorkerShack"}, true, true, null, "SW", null, true, new Vector3(64,64,0));

                break;
            case "b01":
                ShowInfoTapOrClick("tut_b01_1", new Vector2(238f, 26f), new List<string>() { "AnimalStand" ,
                                                                                            "WolfStatic (3)",
                                                                                            "WolfStatic (2)",
                                                                                            "WolfStatic (1)",
                                                                                            "WolfStatic"}, true, true, null, "SW", null,  true, new Vector3(64, 64, 0));

                break;
            case "b02":
                ShowInfoTapOrClick("tut_b02_1", m_b02TutWindowPosition, new List<string>() { "BoatShackB", "BoatShackC", "BoatShackC (1)"}, true, true);

                break;
            case "b03":
                ShowInfoTapOrClick("tut_b03_1", m_b03TutWindowPosition, new List<string>() { "DiverStand"}, true, true);

                break;
            case "b04":
                ShowInfoTapOrClick("tut_b04_1", new Vector2(0f, 0f), new List<string>() { "Pump"}, true, true);

                break;
            case "b05":
                ShowInfoTapOrClick("tut_b05_1", new Vector2(0f, 100f), new List<string>() { "WaterBPlant (3)",
                                                                                            "WaterBPlant (2)",
                                                                                            "WaterBPlant (1)",
                                                                                            "WaterBPlant"}, true, true);

                break;
            case "b06":
                ShowInfoTapOrClick("tut_b06_1", new Vector2(210f, 0f), new List<string>() { "ExchangeOutpost" }, true, true);

                break;
            case "b08":
                ShowInfoTapOrClick("tut_b08_1", new Vector2(0f, 0f), null,  true, true);

                break;
            case "b10":
                ShowInfoTapOrClick("tut_b10_1", m_b10TutWindowPosition, null, true, true);
                
                break;
            case "c01":
                ShowInfoTapOrClick("tut_c01_1", new Vector2(0f, 0f), new List<string>() { "HeliPad" }, true, true);

                break;
            case "c03":
                ShowInfoTapOrClick("tut_c03_1", new Vector2(0f, 0f), null, true, true);

                break;
            case "c06":
                ShowInfoTapOrClick("tut_c06_1", new Vector2(0f, 150f), new List<string>() { "DemoStand",
                                                                                         "DemoSmall (1)",
                                                                                         "DemoSmallB (3)",
                                                                                         "DemoSmall (2)",
                                                                                         "DemoSmallB (4)",
                                                                                         "DemoSmallB (1)"
                                                                                        }, true, true);
                break;
            case "d01":
                ShowInfoTapOrClick("tut_d01_1", new Vector2(0f, 0f), new List<string>() { "WorkbenchUniversal" }, true, true);

                break;
            case "d03":
                ShowInfoTapOrClick("tut_d03_1", new Vector2(-20f, -234f), new List<string>() { "InsectStand",
                                                                                        "MosquitosObj",
                                                                                        "MosquitosObj (2)",
                                                                                        "MosquitosObj (3)",
                                                                                        "MosquitosObj (4)",
                                                                                        "MosquitosObj (5)"
                                                                                        }, true, true);

                break;
            case "d07":
                ShowInfoTapOrClick("tut_d07_1", new Vector2(-275f, 126f), new List<string>() { "ScorpionObj", 
                                                                                            "ScorpionObj (1)",
                                                                                            "ScorpionObj (2)",
                                                                                            "ScorpionObj (3)",
                                                                                            "ScorpionObj (4)"}, true, true);
                break;
            case "e01":
                ShowInfoTapOrClick("tut_e01_1", new Vector2(0f, 160f), new List<string>() { "SwitchableWorkerStand", "SwitchableWorkerStand (1)" }, true, true);

                break;
            case "e03":  

                ShowInfoTapOrClick("tut_e03_1", new Vector2(200f, 0f), new List<string>() { "GeneralStand (1)", "GeneralStand" }, true, true);


                break;
            case "x01":
                ShowInfoTapOrClick("tut_x01_1", new Vector2(0f, 0f), new List<string>() { "SailDockC"}, true, true);

                break;
            case "x05":
                ShowInfoTapOrClick("tut_x05_1", new Vector2(0f, 0f), new List<string>() { "Alarm1", "Alarm2", "Alarm3" }, true, true);

                break;

        }
    }


    /// <summary>
    /// Reacts to a finished object action. It always removes that object's marker arrow, then
    /// advances the level a01 or a02 chain.
    /// </summary>
    void OnEObjectActionFinish(ObjectBase obj)
    {
        if (m_SkipTutorial)
        {
            return;
        }

        string objName = obj.name;
        RemoveArrow(objName);

        switch(m_LevelID)
        {
            case "a01":
                if (objName == "toolRes" || objName == "seedRes (1)")
                {
                    // Counts actions rather than distinct objects, and opens tut_a01_2 exactly
                    // when the count reaches 2. Finishing toolRes twice therefore also opens it.
                    tut_a01_1_count++;
                    if (tut_a01_1_count == 2)
                    {
                        ShowInfoTapOrClick("tut_a01_2", m_a01TutWindowPosition, null, true, false, new Vector2(-122f, 300f), "N", null, false);
                    }
                }
                else if (objName == "Weed3 (1)" || objName == "Weed2")
                {
                    tut_a01_2b_count++;
                    if (tut_a01_2b_count == 2)
                    {
                        ShowInfoTapOrClick("tut_a01_2c", m_a01TutWindowPosition, new List<string>() { "toolResStand" }, true, false, null, "SW", null, false);
                    }
                }
                else if (objName == "toolResStand")
                {
                    // The flag lets only the first finished toolResStand action open tut_a01_3.
                    // The goal object name depends on whether mobile goals are in use.
                    if (!tut_a01_3)
                    {
                        tut_a01_3 = true;
                        Vector3 gpos;
                        if (!MobileUtils.UseMobileGoals)
                        {
                            gpos = GameObject.Find("goalBonus(Clone)").transform.position;
                        }
                        else
                        {
                            gpos = GameObject.Find("bonusGoal").transform.position;
                        }
                        ShowInfoTapOrClick("tut_a01_3", m_a01TutWindowPosition, null, true, false, new Vector2(gpos.x - 30f, gpos.y + 50f), "SE", null, true);
                    }
                }
                else if (objName == "PotAPlant1")
                {
                    // Guarded so that only the first finished PotAPlant1 action triggers the mole
                    // spawn and, one second later through Invoke, MoleHack.
                    if (a01PlantTutorialEnded)
                    {
                        return;
                    }   
                    a01PlantTutorialEnded = true;
                    FindObjectOfType<MoleSpawner>().A01Hack();
                    Invoke("MoleHack", 1);
                }
                else if (objName == "seedRes2" || objName == "toolRes1" || objName == "toolRes2" )
                {
                    // These later level a01 objects turn collisions back on when their action
                    // finishes.
                    ObjectBase.IgnoreCollisionsOnObjects = false;

                }
                else if (objName == "toolRes3" )
                {
                    ObjectBase.IgnoreCollisionsOnObjects = false;
                }

                break;

            case "a02":
                if (objName == "toolRes (8)" || objName == "toolRes (9)" || objName == "toolRes (1)" || objName == "Van")
                {
                    // Four finished actions on the listed objects open tut_a02_4. A finished
                    // ToolStand then ends the chain below.
                    tut_a02_2_count++;
                    if (tut_a02_2_count == 4)
                    {
                        ShowInfoTapOrClick("tut_a02_4", m_a02TutWindowPosition, new List<string>() { "woodRes (2)", "ToolStand"}, true, false, null, "SW", null, false);
                    }
                }

                if (objName == "ToolStand")
                {
                    ObjectBase.IgnoreCollisionsOnObjects = false;
                    // Cleared before HideTutorial so that its arrow cleanup runs for this step.
                    m_IsBlocking = false;
                    HideTutorial();
                }
                break;
        }
    }

    /// <summary>
    /// Opens the mole step and sets the Mole's A01Hack flag, which decides whether OK on tut_a01_7
    /// opens tut_a01_8.
    /// </summary>
    void MoleHack()
    {
        ShowInfoTapOrClick("tut_a01_7", m_a01TutWindowPosition, new List<string>() { "Mole" }, false, true, null, "SW", null, false);
        FindObjectOfType<Mole>().A01Hack = true;
    }

    /// <summary>
    /// Level a01 only. Once the plant tutorial has ended, any click lifts the choice menu block.
    /// Before that, clicking PotAPlant1 opens tut_a01_3c and blocks the menu.
    /// </summary>
    public void OnObjectClicked(ObjectBase obj)
    {
        if (m_SkipTutorial)
        {
            return;
        }

        switch(m_LevelID)
        {
            case "a01":
                if(a01PlantTutorialEnded)
                {
                    IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu = false;
                }
                string objName = obj.name;
                
                if (objName == "PotAPlant1")
                {
                    if (a01PlantTutorialEnded)
                    {
                        return;
                    }   
                    RemoveArrow("PotAPlant1");
                    ShowInfo("tut_a01_3c", m_a01TutWindowPosition, null, true, false, null, "SW", null, false);
                    IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu = true;
                }
                break;
        }

    }
    /// <summary>
    /// Set once PotAPlant1 finishes its action. After that, clicks on it no longer reopen
    /// tut_a01_3c.
    /// </summary>
    private bool a01PlantTutorialEnded = false;

    /// <summary>
    /// Level a01 only. While no window is shown, it points the player at a depleted tool or seed
    /// source and then hides the choice menu.
    /// </summary>
    public void OnNotEnoughResources(ObjectBase obj)
    {
        if (m_SkipTutorial)
        {
            return;
        }

        switch (m_LevelID)
        {
            case "a01":
                int[] costs = obj.getObjectCosts();

                if (Shown)
                {
                    return;
                }

                // Costs are stored as negative amounts. Example: a tool cost of -5 against 3 tools
                // in stock gives 5 > 3, so the tool branch runs. Seed is only checked when tools
                // suffice.
                if (-costs[(int)ResourceType.Tool] > ResourceManager.Instance.GetResource(ResourceType.Tool))
                {
                    List<string> objs = new List<string>();
                    ObjectBase plantObject = GameObject.Find("toolResStand").GetComponent<ObjectBase>();
                    // A step opens only when the matching source object is dead. Otherwise the
                    // menu is just hidden.
                    if (plantObject.isDead()) 
                    {
                        objs.Add(plantObject.name);
                    }

                    if (objs.Count > 0)
                    {
                        ShowInfoTapOrClick("tut_a01_10b", m_a01TutWindowPosition, objs, false, true);
                    }
                }
                else if (-costs[(int)ResourceType.Seed] > ResourceManager.Instance.GetResource(ResourceType.Seed))
                {
                    ObjectBase seedObject = GameObject.Find("seedRes").GetComponent<ObjectBase>();
                    if (seedObject.isDead()) 
                    {
                        ShowInfoTapOrClick("tut_a01_10", m_a01TutWindowPosition, new List<string>() { "seedRes" }, false, true);
                    }
                }
                IngameMenu.Instance.ChoiceMenu.Hide();
                break;
        }
    }

    public void PlantTutorialA02Hack()
    {
    }

    /// <summary>
    /// Hides the free arrow and moves it to the GUI layer again.
    /// </summary>
    public void CustomArrowA02Hack()
    {
        m_CustomArrow.hide();
        m_CustomArrow.ChangeToGuiLayer(true);
    }

    /// <summary>
    /// Turns collisions back on and closes the open step.
    /// </summary>
    public void OnFastWorkBonusA04Hack()
    {
        ObjectBase.IgnoreCollisionsOnObjects = false;
        HideTutorial();
    }

    /// <summary>
    /// Opens a bonus chest step for the listed levels only, using ShowInfo directly.
    /// </summary>
    public void ChestGoldHack()
    {
        switch(m_LevelID )
        {
            case "a04":
                ShowInfo("tut_a04_6", new Vector2(0f, 0f), null, true, true, new Vector2(0f, -275f), "S", null, true);
                break;
            case "b01":
                ShowInfo("tut_bonus_2", new Vector2(0f, 0f), null, true, true);
                break;
            case "b07":
                ShowInfo("tut_bonus_3", new Vector2(0f, 0f), null, true, true);
                break;
            case "c04":
                ShowInfo("tut_bonus_4", new Vector2(0f, 0f), null, true, true);
                break;
            case "d07":
                ShowInfo("tut_bonus_5", new Vector2(0f, 0f), null, true, true);
                break;
        }

    }

    /// <summary>
    /// Level a01 counter for finished toolRes and seedRes (1) actions, checked against 2.
    /// </summary>
    private int tut_a01_1_count = 0;
    
    /// <summary>
    /// Level a01 counter for finished weed actions, checked against 2.
    /// </summary>
    private int tut_a01_2b_count = 0;

    /// <summary>
    /// Makes the tut_a01_3 step open only once.
    /// </summary>
    private bool tut_a01_3 = false;

    private bool tut_b08_2 = false;

    /// <summary>
    /// Level a02 counter for finished actions on the four listed objects, checked against 4.
    /// </summary>
    private int tut_a02_2_count = 0;

    //Villa Menu
    private bool tut_villa_on = false;

    private bool tut_villa_afterStore = false;

    private bool tut_villa_afterBuyButton = false;
    
    private bool tut_villa_afterBuy = false;

    /// <summary>
    /// The villa flags make each villa step open at most once in this component's lifetime. This
    /// entry point does not check m_SkipTutorial, while the three that follow do.
    /// </summary>
    public void VillaMenuTutorialStarted()
    {
        tut_villa_on = true;
        ShowInfoTapOrClick("tut_villa", new Vector2(0f, 0f), null, false, false, null, "SW", null, false);
    }

    public void VillaMenuTutorialOnStoreButton()
    {
        if (tut_villa_on && !tut_villa_afterStore && !m_SkipTutorial)
        {
            tut_villa_afterStore = true;
            ShowInfoTapOrClick("tut_villa_2", new Vector2(-178f, 100f), null, false, false, null, "SW", null, false);
        }
    }

    /// <summary>
    /// Only records that the buy button was reached; no window opens here.
    /// </summary>
    public void VillaMenuTutorialOnBuyButton()
    {
        if (tut_villa_on && !tut_villa_afterBuyButton && !m_SkipTutorial)
        {
            tut_villa_afterBuyButton = true;
        }
    }

    public void VillaMenuTutorialOnBuy()
    {
        if (tut_villa_on && !tut_villa_afterBuy && !m_SkipTutorial)
        {
            tut_villa_afterBuy = true;
            ShowInfoTapOrClick("tut_villa_4", new Vector2(-252f, 100f), null, false, false, null, "SW", null, false);

        }
    }

    /// <summary>
    /// Not restricted by level, and it needs an object named Van in the scene. It turns collisions
    /// back on and resets Time.timeScale after opening the step.
    /// </summary>
    public void OnFinishButtonAppeared()
    {
        if (m_SkipTutorial)
        {
            return;
        }

        var gpos = GameObject.Find("Van").transform.position;
        ShowInfoTapOrClick("tut_a01_12", m_a01TutWindowPosition, null, false, true, new Vector2(gpos.x + 50f, gpos.y + 50f), "SW", null, true);
        ObjectBase.IgnoreCollisionsOnObjects = false;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Only the free arrow is hidden here; the marker arrows and the window are left as they are.
    /// </summary>
    public void OnLevelFinished()
    {
        m_CustomArrow.hide();
    }
}
