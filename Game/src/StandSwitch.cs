/*
 * Runs a resource stand that can produce one of up to four resource kinds and switch between them
 * with a wheel. Start clones one hidden resource object per kind and reads the allowed kinds and
 * the stand level from DynamicFields or inspector values. It then lays out one icon per kind. Once
 * built, the stand is in its switching phase: a choice passed to BuildByChoice spins the wheel and
 * rotates the icons, and after the spin the base class respawns the resource picked by
 * switchGeneratedResource. m_switchCurResId and m_SwitchingHour are shared by all of these and are
 * saved and loaded as a single choice value.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class StandSwitch : Stand
{
    /// <summary>
    /// Prefabs for the four resource kinds; Start clones each once at the generated-resource
    /// position.
    /// </summary>
    public GameObject m_ToolResPrefab;
    public GameObject m_SeedResPrefab;
    public GameObject m_WoodResPrefab;
    public GameObject m_RockResPrefab;
	/// <summary>
	/// Wheel A is shown before the stand is built and wheel B after; the animation object replaces
	/// wheel B during the 0.5 second spin.
	/// </summary>
	public GameObject m_SwitchWheelA;
	public GameObject m_SwitchWheelB;
	public GameObject m_SwitchWheelAnim;
    public GameObject m_SwitchIcon;

    /// <summary>
    /// One-based index into the type list, used when Start finds the stand already built; the
    /// default 1 picks the first type.
    /// </summary>
    public int m_SwitchStandInitType = 1;
    /// <summary>
    /// Used only when DynamicFields has no switchstandlevel; values 2 to 4 choose the higher
    /// resource subtypes, and any other value keeps the level-one subtypes.
    /// </summary>
    public int m_SwitchStandLevel = 1;
    /// <summary>
    /// Space-separated type names, matched case-insensitively against tool, seed, wood and rock;
    /// one icon and one resource slot is made per word.
    /// </summary>
    public string m_SwitchTypes;

    private ObjectBase m_ToolGenResObject;
    private ObjectBase m_SeedGenResObject;
    private ObjectBase m_WoodGenResObject;
    private ObjectBase m_RockGenResObject;

    /// <summary>
    /// True once the stand is built and in its switching phase; choices then spin the wheel and
    /// cost nothing.
    /// </summary>
    protected bool m_SwitchingHour = false;
    /// <summary>
    /// Zero-based index into m_AvailableResources of the chosen type, or -1 before any choice.
    /// </summary>
    protected int m_switchCurResId;

    /// <summary>
    /// Resource id per slot: tool 0, seed 1, rock 2, wood 3; the same number is used as the icon
    /// frame.
    /// </summary>
    private int[] m_AvailableResources;
    private int m_AvailableLevels;
    private GameObject[] m_Icons;
    /// <summary>
    /// Starting local positions captured in Start, used to put the icons back when the stand drops
    /// to level 0.
    /// </summary>
    private Vector3[] m_IconsInitPositions;
    protected int[] m_IconIdx = new int[] { 0, 4, 10 }; // two types -> 0; three -> 4; four -> 10;
    /// <summary>
    /// Pairs of x,y values read at offsetIdx and offsetIdx+1; with m_IconIdx the 18 values split
    /// into 2, 3 and 4 pairs for two, three and four types. Dead values are used while the stand
    /// frame is 0, live values otherwise.
    /// </summary>
    protected int[] m_IconDeadPositions = new int[] { 11, 74, 33, 73, 15, 64, 34, 71, 15, 84, 20, 60, 34, 70, 22, 86, 9, 73 };
    protected int[] m_IconLivePositions = new int[] { 31, 61, 31, 80, 32, 60, 42, 78, 22, 75, 32, 58, 44, 72, 30, 82, 19, 69 };
    /// <summary>
    /// Layouts for a single type, one pair each.
    /// </summary>
    protected int[] m_SingleIconDeadPosition = new int[] { 11, 74 };
    protected int[] m_SingleIconLivePosition = new int[] { 31, 61 };

    /// <summary>
    /// Returns -1 outside the switching phase even when a choice is stored.
    /// </summary>
    public int SwitchCurResId { get { return m_SwitchingHour ? m_switchCurResId : -1; } }
    public int[] AvailableResources { get { return m_AvailableResources; } }
    public int AvailableLevels { get { return m_AvailableLevels; } }

    protected override void Start()
    {
        m_maxLevel = 1;

        // All four kinds are cloned even when the type list names fewer, so
        // switchGeneratedResource can pick any of them; they start inactive with level-one
        // subtypes.
        m_ToolGenResObject = (Instantiate(m_ToolResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_SeedGenResObject = (Instantiate(m_SeedResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_WoodGenResObject = (Instantiate(m_WoodResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_RockGenResObject = (Instantiate(m_RockResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();

        m_ToolGenResObject.gameObject.SetActive( false );
        m_SeedGenResObject.gameObject.SetActive( false );
        m_WoodGenResObject.gameObject.SetActive( false );
        m_RockGenResObject.gameObject.SetActive( false );

        m_ToolGenResObject.switchSubType("toolResStandOne");
        m_SeedGenResObject.switchSubType("seedResStandOne");
        m_WoodGenResObject.switchSubType("woodResStandOne");
        m_RockGenResObject.switchSubType("rockResStandOne");
        m_SwitchingHour = false;
        m_switchCurResId = -1;

		// The sort order grows as the stand sits lower on screen; the wheels draw one above the
		// stand and the icons two above it.
		float y = Renderer.bounds.extents.y;
		int order = -(int) (transform.position.y - m_LevelObject.SortPoint.y * y);
		m_SwitchWheelA.GetComponent<Renderer>().sortingOrder = order + 1;
		m_SwitchWheelAnim.GetComponent<Renderer>().sortingOrder = order + 1;
		m_SwitchWheelB.GetComponent<Renderer>().sortingOrder = order + 1;

        DynamicFields df = GetComponent<DynamicFields>();

        //強制SwitchStand等級
        int standLevel = 0;
        // The DynamicFields value, parsed with fallback 0, overrides the inspector level.
        if (df != null && df.HasField("switchstandlevel"))
        {
            standLevel = Utils.ToInt(df.GetValue("switchstandlevel"), 0);
        }
        else
        {
            standLevel = m_SwitchStandLevel;
        }

        if (standLevel > 1)
        {
            if (standLevel == 2)
            {
                m_ToolGenResObject.switchSubType("toolResStandTwo");
                m_SeedGenResObject.switchSubType("seedResStandTwo");
                m_WoodGenResObject.switchSubType("woodResStandTwo");
                m_RockGenResObject.switchSubType("rockResStandTwo");
            }
            else if (standLevel == 3)
            {
                m_ToolGenResObject.switchSubType("toolResStandThree");
                m_SeedGenResObject.switchSubType("seedResStandThree");
                m_WoodGenResObject.switchSubType("woodResStandThree");
                m_RockGenResObject.switchSubType("rockResStandThree");
            }
            else if (standLevel == 4)
            {
                m_ToolGenResObject.switchSubType("toolResStandFour");
                m_SeedGenResObject.switchSubType("seedResStandFour");
                m_WoodGenResObject.switchSubType("woodResStandFour");
                m_RockGenResObject.switchSubType("rockResStandFour");
            }
        }

        // DynamicFields types are split as given and each word is lowercased later; inspector
        // types are lowercased before splitting.
        string[] types = null;

        if (df != null && df.HasField("switchtypes"))
        {
            types = df.GetValue("switchtypes").Split(' ');
        }
        else
        {
            types = m_SwitchTypes.ToLower().Split(' ');
        }

        if (types != null)
        {
            m_AvailableLevels = types.Length;
            m_Icons = new GameObject[m_AvailableLevels];
            m_IconsInitPositions = new Vector3[m_AvailableLevels];
            m_AvailableResources = new int[m_AvailableLevels];

            int offsetIdx = 0;

            // Example: three types give offsetIdx 4 and wheel frame 1, and the icons take the
            // pairs starting at 4, 6 and 8. One type uses wheel frame 3 and the single-icon pair
            // at 0.
            if (m_AvailableLevels > 1)
            {
                offsetIdx = m_IconIdx[m_AvailableLevels - 2];
                m_SwitchWheelA.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
                m_SwitchWheelB.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
            }
            else
            {
                m_SwitchWheelA.GetComponent<FrameAssist>().Frame = 3;
                m_SwitchWheelB.GetComponent<FrameAssist>().Frame = 3;
            }

            for (int i = 0; i < m_AvailableLevels; i++)
            {
                // The scene icon serves as the first icon; extra icons are clones parented to the
                // stand at unit scale.
                if (i == 0)
                {
                    m_Icons[0] = m_SwitchIcon;
                }
                else
                {
                    m_Icons[i] = Instantiate(m_SwitchIcon, gameObject.transform.position, Quaternion.identity) as GameObject;
                    m_Icons[i].transform.parent = gameObject.transform;
                    m_Icons[i].transform.localScale = new Vector3(1, 1, 1);
                }

                string type = types[i].ToLower();

                // An unknown word leaves the icon frame as cloned and the slot at 0, the tool id.
                if (type == "tool")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 0;
                    m_AvailableResources[i] = 0;
                }
                else if (type == "seed")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 1;
                    m_AvailableResources[i] = 1;
                }
                else if (type == "wood")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 3;
                    m_AvailableResources[i] = 3;
                }
                else if (type == "rock")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 2;
                    m_AvailableResources[i] = 2;
                }

                // x is the table value minus 54 and y is 54 minus the next value. Example: two
                // types on an unbuilt stand put the first icon at (11-54, -74+54) = (-43, -20).
                if (AvailableLevels > 1)
                {
                    if (m_FrameAssist.Frame == 0)
                    {
                        m_Icons[i].transform.localPosition = new Vector3(
                            m_IconDeadPositions[offsetIdx] - 54,
                            -m_IconDeadPositions[offsetIdx + 1] + 54,
                            transform.position.z);
                    }
                    else
                    {
                        m_Icons[i].transform.localPosition = new Vector3(
                            m_IconLivePositions[offsetIdx] - 54,
                            -m_IconLivePositions[offsetIdx + 1] + 54,
                            transform.position.z);
                    }
                }
                else
                {
                    if (m_FrameAssist.Frame == 0)
                    {
                        m_Icons[i].transform.localPosition = new Vector3(
                            m_SingleIconDeadPosition[offsetIdx] - 54,
                            -m_SingleIconDeadPosition[offsetIdx + 1] + 54,
                            transform.position.z);
                    }
                    else
                    {
                        m_Icons[i].transform.localPosition = new Vector3(
                            m_SingleIconLivePosition[offsetIdx] - 54,
                            -m_SingleIconLivePosition[offsetIdx + 1] + 54,
                            transform.position.z);
                    }
                }

                m_Icons[i].SetActive(true);
                m_Icons[i].GetComponent<Renderer>().sortingOrder = order + 2;
                // Saved so setLevel can restore the starting layout; offsetIdx then steps one pair
                // per icon.
                m_IconsInitPositions[i] = m_Icons[i].transform.localPosition;
                offsetIdx += 2;
            }

        }
        else
        {
            Debug.LogError("SwitchStand error: no switchtypes value set");
        }

        // Only DynamicFields can override the initial type; the parsed value falls back to 0,
        // which later yields id -1.
        if (df != null && df.HasField("switchstandinittype"))
        {
            m_SwitchStandInitType = Utils.ToInt(df.GetValue("switchstandinittype"), 0);
        }

        // The scene's generated-resource object is needed only for the spawn position above; after
        // it is destroyed, the tool clone fills m_GeneratedResource.
        Destroy(m_GeneratedResource);
        m_GeneratedResource = m_ToolGenResObject.gameObject;

        // Frame 0 starts the stand unbuilt with wheel A and all clones alive; any other frame
        // starts the switching phase with the initial type and rotated icons.
        if (m_FrameAssist.Frame == 0)
        {
			m_SwitchWheelA.SetActive(true);
            m_ToolGenResObject.makeAlive();
            m_SeedGenResObject.makeAlive();
            m_WoodGenResObject.makeAlive();
            m_RockGenResObject.makeAlive();
        }
        else
        {
			m_SwitchWheelB.SetActive(true);
            m_SwitchingHour = true;
            m_switchCurResId = m_SwitchStandInitType-1;
            switchIcons();
        }

        m_ToolGenResObject.setOwnedByStand(this);
        m_SeedGenResObject.setOwnedByStand(this);
        m_WoodGenResObject.setOwnedByStand(this);
        m_RockGenResObject.setOwnedByStand(this);

        // The base start-up runs last, after the clones, icons and resource table used by this
        // class's overrides exist.
        base.Start();
    }

    public override void Save(StateContext ctx)
    {
        base.Save( ctx );
        // -1 is written outside the switching phase so Load skips restoring it.
        if ( m_SwitchingHour )
        {
            ctx[ "choice" ] = m_switchCurResId;
        }
        else
        {
            ctx[ "choice" ] = -1;
        }
    }

    public override void Load( StateContext ctx )
    {
        m_switchCurResId = Convert.ToInt32( ctx[ "choice" ] );
        // A non-negative choice re-enters the switching phase with the live icon layout before the
        // base state loads.
        if ( m_switchCurResId >= 0 )
        {
            OnActionFinishInternal();
        }
        base.Load( ctx );
    }

    public override bool isDead()
    {
        // The dead state depends only on m_IsAttacked, not on the sprite frame.
        return !m_IsAttacked;
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        OnActionFinishInternal();
    }

    /// <summary>
    /// Shared by building, loading and GetObjectsForFading. It moves the icons to their live
    /// positions, applies the current rotation, enters the switching phase and swaps wheel A for
    /// wheel B.
    /// </summary>
    protected void OnActionFinishInternal()
    {
        int offsetIdx = 0;

        if (AvailableLevels > 1)
        {
            offsetIdx = m_IconIdx[m_AvailableLevels - 2];
        }

        for (int i = 0; i < m_Icons.Length; i++)
        {
            if (AvailableLevels > 1)
            {
                m_Icons[i].transform.localPosition = new Vector3(
                    m_IconLivePositions[offsetIdx] - 54,
                    -m_IconLivePositions[offsetIdx + 1] + 54,
                    transform.position.z);
            }
            else
            {
                m_Icons[i].transform.localPosition = new Vector3(
                    m_SingleIconLivePosition[offsetIdx] - 54,
                    -m_SingleIconLivePosition[offsetIdx + 1] + 54,
                    transform.position.z);
            }

            offsetIdx += 2;
        }

        switchIcons();
        m_SwitchingHour = true;
		m_SwitchWheelA.SetActive(false);
		m_SwitchWheelB.SetActive(true);
    }

    protected override void setLevel( int level, bool init )
    {
        // Only a drop to 0 from a higher level resets the wheel, the icon positions and the phase;
        // level 0 on a stand already at 0 goes straight to the base.
        if ( level == 0 && level < m_level )
        {
			m_SwitchWheelA.SetActive(true);
			m_SwitchWheelB.SetActive(false);
            for (int i = 0; i < m_Icons.Length; i++)
            {
                m_Icons[i].transform.localPosition = m_IconsInitPositions[i];
            }
            m_SwitchingHour = false;
            switchIcons();
        }
        else if ( level > 0 )
        {
			// Every call with a positive level, init calls included, raises the built-switches
			// counter.
			m_AllowActionWhenNotReachable = true;
            GameWorld.Instance.TrophySwitchesBuilt++;
        }

        base.setLevel( level, init );
    }

    /// <summary>
    /// Icon i shows the resource at (i + m_switchCurResId), wrapped once by the type count.
    /// Example: tool, seed, wood (ids 0, 1, 3) with choice 1 show seed, wood, tool. Expects the
    /// choice to be from 0 to count-1. With hide set, the icons are deactivated but their frames
    /// still update.
    /// </summary>
    private void switchIcons(bool hide = false)
    {
        int idx = 0;

        for (int i = 0; i < m_Icons.Length; i++)
        {
            if (hide == true)
            {
                m_Icons[i].gameObject.SetActive(false);
            }

            idx = i + m_switchCurResId;

            if (idx >= m_AvailableLevels)
            {
                idx -= m_AvailableLevels;
            }

            m_Icons[i].GetComponent<FrameAssist>().Frame = m_AvailableResources[idx];
        }
    }

    /// <summary>
    /// Hides the icons and wheel B, shows the spin animation, stops respawning and schedules
    /// endSwitchSpin in 0.5 seconds; a pending end is cancelled first, so quick repeated choices
    /// extend the spin from the last one.
    /// </summary>
    private void doTheWheelSwitch()
    {
        m_SwitchWheelB.gameObject.SetActive(false);
        m_SwitchWheelAnim.gameObject.SetActive(true);

        switchIcons(true);

        stopRespawn();

        if (IsInvoking("endSwitchSpin") == true)
        {
            CancelInvoke("endSwitchSpin");
        }

        Invoke("endSwitchSpin", 0.5f);
    }

    private void endSwitchSpin()
    {
        // Ends the spin: wheel B and all icons return and the animation hides.
        m_SwitchWheelB.gameObject.SetActive(true);
        m_SwitchWheelAnim.gameObject.SetActive(false);

        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].gameObject.SetActive(true);
        }

        // I can't just skip notifying the structure on change.
        // I need to notify it in the end of wheel spin.
        if (!m_GenResObject.isDead())
        {
            restartSpawn();
        }
    }

    public virtual void BuildByChoice(int level)
    {
        // level is one-based and is stored as a zero-based index first, so a first build through
        // base.scheduleAction also uses it.
        level--;
        m_switchCurResId = level;
        if (m_SwitchingHour)
        {
            doTheWheelSwitch();
            Singleton<AudioManager>.Instance.PlayFX( "g_stand_switchable_switch", this.transform, 1.0f );

			var saveData = Singleton<SaveManager>.Instance.ProfileData;
			// The profile counter counts every switch made in the switching phase.
			++saveData.TrophyData.TrophySwitcherCount;

            SocialManager social = Singleton<SocialManager>.Instance;
			if (Singleton<SocialManager>.Instance.IsProgressive)
			{
				float curTrSws = saveData.TrophyData.TrophySwitcherCount;
				float maxTrSws = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealSwitches").TrophyForGold;

				// Progress as a percent clamped to 0..100; for example, 50 switches with a
				// TrophyForGold of 200 report 25.
				float progress = Mathf.Clamp(curTrSws / maxTrSws * 100f, 0f, 100f);
				social.ReportAchievement("trophyRealSwitches", progress);
			}
			
			// Exact matches make each tier unlock once as the counter passes 10, 100 and 200;
			// non-progressive platforms get their single 100 report at 200.
			switch (saveData.TrophyData.TrophySwitcherCount)
			{
				case 10:
					saveData.UnlockTrophy("trophyRealSwitches", 1);
					break;
				case 100:
					saveData.UnlockTrophy("trophyRealSwitches", 2);
					break;
				case 200:
					if (!Singleton<SocialManager>.Instance.IsProgressive)
					{
						social.ReportAchievement("trophyRealSwitches", 100.0);
					}
					saveData.UnlockTrophy("trophyRealSwitches", 3);
					break;
			}

			GameWorld.Instance.TrophySwitchesMade = true;
        }
        else
        {
            // Outside the switching phase the base scheduling is used, not the choice-menu
            // override below.
            base.scheduleAction();
        }
    }

    protected override void ShowInactiveChoiceMenu()
    {
        // A stand with a single type has nothing to choose, so no menu opens.
        if( AvailableLevels > 1 )
        {
            IngameMenu.Instance.ChoiceMenu.Show( this );
        }
    }

    protected override void scheduleAction()
    {
        // Replaces the base scheduling with the choice menu.
        var choiceMenu = IngameMenu.Instance.ChoiceMenu;
        choiceMenu.Show( this, true );
    }

    protected override void switchGeneratedResource()
    {
        // With no choice yet, seed (index 1) is used, or index 0 when only one type exists.
        if (m_switchCurResId < 0)
        {
            m_switchCurResId = m_AvailableResources.Length > 1 ? 1 : 0;
        }

        // All four clones are hidden first so only the mapped one is shown; an index out of range
        // or an unknown id leaves the previous m_GenResObject active.
        m_ToolGenResObject.gameObject.SetActive( false );
        m_SeedGenResObject.gameObject.SetActive( false );
        m_WoodGenResObject.gameObject.SetActive( false );
        m_RockGenResObject.gameObject.SetActive( false );

        if (m_switchCurResId >= 0 && m_switchCurResId < m_AvailableResources.Length)
        {
            switch (m_AvailableResources[m_switchCurResId])
            {
            
            case 0:
                m_GenResObject = m_ToolGenResObject;
                break;
            
            case 1:
                m_GenResObject = m_SeedGenResObject;
                break;
            
            case 3:
                m_GenResObject = m_WoodGenResObject;
                break;
            
            case 2:
                m_GenResObject = m_RockGenResObject;
                break;
            }
        }

        m_GenResObject.gameObject.SetActive(true);
    }

    public override void restartSpawn()
    {
        // Respawn requests during a pending wheel spin are dropped; endSwitchSpin restarts
        // spawning when the spin ends.
        if (IsInvoking("endSwitchSpin") == true)
        {
            return;
        }

        base.restartSpawn();
    }

    protected override void respawnResource()
    {
        // Picks the object for the current choice before the base respawns it.
        switchGeneratedResource();

        base.respawnResource();
    }

    public override int[] getObjectCosts()
    {
        // All cost slots are zero in the switching phase, so switching is free.
        if (m_SwitchingHour)
        {
            return new int[5] { 0, 0, 0, 0, 0 };
        }

        return base.getObjectCosts();
    }

    public override int[] getObjectSpecialCosts()
    {
        if (m_SwitchingHour)
        {
            return new int[6] { 0, 0, 0, 0, 0, 0 };
        }

        return base.getObjectSpecialCosts();
    }

    protected override IEnumerator startGlowEvent()
    {
        // A running glow is removed, and one short wait passes before it restarts.
        if (IsGlowEvent)
        {
            removeGlowEvent();
            yield return new WaitForSeconds(0.01f);
        }

        IsGlowEvent = true;

        // Tweens the stand, wheel A and every icon, and schedules removal after four glow periods.
        LeanTween.color(gameObject, (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"])
                 .setLoopType((LeanTweenType)GLOW_PARAMS["looptype"]);        
        LeanTween.color(m_SwitchWheelA, (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"])
                 .setLoopType((LeanTweenType)GLOW_PARAMS["looptype"]);

        for (int i = 0; i < m_Icons.Length; i++)
        {
            LeanTween.color(m_Icons[i], (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"])
                     .setLoopType((LeanTweenType)GLOW_PARAMS["looptype"]);
        }
       
        Invoke("removeGlowEvent", 4f * GLOW_TIME);
    }

    protected override void removeGlowEvent()
    {
        // Cancels the tweens on wheel A and the icons and resets their sprite colour to white.
        base.removeGlowEvent();

        LeanTween.cancel(m_SwitchWheelA);
        m_SwitchWheelA.GetComponent<SpriteRenderer>().color = Color.white;

        for (int i = 0; i < m_Icons.Length; i++)
        {
            LeanTween.cancel(m_Icons[i]);
            m_Icons[i].GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    public override void BeforeDamageMe()
    {
        var choiceMenu = IngameMenu.Instance.ChoiceMenu;

        // Closes the choice menu only when it targets this stand.
        if (choiceMenu.Target == this)
        {
            choiceMenu.Hide();
        }
    }

    public List<GameObject>GetObjectsForFading()
    {
        // Builds transparent clones of the icons in their live layout and of wheel B. Frames and
        // world positions are saved, OnActionFinishInternal applies the live layout for cloning,
        // and then frames and positions are restored; m_SwitchingHour stays true afterwards.
        // Finally wheel A is shown and wheel B hidden.
        List<GameObject> fadingObjects = new List<GameObject>();

        int[] tempFrames = new int[m_Icons.Length];
        Vector3[] tempPositions = new Vector3[m_Icons.Length];

        for (int i = 0; i < m_Icons.Length; i++)
        {
            tempFrames[i] = m_Icons[i].GetComponent<FrameAssist>().Frame;
            tempPositions[i] = m_Icons[i].transform.position;
        }

        OnActionFinishInternal();

        for (int i = 0; i < m_Icons.Length; i++)
        {
            GameObject goIcon = Instantiate(m_Icons[i], m_Icons[i].transform.position, m_Icons[i].transform.rotation)
                as GameObject;
            goIcon.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            fadingObjects.Add(goIcon);
        }

        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].GetComponent<FrameAssist>().Frame = tempFrames[i];
            m_Icons[i].transform.position = tempPositions[i];
        }

        GameObject go = Instantiate(m_SwitchWheelB, m_SwitchWheelB.transform.position, m_SwitchWheelB.transform.rotation)
            as GameObject;
        go.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        fadingObjects.Add(go);

        m_SwitchWheelA.SetActive(true);
        m_SwitchWheelB.SetActive(false);

        return fadingObjects;
    }

    public override void OnFixAllButtonPressed()
    {
        // Only an unbuilt stand at level 0 is completed: the base plus extra score is added when
        // it is nonzero, then the normal finish runs.
        if (isDead() && m_level == 0)
        {
            int score = ObjectLevelObject.Balance.Score;

            score += ObjectLevelObject.Balance.ScoreExtra;
            if (score != 0)
            {
                GameWorld.Instance.addToScore(score);
            }

            OnActionFinish();
        }
    }

    /// <summary>
    /// Public path to the base scheduling that does not open the choice menu.
    /// </summary>
    public void BaseScheduleAction()
    {
        base.scheduleAction();
    }
}
