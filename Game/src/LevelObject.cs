/*
 * Keeps an object's sorting order tied to its vertical position, so lower objects draw in front,
 * and recomputes it only when the transform moves. It also looks up balance data by BalanceID.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(FrameAssist))]
public class LevelObject : MonoBehaviour
{
	public string BalanceID;

	public BalanceManager.ObjectData Balance
	{
		get
		{
			return Singleton<BalanceManager>.Instance.GetObjectById(BalanceID);
		}
	}

	public float m_halfHeight;

	public Vector3 m_LastPosition;

	private Renderer m_Renderer;

	private Transform m_Transform;

	[SerializeField]
	private Vector2 m_SortPoint = default(Vector2);

	public Vector2 SortPoint
	{
		get
		{
			return m_SortPoint;
		}
		set
		{
			// Each axis is clamped to [-1, 1]; for example, (2, -0.5) becomes (1, -0.5).
			m_SortPoint = new Vector2(Mathf.Max(-1f, Mathf.Min(value.x, 1f)), Mathf.Max(-1f, Mathf.Min(value.y, 1f)));
		}
	}

	public string BalanceIDBase
	{
		get
		{
			// Strips all trailing digits; for example, "tree12" gives "tree".
			return BalanceID.TrimEnd('1', '2', '3', '4', '5', '6', '7', '8', '9', '0');
		}
	}

	private void Start()
	{
		m_Renderer = GetComponent<SpriteRenderer>();
		if (m_Renderer == null)
		{
			// Without a SpriteRenderer, the renderer of the particle system is used instead.
			m_Renderer = GetComponent<ParticleSystem>().GetComponent<Renderer>();
		}
		m_Transform = base.transform;
		m_LastPosition = m_Transform.position;
		m_halfHeight = m_Renderer.bounds.extents.y;
		// The sort point shifts y by up to one half-height. For example, y 3.4, SortPoint.y -1 and
		// halfHeight 0.5 give -(int)3.9 = -3, because the cast truncates toward zero.
		m_Renderer.sortingOrder = -(int)(m_Transform.position.y - m_SortPoint.y * m_halfHeight);
		m_LastPosition = m_Transform.position;
	}

	private void Update()
	{
		// Skips the bounds read and order update on frames where the object has not moved.
		if (m_LastPosition != m_Transform.position)
		{
			m_halfHeight = m_Renderer.bounds.extents.y;
			m_Renderer.sortingOrder = -(int)(m_Transform.position.y - m_SortPoint.y * m_halfHeight);
			m_LastPosition = m_Transform.position;
		}
	}
}
