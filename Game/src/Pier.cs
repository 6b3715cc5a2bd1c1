/*
 * Runs a leveling obstacle that spawns one boat per level from m_BoatBase and switches build and
 * upgrade icons as its level changes. It becomes passable through isRunThrough once built: from a
 * starting frame above zero, from a finished action, or from saved state.
 */
using UnityEngine;
using System;

public class Pier : LevelingObstacle
{
	public Boat[] m_BoatBase;
	public GameObject m_BuildIcon;
	public GameObject m_UpgradeIcon;

	private bool m_bPierBuilt;

	protected override void Awake()
	{
		// The world flag is raised before the base setup runs.
		GameWorld.Instance.PiersPresent = true;
		base.Awake();
	}
	
	protected override void Start()
	{
		// this need to be here and not on awake because the LevelManager data not be set
		m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.PierLev; 
		
		base.Start();
		Utils.SetVisible(m_UpgradeIcon, false);
		Utils.SetVisible(m_BuildIcon, false);
		
		m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.PierLev;
		m_bPierBuilt = (m_FrameAssist.Frame > 0);
		setLevel(m_FrameAssist.Frame, true);
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["pierBuilt"] = m_bPierBuilt;
	}
	
	public override void Load(StateContext ctx)
	{
		base.Load(ctx);

		// Load only ever raises the built flag, so a true value already set by Start stays true.
		if (Convert.ToBoolean(ctx["pierBuilt"]))
		{
			m_bPierBuilt = true;
		}
	}

	protected override void OnActionFinish()
	{
		if (!m_bPierBuilt)
		{
			m_bPierBuilt = true;
		}
		
		base.OnActionFinish();
	}

	protected override void setLevel(int level, bool init)
	{
		base.setLevel(level, init);

		if (m_level > 0)
		{
			Utils.SetVisible(m_BuildIcon, false);

			if (isDead())
			{
				// While the pier still needs work, its subtype switches to the next level's
				// balance entry. For example, at level 1 with base id P, it uses "P2".
				switchSubType(m_originalBalanceID + (level + 1).ToString(), false, false);
				Utils.SetVisible(m_UpgradeIcon, true);
			}
			else
			{
				Utils.SetVisible(m_UpgradeIcon, false);
			}
		}
		else
		{
			Utils.SetVisible(m_BuildIcon, true);
		}

		spawnBoats(init);
	}

	private void spawnBoats(bool dontMakeReachable = false)
	{
		// Boats 0 through m_level - 1 are spawned, so m_BoatBase needs at least m_level entries.
		// Boats already spawned are skipped, so repeated setLevel calls do not duplicate them.
		for (int i = 0; i < m_level; i++)
		{
			if (!m_BoatBase[i].isSpawned())
			{
				m_BoatBase[i].spawnBoat(dontMakeReachable);
			}
		}
	}

	public override bool isRunThrough()
	{
		return m_bPierBuilt;
	}
}
