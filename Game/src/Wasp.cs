/*
 * Runs a wasp swarm that sits on a field as a fake obstacle, flies between neighbouring fields and
 * dazes nearby workers. While m_ActingRandomly is set, FixedUpdate runs a 0.2 s timer that calls
 * SearchForVictim. A hit runs PreAttack, and PostAttack follows 0.3 s later through Invoke. Flight
 * is a chain: RandomFlight starts a LeanTween move whose completion calls OnArrival, which calls
 * RandomFlight again. When the player's action on the swarm finishes, trophy counters update. A
 * wasp without a hive then dies, and a hive wasp flies back and resumes random movement after half
 * its cooldown. TrophyWorkerDazedCount is static, so every wasp shares it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Wasp : ObstacleCreature
{
	// --------------------------------------------------------------------------
	// parameters
	private float m_ActionInterval = 0.2f;

	// abilities
	public const float DAZE_COOLDOWN = 5f;	// seconds
	/// <summary>
	/// World-space radius. SearchForVictim only takes a creature whose distance is strictly below
	/// it.
	/// </summary>
	public int m_AttackRange;
	/// <summary>
	/// Half of this value is the delay before PostRun and SwitchToRandomMove after a return to the
	/// hive, e.g. 10 gives 5 s.
	/// </summary>
	public float m_AttackCooldown;

	// effects
	public UnityEngine.Object m_GlowEffectPrefab;
	/// <summary>
	/// Created once in Awake and stopped at once. StartGlowing reparents it onto the victim and
	/// plays it.
	/// </summary>
	private ParticleSystem m_GlowEffect;

	// internal
	private bool m_IsAlive = false;
	/// <summary>
	/// Filled in Awake by child name. The wasp and mosquito variants share these two slots.
	/// </summary>
	private ParticleSystem m_WaspLeftSystem;
	private ParticleSystem m_WaspRightSystem;
	/// <summary>
	/// The creature this swarm has dazed. While it is non-null, SearchForVictim does nothing;
	/// PostRun clears it.
	/// </summary>
	private CreatureBase m_victim;
	private float m_TimeSinceLastAction;
	/// <summary>
	/// Whitelist that IsTargetInRange checks. Start fills it with every Field in the scene, and
	/// SetMaxDistance narrows it.
	/// </summary>
	private Field[] m_AvailableFields;
	private WaspHive m_HomeHive = null;
	private bool m_onObstacle;
	/// <summary>
	/// Shared by all wasps. PreAttack raises it, and releasing a victim lowers it without going
	/// below zero.
	/// </summary>
	private static int TrophyWorkerDazedCount = 0;


	// --------------------------------------------------------------------------
	// public API
	public WaspHive HomeHive
	{
		get { return m_HomeHive; }
		set { m_HomeHive = value; }
	}

	public bool OnObstacle
	{
		get { return m_onObstacle; }
	}

	// --------------------------------------------------------------------------
	// overridden from MonoBehaviour
	protected override void Awake()
	{
		base.Awake();

		// While FakeDead is true, FixedUpdate keeps ticking the buzz sound.
		m_FakeObstacle.FakeDead = true;
		m_ParentField = Field.FindNearest(this);
		m_IsAlive = true;
		IsAtHome = false;
		m_AttackMode = false;
		m_ActingRandomly = false;

		// A child with another name is ignored. If neither matching child exists, both systems
		// stay null.
		foreach (Transform child in this.transform)
		{
			switch (child.name)
			{
				case "WaspLeft": m_WaspLeftSystem = child.GetComponent<ParticleSystem>(); break;
				case "WaspRight": m_WaspRightSystem = child.GetComponent<ParticleSystem>(); break;
				//secret mosquitos
				case "MosquitoLeft": m_WaspLeftSystem = child.GetComponent<ParticleSystem>(); break;
				case "MosquitoRight": m_WaspRightSystem = child.GetComponent<ParticleSystem>(); break;
			}
		}

		var indicatorWidthMod = m_FakeObstacle.ObjectLevelObject.Balance.IndicatorWidthSizeMod;
		// A zero width modifier is treated as 1.
		if (indicatorWidthMod == 0) indicatorWidthMod = 1;
		m_FakeObstacle.IndicatorWidth = indicatorWidthMod;
		// Scaling by (1,-1,1) flips the offset's y. For example, an offset of (10,20,0) places the
		// indicator 20 units below the swarm.
		m_FakeObstacle.IndicatorPosition = this.transform.position + Vector3.Scale(m_FakeObstacle.ObjectLevelObject.Balance.IndicatorOffset, new Vector3(1, -1, 1));

		// Stopped right away so the glow shows only when StartGlowing plays it.
		m_GlowEffect = ((GameObject)Instantiate(m_GlowEffectPrefab)).GetComponent<ParticleSystem>();
		if (m_GlowEffect.isPlaying)
		{
			m_GlowEffect.Stop();
		}
		m_onObstacle = false;

		_sfx.SFX = "g_wasp";
		_sfx.Interval = new Vector2(1, 2);
	}

	public void Start()
	{
		ChangeVisibility(m_IsAlive);
		// Only the renderer on this object is disabled; the swarm is seen through its particle
		// systems.
		this.GetComponent<Renderer>().enabled = false; // make whole object invisible
		// SetMaxDistance filters this array, so it relies on Start having run first.
		m_AvailableFields = FindObjectsOfType<Field>();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if(m_FakeObstacle.FakeDead)
		{
			_sfx.Update(transform);
		}

		// Everything below runs only in random-flight mode. A parked, attacking or leaving swarm
		// stops here.
		if (!m_ActingRandomly) return;

		// In FixedUpdate, deltaTime is the fixed step, so with 0.02 s a search happens every 10
		// steps.
		m_TimeSinceLastAction += Time.deltaTime;
		if (m_TimeSinceLastAction >= m_ActionInterval)
		{
			m_TimeSinceLastAction = 0;
			SearchForVictim();
		}
		
		// Keeps the indicator on the moving swarm with the same flipped offset as Awake.
		m_FakeObstacle.IndicatorPosition = this.transform.position + Vector3.Scale(m_FakeObstacle.ObjectLevelObject.Balance.IndicatorOffset, new Vector3(1, -1, 1));
	}

	// --------------------------------------------------------------------------
	// overridden HandCooledObject API

	public override string UniqueID
	{
		get
		{
			// A wasp with a home gets no ID. Otherwise the ID is built from name and position,
			// e.g. "Wasp_120_45_creature".
			if (this.m_Home != null) return null;
			return string.Format(
				"{0}_{1}_{2}_creature",
				this.name,
				this.transform.position.x,
				this.transform.position.y);
		}
	}

	// --------------------------------------------------------------------------
	// private helpers
	public void SetParticleEmission(bool enabled, bool instant = false)
	{
		// With instant, the systems are stopped and replayed so the new emission state shows at
		// once. Otherwise only the emission flag changes, and existing particles live out their
		// lifetime.
		if (instant)
		{
			// stop particles from previous actions so that there is no delay
			m_WaspLeftSystem.Stop();
			m_WaspRightSystem.Stop();
		}
		m_WaspLeftSystem.enableEmission = enabled;
		m_WaspRightSystem.enableEmission = enabled;
		if (instant)
		{
			m_WaspLeftSystem.Play();
			m_WaspRightSystem.Play();
		}
	}

	public void SwitchToAttackMode()
	{
		// Switches the obstacle to the subtype named by the current balance ID plus "Evil", e.g.
		// "X" becomes "XEvil".
		m_FakeObstacle.switchSubType(m_FakeObstacle.ObjectLevelObject.BalanceID + "Evil", false, false);
	}

	public void SwitchToRandomMove()
	{
		// Resets the swarm into a live obstacle on its current field, then starts the flight
		// chain.
		m_AttackMode = false;
		m_FakeObstacle.updatePosition();
		m_FakeObstacle.FakeDead = true;
		m_IsAlive = true;
		m_FakeObstacle.ParentField = this.ParentField;
		m_FakeObstacle.resetCreatureCounters();
		m_PrevRandomField = m_ParentField;
		CurrentActionObject = null;
		// Must be set before RandomFlight, which returns early otherwise.
		m_ActingRandomly = true;
		SetParticleEmission(true);
		RandomFlight();

		AudioManager.Instance.PlayFX("g_wasp_angry", transform, 1f);

	}

	// --------------------------------------------------------------------------
	// random movement implementation
	public void RandomFlight()
	{
		if (!m_ActingRandomly) return;
		if(m_ParentField == null) return;

		// Cancels any running tween so that only one move is pending.
		LeanTween.cancel(this.gameObject);
		m_TargetField = m_ParentField.getRandomNeighbor(m_PrevRandomField, this, true);

		// If there is no neighbour, or the neighbour is outside m_AvailableFields, the swarm heads
		// back to the previous field.
		if (m_TargetField == null)
			m_TargetField = m_PrevRandomField;
		if (!IsTargetInRange(m_TargetField))
			m_TargetField = m_PrevRandomField;

		// Remembers the field being left, so the next fallback target is the way back.
		m_PrevRandomField = m_ParentField;

		// Tween duration is distance over speed, e.g. 100 units at speed 50 takes 2 s.
		var dist = Vector3.Distance(this.transform.position, m_TargetField.transform.position);
		var v = m_Speed;
		LeanTween.move(this.gameObject, m_TargetField.transform.position, dist / v).setOnComplete(OnArrivalGenericWrapper).setOnCompleteParam(m_TargetField);
		// Parent fields switch when the flight starts, so blocking and the indicator reflect the
		// destination during the flight.
		m_FakeObstacle.ParentField = m_TargetField;
		m_ParentField = m_TargetField;
		m_onObstacle = ParentField.isBlocking();
		m_FakeObstacle.SetIndicatorRed = OnObstacle;
	}

	private void OnArrivalGenericWrapper(object target)
	{
		// A parameter that is not a Field arrives as null.
		OnArrival(target as Field);
	}

	public override void OnArrival(Field target)
	{
		m_FakeObstacle.ParentField = target;
		m_ParentField = target;

		// Landing on a blocking field while chained drops the obstacle from the chain list.
		if (m_FakeObstacle.ParentField.isBlocking() && m_FakeObstacle.Chained)
		{
			ChainManager.Instance.RemoveFromChainList(m_FakeObstacle);
		}
		m_onObstacle = ParentField.isBlocking();
		m_FakeObstacle.SetIndicatorRed = OnObstacle;

		// This re-entry into RandomFlight keeps the flight loop going. A busy swarm stops here
		// until SearchForVictim restarts it.
		if (Busy == false && m_ActingRandomly)
		{
			RandomFlight();
		}
		
	}

	public override void StateContextNotFound()
	{
		// A wasp with a home ignores a missing save context; any other wasp removes itself.
		if (this.m_Home != null) return;
		killYourself();
	}

	// ---------------------------------------------------------------------------
	// collecting stuff
	public override void OnFakeActionStarted()
	{
		// Halts the timer and further flights while the player's action on the swarm runs.
		m_ActingRandomly = false;
	}

	public override void OnFakeActionFinished()
	{
		var saveData = SaveManager.Instance.ProfileData;
		saveData.TrophyData.TrophyWaspCount++;

		var socialManager = SocialManager.Instance;
		if (SocialManager.Instance.IsProgressive)
		{
			var count = saveData.TrophyData.TrophyWaspCount;
			var total = BalanceManager.Instance.GetTrophyByRealId("trophyRealWasp").TrophyForGold;
			// For example, count 5 with TrophyForGold 20 reports 25 percent, clamped to 0–100.
			var percentage = Mathf.Clamp((count / (float)total) * 100, 0, 100);

			socialManager.ReportAchievement("trophyRealWasp", percentage);
		}

		// Only the exact counts 1, 10 and 20 unlock levels 1, 2 and 3; later clears unlock nothing
		// more.
		switch (saveData.TrophyData.TrophyWaspCount)
		{
			case 1:
				saveData.UnlockTrophy("trophyRealWasp", 1);
				break;
			case 10:
				
				saveData.UnlockTrophy("trophyRealWasp", 2);
				break;
			case 20:
				if (!SocialManager.Instance.IsProgressive)
				{
					socialManager.ReportAchievement("trophyRealWasp", 100);
				}
				saveData.UnlockTrophy("trophyRealWasp", 3);
				break;
		}

		AudioManager.Instance.PlayFX("g_wasp_disappear", transform, 1f);

		// Hive-less wasps die. Hive wasps return and later fly again.
		if (m_HomeHive == null)
			SwitchToDeath();
		else
			RunBackToHive();
	}

	// ---------------------------------------------------------------------------
	// death
	public void SwitchToDeath()
	{
		// Scatters the visible particles, stops emission, silences the sound through FakeDead and
		// removes the wasp 1 s later.
		FleeAnimation(m_WaspLeftSystem);
		FleeAnimation(m_WaspRightSystem);
		SetParticleEmission(false);
		m_FakeObstacle.FakeDead = false;
		Invoke("killYourself", 1f);
	}

	protected override void killYourself()
	{
		// Cancels pending Invokes such as PostAttack, PostRun or SwitchToRandomMove so none fires
		// on a dead wasp.
		CancelInvoke();
		m_IsAlive = false;

		// after death of the first wasp, wasp hives will spawn swarms
		foreach (WaspHive waspHive in FindObjectsOfType<WaspHive>())
		{
			// Every hive is told. Each hive reacts only once because of its own angry flag.
			waspHive.OnFirstWaspKilled();
		}

		// if victim is still valid, tell him to continue his life as usual
		if (m_victim != null)
		{
			StopGlowing();
			m_victim.setAnimation(
				"General",
				"Idle", 
				1f, 0, true
				);

			if (TrophyWorkerDazedCount > 0)
				TrophyWorkerDazedCount--;

			m_victim.Dazed = false;
			StartCoroutine(m_victim.DazeCooldown());
            
			// How the victim resumes: if carrying, it goes home. A Diver or Demoguy goes home only
			// when it has no target. Anything else gets OnStorageArrival(false).
			if (m_victim.isCarrying())
			{
				m_victim.GotoHome();
			}
			else if (m_victim is Diver || m_victim is Demoguy)
			{
				if (m_victim.TargetObj == null)
				{
					m_victim.GotoHome();
				}
			}
			else
			{
				m_victim.OnStorageArrival(false);
			}
		}

		base.killYourself();
	}

	public override int GetRaycastPriority()
	{
		return 3;
	}

	// --------------------------------------------------------------------------
	// particle movement animation
	public void FleeAnimation(ParticleSystem waspParticles)
	{
		// The buffer is one slot larger than the count. Only the numPar particles actually copied
		// are rewritten and written back.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[waspParticles.particleCount + 1];
		int numPar = waspParticles.GetParticles(particles);
		for (int i = 0; i < numPar; i++)
		{
			// random flight from wasp hive
			float angle = UnityEngine.Random.value * Mathf.PI * 2;
			// Random direction in the XY plane at speed 200; z stays zero.
			particles[i].velocity = new Vector3(Mathf.Sin(angle) * 200, Mathf.Cos(angle) * 200);
			particles[i].color = (Color32)new Color(1, 1, 1, 0.5f);
		}
		waspParticles.SetParticles(particles, numPar);
	}

	public void FleeBackToHiveAnimation(ParticleSystem waspParticles)
	{
		// wasp back to hive animation
		Vector3 direction = Vector3.Normalize(m_HomeHive.transform.position - this.transform.position);
		float distance = Vector3.Distance(this.transform.position, m_HomeHive.transform.position);

		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[waspParticles.particleCount + 1];
		int numPar = waspParticles.GetParticles(particles);
		for (int i = 0; i < numPar; i++)
		{
			// The int overload of Range gives 250–349.
			float speed = UnityEngine.Random.Range(250, 350);
			particles[i].velocity = direction * speed;
			// Remaining lifetime equals travel time, so particles vanish at the hive. For example,
			// 300 units at speed 300 leaves 1 s, with a start lifetime of 1.5 s.
			particles[i].startLifetime = distance / speed + 0.5f;
			particles[i].lifetime = distance / speed;

			particles[i].color = (Color32)new Color(1, 1, 1, 0.5f);
		}
		waspParticles.SetParticles(particles, numPar);
		SetParticleEmission(false);
	}

	public void AttackVictimAnimation(ParticleSystem waspParticles)
	{
		// attack victim animation
		Vector3 direction = Vector3.Normalize(this.m_victim.transform.position - this.transform.position);
		float distance = Vector3.Distance(this.transform.position, m_victim.transform.position);

		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[waspParticles.particleCount + 1];
		int numPar = waspParticles.GetParticles(particles);
		for (int i = 0; i < numPar; i++)
		{
			// The int overload gives speeds 100–149.
			float speed = UnityEngine.Random.Range(100, 150);
			particles[i].velocity = direction * speed;
			// Jitter of ±0.5 s lets some particles fade before the victim and others overshoot it.
			particles[i].startLifetime = distance / speed + UnityEngine.Random.Range(-0.5f, 0.5f);
			particles[i].lifetime = distance / speed + UnityEngine.Random.Range(-0.5f, 0.5f);
		}
		waspParticles.SetParticles(particles, numPar);
	}
	
	// quick fix for enabling particles after they are parented
	public void PostAttack()
	{
		// Runs 0.3 s after PreAttack, and the victim may have been released in between.
		if (m_victim == null)
			return;
		m_FakeObstacle.FakeDead = true; // stop sound

		// The swarm now occupies the victim's field, with a non-red indicator.
		m_FakeObstacle.ParentField = m_victim.ParentField;
		m_FakeObstacle.SetIndicatorRed = false;
		this.ParentField = m_victim.ParentField;
		// The glow starts at the swarm position, which PreAttack set to the victim's, and follows
		// the victim as its child.
		StartGlowing(m_victim.transform);
		m_victim.setAnimation("General", "Daze", 1f, 0, true);

		ParentField.makeReachable(null);
	}

	public void PreAttack()
	{
		if (m_victim == null) return;

		// The particle velocities are aimed first and the transform teleports afterwards, because
		// the animation reads the current position.
		LeanTween.cancel(this.gameObject);
		AttackVictimAnimation(m_WaspLeftSystem);
		AttackVictimAnimation(m_WaspRightSystem);
		this.transform.position = this.m_victim.transform.position;
		m_ActingRandomly = false;

		// Stops a pending return home on the victim.
		if (m_victim.IsInvoking("onGoBackHomeEvent"))
		{
			m_victim.CancelInvoke("onGoBackHomeEvent");
		}

		// Counts workers held by all wasps together. At 3 or more, each further attack unlocks and
		// reports the challenge trophy.
		TrophyWorkerDazedCount++;
		if (TrophyWorkerDazedCount >= 3)
		{
			SaveManager.Instance.ProfileData.UnlockTrophy("trophyRealChalWasp", 3);
			SocialManager.Instance.ReportAchievement("trophyRealChalWasp", 100);
		}

		m_victim.Dazed = true;
		// Excludes the victim from every wasp's search until PostRun resets it.
		m_victim.CanBeDazed = false;
		m_victim.setIdle();
		m_victim.setAnimation(
			"General",
			"Idle",
			1f, 0, true
			);
		m_victim.BreakAction();
		Invoke("PostAttack", 0.3f); // wait a bit until animations are completed
	}

	private void SearchForVictim()
	{
		// The first qualifying creature in list order is taken. Nothing else changes, since
		// PreAttack takes over.
		if (m_victim != null)
			return;

		var creatures = ResourceManager.Instance.GetCreatureList();
		foreach (var list in creatures)
		{
			if (list == null)
				continue;
			foreach (var creature in list)
			{
				if (creature.CanBeDazed &&
					!creature.WorkInProgress &&
					!creature.IsAtHome &&
					Vector3.Distance(this.transform.position, creature.transform.position) < m_AttackRange)
				{
					m_victim = creature;
					this.PreAttack();
					return;
				}
			}
		}

		// Restarts a stalled flight chain for hive wasps, for example after OnArrival skipped
		// because the swarm was busy.
		if (!LeanTween.isTweening(this.gameObject) && m_HomeHive != null)
		{
			RandomFlight();
		}
	}

	public void IsBackAtHive(bool value)
	{
		// Back at the hive means FakeDead is false, which also stops the buzz in FixedUpdate.
		if (value)
		{
			m_FakeObstacle.FakeDead = false;
		}
		else
		{
			m_FakeObstacle.FakeDead = true;
		}
	}

	private void RunBackToHive()
	{
		// The particles are aimed before the teleport, because the animation measures from the
		// current position.
		FleeBackToHiveAnimation(m_WaspLeftSystem);
		FleeBackToHiveAnimation(m_WaspRightSystem);
		this.transform.position = m_HomeHive.transform.position;
		// The obstacle is removed from the field it occupied before ParentField switches to the
		// hive's field.
		ParentField.RemoveObject(m_FakeObstacle);
		m_IsAlive = false;
		m_FakeObstacle.FakeDead = false;
		ParentField = m_HomeHive.ParentField;

		// if victim is still valid, tell him to continue his life as usual
		if (m_victim != null)
		{
			StopGlowing();
			m_victim.setAnimation("General", "Idle", 1f, 0, true);

			if (TrophyWorkerDazedCount > 0)
				TrophyWorkerDazedCount--;

			m_victim.Dazed = false;
			StartCoroutine(m_victim.DazeCooldown());

			if (m_victim.isCarrying())
			{
				m_victim.GotoHome();
			}
			else if (m_victim is Diver || m_victim is Demoguy)
			{
				if (m_victim.TargetObj == null)
				{
					m_victim.GotoHome();
				}
			}
			else
			{
				m_victim.OnStorageArrival(false);
			}
		}

		// Both calls share one delay, e.g. a cooldown of 10 gives 5 s.
		Invoke("PostRun", m_AttackCooldown / 2f);
		Invoke("SwitchToRandomMove", m_AttackCooldown / 2f);
	}

	private void PostRun()
	{
		// quick fix for enabling particles after they are parented
		m_FakeObstacle.ParentField = ParentField;
		TargetReached(m_HomeHive);

		if (m_victim == null)
			return;
		// The victim becomes dazable again only now, half a cooldown after release.
		m_victim.CanBeDazed = true;
		m_victim = null;
	}

	public void RemoveFromChainList()
	{
		ChainManager.Instance.RemoveFromChainList(m_FakeObstacle);
	}

	public void SetMaxDistance(Vector3 homePosition, float maxDistance)
	{
		// The list starts as a copy of the array. Walking the indices backwards keeps RemoveAt
		// positions valid. A field exactly at maxDistance is kept.
		List<Field> fieldList = new List<Field>(m_AvailableFields);
		for (int i = m_AvailableFields.Length - 1; i >= 0; --i)
		{
			if (Vector3.Distance(homePosition, m_AvailableFields[i].transform.position) > maxDistance)
			{
				fieldList.RemoveAt(i);
			}
		}
		m_AvailableFields = fieldList.ToArray();
	}

	// ---------------------------------------------
	// showing a glow on the wasps target
	private void StartGlowing(Transform target)
	{
		// Places the glow at the swarm's position, which PreAttack has moved onto the victim.
		m_GlowEffect.transform.position = new Vector3(
			this.transform.position.x,
			this.transform.position.y,
			this.transform.position.z
		);
		m_GlowEffect.transform.parent = target;
		m_GlowEffect.transform.localScale = new Vector3(1, 1, 1);
		m_GlowEffect.Play();
	}

	private void StopGlowing()
	{
		m_GlowEffect.Stop();
	}

	/// <summary>
	/// Compares by reference. An empty array rejects every target, so RandomFlight falls back each
	/// time.
	/// </summary>
	public override bool IsTargetInRange(Field target)
	{
		foreach (var field in m_AvailableFields)
		{
			if (field == target)
			{
				return true;
			}
		}
		return false;
	}
}
