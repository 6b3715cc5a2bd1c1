/*
 * Base spawner that holds a prefab, chance, limit and spawn-time settings and an active flag.
 * Activating or deactivating twice has no further effect. Save stores the flag under
 * spawnerActive, and Load calls the virtual ActivateSpawner when that value is true.
 */
using System;
using UnityEngine;

public class CreatureSpawner : StateBehaviour
{
	public GameObject m_SpawnPrefab;
	protected bool m_SpawnerActive;
	protected int m_CreatureSpawned;

	public int m_SpawnChance;
	public int m_SpawnLimit;
	public Vector2 m_SpawnTime;
	public virtual void DeactivateSpawner()
	{
		if (!this.m_SpawnerActive)
		{
			return;
		}
		this.m_SpawnerActive = false;
	}
	public virtual void ActivateSpawner()
	{
		if (this.m_SpawnerActive)
		{
			return;
		}
		this.m_SpawnerActive = true;
	}
	protected virtual CreatureBase SpawnCreature()
	{
		return null;
	}
	protected virtual void OnDestroy()
	{
	}
	public override string UniqueID
	{
		get
		{
			return string.Format("{0}_{1}_{2}", base.name, base.transform.position.x, base.transform.position.y);
		}
	}
	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["spawnerActive"] = this.m_SpawnerActive;
	}
	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		// A saved false leaves the current state as it is, so Load never deactivates.
		if (Convert.ToBoolean(ctx["spawnerActive"]))
		{
			this.ActivateSpawner();
		}
	}
}
