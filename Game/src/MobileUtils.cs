using UnityEngine;

/// <summary>
/// Which layout the device gets. This is a desktop build: never a phone, and a tablet in the sense
/// the menus use the word, a Windows device played with clicks (the pause menu's settings, the
/// "click" texts), so the standalone menus and goals are used unless the QA tools switch the mobile
/// HUD on.
/// </summary>
public static class MobileUtils
{
	private static bool m_IsMobileDevice;
	private static bool m_IsTablet = true;

	public static bool IsTablet
	{
		get { return m_IsTablet; }
	}

	/// <summary>
	/// Mobile goals and HUD on a mobile device, or when the QA tools' "Mobile HUD" is on (it reloads
	/// the scene so the menus read this again).
	/// </summary>
	public static bool UseMobileGoals
	{
		get
		{
			if (m_IsMobileDevice)
				return true;

			// Found, not created: the QA tools reads this in its own Awake.
			QAToolsManager qaTools = Object.FindObjectOfType<QAToolsManager>();
			return qaTools != null && qaTools.UseMobileHUD;
		}
	}

	/// <summary>
	/// Called by the main menu on start. A desktop is not a phone; it is a tablet.
	/// </summary>
	public static void CheckMobileDevice()
	{
		m_IsMobileDevice = false;
		m_IsTablet = true;
	}
}
