/*
 * Hidden marker that registers its field as a patrol goal with the object named by secgid, then
 * deactivates itself. secgwaittime holds "min max" separated by a space and defaults to 0 0.
 */
using UnityEngine;

public class SecurityguardGoal : ObjectBase {

	protected override void Awake() {
		base.Awake();
		GetComponent<Renderer>().enabled = false;
		if(m_DynamicFields != null) {
			if(m_DynamicFields.HasField("secgid")) {
				string totalPathId = m_DynamicFields.GetValue("secgid");
				int totalPathWaitTimeMin = 0;
				int totalPathWaitTimeMax = 0;
				int totalPathGoalId = 0;
				if(m_DynamicFields.HasField("secgwaittime")) {
					string[] times = m_DynamicFields.GetValue("secgwaittime").Split(' ');
					totalPathWaitTimeMin = Utils.ToInt(times[0]); 
					totalPathWaitTimeMax = Utils.ToInt(times[1]);
				}
				if(m_DynamicFields.HasField("secggoalid")) {
					totalPathGoalId = Utils.ToInt(m_DynamicFields.GetValue("secggoalid"));
					// secggoalid is 1-based; AddGoal shifts it down by one.
					GameObject.Find(totalPathId).GetComponent<SecurityguardThiefMode>().AddGoal(totalPathGoalId, totalPathWaitTimeMin, totalPathWaitTimeMax, ParentField);
				} else {
					Debug.LogError("No goalid for security guard goal!");
				}
			} else {
				Debug.LogError("No secgid for security guard goal!");
			}
		}
		gameObject.SetActive(false);
	}
}
