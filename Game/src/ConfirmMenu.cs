/*
 * Drives a reusable yes/no dialog: Start binds the child objects named confirmYes, confirmNo and
 * confirmText, fills the button labels from LangManager and then hides the dialog. Callers then
 * call setConfirmMenu to supply the prompt and the click handlers, and call show to reveal it.
 * Start must have run first, because the text and button fields stay null until then. The no
 * button always ends up closing the dialog, while the yes handler runs on its own and must hide
 * the dialog itself if that is wanted.
 */
using UnityEngine;
using TMPro;

public class ConfirmMenu : MonoBehaviour
{
    TextMeshPro m_ConfirmText;
    GuiBehavior m_YesBehavior;
    GuiBehavior m_NoBehavior;
    bool m_Visible;
    public bool Visible
    {
        get { return m_Visible; }
    }

    void Start()
    {
        LangManager lang = Singleton<LangManager>.Instance;

        // Children are matched by exact name, so the swap below needs both a confirmYes and a
        // confirmNo child to have been found.
        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "confirmYes":
                    child.GetComponentInChildren<TextMeshPro>().text = lang.GetText("confirmYes");
                    m_YesBehavior = child.GetComponentInChildren<GuiBehavior>();
                    break;
                case "confirmNo":
                    child.GetComponentInChildren<TextMeshPro>().text = lang.GetText("confirmNo");
                    m_NoBehavior = child.GetComponentInChildren<GuiBehavior>();
                    break;
                case "confirmText":
                    m_ConfirmText = child.GetComponentInChildren<TextMeshPro>();
                    break;
            }//End of switch case
        }//End of foreach

        // Swap position if yes button is to the left of no button, or the other way around.
        Utils.SwapPosition(m_YesBehavior.transform, m_NoBehavior.transform);

        showComponents(false);
    }

    public void show()
    {
        showComponents(true);

        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1f);
    }

    public void hide()
    {
        showComponents(false);

        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1f);
    }

    /// <summary>
    /// Runs the current no handler as if the button were clicked, so both the cancel action and the
    /// built-in hide run.
    /// </summary>
    public void hideWithAction()
    {
        if (m_NoBehavior != null) m_NoBehavior.OnMouseClick(m_NoBehavior);
    }

    public void setConfirmMenu(string text, GuiBehavior.MouseDelegate yesAction, GuiBehavior.MouseDelegate noAction)
    {
        m_ConfirmText.text = text;
        // Assignment replaces any handler set by an earlier call rather than adding to it.
        m_YesBehavior.OnMouseClick = yesAction;
        if (noAction != null)
        {
            m_NoBehavior.OnMouseClick = noAction;
            // Always assign an additional call to close the menu
            m_NoBehavior.OnMouseClick += delegate (GuiBehavior b)
            {
                hide();
            };
        }
        else
        {
            m_NoBehavior.OnMouseClick = delegate (GuiBehavior b)
            {
                hide();
            };
        }
    }

    /// <summary>
    /// Only PolygonCollider2D children are switched here; colliders of other types keep whatever
    /// state they had.
    /// </summary>
    void showComponents(bool isTrue)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = isTrue;
        }

        PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();

        TextMeshPro[] texts = transform.GetComponentsInChildren<TextMeshPro>();
        foreach (TextMeshPro text in texts)
        {
            if (isTrue)
            {
                Utils.Show(text);
            }
            else
            {
                Utils.Hide(text);
            }
        }

        foreach (Collider2D coll in colliders)
        {
            coll.enabled = isTrue;
        }

        m_Visible = isTrue;
    }
}
