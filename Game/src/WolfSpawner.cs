using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base Wolf Spawner class
/// Wolf spawner is gained from BaseTrapSpawner script
/// This spawner spawns wolves in time, defined by user in editor
/// Time can be constant, or random from minspawntime and maxspawntime
/// You can set up spawnlimit - max count of wolves, spawnchane
/// </summary>
public class WolfSpawner : CreatureSpawner
{
	// list of wolves - preallocated pool
	protected List <WolfDynamic> m_Wolves;
	
	// field where wolf spawner is placed
	protected Field ParentField;
	
	/// <summary>
	/// override Start method from CreatureSpawner
	/// This spawner dont spawn wolf on start - spawn begins by call
	/// BeginWolfSpawnEvent method
	/// setVisible is not neccessary to call here - Utils.Lean.. is enough
	/// </summary>
	protected virtual void Start()
	{
		// deactivate spawner renderer
		Renderer renderer = GetComponent<Renderer>();
		if(renderer != null)
		{
			renderer.enabled = false;
		}
		
		/// preallocate wolves in pool
		m_Wolves = new List<WolfDynamic>();
		// The spawner starts inactive and the spawn count at zero; ActivateSpawner at the end
		// turns it on.
		m_SpawnerActive = false;
		m_CreatureSpawned = 0;
		// One wolf is built per allowed spawn, so the pool never has to grow. A limit of 0 leaves
		// the pool empty.
		for(int i = 0; i<m_SpawnLimit; i++)
		{
			m_Wolves.Add(SpawnCreature() as WolfDynamic);
		}
		if(m_Wolves.Count != 0)
		{
			// The field is taken from the first pooled wolf, so it stays null when the pool is
			// empty.
			ParentField = m_Wolves[0].ParentField;
            GetComponent<HomeObject>().ParentField = ParentField;
		}
		
		// bind eventmanager to look for WolfCanRestartSpawn event
		Singleton<EventManager>.Instance.Bind (GameEvent.WolfCanRestartSpawn, this, delegate(object param) {
			OnWolfCanRestartSpawn();
		});

        ActivateSpawner();
	}
	
	/// <summary>
	/// spawn new wolf object
	/// override from spawner
	/// </summary>
	/// <returns>created wolf</returns>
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
	
	
	protected virtual void OnWolfCanRestartSpawn()
	{
		// Prevents stacking a second pending spawn on top of one already queued.
		if( !IsInvoking( "SpawnWolf" ) )
		{
			BeginWolfSpawnEvent();
		}
	}
	
	/// <summary>
	/// Call this method to start spawn event
	/// If all wolf arent killed and spawn coroutine dont run spawn new event
	/// setup new spawn event
	/// </summary>
	protected virtual void BeginWolfSpawnEvent()
	{
		// The delay is drawn from the [x, y] range of m_SpawnTime every time.
		float spawnTime = UnityEngine.Random.Range(m_SpawnTime.x, m_SpawnTime.y);
					
		if( !IsInvoking( "SpawnWolf" ) )
		{
			Invoke("SpawnWolf", spawnTime);
		}
	}
	
	/// <summary>
	/// Spawn wolf
	/// Get wolf from pool and push it to proper place 
	/// setVisible and fade in wolf
	/// </summary>
	protected virtual void SpawnWolf()
	{
        if (!m_SpawnerActive)
        {
            return;
        }
		if(m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsWolfLimitReached())
		{
			float randomnumber = UnityEngine.Random.Range(0,99);											
			if(m_SpawnChance > randomnumber)
			{
				// take creature from pool
				WolfDynamic wolfCreature = m_Wolves[m_Wolves.Count-1];
				m_Wolves.RemoveAt(m_Wolves.Count-1);
				
				// set position, parent field
				wolfCreature.transform.position = transform.position;
				wolfCreature.ParentField = ParentField;
				
				// actiate and fate in creature
				Utils.SetVisible(wolfCreature.gameObject, true);
				Utils.LeanFadeTo(wolfCreature.gameObject, 1f, .5f, true, true, LeanTweenType.linear);
                GameWorld.Instance.OnWolfSpawn();
				
				// inc count of living wolves
				m_CreatureSpawned++;
				
				wolfCreature.ResetAttack();
			}
		}
		
		// if living wolves < wolf limit
		if(m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsWolfLimitReached())
		{
			BeginWolfSpawnEvent();
		}
	}

	/// <summary>
	/// Wolf creature is killed
	/// definitely kill it - inactivate, push to pool
	/// </summary>
	/// <param name="wolf">wolf wkhich was killed</param>
	public virtual void WolfKilled(WolfDynamic wolf)
	{
		// if it was the last one, we would NOT get a WolfCanRestartSpawn event
		// so, restart spawning here
		if(m_CreatureSpawned == m_SpawnLimit)
		{
			BeginWolfSpawnEvent();
		}
		
		//dec living wolves count
		m_CreatureSpawned--;
		
		// kill wolf
		Utils.SetVisible(wolf.gameObject, false);
		Utils.LeanFadeTo(wolf.gameObject, 0f, 0f, true, true, LeanTweenType.linear);
		
		// add wolf to pool
		m_Wolves.Add(wolf);
		
        GameWorld.Instance.OnWolfKilled();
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
