/*
 * Picks at scene start which of the main menu and level menu is visible, going by the static VIEW
 * value, which keeps its value across scene loads; afterwards it forwards show, reload and layout
 * calls to those two menus.
 */
using UnityEngine;

/// <summary>
/// Wrapper for the legacy mainMenu.unity scene.
/// </summary>
public class MenuWrapper : MonoBehaviour
{
	#region Enums
	public enum VIEW_TYPES
	{
		MainMenu,
		LevelMenuWorldMap,
		LevelMenuRegionMap,
		IN_APP
	}
	#endregion

	#region Attributes (Public)
	/// <summary>
	/// Because this is static, a value set before this scene loads is the one Start reads; nothing
	/// in this class writes it.
	/// </summary>
	public static VIEW_TYPES VIEW = VIEW_TYPES.MainMenu;
	#endregion
	
	#region Attributes (Private)
	[SerializeField]
	private MainMenu m_MainMenu;

	[SerializeField]
	private LevelMenu m_LevelMenu;
	#endregion

	#region Methods (Built-In)
	void Start()
	{
		// Both serialized references are required; if either is missing, Start logs the error and
		// leaves the menus as the scene set them up.
		if(m_MainMenu == null || m_LevelMenu == null)
		{
			Debug.LogError("MenuWrapper: You need to attach both MainMenu and LevelMenu Instances!");
			return;
		}

		// IN_APP has no case here, so for that value Start neither hides nor shows a menu.
		switch(VIEW)
		{
		case VIEW_TYPES.MainMenu:
			m_LevelMenu.Hide(true);
			m_MainMenu.View.StartRimAnimation();

			// While the main menu is shown, the region level numbers start fully transparent.
			foreach(Region region in m_LevelMenu.View.Regions)
				Utils.SetOpacity(region.RegionButton.LevelNumber, 0.0f, true);
			break;
		case VIEW_TYPES.LevelMenuWorldMap:
			StartCoroutine(m_LevelMenu.ShowTutorial());
			m_MainMenu.Hide(true);
			break;
		case VIEW_TYPES.LevelMenuRegionMap:
			m_MainMenu.Hide(true);
			Region selectedRegion = FindCurrentRegion(m_LevelMenu.SelectedLevel);
			// A region is selected only when the selected level button belongs to one of the
			// regions.
			if(selectedRegion != null)
			{
				StartCoroutine(m_LevelMenu.SelectRegion(true, FindCurrentRegion(m_LevelMenu.SelectedLevel)));
			}
			break;
		}
	}
	#endregion

	#region Methods (Public)
	public void ShowMainMenu()
	{
		if(m_MainMenu != null)
			m_MainMenu.Show(false);
		else
			Debug.LogError("MenuWrapper: No MainMenu Instance detected!");
	}

	public void ShowLevelMenu()
	{
		if(m_LevelMenu != null)
			m_LevelMenu.Show(false);
		else
			Debug.LogError("MenuWrapper: No LevelMenu Instance detected!");
	}

	public void ReloadLevelMenu()
	{
		m_LevelMenu.Reload();
	}

	public void RecalculateGuiResponsiveVars()
	{
		m_LevelMenu.View.UpdateResponsiveVars();
	}
	#endregion

	#region Methods (Private)
	/// <summary>
	/// Returns the first region whose HasButton accepts the button, or null when none does.
	/// </summary>
	private Region FindCurrentRegion(LevelButton level)
	{
		foreach(Region region in m_LevelMenu.View.Regions)
		{
			if(region.HasButton(level))
			{
				return region;
			}
		}
		return null;
	}
	#endregion
}
