/*
 * Puts a wasp hive on the board that spawns one Wasp swarm at its own position and parks it at the
 * hive. The first wasp killed anywhere makes the hive angry. It then limits its swarm to fields
 * within m_MaxDistance and sends it into random flight. Clearing the hive kills its swarm. The
 * angry flag is saved, and loading a dead, angry hive spawns a new flying swarm.
 */
using UnityEngine;

public class WaspHive : Obstacle
{
	// --------------------------------------------------------------------------
	// parameters
	public UnityEngine.Object m_WaspPrefab;
	/// <summary>
	/// World-space radius that SetMaxDistance uses around the hive.
	/// </summary>
	public float m_MaxDistance = 255;

	// --------------------------------------------------------------------------
	// helper variables
	private Color m_OldFieldColor;

	// --------------------------------------------------------------------------
	// internal
	private Wasp m_WaspSwarm;
	private bool m_WaspAngry;



	// --------------------------------------------------------------------------
	// overridden from MonoBehaviour
	protected override void Awake()
	{
		base.Awake();

		if (m_WaspPrefab != null)
		{
			m_WaspSwarm = ((GameObject)Instantiate(m_WaspPrefab, this.transform.position, this.transform.rotation)).GetComponent<Wasp>();
		}
		// Emission is stopped instantly so the parked swarm shows nothing.
		m_WaspSwarm.SetParticleEmission(false, true);
		m_WaspAngry = false;
	}

	protected override void Start()
	{
		base.Start();

		// Parks the swarm silently and as an attack subtype. HomeHive makes a cleared swarm fly
		// back here instead of dying.
		m_WaspSwarm.IsBackAtHive(true);
		m_WaspSwarm.SwitchToAttackMode();
		m_WaspSwarm.HomeHive = this;
	}

	// --------------------------------------------------------------------------
	// collecting stuff
	protected override void OnActionFinish()
	{
		m_WaspSwarm.RemoveFromChainList();
		base.OnActionFinish();
		m_WaspSwarm.SwitchToDeath();

		AudioManager.Instance.PlayFX("g_special_waspHive", transform, 1.0f);
	}

	public void OnFirstWaspKilled()
	{
		if (!m_WaspAngry)
		{
			// The distance filter comes before SwitchToRandomMove so the very first flight is
			// already restricted.
			m_WaspSwarm.SetMaxDistance(this.transform.position, m_MaxDistance);
			m_WaspSwarm.SwitchToRandomMove();
			m_WaspAngry = true;
		}
	}

	// --------------------------------------------------------------------------
	// persistency management
	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["waspAngry"] = m_WaspAngry;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		if (System.Convert.ToBoolean(ctx["waspAngry"]) && this.isDead())
		{
			if (m_WaspPrefab != null)
			{
				// This swarm gets no HomeHive and no distance filter, so clearing it kills it.
				m_WaspSwarm = ((GameObject)Instantiate(m_WaspPrefab, this.transform.position, this.transform.rotation)).GetComponent<Wasp>();
				m_WaspSwarm.SwitchToRandomMove();
			}
		}
	}

	private void ShowPossibleFields()
	{
		// DEBUG only !!!
		Field[] availableFields = this.GetComponents<Field>();
		for (int i = availableFields.Length - 1; i >= 0; --i)
		{
			if (Vector3.Distance(this.transform.position, availableFields[i].transform.position) < m_MaxDistance)
			{
				availableFields[i].Renderer.material.color = Color.blue;
			}
		}

	}
}
