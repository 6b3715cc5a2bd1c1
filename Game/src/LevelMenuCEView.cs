/*
 * Holds the extras menu widgets and wires their mouse events to the LevelMenuCE controller. The
 * controller calls Initialize once from Start. Each top button gets three handlers: click goes to
 * a controller action, enter to a controller tooltip handler, and exit hides the tooltip. Every
 * level button is handed the controller, and every ILocalizable found in the scene is localized.
 * The controller also calls back in to place the level info panel and to hide buttons when extras
 * are locked.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LevelMenuCE))]
public class LevelMenuCEView : MonoBehaviour
{
	/// <summary>
	/// Filled in Initialize before LocalizeAll iterates it; it is null until then.
	/// </summary>
	private IList<ILocalizable> m_LocalizableObjects;

	[SerializeField, Header("GUI Buttons")] private GuiBehavior m_MainMenuButton;
	[SerializeField] private GuiBehavior m_PlayButton;
	[SerializeField] private GuiBehavior m_CutscenesButton;
	[SerializeField] private GuiBehavior m_VillaButton;
	[SerializeField] private GuiBehavior m_TrophyButton;
    [SerializeField] private GuiBehavior m_GuideButton;

	[SerializeField, Header("GUI Elements")] private LevelInfo m_LevelInfo;
	[SerializeField] private ButtonsTooltip m_ButtonTooltip;
	[SerializeField] private GameObject m_ExtrasLockedInfo;

	/// <summary>
	/// Assigned in the inspector; the controller scans them in its special-level check and hides
	/// them all when extras are locked.
	/// </summary>
	[SerializeField] private LevelButtonCE[] m_LevelButtons;
    [SerializeField] private GuideMenu m_GuideMenu;

    [SerializeField, Header("Other")] private LevelIndicator m_levelIndicator;

	/// <summary>
	/// The button lambdas read this field rather than a parameter, so it must be set before any
	/// event fires.
	/// </summary>
	private LevelMenuCE m_LevelMenuCEController;

	public GuiBehavior MainMenuButton
	{
		get { return m_MainMenuButton; }
	}
	
	public GuiBehavior PlayButton
	{
		get { return m_PlayButton; }
	}

	public GuiBehavior CutscenesButton
	{
		get { return m_CutscenesButton; }
	}
	
	public GuiBehavior VillaButton
	{
		get { return m_VillaButton; }
	}
	
	public GuiBehavior TrophyButton
	{
		get { return m_TrophyButton; }
	}

	public GuiBehavior GuideButton
	{
		get { return m_GuideButton; }
	}
	
	public LevelInfo LevelInfo
	{
		get { return m_LevelInfo; }
	}
	
	public ButtonsTooltip ButtonTooltip
	{
		get { return m_ButtonTooltip; }
	}

	public GameObject ExtrasLockedInfo
	{
		get { return m_ExtrasLockedInfo; }
	}
	
	public LevelButtonCE[] LevelButtons
	{
		get { return m_LevelButtons; }
	}
	
	public GuideMenu GuideMenu
	{
		get { return m_GuideMenu; }
	}
	
	public LevelIndicator LevelIndicator
	{
		get { return m_levelIndicator; }
	}

	private IList<ILocalizable> LocalizableObjects
	{
		get { return m_LocalizableObjects; }
		set { m_LocalizableObjects = value; }
	}

	public void Initialize(LevelMenuCE controller)
	{
		m_LevelMenuCEController = controller;
		
		// SetupButtonActions uses m_LevelMenuCEController, so the assignment above must come
		// first.
		SetupButtonActions(m_LevelMenuCEController);

		LocalizableObjects = InterfaceHelper.FindObjects<ILocalizable>(false);
		LocalizeAll();

		// When the guide is disabled the button is hidden, and its handlers are also skipped in
		// SetupButtonActions.
		if (!BuildConfig.ENABLE_GUIDE)
		{
			m_GuideButton.gameObject.SetActive(false);
        }

		// The locked-extras panel is optional; when present, its child TextMeshPro text is set
		// from the "CEAccessLocked" key and given the localized font.
		if (m_ExtrasLockedInfo != null)
		{
			var tmText = m_ExtrasLockedInfo.GetComponentInChildren<TMPro.TextMeshPro>();
			tmText.text = Singleton<LangManager>.Instance.GetText("CEAccessLocked");
			Utils.LocalizeTMProFont(tmText);
		}
	}

	private void SetupButtonActions(LevelMenuCE controller)
	{
		m_MainMenuButton.OnMouseClick += (p) =>
		{
			m_LevelMenuCEController.OnMainMenuClick();
		};
		m_MainMenuButton.OnMouseEnter += (p) =>
		{
			m_LevelMenuCEController.OnMainMenuOver();
		};
		m_MainMenuButton.OnMouseExit += (p) =>
		{
			m_ButtonTooltip.Hide();
		};

		
		m_PlayButton.OnMouseClick += (p) =>
		{
			m_LevelMenuCEController.OnPlayButtonClick();
		};
		m_PlayButton.OnMouseEnter += (p) =>
		{
			m_LevelMenuCEController.OnPlayOver();
		};
		m_PlayButton.OnMouseExit += (p) =>
		{
			m_ButtonTooltip.Hide();
		};


		m_CutscenesButton.OnMouseClick += (p) =>
		{
			m_LevelMenuCEController.OnCutscenesClick();
		};
		m_CutscenesButton.OnMouseEnter += (p) =>
		{
			m_LevelMenuCEController.OnCutscenesOver();
		};
		m_CutscenesButton.OnMouseExit += (p) =>
		{
			m_ButtonTooltip.Hide();
		};
		
		
		m_VillaButton.OnMouseClick += (p) =>
		{
			m_LevelMenuCEController.OnVillaClick();
		};
		m_VillaButton.OnMouseEnter += (p) =>
		{
			m_LevelMenuCEController.OnVillaOver();
		};
		m_VillaButton.OnMouseExit += (p) =>
		{
			m_ButtonTooltip.Hide();
		};
		
		
		m_TrophyButton.OnMouseClick += (p) =>
		{
			m_LevelMenuCEController.OnTrophyClick();
		};
		m_TrophyButton.OnMouseEnter += (p) =>
		{
			m_LevelMenuCEController.OnTrophiesOver();
		};
		m_TrophyButton.OnMouseExit += (p) =>
		{
			m_ButtonTooltip.Hide();
		};

		// The guide button is wired only when both the CE and ENABLE_GUIDE flags are set.
		if(BuildConfig.CE && BuildConfig.ENABLE_GUIDE)
        {
			m_GuideButton.OnMouseClick += (p) =>
			{
				m_LevelMenuCEController.OnGuideButtonClick();
			};
			m_GuideButton.OnMouseEnter += (p) =>
			{
				m_LevelMenuCEController.OnGuideRegionOver();
			};
			m_GuideButton.OnMouseExit += (p) =>
			{
				m_ButtonTooltip.Hide();
			};
		}

		// Each level button receives the controller so it can report back to it.
		foreach (LevelButtonCE button in m_LevelButtons)
		{
			button.Initialize(m_LevelMenuCEController);
		}
	}

	/// <summary>
	/// Places the info panel 150 units below a button in the upper screen area, and 150 above
	/// otherwise, so it stays on screen. Example: a button at y=400 in the upper area puts the
	/// panel at y=250.
	/// </summary>
	public void ShowLevelInfo(LevelButtonCE lvlButton)
	{
		if (Utils.IsInUpperScreenPosition(lvlButton.transform))
        {
			m_LevelInfo.transform.position = lvlButton.transform.position - new Vector3(0, 150f, 0);
		}
        else
        {
			m_LevelInfo.transform.position = lvlButton.transform.position + new Vector3(0, 150f, 0);
		}
		m_LevelInfo.Show(lvlButton);
	}


	public void HideLevelButtons()
	{
		foreach (LevelButtonCE lvlBtn in m_LevelButtons)
		{
			lvlBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only the trophy, villa and cutscene buttons are hidden; main menu, play and guide stay
	/// active.
	/// </summary>
	public void HideCEButtons()
	{
		m_TrophyButton.gameObject.SetActive(false);
		m_VillaButton.gameObject.SetActive(false);
		m_CutscenesButton.gameObject.SetActive(false);
	}

	private void LocalizeAll()
	{
		foreach (ILocalizable localizable in LocalizableObjects)
		{
			localizable.Localize();
		}
	}
}
