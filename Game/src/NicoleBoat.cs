/*
 * Drives a boat creature that, after the player picks a resource from the choice menu, sails from
 * its shore field to one or two goal fields and back, then unpacks a timed resource at the shore.
 * A click leads to ResourceChosen and SetSailForTreause, FixedUpdate moves the boat along its path
 * and turns it gradually, OnArrival chains the legs, and switchGeneratedResource and
 * RespawnResource run the unpack. The flags m_IsSailing, m_IsCarrying and m_WaitForPier, together
 * with the fake obstacle's FakeDead and red indicator, decide what each click, arrival and
 * collection does. NicoleWorker's Awake registers the worker through ConnectNicoleDummy, and Start
 * relies on it.
 */
using UnityEngine;

public class NicoleBoat : ObstacleCreature
{
	public GameObject m_NicoleFirstGoal;
	public GameObject m_NicoleSecondGoal;
	
	public GameObject m_GeneratedResource;
	/// <summary>
	/// Picks the stand subtype, One to Four, that Start gives all four resource objects; values
	/// outside 2 to 4 keep the One subtype.
	/// </summary>
	public int m_BoatLevel = 1;
	
	public float m_GoalWaitTime = 1.0f;
	public float m_PreparingTime;
	public float m_UnpackTime = 2.0f;
	
	/// <summary>
	/// Space-separated, case-insensitive list of tool, seed, wood or rock. The word at position i
	/// is what choice level i+1 unpacks, so "wood rock" makes level 2 unpack rock.
	/// </summary>
	public string m_SwitchTypes;
	
	public GameObject m_ToolResPrefab;
	public GameObject m_SeedResPrefab;
	public GameObject m_WoodResPrefab;
	public GameObject m_RockResPrefab;
	
	
	public int m_IdleDirection;
	
	private ObjectBase m_ToolGenResObject;
	private ObjectBase m_SeedGenResObject;
	private ObjectBase m_WoodGenResObject;
	private ObjectBase m_RockGenResObject;
	
	private float m_CurrentResSpawnTime;
	private float m_ResSpawnStartTime;
	
	private ProgressBar m_ProgressBar;
	
	private NicoleWorker m_NicoleWorker;
	
	private ObjectBase m_GenResObject;
	
	private Field m_ShoreField;
	private Field m_FirstGoalField;
	private Field m_SecondGoalField;
	
	/// <summary>
	/// Shore spot captured in Awake; Step pins the final leg's end to it so the boat moors exactly
	/// where it began.
	/// </summary>
	private Vector3 m_ShorePosition;
	
	private int m_ResourceLevel;
	
	/// <summary>
	/// Seconds between ticks of speed easing, one-step turning and wake repositioning in
	/// FixedUpdate; it is also the wake tween's duration.
	/// </summary>
	private float m_DirectionInterval = 0.08f;
	private float m_TimeSinceLastDirectionChange;
	private int m_CurrentDirection;
	private int m_TargetDirection;
	
	private ParticleSystem m_Wake;
	private ParticleSystem m_Kilwater;
	
	private Vector3 m_WakePrevPosition;
	
	/// <summary>
	/// m_ActualSpeed moves toward m_Speed by m_DeltaSpeed each tick, so speed changes are not
	/// instant.
	/// </summary>
	private float m_ActualSpeed;
	private float m_DeltaSpeed;
	
	private bool m_IsCarrying;
	/// <summary>
	/// Start reads this, so it must be set before then for the boat to begin at the first goal with
	/// the worker hidden; switchGeneratedResource and OnPierBuild clear it.
	/// </summary>
	public bool WaitForPier
	{
		set
		{
			m_WaitForPier = value;
		}
	}
	private bool m_IsSailing;
	private bool m_WaitForPier;
	
	private int[] m_AvailableResources;
	public int[] AvailableResources
	{
		get
		{
			return m_AvailableResources;
		}
	}
	private int m_AvailableLevels;
	public int AvailableLevels
	{
		get
		{
			return m_AvailableLevels;
		}
	}
	
	public void ConnectNicoleDummy(NicoleWorker standWorker)
	{
		m_NicoleWorker = standWorker;
		m_NicoleWorker.Show();
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// The boat stays unclickable during setup; Start sets FakeDead back to true, and
		// OnSortedMouseUp ignores clicks while it is false.
		m_FakeObstacle.FakeDead = false;
		ChangeVisibility(true);
		
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		// Wake and kilwater are found by child name; if one is missing it stays null, which
		// PlayWake and StopWake tolerate.
		for(int i = 0; i < particleSystems.Length; i++)
		{
			if(particleSystems[i].name == "NicoleWake")
			{	
				m_Wake = particleSystems[i];
			}
			if(particleSystems[i].name == "NicoleKilwater")
			{	
				m_Kilwater = particleSystems[i];
			}
		}
		StopWake();

		m_ShorePosition = transform.position;
		
		m_FakeObstacle.AllowActionWhenNotReachable = true;
		
		m_IsCarrying = false;
		m_IsSailing = false;
		m_workInProgress = false;
	}
	
	private void Start()
	{
		ChangeVisibility(true);
		
		if(m_GeneratedResource == null)
		{
			Debug.LogError("NICOLE ERROR: No connected resource!");
			return;
		}
		m_GenResObject = m_GeneratedResource.GetComponent<ObjectBase>();
		m_GenResObject.setOwnedByNicole(this);
		m_GenResObject.gameObject.SetActive(false);
		
		// The field the boat stands on at Start becomes the shore that OnArrival, Step and
		// ResourceCollected compare against.
		m_ShoreField = ParentField;
		m_FirstGoalField = m_NicoleFirstGoal.GetComponent<ObjectBase>().ParentField;
		m_SecondGoalField = m_NicoleSecondGoal != null ? m_NicoleSecondGoal.GetComponent<ObjectBase>().ParentField : null;
		
		m_NicoleFirstGoal.GetComponent<Renderer>().enabled = false;
		if(m_SecondGoalField != null)
		{
			m_NicoleSecondGoal.GetComponent<Renderer>().enabled = false;
		}
		
		// A boat waiting for its pier starts out at the first goal with the worker hidden;
		// OnPierBuild later sends it home.
		if(m_WaitForPier)
		{
			transform.position = m_FirstGoalField.transform.position;
			m_NicoleWorker.Hide();
		}
		
		// spawn resources
        m_ToolGenResObject = (Instantiate(m_ToolResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_SeedGenResObject = (Instantiate(m_SeedResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		m_WoodGenResObject = (Instantiate(m_WoodResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_RockGenResObject = (Instantiate(m_RockResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		
		// Every resource object is spawned at the generated resource's position and stays hidden
		// until RespawnResource activates the chosen one.
		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);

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

		// Boat level 2, 3 or 4 replaces the One subtype set just above on all four objects.
		if (m_BoatLevel > 1)
		{
			if (m_BoatLevel == 2)
			{
                m_ToolGenResObject.switchSubType("toolResStandTwo", false, true);
                m_SeedGenResObject.switchSubType("seedResStandTwo", false, true);
                m_WoodGenResObject.switchSubType("woodResStandTwo", false, true);
                m_RockGenResObject.switchSubType("rockResStandTwo", false, true);
			}
			if (m_BoatLevel == 3)
			{
                m_ToolGenResObject.switchSubType("toolResStandThree", false, true);
                m_SeedGenResObject.switchSubType("seedResStandThree", false, true);
                m_WoodGenResObject.switchSubType("woodResStandThree", false, true);
                m_RockGenResObject.switchSubType("rockResStandThree", false, true);
			}
			if (m_BoatLevel == 4)
			{
                m_ToolGenResObject.switchSubType("toolResStandFour", false, true);
                m_SeedGenResObject.switchSubType("seedResStandFour", false, true);
                m_WoodGenResObject.switchSubType("woodResStandFour", false, true);
                m_RockGenResObject.switchSubType("rockResStandFour", false, true);
			}
		}
		
		// A word other than the four known ones leaves its entry at 0.
		var parsed = m_SwitchTypes.ToLower().Split(' ');
		if (parsed != null)
		{
			m_AvailableLevels = parsed.Length;
			m_AvailableResources = new int[m_AvailableLevels];
			for (int i = 0; i < m_AvailableLevels; i++)
			{
				string type = parsed[i].ToLower();
				if (type == "tool")
				{
					m_AvailableResources[i] = (int)FieldAttribute.TYPE_TOOLS;
				}
				else if (type == "seed")
				{
					m_AvailableResources[i] = (int)FieldAttribute.TYPE_SEEDS;
				}
				else if (type == "wood")
				{
					m_AvailableResources[i] = (int)FieldAttribute.TYPE_WOOD;
				}
				else if (type == "rock")
				{
					m_AvailableResources[i] = (int)FieldAttribute.TYPE_ROCKS;
				}
			}
		}
		
		// Current, target and stored direction all start at the idle heading, so the boat does not
		// turn on its first tick.
		m_CreatureData.Direction = m_IdleDirection;
		m_CurrentDirection = m_IdleDirection;
		m_TargetDirection = m_IdleDirection;
		
        setAnimation("General", "Run", 1.0f, 0.0f, true);
		m_FakeObstacle.FakeDead = true;
		
		m_GenResObject.makeAlive();
		
		m_FakeObstacle.IndicatorWidth = 1.5f;
		m_FakeObstacle.IndicatorPosition = transform.position + new Vector3(0, -45);
		
		m_ActualSpeed = m_Speed;
		m_DeltaSpeed = 0.0f;
		
		// When the fast-stand bonus toggles, a running unpack timer is rescaled.
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, (p) => { OnBonusFastStand(); });
	}
	
	// callback for clearManager
	public override void ResourceCollected()
	{
		// Acts only while the boat is moored. If a carried load was held back because the previous
		// resource was still out, unpacking starts now; otherwise the red indicator clears so the
		// next click opens the choice menu.
		if(ParentField == m_ShoreField)
		{
			if(!m_IsSailing && !m_WaitForPier)
			{
				m_NicoleWorker.Show();
			}
			if(m_IsCarrying)
			{
				switchGeneratedResource();
			}
			else
			{
				m_FakeObstacle.SetIndicatorRed = false;
			}
		}
	}
	
	public void SetSailForTreause(int level)
	{
		m_NicoleWorker.Hide();
		
		m_IsSailing = true;
		
		m_ResourceLevel = level;
		
		m_CurrentDirection = m_IdleDirection;
		m_TargetDirection = m_IdleDirection;
		
		// Departure waits m_PreparingTime, and the wake and sail sound are delayed by the same
		// amount through Invoke so they start as the boat moves.
		Goto_internal(null, m_FirstGoalField, m_PreparingTime);
		SetDirection();
		Invoke("PlayWake", m_PreparingTime);
	}

	public void PlayWake()
	{
		Singleton<AudioManager>.Instance.PlayFX("g_raft_set_sail", 1f);
		
		if(m_Wake != null)
		{
			m_Wake.Play();
		}
		if(m_Kilwater != null)
		{
			m_Kilwater.Play();
		}
	}
	public void StopWake()
	{
		if(m_Wake != null)
		{
			m_Wake.Stop();
		}
		if(m_Kilwater != null)
		{
			m_Kilwater.Stop();
		}
	}
	
	public void SetDirection()
	{
		int wakeDir = 16 - m_CurrentDirection;
		wakeDir += 8;
		if(wakeDir > 15)
		{
			wakeDir -= 16;
		}
		
		float width = 50f;
		float height = 30f;
		
		// The wake sits on an ellipse 50 wide and 30 tall around the boat, with 6.28 standing for
		// a full turn across 16 directions; direction 4 gives about 1.57 rad, sin 1 and cos 0, so
		// the offset is (55, -40).
		float dirRad = 6.28f * m_CurrentDirection / 16f;
		float wakeOffsetX = Mathf.Sin(dirRad) * width + 5f;
		float wakeOffsetY = Mathf.Cos(dirRad) * height - 40f;

		LeanTween.cancel(m_Wake.gameObject);
		LeanTween.move(m_Wake.gameObject, new Vector3(wakeOffsetX, wakeOffsetY) + transform.position, m_DirectionInterval);
		
		
		// The wake's particles are rotated to match its movement since the previous call, with up
		// to 0.2 rad of random jitter so the trail does not look rigid.
		m_Wake.startRotation = Mathf.Atan2(m_Wake.transform.position.x - m_WakePrevPosition.x, m_Wake.transform.position.y - m_WakePrevPosition.y) + Mathf.PI / 2 + Random.Range(-0.2f, 0.2f);
		m_Kilwater.startRotation = m_Wake.startRotation;
		
		m_WakePrevPosition = m_Wake.transform.position;
	}
	
	public override void OnArrival(Field target)
	{
		m_FakeObstacle.IndicatorPosition = transform.position + new Vector3(0, -45);
		
		base.OnArrival(target);
		
		// The load is picked up at the first goal. After waiting m_GoalWaitTime the boat heads to
		// the second goal if there is one, otherwise straight home.
		if(target == m_FirstGoalField)
		{
			m_IsCarrying = true;
			if(m_SecondGoalField != null)
			{
				Goto_internal(null, m_SecondGoalField, m_GoalWaitTime);
			}
			else
			{
				Goto_internal(null, m_ShoreField, m_GoalWaitTime);
			}
		}
		else if(target == m_SecondGoalField)
		{
			// The second goal has no wait; the boat returns to shore at once.
			Goto_internal(null, m_ShoreField, 0);
		}
		else if(target == m_ShoreField)
		{
			m_FakeObstacle.FakeDead = true;
			
			// On mooring, a carried load unpacks only if the current generated resource is not
			// reporting isDead; otherwise the red indicator stays on until ResourceCollected runs,
			// and OnSortedMouseUp shows the unload subtitle until then.
			if(!m_GenResObject.isDead() && m_IsCarrying)
			{
				switchGeneratedResource();
				m_FakeObstacle.SetIndicatorRed = true;
			}
			else if(!m_GenResObject.isDead() && !m_IsCarrying)
			{
				ResourceCollected();
			}
			else
			{
				m_FakeObstacle.SetIndicatorRed = true;
			}
			
			m_IsSailing = false;
			
			m_Wake.Stop();
			
			Singleton<AudioManager>.Instance.PlayFX("g_raft_moor", 1f);
		}
	}
	
	protected override void FixedUpdate()
	{
		if (m_data != null)
		{	
			// Fraction of the current segment covered so far; with Length 100 and m_ActualSpeed
			// times WORKER_SPEED_MOD equal to 50, one second gives 0.5, which is halfway.
			float moveTime = (Time.time - m_data.StartTime) * m_ActualSpeed * WORKER_SPEED_MOD / m_data.Length;
			
			// On the path's last segment the boat snaps exactly onto the end before Step, so it
			// does not stop short of the mooring.
			if (m_path != null && m_path.Count == 0 && moveTime >= 1.0f)
			{
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 1);
				Step();
			}
			else if (moveTime >= 1.0f)
			{
				Step();
			}
			else
			{
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, moveTime);
			}
		}
		
		m_TimeSinceLastDirectionChange += Time.deltaTime;
		if(m_TimeSinceLastDirectionChange >= m_DirectionInterval)
		{
			// Speed eases in 16 equal steps, recomputed whenever the gap changes sign. For
			// example, going from 2 to 4 gives steps of 0.125 every 0.08 s and about 1.28 s in
			// total, and any overshoot is clamped to m_Speed.
			if(m_ActualSpeed != m_Speed)
			{
				if(m_DeltaSpeed == 0.0f || Mathf.Sign(m_DeltaSpeed) != Mathf.Sign(m_Speed - m_ActualSpeed))
				{
					m_DeltaSpeed = (m_Speed - m_ActualSpeed) / 16.0f;
				}
				m_ActualSpeed += m_DeltaSpeed;
				if((m_DeltaSpeed > 0.0f && m_ActualSpeed > m_Speed) || (m_DeltaSpeed < 0.0f && m_ActualSpeed < m_Speed))
				{
					m_ActualSpeed = m_Speed;
					m_DeltaSpeed = 0.0f;
				}
			}
			else
			{
				m_DeltaSpeed = 0.0f;
			}
			
			m_TimeSinceLastDirectionChange = 0.0f;
			// Each tick turns the boat by at most one of the 16 directions, then moves the wake to
			// match.
			ChangeDirection();
			SetDirection();
		}
		
		// m_CreatureData only ever exposes the gradually turned heading; the path's heading is
		// kept in m_TargetDirection.
		m_CreatureData.Direction = m_CurrentDirection;
	}
	
	private void ChangeDirection()
	{
		int change = 0;
		
		// sameAlt is the exact opposite heading, wrapped into 0 to 15.
		int sameAlt = m_CurrentDirection - 8;
		if(sameAlt < 0)
		{
			sameAlt += 16;
		}

		// The boat turns along the shorter arc. From 2 toward 14, sameAlt is 10 and the second
		// test gives -1, so it steps 2, 1, 0, 15, 14; an exact reversal, such as 2 toward 10,
		// turns with +1.
		if(m_TargetDirection != m_CurrentDirection)
		{
			if(m_TargetDirection == sameAlt)
			{
				change = 1;
			}
			else if((m_TargetDirection > sameAlt && m_TargetDirection < m_CurrentDirection) || (m_CurrentDirection < 8 && (m_TargetDirection > sameAlt || m_TargetDirection < m_CurrentDirection)) || (m_CurrentDirection == 8 && m_TargetDirection < 8))
			{
				change = -1;
			}
			else if((m_TargetDirection < sameAlt && m_TargetDirection > m_CurrentDirection) || (m_CurrentDirection > 8 && (m_TargetDirection < sameAlt || m_TargetDirection > m_CurrentDirection)) || (m_CurrentDirection == 8 && m_TargetDirection > 8))
			{
				change = 1;
			}
			
			m_CurrentDirection += change;
			if(m_CurrentDirection > 15)
			{
				m_CurrentDirection = 0;
			}
			if(m_CurrentDirection < 0)
			{
				m_CurrentDirection = 15;
			}
		}
	}
	
	protected override void Step()
	{
		base.Step();
		
		// The mooring leg ends at the recorded shore position rather than wherever base.Step put
		// it.
		if(ParentField == m_ShoreField && m_data != null)
		{
			m_data.End = m_ShorePosition;
		}
		
		
		// Once moored with no movement left, the boat swings back to its idle heading. Otherwise
		// the heading base.Step wrote into m_CreatureData becomes the turn target and is swapped
		// back for the current heading.
		if(ParentField == m_ShoreField && m_data == null)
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
	
	public override string getRunAnimationName()
	{
		if(m_IsCarrying)
		{
			return "Carry";
		}
		return "Run";
	}

	//Upackaging Resource
	//---------------------------------------------------------
	private void switchGeneratedResource()
	{
		// The first return after a pier wait only brings the worker back and unpacks nothing.
		if(m_WaitForPier)
		{
			m_WaitForPier = false;
			m_NicoleWorker.Show();
			
			return;
		}
		m_ToolGenResObject.gameObject.SetActive(false);
        m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
        m_RockGenResObject.gameObject.SetActive(false);
		
		// m_ResourceLevel is 1-based, so level 1 reads the first word of m_SwitchTypes.
		switch (m_AvailableResources[m_ResourceLevel - 1])
		{
		case (int)FieldAttribute.TYPE_TOOLS:
            m_GenResObject = m_ToolGenResObject;
			break;
		case (int)FieldAttribute.TYPE_SEEDS:
            m_GenResObject = m_SeedGenResObject;
			break;
		case (int)FieldAttribute.TYPE_ROCKS:
			m_GenResObject = m_RockGenResObject;
			break;
		case (int)FieldAttribute.TYPE_WOOD:
			m_GenResObject = m_WoodGenResObject;
			break;
		}
		
		m_CurrentResSpawnTime = m_UnpackTime;
		// The start time is recorded so OnBonusFastStand can work out how much unpack time
		// remains.
		m_ResSpawnStartTime = Time.timeSinceLevelLoad;
		
		if(BonusMenu.FastStand)
		{
			m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
		}
		
		// The progress bar is created only for a positive unpack time; an older bar is destroyed
		// first so only one exists.
		if(m_CurrentResSpawnTime > 0)
		{
			if(m_ProgressBar != null)
			{
				Destroy(m_ProgressBar.gameObject);
			}
			m_ProgressBar = (Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
			m_ProgressBar.ActivateProgressBar(transform.position, m_CurrentResSpawnTime, true, Singleton<SortedRaycastManager>.Instance.InteractWith(gameObject));
		}
		
		Invoke("RespawnResource", m_CurrentResSpawnTime);
		
		// The unpack stays flagged as work in progress until RespawnResource clears it.
		m_workInProgress = true;
		
		m_NicoleWorker.Show();
		m_NicoleWorker.UnpackResource();
	}
	
	private void RespawnResource()
	{
		// At the end of the unpack the chosen resource is shown and the boat becomes clickable
		// again with the indicator cleared; makeDead is applied to the shown resource, the state
		// that OnArrival's isDead checks test on the next return.
		m_workInProgress = false;
		m_FakeObstacle.FakeDead = true;
		
		m_FakeObstacle.SetIndicatorRed = false;
		m_NicoleWorker.SetIdle();
		
		m_GenResObject.gameObject.SetActive(true);
		m_GenResObject.makeDead();
		
		m_IsCarrying = false;
		
        setAnimation("General", "Run", 1.0f, 0.0f, true);
	}
	
	public string OriginalBalanceID
	{
		get {return "Nicole";}
	}
	
	//Interaction
	//---------------------------------------------------------
	protected void OnSortedMouseUp()
	{
		// Clicks are ignored while the boat is away or initializing.
		if(!m_FakeObstacle.FakeDead)
		{
			return;
		}
		
		if(m_FakeObstacle.SetIndicatorRed)
		{
			IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.UnloadSailboat, false);
			return;
		}
		
		IngameMenu.Instance.ChoiceMenu.Show(this, true);
	}
	
	public void OnSortedMouseEnter()
	{
		if(m_ProgressBar != null)
		{
			m_ProgressBar.Show();
		}
	}
	public void OnSortedMouseExit()
	{
		if(m_ProgressBar != null)
		{
			m_ProgressBar.Hide();
		}
	}
	
	// callback for player's action
	public void ResourceChosen(int level)
	{
		// The boat stays unclickable from now until it moors back at shore.
		m_FakeObstacle.FakeDead = false;
		SetSailForTreause(level);
	}
	
	public void OnPierBuild()
	{
		// Reuses the first-goal arrival to send the boat home, then clears m_IsCarrying so mooring
		// takes the not-carrying path and unpacks nothing.
		PlayWake();
		OnArrival(m_FirstGoalField);
		
		m_IsCarrying = false;
		m_WaitForPier = false;
	}
	
	private void OnBonusFastStand()
	{
		// Only a pending unpack is rescaled: its remaining time is multiplied when the bonus turns
		// on and divided when it turns off. With m_UnpackTime 2, 0.5 s elapsed and a modifier of
		// 0.5, the remaining 1.5 s becomes 0.75 s.
		if(IsInvoking("RespawnResource"))
		{
			CancelInvoke("RespawnResource");
			
			float timeNow = Time.timeSinceLevelLoad;
			
			m_CurrentResSpawnTime = m_CurrentResSpawnTime - (timeNow - m_ResSpawnStartTime);
			m_ResSpawnStartTime = timeNow;

			
			if(BonusMenu.FastStand)
			{
				m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
			}
			else
			{
				m_CurrentResSpawnTime /= BonusMenu.Instance.GetModifier("fastStand");
			}
			
			// The result is clamped to the range from 0 to m_UnpackTime.
			m_CurrentResSpawnTime = System.Math.Min(System.Math.Max(0, m_CurrentResSpawnTime), m_UnpackTime);
			
			Debug.Log(m_CurrentResSpawnTime);
			
			if(m_ProgressBar != null)
			{
				m_ProgressBar.SetTime(m_CurrentResSpawnTime);
			}
			
			Invoke("RespawnResource", m_CurrentResSpawnTime);
		}
	}
	
	protected void stopRespawn() 
	{ 
		// Cancels a pending unpack and completes the progress bar, so neither runs on after the
		// level ends.
		if(IsInvoking("RespawnResource"))
		{
			CancelInvoke("RespawnResource");
			m_NicoleWorker.SetIdle();
		}
		
		if(m_ProgressBar != null)
		{
			m_ProgressBar.OnFinishMove();
		}
	}

	protected override void OnLevelFinished()
	{
		stopRespawn();
		// A boat that is away or waiting for its pier is frozen where it is; a moored one shows
		// its worker, happy on a happy ending.
		if(ParentField != m_ShoreField || m_WaitForPier)
		{
			m_TargetObj = null;
			m_data = null;
			m_TargetField = null;
			
			Busy = true;
		}
		else
		{
			m_NicoleWorker.Show();
			if(!m_WaitForPier && Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
			{
				m_NicoleWorker.GetComponent<Animator>().Play("Happy");
			}
			else
			{
				m_NicoleWorker.SetIdle();
			}
		}


		// On level IDs starting with "x", the trophy needs the worker's total rest time to be
		// above 0 and under 25 seconds.
		if(Singleton<LevelManager>.Instance.LevelID.StartsWith("x") && m_NicoleWorker.TotalRestTime < 25f && m_NicoleWorker.TotalRestTime != 0f)
		{
			Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyCEChalNicole", 3);
			Singleton<SocialManager>.Instance.ReportAchievement("trophyCEChalNicole", 100, true);
		}
	}
}
