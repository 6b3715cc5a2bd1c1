/*
 * Fades one gallery element, either a TextMeshPro label or a sprite, with LeanTween alpha tweens,
 * and lets callers cut a running fade short by snapping the element fully shown or hidden.
 */
using UnityEngine;

public class FadingGalleryElement : MonoBehaviour {
    private TMPro.TextMeshPro       m_TMPro;
    private SpriteRenderer          m_SpriteRenderer;

    void Awake() {
        m_TMPro = gameObject.GetComponent<TMPro.TextMeshPro>();

        // Elements without TextMeshPro must have a SpriteRenderer, which starts as fully
        // transparent white so the first FadeIn runs up from zero.
        if (m_TMPro == null) {
            m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            m_SpriteRenderer.color       = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
        else {
            m_TMPro.Hide();
        }
    }

    public void FadeIn(float time) {
        gameObject.LeanFadeTo(1.0f, time);
    }

    public void FadeOut(float time) {
        gameObject.LeanFadeTo(0.0f, time);
    }

    public void CancelFadeAndShow() {
        // The running tween is stopped first so that it cannot overwrite the snapped alpha on
        // later frames.
        LeanTween.cancel(gameObject);

        if (m_TMPro != null) {
            m_TMPro.Show();
        }
        else {
            m_SpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }

    public void CancelFadeAndHide() {
        LeanTween.cancel(gameObject);

        if (m_TMPro != null) {
            m_TMPro.Hide();
        }
        else {
            m_SpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
    }
}
