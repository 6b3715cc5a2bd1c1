/*
 * Runs one pooled vandal through a loop of wandering, idling, wrecking an object and running home.
 * The spawner calls ResetAttackVandal to put it in play, and PerformAIAction starts each AI step.
 * A destroy step claims the nearest free damageable object and walks to it. Arrival schedules
 * DestroyAction, DestroyAction schedules PostDestroy, and PostDestroy damages the object and sends
 * the vandal home at escape speed, where OnHomeReturn gives it back to the spawner. The timed
 * steps run through Invoke by method name, so any code that interrupts them must cancel them by
 * the same names. The IsBeingDestroyed flag on the target is shared with other vandals' searches
 * and must be cleared whenever the target is let go.
 */
using UnityEngine;
using System;

/// <summary>
/// Controls the vandal creature.
/// </summary>
public class Vandal : ObstacleCreature
{
	/// <summary>
	/// Instantiated at the target's position in PostDestroy and cast with as GameObject, and its
	/// ParticleSystem is then read, so the asset is expected to be a GameObject carrying one.
	/// </summary>
	public UnityEngine.Object m_DestroyEffectPrefab;

	// Acting constants.
	private static float VANDAL_MIN_IDLE = 2f;
	/// <summary>
	/// Seconds range for the idle action before EndIdleAction fires.
	/// </summary>
	private static float VANDAL_MAX_IDLE = 4f;

	// Time before destruction action start.
	private static float VANDAL_MIN_WAIT_TO_DESTROY = 3f;
	/// <summary>
	/// Seconds range between arriving at the target and DestroyAction.
	/// </summary>
	private static float VANDAL_MAX_WAIT_TO_DESTROY = 6f;

	/// <summary>
	/// Seconds from the kick animation until PostDestroy applies the damage.
	/// </summary>
	private static float VANDAL_DESTROY_TIME = 7f;

	/// <summary>
	/// Pooled vandals are set false by the spawner, and OnHomeReturn sets it false again;
	/// OnActionFinished resumes wandering only while it is true.
	/// </summary>
	public bool IsAlive
	{
		get { return m_IsAlive; }
		set { m_IsAlive = value; }
	}

	// Is the object currently in play.
	private bool m_IsAlive;

	// The spawner object reference.
	private VandalSpawner m_Spawner;

	// The name of the action the creature is currently performing.
	private string m_CurrentAction;

	// The object that will be destoyed if the creature survives attack.
	private ObjectBase m_DestroyObject;

	// Should we change the home on arrival.
	private bool m_IdleOnArrival;

	protected override void Awake ()
	{
		base.Awake ();

		// Just in case.
		clearAllVariables ();
		m_IsAlive = true;
		IsAtHome = false;
		ChangeVisibility (true);
		setAnimation ("General", "Idle", 1f, UnityEngine.Random.value, true);

		_sfx.SFX = "g_vandal";
		_sfx.Interval = new Vector2 (30f, 45f);
	}

	/// <summary>
	/// Sets the spawner object.
	/// </summary>
	public void SetSpawner (VandalSpawner spawner)
	{
		m_Spawner = spawner;
	}

	protected override void UpdateSpeed ()
	{
		if (m_CurrentAction == "escape") {
			// Escape speed is the balance-table vandal speed times 7, so a base speed of 2 gives
			// 14.
			m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById ("vandal").Speed * 7;
		} else {
			m_Speed = m_CreatureData.Balance.Speed;
		}
	}

	public override string getRunAnimationName ()
	{
		// Keeps the run animation in step with the faster speed chosen in UpdateSpeed.
		if (m_CurrentAction == "escape") {
			return "Escape";
		} else {
			return "Run";
		}
	}

	/// <summary>
	/// Hard resets the creature values.
	/// </summary>
	private void clearAllVariables ()
	{
		m_CurrentAction = null;
		m_DestroyObject = null;
		m_IdleOnArrival = false;

		// Cancelling pending timers stops a stale DestroyAction or EndIdleAction from firing
		// against a reset creature.
		if (IsInvoking ("DestroyAction")) {
			CancelInvoke ("DestroyAction");
		}

		if (IsInvoking ("EndIdleAction")) {
			CancelInvoke ("EndIdleAction");
		}
	}

	/// <summary>
	/// Called when the spawner puts this vandal into play; clearAllVariables nulls m_CurrentAction
	/// before UpdateSpeed, which drops any leftover escape speed.
	/// </summary>
	public void ResetAttackVandal ()
	{
		m_IsAlive = true;
		m_ActingRandomly = false;
		m_AttackMode = true;

		clearAllVariables ();
		UpdateSpeed ();
		// OnHomeReturn sets this back to false when the vandal leaves play.
		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.resetCreatureCounters ();
		SwitchToRandomMove (false);
	}

	public void SwitchToAttackMode ()
	{
		m_AttackMode = true;
		m_FakeObstacle.clearFieldLock ();
	}

	/// <summary>
	/// With true, only the action and flags are reset and no new random move starts.
	/// </summary>
	private void SwitchToRandomMove (bool dontCallRandomMove = false)
	{
		m_CurrentAction = null;
		m_ActingRandomly = true;

		if (!dontCallRandomMove)
			RandomMove (true);
	}

	public override void OnActionFinished (ObjectBase obj)
	{
		base.OnActionFinished (obj);
		
		// A vandal that has already reached home and left play does not start wandering again.
		if (m_IsAlive) {
			SwitchToRandomMove ();
		}
	}

	public override void OnArrival (Field target)
	{
		// The flag is set by OnFakeActionStarted, so the vandal goes idle where it stops instead
		// of moving on.
		if (m_IdleOnArrival) {
			m_IdleOnArrival = false;
			SwitchToIdle ();
		}

		base.OnArrival (target);
	}

	protected override bool OnHomeReturn ()
	{
		m_FakeObstacle.FakeDead = false;
		m_IsAlive = false;

		if (m_FakeObstacle.Chained) {
			Singleton<ChainManager>.Instance.RemoveFromChainList (m_FakeObstacle);
		}

		m_Spawner.VandalKilled (this);

		return true;
	}

	/// <summary>
	/// Cancels all three timers, including PostDestroy, so an interrupted attack never deals
	/// damage, and frees the target so a later search can pick it again.
	/// </summary>
	public override void OnFakeActionStarted ()
	{
		base.OnFakeActionStarted ();

		if (IsInvoking ("DestroyAction")) {
			CancelInvoke ("DestroyAction");
		}

		if (IsInvoking ("EndIdleAction")) {
			CancelInvoke ("EndIdleAction");
		}

		if (IsInvoking ("PostDestroy")) {
			CancelInvoke ("PostDestroy");
		}

		if (m_DestroyObject != null) {
			m_DestroyObject.IsAttacked = false;
			m_DestroyObject.IsBeingDestroyed = false;
			m_DestroyObject = null;
		}

		// Only an AI-driven vandal drops its path and walks back to its parent field; a wandering
		// one keeps its course.
		if (!m_ActingRandomly) {
			m_path.Clear ();
			m_data = null;
			Goto_simple (ParentField);
		} 
		m_IdleOnArrival = true;
	}

	public override void OnNonPlayerCreatureArrived ()
	{
		if (IngameMenu.Instance.AreGoalsCompleted ()) {
			AllGoalsFinishedAction ();
		} else {
			// The target is checked again because it may have become undamageable or had creatures
			// sent to it while the vandal walked.
			if (m_DestroyObject.IsDamageable () && !m_DestroyObject.areAnyCreaturesSent ()) {
				setIdle ();
				float time = UnityEngine.Random.Range (VANDAL_MIN_WAIT_TO_DESTROY, VANDAL_MAX_WAIT_TO_DESTROY);
				Invoke ("DestroyAction", time);
			} else {
				m_DestroyObject.IsBeingDestroyed = false;
				m_DestroyObject = null;
				SwitchToRandomMove (false);
			}
			
		}
	}

	/// <summary>
	/// Plays the destroy animation.
	/// </summary>
	private void PlayDestroyAnimation ()
	{
		// Turns toward the target before the kick.
		LookAt (m_DestroyObject.transform.position);
		setAnimation ("General", "Kick", 1f, 0.0f, true);
	}

	public override void OnFakeActionFinished ()
	{
		base.OnFakeActionFinished ();
		Singleton<AudioManager>.Instance.PlayFX ("g_anim_security_chase", this.transform);
		PerformAIAction ("escape");
	}

	/// <summary>
	/// Puts the creature to idle state.
	/// </summary>
	public void SwitchToIdle ()
	{
		m_ActingRandomly = false;
		setIdle ();
	}

	/// <summary>
	/// Performs the action that will be handled via AI.
	/// </summary>
	public override void PerformAIAction (string action)
	{
		m_ActingRandomly = false;
		m_CurrentAction = action;

		if (action == "destroy") {
			ObjectBase destroyable = FindNearestDestroyableResource ();
			// The target is claimed only if a path to it exists; IsBeingDestroyed makes other
			// vandals' searches skip it.
			if (destroyable != null && Goto (destroyable, 0f)) {
				m_DestroyObject = destroyable;
				m_DestroyObject.IsBeingDestroyed = true;
			} else {
				SwitchToRandomMove ();
			}
		} else if (action == "goHome") {
			GotoHome ();
		} else if (action == "escape") {
			Singleton<AudioManager>.Instance.PlayFX ("g_worker_run", this.transform);
			// m_CurrentAction is already "escape" here, so UpdateSpeed picks the faster speed.
			UpdateSpeed ();
			GotoHome ();
		}else if (action == "idle") {
			setIdle ();
			float time = UnityEngine.Random.Range (VANDAL_MIN_IDLE, VANDAL_MAX_IDLE);
			Invoke ("EndIdleAction", time);
		}
	}

	/// <summary>
	/// Ends the idle action.
	/// </summary>
	private void EndIdleAction ()
	{
		SwitchToRandomMove (false);
	}

	/// <summary>
	/// Starts the destroy action.
	/// </summary>
	public void DestroyAction ()
	{
		// Returns quietly if the target was let go before this timer fired.
		if (m_DestroyObject == null) {
			return;
		}

		if (IngameMenu.Instance.AreGoalsCompleted ()) {
			AllGoalsFinishedAction ();
		} else {
			if (m_DestroyObject.IsDamageable () && !m_DestroyObject.areAnyCreaturesSent ()) {
				// The target leaves any chain before it is marked attacked.
				if (m_DestroyObject.Chained) {
					Singleton<ChainManager>.Instance.RemoveFromChainList (m_DestroyObject);
				}

				m_DestroyObject.IsAttacked = true;
				m_DestroyObject.BeforeDamageMe ();
				PlayDestroyAnimation ();
				Invoke ("PostDestroy", VANDAL_DESTROY_TIME);
			} else {
				m_DestroyObject.IsBeingDestroyed = false;
				m_DestroyObject = null;
				SwitchToRandomMove (false);
			}
			
		}
	}

	/// <summary>
	/// Finishes the destroy action after animation.
	/// </summary>
	private void PostDestroy ()
	{
		if (IngameMenu.Instance.AreGoalsCompleted ()) {
			AllGoalsFinishedAction ();
		} else {

			// The vandal's own fake obstacle leaves the chain before it escapes.
			if (m_FakeObstacle.Chained) {
				Singleton<ChainManager>.Instance.RemoveFromChainList (m_FakeObstacle);
			}

			ObjectBase objBase = m_DestroyObject;
			objBase.IsAttacked = false;
			GameObject effect = Instantiate (m_DestroyEffectPrefab, objBase.transform.position, Quaternion.identity) as GameObject;
			StartCoroutine (Utils.PlayEffect (effect.GetComponent<ParticleSystem> (), false));
			Singleton<AudioManager>.Instance.PlayFX ("g_vandal_laugh", this.transform);
			Singleton<AudioManager>.Instance.PlayFX ("g_vandal_destroy", objBase.transform);
			// The event fires before DamageMe, while the object has not yet taken the damage.
			Singleton<EventManager>.Instance.Trigger (GameEvent.ObjectDestroyed, objBase);

			objBase.DamageMe ();
			m_DestroyObject.IsBeingDestroyed = false;
			m_DestroyObject = null;
			PerformAIAction ("escape");
		}
	}

	/// <summary>
	/// Finds the nearest resource that can be destroyed.
	/// </summary>
	private ObjectBase FindNearestDestroyableResource ()
	{
		// Scans every ObjectBase in the scene on each call and returns null when none qualifies.
		ObjectBase[] objs = FindObjectsOfType (typeof(ObjectBase)) as ObjectBase[];
		float dist = 0;
		ObjectBase destroyable = null;
		float newDist = 0;

		foreach (ObjectBase obj in objs) {
			if (!obj.IsBeingDestroyed && obj.IsDamageable () && !obj.areAnyCreaturesSent ()) {
				if (destroyable != null) {
					newDist = Vector3.Distance (transform.position, obj.transform.position);
					// The comparison is strict, so on a tie the earlier object wins; distances 5,
					// 3, 3 leave the second object chosen.
					if (newDist < dist) {
						destroyable = obj;
						dist = newDist;
					}
				} else {
					destroyable = obj;
					dist = Vector3.Distance (transform.position, obj.transform.position);
				}
			}
		}

		return destroyable;
	}

	/// <summary>
	/// Handles the situation where goals are completed.
	/// </summary>
	private void AllGoalsFinishedAction ()
	{
		// Clears both flags so the object can be attacked again later.
		if (m_DestroyObject != null) {
			m_DestroyObject.IsAttacked = false;
			m_DestroyObject.IsBeingDestroyed = false;
			m_DestroyObject = null;
		}
		PerformAIAction ("goHome");
	}

	public override bool CanWalkOn (Field field)
	{
		// Vandals avoid water and fields blocked for non-player creatures.
		return !field.IsWater && !field.IsBlockedForNonPlayerCreature;
	}

	private void OnLevelFinished ()
	{
		// Pending destroy and idle timers are cancelled so the vandal stays idle once the level
		// ends.
		if (IsInvoking ("DestroyAction")) {
			CancelInvoke ("DestroyAction");
		}

		if (IsInvoking ("EndIdleAction")) {
			CancelInvoke ("EndIdleAction");
		}

		SwitchToIdle ();
	}
}
