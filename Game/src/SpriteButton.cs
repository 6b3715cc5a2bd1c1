/*
 * A GuiBehavior button that swaps between a normal and a pushed sprite, both loaded by Localize
 * from the language's Img folder. Hover and press show the pushed frame, while exit and release
 * restore the normal one. Until Localize runs, both frames are null and the mouse handlers leave
 * the sprite as it is.
 */
using UnityEngine;

[RequireComponent (typeof(SpriteRenderer))]
public class SpriteButton : GuiBehavior
{
	private Sprite			m_NormalFrame;
	private Sprite			m_PushFrame;
	private SpriteRenderer	m_Renderer;

	/// <summary>
	/// Both names default to the same image, so hover and press look the same as the normal state
	/// unless a setter changes one of them.
	/// </summary>
	private string m_LocalizedSpriteName_Default = "ambutton";
	private string m_LocalizedSpriteName_OnMouseOver = "ambutton";
	
	public string LocalizedSpriteName_Default {
		get { return m_LocalizedSpriteName_Default; }
		set { m_LocalizedSpriteName_Default = value; }
	}

	public string LocalizedSpriteName_OnMouseOver {
		get { return m_LocalizedSpriteName_OnMouseOver; }
		set { m_LocalizedSpriteName_OnMouseOver = value; }
	}

	public override void Awake() {
		base.Awake();
		
		m_Renderer = transform.GetComponent<SpriteRenderer>();
	}

    public override void OnSortedMouseEnter()
    {
        base.OnSortedMouseEnter();

        if (m_PushFrame != null)
        {
            m_Renderer.sprite = m_PushFrame;
        }
    }

    public override void OnSortedMouseExit()
    {
        base.OnSortedMouseExit();

        if (m_NormalFrame != null)
        {
            m_Renderer.sprite = m_NormalFrame;
        }
    }

    public override void OnSortedMouseDown()
    {
        base.OnSortedMouseDown();

        if (m_PushFrame != null)
        {
            m_Renderer.sprite = m_PushFrame;
        }
    }

    public override void OnSortedMouseUpAsButton()
    {
        base.OnSortedMouseUpAsButton();

        if (m_NormalFrame != null)
        {
            m_Renderer.sprite = m_NormalFrame;
        }
    }
	
	public override void Localize() {
		// Returns early only when both names are empty. Set the names before calling Localize,
		// because the setters alone don't reload the sprites.
		if (m_LocalizedSpriteName_Default.Length <= 0 && m_LocalizedSpriteName_OnMouseOver.Length <= 0) {
			return;
		}

		string normalFramePath = Singleton<LangManager>.Instance.LocalizationFolder + "/Img/" + m_LocalizedSpriteName_Default;
		string pushFramePath = Singleton<LangManager>.Instance.LocalizationFolder + "/Img/" + m_LocalizedSpriteName_OnMouseOver;
		m_NormalFrame = Resources.Load<Sprite>(normalFramePath);
        m_PushFrame = Resources.Load<Sprite>(pushFramePath);
        // Shows the normal frame right after a language change, dropping any pushed state. The
        // renderer is looked up here too, as the menu can localize the button before its Awake.
        m_Renderer = transform.GetComponent<SpriteRenderer>();
        m_Renderer.sprite = m_NormalFrame;
		
		base.Localize();
	}
}
