using UnityEngine;
using System;
using System.Collections.Generic;

public class VandalSpawner : StateBehaviour
{
	public GameObject m_SpawnPrefab;

	// Is the spawner currently working.
	private bool m_SpawnerActive;

	// Should the spawner automatically enable on next level.
	private bool m_SpawnerActiveOnLevelStart;

	// Chance for a vandal to spawn. (0-99)
	private int m_SpawnChance;

	// Number of simultaneously spawnable vandals.
	private int m_SpawnLimit;

	// The spawn timing interval.
	private float m_SpawnTimeMin;
	private float m_SpawnTimeMax;

	// The vandals in the spawner.
	private List<Vandal> m_Vandals;

	// Number of alive vandals.
	private int m_VandalsSpawned;

	private Field ParentField;

	protected void Start ()
	{
        Utils.SetVisible(this.gameObject, false);
		m_Vandals = new List<Vandal> ();
		m_SpawnerActive = false;
		m_SpawnerActiveOnLevelStart = true;

		DynamicFields fields = GetComponent<DynamicFields> ();
		if (fields != null) {
			if (fields.HasField ("spawnchance")) {
				m_SpawnChance = Utils.ToInt (fields.GetValue ("spawnchance"), 0);
			} else {
				Debug.LogError ("Burglar spawner error: no spawnChance value set");
			}

			if (fields.HasField ("spawnlimit")) {
				m_SpawnLimit = Utils.ToInt (fields.GetValue ("spawnlimit"), 0);

			} else {
				Debug.LogError ("Burglar spawner error: no spawnLimit value set");
			}

			if (fields.HasField ("spawntime")) {
				Vector2 interval = Utils.ToVector2 (fields.GetValue ("spawntime"));
				m_SpawnTimeMin = interval.x;
				m_SpawnTimeMax = interval.y;
			} else {
				Debug.LogError ("Burglar spawner error: no spawnTime values set");
			}
		}
		m_VandalsSpawned = 0; 
		// Pre-spawn the whole pool of creatures up to the spawn limit.
		for (int i = 0; i < m_SpawnLimit; i++) {
			m_Vandals.Add (SpawnCreature ());
		}
		// Reads element 0, so a spawn limit of zero or less leaves the pool empty and this line
		// throws.
		GetComponent<HomeObject>().ParentField = ParentField = m_Vandals[0].ParentField;

		Singleton<EventManager>.Instance.Bind (GameEvent.VandalCanRestartSpawn, this, delegate(object param) {
			OnVandalCanRestartSpawn ();
		});

		Singleton<EventManager>.Instance.Bind (GameEvent.LevelStarted, this, delegate(object param) {
			OnLevelStarted ();
		});


	}

	/// <summary>
	/// Unique ID to be used with projects save system.
	/// </summary>
	public override string UniqueID {
		get {
			// The ID comes from the name and x/y position, so two spawners with the same name at
			// the same x/y share one saved state.
			return string.Format ("{0}_{1}_{2}", name, transform.position.x, transform.position.y);
		}
	}

	/// <summary>
	/// Called by project IState save cycle.
	/// </summary>
	/// <param name="ctx">StateContext.</param>
	public override void Save (StateContext ctx)
	{
		base.Save (ctx);
		
		// Save spawner state.
		ctx ["spawnerActive"] = m_SpawnerActive;
	}

	/// <summary>
	/// Called by project IState load cycle.
	/// </summary>
	/// <param name="ctx">StateContext.</param>
	public override void Load (StateContext ctx)
	{
		base.Load (ctx);
		
		// Load spawner state.
		if (Convert.ToBoolean (ctx ["spawnerActive"])) {
			ActivateSpawner ();
		} else {
			dectivateSpawner ();
			// Keeps the LevelStarted handler from switching the spawner back on after a save
			// loaded it inactive.
			m_SpawnerActiveOnLevelStart = false;
		}
	}

	private void OnLevelStarted ()
	{
		if (m_SpawnerActiveOnLevelStart) {
			ActivateSpawner ();
		}
	}

	/// <summary>
	/// Spawns a vandal in the spawner.
	/// </summary>
	private Vandal SpawnCreature ()
	{
		GameObject creature = Instantiate (m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;
		Vandal vandal = creature.GetComponent<Vandal> ();
		vandal.setHome (GetComponent<HomeObject> ());
		vandal.SetSpawner (this);
		vandal.SwitchToAttackMode ();
		// Pooled vandals start out of play and hidden until SpawnVandal shows them and calls
		// ResetAttackVandal.
		vandal.IsAlive = false;
        Utils.SetVisible(vandal.gameObject, false);
        // Zero duration sets the alpha at once, so the 0.5 s fade-in on spawn begins from fully
        // transparent.
        Utils.LeanFadeTo(vandal.gameObject, 0.0f, 0f, true, true, LeanTweenType.linear);
		return vandal;
	}

	/// <summary>
	/// Deactivates the spawner.
	/// </summary>
	public void dectivateSpawner ()
	{
		if (!m_SpawnerActive)
			return;
		
		m_SpawnerActive = false;

	}

	/// <summary>
	/// Activates the spawner.
	/// </summary>
	public void ActivateSpawner ()
	{
		if (m_SpawnerActive) {
			return;
		}

		m_SpawnerActive = true;
		BeginVandalSpawnEvent ();
	}

	private void OnVandalCanRestartSpawn ()
	{
		if (!IsInvoking ("SpawnVandal")) {
			BeginVandalSpawnEvent ();
		}
	}

	private void BeginVandalSpawnEvent ()
	{
		float time = UnityEngine.Random.Range (m_SpawnTimeMin, m_SpawnTimeMax);
		// Skips scheduling when a spawn is already pending, so Activate, restart events and
		// VandalKilled never stack timers; the delay drawn here is then dropped.
		if (!IsInvoking ("SpawnVandal")) {
			Invoke ("SpawnVandal", time);
		}
	}

	/// <summary>
	/// Handles the vandal spawning.
	/// </summary>
	private void SpawnVandal ()
	{
		// Deactivating only clears the flag, so a pending spawn still fires and ends here without
		// rescheduling.
		if (!m_SpawnerActive) {
			return;
		}

		if (m_VandalsSpawned < m_SpawnLimit && !GameWorld.Instance.IsVandalLimitReached ()) {

			// Random.Range on ints excludes the upper bound, so the roll is 0-98; a chance of 50
			// spawns when the roll is 0-49, 50 times in 99.
			int spawnChance = UnityEngine.Random.Range (0, 99);
			if (m_SpawnChance > spawnChance) {
				// The pool is used as a stack: spawned vandals are taken from the end and returned
				// to the end by VandalKilled, so no vandal is created after Start.
				Vandal creature = m_Vandals [m_Vandals.Count - 1];
				m_Vandals.RemoveAt (m_Vandals.Count - 1);
				creature.transform.position = transform.position;
				creature.ParentField = ParentField;
                Utils.SetVisible(creature.gameObject, true);
                Utils.LeanFadeTo(creature.gameObject, 1f, 0.5f, true, true, LeanTweenType.linear);
                GameWorld.Instance.OnVandalSpawn();
				m_VandalsSpawned++;
				creature.ResetAttackVandal ();
			}
		}

		// Check if we can spawn more vandals. 
		if (m_VandalsSpawned < m_SpawnLimit && !GameWorld.Instance.IsVandalLimitReached ()) {
			BeginVandalSpawnEvent ();
		}

	}

	/// <summary>
	/// The creature has completed it's goal.
	/// </summary>
	public void VandalKilled (Vandal vandal)
	{
		// The timer chain in SpawnVandal stops once the count reaches the limit, so only the
		// vandal that frees the first slot restarts it; the check runs before the decrement.
		if (m_VandalsSpawned == m_SpawnLimit) {
			BeginVandalSpawnEvent ();	
		}

		m_VandalsSpawned--;
        Utils.SetVisible(vandal.gameObject, false);
        Utils.LeanFadeTo(vandal.gameObject, 0.0f, 0f, true, true, LeanTweenType.linear);

		m_Vandals.Add (vandal);
        GameWorld.Instance.OnVandalKilled();

	}

	protected void OnDestroy ()
	{
		if (m_Vandals != null) {
			foreach (Vandal creature in m_Vandals) {
				Destroy (creature);
			}
		}

		if (Singleton<EventManager>.Instance) {
			Singleton<EventManager>.Instance.Unbind (this);
		}
	}
}
