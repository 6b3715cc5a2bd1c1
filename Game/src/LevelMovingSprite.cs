/*
 * Swings a sprite back and forth about the Z axis at random. Limits come from the "rot" dynamic
 * field as a Vector4: x..y bounds the target angle and z..w bounds the travel time. Each frame it
 * picks a target and speed if it has none, steps toward the target, and on reaching it snaps there
 * and clears the target.
 */
using UnityEngine;

public class LevelMovingSprite : MonoBehaviour
{
	Vector4 m_RotationLimit;
	Transform m_Transform;
	bool m_CurGoal = false;
	float m_CurRotGoal;
	float m_CurRotSpeed;
	int m_CurRotGoalDir;
	/// <summary>
	/// Setting this also writes the transform, so the stored angle and the visible rotation stay
	/// equal.
	/// </summary>
	float Rotation
	{
		get {return m_Rotation;}
		set 
		{
			m_Rotation = value;
			m_Transform.rotation = Quaternion.AngleAxis(value, Vector3.forward);
		}
	}
	float m_Rotation;

	void Awake()
	{
		m_Transform = this.transform;
		DynamicFields df = GetComponent<DynamicFields>();
		if (df != null)
		{
			m_RotationLimit = Utils.ToVector4(df.GetValue("rot"));
		}
		Rotation = 0;
	}

	void Update()
	{
		float curRot = Rotation;
		if (!m_CurGoal)
		{
			m_CurRotGoal = Random.Range(m_RotationLimit.x, m_RotationLimit.y);
			// The divisor acts as milliseconds of travel. Example: from 0 toward 10 with a divisor
			// of 2000 gives (10/2000)*1000 = 5 degrees per second, arriving in 2 s.
			m_CurRotSpeed = ((m_CurRotGoal - curRot) / Random.Range(m_RotationLimit.z, m_RotationLimit.w))*1000;
			m_CurRotGoalDir = (m_CurRotGoal > curRot)?1:-1;
			m_CurGoal = true;
		}

		Rotation = curRot + m_CurRotSpeed * Time.deltaTime;

		// Snaps to the target when a step reaches or passes it, then clears the goal so the next
		// frame picks a new one.
		if ((m_CurRotGoalDir == 1 && Rotation >= m_CurRotGoal) || (m_CurRotGoalDir == -1 && Rotation <= m_CurRotGoal))
		{
			Rotation = m_CurRotGoal;
			m_CurGoal = false;
		}
	}

}
