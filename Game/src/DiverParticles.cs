/*
 * Finds the four child particle systems by exact name and registers itself with a Diver on the
 * parent, if there is one. It then turns emission off and starts all four playing, so they run
 * silently until PlayAll. PlayAll enables the two circle wakes at once and the two bubble trails
 * 0.5 s later. StopAll only turns emission off, so particles already emitted finish their
 * lifetime.
 */
using UnityEngine;

public class DiverParticles : MonoBehaviour
{
	#region Private Members
	ParticleSystem m_BubbleBig;
	ParticleSystem m_BubbleSmall;
	ParticleSystem m_CircleWake;
	ParticleSystem m_CircleWakeShadow;
	#endregion

	#region Monobehaviour Methods
	void Awake()
	{
		foreach (Transform ptclTransform in transform)
		{
			if (ptclTransform.name == "BubbleWakeBig")
				m_BubbleBig = ptclTransform.GetComponent<ParticleSystem>();
			else if (ptclTransform.name == "BubbleWakeSmall")
				m_BubbleSmall = ptclTransform.GetComponent<ParticleSystem>();
			else if (ptclTransform.name == "CircleWake")
				m_CircleWake = ptclTransform.GetComponent<ParticleSystem>();
			else if (ptclTransform.name == "CircleWakeShadow")
				m_CircleWakeShadow = ptclTransform.GetComponent<ParticleSystem>();
		}

		if (transform.parent != null)
		{
			Diver diverComponent = transform.parent.GetComponent<Diver>();
			if (diverComponent != null)
			{
				diverComponent.SetDiverParticles(this);
			}
		}
		StopAll();
		m_BubbleSmall.Play();
		m_CircleWake.Play();
		m_CircleWakeShadow.Play();
		m_BubbleBig.Play();
	}
	#endregion

	#region Public Methods
	public void StopAll()
	{
		m_BubbleBig.enableEmission = false;
		m_BubbleSmall.enableEmission = false;
		m_CircleWake.enableEmission = false;
		m_CircleWakeShadow.enableEmission = false;
	}

	public void PlayAll()
	{
		m_CircleWake.enableEmission = true;
		m_CircleWakeShadow.enableEmission = true;
		// PlaySecondPart is invoked by its string name, so renaming that method breaks the delayed
		// bubbles.
		Invoke("PlaySecondPart", 0.5f);
	}

	private void PlaySecondPart()
	{
		m_BubbleSmall.enableEmission = true;
		m_BubbleBig.enableEmission = true;
	}
	#endregion
}
