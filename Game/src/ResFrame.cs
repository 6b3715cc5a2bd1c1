/*
 * A resource icon with a red overlay child, resRedFrame, which Awake makes transparent; Blink
 * pulses the overlay's alpha, and StopBlink ends the pulse and clears the overlay.
 */
using UnityEngine;
using System.Collections;

public class ResFrame : MonoBehaviour
{
    static float BLINK_TIME = 0.25f;
    static Color TRANSPARENT = new Color(1f, 1f, 1f, 0f);

    GuiBehavior m_NormalFrame;
    GuiBehavior m_RedFrame;
    bool m_IsBlinking;
    
    public string LabelCount
    {
        set
        {
            if (m_NormalFrame != null)
                m_NormalFrame.TMProLabel.text = value;
        }
    }

    public int ResourceFrame
    {
        set 
        {
            if (m_NormalFrame != null)
                m_NormalFrame.FrameGlobal = value;

            if (m_RedFrame != null)
                m_RedFrame.FrameGlobal = value;
        }
    }

    void Awake()
    { 
        m_IsBlinking = false;  
        m_NormalFrame = gameObject.transform.GetComponent<GuiBehavior>();
        m_RedFrame = gameObject.transform.FindChild("resRedFrame").GetComponent<GuiBehavior>();

        m_RedFrame.GetComponent<SpriteRenderer>().color = TRANSPARENT;

        m_NormalFrame.Clickable = false;
        m_RedFrame.Clickable = false;
    }

    /// <summary>
    /// A coroutine, so it runs only when started with StartCoroutine. The ping-pong goes 0.25 s up
    /// and 0.25 s down, and StopBlink is scheduled after 1 s, which is two full pulses.
    /// </summary>
    public IEnumerator Blink()
    {
        m_IsBlinking = true;
        yield return new WaitForSeconds(0.01f);
        LeanTween.alpha(m_RedFrame.gameObject, 1f, BLINK_TIME).setUseEstimatedTime(true).setLoopPingPong();

        Invoke("StopBlink", BLINK_TIME * 4f);
    }

    public void StopBlink()
    {
        if (m_IsBlinking)
        {
            LeanTween.cancel(m_RedFrame.gameObject);

            m_RedFrame.GetComponent<SpriteRenderer>().color = TRANSPARENT;

            m_IsBlinking = false;

            // Cancels the scheduled stop when StopBlink is called early, so it cannot fire during
            // a later blink.
            if (IsInvoking("StopBlink"))
                    CancelInvoke("StopBlink");
        }
    }
}
