using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a pool of hidden rafts, one per spawn slot, and releases them one at a time on random
/// timers once the level starts.
/// </summary>
public class RaftSpawner : StateBehaviour {

	public GameObject m_SpawnPrefab;
	public string m_ResourceTypes;

	public int m_SpawnChance;
	public int m_SpawnLimit;
	public string m_Time;
	private float m_SpawnTimeMin;
	private float m_SpawnTimeMax;

	private bool m_HasCoin;

	//goals stuff
	private List<Raft> m_Rafts;
	private List<Field> m_RaftGoals;
	private List<Obstacle> m_RaftGates;
	private List<Vector2> m_RaftWaitTimes;
	private int m_RaftsSpawned;

	private Field ParentField;

	public bool HasCoin {get { return m_HasCoin; }set { m_HasCoin = value; }}

	public string m_CoinProbabs;
	private Vector3 m_CoinProbabsVector;

	public string m_RaftSpeed;
	private Vector2 m_RaftSpeedVector;

	protected void Awake() {
		Utils.SetVisible(gameObject, false);
		m_Rafts = new List<Raft>();
		m_RaftGoals = new List<Field>();
		m_RaftGates = new List<Obstacle>();
		m_RaftWaitTimes = new List<Vector2>();

		DynamicFields dynFields = GetComponent<DynamicFields>();
		if (dynFields != null) {
			if (dynFields.HasField("spawnchance")) {
				m_SpawnChance = Utils.ToInt(dynFields.GetValue("spawnchance"));
			} else {
				Debug.LogError("Raft spawner error: no spawnChance value set");
			}
			if (dynFields.HasField("spawnlimit")) {
				m_SpawnLimit = Utils.ToInt(dynFields.GetValue("spawnlimit"));
			} else {
				Debug.LogError("Raft spawner error: no spawnLimit value set");
			}
			if (dynFields.HasField("spawntime")) {
				m_Time = dynFields.GetValue("spawntime");
			} else {
				Debug.LogError("Raft spawner error: no spawnTime values set");
			}
			if (dynFields.HasField("restypes")) {
				m_ResourceTypes = dynFields.GetValue("restypes").ToString();
			} else {
				Debug.LogError("Raft spawner error: no spawnTime values set");
			}

			if(dynFields.HasField("raftspeed")) {
				m_RaftSpeed = dynFields.GetValue("raftspeed");
			}
		}

		// The spawn time is read as a "min max" pair; each spawn waits a random time in that
		// range.
		Vector2 spawnTimes = Utils.ToVector2(m_Time);
		m_SpawnTimeMin = spawnTimes.x;
		m_SpawnTimeMax = spawnTimes.y;

		m_RaftSpeedVector = Utils.ToVector2(m_RaftSpeed); 

		m_RaftsSpawned = 0;

		// Coin rafts need both coin frenzy and a "Coin" entry in the resource types; otherwise
		// rafts carry resources.
		if (GameWorld.Instance.CoinFrenzy && m_ResourceTypes.Contains("Coin")) {
			if (dynFields != null) {
				m_CoinProbabs = dynFields.GetValue("coinprobabs"); 
			}
			
			m_CoinProbabsVector = Utils.ToVector3(m_CoinProbabs);
			m_HasCoin = true;
		} else {
			m_HasCoin = false;
		}

		// All rafts are created up front. A spawn limit of zero leaves the pool empty and the next
		// line then throws.
		for(int i = 0; i < m_SpawnLimit; i++) {
			m_Rafts.Add(SpawnCreature());		
		}

		// Rafts returned to the pool get this field back as their parent.
		ParentField = m_Rafts[0].ParentField;
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, param => { this.OnLevelStarted(); return; });
	}

	protected void OnLevelStarted() {
		BeginRaftSpawnEvent();
	}

	/// <summary>
	/// Pooled rafts start invisible with all resources hidden; SpawnRaft shows them when they are
	/// used.
	/// </summary>
	private Raft SpawnCreature() {
		GameObject go = Instantiate(m_SpawnPrefab,transform.position,Quaternion.identity) as GameObject;
		Raft raft = go.GetComponent<Raft>();
		raft.HasCoin = true;

		raft.setHome(GetComponent<HomeObject>());
		Utils.SetVisible(raft.gameObject, false);
		raft.HideAllResources();
		return raft;
	}

	/// <summary>
	/// Adds the goal at the sent id (and shifts all the other goals forward in the list)
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="gate">Gate.</param>
	/// <param name="waitTime">Wait time.</param>
	/// <param name="field">Goal field.</param>
	public void AddGoal(int id, Obstacle gate, Vector2 waitTime, Field field) {
		// Goal ids from level data start at 1; the lists are indexed from 0.
		id--;
		if(m_RaftGoals == null) {
			m_RaftGoals = new List<Field>();
		}
		if(m_RaftGates == null) {
			m_RaftGates = new List<Obstacle>();
		}
		if(m_RaftWaitTimes == null) {
			m_RaftWaitTimes = new List<Vector2>();
		}
		// The three lists are padded to the same length so goals can be added in any order. Gaps
		// stay null (or zero wait) until their id arrives.
		while(m_RaftGoals.Count -1 < id) {
			m_RaftGoals.Add(null);
		}
		while(m_RaftGates.Count -1 < id) {
			m_RaftGates.Add(null);
		}
		while(m_RaftWaitTimes.Count -1 < id) {
			m_RaftWaitTimes.Add(new Vector2(0,0));
		}
		m_RaftGoals[id] = field;
		m_RaftGates[id] = gate;
		m_RaftWaitTimes[id] = waitTime;
	}

	/// <summary>
	/// Gets the goal using the sent id
	/// </summary>
	/// <returns>The goal.</returns>
	/// <param name="id">Identifier.</param>
	public Field GetGoal(int id) {
		// Ids past the end give null, which callers can treat as the end of the route. Negative
		// ids are not checked.
		if(id < m_RaftGoals.Count) {
			return m_RaftGoals[id];
		}
		return null;
	}

	/// <summary>
	/// Gets the gate using the sent id
	/// </summary>
	/// <returns>The gate.</returns>
	/// <param name="id">Identifier.</param>
	public Obstacle GetGate(int id) {
		if(id < m_RaftGates.Count) {
			return m_RaftGates[id];
		}
		return null;
	}

	/// <summary>
	/// Gets the wait time using the sent id
	/// </summary>
	/// <returns>The wait time.</returns>
	/// <param name="id">Identifier.</param>
	public Vector2 GetWaitTime(int id) {
		if(id < m_RaftWaitTimes.Count) {
			return m_RaftWaitTimes[id];
		}
		return new Vector2(0,0);
	}

	private void BeginRaftSpawnEvent() {
		// For floats the upper bound is inclusive, so with "3 6" the delay lies between 3 and 6
		// seconds.
		float randTime = Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
		Invoke("SpawnRaft",randTime);
	}

	/// <summary>
	/// Each call either spawns or skips by chance, then plans the next attempt while slots remain
	/// free.
	/// </summary>
	private void SpawnRaft() {
		//only spawn these raft if they are needed 
		if(m_RaftsSpawned < m_SpawnLimit) {
			//check the chance that the raft will spawn
			float randChance = Random.Range(0,99);
			// The int overload excludes 99, so the roll is 0 to 98. A chance of 50 passes on rolls
			// 0 to 49, 50 of 99 tries.
			if(m_SpawnChance > randChance) {
				// Takes the last pooled raft. The count of rafts out in the level keeps this from
				// running on an empty pool.
				Raft newRaft = m_Rafts[m_Rafts.Count - 1];
				m_Rafts.RemoveAt(m_Rafts.Count - 1);

				newRaft.transform.position = transform.position;
				Utils.SetVisible(newRaft.gameObject, true);
				newRaft.SetParentSpawner(this);
				if(m_RaftSpeedVector != Vector2.zero) {
					// Speed is drawn as a whole number from the truncated pair, with the upper
					// bound excluded.
					newRaft.SetSpeed(Random.Range((int)m_RaftSpeedVector.x,(int)m_RaftSpeedVector.y));
				}
			
				//Increment the amount of rafts out in the wild
				m_RaftsSpawned++;

				if(!m_HasCoin) {
					//generate a new resource type
					newRaft.GenerateNewResource(m_ResourceTypes);
				} else {
					//generate a new coin type
					newRaft.GenerateNewCoin(m_CoinProbabsVector);
				}
				//move the raft to its first goal
				newRaft.MoveToNextGoal();
			}
		}
		
		//rand a new time to spawn
		if(m_RaftsSpawned < m_SpawnLimit) {
			BeginRaftSpawnEvent();
		}
	}

	/// <summary>
	/// Notify that the raft has beem killed,
	/// </summary>
	/// <param name="raft">Raft.</param>
	public void RaftKilled(Raft raft) {
		//decrement the ammount of rafts that are comming out
		m_RaftsSpawned--;
		// The raft's resource is made alive again before the raft goes back into the pool.
		raft.GeneratedResource().makeAlive();
		raft.ParentField = ParentField;
		m_Rafts.Add(raft);
		// A timer may already be pending, and a second one would double the spawn rate, so one is
		// started only if none is running.
		if(!IsInvoking("SpawnRaft") && m_RaftsSpawned < m_SpawnLimit) {
			BeginRaftSpawnEvent();
		}
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public void OnDestroy() {
		//Unbind from all events
		if(Singleton<EventManager>.Instance)
			Singleton<EventManager>.Instance.Unbind(this);
		// Stops pending spawns so none fires on rafts destroyed below.
		CancelInvoke();

		if(m_Rafts != null) {
			// Only pooled rafts are destroyed here; rafts out in the level are not in this list.
			foreach(Raft raft in m_Rafts) {
				if(raft != null)
				{
					Destroy(raft.gameObject);
				}
			}	
		}
		if(m_RaftGoals != null) {
			foreach(Field fi in m_RaftGoals) {
				if(fi != null)
				{
					Destroy(fi.gameObject);
				}
			}	
		}
		if(m_RaftGates != null) {
			foreach(Obstacle op in m_RaftGates) {
				if(op != null)
				{
					Destroy(op.gameObject);
				}
			}	
		}
	}
}
