/*
 * Marks a level reward. Flagged raises this renderer and the "levelBonusReward" child to sorting
 * orders 4 and 5 so they draw on top, and otherwise sets both to 1.
 */
using UnityEngine;

public class LevelReward : MonoBehaviour {
	private bool m_IsFlagged;
	private SpriteRenderer m_BonusRenderer;

	public bool Flagged {
		get { return m_IsFlagged;}
		set { 
			m_IsFlagged = value; 
			if(m_IsFlagged) {
					GetComponent<Renderer>().sortingOrder = 4;
					m_BonusRenderer.sortingOrder = 5;
			} else {
					GetComponent<Renderer>().sortingOrder = 1;
					m_BonusRenderer.sortingOrder = 1;
			}
		}
	}

	public bool BonusDesignCompleted {
		set { transform.FindChild("levelBonusReward").gameObject.SetActive(value); }
	}

	public int RewardFrame {
		set {GetComponent<FrameAssist>().Frame = value;}
	}

	void Awake () {
		// Must be found before the Flagged setter below uses m_BonusRenderer.
		m_BonusRenderer = transform.FindChild("levelBonusReward").GetComponentInChildren<SpriteRenderer>();
		Flagged = false;
	}

}
