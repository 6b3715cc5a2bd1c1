/*
 * Shows a fading tooltip for one bonus button, with its title, description and a status line. show
 * fills the texts, sizes the panel from the measured text bounds, places itself next to the button
 * and fades in. Update then refreshes the status every frame until hide clears the button and
 * fades out. The status strings are localized once in Awake and use a [TIME] placeholder.
 */
#region Usings

using System;
using TMPro;
using UnityEngine;

#endregion

public class BonusTooltip : MonoBehaviour
{
	#region Variables

	public float m_FadeTime = 0.5f;

	public float m_TooltipOffsetX = 0.0f;
	public float m_TooltipOffsetY = -0.8f;

	/// <summary>
	/// The button being described. It is null while hidden, which stops the per-frame updates.
	/// </summary>
	private BonusButton m_CurrentBonus;

	private TextMeshPro m_TitleTextObj;
	private TextMeshPro m_DescTextObj;
	private TextMeshPro m_StatusTextObj;

	private GuiResizable m_GuiController;

	private string m_StatusReady;
	private string m_StatusReadyIn;

	private string m_StatusLeft;
	#endregion


	#region Initialization

	void Awake()
	{
		m_CurrentBonus = null;

		LangManager lang = Singleton<LangManager>.Instance;

		m_StatusReady = lang.GetText("bonus_state_ready");
		m_StatusReadyIn = lang.GetText("bonus_state_ready_in");

		m_StatusLeft = lang.GetText("bonus_state_left");

		m_GuiController = transform.GetComponent<GuiResizable>();

		// Text labels are found by child object name. A missing child leaves its field null.
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
				case "bonusName":
					m_TitleTextObj = child.GetComponent<TextMeshPro>();
					break;
				case "bonusDesc":
					m_DescTextObj = child.GetComponent<TextMeshPro>();
					break;
				case "bonusStatus":
					m_StatusTextObj = child.GetComponent<TextMeshPro>();
					break;
			}
		}
		
		// Starts fully transparent until show fades it in.
		Utils.SetOpacity(gameObject, 0);
	}

	void Update()
	{
		if (m_CurrentBonus != null)
			OnTooltipUpdate();
	}

	/// <summary>
	/// Green with the remaining run time while active, red with the time until ready during
	/// cooldown, and green "ready" otherwise. Alpha is kept so a running fade is not overridden.
	/// </summary>
	private void OnTooltipUpdate()
	{
		if (m_CurrentBonus.Activated)
		{
			m_StatusTextObj.text = m_StatusLeft.Replace("[TIME]", Utils.TimeToString(m_CurrentBonus.CurrentDuration));
			m_StatusTextObj.color = new Color(0.0f, 1.0f, 0.0f, m_StatusTextObj.color.a);
		}
		else if (m_CurrentBonus.CurrentCooldown != 0.0f)
		{
			m_StatusTextObj.text = m_StatusReadyIn.Replace("[TIME]", Utils.TimeToString(m_CurrentBonus.CurrentCooldown));
			m_StatusTextObj.color = new Color(1.0f, 0.0f, 0.0f, m_StatusTextObj.color.a);
		}
		else
		{
			m_StatusTextObj.text = m_StatusReady;
			m_StatusTextObj.color = new Color(0.0f, 1.0f, 0.0f, m_StatusTextObj.color.a);
		}
	}

	#endregion


	#region API

	public void show(BonusButton bonusButton)
	{
		m_CurrentBonus = bonusButton;
            
		m_TitleTextObj.text = bonusButton.BonusTitle;
		m_DescTextObj.text = bonusButton.BonusDesc;
            
		// Meshes are rebuilt now so the renderer bounds measured below match the new text.
		ForceTMProLabelsMeshUpdate();
            
		float width = Mathf.Max(m_TitleTextObj.GetComponent<Renderer>().bounds.size.x, m_DescTextObj.GetComponent<Renderer>().bounds.size.x);
		float height = m_TitleTextObj.GetComponent<Renderer>().bounds.size.y + m_DescTextObj.GetComponent<Renderer>().bounds.size.y + m_StatusTextObj.GetComponent<Renderer>().bounds.size.y;
		// Height is the three labels stacked plus 15 of padding. Width is the wider of title and
		// description.
		height += 15;

		m_GuiController.PixelContentSize = new Vector2(width, height);
            
		Vector2 tooltipPosition = bonusButton.transform.localPosition;
		// Shifts left from the button's local position by the configured offset plus half the
		// panel width.
		tooltipPosition.x -= m_TooltipOffsetX + (m_GuiController.PixelSize.x * 0.5f);
		tooltipPosition.y += m_TooltipOffsetY;
            
		transform.localPosition = tooltipPosition;

		// The status is set immediately, the same way as in OnTooltipUpdate, so the first visible
		// frame already shows the right text.
		if (bonusButton.Activated)
		{
			m_StatusTextObj.text = m_StatusLeft.Replace("[TIME]", Utils.TimeToString(bonusButton.CurrentDuration));
			m_StatusTextObj.color = new Color(0.0f, 1.0f, 0.0f, m_StatusTextObj.color.a);
		}
		else if (bonusButton.CurrentCooldown != 0.0f)
		{
			m_StatusTextObj.text = m_StatusReadyIn.Replace("[TIME]", Utils.TimeToString(bonusButton.CurrentCooldown));
			m_StatusTextObj.color = new Color(1.0f, 0.0f, 0.0f, m_StatusTextObj.color.a);
		}
		else
		{
			m_StatusTextObj.text = m_StatusReady;
			m_StatusTextObj.color = new Color(0.0f, 1.0f, 0.0f, m_StatusTextObj.color.a);
		}
            
		showComponents(true);
	}

	/// <summary>
	/// Clearing the current bonus stops Update from rewriting the status while the panel fades out.
	/// </summary>
	public void hide()
	{
		m_CurrentBonus = null;
		showComponents(false);
	}

	private void showComponents(bool isTrue)
	{
		if (isTrue)
		{
			Utils.LeanFadeTo(gameObject, 1.0f, m_FadeTime, true, true);
		}
		else
		{
			Utils.LeanFadeTo(gameObject, 0.0f, m_FadeTime, true, true);
		}
	}

	#endregion

	private void ForceTMProLabelsMeshUpdate()
	{
		m_TitleTextObj.ForceMeshUpdate();
		m_DescTextObj.ForceMeshUpdate();
		m_StatusTextObj.ForceMeshUpdate();
	}
}
