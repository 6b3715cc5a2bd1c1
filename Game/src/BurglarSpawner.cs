/*
 * Keeps a pool of hidden burglars created at start and puts one into play after each random delay,
 * through a chain of Invoke calls. m_CreatureSpawned counts the burglars in play, and the chain
 * stops once the limit is reached. BurglarKilled takes a burglar back into the pool and restarts
 * the chain if it had stopped at the limit.
 */
using UnityEngine;
using System.Collections.Generic;

public class BurglarSpawner : CreatureSpawner {

	private List<Burglar> m_Burglars;
	private Field ParentField;

	protected void Start() {
		Utils.SetVisible(gameObject, false);

		m_Burglars = new List<Burglar>();

		m_SpawnerActive = false;

		m_CreatureSpawned = 0;

        for (int a = 0; a < m_SpawnLimit; a++)
        {
            m_Burglars.Add(SpawnCreature() as Burglar);
        }

        // Takes the home field from the first pooled burglar, which needs m_SpawnLimit of at least
        // 1.
        GetComponent<HomeObject>().ParentField = ParentField = m_Burglars[0].ParentField;
		
		Singleton<EventManager>.Instance.Bind(GameEvent.BurglarCanRestartSpawn, this, param => OnBurglarCanRestartSpawn());

		ActivateSpawner();
	}
	
	override protected CreatureBase SpawnCreature() {
		GameObject go = Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;
		Burglar burglar = go.GetComponent<Burglar>();
		burglar.setHome(GetComponent<HomeObject>());
		burglar.SetSpawner(this);
		// Pooled burglars start hidden, faded to alpha 0 at once, and not alive.
		burglar.SwitchToAttackMode();
		burglar.IsAlive = false;
        
		Utils.SetVisible(burglar.gameObject, false);
		Utils.LeanFadeTo(burglar.gameObject, 0, 0, true, true, LeanTweenType.linear);

		return burglar;
	}
	
	private void OnBurglarCanRestartSpawn() {
		if (!IsInvoking("SpawnBurglar")) BeginBurglarSpawnEvent();
	}
	
	private void BeginBurglarSpawnEvent() {
		float time = Random.Range(m_SpawnTime.x, m_SpawnTime.y);
		// The IsInvoking guard keeps at most one pending SpawnBurglar.
		if (!IsInvoking("SpawnBurglar")) Invoke("SpawnBurglar", time);
	}

	private void SpawnBurglar() {
		if(m_SpawnerActive == false) return;

		if (m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsBurglarLimitReached()) {
			// The integer overload excludes the maximum, so rand is 0..98; a chance of 30 spawns
			// on 30 of those 99 values.
			float rand = Random.Range(0, 99);
			if (m_SpawnChance > rand) {
				// Burglars are taken from the end of the list, the same end BurglarKilled adds
				// them back to.
				Burglar burglar = m_Burglars[m_Burglars.Count-1];
				m_Burglars.RemoveAt(m_Burglars.Count-1);
				
				burglar.transform.position = transform.position;
				burglar.ParentField = ParentField;
                
				Utils.SetVisible(burglar.gameObject, true);
				Utils.LeanFadeTo(burglar.gameObject, 1, 0.5f, true, true, LeanTweenType.linear);

				GameWorld.Instance.OnBurglarSpawn();

				m_CreatureSpawned++;

				burglar.ResetAttack();
			}
		}

		// The chain is re-armed even when the chance roll fails.
		if (m_CreatureSpawned < m_SpawnLimit && !GameWorld.Instance.IsBurglarLimitReached()) {
			BeginBurglarSpawnEvent();
		}
	}

	public void BurglarKilled(Burglar burglar) {
		// At the limit, no timer is pending, so the chain is restarted before the count drops.
		if (m_CreatureSpawned == m_SpawnLimit) {
			BeginBurglarSpawnEvent();
		}
		m_CreatureSpawned--;

		Utils.SetVisible(burglar.gameObject, false);
		Utils.LeanFadeTo(burglar.gameObject, 0, 0, true, true, LeanTweenType.linear);

		m_Burglars.Add(burglar);

		GameWorld.Instance.OnBurglarKilled();
	}
	
	override protected void OnDestroy() {
		if(m_Burglars != null)
		{
			foreach(Burglar burglar in m_Burglars)
				Destroy(burglar);
		} 
		
		if (Singleton<EventManager>.Instance) Singleton<EventManager>.Instance.Unbind(this);
	}
}
