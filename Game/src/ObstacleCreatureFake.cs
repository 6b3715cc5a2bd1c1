/*
 * Runs an Obstacle that stands on the field for an ObstacleCreature. The creature drives its
 * ParentField and its chain tick position. It counts as dead, and so open to actions, only while
 * FakeDead is true. A wasp has no sprite renderer, so on an object that also carries a Wasp
 * component the glow event tints the live particles of its child particle systems each frame
 * instead of tweening the sprite. Those particles are reverted once after the glow ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObstacleCreatureFake : Obstacle {
	bool m_FakeDead;
	private Wasp m_Wasp;
	private bool m_IsWasp;
	private List<ParticleSystem> m_ParticleSystems;
	private List<ParticleSystem.Particle[]> m_Particles;
	private bool m_DidRevertColorToOrigin;
	protected bool m_IsLockedToField;

	public bool FakeDead
	{
		get
		{
			return m_FakeDead;
		}
		set
		{
			// The collider is enabled exactly while the fake reports itself dead through isDead.
			if (m_Collider2D != null) m_Collider2D.enabled = value;
			m_FakeDead = value;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		m_Wasp = GetComponent<Wasp>();
		if (m_Wasp != null) {
			m_IsWasp = true;
		} else {
			m_IsWasp = false;
		}

		m_ParticleSystems = new List<ParticleSystem>();
		m_Particles = new List<ParticleSystem.Particle[]>();
		foreach(Transform child in this.gameObject.transform) {
			ParticleSystem particleSystem = child.GetComponent<ParticleSystem>(); 
			if (particleSystem != null) {
				m_ParticleSystems.Add(particleSystem);
				// Each buffer is sized to maxParticles so GetParticles can read every live
				// particle. UpdateParticleAllocIfNeeded regrows a buffer if maxParticles rises
				// later.
				m_Particles.Add(new ParticleSystem.Particle[particleSystem.maxParticles]);
			}
		}

		m_DidRevertColorToOrigin = true;
		m_FakeDead = false;
		m_IsLockedToField = true;
	}
	
	protected override void Update()
	{
		base.Update();

		if (m_IsWasp) {
			if (IsGlowEvent) {
				ChangeParticlesColor();
			} else if (!IsGlowEvent && !m_DidRevertColorToOrigin) {
				ChangeParticlesColor(true);
			}
		}
	}
	
	public void updatePosition()
	{
		if (m_ChainTick != null)
			m_ChainTick.transform.position = transform.position;
	}

	public void clearFieldLock()
	{
		// The flag ensures the fake is removed from ParentField at most once, even if this is
		// called repeatedly.
		if (m_IsLockedToField)
		{
			m_IsLockedToField = false;
			ParentField.RemoveObject(this);
		}
	}
	
	public override bool isDead()
	{
		return m_FakeDead;
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();

		if (m_IsWasp) {
			for (int i = 0; i < m_ParticleSystems.Count; i++) {
				m_ParticleSystems[i].enableEmission = false;
			}
		}
	}

	protected override IEnumerator startGlowEvent()
	{
		if (IsGlowEvent)
		{
			removeGlowEvent();
			// The short wait lets the removal settle before IsGlowEvent is set again.
			yield return new WaitForSeconds(0.01f);
		}
		
		IsGlowEvent = true;

		// wasp has no sprite renderer
		if (!m_IsWasp) {
			LeanTween.color(gameObject, (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"]).setLoopType((LeanTweenType)(int)GLOW_PARAMS["looptype"]);
		}

		// The glow ends by itself after four GLOW_TIME. removeGlowEvent cancels this pending call
		// if the glow ends earlier.
		Invoke("removeGlowEvent", 4 * GLOW_TIME);
	}
	
	protected override void removeGlowEvent()
	{
		if (IsGlowEvent)
		{
			if (!m_IsWasp) {
				LeanTween.cancel(gameObject);
				gameObject.GetComponent<SpriteRenderer>().color = Color.white;
			}
			IsGlowEvent = false;
			if (IsInvoking("removeGlowEvent")) 
				CancelInvoke("removeGlowEvent");
		}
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

		// PingPong over the glow time gives a factor that runs 0 to 1 and back. For example, with
		// a time of 1.0 and an unscaled time of 1.5, the factor is 0.5. Unscaled time keeps the
		// pulse moving when the time scale changes.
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
}
