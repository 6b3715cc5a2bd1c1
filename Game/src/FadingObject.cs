using UnityEngine;

/// <summary>
/// Overlay made over an obstacle while it is being worked on: it fades the obstacle's next frame
/// in over the work time, then removes itself, as the obstacle then shows that frame itself.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class FadingObject : MonoBehaviour
{
	private SpriteRenderer m_Renderer;

	/// <summary>
	/// Shows frame transparent just above the owner and fades it in over time seconds.
	/// </summary>
	public void ActivateFading(Sprite frame, float time, Obstacle owner)
	{
		m_Renderer = GetComponent<SpriteRenderer>();
		m_Renderer.sprite = frame;

		SpriteRenderer ownerRenderer = owner.GetComponent<SpriteRenderer>();
		if (ownerRenderer != null)
		{
			m_Renderer.sortingOrder = ownerRenderer.sortingOrder + 1;
		}

		Color color = m_Renderer.color;
		color.a = 0f;
		m_Renderer.color = color;

		FadeIn(time);
	}

	/// <summary>
	/// The work time changed (fast work bonus): the fade goes on from where it is and ends after
	/// time seconds.
	/// </summary>
	public void UpdateTime(float time)
	{
		FadeIn(time);
	}

	private void FadeIn(float time)
	{
		LeanTween.cancel(gameObject);
		LeanTween.alpha(gameObject, 1f, time).setOnComplete(OnFadedIn);
	}

	private void OnFadedIn()
	{
		Destroy(gameObject);
	}
}
