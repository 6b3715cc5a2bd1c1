/*
 * Scrolls a material's texture each frame by adding m_Offset times frame time to its "_Offset"
 * vector, wrapping each component with % 1.
 */
using UnityEngine;

public class GuiScroller : MonoBehaviour {
	
	public Vector2 m_Offset;
	
	private Material m_Material;
	
	void Awake() {
		m_Material = GetComponent<Renderer>().material;
	}
	
	void Update () {
		if (m_Material == null) {
			return;
		}

		Vector2 offset = m_Material.GetVector("_Offset");
		// Float % keeps the dividend's sign, so negative speeds give values between -1 and 0.
		offset.x = (offset.x + m_Offset.x * Time.deltaTime) % 1.0f;
		offset.y = (offset.y + m_Offset.y * Time.deltaTime) % 1.0f;
		m_Material.SetVector("_Offset", offset);
	}
}
