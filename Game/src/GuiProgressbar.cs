/*
 * Shows a 0 to 1 fill by scaling a sprite horizontally to a fraction of m_Width. Awake records the
 * bar's offset from its parent and starts it full.
 */
using UnityEngine;

public class GuiProgressbar : MonoBehaviour {
	
	public float m_Width;
	
	private float m_Value;
	
	Vector3 m_Position;
	
	void Awake() {
		m_Position = new Vector3(transform.parent.position.x - transform.position.x, transform.parent.position.y - transform.position.y, transform.parent.position.z - transform.position.z);
		Value = 1.0f;
	}
	
	public float Value {
		
		get { 
			return m_Value;	
		}
		
		set {
			Sprite spr = (GetComponent<Renderer>() as SpriteRenderer).sprite;
			Vector2 size = new Vector2(spr.rect.width * 0.5f, spr.rect.height);
			value = Mathf.Max(0f, Mathf.Min(1.0f, value));
			
			transform.localScale = new Vector3(m_Width / size.x * value, spr.rect.height / size.y, transform.localScale.z);
			m_Value = value;
			// This shift keeps the bar's left edge fixed at its Awake position minus half of
			// m_Width.
			transform.position = new Vector3(transform.parent.position.x - m_Position.x + GetComponent<Renderer>().bounds.extents.x - m_Width * 0.5f, transform.parent.position.y - m_Position.y, transform.parent.position.z - m_Position.z);
		}
	}
}
