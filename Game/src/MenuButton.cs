/*
 * A pause button: Awake creates the pause menu from its prefab, links the menu back to this button
 * and takes its settings menu, then routes clicks to action and starts unclickable. action opens
 * the pause menu, closes settings and disables the button. OnApplicationPause runs the same action
 * when the app is paused, except over certain screens.
 */
using UnityEngine;

public class MenuButton : GuiBehavior
{
    public Object m_PauseMenuPrefab;
    private PauseMenu m_PauseMenu;
    private SettingsMenu m_SettingsMenu;

    public PauseMenu PauseMenu { get { return m_PauseMenu; } }

    public bool Activate
    {
        get
        {
            return Clickable;
        }
        set
        {
            Clickable = value;
        }
    }

    public int SetFrameDisabled
    { 
            set
            {
                FrameDisabled = value;
            }
    }

    /// <summary>
    /// m_PauseMenuPrefab must be set and contain a PauseMenu, since the lines after the check use
    /// m_PauseMenu directly.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        if (m_PauseMenuPrefab != null)
            m_PauseMenu = (Instantiate(m_PauseMenuPrefab) as GameObject).GetComponentInChildren<PauseMenu>();

        m_PauseMenu.MenuButton = this;
        m_SettingsMenu = m_PauseMenu.SettingsMenu;

        OnMouseClick = delegate(GuiBehavior ob)
        {
            action();
            return;
        };

        Clickable = false;
    }

    public void OnApplicationPause(bool paused)
    {
        if (paused && !IngameMenu.Instance.IsDialogueMenuActive)
        {
            // Pausing opens the menu only outside a finished level or after the summary; the
            // briefing, summary, dialogue, fail and guide screens each block it.
            if (!GameWorld.Instance.IsLevelFinished || IngameMenu.Instance.SummaryFinished)
            {
                if (IngameMenu.Instance.BriefingMenu.m_Visible)
                    return;

                if (IngameMenu.Instance.SummaryMenu.IsFullyShown || IngameMenu.Instance.SummaryMenu.IsShowing)
                    return;

                if (IngameMenu.Instance.IsDialogueMenuActive)
                    return;

                if (IngameMenu.Instance.FailScreen.Visible)
                    return;

                if (BuildConfig.ENABLE_GUIDE && IngameMenu.Instance.GuideMenu.Visable)
                    return;

                Debug.Log("Paused");
                action();
            }
        }
        else if (!paused)
        {
            // On resume only an open settings menu is closed, and the pause menu stays up.
            Debug.Log("Unpaused");

            if (m_SettingsMenu.gameObject.activeSelf)
                m_SettingsMenu.hide();
        }
    }

    public void action()
    {
        m_PauseMenu.show();
        if (m_SettingsMenu.gameObject.activeSelf)
            m_SettingsMenu.hide();

        SetFrameDisabled = 1;
        Activate = false;
    }
}
