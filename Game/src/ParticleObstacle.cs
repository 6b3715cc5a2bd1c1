/*
 * Runs an obstacle drawn only by its child particle systems, with its own renderer hidden. It
 * counts as dead, and so needs work, until its action finishes. Then emission stops and the
 * particles still alive fade out over m_FadeOutDuration seconds. During a glow event the live
 * particles are tinted toward the glow colour each frame, and they are reverted once when the glow
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleObstacle : Obstacle
{
	private List<ParticleSystem> m_ParticleSystems;
	private List<ParticleSystem.Particle[]> m_Particles;
	private bool m_DidRevertColorToOrigin;
	private bool m_IsCleaned;

 	// FadeOut effect data
	private float m_FadeOutTime;
	/// <summary>
	/// This is the fade length in seconds. m_FadeOutTime holds the normalized progress, which
	/// starts at 0 and passes 1 once the fade has finished.
	/// </summary>
	private float m_FadeOutDuration = 0.5f;

	protected override void Awake()
	{
		base.Awake();

		m_ParticleSystems = new List<ParticleSystem>();
		m_Particles = new List<ParticleSystem.Particle[]>();
		foreach(Transform child in this.gameObject.transform) {
			ParticleSystem particleSystem = child.GetComponent<ParticleSystem>(); 
			if (particleSystem != null) {
				m_ParticleSystems.Add(particleSystem);
				m_Particles.Add(new ParticleSystem.Particle[particleSystem.maxParticles]);
			}
		}

		m_DidRevertColorToOrigin = true;
		m_IsCleaned = false;
		GetComponent<Renderer>().enabled = false;
	}

	protected override void Start()
	{
		base.Start();

		foreach (ParticleSystem particleSystem in m_ParticleSystems) {
			// The child particle renderers take the obstacle's own sorting order, so they layer
			// where its hidden renderer would.
			particleSystem.GetComponent<Renderer>().sortingOrder = Renderer.sortingOrder;
		}
	}

	protected override void OnActionFinish()
	{
		// This is set before base.OnActionFinish, so any isDead call made during the base handling
		// already sees the obstacle as cleaned.
		m_IsCleaned = true;
		base.OnActionFinish();

		// reset effect
		m_FadeOutTime = 0;

		// disable final effect emission (for fading out)
		for (int i = 0; i < m_ParticleSystems.Count; i++) {
			m_ParticleSystems[i].enableEmission = false;
		}
	}

	protected override void Update()
	{
		base.Update();

		if (IsGlowEvent) {
			ChangeParticlesColor();
		} else if (!IsGlowEvent && !m_DidRevertColorToOrigin) {
			ChangeParticlesColor(true);
		}

		// Once the obstacle is cleaned, the fade runs every frame and never stops. After progress
		// passes 1, Color.Lerp clamps it, so the particles stay at the fully faded colour.
		if (m_IsCleaned) {
			FadeOutParticles();
		}
	}

	protected override IEnumerator startGlowEvent()
	{
		if (IsGlowEvent)
		{
			removeGlowEvent();
			yield return new WaitForSeconds(0.01f);
		}
		
		IsGlowEvent = true;
		Invoke("removeGlowEvent", 4 * GLOW_TIME);
	}
	
	protected override void removeGlowEvent()
	{
		if (IsGlowEvent)
		{
			IsGlowEvent = false;
			if (IsInvoking("removeGlowEvent")) 
				CancelInvoke("removeGlowEvent");
		}
	}

	public override bool isDead()
	{
		return !m_IsCleaned;
	}

	private void UpdateParticleAllocIfNeeded()
	{
		for (int i = 0; i < m_ParticleSystems.Count; i++) {
			if (m_Particles[i] == null || m_Particles[i].Length < m_ParticleSystems[i].maxParticles) {
				m_Particles[i] = new ParticleSystem.Particle[m_ParticleSystems[i].maxParticles];
			}
		}
	}

	private void ChangeParticlesColor(bool revertToOrigin = false)
	{
		UpdateParticleAllocIfNeeded();

		// The factor runs 0 to 1 and back over the glow time, using unscaled time; a glow time of
		// 1.0 at time 1.5 gives 0.5.
		float lerpDelta = Mathf.PingPong(Time.unscaledTime, (float)GLOW_PARAMS["time"]) / (float)GLOW_PARAMS["time"];
		
		for (int i = 0; i < m_ParticleSystems.Count; i++) {
			int count = m_ParticleSystems[i].GetParticles(m_Particles[i]);
			for (int j = 0; j < count; j++) {
				if (revertToOrigin) {
					m_Particles[i][j].color = m_ParticleSystems[i].startColor;
				} else {
					m_Particles[i][j].color = Color.Lerp(m_ParticleSystems[i].startColor, (Color)GLOW_PARAMS["color"], lerpDelta);
				}
			}
			m_ParticleSystems[i].SetParticles(m_Particles[i], count);
		}
		m_DidRevertColorToOrigin = revertToOrigin;
	}

	private void FadeOutParticles() {
		UpdateParticleAllocIfNeeded();
		// For example, with a duration of 0.5 and a frame of about 0.0167 s, progress grows by
		// about 0.033 per frame and reaches 1 after about 30 frames.
		m_FadeOutTime += Time.deltaTime / m_FadeOutDuration;

		// set the alpha for all the particles to 0
		for (int i = 0; i < m_ParticleSystems.Count; i++) {
			int count = m_ParticleSystems[i].GetParticles(m_Particles[i]);
			for (int j = 0; j < count; j++) {
				var colorWithAlphaZero = m_Particles[i][j].color;
				colorWithAlphaZero.a = 0;
				// The blend runs from the system's start colour to the particle's current colour
				// with alpha zero, so alpha drops to 0 as progress reaches 1.
				m_Particles[i][j].color = Color.Lerp(m_ParticleSystems[i].startColor, colorWithAlphaZero, m_FadeOutTime);
			}
			m_ParticleSystems[i].SetParticles(m_Particles[i], count);
		}
	}
}
