/*
 * Shows an overlay whose continue button appears only after a delay. Awake gives the button a
 * localized label, wires its click to Hide and starts it hidden. Show activates the object and
 * starts the delay coroutine, which then shows the button; Hide turns off both the button and the
 * overlay.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class PaywallLoadingIndicator : MonoBehaviour
{
    /// <summary>
    /// Seconds passed to Utils.WaitForRealSeconds before the continue button appears.
    /// </summary>
    private const float DELAY = 40;
    public GameObject m_ContinueButton;

    private void Awake()
    {
        if(m_ContinueButton != null)
        {
            m_ContinueButton.transform.GetChild(0).GetComponent<TextMeshPro>().text = LangManager.Instance.GetTextWithNewLines("summaryButtonContinue");
            m_ContinueButton.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior gui)
            {
                Hide();
            };
            m_ContinueButton.SetActive(false);
        }
    }

	public void Show()
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        StartCoroutine(ShowContinueButtonWithDelay(false, DELAY));
	}

    public void Hide()
    {
        // Hide checks m_ContinueButton for null, like Awake and the delayed coroutine.
        if(m_ContinueButton != null)
            m_ContinueButton.SetActive(false);
        // Deactivating the object also stops a pending delay coroutine, so a hidden indicator does
        // not show its button later.
        gameObject.SetActive(false);
    }

    private IEnumerator ShowContinueButtonWithDelay(bool hide, float delayInSeconds)
    {
        yield return StartCoroutine(Utils.WaitForRealSeconds(delayInSeconds));
        if(m_ContinueButton != null)
        {
            // The delayed step shows the button unless the hide argument is set.
            if(hide)
            {
                m_ContinueButton.SetActive(false);
            }
            else
            {
                m_ContinueButton.SetActive(true);
            }
        }
    }
}
