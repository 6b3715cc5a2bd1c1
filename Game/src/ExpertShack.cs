/*
 * Runs a switchable expert stand that hires one of several worker types, spins a wheel to swap the
 * hired worker, and turns into a chapel after its first completed action, where it rolls a random
 * hiring cost. Start registers the assigned prefabs into two parallel lists, lays out one icon per
 * type and reads the cost ranges. OnChoiceSelected and OnSortedMouseUp pick a list index that
 * SpawnCreature uses; ChangeWorkers, Update and ChangeWorkersInternal then retire the old worker
 * once it is home. Shacks with an action count of zero also go through Active, Timeout and Ready
 * states on timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExpertShack : Creaturestand
{
    /// <summary>
    /// Cycles Ready, then Active for m_HireTime seconds, then Timeout for m_HireTimeout seconds,
    /// then Ready again; the choice menu only opens in Ready.
    /// </summary>
    public enum ExpertShackState
    {
		Ready = 0,
		Active,
		Timeout,
    }

    /// <summary>
    /// Zero-based index into m_PrefabList and m_TypesList for the worker to spawn; it is exposed
    /// through SwitchCurWorkerId only while m_SwitchingHour is set.
    /// </summary>
    private int m_switchCurWorkerId;

    /// <summary>
    /// When nonzero, each spawned expert gets this many actions; when zero, creatures get -1 and
    /// the shack uses the timed Active and Timeout cycle instead.
    /// </summary>
    public int m_ActionCount;
    /// <summary>
    /// Seconds spent in the Active state; these are passed straight to Invoke and to the progress
    /// bar.
    /// </summary>
    public float m_HireTime = 30.0f;
    public float m_HireTimeout = 60.0f;
    /// <summary>
    /// Space-separated triples of name, minimum and maximum, parsed by setExpertHireValues unless
    /// dynamic fields override them.
    /// </summary>
    public string m_HireCosts;
    /// <summary>
    /// Two space-separated numbers, the minimum and the maximum total hiring cost.
    /// </summary>
    public string m_PraySum;
    public GameObject m_WorkerResourceExpertPrefab;
    public GameObject m_WorkerWorkbenchExpertPrefab;
    public GameObject m_WaterguyExpertPrefab;
    public GameObject m_InsectguyExpertPrefab;
    public GameObject m_SecurityExpertPrefab;
    public GameObject m_AnimalHunterExpertPrefab;
    public ExpertShackState m_State = ExpertShackState.Ready;
    /// <summary>
    /// Per icon slot, a worker code (0 to 5) chosen in Start from the prefab name; the same code
    /// drives the icon frame and GetWorkerDesc.
    /// </summary>
    private int[] m_AvailableWorkers;
    /// <summary>
    /// Number of prefabs actually assigned, from 0 to 6; the icon tables only cover 2 to 4.
    /// </summary>
    private int m_AvailableLevels;
    public int[] AvailableWorkers
    {
        get { return m_AvailableWorkers; }
    }
    public int AvailableLevels
    {
        get { return m_AvailableLevels; }
    }
    private bool m_bIsReserved = false;
    public bool Reserved
    {
        get
        {
            return m_bIsReserved;
        }
        set
        {
            m_bIsReserved = value;
        }
    }
    /// <summary>
    /// Returns -1 unless a switch is in progress, so callers cannot read a stale index.
    /// </summary>
    public int SwitchCurWorkerId
    {
        get
        {
            if (m_SwitchingHour)
            {
                return m_switchCurWorkerId;
            }
            return -1;
        }
    }
    /// <summary>
    /// Parallel lists: entry i of each belongs to the same worker type, and the order they are
    /// filled in Start fixes which index each choice selects.
    /// </summary>
    private List<GameObject> m_PrefabList = new List<GameObject>();
    private List<HumanResourceType> m_TypesList = new List<HumanResourceType>();
    /// <summary>
    /// Most recently spawned worker; it stays blocked until ChangeWorkers promotes it or
    /// SpawnCreature discards it.
    /// </summary>
    private CreatureBase m_NewWorker;
    private CreatureBase m_CurrentWorker;
    private WaterSpawner m_WaterSpawner;
    private bool m_isChapel = false;
    /// <summary>
    /// Rolled chapel costs, stored as negative numbers; index 0 tool, 1 seed, 2 wood, 3 rock, 4
    /// cash, and special index 1 is time.
    /// </summary>
    private int[] m_HireValues;
    private int[] m_HireSpecialValues;
    private int[] m_HireValuesMin;
    private int[] m_HireValuesMax;
    private int[] m_HireSpecialValuesMin;
    private int[] m_HireSpecialValuesMax;
    private int m_HireSumMin;
    private int m_HireSumMax;

    public GameObject m_SwitchWheelA;
    public GameObject m_SwitchWheelB;
    public GameObject m_SwitchWheelAnim;
    public GameObject m_SwitchIcon;
    private GameObject[] m_Icons;
    /// <summary>
    /// Icon local positions captured in Start, restored by setLevel when the stand drops back to
    /// level 0.
    /// </summary>
    private Vector3[] m_IconsInitPositions;
    /// <summary>
    /// Start offsets into the two position tables for 2, 3 and 4 types: 0, 4 and 10, i.e. after 0,
    /// 2 and 5 earlier (x, y) pairs; 2 + 3 + 4 pairs give the 18 entries.
    /// </summary>
    private int[] m_IconIdx = new int[3] { 0, 4, 10 };
    /// <summary>
    /// Pairs of x and y read in Start as (x - 54, -y + 54) when the stand's frame is 0.
    /// </summary>
    private int[] m_IconDeadPositions = new int[18]
        {
            11, 74,
            33, 73,
            15, 64,
            34, 71,
            15, 84,
            20, 60,
            34, 70,
            22, 86,
            9, 73
        };
    /// <summary>
    /// Same layout as the dead table, used for other frames and by OnActionFinishInternal.
    /// </summary>
    private int[] m_IconLivePositions = new int[18]
        {
            31, 61,
            31, 80,
            32, 60,
            42, 78,
            22, 75,
            32, 58,
            44, 72,
            30, 82,
            19, 69
        };
    /// <summary>
    /// True while a worker is hired or being swapped; costs read as zero then, and RemoveCreature
    /// clears it.
    /// </summary>
    private bool m_SwitchingHour = false;

    /// <summary>
    /// False between spawning a new worker and finishing the swap; Update polls until it becomes
    /// true.
    /// </summary>
    private bool m_ChangingDone;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // A single level, so setLevel sends level 1 straight to the last-level branch.
        m_maxLevel = 1;
        m_switchCurWorkerId = -1;
        m_SwitchingHour = false;
        m_inhabitants = new List<CreatureBase>();

        m_HomeObject = GetComponent<HomeObject>();

        // Sorting order grows as the stand sits lower; e.g. y = 3, sort point y 0.5 and
        // half-height 2 give -(int)(3 - 1) = -2, so the wheels draw at -1.
        float _height = this.Renderer.bounds.extents.y;
        int _posInRow = -(int)(this.transform.position.y - this.m_LevelObject.SortPoint.y * _height);

        m_SwitchWheelA.GetComponent<Renderer>().sortingOrder = _posInRow + 1;
        m_SwitchWheelAnim.GetComponent<Renderer>().sortingOrder = _posInRow + 1;
        m_SwitchWheelB.GetComponent<Renderer>().sortingOrder = _posInRow + 1;

        // Workbench is registered before resource, so if both are set the workbench expert takes
        // index 0 and is chosen with level 1.
        if (m_WorkerWorkbenchExpertPrefab != null) { m_PrefabList.Add(m_WorkerWorkbenchExpertPrefab); m_TypesList.Add(HumanResourceType.Worker); }
        if (m_WorkerResourceExpertPrefab != null) { m_PrefabList.Add(m_WorkerResourceExpertPrefab); m_TypesList.Add(HumanResourceType.Worker); }
        if (m_WaterguyExpertPrefab != null) { m_PrefabList.Add(m_WaterguyExpertPrefab); m_TypesList.Add(HumanResourceType.Waterguy); }
        if (m_InsectguyExpertPrefab != null) { m_PrefabList.Add(m_InsectguyExpertPrefab); m_TypesList.Add(HumanResourceType.InsectGuy); }
        if (m_SecurityExpertPrefab != null) { m_PrefabList.Add(m_SecurityExpertPrefab); m_TypesList.Add(HumanResourceType.Securityguard); }
        if (m_AnimalHunterExpertPrefab != null) { m_PrefabList.Add(m_AnimalHunterExpertPrefab); m_TypesList.Add(HumanResourceType.Animalhunter); }

        m_AvailableLevels = m_PrefabList.Count;
        if (m_AvailableLevels != 0)
        {
            // Only 2, 3 or 4 types have entries in m_IconIdx, so five or more is reported.
            if (m_AvailableLevels > 4)
            {
                Debug.LogError("SwitchWorkerStand error: 5 or more switchtypes");
            }

            m_Icons = new GameObject[m_AvailableLevels];
            m_IconsInitPositions = new Vector3[m_AvailableLevels];
            m_AvailableWorkers = new int[m_AvailableLevels];
            int _idx = 0;
            // With one type the layout starts at the same offset as the two-type layout, and only
            // its first pair is used.
            if (m_AvailableLevels == 1)
            {
                _idx = m_IconIdx[0];
            }
            else
            {
                _idx = m_IconIdx[m_AvailableLevels - 2];
            }

            m_SwitchWheelA.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
            m_SwitchWheelB.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;

            // Each pass takes the next (x, y) pair, because _idx advances by 2 at the end.
            for (int i = 0; i < m_AvailableLevels; i++)
            {
                // The first icon reuses the scene icon; the others are clones parented to the
                // stand with their scale reset to 1.
                if (i == 0)
                {
                    m_Icons[0] = m_SwitchIcon;
                }
                else
                {
                    m_Icons[i] = Instantiate(m_SwitchIcon, this.gameObject.transform.position, Quaternion.identity) as GameObject;
                    m_Icons[i].transform.parent = this.gameObject.transform;
                    m_Icons[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }

                // The worker code depends on substrings of the prefab name, tested in this order;
                // a name matching none keeps code 0 and the template frame.
                string _workerName = m_PrefabList[i].name.ToLower();
                if (_workerName.Contains("resource"))
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 0;
                    m_AvailableWorkers[i] = 0;
                }
                else if (_workerName.Contains("water"))
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 1;
                    m_AvailableWorkers[i] = 1;
                }
                else if (_workerName.Contains("insect"))
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 5;
                    m_AvailableWorkers[i] = 5;
                }
                else if (_workerName.Contains("security"))
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 4;
                    m_AvailableWorkers[i] = 4;
                }
                else if (_workerName.Contains("animal"))
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 2;
                    m_AvailableWorkers[i] = 2;
                }
                else if (_workerName.Contains("workbench"))
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 3;
                    m_AvailableWorkers[i] = 3;
                }

                // The stand's current frame decides which position table is used, and that choice
                // is saved as the initial layout below.
                if (this.m_FrameAssist.Frame == 0)
                {
                    m_Icons[i].transform.localPosition =
                        new Vector3(m_IconDeadPositions[_idx] - 54,
                                -m_IconDeadPositions[_idx + 1] + 54,
                                this.transform.position.z);
                }
                else
                {
                    m_Icons[i].transform.localPosition =
                        new Vector3(m_IconLivePositions[_idx] - 54,
                                -m_IconLivePositions[_idx + 1] + 54,
                                this.transform.position.z);
                }
                m_Icons[i].SetActive(true);
                m_Icons[i].GetComponent<Renderer>().sortingOrder = _posInRow + 2;
                m_IconsInitPositions[i] = m_Icons[i].transform.localPosition;
                _idx += 2;
            }
        }
        else
        {
            Debug.LogError("SwitchWorkerStand error: no switchtypes value set");
        }
        // Special values get six slots to match the six-entry special cost arrays returned
        // elsewhere.
        m_HireValues = new int[5];
        m_HireSpecialValues = new int[6];
        m_isChapel = false;

        Utils.SetVisible(m_BuildIcon, true);

        // Cost ranges must be parsed before base.Start and before the chapel branch below draws
        // the first cost.
        setExpertHireValues();

        base.Start();

        if (this.m_FrameAssist.Frame == 0)
        {
            m_SwitchWheelA.SetActive(true);
        }
        else
        {
            m_SwitchWheelB.SetActive(true);
        }

        if (this.m_FrameAssist.Frame == 1) //Chapel
        {
            // A stand that starts in this frame skips the first action and becomes a chapel with a
            // cost already rolled.
            switchToChapel();
            generateHireValues();
        }
        // The water spawner must be on the same object; its end callback clears Reserved and shows
        // the worker again.
        m_WaterSpawner = GetComponent<WaterSpawner>();
        m_WaterSpawner.RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEnd);

        Reserved = false;

        //deactivate bubble for pin board experts
        if (m_ActionCount == 0)
        {
            TMPro.TextMeshPro tmp = GetComponentInChildren<TMPro.TextMeshPro>();
            if (tmp != null)
                tmp.gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// Only the chapel flag is added here; everything else is handled by the base class.
    /// </summary>
    public override void Save(StateContext ctx)
    {
        ctx["isChapel"] = m_isChapel;
        base.Save(ctx);
    }

    public override void Load(StateContext ctx)
    {
        // Converting before base.Load lets the base state load on top of the chapel subtype; an
        // existing chapel is not switched twice.
        if (m_isChapel == false && Convert.ToBoolean(ctx["isChapel"]))
        {
            switchToChapel();
        }
        base.Load(ctx);
    }

    /// <summary>
    /// Changes to the chapel build subtype, hides the build icon and puts the wheel into its
    /// switching layout with index 1 selected.
    /// </summary>
    private void switchToChapel()
    {
        m_isChapel = true;
        switchSubType(m_originalBalanceID + "Build", false, false);
        Utils.SetVisible(m_BuildIcon, false);
        m_switchCurWorkerId = 1;
        OnActionFinishInternal();
    }

    /// <summary>
    /// Fills min and max arrays and the sum range from the cost strings, then logs when the minimum
    /// or maximum totals cannot reach the sum range.
    /// </summary>
    private void setExpertHireValues()
    {
        // With dynamic fields present, both keys are required; if one is missing it returns before
        // any min or max array is built.
        if (this.m_DynamicFields != null)
        {
            if (!this.m_DynamicFields.HasField("praycosts") || !this.m_DynamicFields.HasField("praysum"))
            {
                Debug.LogError("Chapel CRITICAL ERROR: No PrayCosts and/or PraySum values set!");
                return;
            }
        }

        // Serialized strings are the defaults, and dynamic field values replace each one
        // separately when present.
        string[] _costs = m_HireCosts.Split(' ');
        string[] _sums = m_PraySum.Split(' ');
        if (this.m_DynamicFields != null)
        {
            if (this.m_DynamicFields.HasField("praycosts"))
            {
                _costs = this.m_DynamicFields.GetValue("praycosts").Split(' ');
            }
            if (this.m_DynamicFields.HasField("praysum"))
            {
                _sums = this.m_DynamicFields.GetValue("praysum").Split(' ');
            }
        }

        // Every slot starts at 0, so a resource missing from the cost string is never charged.
        m_HireValuesMin = new int[5];
        m_HireValuesMax = new int[5];
        m_HireSpecialValuesMin = new int[5];
        m_HireSpecialValuesMax = new int[5];

        for (int i = 0; i < 5; i++)
        {
            m_HireValuesMin[i] = 0;
            m_HireValuesMax[i] = 0;
            m_HireSpecialValuesMin[i] = 0;
            m_HireSpecialValuesMax[i] = 0;
        }

        // Convert.ToInt16 throws on non-numeric text or values outside the short range, and a
        // missing second number throws an index error.
        m_HireSumMin = Convert.ToInt16(_sums[0]);
        m_HireSumMax = Convert.ToInt16(_sums[1]);

        string _curVar;
        int _min;
        int _max;
        int _check_sum_min = 0;
        int _check_sum_max = 0;
        // Tokens are read three at a time; an unknown name still counts toward the check sums but
        // sets no slot.
        for (int i = 0; i < _costs.Length; i += 3)
        {
            _curVar = _costs[i];
            _min = Convert.ToInt16(_costs[i + 1]);
            _max = Convert.ToInt16(_costs[i + 2]);
            _check_sum_min += _min;
            _check_sum_max += _max;
            if (_curVar == "wood")
            {
                m_HireValuesMin[2] = _min;
                m_HireValuesMax[2] = _max;
            }
            else if (_curVar == "seed")
            {
                m_HireValuesMin[1] = _min;
                m_HireValuesMax[1] = _max;
            }
            else if (_curVar == "tool")
            {
                m_HireValuesMin[0] = _min;
                m_HireValuesMax[0] = _max;
            }
            else if (_curVar == "rock")
            {
                m_HireValuesMin[3] = _min;
                m_HireValuesMax[3] = _max;
            }
            else if (_curVar == "cash")
            {
                m_HireValuesMin[4] = _min;
                m_HireValuesMax[4] = _max;
            }
            else if (_curVar == "time")
            {
                m_HireSpecialValuesMin[1] = _min;
                m_HireSpecialValuesMax[1] = _max;
            }
        }
        // Example: sum range 10 to 20 with minimums totaling 12 triggers only the first message,
        // because the cheapest roll already exceeds 10.
        if (_check_sum_min > m_HireSumMin)
        {
            Debug.LogError("Chapel error: VERY BAD prayer values! Sum of resource minimums HIGHER than allowed minimal SUM!");
        }

        if (_check_sum_min > m_HireSumMax)
        {
            Debug.LogError("Chapel CRITICAL error: EXTREMELY BAD prayer values! Sum of resource minimums HIGHER than allowed maximal SUM!");
        }

        if (_check_sum_max < m_HireSumMax)
        {
            Debug.LogError("Chapel error: VERY BAD prayer values! Sum of resource maximums LOWER than allowed maximal SUM!");
        }

        if (_check_sum_max < m_HireSumMin)
        {
            Debug.LogError("Chapel CRITICAL error: EXTREMELY BAD prayer values! Sum of resource maximums LOWER than allowed minimal SUM!");
        }


    }

    /// <summary>
    /// level comes from the choice menu and is one-based; it becomes the list index used by
    /// SpawnCreature.
    /// </summary>
    public void OnChoiceSelected(int level)
    {
        level--;
        m_switchCurWorkerId = level;
        // With a worker already hired, the wheel spins and a replacement is spawned; without one,
        // the click goes through the base handling.
        if (m_CurrentWorker != null)
        {
            doTheWheelSwitch();
            AudioManager.Instance.PlayFX("g_stand_switchable_switch", transform, 1.0f);

            SaveData data = SaveManager.Instance.ProfileData;
            data.TrophyData.TrophySwitcherCount++;
            SocialManager.Instance.ReportAchievement("trophyRealSwitches", 1.0f, true);
            // Tiers unlock exactly when the running count reaches 10, 100 or 200.
            switch (data.TrophyData.TrophySwitcherCount)
            {
                case 10:
                    data.UnlockTrophy("trophyRealSwitches", 1);
                    break;
                case 100:
                    data.UnlockTrophy("trophyRealSwitches", 2);
                    break;
                case 200:
                    data.UnlockTrophy("trophyRealSwitches", 3);
                    break;
            }
            GameWorld.Instance.TrophySwitchesMade = true;
        }
        else
        {
            base.OnSortedMouseUp();
        }
    }

    /// <summary>
    /// Starts every cost at its minimum, then adds single units to random slots under their maximum
    /// until the total reaches a drawn target, and finally negates all values.
    /// </summary>
    private void generateHireValues()
    {
        // Unity's integer Random.Range excludes the upper bound, so range 10 to 15 yields 10
        // through 14.
        int _sum = UnityEngine.Random.Range(m_HireSumMin, m_HireSumMax);

        for (int i = 0; i < 5; i++)
        {
            m_HireSpecialValues[i] = 0;
        }

        m_HireValues[2] = m_HireValuesMin[2];
        m_HireValues[1] = m_HireValuesMin[1];
        m_HireValues[0] = m_HireValuesMin[0];
        m_HireValues[3] = m_HireValuesMin[3];
        m_HireValues[4] = m_HireValuesMin[4];
        m_HireSpecialValues[1] = m_HireSpecialValuesMin[1];

        int _check_sum = 0;

        for (int i = 0; i < 5; i++)
        {
            _check_sum += m_HireValues[i];
            _check_sum += m_HireSpecialValues[i];
        }

        int _rand;

        // Up to 30 draws are tried, counting draws that hit a full slot, so the total can stop
        // below the target; e.g. minimums of 6 and a target of 9 need three draws that land on
        // open slots.
        int _loop_cnt = 0;
        while (_check_sum < _sum)
        {
            _loop_cnt++;
            if (_loop_cnt > 30)
            {
                break;
            }
            // Values 1 to 6 map to wood, seed, tool, rock, cash and time.
            _rand = UnityEngine.Random.Range(1, 7);
            switch (_rand)
            {
                case 1:
                    if (m_HireValues[2] < m_HireValuesMax[2])
                    {
                        m_HireValues[2]++;
                        _check_sum++;
                    }
                    break;
                case 2:
                    if (m_HireValues[1] < m_HireValuesMax[1])
                    {
                        m_HireValues[1]++;
                        _check_sum++;
                    }
                    break;
                case 3:
                    if (m_HireValues[0] < m_HireValuesMax[0])
                    {
                        m_HireValues[0]++;
                        _check_sum++;
                    }
                    break;
                case 4:
                    if (m_HireValues[3] < m_HireValuesMax[3])
                    {
                        m_HireValues[3]++;
                        _check_sum++;
                    }
                    break;
                case 5:
                    if (m_HireValues[4] < m_HireValuesMax[4])
                    {
                        m_HireValues[4]++;
                        _check_sum++;
                    }
                    break;
                case 6:
                    if (m_HireSpecialValues[1] < m_HireSpecialValuesMax[1])
                    {
                        m_HireSpecialValues[1]++;
                        _check_sum++;
                    }
                    break;
            }
        }
        // Costs are handed out as negative amounts.
        for (int i = 0; i < 5; i++)
        {
            m_HireValues[i] = -m_HireValues[i];
            m_HireSpecialValues[i] = -m_HireSpecialValues[i];
        }
    }

    /// <summary>
    /// Half price halves each negative cost with FloorToInt, so -7 becomes -4; the halved values
    /// are on a copy, and otherwise the stored array itself is returned.
    /// </summary>
    public int[] getHireValues()
    {
        if (BonusMenu.HalfPrice)
        {
            int[] values = (int[])m_HireValues.Clone();
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] = values[i] < 0 ? Mathf.FloorToInt(values[i] / 2f) : values[i];
            }
            return values;
        }
        else
        {
            return m_HireValues;
        }
    }

    /// <summary>
    /// Hiring is free while a switch is underway; only a chapel charges the rolled cost.
    /// </summary>
    public override int[] getObjectCosts()
    {
        if (m_SwitchingHour == true)
        {
            return new int[5] { 0, 0, 0, 0, 0 };
        }
        if (m_isChapel == true)
        {
            return getHireValues();
        }
        else
        {
            return base.getObjectCosts();
        }
    }

    public override int[] getObjectSpecialCosts()
    {
        if (m_SwitchingHour == true)
        {
            return new int[6] { 0, 0, 0, 0, 0, 0 };
        }
        if (m_isChapel == true)
        {
            return m_HireSpecialValues;
        }
        else
        {
            return base.getObjectSpecialCosts();
        }
    }
    protected override float getWorkTime()
    {
        return base.getWorkTime();
    }

	/// <summary>
	/// Reports false during the hiring cooldown and for a single-type stand with a hired worker,
	/// otherwise true for a chapel, or based on frame 0 and no attack.
	/// </summary>
	public override bool isDead()
    {
        if (this.IsInvoking("OnTimeoutEnd")) return false;
        
        // special: with only one worker type, if a worker is hired, the shack is switchable
        if (m_AvailableLevels == 1 && m_CurrentWorker != null) return false;

        if (m_isChapel == true)
        {
            return true;
        }
        else
        {
            return (this.m_FrameAssist.Frame == 0 && IsAttacked == false);
        }
    }

    /// <summary>
    /// The first completed action only converts to a chapel; later ones lay out the wheel, start
    /// the Active timer and spawn the selected worker, and both paths roll a new cost.
    /// </summary>
    protected override void OnActionFinish()
    {
        baseOnActionFinish();

        if (m_isChapel == false)
        {
            switchToChapel();
        }
        else
        {
            this.OnActionFinishInternal();
            this.enterActive();
            this.SpawnCreature(true);
        }
        this.generateHireValues();
    }

    /// <summary>
    /// Moves every icon to its live position, rotates icon frames to match the selected index and
    /// leaves wheel B showing with the switch flag set.
    /// </summary>
    protected void OnActionFinishInternal()
    {
        int _idx = 0;
        if (m_AvailableLevels == 1)
        {
            _idx = m_IconIdx[0];
        }
        else
        {
            _idx = m_IconIdx[m_AvailableLevels - 2];
        }

        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].transform.localPosition =
                new Vector3(m_IconLivePositions[_idx] - 54,
                        -m_IconLivePositions[_idx + 1] + 54,
                        this.transform.position.z);
            _idx += 2;
        }

        // Passing false keeps icons visible while their frames are updated.
        switchIcons(false);

        m_SwitchingHour = true;
        m_SwitchWheelA.SetActive(false);
        m_SwitchWheelB.SetActive(true);
    }

    /// <summary>
    /// Spawns the worker at the selected index on the field north of the stand and hands it to
    /// ChangeWorkers to replace the current one.
    /// </summary>
    protected override void SpawnCreature(bool init = false)
    {
        m_WorkerType = m_TypesList[m_switchCurWorkerId];
        m_spawnPrefab = m_PrefabList[m_switchCurWorkerId];
        m_ChangingDone = false;

        // A new worker that is still blocked and is not the current one is discarded, so a quick
        // second selection replaces the pending one.
        if (m_NewWorker != null && m_NewWorker.BlockActions && m_NewWorker.GetInstanceID() != m_CurrentWorker.GetInstanceID())
        {
            haltWaterSpawn();
            RemoveCreature(m_NewWorker);
        }

        m_SwitchingHour = true;

        // The worker appears on the northern neighbor field, so that neighbor has to exist.
        Transform neighbor = ParentField.getNeighbor(D.NORTH).GetComponent<Transform>();
        var creatureObject = Instantiate(m_spawnPrefab, neighbor.position, Quaternion.identity) as GameObject;
        var creature = creatureObject.GetComponent<CreatureBase>();

        creature.setHome(m_HomeObject);
        creature.ParentField = ParentField;

        if (m_inhabitants == null)
        {
            m_inhabitants = new List<CreatureBase>();
        }

        m_inhabitants.Add(creature);

        // A shack count of zero gives the creature -1 actions.
        if (m_ActionCount != 0)
        {
            creature.ActionCount = m_ActionCount;
        }
        else
        {
            creature.ActionCount = -1;  //unlimited (currently)
        }
        creature.IsAtHome = true;

        if (m_RegisteredWaterTank != null)
        {
            creature.RegisterWaterTank(m_RegisteredWaterTank);
        }
        // init is true for both wheel spins and chapel spawns in this class, so only other callers
        // start a chained task here.
        if (!init)
        {
            ChainManager.Instance.startNextChainedTask(creature);
        }
        
        // The creature just added is the last entry, so this is the new spawn.
        m_NewWorker = m_inhabitants[m_inhabitants.Count - 1];
        m_NewWorker.BlockActions = true;

        ChangeWorkers();
    }

    /// <summary>
    /// With no current worker the new one takes over at once; with the same expert type the current
    /// worker is released back to work and kept; otherwise the swap waits until the current worker
    /// is home.
    /// </summary>
    private void ChangeWorkers()
    {
        bool _isAtHome = true;
        if (m_CurrentWorker == null)
        {
            ChangeWorkersInternal();
            return;
        }
        else if (m_CurrentWorker.m_ExpertType == m_NewWorker.m_ExpertType)
        {
            // The current worker goes back into the shared pool and resumes chained tasks if idle,
            // while the new one is taken out of the pool.
            m_CurrentWorker.BlockActions = false;
            m_CurrentWorker.GoHomeAfterAction = false;

            ResourceManager.Instance.AddHumanResource(m_CurrentWorker.CreatureType, m_CurrentWorker);

            if (!m_CurrentWorker.Busy)
                ChainManager.Instance.startNextChainedTask(m_CurrentWorker);

            ResourceManager.Instance.SubtractHumanResources(m_NewWorker);
            m_ChangingDone = true;
        }
        else
        {
            // A waterguy counts as home while spawning water too, so it can be swapped out
            // mid-spawn.
            if (m_CurrentWorker.CreatureType != HumanResourceType.Waterguy)
            {
                _isAtHome = m_CurrentWorker.IsAtHome;
            }
            else
            {
                Waterguy worker = m_CurrentWorker as Waterguy;
                _isAtHome = worker.IsAtHomeOrSpawnWater;
            }
            if (_isAtHome)
            {
                ChangeWorkersInternal();
            }
        }
    }

    /// <summary>
    /// Removes the creature from the inhabitants, calls makeReachable(null) on its field and
    /// destroys it; it also clears m_SwitchingHour.
    /// </summary>
    protected override void RemoveCreature(CreatureBase creature)
    {
        if (creature.IsInvoking())
            creature.CancelInvoke();

        m_inhabitants.Remove(creature);
        creature.ParentField.makeReachable(null);

        m_SwitchingHour = false;
        creature.CancelInvoke();
        creature.gameObject.SetActive(false);
        Destroy(creature.gameObject);
        Destroy(creature);
    }


    /// <summary>
    /// Passes the remaining action count to the new worker, removes the old one and makes the new
    /// worker current and visible, restarting water spawning for a waterguy.
    /// </summary>
    private void ChangeWorkersInternal()
    {
        if (m_CurrentWorker != null)
        {
            m_NewWorker.ActionCount = m_CurrentWorker.ActionCount;
            haltWaterSpawn();

            RemoveCreature(m_CurrentWorker);
            // RemoveCreature cleared the switch flag, so it is set again because a worker is still
            // hired.
            m_SwitchingHour = true;
        }

        m_CurrentWorker = m_NewWorker;
        m_CurrentWorker.BlockActions = true;

        if (m_CurrentWorker.CreatureType == HumanResourceType.Waterguy)
        {
            Waterguy waterguy = m_CurrentWorker as Waterguy;
            waterguy.restartSpawn(m_WaterSpawner);
        }

        m_ChangingDone = true;
        m_CurrentWorker.ChangeVisibility(true);
    }

    /// <summary>
    /// Acts only on a waterguy with a pending respawn: cancels it, stops spawning and sends it
    /// home.
    /// </summary>
    private void haltWaterSpawn()
    {
        if (m_CurrentWorker.CreatureType == HumanResourceType.Waterguy)
        {
            Waterguy waterguy = m_CurrentWorker as Waterguy;
            if (waterguy.IsInvoking("respawn"))
            {
                waterguy.CancelInvoke("respawn");
                waterguy.haltWaterSpawn();
                waterguy.GotoHome();
            }
        }
    }

    /// <summary>
    /// Runs only for timed shacks; counted-action shacks return without changing state.
    /// </summary>
    private void enterActive()
    {
        if (m_ActionCount != 0)
        {
            return;
        }

        m_State = ExpertShackState.Active;

        if (m_HireTime > 0.0f)
        {
            this.m_ProgressBar = ((GameObject)Instantiate(IngameMenu.Instance.m_ProgressBarPrefab)).GetComponent<ProgressBar>();
            this.m_ProgressBar.ActivateProgressBar(this.transform.position, m_HireTime, true, SortedRaycastManager.Instance.InteractWith(this.gameObject));
        }

        // OnActiveEnd fires after m_HireTime seconds whether or not a progress bar was shown.
        this.Invoke("OnActiveEnd", m_HireTime);
    }

    /// <summary>
    /// Ends the Active phase; a worker at home starts the cooldown at once, while one still out is
    /// blocked and told to return after its action.
    /// </summary>
    private void OnActiveEnd()
    {
        m_State = ExpertShackState.Timeout;
        resetCreatureCounters();

        // A worker still out later reaches OnCreatureHomeArrived in the Timeout state, which calls
        // OnExpertBack and starts the cooldown there.
        if (m_CurrentWorker != null && m_CurrentWorker.IsAtHome)
        {
            enterTimeout();
        }
        else if (m_CurrentWorker != null)
        {
            m_CurrentWorker.BlockActions = true;
            m_CurrentWorker.GoHomeAfterAction = true;
        }
    }

    protected override void OnCreatureHomeArrived(CreatureBase creature)
    {
        // While Active, or while a counted-action creature still has actions left, the worker
        // keeps going; otherwise its return ends the hire.
        if (m_State == ExpertShackState.Active || (m_ActionCount != 0 && creature.ActionCount > 0))
        {
			if (creature.CreatureType == HumanResourceType.Waterguy)
			{
				Waterguy _waterGuy = creature as Waterguy;
				// A waterguy holding less than one spawn amount goes back to spawning instead of
				// idling.
				if (_waterGuy.GetWater() < m_WaterSpawner.WaterSpawnAmount)
				{
					_waterGuy.restartSpawn(m_WaterSpawner);
				}
				else if (m_CurrentWorker == null || m_CurrentWorker == creature)
				{
					creature.ChangeVisibility(true);
				}
			}
            if (m_CurrentWorker == null || m_CurrentWorker == creature)
            {
				creature.ChangeVisibility(true);
			}
			// Only an idle creature is set idle, so ongoing work is not interrupted.
			if (creature.Busy == false)
			{
				creature.setIdle();
			}
        }
        else
        {
            this.OnExpertBack();
        }
    }
    /// <summary>
    /// Polls each frame: while a swap is pending it retries until the current worker is home, and
    /// after the swap it schedules StartExpertWork whenever the worker can begin.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_inhabitants.Count > 0)
        {
            //call from update as long as the new worker doesnt arrive at home
            if (m_ChangingDone == false)
            {
                bool _isAtHome = true;
                if (m_CurrentWorker.CreatureType == HumanResourceType.Waterguy)
                {
                    Waterguy worker = m_CurrentWorker as Waterguy;
                    _isAtHome = worker.IsAtHomeOrSpawnWater;
                }
                else
                {
                    _isAtHome = m_CurrentWorker.IsAtHome;
                }
                // Flagging the worker to return after its action is how the pending swap
                // eventually finishes.
                if (_isAtHome == false)
                {
                    m_CurrentWorker.GoHomeAfterAction = true;
                }
                else
                {
                    ChangeWorkers();
                }
            }
            //call it from update (same as from collectingworker) - call just once
            else if (m_CurrentWorker != null)
            {
                // A waterguy that is not busy and still holds water may start without being home.
                if (m_CurrentWorker.IsAtHome ||
                   ((m_CurrentWorker as Waterguy) != null && !m_CurrentWorker.Busy && (m_CurrentWorker as Waterguy).GetWater() > 0))
                {
                    // The IsInvoking check keeps this per-frame call from queueing StartExpertWork
                    // more than once.
                    if (m_CurrentWorker.IsInvoking("StartExpertWork") == false)
                    {
                        m_CurrentWorker.Invoke("StartExpertWork", 0.001f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets counters, removes the current worker and starts the cooldown.
    /// </summary>
    public void OnExpertBack()
    {
        resetCreatureCounters();
        RemoveCreature(m_CurrentWorker);

        enterTimeout();
    }

    /// <summary>
    /// Starts the cooldown; isDead returns false while OnTimeoutEnd is pending, and the state
    /// returns to Ready when it fires.
    /// </summary>
    private void enterTimeout()
    {
        m_State = ExpertShackState.Timeout;
        RemoveCreature(m_CurrentWorker);

        if (this.m_HireTimeout > 0.0f)
        {
            this.m_ProgressBar = ((GameObject)Instantiate(IngameMenu.Instance.m_ProgressBarPrefab)).GetComponent<ProgressBar>();
            this.m_ProgressBar.ActivateProgressBar(this.transform.position, m_HireTimeout, true, SortedRaycastManager.Instance.InteractWith(this.gameObject));
        }
        this.Invoke("OnTimeoutEnd", m_HireTimeout);
    }

    private void OnTimeoutEnd()
    {
        m_State = ExpertShackState.Ready;
    }

    public override void OnSortedMouseEnter()
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.Show();
        }

        base.OnSortedMouseEnter();
    }

    public override void OnSortedMouseExit()
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.Hide();
        }

        base.OnSortedMouseExit();
    }

    /// <summary>
    /// Level 0 uses the base handling; a single-type stand with no worker hires index 0 directly;
    /// otherwise the choice menu opens only in Ready.
    /// </summary>
    public override void OnSortedMouseUp()
    {
        if (Level == 0)
        {
            base.OnSortedMouseUp();
            return;
        }

        if (AvailableLevels == 1 && m_CurrentWorker == null)
        {
            OnChoiceSelected(1);
            return;
        }

        if (m_State != ExpertShackState.Ready)
        {
            return;
        }
        IngameMenu.Instance.ChoiceMenu.Show(this, true);
    }

    /// <summary>
    /// Registered with the water spawner in Start; frees the reservation and shows the worker,
    /// setting it idle if it has nothing to do.
    /// </summary>
    private void OnWaterSpawnEnd()
    {
        this.Reserved = false;
        if (m_CurrentWorker != null)
        {
            m_CurrentWorker.ChangeVisibility(true);
            if (m_CurrentWorker.Busy == false)
            {
                m_CurrentWorker.setIdle();
            }
        }
    }

    /// <summary>
    /// Dropping to level 0 restores the wheel and initial icon layout; gaining a level lets actions
    /// run when unreachable and counts the build.
    /// </summary>
    protected override void setLevel(int level, bool init)
    {
        // level < m_level means this is a downgrade, not the initial level 0 setup.
        if (level == 0 && level < m_level)
        {
            // Reactivate the wheel for the next build
            m_SwitchWheelA.SetActive(true);
            m_SwitchWheelB.SetActive(false);
            for (int i = 0; i < m_Icons.Length; i++)
            {
                m_Icons[i].transform.localPosition = m_IconsInitPositions[i];
            }
            m_SwitchingHour = false;
            switchIcons(false);
        }
        else if (level > 0)
        {
            // Don't go to source, if we spawn another one
            m_AllowActionWhenNotReachable = true;
            GameWorld.Instance.TrophySwitchesBuilt++;
        }
        base.setLevel(level, init);

		if (level > 0)
        {
            // With m_maxLevel 1, level 1 takes the last-level branch, so this subtype switch is
            // reached only when a higher maximum is set.
            if (m_level < m_maxLevel)
            {
                this.switchSubType(m_originalBalanceID + (level + 1).ToString(), false, false);
            }
            else
            {
                // last level creature stand creates additonal spawns - reset creature count
                m_CreaturesArrived = 0;
                m_CreaturesSent = 0;
            }
            Utils.SetVisible(m_BuildIcon, false);
        }
        else
        {
            Utils.SetVisible(m_BuildIcon, true);
        }
    }

    /// <summary>
    /// Rotates icon frames so icon i shows the worker at (i + selected index) wrapped once by the
    /// type count; with 3 types and index 1 the icons show codes from slots 1, 2 and 0.
    /// </summary>
    private void switchIcons(bool hide = false)
    {
        int _nIdcs;
        for (int i = 0; i < m_Icons.Length; i++)
        {
            if (hide)
                m_Icons[i].gameObject.SetActive(false);
            _nIdcs = i + m_switchCurWorkerId;
            if (_nIdcs >= m_AvailableLevels)
            {
                _nIdcs -= m_AvailableLevels;
            }
            // With one type every icon shows the same code, so the wrap is not used.
            if (m_AvailableWorkers.Length == 1)
            {
                m_Icons[i].GetComponent<FrameAssist>().Frame = m_AvailableWorkers[0];
            }
            else
            {
                m_Icons[i].GetComponent<FrameAssist>().Frame = m_AvailableWorkers[_nIdcs];
            }

        }
    }

    /// <summary>
    /// Hides the icons and shows the spin animation, spawns the selected worker, and restores the
    /// wheel after 0.5 seconds.
    /// </summary>
    private void doTheWheelSwitch()
    {
        m_SwitchWheelB.gameObject.SetActive(false);
        m_SwitchWheelAnim.gameObject.SetActive(true);
        switchIcons(true);
        SpawnCreature(true);
        // Cancelling first restarts the 0.5 second delay when selections come quickly.
        if (IsInvoking("endSwitchSpin"))
        {
            CancelInvoke("endSwitchSpin");
        }
        Invoke("endSwitchSpin", 0.5f);
    }

    /// <summary>
    /// Ends the spin: wheel B returns and all icons are shown again.
    /// </summary>
    private void endSwitchSpin()
    {
        m_SwitchWheelB.gameObject.SetActive(true);
        m_SwitchWheelAnim.gameObject.SetActive(false);
        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds transparent copies of the icons in their live layout plus a copy of wheel B for the
    /// caller to fade; the live icons keep their frames and positions, and wheel A is shown
    /// afterward.
    /// </summary>
    public List<GameObject> GetObjectsForFading()
    {
        List<GameObject> _gos = new List<GameObject>();
        int[] _frames = new int[m_Icons.Length];
        Vector3[] _positions = new Vector3[m_Icons.Length];
        for (int i = 0; i < m_Icons.Length; i++)
        {
            _frames[i] = m_Icons[i].GetComponent<FrameAssist>().Frame;
            _positions[i] = m_Icons[i].transform.position;
        }
        // Run only to place the icons in the live layout for copying; it also sets
        // m_SwitchingHour, which stays set afterward.
        this.OnActionFinishInternal();
        for (int i = 0; i < m_Icons.Length; i++)
        {
            GameObject _icon = Instantiate(m_Icons[i], m_Icons[i].transform.position, m_Icons[i].transform.rotation) as GameObject;
            // Copies start at alpha 0 so they can be faded in.
            _icon.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            _gos.Add(_icon);
        }
        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].GetComponent<FrameAssist>().Frame = _frames[i];
            m_Icons[i].transform.position = _positions[i];
        }

        GameObject go = Instantiate(m_SwitchWheelB, m_SwitchWheelB.transform.position, m_SwitchWheelB.transform.rotation) as GameObject;
        go.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        _gos.Add(go);

        // Undoes the wheel swap made by OnActionFinishInternal above.
        m_SwitchWheelA.SetActive(true);
        m_SwitchWheelB.SetActive(false);

        return _gos;
    }

    /// <summary>
    /// idx indexes m_AvailableWorkers, and the stored worker code picks the text key; any other
    /// code gives an empty string.
    /// </summary>
    public string GetWorkerDesc(int idx)
    {
        switch (m_AvailableWorkers[idx])
        {
            case 0:
                return LangManager.Instance.GetText("ExpertCollect");
            case 1:
                return LangManager.Instance.GetText("ExpertWater");
            case 2:
                return LangManager.Instance.GetText("ExpertWolves");
            case 3:
                return LangManager.Instance.GetText("ExpertWorkbench");
            case 4:
                return LangManager.Instance.GetText("ExpertBurglars");
            case 5:
                return LangManager.Instance.GetText("ExpertWasps");
            default:
                return String.Empty;
        }
    }

    /// <summary>
    /// Only a dead stand at level 0 is completed: the balance score plus extra is added when
    /// nonzero, then the normal action-finish path runs.
    /// </summary>
    public override void OnFixAllButtonPressed()
    {
        if (isDead() && m_level == 0)
        {
            int _score = this.ObjectLevelObject.Balance.Score;
            _score += this.ObjectLevelObject.Balance.ScoreExtra;
            if (_score != 0)
            {
                GameWorld.Instance.addToScore(_score);
            }
            this.OnActionFinish();
        }
    }
}
