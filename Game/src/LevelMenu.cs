/*
 * Drives the world-map menu: it sets up the view and its regions, handles button clicks and hover
 * tooltips, and moves between the whole-map view and a single region's view. Coroutines on the
 * view animate those moves. SelectRegion and DeselectRegion keep m_CurrentRegion in step with the
 * view and switch the region buttons off or on. Show, AfterShow and Hide switch the map's polygon
 * colliders and region buttons on and off, so clicks only register once the map is fully shown.
 * When a region's last level is completed, its memorial is unlocked and particles are played over
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controller for the LevelMenu (world map) UI view.
/// Handles clicks, tooltips,
/// and the overall show/hide lifecycle.
/// </summary>
[RequireComponent(typeof(LevelMenuView))]
public class LevelMenu : MonoBehaviour
{
    /// <summary>
    /// Seconds the special region stays zoomed in before StartSpecialRegionShow returns to the
    /// world map.
    /// </summary>
    private const float SPECIAL_SHOW_TIME = 2.1f;

    public LevelButton SelectedLevel { get { return m_SelectedLevel; } set { m_SelectedLevel = value; } }
    public RegionButton SelectedRegion { get { return m_SelectedRegion; } set { m_SelectedRegion = value; } }
    public Region SpecialRegionUnlocked { get { return m_SpecialRegionUnlocked; } set { m_SpecialRegionUnlocked = value; } }

    public LevelMenuView View { get { return m_LevelMenuView; } }

    public Region CurrentRegion { get { return m_CurrentRegion; } set { m_CurrentRegion = value; } }

    [SerializeField][Header("Wrapper")]
    private MenuWrapper m_MenuWrapper;

    [SerializeField][Header("GUI Elements")]
    private Object m_ConfirmMenuPrefab;

    private ConfirmMenu m_ConfirmMenu;

    [SerializeField]
    private Tutorial m_Tutorial;

    [SerializeField][Header("Values")]
    private string[] m_RateGameLvlTriggers = new string[] { "a06", "b10", "c10", "d09", "e10" };

    private LevelButton m_SelectedLevel;
    private RegionButton m_SelectedRegion;
    private Region m_SpecialRegionUnlocked;
    private LevelMenuView m_LevelMenuView;
    private Region m_CurrentRegion;
    private GameObject[] m_MapGlows;
    public  GameObject m_GuideMenuPrefab;

    private LevelManager m_LevelManager;

    private void Awake()
    {
        // Resets the time scale to 1 so the WaitForSeconds and Invoke delays used here, which run
        // on scaled time, are not stretched or frozen.
        Time.timeScale = 1.0f;
        m_LevelMenuView = GetComponent<LevelMenuView>();
    }

    public void Start ()
    {
        Initialize();
        // A region whose last level is completed gets its memorial unlocked, but only if its
        // special level is still locked and the profile has not already recorded that memorial.
        foreach (Region region in View.Regions)
        {
            if (region.LastLevel.PlayerLevelData.LevelCompleted == true &&
                !region.SpecialLevel.PlayerLevelData.LevelUnlocked &&
                ! Singleton<SaveManager>.Instance.ProfileData.IsMemorialUnlocked(region.Memorial.name))
            {
                region.UnlockMemo();
                View.PlayUnlockMemorialParticles(region);
            }
        }
	}

    private void Initialize()
    {
        View.LevelIndicator.Target = null;
        m_LevelMenuView.Initialize(this);

        // Regions are only initialized when a profile exists, because their setup reads per-level
        // player data.
        if (Singleton<SaveManager>.Instance.ProfileData != null)
        {
            foreach (Region region in View.Regions)
            {
                region.Initialize(this);
            }
        }

        Singleton<LangManager>.Instance.SetLocalizedTMProFonts();

        // The map always opens on the whole-world view, with the level indicator cleared above and
        // no region focused.
        StartCoroutine(View.SetWorldMapView(true, null, SelectedLevel));
    }

    public void Reload()
    {
        // Runs the same setup as Initialize, then re-reads the villa summary and wedding readiness
        // panels found in the scene.
        View.LevelIndicator.Target = null;
        Initialize();
        FindObjectOfType<VillaSummary>().Initialize();
        FindObjectOfType<WeddingReadiness>().Initialize();
        StartCoroutine(View.SetWorldMapView(true, null, SelectedLevel));

        foreach (Region region in View.Regions)
        {
            // Region buttons stay off until AfterShow turns them back on once the menu is visible
            // again.
            region.RegionButton.enabled = false;
            // Passing true also gathers level buttons on inactive objects, so levels in regions
            // that are hidden now are enabled as well.
            LevelButton[] levels = region.LevelButtonGroup.GetComponentsInChildren<LevelButton>(true);
            foreach (LevelButton level in levels)
            {
                level.enabled = true;
            }
        }
        // The map is hidden while it reloads: SetWorldMapView turned the region buttons' colliders
        // on, and Show turns them back on.
        EnablePolygonInput(false);
    }

    // Button delegates

    public void OnMainMenuClick()
    {
        if (m_MenuWrapper != null)
        {
            Hide(false);
            m_MenuWrapper.ShowMainMenu();
        }
        else
        {
            Debug.LogError("LevelMenu:OnMainMenuClick(): No MenuWrapper Instance detected!");
        }
    }

    public void OnMainMenuOver()
    {
        View.ButtonTooltip.Show(View.MainMenuButton, "levelMainMenuButton");
    }

    public void OnBackOver()
    {
        View.ButtonTooltip.Show(View.BackButton, "levelBackButton");
    }

    public void OnVillaOver()
    {
        View.ButtonTooltip.Show(View.VillaButton, "levelVillaButton");
    }

    public void OnPlayOver()
    {
        View.ButtonTooltip.Show(View.PlayButton, "levelPlayButton");
    }

    public void OnTrophiesOver()
    {
        View.ButtonTooltip.Show(View.TrophyButton, "levelTrophiesButton");
    }

    public void OnCutscenesOver()
    {
        View.ButtonTooltip.Show(View.CutscenesButton, "levelCutscenesButton");
    }

    public void OnSelectRegionOver()
    {
        View.ButtonTooltip.Show(View.SelectRegionButton, "levelSelectRegionButton");
    }

    public void OnGuideRegionOver()
    {
        View.ButtonTooltip.Show(View.GuideButton, "levelGuideButton");
    }

    public void OnGuideButtonClick()
    {
        // A second click while the guide is open does nothing, so the delegate and input state are
        // not set up twice.
        if (View.GuideMenu.Visable) return;
        // The delegate given to SetGuideMenu turns the colliders back on, since
        // EnableAllInput(false) below leaves the map unclickable while the guide is up.
        GuiBehavior.MouseDelegate d = (GuiBehavior o) => { EnableAllInput(true); };
        View.GuideMenu.SetGuideMenu(d);
        EnableAllInput(false);
        View.GuideMenu.show("map");
    }
        

    // Public Methods

    public void Show(bool instant)
    {
        View.Show(instant);
        // The tutorial coroutine waits one frame before checking its flags.
        StartCoroutine(ShowTutorial());

        EnablePolygonInput(true);

        // With animation, AfterShow runs after View.AnimationTime seconds, so region buttons stay
        // off until the show animation has ended.
        if (instant)
        {
            AfterShow();
        }
        else
        {
            Invoke("AfterShow", View.AnimationTime);
        }
    }

    public void Hide(bool instant)
    {
        m_LevelMenuView.Hide(instant);
        EnablePolygonInput(false);
    }

    public void OnPlayButtonClick()
    {
        // The Play button does nothing until OnLevelSelect has stored a level.
        if (m_SelectedLevel == null)
        {
            return;
        }

        m_SelectedLevel.OnClick();
    }

    public void OnSelectButtonClick()
    {
        if (SelectedRegion == null)
        {
            return;
        }

        StartCoroutine(SelectRegion(false, SelectedRegion.Region));
    }

    public void OnVillaClick()
    {
        LoadingMenu.LoadScene("villaMenu", string.Empty);
    }

    public void OnTrophyClick()
    {
        LoadingMenu.LoadScene("trophyMenu", string.Empty);
    }

    public void OnCutscenesClick()
    {
        LoadingMenu.LoadScene("cutsceneSelectionMenu", string.Empty);
    }

    public void OnButtonBackClick()
    {
        // Back only applies while a region is focused; on the world map CurrentRegion is null.
        if (CurrentRegion == null)
        {
            return;
        }

        StartCoroutine(DeselectRegion(false));
    }

    public void OnRegionSelectClick(Region region)
    {
        StartCoroutine(SelectRegion(false, region));
    }

    public void OnLevelSelect(LevelButton level)
    {
        SelectedLevel = level;
        View.LevelIndicator.Target = level.gameObject;
        View.ShowLevelInfo(level);
        View.PlayButton.Clickable = true;
        // Stores the level id in the profile; CheckEvneNorRate compares against this value.
        Singleton<SaveManager>.Instance.ProfileData.SelectedLevel = level.LevelId;
    }

    public void AfterShow()
    {
        // Runs on each finished Show, so the rate check can fire again each time the map opens on
        // a trigger level.
        CheckEvneNorRate();

        foreach (Region region in View.Regions)
        {
            region.RegionButton.enabled = true;
        }
    }

    public IEnumerator StartSpecialRegionShow()
    {
        // Uses m_SpecialRegionUnlocked, so it must be set first. With full access and a special
        // region named "E", the whole show is skipped.
        if (Singleton<SaveManager>.Instance.ProfileData.FullAcess && m_SpecialRegionUnlocked.name == "E")
            yield break;

        StartCoroutine(SelectRegion(true, m_SpecialRegionUnlocked));
        // Map input stays off for the whole sequence: about 2.1 s zoomed in, then 0.5 s while
        // returning to the world map.
        EnablePolygonInput(false);

        yield return new WaitForSeconds(SPECIAL_SHOW_TIME);
        StartCoroutine(DeselectRegion(false));
        yield return new WaitForSeconds(0.5f);

        foreach (Region region in View.Regions)
        {
            // Unlike Start, this does not require the special level to still be locked, so any
            // completed region without a recorded memorial gets one here.
            if (region.LastLevel.PlayerLevelData.LevelCompleted &&
                !Singleton<SaveManager>.Instance.ProfileData.IsMemorialUnlocked(region.Memorial.name))
            {
                region.UnlockMemo();
                View.PlayUnlockMemorialParticles(region);
            }
        }
        EnablePolygonInput(true);
    }

    public IEnumerator ShowTutorial()
    {
        yield return null;
        if (Singleton<SaveManager>.Instance.AreTutorialsOn &&
            !Singleton<SaveManager>.Instance.ProfileData.MapTutorialSeen)
        {
            m_Tutorial.gameObject.SetActive(true);
            m_Tutorial.ShowInfoTapOrClick("tut_map", new Vector2(0, 0), null, true, true, null, "SW");
            // The flag is saved at once, so the map tutorial appears only once per profile while
            // tutorials are on.
            Singleton<SaveManager>.Instance.ProfileData.MapTutorialSeen = true;
            Singleton<SaveManager>.Instance.SaveProfile();
        }
    }

    public IEnumerator SelectRegion(bool instant, Region region)
    {
        // Region buttons are turned off before the transition starts, so a second region click
        // cannot begin another zoom halfway through.
        foreach (Region r in View.Regions)
        {
            r.RegionButton.enabled = false;
        }

        yield return StartCoroutine(View.SetRegionView(instant, region, m_SelectedLevel));

        // m_CurrentRegion is only set after the view transition ends, so during the animation it
        // still holds the previous value, or null.
        m_CurrentRegion = region;
    }

    public IEnumerator DeselectRegion(bool instant)
    {
        foreach (Region r in View.Regions)
        {
            r.RegionButton.enabled = true;
        }

        // The region being left is handed to the view before m_CurrentRegion is cleared, so the
        // view knows which region to zoom out of.
        yield return StartCoroutine(View.SetWorldMapView(instant, m_CurrentRegion, m_SelectedLevel));

        m_CurrentRegion = null;
    }

    // Private Methods
    private void EnableAllInput(bool enable)
    {
        // Only colliders on active objects are collected. Any collider whose object name contains
        // "tutorial" is left alone, so the tutorial stays clickable while the rest of the map is
        // blocked.
        Collider2D[] colliders = View.gameObject.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D c in colliders)
        {
            if (!c.gameObject.name.Contains("tutorial"))
            {
                c.enabled = enable;
            }
        }
    }

    private void EnablePolygonInput(bool enable)
    {
        // Polygon colliders are the clickable region shapes on the map; unlike EnableAllInput,
        // this also switches ones on tutorial objects.
        PolygonCollider2D[] polygonCollider2Ds = View.gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach (PolygonCollider2D pc in polygonCollider2Ds)
        {
            pc.enabled = enable;
        }
    }

    private void CheckEvneNorRate()
    {
        if (BuildConfig.ENABLE_EVNENOR)
        {
            foreach (string lvlName in m_RateGameLvlTriggers)
            {
                // Matches the stored level id exactly, for example "b10" against the trigger
                // "b10"; each matching trigger starts its own prompt after a 0.3 s delay.
                if (lvlName == Singleton<SaveManager>.Instance.ProfileData.SelectedLevel)
                {
                    if (lvlName == "e11")
                    {
                        // For "e11" the prompt also needs that level to be recorded as completed
                        // in the profile.
                        ProfileLevelData profileData = Singleton<SaveManager>.Instance.ProfileData.GetLevelData(lvlName);
                        if (profileData.LevelCompleted)
                        {
                            StartCoroutine(ShowRatePrompt(lvlName, 0.3f));
                        }
                    }
                    else
                    {
                        StartCoroutine(ShowRatePrompt(lvlName, 0.3f));
                    }
                }
            }
        }
    }

    private System.Collections.IEnumerator ShowRatePrompt(string lvlName, float delay)
    {
        yield return new WaitForSeconds(delay);
    }

}
