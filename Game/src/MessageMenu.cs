/*
 * Shows a one-button message dialog. Awake puts the localized label on OK, finds the message text
 * and the OK button among the named children, and starts the dialog hidden. A caller fills in the
 * text and the OK action with setMessage, then calls show. Clicking OK hides the dialog and then
 * runs the caller's action.
 */
using UnityEngine;
using TMPro;

public class MessageMenu : MonoBehaviour
{
    private TextMeshPro m_Message;
    public GuiBehavior m_OkBehavior;

    public bool Visable;

    void Awake()
    {
        LangManager langManager = LangManager.Instance;

        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "messageOk":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("profileMenuButtonOK");
                    m_OkBehavior = child.GetComponentInChildren<GuiBehavior>();
                    break;

                case "messageText":
                    m_Message = child.GetComponentInChildren<TextMeshPro>();
                    break;
            }
        }

        // Starting hidden keeps renderers, text and colliders off until show is called.
        showComponents(false);
    }

    public void show()
    {
        showComponents(true);
        AudioManager.Instance.PlayFX("gui_dialog_open", transform);
    }

    public void hide()
    {
        showComponents(false);
        AudioManager.Instance.PlayFX("gui_dialog_close", transform);
    }

    public void setMessage(string text, GuiBehavior.MouseDelegate action)
    {
        m_Message.text = text;
        // Assigning with = drops any handler from an earlier setMessage, so only the newest action
        // runs. hide is added first, so it runs before the caller's action.
        m_OkBehavior.OnMouseClick = delegate(GuiBehavior gui) { hide(); };
        m_OkBehavior.OnMouseClick += action;
    }

    void showComponents(bool isTrue)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        TextMeshPro[] textMeshes = transform.GetComponentsInChildren<TextMeshPro>();
        PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = isTrue;
        }
        foreach (TextMeshPro textMesh in textMeshes)
        {
            if (isTrue)
            {
                Utils.Show(textMesh);
            }
            else
            {
                Utils.Hide(textMesh);
            }
        }
        foreach (PolygonCollider2D collider in colliders)
        {
            collider.enabled = isTrue;
        }
        // A collider on the root object is optional; if there is one, it is switched on or off
        // with the child colliders.
        if (GetComponent<Collider2D>() != null)
        {
            GetComponent<Collider2D>().enabled = isTrue;
        }

        Visable = isTrue;
    }
}
