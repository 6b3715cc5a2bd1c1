/*
 * Runs a burglar that wanders at random, reserves the nearest dead "Stealable" object nobody has
 * been sent to, waits beside it and then carries it home, and also takes score from workers who
 * share its field. A player action on the burglar's fake obstacle interrupts this: pending timers
 * are cancelled, any reserved item is released and the burglar idles, and when that action
 * finishes the burglar escapes home at double guard speed. Reaching home hands it back to
 * BurglarSpawner's pool. The spawner calls SetSpawner and SwitchToAttackMode once, then
 * ResetAttack each time it reuses the burglar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Burglar : ObstacleCreature {
	/// <summary>
	/// True from ResetAttack until OnHomeReturn; while false, DoPickpocket does nothing and
	/// OnActionFinished does not resume wandering.
	/// </summary>
	private bool m_IsAlive;

	public bool IsAlive {
		get { return m_IsAlive; }
		set { m_IsAlive = value; }
	}

	/// <summary>
	/// Idle length in seconds, drawn with the float Random.Range, so both ends can occur.
	/// </summary>
	protected static float BURGLAR_MIN_IDLE = 2.0f;
	protected static float BURGLAR_MAX_IDLE = 4.0f;
	private static float BURGLAR_MIN_WAIT_FOR_STEAL = 4.0f;
	private static float BURGLAR_MAX_WAIT_FOR_STEAL = 7.0f;

	public static int BURGLAR_STEAL_SCORE = 100;
	public static float BURGLAR_PICKPOCKET_COOLDOWN = 5.0f;

	public static int[] BURGLAR_STEAL_RES = new int[5];
	public static int[] BURGLAR_STEAL_SPEC_RES = new int[5];

	/// <summary>
	/// Static, so thefts by every burglar add to one total that the gold-theft trophy checks.
	/// </summary>
	public static int BURGLAR_STEAL_ON_LEVEL = 0;

	private BurglarSpawner m_Spawner;
	/// <summary>
	/// Cleared during the pickpocket cooldown and by OnFakeActionStarted; SwitchToRandomMove sets
	/// it again.
	/// </summary>
	private bool m_CanSteel = true;

	protected string m_CurrentAction;
	public string CurrentAction { get { return m_CurrentAction; } protected set { m_CurrentAction = value; } }

	/// <summary>
	/// One-shot flag: the next OnArrival consumes it and switches to idle.
	/// </summary>
	private bool m_IdleOnArrival;

	/// <summary>
	/// Once a player action has started, this blocks pickpocketing until clearAllVariables runs.
	/// </summary>
	private bool m_WasActionStarted;

	/// <summary>
	/// The reserved target; its IsBeingStolen flag stops other burglars from choosing it as well.
	/// </summary>
	private ObjectBase m_StealItem;

	private List<CreatureBase> m_PickpocketList;

	protected override void Awake() {
		base.Awake();

		Offset = new Vector3(0, 15, 0);
		LookAtOffset = 11.25f;

		m_PickpocketList = new List<CreatureBase>();

		// Must follow the list's creation, because clearAllVariables calls
		// m_PickpocketList.Clear().
		clearAllVariables();

		m_IsAlive = false;
		IsAtHome = false;
		ChangeVisibility(true);

		m_AttackMode = false;
		m_ActingRandomly = false;
		
		_sfx.SFX = "g_burglar";
		_sfx.Interval = new Vector2(30.0f, 45.0f);

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, param => OnLevelFinished());
		Singleton<EventManager>.Instance.Bind(GameEvent.ActorNotifiesBurglar, this, o => OnActorNotifiesBurglar(o as CreatureBase));
	}

	public override void OnCreatureArrivedOnPath(Field field) {
		CreatureOnField data = new CreatureOnField();
		data.Creature = this;
		data.Field = field;

		base.OnCreatureArrivedOnPath(field);

		// Triggered after the base class has handled the arrival.
		Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarArrivedOnField, data);
	}

	public void SetSpawner(BurglarSpawner spawner) {
		m_Spawner = spawner;
	}

	protected override void UpdateSpeed() {
		// With a guard speed of 3, an escaping burglar moves at 6; any other action uses its own
		// balance speed.
		if (m_CurrentAction == "escape") m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById("securityguard").Speed * 2;
		else m_Speed = m_CreatureData.Balance.Speed;
	}

	public override string getRunAnimationName() {
		// Carrying takes priority, so a burglar escaping with an item plays "Carry" rather than
		// "Escape".
		if(isCarrying()) return "Carry";
		
		if (m_CurrentAction == "escape") return "Escape";
		else return "Run";
	}

	/// <summary>
	/// Cancelling the Invoke timers keeps a stale StealAction or EndIdleAction from firing on a
	/// pooled burglar that is reused.
	/// </summary>
	protected virtual void clearAllVariables() {
		m_CurrentAction = null;

		if (IsInvoking("StealAction")) CancelInvoke("StealAction");
		if (IsInvoking("EndIdleAction")) CancelInvoke("EndIdleAction");

		m_StealItem = null;

		m_carriedObject = null;

		m_IdleOnArrival = false;

		m_WasActionStarted = false;

		m_PickpocketList.Clear();
	}

	public virtual void ResetAttack() {
		m_IsAlive = true;
		m_ActingRandomly = false;
		m_AttackMode = true;

		clearAllVariables();
		// Runs after clearAllVariables has nulled m_CurrentAction, so the normal balance speed
		// applies again.
		UpdateSpeed();

		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.resetCreatureCounters();

		SwitchToRandomMove();
	}

	public void SwitchToAttackMode() {
		m_AttackMode = true;
		m_FakeObstacle.clearFieldLock();
	}

	protected void SwitchToRandomMove() {
		m_CanSteel = true;
		m_CurrentAction = null;
		m_ActingRandomly = true;
		RandomMove();
	}

	public override void OnActionFinished(ObjectBase obj) {
		base.OnActionFinished(obj);
		// A burglar that has already returned home stays still in the pool.
		if (m_IsAlive) SwitchToRandomMove();
	}

	public override void OnArrival(Field target) {
		if (m_IdleOnArrival) {
			m_IdleOnArrival = false;
			SwitchToIdle();
		}

		base.OnArrival(target);
	}

	override protected bool OnHomeReturn()
	{
		// Marks the burglar as out of play and removes its obstacle from any chain before the
		// spawner takes it back.
		m_FakeObstacle.FakeDead = false;
		m_IsAlive = false;

		if (m_FakeObstacle.Chained) Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);

		m_Spawner.BurglarKilled(this);
		return true;
	}

	public override void OnFakeActionStarted()
	{
		if (IsInvoking("StealAction")) CancelInvoke("StealAction");
		if (IsInvoking("EndIdleAction")) CancelInvoke("EndIdleAction");
		
		if (m_StealItem != null) {
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
		}
		// On a scripted action rather than a random walk, the path and move data are dropped and
		// the burglar walks only to its current field, which stops it.
		if (!m_ActingRandomly) {
			m_path.Clear();
			m_data = null;
			Goto_simple(ParentField);
		}
		m_WasActionStarted = true;
		m_CanSteel = false;
		m_IdleOnArrival = true;
	}

	public override void OnNonPlayerCreatureArrived()
	{
		// Conditions are checked again on arrival; if the item is still dead and unclaimed,
		// StealAction runs 4 to 7 seconds later, otherwise the reservation is released.
		if (m_StealItem.isDead() && !m_StealItem.areAnyCreaturesSent()) {
			setIdle();

			float wait = Random.Range(BURGLAR_MIN_WAIT_FOR_STEAL, BURGLAR_MAX_WAIT_FOR_STEAL);
			Invoke("StealAction", wait);
		}
		else
		{
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
			SwitchToRandomMove();
		}
	}
	
	public override void OnFakeActionFinished()
	{
		base.OnFakeActionFinished();
		
		SaveData save = Singleton<SaveManager>.Instance.ProfileData;
		save.TrophyData.TrophyBurglarCount++;
		
		SocialManager social = Singleton<SocialManager>.Instance;
		// On progressive platforms the count is reported as a percentage: with TrophyForGold at
		// 150, a count of 30 gives 20, and the result is clamped to 0..100.
		if (Singleton<SocialManager>.Instance.IsProgressive) {
			float progress = save.TrophyData.TrophyBurglarCount;
			float maxValue = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBurglars").TrophyForGold;			
			float percent = Mathf.Clamp(progress / maxValue * 100.0f, 0.0f, 100.0f);
			social.ReportAchievement("trophyRealBurglars", percent);
		}
		
		// Trophy tiers unlock on exactly the 1st, 50th and 150th burglar; non-progressive
		// platforms report the achievement only at 150.
		switch(save.TrophyData.TrophyBurglarCount)
		{
		case 1:  save.UnlockTrophy("trophyRealBurglars", 1); break;
		case 50: save.UnlockTrophy("trophyRealBurglars", 2); break;
		case 150:
			if (!Singleton<SocialManager>.Instance.IsProgressive) social.ReportAchievement("trophyRealBurglars", 100.0);
			save.UnlockTrophy("trophyRealBurglars", 3); break;
		}

		Singleton<AudioManager>.Instance.PlayFX("g_anim_security_chase", transform);

		PerformAIAction("escape");
	}

	public void SwitchToIdle() {
		m_ActingRandomly = false;
		setIdle();
	}

	public override void PerformAIAction(string action)
	{
		// UpdateSpeed and getRunAnimationName read the recorded action.
		m_ActingRandomly = false;
		m_CurrentAction = action;

		if (action == "steal")
		{
			ObjectBase nearestResource = FindNearestStealableResource();
			// The item is reserved only if Goto finds a route; without a target or a route the
			// burglar goes back to wandering.
			if(nearestResource != null && Goto(nearestResource, 0))
			{
				m_StealItem = nearestResource;
				m_StealItem.IsBeingStolen = true;
			}
			else
			{
				SwitchToRandomMove();
			}
		}
		else if (action == "goHome")
		{
			GotoHome();
		}
		else if (action == "escape")
		{
			// The steal sound plays only while an item is held; OnFakeActionStarted nulls
			// m_StealItem, so a defeated burglar plays just the run sound.
			if(m_StealItem != null)	Singleton<AudioManager>.Instance.PlayFX("g_burglar_steal", transform);
			Singleton<AudioManager>.Instance.PlayFX("g_worker_run", transform);

			m_FakeObstacle.FakeDead = false;
			// m_CurrentAction is already "escape" at this point, so UpdateSpeed picks the doubled
			// speed.
			UpdateSpeed();
			GotoHome();
		}
		else if (action == "idle")
		{
			setIdle();
			float wait = Random.Range(BURGLAR_MIN_IDLE, BURGLAR_MAX_IDLE);
			Invoke("EndIdleAction", wait);
		}
	}

	void EndIdleAction() {
		SwitchToRandomMove();
	}

	/// <summary>
	/// The item's state may have changed during the wait, so it is checked again. On success it
	/// becomes the carried object, leaves any chain, has makeAlive called on it and clears the
	/// nothing-destroyed trophy flag.
	/// </summary>
	void StealAction()
	{
		m_StealItem.IsBeingStolen = false;

		if (m_StealItem.isDead() && !m_StealItem.areAnyCreaturesSent()) {
			m_carriedObject = m_StealItem;

			if (m_StealItem.Chained) Singleton<ChainManager>.Instance.RemoveFromChainList(m_StealItem);
			if (m_FakeObstacle.Chained) Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);

			m_StealItem.makeAlive();

			GameWorld.Instance.TrophyBurglarsNothingDestroyed = false;
			PerformAIAction("escape");
		}
		else {
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;

			SwitchToRandomMove();
		}

	}
		
	/// <summary>
	/// Scans every tagged object. The first eligible one sets the starting distance, and only a
	/// strictly closer one replaces it, so on a tie the earlier one is kept. Returns null when none
	/// qualifies.
	/// </summary>
	private ObjectBase FindNearestStealableResource()
	{
		GameObject[] go = GameObject.FindGameObjectsWithTag("Stealable");

		float distance = 0;
		ObjectBase nearestResource = null;

		ObjectBase currentResource = null;
		float currentDistance = 0;

		for (int i = 0; i < go.Length; i++)
		{
			currentResource = go[i].GetComponent<ObjectBase>();

			if(currentResource.IsBeingStolen == false && currentResource.isDead() && !currentResource.areAnyCreaturesSent())
			{
				if (nearestResource != null) {
					currentDistance = Vector3.Distance(transform.position, currentResource.transform.position);
					if (currentDistance < distance) {
						nearestResource = currentResource;
						distance = currentDistance;
					}
				}
				else {
					nearestResource = currentResource;
					distance = Vector3.Distance(transform.position, currentResource.transform.position);
				}
			}
		}

		return nearestResource;
	}

	/// <summary>
	/// The current field is announced before base.Step moves on; afterwards actors are notified,
	/// and they can answer through ActorNotifiesBurglar into DoPickpocket.
	/// </summary>
	protected override void Step() {
		
		if (m_ParentField != null) {
			CreatureOnField data = new CreatureOnField();
			data.Creature = this;
			data.Field = m_ParentField;
			
			Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarArrivedOnField, data);
		}
		
		base.Step();
		
		Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarNotifiesActor, this);
	}

	protected virtual void OnActorNotifiesBurglar(CreatureBase creature) {
		DoPickpocket(creature);
	}

	public void DoPickpocket(CreatureBase creature) {
		if (m_WasActionStarted) return;
		if (!m_IsAlive || !m_CanSteel) return;

		if(creature.ParentField == this.ParentField
		   && creature.CanBeStolenFrom
		   && creature.name.StartsWith("worker")
		   && m_CanSteel)
		{
			// The theft is capped at the current score: with 60 points the burglar takes 60, not
			// 100, and the indicator shows -60 in slot 3.
			int gameScore = (int)GameWorld.Instance.ScoreNumber;
			int scoreToSubstract = BURGLAR_STEAL_SCORE;
			
			if (gameScore < scoreToSubstract) scoreToSubstract = gameScore;
			GameWorld.Instance.subtractFromScore(scoreToSubstract);
			int[] res = new int[] { 0, 0, 0, -scoreToSubstract, 0 };
			IngameMenu.Instance.SpawnResourceIndicators(gameObject, BURGLAR_STEAL_RES, res);
			
			//Gold theft trophy
			BURGLAR_STEAL_ON_LEVEL += scoreToSubstract;
			
			// Once the per-level total reaches 5000, every later theft repeats the unlock and the
			// 100% report.
			if (BURGLAR_STEAL_ON_LEVEL >= 5000) {
				Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealSucker", 3);
				Singleton<SocialManager>.Instance.ReportAchievement("trophyRealSucker", 100.0); //100% because it's not incremental
			}
			
			// Both coroutines run on this burglar's MonoBehaviour, so they stop if it is disabled.
			StartCoroutine(creature.Pickpocket());
			StartCoroutine(StartPickpocket());

			//Nelaupytas burglaras
			GameWorld.Instance.TrophyBurglarsNothingDestroyed = false;
		}
	}

	/// <summary>
	/// Blocks further pickpocketing for BURGLAR_PICKPOCKET_COOLDOWN seconds, which is 5.
	/// </summary>
	private IEnumerator StartPickpocket() {
		m_CanSteel = false;

		yield return new WaitForSeconds(BURGLAR_PICKPOCKET_COOLDOWN);

		m_CanSteel = true;
	}

	public override bool CanWalkOn(Field field) {
		return ( !field.IsWater && !field.IsBlockedForNonPlayerCreature );
	}

	void OnLevelFinished() {
		if (IsInvoking("StealAction")) CancelInvoke("StealAction");
		if (IsInvoking("EndIdleAction")) CancelInvoke("EndIdleAction");

		SwitchToIdle();
	}

    /// <summary>
    /// Progress is (elapsed time × m_Speed × WORKER_SPEED_MOD) / segment length; with a product of
    /// 40 and a length of 20, it reaches 0.8 after 0.4 s. On the final segment the step fires at
    /// 0.8, with the burglar snapped to 80% of the way, so it stops short of the segment's end.
    /// </summary>
    protected override void FixedUpdate() {
        if (m_data != null) // move data dar tik siame ejime
        {
            float animationFrame = (Time.time - m_data.StartTime) * (m_Speed * WORKER_SPEED_MOD) / m_data.Length; // laikas paimamas
            if (m_path != null && m_path.Count == 0 && animationFrame >= 0.8f)
            {
                transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 0.8f);
                Step();
            }
            else if (animationFrame >= 1.0f) // jei laikas sueina, baigia judeti ir pereina i nauja judejima
            {
                // pakeicia vieta
                Step();
            }
            else
            {
                transform.position = Vector3.Lerp(m_data.Begin, m_data.End, animationFrame); // ejimas iki laiko pabaigos
            }
        }

        // Ambient sound updates only while the burglar is rendered; the fake obstacle follows it
        // every frame.
        if (m_Renderer != null && m_Renderer.enabled)
        {
            _sfx.Update(transform);
        }

        m_FakeObstacle.updatePosition();
    }

}
