/*
 * A keyboard text field on a TextMeshPro. Update reads the characters Unity reports as typed this
 * frame, appends them or handles backspace and return, and sends every change through the Text
 * setter. That setter truncates to MaxLength, trims for MaxWidth and strips characters not in
 * AllowedChars. Return raises OnTextEntered and deactivates the field. Active shows or hides an
 * optional blinking cursor created from a prefab in Awake, and a mouse release on the field
 * activates it.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshPro))]
public class GuiInput : MonoBehaviour
{
	public GameObject m_IndicatorPrefab;
	public Vector2 m_IndicatorOffset;

	private GameObject m_Indicator;
	private TextMeshPro m_TextMesh;
	private int m_MaxWidth;
	private int m_MaxLength = 128;
	private string m_AllowedChars;
	private GameObject m_MoveableObject;
	
	// Events //
	public System.Action<GuiInput> OnTextEntered;

	// Accessors //
	public TextMeshPro M_TextMesh
	{
		get { return m_TextMesh; }
		set { m_TextMesh = value; }
	}

	public GameObject MovableObject
	{
		get { return m_MoveableObject; }
		set { m_MoveableObject = value; }
	}

	public string Text
	{
		get { return m_TextMesh.text; }
		set
		{
			if (string.IsNullOrEmpty(value)) { value = string.Empty; }
			if (m_TextMesh == null) { m_TextMesh = GetComponent<TextMeshPro>(); }
			// For example, with MaxLength 128, a 130-character string keeps its first 128
			// characters.
			if (value.Length >= m_MaxLength) { value = value.Substring(0, m_MaxLength); }

			// The candidate is rendered once. If it is wider than MaxWidth scaled to world units,
			// exactly one trailing character is dropped, which is enough when the text grows one
			// character at a time as Update does.
			if (MaxWidth > 0)
			{
				m_TextMesh.text = value;
				m_TextMesh.ForceMeshUpdate();
				Renderer renderer = GetComponent<Renderer>();
				if (renderer.bounds.size.x > MaxWidth * transform.lossyScale.x)
				{
					value = value.Remove(value.Length - 1);
				}
			}
			// Null allows every character. Removing at i and stepping i back re-examines the
			// character that slid into place. For example, with allowed "0123456789", "a1b"
			// becomes "1b", then stays "1b" at '1', then becomes "1".
			if (m_AllowedChars != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					if (!m_AllowedChars.Contains(value[i].ToString()))
					{
						value = value.Remove(i, 1);
						i--;
					}
				}
			}

			m_TextMesh.text = value;
		}
	}

	public int MaxLength
	{
		get { return m_MaxLength; }
		set { m_MaxLength = value; }
	}

	public int MaxWidth
	{
		get { return m_MaxWidth; }
		set { m_MaxWidth = value; }
	}

	public string AllowedChars
	{
		get { return m_AllowedChars; }
		set { m_AllowedChars = value; }
	}

	public bool Active
	{
		set
		{
			if (m_Indicator != null)
			{
				m_Indicator.SetActive(value);
				UpdateIndicatorPosition();
				if (value == true)
				{
					// A ping-pong tween towards transparent black makes the cursor blink.
					// Estimated time keeps it running while the time scale is zero.
					LeanTween.color(m_Indicator, new Color(0f, 0f, 0f, 0f), 0.24f).setUseEstimatedTime(true).setLoopPingPong();
				}
				else
				{
					// Cancelling leaves whatever colour the tween had reached, so the sprite is
					// set back to white.
					LeanTween.cancel(m_Indicator);
					SpriteRenderer indicatorSprite = m_Indicator.GetComponent<SpriteRenderer>();
					if (indicatorSprite != null) { indicatorSprite.color = Color.white; }
				}
			}
		}
	}


	private void Awake()
	{
		m_TextMesh = GetComponent<TextMeshPro>();
		if (m_IndicatorPrefab != null)
		{
			m_Indicator = Instantiate(m_IndicatorPrefab);
			m_Indicator.transform.parent = transform;
			m_Indicator.SetActive(false);
		}
	}

	void MoveInputMenu(bool show)
	{
		if (m_MoveableObject == null)
			return;

		if (show == true)
		{
			LeanTween.moveY (m_MoveableObject, 190, 0.3f).setUseEstimatedTime (true).setEase (LeanTweenType.easeOutQuad);
		}
		else
		{
			LeanTween.moveY (m_MoveableObject, 0, 0.3f).setUseEstimatedTime (true).setEase (LeanTweenType.easeInQuad);
		}
	}

	private void Update()
	{
		string inputString = string.Empty;
		// Several characters can arrive in one frame, and they are handled in order.
		inputString = Input.inputString;
		if (string.IsNullOrEmpty(inputString)) { return; }
		if (m_TextMesh == null) { return; }
 
		foreach (char c in inputString)
		{
			switch (c)
			{
				case '\n':		// Return
				case '\r':
					if (OnTextEntered != null)
					{
						OnTextEntered(this);
					}
					Active = false;
					break;
				case '\b':		// Backspace
					if (Text.Length > 0)
					{
						// Each Text assignment re-runs the setter's length, width and character
						// filtering on the whole string.
						Text = Text.Substring(0, Text.Length - 1);
					}
					break;
				default:
					Text += c;
					break;
			}
		}

		UpdateIndicatorPosition();
	}

	private void OnSortedMouseUp()
	{
		Active = true;
	}

	private void UpdateIndicatorPosition()
	{
		if (m_Indicator == null) { return; }

		Vector3 pos = transform.position;
		// An empty field has no width, so the cursor sits at the field's centre plus the offset.
		if (m_TextMesh.text == string.Empty)
		{
			m_Indicator.transform.position = new Vector3(pos.x + m_IndicatorOffset.x, pos.y + m_IndicatorOffset.y, 0);
		}
		else
		{
			// Adding half the text's pixel width places the cursor at the right end of text that
			// is centred on this transform.
			m_Indicator.transform.position = new Vector3((pos.x + m_IndicatorOffset.x) + Utils.GetPixelSize(m_TextMesh).x * 0.5f, pos.y + m_IndicatorOffset.y, 0);
		}
	}
}
