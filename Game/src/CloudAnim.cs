/*
 * Moves the object left at m_Speed units per second; once its x reaches m_LeftExitPointX, it jumps
 * back to m_RightStartPointX with z set to zero.
 */
using UnityEngine;

public class CloudAnim : MonoBehaviour
{
	public float m_LeftExitPointX;
	public float m_Speed;
	public float m_RightStartPointX;

	Vector3 m_Translation;

	public void Start()
	{
		m_Translation = new Vector3(-1f*m_Speed, 0.0f, 0.0f);
	}

	public void Update()
	{
		if(transform.position.x <= m_LeftExitPointX)
		{
			transform.position = new Vector3(m_RightStartPointX, transform.position.y, 0.0f);
		}
		else
		{
			transform.Translate(m_Translation * Time.deltaTime);
		}
	}
}
