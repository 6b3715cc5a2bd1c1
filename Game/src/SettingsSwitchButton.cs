/*
 * Implements a tick-box switch whose state is shown by enabling a tick sprite. SettingName loads
 * the starting state from ProfileData, then GeneralData, defaulting to ticked. Clicks and
 * UpdateTick set the state and report it through OnSettingChange, if attached.
 */
using UnityEngine;

public class SettingsSwitchButton : MonoBehaviour 
{
	private string m_SettingName;
	private bool m_IsTicked;
	private SpriteRenderer m_TickRenderer;
	
	public string SettingName {
		get{ return m_SettingName;}
		set	{
			m_SettingName = value;
			if (Utils.HasProperty(Singleton<SaveManager>.Instance.ProfileData, m_SettingName)) {
				m_IsTicked = (bool)Utils.GetPropValue(Singleton<SaveManager>.Instance.ProfileData, m_SettingName);
			} else if (Utils.HasProperty(Singleton<SaveManager>.Instance.GeneralData, m_SettingName)) {
				m_IsTicked = (bool)Utils.GetPropValue(Singleton<SaveManager>.Instance.GeneralData, m_SettingName);
			} else {
				m_IsTicked = true;
			}
			
			// The tick renderer is looked up here, not in Awake, so SettingName must be assigned
			// before UpdateTick is called.
			if (m_TickRenderer == null) {
				m_TickRenderer = transform.FindChild("profileMenuSwitchTick").GetComponentInChildren<SpriteRenderer>();
			}
			m_TickRenderer.enabled = m_IsTicked;
		}
	}

	public delegate void SettingSwitchDelegate(bool isTrue);
	public SettingSwitchDelegate OnSettingChange;

	void Awake ()
	{
		gameObject.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o) => OnSwitchButtonClicked();
	}

	public void UpdateTick(bool isTrue)
	{
		m_IsTicked = isTrue;
		m_TickRenderer.enabled = isTrue;
		if (OnSettingChange != null) {
			OnSettingChange (isTrue);
		}
	}
	
	private void OnSwitchButtonClicked()
	{
		UpdateTick (!m_IsTicked);
	}
}
