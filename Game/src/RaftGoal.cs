/*
 * Marks one stop on a raft route. In Awake it hides itself and reads its gate, goal index, spawner
 * and wait range from DynamicFields. In Start it registers all of these, together with the nearest
 * Field, with the named RaftSpawner.
 */
using UnityEngine;


public class RaftGoal : ObjectBase {

	public GameObject RaftGateObj;

	public int RaftGoalId;

	GameObject RaftSpawnerObj;

	public string RaftWaitTime;

	Vector2 RaftWaitTimeVector;
	
	protected override void Awake()
    {
		DynamicFields raftFields = GetComponent<DynamicFields>();

		Utils.SetVisible(gameObject, false);

		if(raftFields != null)
		{
			if(raftFields.HasField("raftgateid"))
				RaftGateObj = GameObject.Find(raftFields.GetValue("raftgateid").ToString());
			else
				RaftGateObj = null;
			if(raftFields.HasField("raftgoalid"))
				RaftGoalId = Utils.ToInt(raftFields.GetValue("raftgoalid"), 0);
			else
				Debug.LogError("Raft spawner error: no raftgoalid value set");
			if(raftFields.HasField("raftspawnerid"))
				RaftSpawnerObj = GameObject.Find(raftFields.GetValue("raftspawnerid").ToString());
			else
				Debug.LogError("Raft spawner error: no raftspawnerid value set");
			if(raftFields.HasField("raftwaittime"))
				RaftWaitTime = raftFields.GetValue("raftwaittime");
			else
			{
				Vector2 vec = new Vector2(0.0f, 0.0f);
				RaftWaitTimeVector = vec;				
			}
		}

		// The string is parsed into a min/max wait range; this result replaces any value set in
		// the branch above.
		RaftWaitTimeVector = Utils.ToVector2(RaftWaitTime);
		base.Awake();
	}

	protected override void Start () {
		// Registration happens in Start, after every Awake, so the spawner exists by then. If the
		// spawner object was not found or has no RaftSpawner, this throws.
		if(RaftGateObj == null)
			RaftSpawnerObj.GetComponent<RaftSpawner>().AddGoal(RaftGoalId, null, RaftWaitTimeVector, Field.FindNearest(this));
		else
			RaftSpawnerObj.GetComponent<RaftSpawner>().AddGoal(RaftGoalId, RaftGateObj.GetComponent<Obstacle>(), RaftWaitTimeVector, Field.FindNearest(this));
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The spawner reference is dropped after the base teardown.
        RaftSpawnerObj = null;
    }
}
