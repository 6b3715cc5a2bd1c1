/*
 * Makes a wolf-type creature hunt and destroy plants instead of stands. Awake caches the scene's
 * plants and rebinds events so that each plant attack started by a frenzy wolf re-runs
 * CheckPlants. After ResetAttack, each creature escape also re-runs it. CheckPlants claims the
 * nearest reachable free plant and walks to a free neighbouring field. On arrival, OnArrival
 * growls, broadcasts the attack and schedules PostDestroy after a fixed or stacked delay;
 * PostDestroy damages the plant and searches again. A hunter action cancels the pending
 * PostDestroy and releases the plant, unless m_IdleOnPlantAttack is off, in which case the wolf
 * may idle once the destruction finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class WolfAnimalFrenzy : WolfDynamic {
	/// <summary>
	/// When false, a hunter action that comes while PostDestroy is pending does not interrupt it;
	/// it only sets IdleOnPostDestroy.
	/// </summary>
	[SerializeField] private bool m_IdleOnPlantAttack = true;
	[SerializeField] private Object m_DestroyEffectPrefab;
	/// <summary>
	/// Filled once in Awake, so plants created later are never considered by CheckPlants.
	/// </summary>
	private List< Plant > m_AllPlants;
	private Plant m_AttackedPlant;
	public Field m_StartTargetField;
	/// <summary>
	/// When true, the remaining destruction time lives on the plant and is drained in FixedUpdate,
	/// so an interrupted attack resumes from what is left instead of restarting.
	/// </summary>
	[SerializeField] private bool m_StackDMG;
	[SerializeField] private string m_DissapearSound;
	[SerializeField] private string m_PlantAttackSound;
	/// <summary>
	/// Set by OnFakeActionStarted while PostDestroy is pending, consumed in PostDestroy and reset
	/// by clearAllVariables.
	/// </summary>
	private bool IdleOnPostDestroy;
	/// <summary>
	/// Default PostDestroy delay in seconds, and the refill value for a stacked plant whose time
	/// has run out.
	/// </summary>
	private static float WOLF_DESTROY_TIME = 4f;

	#region Interface
	public Plant AttackedPlant {
		get { return m_AttackedPlant;}
		set { m_AttackedPlant = value;}
	}

	protected override void Awake() {
		base.Awake();

		m_AllPlants = new List<Plant>(FindObjectsOfType<Plant>());

		// Stand respawns are ignored by this variant (CheckStand is also empty); instead every
		// plant attack broadcast makes this wolf look for a target of its own.
		Singleton<EventManager>.Instance.Unbind(GameEvent.StandStartRespawn, this);
		Singleton<EventManager>.Instance.Bind(GameEvent.AnimalFrenzyPlantStartDestroyed, this, param => {
			CheckPlants();
		});
	}

	protected override void CheckStand(Stand stand) {}

	private void CheckPlants() {
		// Each guard ends the search: hunter idle, still heading to the start field, already
		// holding a plant, escaping, dead, level over, or inactive.
		if (m_IsIdleByHunter) {
			return;
		}

		// While the wolf is still on its way to the start field the search is deferred; OnArrival
		// on that field calls CheckPlants.
		if (m_TargetField == m_StartTargetField) {
			return;
		}

		if (AttackedPlant != null) {
			return;
		}

		if (CurrentAction == "escape") {
			return;
        }

		if (!IsAlive) {
			return;
        }

        if (GameWorld.Instance.IsLevelFinished) {
            return;
        }

		if (!gameObject.activeInHierarchy) {
			return;
        }

		// The last plant whose path distance is <= the running minimum wins, so ties go to the
		// later plant; e.g. distances 30, 20, 20 select the third one.
		float minDistance = float.MaxValue;
		foreach (Plant plant in m_AllPlants) {
			if (plant.IsDamageable() && plant.IsAttacked == false && findPath(plant, true, false) && m_cachedDistanceToTarget <= minDistance) {
				AttackedPlant = plant;
				minDistance = m_cachedDistanceToTarget;
			}
		}

		if (AttackedPlant != null) {
			Field nearbyField = AttackedPlant.ParentField;

			// The first neighbour with no RestrictFor is used, or the plant's own field if all
			// neighbours are restricted.
			foreach (Field neighbor in AttackedPlant.ParentField.Neighbors) {
				if (neighbor.RestrictFor == null) {
					nearbyField = neighbor;
					break;
				}
			}

			m_isGoingHome = false;
			m_ActingRandomly = false;

			m_AttackedField = nearbyField;
			// Marking the plant here keeps other frenzy wolves from choosing it while this one is
			// still walking.
			AttackedPlant.IsAttacked = true;

			// When the wolf already stands on the target field, OnArrival is called directly
			// instead of Goto.
			if (ParentField == nearbyField) {
				OnArrival(nearbyField);
			} else {
				Goto(nearbyField);
			}
		} else {
			// No free reachable plant: fall back to base random wandering.
			SwitchToRandomMove();
		}
	}

	public override string getRunAnimationName() {
		if (CurrentAction == "escape") {
			return "Escape";
        }
		return "Run";
    }

	public override void ResetAttack() {
		// Unlike the base ResetAttack, this also listens for escapes and heads first to
		// m_StartTargetField when one is set.
		IsAlive = true;
		m_ActingRandomly = false;
		m_AttackMode = false;
		clearAllVariables();
		Singleton<EventManager>.Instance.Bind(GameEvent.AnimalFrenzyCreatureEscaped, this, param => {
			CheckPlants();
		});
		UpdateSpeed();

		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.resetCreatureCounters();

		if (m_StartTargetField != null) {
			Goto(m_StartTargetField);
		} else {
			CheckPlants();
		}
	}

	public override void OnFakeActionStarted() {
		// Keeps the pending destruction running and defers the idle to PostDestroy.
		if (!m_IdleOnPlantAttack && IsInvoking("PostDestroy")) {
			IdleOnPostDestroy = true;
			return;
		}

		ClearVariablesPostDestroy();
		base.OnFakeActionStarted();

		if (IsInvoking("PostDestroy")) {
			CancelInvoke("PostDestroy");
        }
		m_AttackedField = null;

		// ClearVariablesPostDestroy has already set AttackedPlant to null, so this release does
		// nothing in practice.
		if (AttackedPlant != null) {
			AttackedPlant.IsAttacked = false;
			AttackedPlant.StopParticlesAnimalFrenzy();
		}
	}

	/// <summary>
	/// Same cleanup as clearAllVariables but calls the base version directly and leaves
	/// IdleOnPostDestroy untouched.
	/// </summary>
	private void ClearVariablesPostDestroy() {
		base.clearAllVariables();
		_sfx.Enabled = false;
		if (IsInvoking("PostDestroy")) {
			CancelInvoke("PostDestroy");
        }
		if (AttackedPlant != null) {
			AttackedPlant.IsAttacked = false;
			AttackedPlant.StopParticlesAnimalFrenzy();
		}
		AttackedPlant = null;
	}

	protected override void clearAllVariables()	{
		_sfx.Enabled = false;
		base.clearAllVariables();
		if (IsInvoking("PostDestroy")) {
			CancelInvoke("PostDestroy");
        }
		if (AttackedPlant != null) {
			AttackedPlant.IsAttacked = false;
			AttackedPlant.StopParticlesAnimalFrenzy();
		}
		AttackedPlant = null;
		IdleOnPostDestroy = false;
	}

	public override void OnArrival(Field target) {
		base.OnArrival(target);

		// Reaching the start field begins the plant search; reaching the claimed neighbour field
		// starts the attack, and Busy keeps it from starting twice.
		if (target == m_StartTargetField) {
			CheckPlants();
		} else if (m_AttackedField == target && AttackedPlant != null && Busy==false) {
			m_ParentField = target;
			WolfLookAt(m_AttackedPlant);
			m_FakeObstacle.ParentField = target;
			Busy = true;
			setAnimation("General", "Growl");
			if (!string.IsNullOrEmpty(m_PlantAttackSound)) {
				_sfx.SFX = m_PlantAttackSound;
				_sfx.Interval = new Vector2(1, 1);
				_sfx.Enabled = true;
			}

			AttackedPlant.IsAttacked = true;

			AttackedPlant.BeforeDamageMe();
			AttackedPlant.StartParticlesAnimalFrenzy();
			// Other frenzy wolves react to this broadcast by running CheckPlants.
			Singleton<EventManager>.Instance.Trigger(GameEvent.AnimalFrenzyPlantStartDestroyed, null);

			if (m_StackDMG) {
				// A plant left with 1.5 s from an interrupted attack is finished in 1.5 s; one at
				// 0 or below is refilled to 4 s.
				if (AttackedPlant.m_TimeLeftToDestroy <= 0) {
					AttackedPlant.m_TimeLeftToDestroy = WOLF_DESTROY_TIME;
				}
				Invoke("PostDestroy", AttackedPlant.m_TimeLeftToDestroy);
			} else {
				Invoke("PostDestroy", WOLF_DESTROY_TIME);
			}
		}
	}

	private void PostDestroy() {
		// The local copy keeps a reference to the plant for the effect, sound and damage calls.
		ObjectBase plant = AttackedPlant;
		plant.IsAttacked = false;
		GameObject frenzyEffect = Instantiate(m_DestroyEffectPrefab, plant.transform.position, Quaternion.identity) as GameObject;
		StartCoroutine(Utils.PlayEffect(frenzyEffect.GetComponent<ParticleSystem>(),false));
		Singleton<AudioManager>.Instance.PlayFX("g_vandal_destroy", plant.transform);
		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectDestroyed, plant);

		plant.DamageMe();
		AttackedPlant.StopParticlesAnimalFrenzy();

		AttackedPlant.IsAttacked = false;
		AttackedPlant = null;

		if (IdleOnPostDestroy && plant.FrameAssist.Frame==0) { // no inicio do efeito - evitar bugs
			// Otherwise the wolf clears its state and immediately looks for the next plant.
			setIdle();
			IdleOnPostDestroy = false;
		} else {
			ClearVariablesPostDestroy();
			CheckPlants();
		}
	}

	protected override void FixedUpdate () {
		base.FixedUpdate();
		if (IsInvoking("PostDestroy") && m_StackDMG && AttackedPlant != null) {
			// Drains only while a stacked destruction is pending, so the plant keeps the remainder
			// if the attack is cancelled.
			AttackedPlant.m_TimeLeftToDestroy -= Time.deltaTime;
		}
	}

	protected override void UpdateSpeed() {
		if (CurrentAction == "escape") {
			// Escape runs at four times the balance speed, truncated to int; a balance speed of 12
			// gives 48.
			m_Speed = (int)(m_CreatureData.Balance.Speed * 4f);
		} else {
			m_Speed = m_CreatureData.Balance.Speed;
		}
	}
	#endregion

	#region Event Handling
	protected override void OnLevelFinished() {
		base.OnLevelFinished();
		// Stops a scheduled destruction from firing after the level has ended.
		if (IsInvoking("PostDestroy")) {
			CancelInvoke("PostDestroy");
        }
    }
	#endregion

	#region Action
	public override void PerformAIAction(string action) {
		m_ActingRandomly = false;
		CurrentAction = action;

		if (action == "attackPlant" && AttackedStand != null) {
			m_ActingRandomly = false;
			m_AttackMode = true;
			WolfLookAt(AttackedPlant);
			if (!string.IsNullOrEmpty(m_PlantAttackSound)) {
				_sfx.SFX = m_PlantAttackSound;
				_sfx.Interval = new Vector2(1,1);
				_sfx.Enabled = true;
			}
			setAnimation("General", "Growl");
		} else if (action == "escape") {
			// Escaping plays the disappear sound, and scorpions also fade out over half a second.
			Singleton<AudioManager>.Instance.PlayFX(m_DissapearSound, transform, m_SoundVolume);
			if(m_CreatureData.name.ToLower().Contains("scorpion")) {
				gameObject.LeanFadeTo(0, 0.5f);
			}
			m_FakeObstacle.FakeDead = false;
			// Unless an auto hunter checked this wolf, escaping enables stand attacks for every
			// instance through the shared static.
			if(!m_CheckedByAutoHunter){
				WolfDynamic.m_CanAttack = true;
			}
			UpdateSpeed();
			// Frenzy wolves that have gone through ResetAttack react to this by rerunning
			// CheckPlants.
			Singleton<EventManager>.Instance.Trigger(GameEvent.AnimalFrenzyCreatureEscaped, null);
			GotoHome();
		} else if (action == "idle") {
			setIdle();
			float idleTime = Random.Range(WOLF_MIN_IDLE, WOLF_MAX_IDLE);
			Invoke("EndIdleAction", idleTime);
		} else if (action == "goHome") {
			GotoHome();
		}
	}

	public override void OnFakeCreatureArrived(float workTime=0) {
		// With m_IdleOnPlantAttack off, a fake creature arriving during a plant attack cancels it
		// and releases the plant.
		if (!m_IdleOnPlantAttack && AttackedPlant != null) {
			ClearVariablesPostDestroy();
			base.OnFakeActionStarted();

			if (IsInvoking("PostDestroy")) {
				CancelInvoke("PostDestroy");
	        }
			m_AttackedField = null;

			if (AttackedPlant != null) {
				AttackedPlant.IsAttacked = false;
				AttackedPlant.StopParticlesAnimalFrenzy();
			}
		}
	}

	/// <summary>
	/// Empty override, so frenzy wolves never react to nearby actors or daze workers.
	/// </summary>
	protected override void OnActorNotifiesWolf(CreatureBase creature) {
	}
	#endregion
}
