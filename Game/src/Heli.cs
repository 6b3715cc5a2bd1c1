/*
 * Drives a helicopter obstacle that, after ResourceChosen, flies a route of up to three goal
 * points and back to its landing pad, then unpacks the chosen resource through a worker figure
 * behind a timed progress bar. Goto_internal queues a delayed PrepareMoveData, FixedUpdate moves
 * along the resulting MoveData while easing speed and turning one of 16 directions per interval,
 * and OnArrival starts the next leg. Landing leads to switchGeneratedResource, which schedules
 * RespawnResource to show the chosen preview resource and add trophy progress. m_IsCarrying,
 * m_IsFlying, m_WaitForLanding and m_FakeObstacle.FakeDead together decide whether clicks,
 * collection and landing move on to the next step.
 */
using System;
using System.Collections;
using UnityEngine;


public class Heli : ObstacleCreature
{
    /// <summary>
    /// The route runs pad, first goal, optional second goal, optional third goal, pad; Start
    /// requires the first goal and hides the renderers of every goal marker it resolves.
    /// </summary>
    public ObjectBase m_HeliFirstGoal;
    public ObjectBase m_HeliSecondGoal;
    public ObjectBase m_HeliThirdGoal;
    /// <summary>
    /// Start takes this object's ObjectBase as the initial generated resource; without it Start
    /// logs an error and returns before any other setup.
    /// </summary>
    public GameObject m_GeneratedResource;
    public SpriteRenderer m_BodyCarryObject;
    public float m_PreparingTime;
    /// <summary>
    /// Each word, in any letter case, becomes one entry of AvailableResources: tool 0, seed 1, rock
    /// 2, wood 3; a word matching none of these, including an empty one from doubled spaces, leaves
    /// its entry at 0.
    /// </summary>
    public string m_SwitchTypes; //seperated with space
    public GameObject m_ToolResPrefab;
    public GameObject m_SeedResPrefab;
    public GameObject m_WoodResPrefab;
    public GameObject m_RockResPrefab;
    public SpriteRenderer m_PropelerrA;

    /// <summary>
    /// Directions run from 0 to 15, since ChangeDirection wraps at 16; this is the heading the
    /// helicopter starts with and turns back to after landing.
    /// </summary>
    public int m_IdleDirection = 0;

    /// <summary>
    /// Selects which stand subtype the four previews use and how many trophy points each unpack
    /// adds (1 gives 3, 2 gives 5, 3 gives 7, 4 gives 9); any other value keeps the level-one
    /// subtypes and adds nothing.
    /// </summary>
    public int m_BoatLevel = 1; //up to 4
    /// <summary>
    /// Delay passed to Goto_internal when leaving the first goal, whether for the second goal or
    /// the pad.
    /// </summary>
    public float m_GoalWaitTime = 1f;
    /// <summary>
    /// Base unpack duration; the fast-stand bonus scales it, and OnBonusFastStand never lets the
    /// remaining time exceed it.
    /// </summary>
    public float m_UnpackTime = 2f;

    //private data
    private ObjectBase m_ToolGenResObject;
    /// <summary>
    /// Four preview resources built in Start and owned by this helicopter; switchGeneratedResource
    /// makes one of them m_GenResObject.
    /// </summary>
    private ObjectBase m_SeedGenResObject;
    private ObjectBase m_WoodGenResObject;
    private ObjectBase m_RockGenResObject;

    /// <summary>
    /// Remaining unpack time and the level-relative time it was last measured from;
    /// OnBonusFastStand subtracts the elapsed part before rescaling.
    /// </summary>
    private float m_CurrentResSpawnTime;
    private float m_ResSpawnStartTime;

    private ProgressBar m_ProgressBar;
    private NicoleWorker m_NicoleWorker;
    private ObjectBase m_GenResObject;

    /// <summary>
    /// Resolved in Start and compared with the target and parent field to tell which leg of the
    /// route is running.
    /// </summary>
    private Field m_LandingField;
    private Field m_FirstGoalField, m_SecondGoalField, m_ThirdGoalField;
    /// <summary>
    /// Recorded in Awake; Step uses it as the end of the final approach so the helicopter settles
    /// where it started.
    /// </summary>
    private Vector3 m_LandingPosition;
    /// <summary>
    /// One-based index into m_AvailableResources for the level the player chose.
    /// </summary>
    private int m_ResourceLevel;

    /// <summary>
    /// Seconds between the speed updates and single-step turns in FixedUpdate.
    /// </summary>
    private float m_DirectionInterval = 0.08f;
    private float m_TimeSinceLastDirectionChange;
    /// <summary>
    /// FixedUpdate writes m_CurrentDirection into the creature data each tick, so a new heading is
    /// reached one step at a time.
    /// </summary>
    private int m_CurrentDirection;
    private int m_TargetDirection;

    /// <summary>
    /// m_ActualSpeed is the speed FixedUpdate moves with; m_DeltaSpeed is the per-interval gain
    /// used while climbing to the first goal.
    /// </summary>
    private float m_ActualSpeed;
    private float m_DeltaSpeed;

    /// <summary>
    /// Set at the goal that picks up cargo and cleared by RespawnResource; getRunAnimationName
    /// shows the carried sprite from it.
    /// </summary>
    private bool m_IsCarrying;
    private bool m_IsFlying;

    /// <summary>
    /// Set by HeliLanding while its pad is unbuilt; the helicopter then starts parked at a goal,
    /// and the first switchGeneratedResource call only clears this flag.
    /// </summary>
    private bool m_WaitForLanding;
    public bool WaitForLanding { set { m_WaitForLanding = value; } }

    /// <summary>
    /// Start calls Hide on this worker when m_WaitForLanding is set, so it has to be connected
    /// before then; later methods show, hide and animate it.
    /// </summary>
    public void ConnectNicoleDummy(NicoleWorker standWorker)
    {
        m_NicoleWorker = standWorker;
        m_NicoleWorker.Show();
    }

    /// <summary>
    /// Records the spawn position as the landing position and clears the carrying, flying and work
    /// flags; Start decides the final value of FakeDead.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_FakeObstacle.FakeDead = false;
        ChangeVisibility(true);

        m_LandingPosition = this.transform.position;

        m_FakeObstacle.AllowActionWhenNotReachable = true;

        m_IsCarrying = false;
        m_IsFlying = false;

        m_workInProgress = false;
    }

    /// <summary>
    /// Built in Start from m_SwitchTypes; AvailableLevels is its length.
    /// </summary>
    private int[] m_AvailableResources = null;
    private int m_AvailableLevels = 0;

    public int[] AvailableResources { get { return m_AvailableResources; } }
    public int AvailableLevels { get { return m_AvailableLevels; } }

    // Use this for initialization
    void Start()
    {
        // Needs m_GeneratedResource and m_HeliFirstGoal; the second and third goals are optional.
        // Scene objects finish Awake before any Start, so a HeliLanding has already set
        // m_WaitForLanding by this point.
        this.ChangeVisibility(true);

        if (m_GeneratedResource == null)
        {
            Debug.LogError("NICOLE ERROR: No connected resource!");
            return;
        }
        m_GenResObject = m_GeneratedResource.GetComponent<ObjectBase>();
        m_GenResObject.setOwnedByNicole(this);//this is used to control who despawn the resources.
        // The connected resource stays hidden; switchGeneratedResource later replaces
        // m_GenResObject with a preview.
        m_GenResObject.gameObject.SetActive(false);


        // The pad is whatever field the helicopter stands on at start.
        m_LandingField = this.ParentField;
        m_FirstGoalField = m_HeliFirstGoal.GetComponent<ObjectBase>().ParentField;
        m_SecondGoalField = m_HeliSecondGoal != null ? m_HeliSecondGoal.GetComponent<ObjectBase>().ParentField : null;
        m_ThirdGoalField = m_HeliThirdGoal != null ? m_HeliThirdGoal.GetComponent<ObjectBase>().ParentField : null;

        m_HeliFirstGoal.GetComponent<Renderer>().enabled = false;
        if (m_SecondGoalField != null)
        {
            m_HeliSecondGoal.GetComponent<Renderer>().enabled = false;
        }
        if (m_ThirdGoalField != null)
        {
            m_HeliThirdGoal.GetComponent<Renderer>().enabled = false;
        }
        // A helicopter waiting for its pad starts parked at the second goal if there is one,
        // otherwise at the first, with its worker hidden.
        if (m_WaitForLanding)
        {
            this.transform.position = m_HeliFirstGoal.transform.position;
            if (m_SecondGoalField != null)
            {
                this.transform.position = m_HeliSecondGoal.transform.position;
            }
            this.m_NicoleWorker.Hide();
            m_FakeObstacle.FakeDead = false;
        }

        // prepare the preview resources
        m_ToolGenResObject = (GameObject.Instantiate(m_ToolResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        // All four previews spawn at the connected resource's position and stay inactive until
        // switchGeneratedResource and RespawnResource bring one out.
        m_SeedGenResObject = (GameObject.Instantiate(m_SeedResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_WoodGenResObject = (GameObject.Instantiate(m_WoodResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_RockGenResObject = (GameObject.Instantiate(m_RockResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        
        m_ToolGenResObject.gameObject.SetActive(false);
        m_SeedGenResObject.gameObject.SetActive(false);
        m_WoodGenResObject.gameObject.SetActive(false);
        m_RockGenResObject.gameObject.SetActive(false);

        // Level-one stand subtypes are set first; boat levels 2 to 4 overwrite them below.
        m_ToolGenResObject.switchSubType("toolResStandOne", false, true);
        m_SeedGenResObject.switchSubType("seedResStandOne", false, true);
        m_WoodGenResObject.switchSubType("woodResStandOne", false, true);
        m_RockGenResObject.switchSubType("rockResStandOne", false, true);

        m_ToolGenResObject.setOwnedByNicole(this);
        m_SeedGenResObject.setOwnedByNicole(this);
        m_WoodGenResObject.setOwnedByNicole(this);
        m_RockGenResObject.setOwnedByNicole(this);

        m_ToolGenResObject.makeAlive();
        m_SeedGenResObject.makeAlive();
        m_WoodGenResObject.makeAlive();
        m_RockGenResObject.makeAlive();

        if (m_BoatLevel > 1)
        {
            if (m_BoatLevel == 2)
            {
                m_ToolGenResObject.switchSubType("toolResStandTwo", false, true);
                m_SeedGenResObject.switchSubType("seedResStandTwo", false, true);
                m_WoodGenResObject.switchSubType("woodResStandTwo", false, true);
                m_RockGenResObject.switchSubType("rockResStandTwo", false, true);
            }
            else
                if (m_BoatLevel == 3)
                {
                    m_ToolGenResObject.switchSubType("toolResStandThree", false, true);
                    m_SeedGenResObject.switchSubType("seedResStandThree", false, true);
                    m_WoodGenResObject.switchSubType("woodResStandThree", false, true);
                    m_RockGenResObject.switchSubType("rockResStandThree", false, true);
                }
                else
                    if (m_BoatLevel == 4)
                    {
                        m_ToolGenResObject.switchSubType("toolResStandFour", false, true);
                        m_SeedGenResObject.switchSubType("seedResStandFour", false, true);
                        m_WoodGenResObject.switchSubType("woodResStandFour", false, true);
                        m_RockGenResObject.switchSubType("rockResStandFour", false, true);
                    }
        }

        string[] availableResourcesNames = null;
        // Example: "Seed rock" gives two levels with entries [1, 2], so choosing level 2 later
        // selects the rock preview.
        availableResourcesNames = m_SwitchTypes.ToLower().Split(' ');
        if (availableResourcesNames != null)
        {
            m_AvailableLevels = availableResourcesNames.Length;
            m_AvailableResources = new int[m_AvailableLevels];
            for (int i = 0; i < m_AvailableLevels; i++)
            {
                string resName = availableResourcesNames[i].ToLower();
                if (resName == "tool")
                {
                    m_AvailableResources[i] = 0;
                }
                else
                if (resName == "seed")
                {
                    m_AvailableResources[i] = 1;
                }
                else
                if (resName == "wood")
                {
                    m_AvailableResources[i] = 3;
                }
                else
                if (resName == "rock")
                {
                    m_AvailableResources[i] = 2;
                }
            }
        }

        // All three start equal, so no turn happens before the first flight.
        m_CreatureData.Direction = m_IdleDirection;
        m_CurrentDirection = m_IdleDirection;
        m_TargetDirection = m_IdleDirection;

        this.setAnimation("General", "Run", 1.0f, 0.0f, true);

        // FakeDead true marks the helicopter idle on its pad and lets OnSortedMouseUp open the
        // choice menu; a waiting helicopter keeps it false.
        m_FakeObstacle.FakeDead = true;
        if (m_WaitForLanding)
        {
            m_FakeObstacle.FakeDead = false;
        }
        m_GenResObject.makeAlive();

        // The indicator sits at a fixed offset from the body; OnArrival re-applies the same offset
        // after each leg.
        m_FakeObstacle.IndicatorWidth = 1.4f;
        m_FakeObstacle.IndicatorPosition = transform.position + new Vector3(2, -29);

        m_ActualSpeed = 0;
        m_DeltaSpeed = 0;

        // Lets a fast-stand bonus rescale an unpack timer that is already running.
        Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, delegate(object param)
        {
            OnBonusFastStand();
        });
    }

    //for resources
    public override void ResourceCollected()
    {
        // Reacts only while on the pad: it reshows the worker when parked, starts unpacking cargo
        // still held from a landing, or otherwise clears the red indicator.
        if (ParentField == m_LandingField)
        {
            if (!m_IsFlying && !m_WaitForLanding)
            {
                m_NicoleWorker.Show();
            }
            if (m_IsCarrying)
            {
                switchGeneratedResource();
            }
            else 
            {
                m_FakeObstacle.SetIndicatorRed = false;
            }
        }
    }

    /// <summary>
    /// Starts a round trip for the one-based level: hides the worker, resets the heading to idle
    /// and leaves for the first goal after m_PreparingTime.
    /// </summary>
    public void FlyForTreause(int level)
    {
        this.m_NicoleWorker.Hide();
        m_IsFlying = true;
        m_ResourceLevel = level;
        m_IsCarrying = false;
        m_CurrentDirection = m_IdleDirection;
        m_TargetDirection = m_IdleDirection;
        this.Goto_internal(m_HeliFirstGoal, null, m_PreparingTime);
        PlayStartSFX();
    }

    /// <summary>
    /// Takes the field and transform from the target object, or else from the given field, and
    /// starts a coroutine that builds the move data after sendDelay; it returns true in every case.
    /// Only a call whose field argument is the pad uses the Elements sorting layer, so legs toward
    /// goals draw on Particle.
    /// </summary>
    protected override bool Goto_internal(ObjectBase target, Field field, float sendDelay = 0)
    {
        Transform positionTransform = null;
        if (target != null)
        {
            m_TargetField = target.ParentField;
            positionTransform = target.transform;
        }
        else if (field != null)
        {
            m_TargetField = field;
            positionTransform = field.transform;
        }

        string layerName = "Particle";
        if (field == m_LandingField)
        {
            layerName = "Elements";
        }

        StartCoroutine(PrepereMoveDataWithDelay(positionTransform, sendDelay, layerName));
        return true;

    }
    /// <summary>
    /// The wait here supplies both the preparing time and the pause at the first goal.
    /// </summary>
    private IEnumerator PrepereMoveDataWithDelay(Transform targetTransform, float delay, string layer = "Particle")
    {
        yield return new WaitForSeconds(delay);
        this.PrepareMoveData(targetTransform, layer);

    }

    /// <summary>
    /// Replaces the move data, so a new leg starts from the current position. LookAt sets the
    /// creature direction toward the target and that value becomes m_TargetDirection; FixedUpdate
    /// then restores the shown heading, leaving ChangeDirection to turn toward it.
    /// </summary>
    private void PrepareMoveData(Transform targetTransform, string layer = "Particle")
    {
        m_Renderer.sortingLayerName = layer;
        m_PropelerrA.sortingLayerName = layer;
        m_BodyCarryObject.sortingLayerName = layer;

        m_data = new MoveData();
        m_data.Begin = this.transform.position;
        m_data.End = targetTransform.position + this.Offset;
        m_data.StartTime = Time.time;
        m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);
        
        this.setAnimation("General", this.getRunAnimationName(), 1.0f, 0.0f, true);

        this.LookAt(targetTransform.position);
        m_TargetDirection = this.m_CreatureData.Direction;

    }
    /// <summary>
    /// Chains the route: the first goal leads to the second after m_GoalWaitTime, or, with no
    /// second goal, picks up cargo and heads for the pad; the second goal picks up cargo and goes
    /// on to the third goal or the pad; the third goal returns to the pad.
    /// </summary>
    public override void OnArrival(Field target)
    {
        m_FakeObstacle.IndicatorPosition=transform.position + new Vector3(2, -29);
        m_ActualSpeed = 0;
        base.OnArrival(target);
        if (target == m_FirstGoalField)
        {
            if (m_SecondGoalField != null)
            {
                m_ActualSpeed = m_Speed*0f;
                PlayFlySFX();
                Goto_internal(m_HeliSecondGoal, null, m_GoalWaitTime);
            }
            else
            {
                m_IsCarrying = true;
                // The stop sound starts 0.2 s later and stops the fly loop 0.1 s after that.
                Invoke("PlayStopBlendedSFX", 0.2f);
                Goto_internal(null, m_LandingField, m_GoalWaitTime);
            }
        }
        else if (target == m_SecondGoalField)
        {
            m_IsCarrying = true;
            PlayFlySFX();
            Goto_internal(null, m_ThirdGoalField != null ? m_ThirdGoalField : m_LandingField, 0);
        }
        else 
        if (target == m_ThirdGoalField)
        {
            Invoke("PlayStopBlendedSFX", 0.2f);
            Goto_internal(null, m_LandingField, 0);
        }
        else
        if (target == m_LandingField)
        {
            // On the pad the animator speed drops to 0 and FakeDead is set. A live resource with
            // cargo aboard starts the unpack at once and turns the indicator red; a live resource
            // with no cargo is handled as a collection; any other case only turns it red, keeping
            // m_IsCarrying so a later ResourceCollected can start the unpack.
            CreatureData.animator.SetFloat("speed", 0.0f);
            m_FakeObstacle.FakeDead = true;
            if (!m_GenResObject.isDead() && m_IsCarrying)
            {
                this.switchGeneratedResource();
                m_FakeObstacle.SetIndicatorRed = true;
            }
            else if (!m_GenResObject.isDead() && !m_IsCarrying)
            {
                ResourceCollected();
            }
            else
            {
                m_FakeObstacle.SetIndicatorRed = true;
            }
            m_IsFlying = false;
        }
    }

    private void StopStopSFX()
    {
        Singleton<AudioManager>.Instance.StopFX("g_heli_fly");
    }

    private void PlayStopBlendedSFX()
    {
        Invoke("StopStopSFX", 0.1f);
        Singleton<AudioManager>.Instance.PlayFX("g_heli_stop",0.4f);
    }


    /// <summary>
    /// Stops any playing fly sound before starting it again.
    /// </summary>
    private void PlayFlySFX()
    {
        Singleton<AudioManager>.Instance.StopFX("g_heli_fly");
        Singleton<AudioManager>.Instance.PlayFX("g_heli_fly",0.6f);
    }

    private void PlayStartSFX()
    {
        Singleton<AudioManager>.Instance.PlayFX("g_heli_start", 0.6f);
    }



    /// <summary>
    /// distanceCoeff is the fraction of the leg covered: elapsed time times current speed times
    /// WORKER_SPEED_MOD, over the leg length. Example: if speed times WORKER_SPEED_MOD is 10 and
    /// the leg is 100 long, 5 s in gives 0.5, the midpoint. Because the current speed multiplies
    /// the whole elapsed time, a speed change shifts progress at once.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (m_data != null)
        {
            float distanceCoeff = (Time.time - m_data.StartTime) * m_ActualSpeed * WORKER_SPEED_MOD / m_data.Length;
            m_TimeSinceLastDirectionChange += Time.deltaTime;
            if (m_TimeSinceLastDirectionChange >= m_DirectionInterval)
            {
                // In the last tenth of the approach to the pad the animator speed is 0.25;
                // elsewhere it follows actual over base speed but is clamped between its current
                // value and 1.
                if (m_TargetField == m_LandingField && distanceCoeff > 0.9f)//nearly landed
                {
                    this.CreatureData.animator.SetFloat("speed", 0.25f);
                }
                else
                {
                    this.CreatureData.animator.SetFloat("speed", Mathf.Clamp(m_ActualSpeed / m_Speed, this.CreatureData.animator.GetFloat("speed"), 1f));
                }
                // Toward the pad speed is held at half of m_Speed, toward the first goal it gains
                // 4% of m_Speed per interval, and toward any other goal it jumps to 1.5 times
                // m_Speed; above 1.5 times it stops changing. Example: leaving the pad from rest,
                // 38 intervals (about 3 s) bring it to 1.52 times m_Speed.
                if (m_ActualSpeed <= m_Speed * 1.5f)
                {

                    m_DeltaSpeed = m_Speed * 0.04f;
                    if (m_TargetField == m_LandingField)
                    {
                        m_ActualSpeed = m_Speed / 2;
                    }
                    else if (m_TargetField == m_FirstGoalField)
                    {
                        m_ActualSpeed = m_ActualSpeed + m_DeltaSpeed;
                    }
                    else
                    {
                        m_ActualSpeed = m_Speed * 1.5f;
                    }
                }
                else
                {
                    m_DeltaSpeed = 0;
                }
                m_TimeSinceLastDirectionChange = 0;
                // Turning happens only on legs between goals; on legs to the first goal and to the
                // pad the shown heading stays as it was.
                if (m_TargetField != m_FirstGoalField && m_TargetField != m_LandingField)
                {
                    ChangeDirection();
                }
            }
            // At the end of a path the position snaps to the end point before Step; with path
            // steps left, Step runs without snapping.
            if (m_path != null && m_path.Count == 0 && distanceCoeff >= 1.0f)
            {
                this.transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 1.0f);
                Step();
            }
            else if (distanceCoeff >= 1.0f)
            {
                Step();
            }
            else
            {
                this.transform.position = Vector3.Lerp(m_data.Begin, m_data.End, distanceCoeff);
            }
        }
        // Written every tick so the animation shows the gradual heading, not the one LookAt chose.
        m_CreatureData.Direction = m_CurrentDirection;
    }
    /// <summary>
    /// Moves m_CurrentDirection one step around the 16 directions toward m_TargetDirection the
    /// shorter way, stepping +1 when the target is exactly opposite. Example: current 2, target 14:
    /// the opposite is 10, the second test picks -1, and the heading goes 2, 1, 0, 15, 14 over four
    /// intervals.
    /// </summary>
    private void ChangeDirection()
    {
        int dirMod = 0;
        // The direction opposite the current one, kept within 0 to 15.
        int oppDir = m_CurrentDirection - 8;
        if (oppDir < 0)
        {
            oppDir += 16;
        }
        if (m_TargetDirection != m_CurrentDirection)
        {
            if (m_TargetDirection == oppDir)
            {
                dirMod = 1;
            }
            else if ((m_TargetDirection > oppDir && m_TargetDirection < m_CurrentDirection) || (m_CurrentDirection < 8 && (m_TargetDirection > oppDir || m_TargetDirection < m_CurrentDirection) || (m_CurrentDirection == 8 && m_TargetDirection < 8)))
            {
                dirMod = -1;
            }
            else if ((m_TargetDirection < oppDir && m_TargetDirection > m_CurrentDirection) || (m_CurrentDirection > 8 && (m_TargetDirection < oppDir || m_TargetDirection > m_CurrentDirection) || (m_CurrentDirection == 8 && m_TargetDirection > 8)))
            {
                dirMod = 1;
            }
            m_CurrentDirection += dirMod;
            if (m_CurrentDirection > 15)
            {
                m_CurrentDirection = 0;
            }
            if (m_CurrentDirection < 0)
            {
                m_CurrentDirection = 15;
            }
        }
    }
    /// <summary>
    /// After the base step, a leg still running on the pad field has its end replaced by
    /// m_LandingPosition. The heading target becomes the idle direction once landed with no move
    /// data, otherwise the direction the base step chose; the shown heading is restored either way
    /// so ChangeDirection turns gradually.
    /// </summary>
    protected override void Step()
    {

        base.Step();

        if (this.ParentField == m_LandingField && m_data != null)
        {
            m_data.End = m_LandingPosition;
        }
        else if (this.ParentField != m_LandingField)
        {
        }
        if (this.ParentField == m_LandingField && m_data == null)
        {
            m_TargetDirection = m_IdleDirection;
            m_CreatureData.Direction = m_CurrentDirection;
        }
        else
        {
            m_TargetDirection = m_CreatureData.Direction;
            m_CreatureData.Direction = m_CurrentDirection;
        }

    }
    /// <summary>
    /// Each time a run animation is set, the carried sprite is shown or hidden to match
    /// m_IsCarrying.
    /// </summary>
    public override string getRunAnimationName()
    {
        this.m_BodyCarryObject.gameObject.SetActive(m_IsCarrying);
        return "Run";
    }

    /// <summary>
    /// A helicopter that was waiting for its pad only clears the wait and shows the worker.
    /// Otherwise the chosen level's preview becomes m_GenResObject, the unpack time is scaled by
    /// the fast-stand modifier when that bonus is on, any old progress bar is replaced, and
    /// RespawnResource is scheduled; m_ResSpawnStartTime lets OnBonusFastStand measure the elapsed
    /// part.
    /// </summary>
    void switchGeneratedResource()
    {
        if (m_WaitForLanding)
        {
            m_WaitForLanding = false;
            m_NicoleWorker.Show();
            return;
        }
        m_ToolGenResObject.gameObject.SetActive(false);
        m_SeedGenResObject.gameObject.SetActive(false);
        m_WoodGenResObject.gameObject.SetActive(false);
        m_RockGenResObject.gameObject.SetActive(false);

        // m_ResourceLevel is one-based. Example: with "tool wood" and level 2, entry 3 selects the
        // wood preview.
        switch (m_AvailableResources[m_ResourceLevel-1])
        {
            case 0:
                m_GenResObject = m_ToolGenResObject;
                break;
            case 1:
                m_GenResObject = m_SeedGenResObject;
                break;
            case 2:
                m_GenResObject = m_RockGenResObject;
                break;
            case 3:
                m_GenResObject = m_WoodGenResObject;
                break;
        }
        m_CurrentResSpawnTime = m_UnpackTime;
        m_ResSpawnStartTime = Time.timeSinceLevelLoad;
        if (BonusMenu.FastStand)
        {
            m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
        }
        // A zero or negative time skips the progress bar but still schedules RespawnResource.
        if (m_CurrentResSpawnTime > 0)
        {
            if (m_ProgressBar != null)
            {
                GameObject.Destroy(m_ProgressBar.gameObject);
            }
            m_ProgressBar = (GameObject.Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
            m_ProgressBar.ActivateProgressBar(this.transform.position, m_CurrentResSpawnTime, true, Singleton<SortedRaycastManager>.Instance.InteractWith(
                this.gameObject));
        }
        Invoke("RespawnResource", m_CurrentResSpawnTime);

        m_workInProgress = true;
        m_NicoleWorker.Show();
        m_NicoleWorker.UnpackResource();
    }

    /// <summary>
    /// Adds trophy points by boat level and, whenever the total is 200 or more, unlocks the trophy
    /// and reports the achievement; then shows the chosen preview, restores the clickable idle
    /// state and drops the cargo.
    /// </summary>
    void RespawnResource()
    {
        SaveData _saveData = Singleton<SaveManager>.Instance.ProfileData;

        switch (m_BoatLevel)
        {
            case 1:
                _saveData.TrophyData.TrophyNicoleCount += 3;
                break;
            case 2:
                _saveData.TrophyData.TrophyNicoleCount += 5;
                break;
            case 3:
                _saveData.TrophyData.TrophyNicoleCount += 7;
                break;
            case 4:
                _saveData.TrophyData.TrophyNicoleCount += 9;
                break;
        }

        if (_saveData.TrophyData.TrophyNicoleCount >= 200)
        {
            _saveData.UnlockTrophy("trophyRealHeli", 3);
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealHeli", 100d, true);
        }

        m_workInProgress = false;
        m_FakeObstacle.FakeDead = true;
        m_FakeObstacle.SetIndicatorRed = false;
        this.m_NicoleWorker.SetIdle();
        this.m_GenResObject.gameObject.SetActive(true);
        this.m_GenResObject.makeDead();
        m_IsCarrying = false;
        m_BodyCarryObject.gameObject.SetActive(false);
        this.setAnimation("General", "Run", 1.0f, 0.0f, true);
    }

    public string OriginalBalanceID { get { return "Heli"; } }

    /// <summary>
    /// Clicks do nothing unless FakeDead is set and both the worker component and its sprite are
    /// enabled. With the red indicator set only the UnloadHeli subtitle appears; otherwise the
    /// choice menu opens for this helicopter.
    /// </summary>
    protected void OnSortedMouseUp()
    {
        if (!m_FakeObstacle.FakeDead || !m_NicoleWorker.enabled || !m_NicoleWorker.GetComponent<SpriteRenderer>().enabled)
            return;
        if (m_FakeObstacle.SetIndicatorRed)
        {
            IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.UnloadHeli, false);
            return;
        }
        IngameMenu.Instance.ChoiceMenu.Show(this, true);

    }
    /// <summary>
    /// The progress bar is shown only while the pointer is over the helicopter.
    /// </summary>
    public void OnSortedMouseEnter()
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.Show();
        }
    }
    public void OnSortedMouseExit()
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.Hide();
        }
    }
    /// <summary>
    /// Clearing FakeDead makes clicks ignored until landing or RespawnResource sets it again.
    /// </summary>
    public void ResourceChosen(int level)
    {
        m_FakeObstacle.FakeDead = false;
        FlyForTreause(level);
    }

    public void OnLandingBuild()
    {
        // Replays arrival at the second goal, or the first when there is no second, so the helicopter
        // flies the rest of its route onto the new pad. Carrying and waiting are cleared after that call.
        OnArrival(m_SecondGoalField != null ? m_SecondGoalField : m_FirstGoalField);
        m_IsCarrying = false;
        m_WaitForLanding = false;
    }

    //Bonuses start
    void OnBonusFastStand()
    {
        // Only a running unpack is changed: the time already waited is subtracted, the rest is
        // multiplied by the fast-stand modifier when the bonus is now on or divided by it when
        // off, clamped to 0 through m_UnpackTime, and rescheduled. Example: 2 s unpack, modifier
        // 0.5, bonus on after 0.5 s: 1.5 s remain and become 0.75 s.
        if (IsInvoking("RespawnResource"))
        {
            CancelInvoke("RespawnResource");
            float curTime = Time.timeSinceLevelLoad;
            m_CurrentResSpawnTime -= (curTime - m_ResSpawnStartTime);
            // Resetting the start time makes the next change measure from now.
            m_ResSpawnStartTime = curTime;

            if (BonusMenu.FastStand)
            {
                m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
            }
            else
            {
                m_CurrentResSpawnTime /= BonusMenu.Instance.GetModifier("fastStand");
            }

            m_CurrentResSpawnTime = Math.Min(Math.Max(0, m_CurrentResSpawnTime), m_UnpackTime);
            Debug.Log(m_CurrentResSpawnTime);

            if (m_ProgressBar != null)
            {
                m_ProgressBar.SetTime(m_CurrentResSpawnTime);
            }

            Invoke("RespawnResource", m_CurrentResSpawnTime);
        }
    }
    //Bonuses end
    protected void stopRespawn()
    {
        // Cancels a pending unpack and idles the worker, then finishes any progress bar.
        if (IsInvoking("RespawnResource"))
        {
            CancelInvoke("RespawnResource");
            m_NicoleWorker.SetIdle();
        }
        if (m_ProgressBar != null)
        {
            m_ProgressBar.OnFinishMove();
        }
    }

    /// <summary>
    /// A helicopter off its pad, or still waiting for one, is frozen by dropping its target and
    /// move data and marking it Busy; one on its pad shows the worker, idle unless the level had a
    /// happy end, when it plays Happy.
    /// </summary>
    protected override void OnLevelFinished()
    {
        stopRespawn();
        if (ParentField != m_LandingField || m_WaitForLanding)
        {
            base.m_TargetObj = null;
            base.m_data = null;
            m_TargetField = null;
            Busy = true;
        }
        else
        {
            this.m_NicoleWorker.Show();
            if (m_WaitForLanding || !Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
            {
                m_NicoleWorker.SetIdle();
            }
            else
            {
                m_NicoleWorker.GetComponent<Animator>().Play("Happy");
            }
        }
    }
}
