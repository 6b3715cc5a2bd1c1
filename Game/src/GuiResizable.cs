/*
 * Builds a resizable frame from child sprites: a centre named "background" plus edges and corners
 * named with compass suffixes. Awake collects them by name. Setting PixelSize subtracts the edge
 * thicknesses and passes the inner size to PixelContentSize. That setter stretches the centre to
 * the inner size, stretches each edge along its side, places each edge just outside the centre,
 * and puts each corner where its two edges meet. m_Scale multiplies these scales, and m_Offset is
 * subtracted from this transform's position to give the centre point. The component also runs in
 * the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiResizable : MonoBehaviour {
	
	private SpriteRenderer m_Background;
	private SpriteRenderer m_BackgroundE;
	private SpriteRenderer m_BackgroundN;
	private SpriteRenderer m_BackgroundNE;
	private SpriteRenderer m_BackgroundNW;
	private SpriteRenderer m_BackgroundS;
	private SpriteRenderer m_BackgroundSE;
	private SpriteRenderer m_BackgroundSW;
	private SpriteRenderer m_BackgroundW;
	
	public Vector3 m_Scale = Vector3.one;
	public Vector3 m_Offset = Vector3.zero;
	
	private Vector3 m_Position = Vector3.zero;
	private Vector3 m_BackgroundSize = Vector3.zero;
	
	void Awake() {
		// Only direct children are searched. Other names are ignored, and a matching child without
		// a SpriteRenderer leaves its field null.
		foreach (Transform child in transform) {
			SpriteRenderer sprite = child.GetComponent<SpriteRenderer>();
			switch (child.name) {
				case "background":
					m_Background = sprite;
					break;
				case "backgroundN":
					m_BackgroundN = sprite;
					break;
				case "backgroundE":
					m_BackgroundE = sprite;
					break;
				case "backgroundS":
					m_BackgroundS = sprite;
					break;
				case "backgroundW":
					m_BackgroundW = sprite;
					break;
				case "backgroundNE":
					m_BackgroundNE = sprite;
					break;
				case "backgroundSE":
					m_BackgroundSE = sprite;
					break;
				case "backgroundSW":
					m_BackgroundSW = sprite;
					break;
				case "backgroundNW":
					m_BackgroundNW = sprite;
					break;
			}
		}
		
		// The centre starts from its unscaled size.
		if (m_Background != null) {
			m_Background.transform.localScale = Vector3.one;
		}
	}
	
	public Vector2 PixelSize {
		
		// The size is the centre plus the E and W widths and the N and S heights. Corners are not
		// counted, and without a centre the size starts from zero.
		get {
			Vector2 size = Vector3.zero;
			if (m_Background != null) {
				size = m_Background.bounds.size;
			}
			if (m_BackgroundE != null) {
				size.x += m_BackgroundE.bounds.size.x;
			}
			if (m_BackgroundW != null) {
				size.x += m_BackgroundW.bounds.size.x;
			}
			if (m_BackgroundN != null) {
				size.y += m_BackgroundN.bounds.size.y;
			}
			if (m_BackgroundS != null) {
				size.y += m_BackgroundS.bounds.size.y;
			}
			return size;
		}
		
		// For example, a target width of 100 with E and W edges 8 wide each gives a content width
		// of 84.
		set {
			if (m_BackgroundE != null) {
				value.x -= m_BackgroundE.bounds.size.x;
			}
			if (m_BackgroundW != null) {
				value.x -= m_BackgroundW.bounds.size.x;
			}
			if (m_BackgroundN != null) {
				value.y -= m_BackgroundN.bounds.size.y;
			}
			if (m_BackgroundS != null) {
				value.y -= m_BackgroundS.bounds.size.y;
			}
			
			PixelContentSize = value;
		}
	}
	
	public Vector2 PixelContentSize {
		get {
			// Needs the centre sprite to exist.
			return m_Background.bounds.size;
		}
		set {
			m_Position = transform.position - m_Offset;
			m_BackgroundSize = Vector3.zero;
			if (m_Background != null) {
				// The scale is reset to one first so that bounds.size measures the unscaled
				// sprite. The ratio then gives the needed scale: a 20-unit-wide sprite and value.x
				// 84 give an x scale of 4.2, before m_Scale multiplies it.
				m_Background.transform.localScale = Vector3.one;
				m_Background.transform.localScale = new Vector3(value.x / m_Background.bounds.size.x, value.y / m_Background.bounds.size.y, 1);
				m_Background.transform.localScale = Vector3.Scale(m_Background.transform.localScale, m_Scale);
				m_Background.transform.position = m_Position;
				m_BackgroundSize = m_Background.bounds.size;
			}
			
			if (m_BackgroundN != null) {
				// The N and S edges copy the centre's x scale, which already includes m_Scale, so
				// they span its full width. Their thickness scale comes from m_Scale.x.
				m_BackgroundN.transform.localScale = new Vector3(m_Background.transform.localScale.x, 1);
				m_BackgroundN.transform.localScale = Vector3.Scale(m_BackgroundN.transform.localScale, new Vector3(1, m_Scale.x));
				
				// Half the centre height plus half the edge height makes the edge touch the
				// centre's top. For example, heights of 40 and 8 give an offset of 24.
				float n = m_BackgroundSize.y / 2.0f + m_BackgroundN.bounds.size.y / 2.0f;
				
				m_BackgroundN.transform.position = m_Position + new Vector3(0, n);
			}
			
			if (m_BackgroundE != null) {
				// The E and W edges copy the centre's y scale so they span its full height. Their
				// thickness scale comes from m_Scale.y.
				m_BackgroundE.transform.localScale = new Vector3(1, m_Background.transform.localScale.y);
				m_BackgroundE.transform.localScale = Vector3.Scale(m_BackgroundE.transform.localScale, new Vector3(m_Scale.y, 1));
				
				// The same half-plus-half rule horizontally: widths of 84 and 8 give 46.
				float e = m_BackgroundSize.x / 2.0f + m_BackgroundE.bounds.size.x / 2.0f;
				
				m_BackgroundE.transform.position = m_Position + new Vector3(e, 0);
			}
			
			if (m_BackgroundS != null) {
				m_BackgroundS.transform.localScale = new Vector3(m_Background.transform.localScale.x, 1);
				m_BackgroundS.transform.localScale = Vector3.Scale(m_BackgroundS.transform.localScale, new Vector3(1, m_Scale.x));
				
				float s = m_BackgroundSize.y / 2.0f + m_BackgroundS.bounds.size.y / 2.0f;
				
				// S and W are offset by subtraction, mirroring N and E.
				m_BackgroundS.transform.position = m_Position - new Vector3(0, s);
			}
			
			if (m_BackgroundW != null) {
				m_BackgroundW.transform.localScale = new Vector3(1, m_Background.transform.localScale.y);
				m_BackgroundW.transform.localScale = Vector3.Scale(m_BackgroundW.transform.localScale, new Vector3(m_Scale.y, 1));
				
				float w = m_BackgroundSize.x / 2.0f + m_BackgroundW.bounds.size.x / 2.0f;
				
				m_BackgroundW.transform.position = m_Position - new Vector3(w, 0);
			}
			
			// Corners need both neighbouring edges and take x from the E/W edge and y from the N/S
			// edge. Their scale is set from m_Scale each time this setter runs.
			if (m_BackgroundNE != null && m_BackgroundE != null && m_BackgroundN != null) {
				m_BackgroundNE.transform.localScale = new Vector3(m_Scale.x, m_Scale.y);
				m_BackgroundNE.transform.position = new Vector3(m_BackgroundE.transform.position.x, m_BackgroundN.transform.position.y);
			}
			
			if (m_BackgroundSE != null && m_BackgroundE != null && m_BackgroundS != null) {
				m_BackgroundSE.transform.localScale = new Vector3(m_Scale.x, m_Scale.y);
				m_BackgroundSE.transform.position = new Vector3(m_BackgroundE.transform.position.x, m_BackgroundS.transform.position.y);
			}
			
			if (m_BackgroundSW != null && m_BackgroundW != null && m_BackgroundS != null) {
				m_BackgroundSW.transform.localScale = new Vector3(m_Scale.x, m_Scale.y);
				m_BackgroundSW.transform.position = new Vector3(m_BackgroundW.transform.position.x, m_BackgroundS.transform.position.y);
			}
			
			if (m_BackgroundNW != null && m_BackgroundW != null && m_BackgroundN != null) {
				m_BackgroundNW.transform.localScale = new Vector3(m_Scale.x, m_Scale.y);
				m_BackgroundNW.transform.position = new Vector3(m_BackgroundW.transform.position.x, m_BackgroundN.transform.position.y);
			}
		}
	}
}
