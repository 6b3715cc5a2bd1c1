/*
 * One button of the radial choice menu. It fades in and out through an added
 * ChoiceMenuBtnFadeCrtl, slides into place with MoveBy, and on release passes its 1-based
 * ChoiceLevel to the ChoiceMenu that is its parent. Its Collider2D is turned off on hide and
 * turned back on only after the fade-in time. Hovering shows a tooltip only while IngameMenu's
 * choice menu targets an ExpertShack.
 */
using UnityEngine;
using System.Collections;
 
public class ChoiceMenuBtn : GuiBehavior
{
    private ChoiceMenuBtnFadeCrtl m_FadeCtrl;

    public float m_FadeInTime;
    public float m_FadeOutTime;
    public float m_MoveTime;

    private int m_ChoiceLevel;
    private bool m_IsMoving;

    private ChoiceMenuButtonTooltip m_ChoiceButtonTooltip;
    public ChoiceMenuButtonTooltip ChoiceButtonTooltip {
        get { return m_ChoiceButtonTooltip; }
    }

    private Transform m_IconSprite;

    public FrameAssist Assist {
        get { return Frames; }
    }

    public int ChoiceLevel {
        get {
            return m_ChoiceLevel;
        }
        set {
            m_ChoiceLevel = value;
        }
    }

    public bool IsMoving {
        get { return m_IsMoving; }
    }

    /// <summary>
    /// Writes to the "icon" child found in Awake, so it must not be used before Awake.
    /// </summary>
    public Sprite IconSprite {
        set { (m_IconSprite.GetComponent<Renderer>() as SpriteRenderer).sprite = value; }
    }

	private bool m_IsVilla;

    public override void Awake() {
        base.Awake();

        m_FadeCtrl = gameObject.AddComponent<ChoiceMenuBtnFadeCrtl>();
        m_IconSprite = transform.FindChild("icon");

		Transform buttonTooltip = transform.FindChild("choiceMenuButtonTooltip");
		if( buttonTooltip != null ) {
			m_ChoiceButtonTooltip = buttonTooltip.GetComponent<ChoiceMenuButtonTooltip>();
		}
        // True when the loaded scene's name contains "villa", in any letter case.
        m_IsVilla = Application.loadedLevelName.ToLower().Contains("villa");
        OnMouseEnter += (GuiBehavior o) => { OnEnter(); };
        OnMouseExit += (GuiBehavior o) => { OnExit(); };
        hide();
    }

    /// <summary>
    /// Hides the menu even when the button cannot be clicked, unless the tutorial is blocking the
    /// menu.
    /// </summary>
    public override void OnSortedMouseUpAsButton() {
        ChoiceMenu menu = null;
        if (transform.parent != null) {
            menu = transform.parent.GetComponent<ChoiceMenu>();    
        }

        if (Clickable) {
            base.OnSortedMouseUpAsButton();

            if (menu != null) {
                menu.OnChoiceSelected(ChoiceLevel);
            }
        }

        // hide menu if is not in tutorial
        if (menu != null && !menu.TutorialBlockChoiceMenu) {
            menu.Hide();
        }
    }

    public void show() {
		if (m_IsVilla)
		{
			// In the Villa every button fades to full opacity.
			m_FadeCtrl.FadeTo(Clickable ? 1f : 1f, m_FadeInTime);
		}
		else
		{
        	// Buttons that cannot be clicked fade to half opacity.
        	m_FadeCtrl.FadeTo(Clickable ? 1f : 0.5f, m_FadeInTime);
		}
        if (IsInvoking("enableComponent"))
            CancelInvoke("enableComponent");
        // Restarts the timer so the collider is turned on only one full fade-in after the latest
        // show.
        Invoke("enableComponent", m_FadeInTime);
    }

    public void hide() {
        if (IsInvoking("enableComponent"))
            CancelInvoke("enableComponent");
        m_FadeCtrl.FadeTo(0f, m_FadeOutTime);
        gameObject.SetVisibleRecursively(false);
        GetComponent<Collider2D>().enabled = false;
    }

    private void enableComponent() {
        GetComponent<Collider2D>().enabled = true;
    }

    private Vector3 m_TooltipOffset;

    public void MoveBy(Vector3 offset) {
        // Stops any running move so two moves never run at once; the new target is measured from
        // the current position.
        StopCoroutine("MoveToPosition");
        StartCoroutine("MoveToPosition", offset);

        // Kept as the tooltip's offset when the button is hovered.
        m_TooltipOffset = offset;
    }

    private IEnumerator MoveToPosition(Vector3 offset) {
        Vector3 target = transform.position + offset;
        m_IsMoving = true;

        while (transform.position != target) {
            // m_MoveTime is used as the largest distance moved per second.
            transform.position = Vector3.MoveTowards(transform.position, target, m_MoveTime * Time.deltaTime);
            yield return 0;
        }
        m_IsMoving = false;
    }

    void OnEnter() {
        if (m_ChoiceButtonTooltip == null) return;

        // Handle null reference
        if (IngameMenu.Instance != null) {
            m_ChoiceButtonTooltip.gameObject.SetActive(IngameMenu.Instance.ChoiceMenu.Target is ExpertShack);
            if (IngameMenu.Instance.ChoiceMenu.Target is ExpertShack) {
                ExpertShack es = IngameMenu.Instance.ChoiceMenu.Target as ExpertShack;
                // ChoiceLevel is 1-based, so subtracting 1 gives the worker index.
                m_ChoiceButtonTooltip.show(this, es.GetWorkerDesc(m_ChoiceLevel-1), m_TooltipOffset);
            }
        }
        else {
            m_ChoiceButtonTooltip.gameObject.SetActive(false);
        }
    }

    void OnExit() {
        if (m_ChoiceButtonTooltip == null) return;


        // Handle null reference
        if (IngameMenu.Instance != null) {
            m_ChoiceButtonTooltip.hide();
        }
        else {
            m_ChoiceButtonTooltip.gameObject.SetActive(false);
        }
    }
}
