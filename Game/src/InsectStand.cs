/*
 * Configures the creature stand to supply InsectGuy workers and never reports itself damageable.
 */
using UnityEngine;

public class InsectStand : Creaturestand
{
	protected override void Start()
	{
		m_WorkerName = "Animalhunter";
		m_WorkerType = HumanResourceType.InsectGuy;
		base.Start();
	}

	public override bool IsDamageable()
	{
		return false;
	}
}
