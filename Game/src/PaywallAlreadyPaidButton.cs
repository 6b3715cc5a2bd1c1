/*
 * Localizes the already-paid label and recolors it on hover, press and release; on exit it goes
 * back to the color the first child TextMeshPro had at Awake.
 */
using UnityEngine;

public class PaywallAlreadyPaidButton : MonoBehaviour
{
	public TMPro.TextMeshPro m_Label;
	
	private Color32 m_StartingColor;
	public Color32 m_MouseOverColor;
	public Color32 m_PushColor;

	public Paywall m_Paywall;
	
	void Awake()
	{
		m_StartingColor = transform.GetComponentInChildren<TMPro.TextMeshPro>().color;
		
		m_Label.text = Singleton<LangManager>.Instance.GetText( "paywallAlreadyPaid" );
	}

	public void OnSortedMouseEnter()
	{
		m_Label.color = m_MouseOverColor;
	}
	
	public void OnSortedMouseExit()
	{
		m_Label.color = m_StartingColor;
	}
	
	public void OnSortedMouseDown()
	{
		m_Label.color = m_PushColor;
	}
	
	/// <summary>
	/// After a release over the button the pointer is still on it, so the hover color comes back.
	/// </summary>
	public void OnSortedMouseUpAsButton()
	{
		m_Label.color = m_MouseOverColor;
	}
}
