/*
 * Creature stand that supplies Securityguard workers before base Start runs.
 */
using UnityEngine;

public class Securitystand : Creaturestand {

	protected override void Start()
	{
		m_WorkerName = "Securityguard";
		m_WorkerType = HumanResourceType.Securityguard;
		base.Start();
	}
}
