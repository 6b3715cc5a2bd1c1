/*
 * Controls one splash image and its optional sound. Awake makes the sprite transparent, FadeIn and
 * FadeOut tween its alpha through Utils.LeanFadeTo and start or stop the named effect, and the two
 * Cancel methods snap it fully visible or hidden.
 */
using UnityEngine;

public class SplashScreenControler : MonoBehaviour
{
	public string m_AudioName;

    private SpriteRenderer m_SpriteRenderer;

    private void Awake()
	{
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (m_SpriteRenderer != null)
        {
            // Starting at alpha 0 lets FadeIn tween up from invisible.
            m_SpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0);
        }
	}
	
	public void FadeIn(float time)
	{
		Utils.LeanFadeTo(gameObject, 1.0f, time, true, true, LeanTweenType.linear);

		if(!string.IsNullOrEmpty(m_AudioName))
		{
			AudioManager.Instance.PlayFX(m_AudioName, 1.0f);
		}
	}
	
	public void FadeOut(float time)
	{
		Utils.LeanFadeTo(gameObject, 0.0f, time, true, true, LeanTweenType.linear);

		if(!string.IsNullOrEmpty(m_AudioName) && AudioManager.Instance.IsPlayingFX(m_AudioName))
		{
			AudioManager.Instance.StopFX(m_AudioName);
		}
	}

	public void StopSound()
	{
		if(!string.IsNullOrEmpty(m_AudioName) && AudioManager.Instance.IsPlayingFX(m_AudioName))
		{
			AudioManager.Instance.StopFX(m_AudioName);
		}
	}

	public void CancelFadeAndShow()
	{
		// Cancelling first stops a running tween from overwriting the snapped alpha on its next
		// update.
		LeanTween.cancel(gameObject);
        if(m_SpriteRenderer != null)
        {
            m_SpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
	}
	
	public void CancelFadeAndHide()
	{
		LeanTween.cancel(gameObject);
		StopSound();
        if (m_SpriteRenderer != null)
        {
            m_SpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0);
        }
	}
}
