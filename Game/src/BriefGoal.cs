/*
 * Shows one goal of a brief as a sprite that swaps between complete and incomplete art, with a
 * label in the localized TextMeshPro font and a cross child; setting Complete to true also strikes
 * the label through.
 */
using UnityEngine;

public class BriefGoal : MonoBehaviour
{
    public Sprite m_CompleteSprite;
    public Sprite m_IncompleteSprite;

    private Transform m_Cross;
    private bool m_IsComplete;

    public bool Complete
    {
        set
        {
            m_IsComplete = value;

            GetComponent<SpriteRenderer>().sprite = m_IsComplete ? m_CompleteSprite : m_IncompleteSprite;
            ShowCross();
        }
    }

    void Awake()
    {
        m_IsComplete = false;

        // Both lookups need children named exactly "cross" and "briefGoalText", or later calls on
        // the missing one will throw.
        m_Cross = transform.FindChild("cross");

        TMPro.TextMeshPro label = transform.FindChild("briefGoalText").GetComponent<TMPro.TextMeshPro>();
        label.font = Singleton<LangManager>.Instance.LocalTMProFont;
        label.fontSharedMaterial = Singleton<LangManager>.Instance.LocalTMProFont.material;
    }

    public void ShowComponents(bool isTrue)
    {      
        // Toggles this renderer and the first MeshRenderer found on this object or its children,
        // and hides the cross whatever the argument.
        GetComponent<Renderer>().enabled = isTrue;
        GetComponentInChildren<MeshRenderer>().enabled = isTrue; 

        m_Cross.GetComponent<Renderer>().enabled = false;
    }

    private void ShowCross()
    {
        if (m_IsComplete)
        {
            TMPro.TextMeshPro newGoalText = transform.FindChild("briefGoalText").GetComponent<TMPro.TextMeshPro>();
            newGoalText.fontStyle = TMPro.FontStyles.Strikethrough;
        }
    }

    public void HideCross()
    {
        m_Cross.GetComponent<Renderer>().enabled = false;
    }
}
