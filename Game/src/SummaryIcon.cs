/*
 * Lays out a summary reward row as icon, label and amount, centered as a group at world x 0. The
 * incoming text is split at a full-width or ASCII colon, and the label shows only that colon. The
 * amount shown comes from getReplacedAmountText on m_FinalValue.
 */
using System;
using UnityEngine;

public class SummaryIcon : SummaryReward 
{
	public override string RewardText {
		set {
			string divideChar = string.Empty;
			// The full-width colon is preferred when present. The value must contain one of the
			// two colons, because split[1] is read below.
			if (value.Contains("：")) {
				divideChar = "：";
			} else {
				divideChar = ":";
			}
			string[] split = value.Split(divideChar[0]);
			m_RewardText = divideChar;
			m_AmountText = split[1];
			
			Transform rewardText = gameObject.transform.FindChild ("summaryRewardText");
			Transform rewardAmountText = gameObject.transform.FindChild ("summaryRewardAmountText");
			Transform rewardIcon = gameObject.transform.FindChild ("summaryRewardIcon");
			
			m_RewardAmountTextMesh = rewardAmountText.GetComponentInChildren<TMPro.TextMeshPro>();
			m_RewardAmountTextMesh.text = getReplacedAmountText(m_FinalValue);
			rewardText.GetComponent<TMPro.TextMeshPro> ().text = m_RewardText;
			
			// Forces the meshes to rebuild so the renderer bounds measured next match the new
			// text.
			m_RewardAmountTextMesh.ForceMeshUpdate();
			rewardText.GetComponent<TMPro.TextMeshPro>().ForceMeshUpdate();
			
			float rewardTextX = rewardText.GetComponent<Renderer> ().bounds.size.x;
			float rewardAmountTextX = rewardAmountText.GetComponent<Renderer> ().bounds.size.x;
			float rewardIconX = rewardIcon.GetComponent<Renderer> ().bounds.size.x;
			float spaceX = rewardIconX + rewardTextX + rewardAmountTextX;
			
			// Each part is centered within its share of the total width. For example, icon 1,
			// label 0.5 and amount 2.5 give a total of 4 starting at -2, so the parts are centered
			// at -1.5, -0.75 and 0.75.
			float position = -spaceX / 2f;
			Vector3 vec = rewardIcon.transform.position;
			rewardIcon.transform.position = new Vector3 (position + rewardIconX / 2f, vec.y, vec.z);
			position += rewardIconX;
			vec = rewardText.transform.position;
			rewardText.transform.position = new Vector3 (position + rewardTextX / 2f, vec.y, vec.z);
			position += rewardTextX;
			vec = rewardAmountText.transform.position;
			rewardAmountText.transform.position = new Vector3 (position + rewardAmountTextX / 2f, vec.y, vec.z);
			position += rewardAmountTextX;
		}
	}
}
