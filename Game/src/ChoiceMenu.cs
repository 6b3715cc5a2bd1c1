/*
 * Shows a radial menu of choice buttons around a selected game object and sends the picked choice
 * back to that object. Each typed Show overload reads the button count, current level and icon-set
 * name from its target and passes them to the general Show. That method stores the target, lets
 * ShowButtons pick the icon set and decide which buttons can be clicked, then lets Expand place
 * the buttons on a circle. Clicks come back from ChoiceMenuBtn through OnChoiceSelected, which
 * forwards the level by the target's runtime type and then hides the menu. Update closes the menu
 * on a click outside it, and EventManager events re-run UpdateInternal so a disabled menu can
 * become enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

public class ChoiceMenu : MonoBehaviour
{
    /// <summary>
    /// Prefab copied four times in Awake; it must carry a ChoiceMenuBtn and a Renderer, since Awake
    /// reads the first copy's bounds.
    /// </summary>
    public GameObject m_Button;
    /// <summary>
    /// Distance from the center to a fully expanded button: Expand puts each button at half of it,
    /// and MoveBy animates the other half.
    /// </summary>
    public float m_Radius;
    /// <summary>
    /// Looked up by Name in SetActualSetData, and the first entry is the default chosen in Awake.
    /// In the default mode each icon maps to one button slot, so a set may hold at most four icons.
    /// </summary>
    public ChoiceSet[] m_ChoiceSets;
    public System.Action<ChoiceMenu> OnHide;
    /// <summary>
    /// Receives the zero-based button index, while OnMouseClick receives the 1-based ChoiceLevel.
    /// </summary>
    public System.Action<ChoiceMenu, int> OnMouseEnter;
    public System.Action<ChoiceMenu> OnMouseExit;
    public System.Action<ChoiceMenu, int> OnMouseClick;

    private ChoiceMenuBtn[] m_Buttons;
    /// <summary>
    /// While true, Update does nothing, so outside clicks leave the menu open, and ChoiceMenuBtn
    /// skips its own call to Hide.
    /// </summary>
    public bool TutorialBlockChoiceMenu { get; set; }
    /// <summary>
    /// While true, the menu closes on mouse release, and a picked choice keeps it open:
    /// OnChoiceSelected sets m_WasChoiceClicked so the next Hide call returns once without hiding.
    /// </summary>
    public bool VillaBlockChoiceMenu { get; set; }

	/// <summary>
	/// While true, OnChoiceSelected ignores every click.
	/// </summary>
	public bool TutorialBlockButtons { get; set; }

    /// <summary>
    /// Null means the menu is closed; most methods return early on null.
    /// </summary>
    private Component m_Target;
    public Component Target {
        get { return m_Target; }
    }

    /// <summary>
    /// Button count passed to the general Show; SetTargetNextFrame does not update it.
    /// </summary>
    public int TargetLevel { get; set; }

    /// <summary>
    /// Returns -1 without a target, 1 when the target's screen point is above half the screen
    /// height, otherwise 0. For example, with a height of 1080 and a target at y 700, it returns 1.
    /// The half height uses integer division.
    /// </summary>
    public int TargetScreenPosition {
        get {
            if (m_Target == null)
                return -1;

            Vector3 targetPos = Camera.main.WorldToScreenPoint(m_Target.transform.position);
            return targetPos.y > Screen.height / 2 ? 1 : 0;
        }
    }

    public ChoiceMenuBtn[] Buttons {
        get { return m_Buttons; }
    }

    /// <summary>
    /// Set when the buttons were last shown disabled; UpdateInternal tries to enable them only
    /// while this is set.
    /// </summary>
    private bool m_InactiveVersion;
    private bool m_Enabled = true;
    private ChoiceSet m_ActualSet;
    /// <summary>
    /// The prefab's own scale, captured in Awake; Expand rescales the buttons from it.
    /// </summary>
    private Vector3 m_Scale = Vector3.one;

    private Camera m_MainCamera;
    private Camera m_GuiCamera;
    /// <summary>
    /// Half the button's height, used by CheckTargetPosition as a margin from the screen edge.
    /// </summary>
    private float m_ButtonRadius;
	private bool m_WasChoiceClicked;

    /// <summary>
    /// Assigning a set refreshes the icons in the default mode.
    /// </summary>
    public ChoiceSet ActualSet {
        set {
            m_ActualSet = value;
            RefreshSet();
        }
    }

    /// <summary>
    /// Searches linearly by name and uses the first match. If no set matches, the current set and
    /// its icons stay unchanged.
    /// </summary>
    private void SetActualSetData(string setName, bool customMode, int levels, int[] levelOrder) {
        foreach (ChoiceSet set in m_ChoiceSets) {
            if (set.Name == setName) {
                m_ActualSet = set;
                RefreshSet(customMode, levels, levelOrder);
                break;
            }
        }
    }

    protected void Awake() {
        m_MainCamera = Camera.main;
        // Without a tagged GUI camera the main camera is used, so the size ratio in Expand becomes
        // 1.
        GameObject guiCam = GameObject.FindWithTag("GuiCamera");
        if (guiCam != null) {
            m_GuiCamera = guiCam.GetComponent<Camera>();
        }
        else {
            m_GuiCamera = m_MainCamera;
        }
        
        // Create buttons
        m_Buttons = new ChoiceMenuBtn[4];
        for (int i = 0; i < m_Buttons.Length; ++i) {
            // Copies the loop variable so that each lambda keeps its own index.
            int buttonLevel = i;
            m_Buttons[i] = (Instantiate(m_Button) as GameObject).GetComponent<ChoiceMenuBtn>();
            m_Buttons[i].OnMouseEnter += (gui) => { if (OnMouseEnter != null) OnMouseEnter(this, buttonLevel); };
            m_Buttons[i].OnMouseExit += (gui) => { if (OnMouseExit != null) OnMouseExit(this); };
        }

        m_Scale = m_Buttons[0].transform.localScale;

        m_ButtonRadius = m_Buttons[0].GetComponent<Renderer>().bounds.size.y / 2;

        // Assigning a set runs RefreshSet, which parents the buttons under this object and hides
        // them. ChoiceMenuBtn finds this menu through that parent.
        ActualSet = m_ChoiceSets[0];


        TutorialBlockChoiceMenu = false;
		VillaBlockChoiceMenu = false;

		m_WasChoiceClicked = false;

        // These bindings are removed again in OnDestroy through Unbind(this).
        EventManager eventManager = Singleton<EventManager>.Instance;
        eventManager.Bind(GameEvent.ObjectActionFinish, this, (obj) => {
            UpdateInternal();
        });
        eventManager.Bind(GameEvent.ResourceChanged, this, (obj) => {
            UpdateInternal();
        });
        eventManager.Bind(GameEvent.BonusHalfPrice, this, (obj) => {
            UpdateInternal();
        });
    }

	public void Hide()
	{
		// In Villa mode, ChoiceMenuBtn calls Hide right after OnChoiceSelected has set the flag,
		// so that one call is swallowed and the menu stays open.
		if (VillaBlockChoiceMenu)
		{
			if (m_WasChoiceClicked)
			{
				m_WasChoiceClicked = false;
				return;
			}
		}

        foreach (ChoiceMenuBtn btn in m_Buttons) {
            btn.hide();
        }
        m_Target = null;
        if (OnHide != null)
            OnHide(this);
    }

    /// <summary>
    /// Runs on game events and re-evaluates whether the open menu's buttons should be enabled.
    /// </summary>
    protected void UpdateInternal() {
        if (m_Target == null) {
            return;
        }

        // These target types are never refreshed here.
        if (m_Target is NicoleBoat ||
            m_Target is WorkBenchUniversal ||
            m_Target is ExpertShack ||
            m_Target is Heli) {
            return;
        }

        // The cast requires every other target type to derive from ObjectBase.
        ObjectBase targetObject = (ObjectBase)m_Target;
        // An unaffordable plant is redrawn disabled, which sets m_InactiveVersion. The
        // canAffordAction check further down then returns.
        if (targetObject is Plant && targetObject.canAffordAction(false) == false) {
            Plant plant = (Plant)targetObject;
            ShowButtons(false, plant.AvailablePlantLevel, plant.GrownLevel, plant.OriginalBalanceID);
        }

        // Only a menu that was shown disabled is re-enabled. The target must be a supported type
        // and must pass the reachability, worker and cost checks.
        if (m_InactiveVersion == false) {
            return;
        }

        if ((m_Target is Plant || m_Target is StandSwitch || m_Target is SwitchableWorkerStand) == false) {
            return;
        }

        if (targetObject.ParentField.IsReachable == false) {
            return;
        }

        if (targetObject.hasEnoughHumanResorces() == false) {
            return;
        }

        if (targetObject.canAffordAction(false) == false) {
            return;
        }

        if (targetObject is Plant) {
            Plant plant = (Plant)targetObject;
            ShowButtons(true, plant.AvailablePlantLevel, plant.GrownLevel, plant.OriginalBalanceID);
        }
        else if (targetObject is StandSwitch) {
            StandSwitch standSwitch = (StandSwitch)targetObject;
            ShowButtons(true, standSwitch.AvailableLevels, standSwitch.SwitchCurResId, standSwitch.getOriginalBalanceID(), true, standSwitch.AvailableResources);
        }
        else if (targetObject is SwitchableWorkerStand) {
            SwitchableWorkerStand ws = (SwitchableWorkerStand)targetObject;
            ShowButtons(true, ws.AvailableLevels, ws.SwitchCurWorkerId, ws.getOriginalBalanceID(), true, ws.AvailableWorkers);
        }
    }

    /// <summary>
    /// In custom mode, levelOrder maps button i to icon levelOrder[i]. For example, {2, 0} gives
    /// button 0 the third icon and button 1 the first. levelOrder must then be non-null and no
    /// longer than four. The levels argument is not read.
    /// </summary>
    protected void RefreshSet(bool customMode = false, int levels = 0, int[] levelOrder = null) {
        if (m_ActualSet == null) {
            return;
        }

        if (customMode == true) {
            for (int i = 0; i < levelOrder.Length; ++i) {
                ChoiceMenuBtn btn = m_Buttons[i];
                btn.IconSprite = m_ActualSet.Icons[levelOrder[i]];
                btn.transform.parent = gameObject.transform;
                btn.gameObject.SetVisible(false);
            }
        }
        else {
            for (int i = 0; i < m_ActualSet.Icons.Length; ++i) {
                ChoiceMenuBtn btn = m_Buttons[i];
                btn.IconSprite = m_ActualSet.Icons[i];
                btn.transform.parent = gameObject.transform;
                btn.gameObject.SetVisible(false);
            }
        }
    }
	protected void Update() 
	{
		if (TutorialBlockChoiceMenu) return;

		var rayCast = Singleton<SortedRaycastManager>.Instance;

		if (VillaBlockChoiceMenu)
		{
			UpdateForVilla();

			return;
		}

		// Otherwise, code below will interupt the task clicking on choice icons at the Villa

        // Hide menu on click outside
        if (Input.GetMouseButtonDown(0)) {
            // The menu closes only when a target is set and the press hits neither the target nor
            // any button.
            if (m_Target != null && !rayCast.InteractWith(m_Target.gameObject)) {
                bool canHide = true;
                foreach (ChoiceMenuBtn choiceBtn in m_Buttons) {
                    if (rayCast.InteractWith(choiceBtn.gameObject)) {
                        canHide = false;
                        break;
                    }
                }
                if (canHide == true) {
                    Hide();
                    m_Target = null;
                }
            }
        }
	}

	/// <summary>
	/// Runs the same outside-click test as Update, but on mouse release instead of press.
	/// </summary>
	protected void UpdateForVilla()
	{
        var rayCast = Singleton<SortedRaycastManager>.Instance;
		

		// Hide menu on click outside
		if (Input.GetMouseButtonUp(0))
		{
			if (m_Target != null && !rayCast.InteractWith(m_Target.gameObject))
			{
				bool canHide = true;

				foreach (ChoiceMenuBtn choiceBtn in m_Buttons)
				{
					if (rayCast.InteractWith(choiceBtn.gameObject))
					{
						canHide = false;
						break;
					}
				}

				if (canHide == true)
				{
					Hide();
					m_Target = null;
				}
			}
		}
	}

    /// <summary>
    /// level is the button's 1-based ChoiceLevel.
    /// </summary>
    public void OnChoiceSelected(int level) {
		if (TutorialBlockButtons) return;
        if (m_Enabled == false) {
            return;
        }
        if (m_Target is Plant) {
            Plant plant = (Plant)m_Target;
            // Tutorial case for one named pot in level "a02" while the plant cannot change type.
            if (Singleton<LevelManager>.Instance.LevelID == "a02" && plant.gameObject.name == "PotAPlant1" && !plant.CanChangeType)
            {
                if (Tutorial.Instance.Shown) return;
                if (!Tutorial.Instance.IsTutorialSkipped)
                {
                    // Choosing level 1 does not build. It locks button 0, starts the tutorial
                    // step, blocks the menu and returns.
                    if (level == 1)
                    {
                        // disable s phase option first, then show radish tutorial
                        m_Buttons[0].GetComponent<Collider2D>().enabled = false;
                        m_Buttons[0].Clickable = false;
                        m_Buttons[0].show();
                        Tutorial.Instance.PlantTutorialA02Hack();
                        TutorialBlockButtons = false;
                        TutorialBlockChoiceMenu = true;
                        return;
                    }
                    else 
                    {
                        TutorialBlockChoiceMenu = false;
                        // show radish arrow
                        Tutorial.Instance.CustomArrowA02Hack();    
                    }
                }
            }

            plant.BuildByChoice(level);
        }
        // Each target type passes the level to its own handler. The Plant check, the
        // StandSwitch/NicoleBoat chain and the Heli chain are separate if-statements.
        if (m_Target is StandSwitch) {
            StandSwitch standSwitch = (StandSwitch)m_Target;
            standSwitch.BuildByChoice(level);
        }
        else if (m_Target is NicoleBoat) {
            NicoleBoat nb = (NicoleBoat)m_Target;
            nb.ResourceChosen(level);
        }
        if (m_Target is Heli) {
            Heli heli = (Heli)m_Target;
            heli.ResourceChosen(level);
        }
        else if (m_Target is WorkBenchUniversal) {
            WorkBenchUniversal wb = (WorkBenchUniversal)m_Target;
            wb.OnChoiceSelected(level);
        }
        else if (m_Target is ExpertShack) {
            ExpertShack es = (ExpertShack)m_Target;
            es.OnChoiceSelected(level);
        }
        else if (m_Target is SwitchableWorkerStand) {
            SwitchableWorkerStand ws = (SwitchableWorkerStand)m_Target;
            ws.BuildByChoice(level);
        }
		// In Villa mode the menu stays open, and the flag makes the Hide call that ChoiceMenuBtn
		// makes next return once without hiding.
		if (VillaBlockChoiceMenu)
		{
			m_WasChoiceClicked = true;
		}
		else 
		{
        	Hide();
		}
        // The target is cleared before OnMouseClick runs, so listeners see Target as null.
        m_Target = null;
        if (OnMouseClick != null)
            OnMouseClick(this, level);
    }

    /// <summary>
    /// Adds 1 to turn the zero-based current id into a 1-based level, so it matches the current
    /// button's ChoiceLevel. That button is then made unclickable, or highlighted in the Villa.
    /// </summary>
    public void Show(StandSwitch target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, target.SwitchCurResId + 1, target.getOriginalBalanceID(), true, target.AvailableResources);
    }

    /// <summary>
    /// Passes 0 as the current level, so no button matches it and every button stays clickable.
    /// </summary>
    public void Show(ExpertShack target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, 0, target.getOriginalBalanceID(), true, target.AvailableWorkers);
    }

    public void Show(AutoWorkerStand target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, target.SwitchCurResId + 1, target.getOriginalBalanceID(), true, target.AvailableResources);
    }

    public void Show(WorkBenchUniversal target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, target.ResourceLevel, target.getOriginalBalanceID(), true, target.AvailableResources);
    }

    public void Show(SwitchableWorkerStand target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, target.SwitchCurWorkerId + 1, target.getOriginalBalanceID(), true, target.AvailableWorkers);
    }

    public void Show(Plant target, bool enabled = true) {
        Show(target, enabled, target.AvailablePlantLevel, target.GrownLevel, target.OriginalBalanceID);
    }

    public void Show(NicoleBoat target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, 0, target.OriginalBalanceID, true, target.AvailableResources);
    }

    public void Show(Heli target, bool enabled = true) {
        Show(target, enabled, target.AvailableLevels, 0, target.OriginalBalanceID, true, target.AvailableResources);
    }

    /// <summary>
    /// Calling again with the same non-null target does nothing. A null target skips the buttons
    /// and the layout but still plays the sound.
    /// </summary>
    public void Show(Component target, bool enabled, int level, int actualLevel, string setName, bool customMode = false, int[] levelOrder = null, Vector2? customCenter = null) {
        if (target != null && target == m_Target)
            return;

        TargetLevel = level;

        Component lastTarget = m_Target;
        m_Target = target;
        ShowButtons(enabled, level, actualLevel, setName, customMode, levelOrder);

        // The same-target case has already returned, so any call that gets here lays out the
        // buttons again.
        if (lastTarget == null || lastTarget != m_Target) {
            Expand(level, customCenter);
        }

        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1);
    }

    private void ShowButtons(bool enabled,
                             int level,
                             int actualLevel,
                             string setName,
                             bool customMode = false,
                             int[] levelOrder = null) {
        if (m_Target == null) {
            return;
        }

        // Remembered so UpdateInternal can later re-enable a disabled menu.
        m_InactiveVersion = !enabled;

        SetActualSetData(setName, customMode, level, levelOrder);

        // level must not exceed four, the size of the button pool.
        for (int i = 0; i < level; ++i) {
            ChoiceMenuBtn btn = m_Buttons[i];

            btn.ChoiceLevel = i + 1;
            btn.gameObject.SetVisible(i < level);
            if (i < level) {

                if (!enabled)
                {
                    btn.Clickable = false;
                }
                else
                {
					// Outside the Villa, the current level's button is made unclickable. With
					// actualLevel 2, button index 1 cannot be clicked and ChoiceMenuBtn.show draws
					// it at half opacity. In the Villa every button can be clicked, and the
					// current one gets frame 2 instead.
					if (!Application.loadedLevelName.ToLower().Contains("villa"))
					{
	                    btn.Clickable = (i + 1 == actualLevel) ? false : true;
					}
					else
					{
						btn.Clickable = true;

						// Handle if it is the selected option
						// Change the frame to highlight(white frame), this only shows at the Villa
						if (i+1 == actualLevel)
						{
							btn.FrameNormal = 2;
							btn.Assist.Frame = btn.FrameNormal;
						}
						else
						{
							btn.FrameNormal = 0;
							btn.Assist.Frame = btn.FrameNormal;
						}
					}
                }
                btn.show();
            }
        }
    }

    private void Expand(int level, Vector2? customCenter = null) {
        if (m_Target == null) {
            return;
        }

        // Ratio of GUI to main orthographic size. With sizes 5 and 10 it is 0.5, so a target 4
        // units right of the main camera gets a center x of 2, and the radius and scale are
        // multiplied by (0.5 + 1) / 2 = 0.75.
        float difference = m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize;
        Vector3 center = new Vector2((m_Target.transform.position.x - m_MainCamera.transform.position.x) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize,
                         (m_Target.transform.position.y - m_MainCamera.transform.position.y) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize);
        // A custom center of exactly zero counts as not given.
        if (customCenter.HasValue && customCenter.Value != Vector2.zero) {
            center = new Vector2((customCenter.Value.x - m_MainCamera.transform.position.x) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize,
                                 (customCenter.Value.y - m_MainCamera.transform.position.y) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize);
        }
        float radius = m_Radius;
        radius *= (difference + 1) / 2;
        // Two buttons start at half a turn, giving fractions 0.5 and 0, so they sit left and
        // right. Four buttons start at 0.25, giving 0.25, 0.5, 0.75 and 0: top, left, bottom and
        // right.
        float offset = level == 2 ? 0.5f : 0.25f;
        for (int i = 0; i < level; ++i) {
            ChoiceMenuBtn btn = m_Buttons[i];
			btn.transform.localScale = m_Scale *(difference + 1) / 2;
            btn.ChoiceLevel = i + 1;
            float fraction = Fraction(i, level, offset, 1, true);

            Vector2 v = new Vector2(Mathf.Cos(fraction * 2 * Mathf.PI), Mathf.Sin(fraction * 2 * Mathf.PI));
            // The button is placed at half the radius, and MoveBy animates the other half,
            // adjusted by CheckTargetPosition.
            btn.transform.position = new Vector3(center.x + v.x * radius * 0.5f,
                                                 center.y + v.y * radius * 0.5f,
                                                 btn.transform.position.z);

            Vector3 targetPosition = new Vector3(v.x * radius * 0.5f, v.y * radius * 0.5f, 0);
            if (i < level) {
                btn.MoveBy(CheckTargetPosition(targetPosition, center));
            }
        }
    }

    /// <summary>
    /// Spreads index i evenly over one turn and adds offset, wrapping the result into [0, 1). With
    /// i 3, count 4 and offset 0.25 the value is 1.0, which wraps to 0. range is 1 at every call
    /// site, so count is not reduced.
    /// </summary>
    private float Fraction(int i, int count, float offset, float range, bool clockWise) {
        if (range < 1)
            count--;

        float value = clockWise ? ((float)i / (float)count) * range + offset :
            1 - (((float)i / (float)count) * range - offset);

        // Negative values wrap upward; for example, -0.25 becomes 0.75.
        if (value < 0)
            value = value + Mathf.Ceil(-value);

        if (value >= 1)
            value = value - Mathf.Floor(value);

        return value;
    }

    /// <summary>
    /// Moves the frame-2 highlight to the button whose ChoiceLevel equals level. If no button
    /// matches, no button stays highlighted.
    /// </summary>
    public void ChangeChoice(int level) {
        for (int i = 0; i < m_Buttons.Length; ++i) {
            if (m_Buttons[i].FrameNormal == 2) {
                m_Buttons[i].FrameNormal = 0;
                m_Buttons[i].Assist.Frame = m_Buttons[i].FrameNormal;
            }
            if (m_Buttons[i].ChoiceLevel == level) {
                m_Buttons[i].FrameNormal = 2;
                m_Buttons[i].Assist.Frame = m_Buttons[i].FrameNormal;
            }
        }
    }

    void OnDestroy() {
        if (Singleton<EventManager>.Instance) // because of exiting a game by pressing backbutton, EventManager could be destroyed when destroying the ingamemenu
            Singleton<EventManager>.Instance.Unbind(this);
        for (int i = 0; i < m_Buttons.Length; ++i) {
            DestroyImmediate(m_Buttons[i]);
        }
        m_Buttons = null;
    }

    /// <summary>
    /// Name is matched exactly against setName. Icons are indexed by button slot, or through
    /// levelOrder in custom mode.
    /// </summary>
    [System.Serializable]
    public class ChoiceSet {
        public string Name;
        public Sprite[] Icons;
    }

    /// <summary>
    /// Delays the layout by one frame through a coroutine. A costumRadius of -1 asks for the
    /// default radius with the center raised by 40.
    /// </summary>
    public void ShowWithPositionCheck(Component target,
                                      bool enabled,
                                      int level,
                                      int actualLevel,
                                      string setName,
                                      float costumRadius = 0,
                                      Vector2? customCenter = null) {

        StartCoroutine(SetTargetNextFrame(target,
                                          enabled,
                                          level,
                                          actualLevel,
                                          setName,
                                          costumRadius,
                                          customCenter));

    }

    public IEnumerator SetTargetNextFrame(Component target,
                                          bool enabled,
                                          int level,
                                          int actualLevel,
                                          string setName,
                                          float costumRadius = 0,
                                          Vector2? customCenter = null) {

        // The same-target check runs before the one-frame wait, not after it. This path always
        // uses the default icon mode and leaves TargetLevel unchanged.
        if (target != null && target == m_Target)   {
            yield break;
		}

        yield return null;

        Component lastTarget = m_Target;
        m_Target = target;
        ShowButtons(enabled, level, actualLevel, setName);

        if (lastTarget == null || lastTarget != m_Target) {
            ExpandWithPositionCheck(level, costumRadius, customCenter);
        }

        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1);
    }

    public void ExpandWithPositionCheck(int level, float costumRadius = 0, Vector2? customCenter = null) {
        // Works in main-camera world units. height is the full view height, and width is half the
        // view width.
        float height = Camera.main.orthographicSize * 2f;
        float width = Camera.main.orthographicSize * Camera.main.aspect;


        if (m_Target == null) {
            return;
        }

        Vector2 center = m_Target.transform.position;
        if (customCenter.HasValue && customCenter.Value != Vector2.zero) {
            center = customCenter.Value;
            // The custom center's y value is negated before it is used.
            center.y = -center.y;
        }
        if (costumRadius == -1f) {
            costumRadius = 0f;
            center = new Vector2(center.x, center.y + 40f);
        }

        Renderer renderer = m_Target.GetComponent<Renderer>();
        Vector2 targetSize = new Vector2(renderer.bounds.extents.x, renderer.bounds.extents.y);
        float radius = m_Radius;
        if (costumRadius != 0) {
            radius = costumRadius;
        }
        // If the radius does not exceed the target renderer's half extents, m_Radius - 20 is used
        // instead. The target must have a Renderer.
        if (radius <= targetSize.x || radius <= targetSize.y) {
            radius = m_Radius - 20;
        }
        float offset = level == 2 ? 0.5f : 0.25f;

        // Each time a button would end outside the margins, avoidTopCount grows, i-- retries the
        // same button, and the index and count passed to Fraction each grow by two. For example,
        // with three buttons the first try is 0.25, at the top. If that is too high, the retry
        // uses Fraction(2, 5, 0.25) = 0.65. heightMultiplier can flip the vertical part of later
        // offsets.
        int avoidTopCount = 0;
        int heightMultiplier = 1;

        for (int i = 0; i < level; ++i) {
            ChoiceMenuBtn btn = m_Buttons[i];
            btn.ChoiceLevel = i + 1;
            float fraction = Fraction(i + avoidTopCount + avoidTopCount, level + avoidTopCount + avoidTopCount, offset, 1, true);

            Vector2 v = new Vector2(Mathf.Cos(fraction * 2 * Mathf.PI), Mathf.Sin(fraction * 2 * Mathf.PI));
            btn.transform.position = new Vector3(center.x + v.x * radius * 0.5f,
                                                 center.y + v.y * radius * 0.5f * heightMultiplier,
                                                 btn.transform.position.z);

            // These tests add another half-radius step to the start position, so they check where
            // the button ends up, not where it starts.
            if (btn.transform.position.x + v.x * radius * 0.5f > width - 30) {
                avoidTopCount++;
                i--;
                heightMultiplier = -1;
            } else if (btn.transform.position.x + v.x * radius * 0.5f < -width + 30) {
                avoidTopCount++;
                i--;
                heightMultiplier = 1;
            } else if (btn.transform.position.y + v.y * radius * 0.5f > height * 0.5 - 40) {
                avoidTopCount++;
                i--;
                heightMultiplier = 1;
            } else if (btn.transform.position.y + v.y * radius * 0.5f < -(height * 0.5) + 40) {
                avoidTopCount++;
                i--;
                heightMultiplier = -1;
            } else {
                if (i < level + avoidTopCount)
                    btn.MoveBy(new Vector3(v.x * radius * 0.5f, v.y * radius * 0.5f * heightMultiplier, 0));
            }
        }
    }

    /// <summary>
    /// Adjusts the move so the button's final spot stays inside the GUI view, less the button's
    /// radius, with the bounds taken as plus or minus the orthographic extents around zero. For
    /// example, with a half-width of 8, a button radius of 1, a center x of 6 and a move x of 1.5,
    /// the final x would be 9. The offset is -2, so the move becomes -0.5 and the final x is 7.
    /// </summary>
    private Vector3 CheckTargetPosition(Vector3 targetPosition, Vector3 center) {
        float screenHeight = m_GuiCamera.orthographicSize;
        float screenWidth = m_GuiCamera.orthographicSize * m_GuiCamera.aspect;

        float verticalOffset = 0.0f;
        float horizontalOffset = 0.0f;

        // Final button position is twice the offset from the center, matching Expand's
        // half-then-move placement.
        Vector3 target = 2 * targetPosition + center;

        if (target.x > screenWidth - m_ButtonRadius)
            horizontalOffset = screenWidth - m_ButtonRadius - target.x;
        else if (target.x < -screenWidth + m_ButtonRadius)
            horizontalOffset = -screenWidth + m_ButtonRadius - target.x;

        if (target.y > screenHeight - m_ButtonRadius)
            verticalOffset = screenHeight - m_ButtonRadius - target.y;
        else if (target.y < -screenHeight + m_ButtonRadius)
            verticalOffset = -screenHeight + m_ButtonRadius - target.y;


        return targetPosition + new Vector3(horizontalOffset, verticalOffset, 0);
    }
}
