using UnityEngine;

/// <summary>
/// Loops through m_FadingElements forever. Each one fades in, stays for m_WaitTime, then fades out.
/// Every element needs a FadingGalleryElement.
/// </summary>
public class FadingGallery : MonoBehaviour {
    public bool             m_FirstElementVisible;
    public Transform[]        m_FadingElements;
    public float            m_FadeInTime;
    public float            m_FadeOutTime;
    public float            m_WaitTime;

    private FadingGalleryElement m_CurrentFadingElement;
    private int                  m_Counter;


    void Awake() {
        m_CurrentFadingElement = null;
        m_Counter = 0;

        // Check if we need to show first element
        if (m_FirstElementVisible && m_FadingElements.Length > 0) {
            m_FadingElements[0].GetComponent<FadingGalleryElement>().FadeIn(0.0f);
        }
    }

    void Start() {
        DisplayElement();
    }

    void DisplayElement() {
        // With an empty array nothing is shown and no Invoke chain starts.
        if (m_Counter < m_FadingElements.Length) {
            // Get next element
            m_CurrentFadingElement = m_FadingElements[m_Counter].GetComponent<FadingGalleryElement>();


            // The last element always fades in, even when m_FirstElementVisible is set, so a
            // one-element gallery still shows it.
            if (m_Counter == m_FadingElements.Length - 1) {
                // Show it, wait and hide it
                m_CurrentFadingElement.FadeIn(m_FadeInTime);
                Invoke("HideElement", m_WaitTime);
            }
            else if (!m_FirstElementVisible) {
                // Show it, wait and hide it
                m_CurrentFadingElement.FadeIn(m_FadeInTime);
                Invoke("HideElement", m_WaitTime);
            }
            else {
                // First element is already shown
                m_FirstElementVisible = false;
                // Wait and hide first element
                Invoke("HideElement", m_WaitTime);
            }
        }
    }

    void HideElement() {
        // m_CurrentFadingElement still points at the shown element, so advancing the counter
        // before the fade-out is fine.
        m_Counter++;

        if (m_Counter == m_FadingElements.Length) {
            // Reset
            m_Counter = 0;
        }

        // Hide current element
        m_CurrentFadingElement.FadeOut(m_FadeOutTime);

        // The next element starts only after the fade-out time, so transitions never overlap.
        Invoke("DisplayElement", m_FadeOutTime);        
    }
}
