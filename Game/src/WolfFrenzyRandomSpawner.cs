using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Wolf spawner is gained from WolfSpawner script
/// This spawner spawns wolf with random timing between two bounds
/// User can set up chance to spaw wolf, wolf limit
/// </summary>
public class WolfFrenzyRandomSpawner : WolfSpawner
{
    private WolfFrenzySpawner m_FrenzySpawner;

	/// <summary>
	/// override Start method from WolfSpawner
	/// </summary>
	protected override void Start()
	{
        // The frenzy spawner must be fetched before base.Start, because base.Start calls
        // ActivateSpawner, which can reach SpawnWolf and read m_FrenzySpawner.
        m_FrenzySpawner = GetComponent<WolfFrenzySpawner>();
        base.Start();
	}

    public override void ActivateSpawner()
    {
        // Returns early when already active, so a second activation never queues a second spawn
        // event.
        if (m_SpawnerActive)
        {
            return;
        }
        base.ActivateSpawner();
        // Before the level starts only the flag is set; spawning begins later through the restart
        // event.
        if (GameWorld.Instance.IsLevelStarted)
        {
            BeginWolfSpawnEvent();
        }
    }
	
	/// <summary>
	/// Spawn wolf
	/// Get wolf from pool and push it to proper place 
	/// setVisible and fade in wolf
	/// </summary>
	protected override void SpawnWolf()
	{
        if (GameWorld.Instance.IsLevelFinished)
        {
            return;
        }
        if (!m_SpawnerActive)
        {
            return;
        }
		if(m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsWolfLimitReached())
		{
			// The int overload of Random.Range excludes the max, so the roll is 0..98 and a chance
			// of 99 or more always spawns.
			float randomnumber = UnityEngine.Random.Range(0,99);											
			if(m_SpawnChance > randomnumber)
			{
				// take creature from pool
				WolfDynamic wolfCreature = m_Wolves[m_Wolves.Count-1];
				m_Wolves.RemoveAt(m_Wolves.Count-1);
				
				// set position, parent field
				wolfCreature.transform.position = transform.position;
				wolfCreature.ParentField = ParentField;
				
				// actiate and fade in creature
				Utils.SetVisible(wolfCreature.gameObject, true);
				Utils.LeanFadeTo(wolfCreature.gameObject, 1f, .5f, true, true, LeanTweenType.linear);
				GameWorld.Instance.OnWolfSpawn();
				
				// inc count of living wolves
				m_CreatureSpawned++;

                // Wolves from this spawner head for the same target field as the wave spawner on
                // this object.
                if( m_FrenzySpawner.TField != null && wolfCreature is WolfAnimalFrenzy)
                {
                    (wolfCreature as WolfAnimalFrenzy).m_StartTargetField = m_FrenzySpawner.TField;
                }
				
				wolfCreature.ResetAttack();
			}
		}
		
		// if living wolves < wolf limit
		if(m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsWolfLimitReached())
		{
			BeginWolfSpawnEvent();
		}
        UnityEngine.Debug.Log("RandomWolfSpawned");
	}

	/// <summary>
	/// Wolf creature is killed
	/// definitely kill it - inactivate, push to pool
	/// </summary>
	/// <param name="wolf">wolf wkhich was killed</param>
	public override void WolfKilled(WolfDynamic wolf)
	{
		//dec living wolves count
		m_CreatureSpawned--;
		
		// kill wolf
		Utils.SetVisible(wolf.gameObject, false);
		Utils.LeanFadeTo(wolf.gameObject, 0f, 0f, true, true, LeanTweenType.linear);
		
		// add wolf to pool
		m_Wolves.Add(wolf);
        // Only a spawner with no waves broadcasts the restart event, because that event is what
        // schedules the waves.
        if ( m_FrenzySpawner.WaveCount == 0)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.WolfCanRestartSpawn, null);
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
				// Destroy(wolf) removes the WolfDynamic component only, not its GameObject.
				Destroy(wolf);
			}
		}
		if(Singleton<EventManager>.Instance)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}
}
