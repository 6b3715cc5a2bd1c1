using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wolf spawner is gained from WolfSpawner script
/// This spawner spawns waves of wolves
/// </summary>
public class WolfFrenzySpawner : WolfSpawner
{
    /// <summary>
    /// Each entry is one wave: x is the start delay in seconds, y the wolf count, z the seconds
    /// between wolves.
    /// </summary>
    [Header("x - Time y - Count z- Interval")]
    [Tooltip("x - time y - count z-interval")]
    [SerializeField]
    private Vector3[] m_WaveList;

    [SerializeField]
    private Field m_TargetField;

    [SerializeField]
    private float m_RandomSpawnerActivateOffset;
    [SerializeField]
    private float m_RandomSpawnerDeactivateOffset;

    [SerializeField]
    private AlarmFrenzy m_Alarm;

    /// <summary>
    /// Never assigned here, so it keeps its default of 0 unless set elsewhere.
    /// </summary>
    private float StopAlarmOffset;

    private WolfFrenzyRandomSpawner m_RandomSpawner;


    public int WaveCount
    {
        get
        {
            return m_WaveList.Length;
        }
    }

    public Field TField
    {
        get
        {
            return m_TargetField;
        }
    }
	
	/// <summary>
	/// override Start method from WolfSpawner
	/// This spawner spawn some amount of wolves (setted by wave list) on start 
	/// setVisible is not neccessary to call here - Utils.Lean.. is enough
	/// </summary>
	protected override void Start()
	{
        m_RandomSpawner = gameObject.GetComponent<WolfFrenzyRandomSpawner>();

        // The pool is sized to the total over all waves, e.g. waves with y = 3 and y = 5 give 8
        // pooled wolves, and every scheduled spawn succeeds.
        m_SpawnLimit = 0; m_SpawnChance = 100;
        for (int i = 0; i < m_WaveList.Length; i++)
        {
            // The y value is truncated, so 2.9 counts as 2 wolves.
            m_SpawnLimit += (int)m_WaveList[i].y;
        }

        // Must run after m_SpawnLimit is summed, because base.Start preallocates the pool from it.
        base.Start();

        Utils.SetVisible(m_Alarm.gameObject, true);
	}


	protected override CreatureBase SpawnCreature()
	{
		// create (inctantiate) wolf game object
        GameObject wolfGameObject = Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;		
        WolfDynamic wolfCreature = wolfGameObject.GetComponent<WolfDynamic>();
		
		// init wolf - set spawner home etc
		wolfCreature.setHome(GetComponent<HomeObject>());
		wolfCreature.SetSpawner(this);
		wolfCreature.SwitchToAttackMode();
		wolfCreature.IsAlive = false;
		
		// activate / deactivate required objects
        Utils.SetVisible(wolfCreature.gameObject, false);
        Utils.LeanFadeTo(wolfCreature.gameObject, 0f, 0f, true, true, LeanTweenType.linear);
		return wolfCreature;
	}

    protected override void OnWolfCanRestartSpawn()
    {
        for (int i = 0; i < m_WaveList.Length; i++ )
        {
            float starttime = m_WaveList[i].x;
            int count = (int)m_WaveList[i].y;
            // Skipping empty waves means they get neither spawns nor alarms.
            if (count == 0 )
            {
                continue;
            }
            float interval = m_WaveList[i].z;
            for(int j = 0; j<count; j++)
            {
                // Wolf j of a wave spawns at x + z*j, e.g. x=10, z=2 gives 10, 12, 14 seconds.
                Invoke("SpawnWolf", starttime + interval*j);
            }

            StartAlarms( starttime, count, interval );
        }
    }

    public void StartAlarms( float startTime, int count, float interval )
    {
        // Waves of one wolf or none raise no alarm and leave the random spawner running.
        if (count == 0 || count == 1)
        {
            return;
        }

        float time = startTime;

        if (time <= m_RandomSpawnerDeactivateOffset)
        {
            DissableRandomSpawner();
        }

        // The alarm stage depends on how much lead time remains: a late wave starts at the faster
        // or fast pulse at once, and an early one is delayed so the normal pulse starts exactly
        // TIME_TO_START_BEFORE_WAVE before it.
        if (time < AlarmFrenzy.TIME_TO_START_BEFORE_WAVE)
        {
            if(time < AlarmFrenzy.TIME_TO_FAST_BEFORE_WAVE)
            {
                if (time < AlarmFrenzy.TIME_TO_FASTER_BEFORE_WAVE)
                {
                    Invoke("FasterAlarmWrapper", 0);
                }
                else
                {
                     Invoke("FastAlarmWrapper", 0);
                }
            }
            else
            {
                Invoke("FastAlarmWrapper", startTime - AlarmFrenzy.TIME_TO_FAST_BEFORE_WAVE);;
            }
        }
        else
        {
            Invoke("StartAlarmWrapper", startTime - AlarmFrenzy.TIME_TO_START_BEFORE_WAVE);
        }
        
        // Invoke needs a non-negative delay, so a wave closer than the offset disables the random
        // spawner at once.
        if (startTime - m_RandomSpawnerDeactivateOffset >= 0)
        {
            Invoke("DissableRandomSpawner", startTime - m_RandomSpawnerDeactivateOffset);
        }
        else
        {
            DissableRandomSpawner();
        }
        
        // The alarm stops after the last wolf's slot, x + z*count, e.g. 10 + 2*3 = 16 seconds.
        Invoke("StopAlarmWrapper", startTime + interval * count + StopAlarmOffset );

        // The random spawner is switched back on only after the alarm stops plus its own offset.
        Invoke("AllowRandomSpawner", startTime + interval * count + StopAlarmOffset + m_RandomSpawnerActivateOffset);   
    }

	private void AllowRandomSpawner()
    {
        if (m_RandomSpawner != null)
        {
            m_RandomSpawner.ActivateSpawner();
        }
    }

    private void DissableRandomSpawner()
    {
        if (m_RandomSpawner != null)
        {
            m_RandomSpawner.DeactivateSpawner();
        }
    }

    private void StartAlarmWrapper()
    {
        m_Alarm.StartPulse();
    }

    private void FasterAlarmWrapper()
    {
        m_Alarm.StartFasterPulse();
    }

    private void FastAlarmWrapper()
    {
        m_Alarm.StartFastPulse();
    }

    private void StopAlarmWrapper()
    {
        m_Alarm.StopParticles();
    }

	
	/// <summary>
	/// Waves are scheduled in OnWolfCanRestartSpawn,
	/// so no spawn event is set up here
	/// </summary>
	protected override void BeginWolfSpawnEvent()
	{
	}
	
	/// <summary>
	/// Wolf creature is killed
	/// definitely kill it - inactivate
	/// </summary>
	/// <param name="wolf">wolf wkhich was killed</param>
	public override void WolfKilled(WolfDynamic wolf)
	{
		// kill wolf
		Utils.SetVisible(wolf.gameObject, false);
		Utils.LeanFadeTo(wolf.gameObject, 0f, 0f, true, true, LeanTweenType.linear);
        // Wave wolves are not returned to the pool, and the living count is not decreased, so each
        // pooled wolf is used at most once.
        wolf.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Spawn wolf
	/// Get wolf from pool and push it to proper place 
	/// setVisible and fade in wolf
	/// </summary>
	protected override void SpawnWolf()
	{
        if ( GameWorld.Instance.IsLevelFinished )
        {
            return;
        }
        if (!m_SpawnerActive)
        {
            return;
        }
        // Unlike the other spawners, this one ignores the global wolf limit when spawning, so a
        // scheduled wave spawns in full.
        if (m_CreatureSpawned < m_SpawnLimit)
        {
            float randomnumber = UnityEngine.Random.Range(0, 99);

            if ( m_SpawnChance > randomnumber )
            {
                // take creature from pool
                WolfDynamic wolfCreature = m_Wolves[m_Wolves.Count - 1];
                m_Wolves.RemoveAt(m_Wolves.Count - 1);

                // set position, parent field
                wolfCreature.transform.position = transform.position;
                wolfCreature.ParentField = ParentField;

                // actiate and fade in creature
                Utils.SetVisible(wolfCreature.gameObject, true);
                Utils.LeanFadeTo(wolfCreature.gameObject, 1f, .5f, true, true, LeanTweenType.linear);
                GameWorld.Instance.OnWolfSpawn();
				
				// inc count of living wolves
                m_CreatureSpawned++;

                if (m_TargetField !=null && wolfCreature is WolfAnimalFrenzy)
                {
                    (wolfCreature as WolfAnimalFrenzy).m_StartTargetField = m_TargetField;
                }

                wolfCreature.ResetAttack();
            }
        }
		if (m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsWolfLimitReached())
		{
			BeginWolfSpawnEvent();
		}
	}
	
	/// <summary>
	/// destroy trap
	/// </summary>
	protected override void OnDestroy()
	{
		if(m_Wolves != null)
		{
			foreach(WolfDynamic wolf in m_Wolves)
			{
				Destroy(wolf);
			}
		}
		if(Singleton<EventManager>.Instance)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}
}
