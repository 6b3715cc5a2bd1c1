/*
 * Runs an obstacle drawn only by its child particle systems, with its own renderer hidden. It
 * counts as dead until its action finishes; then it is marked cleaned and each oil particle system
 * stops emitting.
 */
using UnityEngine;
using System.Collections.Generic;

public class OilSpill : Obstacle
{
	private List<ParticleSystem> m_OilParticles;
	private bool m_IsCleaned;

	protected override void Awake()
	{
		base.Awake();

		m_OilParticles = new List<ParticleSystem>();
		foreach(Transform child in this.gameObject.transform) {
			ParticleSystem particleSystem = child.GetComponent<ParticleSystem>(); 
			if (particleSystem != null) {
				m_OilParticles.Add(particleSystem);
			}
		}

		m_IsCleaned = false;
		GetComponent<Renderer>().enabled = false;
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnActionFinish()
	{
		// This is set first, so isDead already reads false during the base handling.
		m_IsCleaned = true;
		base.OnActionFinish();

		foreach(ParticleSystem oilParticle in m_OilParticles) {
			oilParticle.enableEmission = false;
		}
	}

	public override bool isDead()
	{
		return !m_IsCleaned;
	}
}
