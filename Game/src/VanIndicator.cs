/*
 * Draws attention to the van by pulsing a white overlay's alpha and a circle's scale in ping-pong
 * loops. It starts in Start and on each StartIndicator call, and stops on the LevelStarted,
 * OutroDialogue and LevelFinished events, which are unbound again on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VanIndicator : MonoBehaviour
{

	public GameObject m_VanWhite;
	public Vector3 m_WhiteOffset;
	public GameObject m_VanCircle;
	public Vector3 m_CircleOffset;

	int m_VanLevel = 0;
	protected static float IND_TIME = 0.5f;
	protected static float CIRCLE_TIME = 0.5f;
	SpriteRenderer m_VanWhiteSpriteRenderer;
	bool IsIndicatorEvent = false;

	void Awake ()
	{
		m_VanWhiteSpriteRenderer = m_VanWhite.GetComponent<SpriteRenderer> ();
		m_VanWhiteSpriteRenderer.color = new Color (1, 1, 1, 0);
		m_VanWhite.transform.localPosition = m_WhiteOffset;
		
		m_VanCircle.transform.localScale = new Vector3 (0.8f, 0.8f, 1);
		m_VanCircle.transform.localPosition = m_CircleOffset;
		
		Singleton<EventManager>.Instance.Bind (GameEvent.LevelStarted, this, (o) => {
			StopIndicator ();
		});
		
		Singleton<EventManager>.Instance.Bind (GameEvent.OutroDialogue, this, (o) => {
			StopIndicator ();
		});
		
		Singleton<EventManager>.Instance.Bind (GameEvent.LevelFinished, this, (o) => {
			StopIndicator ();
		});
	}

	void Start ()
	{
		StartIndicator ();
	}

	public void StartIndicator ()
	{
		StartCoroutine (StartIndicatorEvent ());
	}

	public void StopIndicator ()
	{
		RemoveIndicatorEvent ();
	}

	public void SetLevel (int level)
	{
		// The overlay frame is level - 1, matching the van's own living frame.
		m_VanWhite.GetComponent<FrameAssist> ().Frame = level - 1;
	}

	protected IEnumerator StartIndicatorEvent ()
	{
		// A running indicator is reset first and waits briefly before the new tweens are added.
		if (IsIndicatorEvent) {
			RemoveIndicatorEvent ();
			yield return new WaitForSeconds (0.01f);
		}

		IsIndicatorEvent = true;
		m_VanWhite.GetComponent<Renderer> ().enabled = true;
		LeanTween.alpha (m_VanWhite, 1, IND_TIME).setLoopPingPong ();
		m_VanCircle.GetComponent<Renderer> ().enabled = true;
		// The circle loops between the 0.8 scale set in Awake and 1.2.
		LeanTween.scale (m_VanCircle, new Vector3 (1.2f, 1.2f, 1), CIRCLE_TIME).setLoopPingPong ();
	}

	protected void RemoveIndicatorEvent ()
	{
		// Restores the alpha 0 and scale 0.8 set in Awake and hides both renderers; does nothing
		// when not running.
		if (IsIndicatorEvent) {
			LeanTween.cancel (m_VanWhite);
			LeanTween.cancel (m_VanCircle);
			
			m_VanWhiteSpriteRenderer.color = new Color (1, 1, 1, 0);
			m_VanCircle.transform.localScale = new Vector3 (0.8f, 0.8f, 1);
			
			IsIndicatorEvent = false;
			m_VanWhite.GetComponent<Renderer> ().enabled = false;
			m_VanCircle.GetComponent<Renderer> ().enabled = false;
		}
	}

	protected void OnDestroy ()
	{
		// Unbinds only if the EventManager instance still exists.
		if (Singleton<EventManager>.Instance) {
			Singleton<EventManager>.Instance.Unbind (this);
		}
	}
}
