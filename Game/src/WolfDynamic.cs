/*
 * Drives a hostile wandering creature that attacks stands, dazes nearby workers and escapes home
 * once a hunter action finishes. Awake resets state and binds level-finish, stand-respawn and
 * actor-notify events. CheckStand claims a reachable stand in range and walks to a free neighbour;
 * OnArrival then growls and notifies the stand, and FixedUpdate moves the creature along path
 * segments and re-claims a stand whose path has ended elsewhere. Each Step broadcasts the current
 * field and a notification that actors answer through OnActorNotifiesWolf, leading to PreAttack
 * and a timed AttackEvent. Fake-action callbacks interrupt work, update trophy counters and
 * trigger escape, and OnHomeReturn hands the creature back to its spawner.
 */
using System.Linq;
using UnityEngine;

public class WolfDynamic : ObstacleCreature {
	public int WOLF_MAX_DISTANCE			= 75;
	public int WOLF_ATTACK_WORKER_RADIUS	= 30;
	public int WOLF_ATTACK_STAND_RADIUS		= 450;
	public float WOLF_ATTACK_TIME			= 1.2f;
	public float WOLF_DAZE_COOLDOWN			= 4f;
	public float WOLF_DAZE_DURATION			= 2.5f;
	[SerializeField] protected float m_SoundVolume = 0.5f;

	public static float WOLF_MIN_IDLE		= 2f;
	public static float WOLF_MAX_IDLE		= 4f;

	private bool m_IsAlive;
	private bool m_instatnt;
	public bool m_CheckedByAutoHunter;
	protected bool m_IsIdleByHunter;
	/// <summary>
	/// Static and shared by every instance: any escape without m_CheckedByAutoHunter enables stand
	/// attacks for all, and each Awake sets it back to false.
	/// </summary>
	public static bool m_CanAttack;
	private WolfSpawner	m_Spawner;
	private string m_CurrentAction;
	protected bool m_IdleOnArrival;
	private bool m_GettingKilled;
	private CreatureBase m_victim;
	private float m_victimAttackTime;
	private bool m_Attacking;
	/// <summary>
	/// Field beside the claimed stand or plant; OnArrival compares its target with it to decide
	/// whether an attack starts.
	/// </summary>
	protected Field m_AttackedField;
	private Stand m_AttackedStand;
	/// <summary>
	/// Cleared when a hunter action starts; while false, "attack" actions and actor notifications
	/// cause no attack.
	/// </summary>
	private bool m_CanScary;

	[SerializeField] protected string m_AttackSoundName;
	[SerializeField] protected string m_DissapearSoundName;

	#region Interface
	public bool GettingKilled { get { return m_GettingKilled; } set { m_GettingKilled = value;} }
	public bool IsAttacking { get { return m_Attacking; } set { m_Attacking = value;} }
	public bool IsAlive { get { return m_IsAlive; } set { m_IsAlive = value;} }
	public Stand AttackedStand { get { return m_AttackedStand; } set { m_AttackedStand = value;} }
	public string CurrentAction { get { return m_CurrentAction; } protected set { m_CurrentAction = value;} }
	protected override void Awake() {
		base.Awake();

		Offset = new Vector3(0, 15, 0);
		LookAtOffset = 11.25f;
		clearAllVariables();

		m_CanAttack = false;
		m_IsAlive = false;
		IsAtHome = false;
		ChangeVisibility(true);
		m_AttackMode = false;
		m_ActingRandomly = false;
		m_CanScary = true;

		m_FieldStepDepth = 0.15f;

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, param => {
			OnLevelFinished();
		});
		Singleton<EventManager>.Instance.Bind(GameEvent.StandStartRespawn, this, param => {
			CheckStand(param as Stand);
		});
		Singleton<EventManager>.Instance.Bind(GameEvent.ActorNotifiesWolf, this, o => {
			OnActorNotifiesWolf(o as CreatureBase);
		});
	}

	protected virtual void CheckStand(Stand stand) {
		// Gives up when the creature is dead, the stand is already claimed, attacks are disabled,
		// another stand is claimed, or creatures are already sent to either side.
		if (!IsAlive || stand.IsAttacked || m_CanAttack == false) {
			return;
        }

		if (AttackedStand != null && AttackedStand != stand) {
			return;
        }

		if (m_FakeObstacle.areAnyCreaturesSent()) {
			return;
        }

		if (stand.areAnyCreaturesSent()) {
			return;
        }

		// Only stands whose path distance is within WOLF_ATTACK_STAND_RADIUS are claimed.
		if (findPath(stand, true, false) && m_cachedDistanceToTarget <= WOLF_ATTACK_STAND_RADIUS) {

			Field nearbyField = stand.ParentField;

			foreach (Field neighbor in stand.ParentField.Neighbors) {
				if (neighbor.RestrictFor == null) {
					nearbyField = neighbor;
					break;
				}
			}

			m_isGoingHome = false;
			m_ActingRandomly = false;

			AttackedStand = stand;
			m_AttackedField = nearbyField;
			stand.IsAttacked = true;
			Goto(nearbyField);
		}
	}

	public void SetSpawner(WolfSpawner spawner) {
		m_Spawner = spawner;
	}

	protected override void UpdateSpeed() {
		if (AttackedStand != null || CurrentAction == "escape") {
			// A claimed stand or an escape gives 4.5 times the balance speed, truncated to int; 10
			// becomes 45.
			m_Speed = (int)(m_CreatureData.Balance.Speed * 4.5f);
		} else {
			m_Speed = m_CreatureData.Balance.Speed;
		}
	}

	public override string getRunAnimationName(){
		return "Run";
    }

	/// <summary>
	/// Releasing the stand's IsAttacked flag lets other creatures claim it; derived classes extend
	/// this cleanup.
	/// </summary>
	protected virtual void clearAllVariables() {
		CurrentAction = null;
		m_IsIdleByHunter = false;
		m_CheckedByAutoHunter = false;
		if (IsInvoking("StealAction")) {
			CancelInvoke("StealAction");
        }
		if (IsInvoking("EndIdleAction")) {
			CancelInvoke("EndIdleAction");
        }
		m_carriedObject = null;
		m_GettingKilled = false;
		m_IdleOnArrival = false;
		if (AttackedStand != null) {
			AttackedStand.IsAttacked = false;
		}
		AttackedStand = null;
		m_AttackedField = null;
		Busy = false;
		m_CanScary = true;
	}

	public virtual void ResetAttack() {
		m_IsAlive = true;
		m_ActingRandomly = false;
		m_AttackMode = false;
		clearAllVariables();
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
		CurrentAction = null;
		m_ActingRandomly = true;
		m_AttackMode = false;
		// While an idle is queued for the next arrival, random movement is not restarted.
		if (!m_IdleOnArrival) {
			RandomMove(true);
		}
	}
	#endregion

	#region Action
	public override void OnActionFinished(ObjectBase obj) {
		base.OnActionFinished(obj);
		// Restartar ciclo de ações randomicas deste wolf.
		// Restart random actions
		if (m_IsAlive) {
			SwitchToRandomMove();
		}
	}

	public override void OnArrival(Field target) {
		// A queued idle takes priority over a stand attack on the same arrival.
		if (m_IdleOnArrival) {
			m_IdleOnArrival = false;
			SwitchToIdle();
			Busy = true;
		} else if (m_AttackedField == target && AttackedStand != null) {
			m_ParentField = target;
			WolfLookAt(m_AttackedStand);
			m_FakeObstacle.ParentField = target;
			Busy = true;
			setAnimation("General", "Growl");
			AttackedStand.OnCreatureArrived(this);
			Singleton<AudioManager>.Instance.PlayFX(m_AttackSoundName, transform, m_SoundVolume);
		}

		CreatureOnField creature = new CreatureOnField();
		creature.Creature = this;
		creature.Field = target;
		base.OnArrival(target);
	}

	protected override bool OnHomeReturn() {
		// Home return ends this life; SetSpawner must have been called before, since m_Spawner is
		// used without a check.
		m_FakeObstacle.FakeDead = false;
		m_IsAlive = false;
		if (m_FakeObstacle.Chained) {
			Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
		}
		m_Spawner.WolfKilled(this);
		return true;
    }

	public override void OnFakeActionStarted() {
		if (!IsAlive) {
			return;
        }

		if (IsInvoking("StealAction")) {
			CancelInvoke("StealAction");
        }

		if (IsInvoking("EndIdleAction")) {
			CancelInvoke("EndIdleAction");
        }

		if (IsInvoking("AttackAnimEvent")) {
			CancelInvoke("AttackAnimEvent");
        }

		// PostDestroy only exists on the plant-attacking subclass; cancelling it here also stops
		// that subclass's pending destruction.
		if (IsInvoking("PostDestroy")) { // wolf animal frenzy
			CancelInvoke("PostDestroy");
        }

		// FIXED some scenario problem, wolf locked in one position
		if (m_AttackedStand != null && m_AttackedField != null) {
			// Within 70 units of the claimed stand, a hunter action is ignored and the attack
			// continues.
			if (Vector3.Distance (AttackedStand.transform.position, transform.position) < 70) {
				return;
			}
		}

		m_IsIdleByHunter = true;
		m_GettingKilled = true;

		// Unless wandering or attacking, the path is dropped and the creature re-targets its own
		// field; m_IdleOnArrival makes the next OnArrival switch it to idle.
		if (!m_ActingRandomly && m_CurrentAction != "attack") {
			m_path.Clear();
			m_data = null;
			Goto_simple(ParentField);
		}
		m_CanScary = false;
		m_IdleOnArrival = true;
	}

	public override void OnNonPlayerCreatureArrived() {}

	public override void OnFakeActionFinished() {
		base.OnFakeActionFinished();
		if (m_AttackedStand != null) {
			// The hunted-off stand restarts spawning and is released before the escape.
			m_AttackedStand.restartSpawn();
			m_AttackedStand.IsAttacked = false;
			m_AttackedStand = null;
			m_AttackedField = null;
		}

		// Names are matched case-insensitively; tiers unlock only when the count equals exactly 1,
		// 50 or 150.
		if (name.ToLower().Contains("wolf") || name.ToLower().Contains("scorp")) {
			SaveData savedGame = Singleton<SaveManager>.Instance.ProfileData;
			savedGame.TrophyData.TrophyAnimalCount++;
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1, true);
			switch (savedGame.TrophyData.TrophyAnimalCount) {
				case 1: savedGame.UnlockTrophy("trophyRealAnimals", 1); break;
				case 50: savedGame.UnlockTrophy("trophyRealAnimals", 2); break;
				case 150: savedGame.UnlockTrophy("trophyRealAnimals", 3); break;
			}
		} else if (name.ToLower().Contains("burglar")) {
			SaveData savedGame = Singleton<SaveManager>.Instance.ProfileData;
			savedGame.TrophyData.TrophyBurglarCount++;
			SocialManager social = Singleton<SocialManager>.Instance;

			if (Singleton<SocialManager>.Instance.IsProgressive) {
				float currentScore = savedGame.TrophyData.TrophyBurglarCount;
				float maxScore = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBurglars").TrophyForGold;
				// With progressive achievements, 30 burglars against a gold threshold of 150
				// reports 20 percent.
				float percentage = Mathf.Clamp((currentScore / maxScore) * 100, 0, 100);
				social.ReportAchievement("trophyRealBurglars", percentage, true);
			}

			switch(savedGame.TrophyData.TrophyBurglarCount){
			  case 1:	  savedGame.UnlockTrophy ("trophyRealBurglars", 1);	break;
			  case 50:	  savedGame.UnlockTrophy ("trophyRealBurglars", 2);	break;
			  case 150:
				// Non-progressive platforms get a single 100 percent report when the third tier is
				// reached.
				if (!Singleton<SocialManager>.Instance.IsProgressive) {
					social.ReportAchievement ("trophyRealBurglars", 100, true);
				}
				savedGame.UnlockTrophy ("trophyRealBurglars", 3);
				break;
			}
			Singleton<AudioManager>.Instance.PlayFX("g_anim_security_chase", transform, 1f);
		}
		PerformAIAction("escape");
	}


	public void SwitchToIdle() {
		m_ActingRandomly = false;
		setIdle();
	}

	public override void OnCreatureArrivedOnPath(Field field) {
		CreatureOnField creature = new CreatureOnField();
		creature.Creature = this;
		creature.Field = field;
		base.OnCreatureArrivedOnPath(field);
		Singleton<EventManager>.Instance.Trigger(GameEvent.WolfArrivedOnField, creature);
	}

	public override void PerformAIAction(string action) {
		m_ActingRandomly = false;
		CurrentAction = action;

		if (action == "attackStand" && AttackedStand != null) {
			m_ActingRandomly = false;
			m_AttackMode = true;
			WolfLookAt(AttackedStand);
			Singleton<AudioManager>.Instance.PlayFX(m_AttackSoundName, transform, m_SoundVolume);
			setAnimation("General", "Growl");
		} else {
			// Any action other than "attackStand" is ignored while a stand is claimed.
			if (AttackedStand != null) {
				return;
			}

			if (action == "goHome") {
				GotoHome();
			} else if (action == "escape") {
				Singleton<AudioManager>.Instance.PlayFX(m_DissapearSoundName, transform, m_SoundVolume);
				m_FakeObstacle.FakeDead = false;
				if(!m_CheckedByAutoHunter){
					m_CanAttack = true;
				}
				UpdateSpeed();
				GotoHome();
			} else if (action == "idle") {
				setIdle();
				float idleTime = Random.Range(WOLF_MIN_IDLE, WOLF_MAX_IDLE);
				Invoke("EndIdleAction", idleTime);
			} else if (action == "attack") {
				// A hunter action in progress blocks the attack.
				if (m_CanScary == false) {
					return;
                }

				m_data = null;
				m_ActingRandomly = false;
				m_AttackMode = true;
				CancelInvoke("AttackEvent");

				setAnimation("General", "Growl");
				Singleton<AudioManager>.Instance.PlayFX(m_AttackSoundName, transform, m_SoundVolume);

				SaveData savedGame = Singleton<SaveManager>.Instance.ProfileData;
				savedGame.TrophyData.TrophyWolfCount++;
				// Every attack from the twentieth on unlocks tier 3 again and reports 100 percent.
				if (savedGame.TrophyData.TrophyWolfCount >= 20){
					savedGame.UnlockTrophy("trophyRealWolfes",3);
					Singleton<SocialManager>.Instance.ReportAchievement ("trophyRealWolfes", 100, true);
				}

				// After WOLF_ATTACK_TIME the creature goes back to wandering unless an idle is
				// queued.
				Invoke("AttackAnimEvent", WOLF_ATTACK_TIME);
			}
		}
	}

	protected void AttackAnimEvent() {
		if (!m_IdleOnArrival) {
			SwitchToRandomMove();
		}
	}

	private void EndIdleAction() {
		SwitchToRandomMove();
	}

	protected override void Step() {
		if (m_ParentField != null) {
			CreatureOnField creature = new CreatureOnField();
			creature.Creature = this;
			creature.Field = m_ParentField;
			Singleton<EventManager>.Instance.Trigger(GameEvent.WolfArrivedOnField, creature);
		}
		base.Step();
		Singleton<EventManager>.Instance.Trigger(GameEvent.WolfNotifiesActor, this);
	}

	protected virtual void OnActorNotifiesWolf(CreatureBase creature) {
		// No reaction when dead, being hunted, already attacking, escaping, holding a stand, or
		// when the actor cannot be dazed or is working.
		if (m_IsAlive == false || m_GettingKilled || !creature.CanBeDazed || m_AttackMode || creature.WorkInProgress || m_CurrentAction == "escape" || AttackedStand != null) {
			return;
		}

		// Reacts only to actors on the current or previous field or a neighbour of either, and not
		// to one targeting this creature's fake obstacle.
		if (creature.ParentField == ParentField || creature.ParentField == PreviousField || ParentField.Neighbors.Contains(creature.ParentField) || (PreviousField != null && PreviousField.Neighbors.Contains(creature.ParentField))) {
			if (creature.TargetObj != m_FakeObstacle) {
				if (m_CanScary == false) {
					return;
				}

				PreAttack(creature);
			}
		}
	}


	public void PreAttack(CreatureBase victim) {
		float distance = Vector2.Distance (victim.transform.position, transform.position);
		// Outside the radius the hit is delayed by travel time; with radius 30, a distance of 80
		// and victim speed 20, (80 - 20) / 20 gives 3 s.
		if (distance > WOLF_ATTACK_WORKER_RADIUS) {
			distance -= (WOLF_ATTACK_WORKER_RADIUS-10); // -10 pra dar uma margem positiva
			float estimatedSeconds = distance / (float) victim.GetSpeed ();

			// A pending attack is only replaced by a victim expected sooner than the stored time.
			if (m_victimAttackTime != 0) {
				if (estimatedSeconds < m_victimAttackTime) {
					WolfLookAt(victim);
					m_victim = victim;
					m_instatnt = false;
					m_victimAttackTime = estimatedSeconds;
					CancelInvoke("AttackEvent");
					Invoke ("AttackEvent", estimatedSeconds);
				}
			} else {
				WolfLookAt(victim);
				m_victim = victim;
				m_instatnt = false;
				m_victimAttackTime = estimatedSeconds;
				Invoke ("AttackEvent", estimatedSeconds);
			}
		} else {
			m_victim = victim;
			m_instatnt = true;
			WolfLookAt(victim);
			AttackEvent();
		}
	}

	private void AttackEvent() {
		// Delayed attacks re-check the distance, and a victim who has left the radius is dropped.
		if (!m_instatnt) {
			float actualDistance = Vector2.Distance (m_victim.transform.position, transform.position);
			if (actualDistance >  WOLF_ATTACK_WORKER_RADIUS) {
				PostAttack();
				SwitchToRandomMove();
				return;
			}
		}

		// Dazing needs the creature not already in attack mode and the victim still dazeable and
		// idle.
		if (!m_AttackMode && m_victim.CanBeDazed && !m_victim.WorkInProgress) {
			CancelInvoke("AttackEvent");
			PerformAIAction ("attack");
			StartCoroutine(m_victim.Daze(this));
		} else {
			SwitchToRandomMove();
		}
	}

	private void PostAttack() {
		CancelInvoke("AttackEvent");
		m_victim = null;
	}
	#endregion

	#region "utils"
	protected void WolfLookAt(StateBehaviour victim) {
		// A forced work direction from the victim sets Direction from its compass string, with
		// unknown strings leaving it unchanged; otherwise it looks at a point 10 units below the
		// victim.
		if (victim is ObjectBase && (victim as ObjectBase).m_ForceWorkDir != string.Empty) {
			ObjectBase ob = victim as ObjectBase;
			switch(ob.m_ForceWorkDir) {
				case "N":
					m_CreatureData.Direction = 0;
					break;
				case "NE":
					m_CreatureData.Direction = 2;
					break;
				case "E":
					m_CreatureData.Direction = 4;
					break;
				case "SE":
					m_CreatureData.Direction = 6;
					break;
				case "S":
					m_CreatureData.Direction = 8;
					break;
				case "SW":
					m_CreatureData.Direction = 10;
					break;
				case "W":
					m_CreatureData.Direction = 12;
					break;
				case "NW":
					m_CreatureData.Direction = 14;
					break;
				default:
					break;
			}
		} else {
			LookAt(victim.transform.position - new Vector3(0,10,0));
		}
	}

	public override bool CanWalkOn(Field field) {
		bool spawner = false;
		foreach (ObjectBase obj in field.AssignedObjects) {
			// Fields holding any of these building types are blocked, in addition to water, air
			// and fields blocked for non-player creatures.
			if (obj is Creaturestand || obj is Stand || obj is Van || obj is Pump || obj is Glidershack || obj is Boatshack) {
				spawner = true;
			}
		}

		return (!field.IsWater && !field.IsAir && !spawner && !field.IsBlockedForNonPlayerCreature);
	}
	#endregion

	private void OnLevelFinished() {
		if (IsInvoking("StealAction")) {
			CancelInvoke("StealAction");
        }

		if (IsInvoking("EndIdleAction")) {
			CancelInvoke("EndIdleAction");
        }

		// Only active objects drop their target and path and switch to idle.
		if (gameObject.activeInHierarchy) {
			m_TargetField = null;
			m_path = null;
		}

		if (gameObject.activeInHierarchy) {
			SwitchToIdle();
		}
	}

	protected override void FixedUpdate() {
		UpdateSpeed();
		// A path that ended off the attack field releases the stand and re-runs CheckStand, which
		// re-claims it and walks again if still valid.
		if (m_data == null && AttackedStand != null && m_ParentField != m_AttackedField && CurrentAction != "escape") {
			AttackedStand.IsAttacked = false;
			CheckStand(AttackedStand);
		}
		if (m_data != null) {
			// Progress is the travelled fraction of the segment; e.g. if elapsed × speed ×
			// WORKER_SPEED_MOD equals 48 on a 60-long segment, progress is 0.8.
			float progress = (Time.time - m_data.StartTime) * m_Speed * WORKER_SPEED_MOD / m_data.Length;

			// On the last segment the creature snaps to 80 percent and steps there, so it stops
			// short of the final field's centre.
			if (m_path != null && m_path.Count == 0 && progress >= 0.8f) {
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 0.8f);
				Step();
			} else if (progress >= 1) {
				Step();
			} else {
				transform.position = Vector3.Lerp(m_data.Begin, m_data.End, progress);
			}
		}

		if (m_Renderer != null && m_Renderer.enabled)
			_sfx.Update(transform);

		// Keeps the fake obstacle in step with the creature's position every physics tick.
		m_FakeObstacle.updatePosition();
	}
}
