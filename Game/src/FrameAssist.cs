using System;
using UnityEngine;

/// <summary>
/// Shows one frame of an object's sprite set on its SpriteRenderer. Points holds a collision
/// outline for each frame; when there are outlines, the object's PolygonCollider2D follows the
/// shown frame.
/// </summary>
public class FrameAssist : MonoBehaviour
{
	[Serializable]
	public class FramePoints
	{
		public Vector2[] Verts = new Vector2[0];
	}

	[SerializeField]
	private Sprite[] m_Frames = new Sprite[0];

	[SerializeField]
	private FramePoints[] m_Points = new FramePoints[0];

	// The frame the scene sets is the one shown at start.
	[SerializeField]
	private int m_Frame;

	private SpriteRenderer m_Renderer;

	public Sprite[] Frames
	{
		get { return m_Frames; }
		set { m_Frames = value; }
	}

	public FramePoints[] Points
	{
		get { return m_Points; }
		set { m_Points = value; }
	}

	/// <summary>
	/// The index is kept even when the set has no sprite for it (no art), so game logic reading
	/// the frame back still sees it.
	/// </summary>
	public int Frame
	{
		get { return m_Frame; }
		set
		{
			m_Frame = value;
			ShowFrame();
		}
	}

	private void Awake()
	{
		ShowFrame();
	}

	public int GetFrameForIsDead()
	{
		return m_Frame;
	}

	/// <summary>
	/// Swaps the sprite set and shows the current frame from the new set.
	/// </summary>
	public void ReplaceFrames(Sprite[] frames)
	{
		m_Frames = frames;
		ShowFrame();
	}

	/// <summary>
	/// Sets the object's PolygonCollider2D to the outline of the shown frame. Frames without an
	/// outline of their own use the first one; without outlines or a polygon collider nothing
	/// changes.
	/// </summary>
	public static void CreateCollionShapes(FrameAssist assist)
	{
		if (assist.m_Points == null || assist.m_Points.Length == 0)
		{
			return;
		}
		PolygonCollider2D collider = assist.GetComponent<PolygonCollider2D>();
		if (collider == null)
		{
			return;
		}
		int index = (assist.m_Frame >= 0 && assist.m_Frame < assist.m_Points.Length) ? assist.m_Frame : 0;
		collider.points = assist.m_Points[index].Verts;
	}

	private void ShowFrame()
	{
		if (m_Renderer == null)
		{
			m_Renderer = GetComponent<SpriteRenderer>();
		}
		if (m_Renderer != null && m_Frames != null && m_Frame >= 0 && m_Frame < m_Frames.Length)
		{
			m_Renderer.sprite = m_Frames[m_Frame];
		}
		CreateCollionShapes(this);
	}
}
