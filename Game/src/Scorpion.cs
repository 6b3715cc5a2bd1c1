/*
 * A creature that stays near its starting field and dazes actors that come close. Each Step it
 * triggers ScorpionNotifiesActor; the handler bound to ActorNotifiesScorpion checks that the
 * scorpion is free and that the actor is on its current or previous field. PreAttack then either
 * attacks at once or schedules AttackEvent for when the victim should be in range. An attack plays
 * the bite, starts the victim's Daze coroutine, and returns to random movement after
 * SCORPION_ATTACK_TIME. Starting a fake action cancels pending attacks and marks the scorpion as
 * getting killed; finishing it hides the scorpion and counts a trophy.
 */
using UnityEngine;

public class Scorpion : ObstacleCreature {

	private bool m_IsAlive;
	private bool m_GettingKilled;
	
	private bool m_Attacking;

	/// <summary>
	/// Measured from the starting field, not the current position, in IsTargetInRange.
	/// </summary>
	public int SCORPION_MAX_DISTANCE = 75;
	public int SCORPION_ATTACK_RADIUS = 30;
	public float SCORPION_ATTACK_TIME = 1f;
	public float SCORPION_DAZE_COOLDOWN = 5f;
	public float SCORPION_DAZE_DURATION = 2.5f;
	private CreatureBase m_victim;
	private bool m_instatnt;
	private float m_victimAttackTime;

	private Field m_StartingField;

	public bool IsAlive {
		get {
			return m_IsAlive;
		}
		set {
			m_IsAlive = value;
		}
	}
	public bool GettingKilled {
		get {
			return m_GettingKilled;
		}
		set { m_GettingKilled = value; }
	}
	public bool IsAttacking {
		get {
			return m_Attacking;
		}
		set {
			m_Attacking = value;
		}
	}
	public ObstacleCreatureFake FakeObstacle {
		get {
			return m_FakeObstacle;
		}
		set {
			m_FakeObstacle = value;
		}
	}
	protected override void Awake () {
		base.Awake();
		m_IsAlive = true;
		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.clearFieldLock();
		m_ParentField = Field.FindNearest(this);
		// Kept apart from ParentField, which changes as the scorpion moves; UniqueID and
		// IsTargetInRange both read it.
		m_StartingField = m_ParentField;
		IsAtHome = false;
		ChangeVisibility(true);
		m_AttackMode = false;
		m_ActingRandomly = true;

		_sfx.SFX = "g_scorpion";
		_sfx.Interval = new Vector2(15.0f, 30.0f);

		Singleton<EventManager>.Instance.Bind(GameEvent.ActorNotifiesScorpion, this, param => { this.OnActorNotifiesScorpion(param as CreatureBase); return; });
	}

	void Start() {
		setAnimation("General","Idle",1f,Random.value,true);
		SwitchToRandomMove();
	}

	public override string UniqueID {
		get {
			// Scorpions with a home get no id; otherwise the id uses the starting field's
			// coordinates, so it stays the same wherever the scorpion has wandered.
			if(m_Home != null) return null;
			return string.Format("{0}_{1}_{2}_creature", name, m_StartingField.transform.position.x, m_StartingField.transform.position.y);
		}
	}
	
	protected override void Step() {
		base.Step();
		Singleton<EventManager>.Instance.Trigger(GameEvent.ScorpionNotifiesActor, this);
	}

	public override void StateContextNotFound() {
		if(m_Home != null) return;
		killYourself();
	}

	protected override void UpdateSpeed() {
		m_Speed = m_CreatureData.Balance.Speed;
	}

	/// <summary>
	/// Only "attack" is handled. Cancelling AttackEvent first keeps a scheduled attack from firing
	/// again, and AttackAnimEvent returns to random movement after SCORPION_ATTACK_TIME.
	/// </summary>
	public override void PerformAIAction(string action) {
		if(action == "attack") {
			m_data = null;
			m_ActingRandomly = false;
			m_AttackMode = true;
			GettingKilled = false;
			CancelInvoke("AttackEvent");
			setAnimation("General","Attack",1f,0f,true);
			Singleton<AudioManager>.Instance.PlayFX("g_scorpion_bite",transform,1f);
			Invoke("AttackAnimEvent",SCORPION_ATTACK_TIME);
		}
	}
	
	protected void AttackAnimEvent() {
		SwitchToRandomMove();
	}
	
	public void SwitchToIdle() {
		m_ActingRandomly = false;
		m_AttackMode = false;
		setIdle();
	}
	
	protected void SwitchToRandomMove() {
		m_AttackMode = false;
		m_victimAttackTime = 0f;
		CurrentActionObject = null;
		m_ActingRandomly = true;
		// A scorpion marked GettingKilled idles instead of wandering.
		if(GettingKilled) {
			SwitchToIdle();
		} else {
			RandomMove(false);
		}
	}
	public override void OnArrival(Field target) {
		base.OnArrival(target);

		// An arrival that was not part of random movement ends in idle.
		if(!m_ActingRandomly) {
			SwitchToIdle();
		}
	}
	public override void OnFakeActionStarted()
	{
		TimeToDie();
	}

	public override void OnFakeCreatureArrived(float workTime = 0f)
	{
	}
	
	public override void OnFakeActionFinished()
	{
		Utils.SetVisible(gameObject, false);
		base.OnFakeActionFinished();
		SwitchToDeath(0f);
	}

	public override bool IsTargetInRange (Field target) {
		//scorpion has a range not grid related
		float distance = Vector2.Distance(target.transform.position, m_StartingField.transform.position);
		if(distance > SCORPION_MAX_DISTANCE) {
			return false;
		} 
		return true;
	}

	public void SwitchToDeath(float workTime) {
		SaveData pd = Singleton<SaveManager>.Instance.ProfileData;
		// The shared animal counter unlocks trophy levels only when it lands exactly on 1, 50 or
		// 150; every death still reports achievement progress.
		pd.TrophyData.TrophyAnimalCount++;
		Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1);
		switch (pd.TrophyData.TrophyAnimalCount)
		{
			case 1: 
				pd.UnlockTrophy("trophyRealAnimals", 1); 
				break;
			case 50: pd.UnlockTrophy("trophyRealAnimals", 2); break;
			case 150: pd.UnlockTrophy("trophyRealAnimals", 3); break;
		}
		Singleton<AudioManager>.Instance.PlayFX("g_scorpion_disappear",transform,1f);
	}

	protected override void killYourself() {
		m_IsAlive = false;
		base.killYourself();
	}

	private void OnActorNotifiesScorpion(CreatureBase creature) {
		// The notification is ignored while the scorpion is dead, being killed or already
		// attacking, or when the actor can't be dazed or is busy working.
		if(!m_IsAlive || m_GettingKilled || !creature.CanBeDazed || m_AttackMode || creature.WorkInProgress) {
			return;
		}

		// Only actors on the current or previous field count, and not those whose target is this
		// scorpion's own fake obstacle.
		if (creature.ParentField == ParentField || creature.ParentField == PreviousField){
			if(creature.TargetObj != m_FakeObstacle) {
				PreAttack(creature);
			}
		}
	}
	public void PreAttack(CreatureBase victim) {
		float distance = Vector2.Distance(victim.transform.position, transform.position);
		if(distance > SCORPION_ATTACK_RADIUS) {
			//Move to in range because time
			distance-= SCORPION_ATTACK_RADIUS - 10;
			float trevelTime = distance/victim.GetSpeed();
			// Zero means no attack is pending; a pending one is replaced only if this victim would
			// arrive sooner.
			if(m_victimAttackTime != 0) {
				if(m_victimAttackTime > trevelTime) {
					ScorpionLookAt(victim);
					m_victim = victim;
					m_instatnt = false;
					m_victimAttackTime = trevelTime;
					CancelInvoke("AttackEvent");
					Invoke("AttackEvent", trevelTime);
				}
			} else {
				ScorpionLookAt(victim);
				m_victim = victim;
				m_instatnt = false;
				m_victimAttackTime = trevelTime;
				Invoke("AttackEvent", trevelTime);
			}
		} else {
			// Within the radius the attack runs now and skips the distance recheck in AttackEvent.
			m_victim = victim;
			m_instatnt = true;
			ScorpionLookAt(victim);
			AttackEvent();
		}
	}
	
	private void AttackEvent() {
		// A delayed attack rechecks the distance and gives up and wanders if the victim is still
		// beyond the radius.
		if(!m_instatnt) {
			float distance = Vector2.Distance(m_victim.transform.position, transform.position);
			if(distance > SCORPION_ATTACK_RADIUS) {
				PostAttack();
				SwitchToRandomMove();
				return;
			}
		}
		
		// The victim's state is checked again because it may have changed during the delay.
		if(!m_AttackMode && m_victim.CanBeDazed && !m_victim.WorkInProgress) {
			CancelInvoke("AttackEvent");
			PerformAIAction("attack");
			StartCoroutine(m_victim.Daze(this));	
		} else {
			SwitchToRandomMove();
		}
	}

	private void PostAttack() {
		CancelInvoke("AttackEvent");
		m_victim = null;
	}
	
	private void ScorpionLookAt(CreatureBase victim) {
		LookAt(victim.transform.position - new Vector3(0,10,0));
	}

	private void TimeToDie() {
		// Both pending invokes are cancelled so neither an attack nor a return to random movement
		// runs after the kill has started.
		if (IsInvoking("AttackEvent")) {
			CancelInvoke("AttackEvent");
		}
		if (IsInvoking("AttackAnimEvent")) {
			CancelInvoke("AttackAnimEvent");
		}

		m_ActingRandomly = false;
		SwitchToIdle();
		GettingKilled = true;
		m_data = null;
		m_path = null;
	}

	private void OnBonusFastRun() {
		if (IsInvoking("AttackEvent")) {
			CancelInvoke("AttackEvent");
			AttackEvent();
		}
	}
}
