/*
 * A guard that patrols a looping list of goal fields and catches the thief-mode worker when it
 * comes close. SecurityguardGoal objects fill the goal lists through AddGoal, and Start needs goal
 * index 0 to be registered. Each arrival advances the index, wrapping to 0, and may idle for a
 * random time before heading to the next goal. Every Step checks the distance to GameWorld's
 * thief-mode worker; inside SECURITY_CATCH_TOLERATION the guard plays a catch, makes the worker
 * escape, and resumes patrol after SECURITY_CATCH_IDLE.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecurityguardThiefMode : CreatureBase {

	protected Field m_PrevRandomField;
	private bool m_ActingRandomly;
 	private int m_CurrentPathId;

	private bool m_IsPatroling;

	private List<Field> m_SecGGoals;
	private List<int> m_SecGWaitTimesMin;
	private List<int> m_SecGWaitTimesMax;

	protected override void Awake() {
		base.Awake();
		m_IsPatroling = false;
		ChangeVisibility(true);

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, param => { this.OnLevelFinished(); return; });
		if(ParentField == null) {
			ParentField = Field.FindNearest(this);
		}

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, param => { this.OnLevelFinished(); return; });
		Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, param => { this.OnOutroDialogue(); return;});
	}

	private static float SECURITY_MIN_IDLE = 2.0f;
	private static float SECURITY_MAX_IDLE = 10.0f;
	private static float SECURITY_CATCH_IDLE = 2.0f;
	/// <summary>
	/// A world-space distance, compared with Vector3.Distance on every Step.
	/// </summary>
	private static float SECURITY_CATCH_TOLERATION = 45.0f;
	
	void Start() {
		m_CurrentPathId = 0;
		BeginPatroling();
	}
	
	private void BeginPatroling() {
		m_IsPatroling = true;
		MoveToTheNextGoal();
	}

	/// <summary>
	/// Adds the goal.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="waitTimeMin">Minimum wait time.</param>
	/// <param name="waitTimeMax">Maximum wait time.</param>
	/// <param name="goalField">Goal field.</param>
	public void AddGoal(int id, int waitTimeMin, int waitTimeMax,  Field goalField) {
		//we want the id starting from 0
		id--;
		if(m_SecGGoals == null) {
			m_SecGGoals = new List<Field>();
		}
		if(m_SecGWaitTimesMin == null) {
			m_SecGWaitTimesMin = new List<int>();
		}
		if(m_SecGWaitTimesMax == null) {
			m_SecGWaitTimesMax = new List<int>();
		}
		// Padding lets goals arrive in any id order; e.g. adding id 3 first fills index 2 and
		// leaves indexes 0 and 1 as null and zero until their goals are added.
		while(m_SecGGoals.Count -1 < id) {
			m_SecGGoals.Add(null);
		}
		while(m_SecGWaitTimesMin.Count -1 < id) {
			m_SecGWaitTimesMin.Add(0);
		}
		while(m_SecGWaitTimesMax.Count -1 < id) {
			m_SecGWaitTimesMax.Add(0);
		}
		m_SecGGoals[id] = goalField;
		m_SecGWaitTimesMin[id] = waitTimeMin;
		m_SecGWaitTimesMax[id] = waitTimeMax;
	}

	private void MoveToTheNextGoal()
	{
		// Clears any scheduled call so a direct call leaves no second MoveToTheNextGoal queued.
		if(IsInvoking("MoveToTheNextGoal")) {
			CancelInvoke("MoveToTheNextGoal");
		}
		Goto(m_SecGGoals[m_CurrentPathId]);
	}

	protected override void Step()
	{
		// The catch check runs before the base movement step.
		CheckCatchToleration();
		base.Step();
	}
	
	public override void OnArrival(Field target) {
		base.OnArrival(target);
		if (m_ActingRandomly) {
			RandomMove(false);
		} else if (m_IsPatroling) {
			// Wait times belong to the goal just reached, so they are read before the index moves
			// on.
			int minWait = m_SecGWaitTimesMin[m_CurrentPathId];
			int maxWait = m_SecGWaitTimesMax[m_CurrentPathId];

			m_CurrentPathId++;
			if(m_CurrentPathId >= m_SecGGoals.Count) {
				m_CurrentPathId = 0;
			}
			// Idling needs both bounds nonzero; integer Random.Range excludes the max, so a wait
			// of "2 5" gives 2 to 4 seconds.
			if(minWait != 0 && maxWait != 0 ) {
				int idleTime = Random.Range(minWait,maxWait);
				setIdle();
				Invoke("MoveToTheNextGoal", idleTime);
			} else {
				MoveToTheNextGoal();
			}
		}
	}
	
	public void CheckCatchToleration()
	{
		// A catch needs the thief-mode worker not busy and not already escaping, and closer than
		// the tolerance.
		if (!GameWorld.Instance.ThiefModeWorker.Busy &&
		    !GameWorld.Instance.ThiefModeWorker.ThiefModeEscaping &&
		    Vector3.Distance(transform.position,GameWorld.Instance.ThiefModeWorker.transform.position) < SECURITY_CATCH_TOLERATION) {
			PerformAIAction("chaseaway");
		}
	}
	
	private void PerformAIAction(string action) {
		if(action == "chaseaway") {
			// Drops the current path and every pending patrol call; patrolling restarts from the
			// current goal index after SECURITY_CATCH_IDLE.
			m_path.Clear();
			m_data = null;
			m_IsPatroling = false;
			m_ActingRandomly = false;
			if(IsInvoking("MoveToTheNextGoal")) {
				CancelInvoke("MoveToTheNextGoal");
			}
			if(IsInvoking("BeginPatroling")) {
				CancelInvoke("BeginPatroling");
			}

			LookAt (GameWorld.Instance.ThiefModeWorker.ParentField);
			setAnimation("General","Catch",1f,0f,true);
			GameWorld.Instance.ThiefModeWorker.ThiefModeEscape();
			Invoke("BeginPatroling", SECURITY_CATCH_IDLE);
		} else if(action == "idle") {
			setIdle();
			float idleTime = Random.Range(SECURITY_MIN_IDLE, SECURITY_MAX_IDLE);
			Invoke("EndIdleAction", idleTime);
		}
	}
	
	private void EndIdleAction() {
		SwitchToRandomMove();
	}
	
	private void SwitchToRandomMove() {
		m_ActingRandomly = true;
		RandomMove(true);
	}
	
	protected override void OnLevelFinished() {
		if(IsInvoking("EndIdleAction")) {
			CancelInvoke("EndIdleAction");
		}
		m_ActingRandomly = false;
		m_path.Clear();
		m_data = null;
		setIdle();
	}
	
	
	public void RandomMove(bool dontRandomize  = false) {
		if(!m_ActingRandomly) {
			return;
		}
		if (m_ParentField == null) {
			return;
		}
		setAnimation("General","Run");
		
		//see about any random behaviour
		if (!dontRandomize && (Random.value < m_CreatureData.Balance.ActionChance)) {
			string behavior = m_CreatureData.Balance.RandomBehavior;
			if (!string.IsNullOrEmpty(behavior)) {
				PerformAIAction(behavior);
				return;
			}
		}
		
		//get a neighbouring field and then goto with a simple pathfinder
		Field f = m_ParentField.getRandomNeighbor(m_PrevRandomField, this, false);
		// When no neighbor is available the guard steps back to the previous field.
		if(f == null) {
			f = m_PrevRandomField;
		}
		m_PrevRandomField = m_ParentField;
		Goto_simple(f);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		m_SecGGoals.Clear();
		m_SecGWaitTimesMin.Clear();
		m_SecGWaitTimesMax.Clear();
	}
}
