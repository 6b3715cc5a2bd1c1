/*
 * Drives the visual side of a level-select menu. It forwards button events to a LevelMenu
 * controller, places info popups next to map buttons, and slides and fades whole UI groups on or
 * off screen. Initialize must run first: it subscribes the button handlers, localizes every
 * ILocalizable found, caches the GuiResponsive components and hides the region info, and Show,
 * Hide and UpdateResponsiveVars all rely on those cached components. SetRegionView and
 * SetWorldMapView are coroutines that switch between a zoomed region and the world map. Both
 * views, and PlayUnlockMemorialParticles, take entries out of the shared UnlockParticles list once
 * they have played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity keeps a LevelMenu on the same GameObject, but the controller used here is the one passed
/// to Initialize, not one looked up from this object.
/// </summary>
[RequireComponent( typeof( LevelMenu ) )]
public class LevelMenuView : MonoBehaviour
{
    /* Takes care of raw UI handling.
     */

    // GUI Buttons
    [SerializeField][Header( "GUI Buttons" )] private GuiBehavior m_MainMenuButton = null;
    /// <summary>
    /// Every button field is dereferenced without a null check somewhere in Initialize, including
    /// the guide button, so each one has to be assigned in the inspector.
    /// </summary>
    public GuiBehavior MainMenuButton { get { return m_MainMenuButton; } }

    [SerializeField] private GuiBehavior m_PlayButton = null;
    public GuiBehavior PlayButton { get { return m_PlayButton; } }

    [SerializeField] private GuiBehavior m_BackButton = null;
    public GuiBehavior BackButton { get { return m_BackButton; } }

    [SerializeField] private GuiBehavior m_CutscenesButton = null;
    public GuiBehavior CutscenesButton { get { return m_CutscenesButton; } }

    [SerializeField] private GuiBehavior m_VillaButton = null;
    public GuiBehavior VillaButton { get { return m_VillaButton; } }

    [SerializeField] private GuiBehavior m_TrophyButton = null;
    public GuiBehavior TrophyButton { get { return m_TrophyButton; } }

    [SerializeField] private GuiBehavior m_GuideButton = null;
    public GuiBehavior GuideButton { get { return m_GuideButton; } }

    [SerializeField] private GuiBehavior m_SelectRegionButton = null;
    public GuiBehavior SelectRegionButton { get { return m_SelectRegionButton; } }
    // Responsive behaviors for the above
    private GuiResponsive m_LevelInfoResponsive = null;
    private GuiResponsive m_RegionInfoResponsive = null;
    private GuiResponsive m_MainMenuButtonResponsive = null;
    private GuiResponsive m_PlayButtonResponsive = null;
    private GuiResponsive m_BackButtonResponsive = null;
    private GuiResponsive m_GuideButtonResponsive = null;
    private GuiResponsive m_CutscenesButtonResponsive = null;
    private GuiResponsive m_VillaButtonResponsive = null;
    private GuiResponsive m_TrophyButtonResponsive = null;
    private GuiResponsive m_SelectRegionButtonResponsive = null;
    private GuiResponsive m_VillaSummaryResponsive = null;


    // GUI Elements
    [SerializeField] [Header( "GUI Elements" )] private LevelInfo m_LevelInfo = null;
    public LevelInfo LevelInfo { get { return m_LevelInfo; } }

    [SerializeField] private ButtonsTooltip m_ButtonTooltip = null;
    public ButtonsTooltip ButtonTooltip { get { return m_ButtonTooltip; } }

    [SerializeField] private RegionInfo m_RegionInfo = null;
    public RegionInfo RegionInfo { get { return m_RegionInfo; } }

    [SerializeField] private GuideMenu m_GuideMenu = null;
    public GuideMenu GuideMenu { get { return m_GuideMenu; } }

    /// <summary>
    /// Part of the group that slides with the play button, and it also fades with the region
    /// buttons during transitions.
    /// </summary>
    [SerializeField] private GameObject m_VillaSummary = null;


    // Regions
    [SerializeField] [Header( "Regions" )] private Region[] m_Regions = null;
    /// <summary>
    /// AnimateTransition, SetWorldMapView and ResetRegionButtonsFrames iterate this array, so it
    /// must be assigned, even if it is empty.
    /// </summary>
    public Region[] Regions { get { return m_Regions; } }

    // Animation
    [SerializeField] [Header( "Animation" )] private float m_AnimationTime = 0.5f;
    /// <summary>
    /// The same duration and curve are passed to every moveX tween and LeanFadeTo call in the
    /// animated branch of AnimateTransition.
    /// </summary>
    [SerializeField] private LeanTweenType m_AnimationCurve = LeanTweenType.linear;

    public float AnimationTime { get { return m_AnimationTime; } }

    // Other
    [SerializeField] [Header( "Other" )] private GameObject m_Blur = null;
    public GameObject Blur { get { return m_Blur; } }

    [SerializeField] private LevelIndicator m_levelIndicator = null;
    public LevelIndicator LevelIndicator { get { return m_levelIndicator; } }

    [SerializeField] private GameObject m_UnlockParticlesPrefab = null;
    public GameObject UnlockParticlesPrefab { get { return m_UnlockParticlesPrefab; } }
    // Particles when unlocking a level (or the memorial)
    private List<LevelUnlockParticles> m_UnlockParticles = new List<LevelUnlockParticles>();
    /// <summary>
    /// An entry is removed as soon as it is activated, so each particle effect plays once.
    /// Assigning null turns off all particle handling in the view switches and in
    /// PlayUnlockMemorialParticles.
    /// </summary>
    public List<LevelUnlockParticles> UnlockParticles { get { return m_UnlockParticles; } set { m_UnlockParticles = value; } }

    // Effects in the map
    private GameObject[] m_MapGlows = null;

    // The level menu controller
    private LevelMenu m_LevelMenuController;

    // List of all localizable objects
    IList<ILocalizable> m_LocalizableObjects = null;
    /// <summary>
    /// Assigned once in Initialize and read by LocalizeAll.
    /// </summary>
    private IList<ILocalizable> LocalizableObjects { get { return m_LocalizableObjects; } set { m_LocalizableObjects = value; } }


    /// <summary>
    /// The controller must be stored before any click arrives, because the button lambdas read
    /// m_LevelMenuController when an event fires, not when they are subscribed. SetupResponsiveVars
    /// has to run before Show, Hide or UpdateResponsiveVars, which use the cached components.
    /// Calling Initialize twice would subscribe every handler twice, so each click would reach the
    /// controller twice.
    /// </summary>
    public void Initialize( LevelMenu controller )
    {
        // Store a reference to the LevelMenu
        m_LevelMenuController = controller;
        // Setup the action for the needed buttons
        this.SetupButtonActions( m_LevelMenuController );
        // Get all the localizable stuff
        this.LocalizableObjects = InterfaceHelper.FindObjects<ILocalizable>( false );
        this.LocalizeAll();
        // Setup responsive UI
        this.SetupResponsiveVars();
        // Hide the regioninfo
        m_RegionInfo.Hide();
        // CE
        this.CheckCE();
    }

    /// <summary>
    /// Uses the exact inverse of the condition in SetupButtonActions, so the guide button is hidden
    /// in precisely the builds where it gets no handlers.
    /// </summary>
    private void CheckCE()
    {
        if ( !BuildConfig.CE || !BuildConfig.ENABLE_GUIDE )
        { m_GuideButton.gameObject.SetActive( false ); }
    }

    /// <summary>
    /// Each button sends click and enter to the controller, and exit hides the shared tooltip. The
    /// controller argument is not captured; the lambdas go through the field.
    /// </summary>
    private void SetupButtonActions( LevelMenu controller )
    {
        m_MainMenuButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnMainMenuClick(); };
        m_MainMenuButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnMainMenuOver(); };
        m_MainMenuButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        m_PlayButton.OnMouseClick += (GuiBehavior o) => {
            m_LevelMenuController.OnPlayButtonClick();
        };
        m_PlayButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnPlayOver(); };
        m_PlayButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        m_BackButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnButtonBackClick(); };
        m_BackButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnBackOver(); };
        m_BackButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        m_CutscenesButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnCutscenesClick(); };
        m_CutscenesButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnCutscenesOver(); };
        m_CutscenesButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        m_VillaButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnVillaClick(); };
        m_VillaButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnVillaOver(); };
        m_VillaButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        m_TrophyButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnTrophyClick(); };
        m_TrophyButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnTrophiesOver(); };
        m_TrophyButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        m_SelectRegionButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnSelectButtonClick(); };
        m_SelectRegionButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnMainMenuOver(); };
        m_SelectRegionButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };

        // The guide handlers exist only when both flags are set; in other builds CheckCE
        // deactivates the button.
        if ( BuildConfig.CE && BuildConfig.ENABLE_GUIDE )
        {
            m_GuideButton.OnMouseClick += (GuiBehavior o) => { m_LevelMenuController.OnGuideButtonClick(); };
            m_GuideButton.OnMouseEnter += (GuiBehavior o) => { m_LevelMenuController.OnGuideRegionOver(); };
            m_GuideButton.OnMouseExit += (GuiBehavior o) => { m_ButtonTooltip.Hide(); };
        }
    }

    /// <summary>
    /// GetComponent returns null for an object without GuiResponsive, and each later use either
    /// checks for that or expects the component to be there.
    /// </summary>
    private void SetupResponsiveVars()
    {
        m_LevelInfoResponsive = m_LevelInfo.GetComponent<GuiResponsive>();
        m_RegionInfoResponsive = m_RegionInfo.GetComponent<GuiResponsive>();
        m_PlayButtonResponsive = m_PlayButton.GetComponent<GuiResponsive>();
        m_MainMenuButtonResponsive = m_MainMenuButton.GetComponent<GuiResponsive>();
        m_BackButtonResponsive = m_BackButton.GetComponent<GuiResponsive>();
        m_CutscenesButtonResponsive = m_CutscenesButton.GetComponent<GuiResponsive>();
        m_VillaButtonResponsive = m_VillaButton.GetComponent<GuiResponsive>();
        m_TrophyButtonResponsive = m_TrophyButton.GetComponent<GuiResponsive>();
        m_SelectRegionButtonResponsive = m_SelectRegionButton.GetComponent<GuiResponsive>();
        m_VillaSummaryResponsive = m_VillaSummary.GetComponent<GuiResponsive>();
        m_GuideButtonResponsive = m_GuideButton.GetComponent<GuiResponsive>();

        // Disable these by default.
        if ( m_LevelInfoResponsive != null ) { m_LevelInfoResponsive.IsActive = false; }
        // EnableResponsiveVars never touches these two, so after this they stay inactive for good.
        // Only the Set calls in UpdateResponsiveVars affect them.
        if ( m_RegionInfoResponsive != null ) { m_RegionInfoResponsive.IsActive = false; }
    }

    /// <summary>
    /// Turns the per-element responsive layout on or off. It must be off while elements are moved
    /// by hand, or their positions would be overwritten.
    /// </summary>
    private void EnableResponsiveVars( bool enable )
    {
        if ( m_MainMenuButtonResponsive != null ) { m_MainMenuButtonResponsive.IsActive = enable; }
        if ( m_PlayButtonResponsive != null ) { m_PlayButtonResponsive.IsActive = enable; }
        if ( m_BackButtonResponsive != null ) { m_BackButtonResponsive.IsActive = enable; }
        if ( m_CutscenesButtonResponsive != null ) { m_CutscenesButtonResponsive.IsActive = enable; }
        if ( m_VillaButtonResponsive != null ) { m_VillaButtonResponsive.IsActive = enable; }
        if ( m_TrophyButtonResponsive != null ) { m_TrophyButtonResponsive.IsActive = enable; }
        if ( m_SelectRegionButtonResponsive != null ) { m_SelectRegionButtonResponsive.IsActive = enable; }
        if ( m_VillaSummaryResponsive != null ) { m_VillaSummaryResponsive.IsActive = enable; }

        // The guide button's responsive is toggled only when both CE and ENABLE_GUIDE are set.
        // In other builds the button is hidden and it is left as it is here.
        if ( BuildConfig.CE && BuildConfig.ENABLE_GUIDE )
        { if ( m_GuideButtonResponsive != null ) { m_GuideButtonResponsive.IsActive = enable; } }
    }

    /// <summary>
    /// UpdateResponsiveVars applies the layout and then pushes every element 800 units off screen.
    /// AnimateTransition then moves each one back by the same 800. For example, a play button laid
    /// out at x = 100 goes to -700 and then returns to 100. The responsive components are switched
    /// off during the move and switched on again at the end.
    /// </summary>
    public void Show( bool instant )
    {
        // Fix responsive stuff after the window has loaded
        this.UpdateResponsiveVars();

        // Disable responsive vars
        this.EnableResponsiveVars( false );
        // Translate all the UI elements to their "default" position
        this.AnimateTransition( instant, true );
        // Enable them again once they are in the right position
        this.EnableResponsiveVars( true );
    }

    /// <summary>
    /// Responsive layout is switched off before the move and left off, so the elements stay at
    /// their off-screen positions until Show runs again.
    /// </summary>
    public void Hide( bool instant )
    {
        // Disable responsive vars
        this.EnableResponsiveVars( false );
        // Translate all the UI elements out of the screen
        this.AnimateTransition( instant, false );
    }

    /// <summary>
    /// Each responsive is enabled only long enough for Set to compute its position, then disabled
    /// so the manual shift below is not undone. If LevelInfo or RegionInfo has no GuiResponsive,
    /// the Set call throws.
    /// </summary>
    public void UpdateResponsiveVars()
    {
        // Enable all vars so they can be updated
        this.EnableResponsiveVars( true );
        // Update the responsive variables
        m_LevelInfoResponsive.Set();
        m_RegionInfoResponsive.Set();
        m_PlayButtonResponsive.Set();
        m_MainMenuButtonResponsive.Set();
        m_BackButtonResponsive.Set();
        m_CutscenesButtonResponsive.Set();
        m_VillaButtonResponsive.Set();
        m_TrophyButtonResponsive.Set();
        m_SelectRegionButtonResponsive.Set();
        m_VillaSummaryResponsive.Set();
        if ( BuildConfig.CE && BuildConfig.ENABLE_GUIDE ) { m_GuideButtonResponsive.Set(); }
        // Disable them again
        this.EnableResponsiveVars( false );

        // Move everything out of screen
        Vector3 amount = new Vector3( -800f, 0, 0 );

        m_LevelInfo.transform.Translate( amount );
        m_RegionInfo.transform.Translate( amount );
        m_PlayButton.transform.Translate( amount );
        m_SelectRegionButton.transform.Translate( amount );
        m_VillaSummary.transform.Translate( amount );

        m_MainMenuButton.transform.Translate( -amount );
        m_BackButton.transform.Translate( -amount );
        m_CutscenesButton.transform.Translate( -amount );
        m_VillaButton.transform.Translate( -amount );
        m_TrophyButton.transform.Translate( -amount );
        m_GuideButton.transform.Translate( -amount );
    }

    /// <summary>
    /// The popup is placed 150 units away from the button, toward the middle of the screen. A
    /// button in the upper half at y = 900 puts the info at y = 750; a lower button at y = 200 puts
    /// it at y = 350.
    /// </summary>
    public void ShowLevelInfo( LevelButton lvlButton )
    {
        // Set LevelInfo position
        if ( Utils.IsInUpperScreenPosition( lvlButton.transform ) )
        {
            m_LevelInfo.transform.position = lvlButton.transform.position - new Vector3( 0, 150, 0 );
        }
        else
        {
            m_LevelInfo.transform.position = lvlButton.transform.position + new Vector3( 0, 150, 0 );
        }

        // Show the level info
        m_LevelInfo.Show( lvlButton );
    }

    /// <summary>
    /// Uses the same placement rule as ShowLevelInfo, measured from the region's own button.
    /// </summary>
    public void ShowRegionInfo( Region r )
    {
        // Set RegionInfo position
        if ( Utils.IsInUpperScreenPosition( r.RegionButton.transform ) )
        {
            m_RegionInfo.transform.position = r.RegionButton.transform.position - new Vector3( 0, 150, 0 );
        }
        else
        {
            m_RegionInfo.transform.position = r.RegionButton.transform.position + new Vector3( 0, 150, 0 );
        }

        // Show the region info
        m_RegionInfo.Show( r );
    }

    /// <summary>
    /// The offset is +800 when showing and -800 when hiding. The first group moves by +offset and
    /// the second group by -offset, which reverses the shift made in UpdateResponsiveVars. The
    /// instant branch translates and sets opacity at once. The animated branch tweens the world x
    /// position over m_AnimationTime and also moves the tooltip.
    /// </summary>
    private void AnimateTransition( bool instant, bool show )
    {
        float offset;

        if ( show )
        {
            offset = 800;
        }
        else
        {
            offset = -800;
        }

        Vector3 amount = new Vector3( offset, 0, 0 );

        // Apply translations
        if ( instant )
        {
            m_LevelInfo.transform.Translate( amount );
            m_RegionInfo.transform.Translate( amount );
            m_PlayButton.transform.Translate( amount );
            m_SelectRegionButton.transform.Translate( amount );
            m_VillaSummary.transform.Translate( amount );

            m_MainMenuButton.transform.Translate( -amount );
            m_BackButton.transform.Translate( -amount );
            m_CutscenesButton.transform.Translate( -amount );
            m_VillaButton.transform.Translate( -amount );
            m_TrophyButton.transform.Translate( -amount );
            m_GuideButton.transform.Translate( -amount );

            foreach ( Region r in this.Regions )
            {
                // When hiding, a region whose button is inactive in the hierarchy has its whole
                // object faded as well. Otherwise, and always when showing, only the region
                // button's opacity changes.
                if ( !show && !r.RegionButton.gameObject.activeInHierarchy )
                { Utils.SetOpacity( r.gameObject, Utils.ToInt( show ), true ); }
                Utils.SetOpacity( r.RegionButton.gameObject, Utils.ToInt( show ), true );
            }

            Utils.SetOpacity( m_VillaSummary.gameObject, Utils.ToInt( show ), true );
            Utils.SetOpacity( m_levelIndicator.gameObject, Utils.ToInt( show ), true );
        }
        else
        {
            // Each target is computed from the current world x at the time of the call. If a
            // previous tween is still running, the new one starts from that mid-flight position
            // and shifts its end point.
            LeanTween.moveX( m_LevelInfo.gameObject, m_LevelInfo.transform.position.x + offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_ButtonTooltip.gameObject, m_ButtonTooltip.transform.position.x + offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_RegionInfo.gameObject, m_RegionInfo.transform.position.x + offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_PlayButton.gameObject, m_PlayButton.transform.position.x + offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_SelectRegionButton.gameObject, m_SelectRegionButton.transform.position.x + offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_VillaSummary.gameObject, m_VillaSummary.transform.position.x + offset, m_AnimationTime ).tweenType = m_AnimationCurve;

            LeanTween.moveX( m_MainMenuButton.gameObject, m_MainMenuButton.transform.position.x - offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_BackButton.gameObject, m_BackButton.transform.position.x - offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_CutscenesButton.gameObject, m_CutscenesButton.transform.position.x - offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_VillaButton.gameObject, m_VillaButton.transform.position.x - offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            LeanTween.moveX( m_TrophyButton.gameObject, m_TrophyButton.transform.position.x - offset, m_AnimationTime ).tweenType = m_AnimationCurve;
            // The guide button is tweened under the same build condition that keeps it visible in
            // CheckCE.
            if ( BuildConfig.CE && BuildConfig.ENABLE_GUIDE )
            { LeanTween.moveX( m_GuideButton.gameObject, m_GuideButton.transform.position.x - offset, m_AnimationTime ).tweenType = m_AnimationCurve; }

            foreach ( Region r in this.Regions )
            {
                // Uses the same rule as the instant branch, but fades over m_AnimationTime with
                // the configured curve.
                if ( !show && !r.RegionButton.gameObject.activeInHierarchy )
                { Utils.LeanFadeTo( r.gameObject, Utils.ToInt( show ), m_AnimationTime, true, true, m_AnimationCurve ); }
                Utils.LeanFadeTo( r.RegionButton.gameObject, Utils.ToInt( show ), m_AnimationTime, true, true, m_AnimationCurve );
            }

            Utils.LeanFadeTo( m_VillaSummary.gameObject, Utils.ToInt( show ), m_AnimationTime, true, true, m_AnimationCurve );
            Utils.LeanFadeTo( m_levelIndicator.gameObject, Utils.ToInt( show ), m_AnimationTime, true, true, m_AnimationCurve );
        }
    }

    /// <summary>
    /// Coroutine that switches to a single region. The play button is always shown but can be
    /// clicked only when the selected level belongs to this region. When not instant, it waits
    /// 0.125 s after the blur starts fading in and then reveals the map.
    /// </summary>
    public IEnumerator SetRegionView( bool instant, Region region, LevelButton selectedLevel )
    {
        m_RegionInfo.Hide();

        m_PlayButton.gameObject.SetActive( true );

        if ( region.HasButton( selectedLevel ) )
        { m_PlayButton.Clickable = true; }
        else
        { m_PlayButton.Clickable = false; }

        this.Blur.SetActive( true );
        Utils.FadeFromTo( this.Blur, 0f, 1f, instant ? 0f : 0.15f );

        if ( !instant ) { yield return new WaitForSeconds( 0.125f ); }

        region.Map.SetActive( true );
        Utils.FadeFromTo( region.Map, 0f, 1f, instant ? 0.05f : 0f );

        region.LevelButtonGroup.SetActive( true );

        this.SetViewSpecificButtonVisibility( true );

        // Level info
        bool showLevelIndicator = ( selectedLevel != null && selectedLevel.gameObject.activeInHierarchy );
        if ( !showLevelIndicator )
        {
            m_LevelInfo.ClearContent();
        }

        // Level indicator
        if ( showLevelIndicator )
        {
            m_levelIndicator.Target = selectedLevel.gameObject;
        }
        else
        {
            m_levelIndicator.Target = null;
        }

        // Array of unlock particles
        if ( this.UnlockParticles != null )
        {
            // Make sure all set to false
            foreach ( LevelUnlockParticles p in this.UnlockParticles ) { p.SetActive( false ); }

            LevelUnlockParticles lp = this.UnlockParticles.Find( x => x.Region == region );
            if ( lp )
            {
                lp.SetActive( true );
                this.UnlockParticles.Remove( lp );
            }

            lp = this.UnlockParticles.Find( x => x.name.Contains( "_unlockParticles" ) );
            if ( lp )
            {
                lp.SetActive( true );
                this.UnlockParticles.Remove( lp );
            }
        }

        // Switches the ambient sound to the region's own audio name and plays the screen sound
        // effect.
        Singleton<AudioManager>.Instance.SetAmbient( region.AudioAmbientName, 2f );
        Singleton<AudioManager>.Instance.PlayFX( "mm_screen_show", 1f );

        // Ends the coroutine one frame after the last step.
        yield return null;
    }

    /// <summary>
    /// Coroutine that returns to the world map. It resets all region button frames, hides the play
    /// button and level info, and swaps the back button for the main menu button. It then fades out
    /// the chosen region's map and, when not instant, waits 0.075 s before removing the blur.
    /// </summary>
    public IEnumerator SetWorldMapView( bool instant, Region selectedRegion, LevelButton selectedLevel )
    {
        this.ResetRegionButtonsFrames();

        m_PlayButton.gameObject.SetActive( false );

        this.SetViewSpecificButtonVisibility( false );
        this.LevelInfo.Hide();

        GuiBehavior gui;
        if ( selectedRegion != null )
        {
            gui = selectedRegion.RegionButton.GetComponent<GuiBehavior>();
            // These are the same frames ResetRegionButtonsFrames has just applied, now set through
            // the region button's GuiBehavior component.
            gui.FrameGlobal = 0;
            gui.FrameNormal = 0;
            gui.FrameMouseOver = 1;
            gui.FrameMouseClick = 2;
            selectedRegion.LevelButtonGroup.SetActive( false );

            Utils.FadeFromTo( selectedRegion.Map, 1f, 0f, instant ? 0f : 0.1f );
        }

        if ( !instant ) { yield return new WaitForSeconds( 0.075f ); }

        Utils.FadeFromTo( this.Blur, 1f, 0f, instant ? 0f : 0.15f );

        Region rToFocus = null;
        Region[] regions = this.Regions;
        // Every region button and its Collider2D are enabled again, so a Collider2D has to exist
        // on each one. If several regions contain the selected level, the last of them wins.
        for ( int i = 0; i < regions.Length; i++ )
        {
            Region r = regions[i];

            if ( selectedLevel != null )
            {
                if ( r.HasButton( selectedLevel ) )
                {
                    rToFocus = r;
                }
            }

            r.RegionButton.enabled = true;
            r.RegionButton.GetComponent<Collider2D>().enabled = true;
        }

        if ( selectedLevel != null )
        {
            // A non-null selectedLevel that no region contains leaves rToFocus null, and this line
            // then throws. Setting the focused region's normal and global frame to 2 keeps its
            // button shown in the click frame as a highlight.
            m_levelIndicator.Target = rToFocus.RegionButton.gameObject;
            GuiBehavior lvlGui = rToFocus.RegionButton.GetComponent<GuiBehavior>();
            lvlGui.FrameGlobal = 2;
            lvlGui.FrameNormal = 2;
            lvlGui.FrameMouseOver = 1;
            lvlGui.FrameMouseClick = 2;
        }

        // This uses UnityEngine.Object's boolean test, so a destroyed region counts as false here.
        if ( selectedRegion )
        {
            selectedRegion.Map.SetActive( false );
            selectedRegion = null;
        }

        // Set active effects in the map
        if ( m_MapGlows != null )
        {
            foreach ( GameObject go in m_MapGlows )
            {
                go.SetActive( true );
            }
        }

        // On the world map the entries played are one with no Region, as
        // PlayUnlockMemorialParticles creates, and the first whose name contains "memorial". Each
        // is removed after it is activated.
        if ( this.UnlockParticles != null )
        {
            // Make sure all set to false
            if ( this.UnlockParticles.Count > 0 )
            {
                foreach ( LevelUnlockParticles p in this.UnlockParticles ) { p.SetActive( false ); }

                LevelUnlockParticles lp;
                lp = this.UnlockParticles.Find( x => x.Region == null );
                if ( lp )
                {
                    lp.SetActive( true );
                    this.UnlockParticles.Remove( lp );
                }

                lp = this.UnlockParticles.Find( x => x.name.Contains( "memorial" ) );
                if ( lp )
                {
                    lp.SetActive( true );
                    this.UnlockParticles.Remove( lp );
                }
            }
        }

        // If the screen sound is still playing from the previous switch, it is stopped before
        // being played again.
        Singleton<AudioManager>.Instance.SetAmbient( "mm_ambient", 2f );
        if ( Singleton<AudioManager>.Instance.IsPlayingFX( "mm_screen_show" ) )
        {
            Singleton<AudioManager>.Instance.StopFX( "mm_screen_show" );
        }
        Singleton<AudioManager>.Instance.PlayFX( "mm_screen_show", 1f );
    }

    /// <summary>
    /// The region view shows Back and hides Main Menu, and the world map does the reverse, so
    /// exactly one of the two is active.
    /// </summary>
    private void SetViewSpecificButtonVisibility( bool isRegionView )
    {
        m_BackButton.gameObject.SetActive( isRegionView );
        m_MainMenuButton.gameObject.SetActive( !isRegionView );
    }

    /// <summary>
    /// Sets frames back to normal 0, hover 1 and click 2. Assigning CurrentFrame makes a button
    /// highlighted with frame 2 in SetWorldMapView change back right away instead of on its next
    /// state change.
    /// </summary>
    private void ResetRegionButtonsFrames()
    {
        foreach ( Region r in m_Regions )
        {
            r.RegionButton.FrameGlobal = 0;
            r.RegionButton.FrameNormal = 0;
            r.RegionButton.FrameMouseOver = 1;
            r.RegionButton.FrameMouseClick = 2;
            r.RegionButton.CurrentFrame = r.RegionButton.FrameNormal;
        }
    }

    /// <summary>
    /// An existing entry whose name contains "memorial" is replayed and removed. Otherwise, when a
    /// region is given, a new instance is made from the prefab, named after the region's memorial,
    /// aimed at its "particleSpot" child and activated. That instance stays in the list with Region
    /// null until SetWorldMapView picks it up. With no match and a null region, the method does
    /// nothing.
    /// </summary>
    public void PlayUnlockMemorialParticles( Region r )
    {
        if ( this.UnlockParticles != null )
        {
            LevelUnlockParticles p = this.UnlockParticles.Find( x => x.name.Contains( "memorial" ) );
            if ( p )
            {
                p.SetActive( true );
                this.UnlockParticles.Remove( p );
            }
            else
            {
                if ( r == null ) { return; }

                p = Instantiate( m_UnlockParticlesPrefab ).GetComponent<LevelUnlockParticles>();
                // Only a log message marks a prefab without LevelUnlockParticles. The code below
                // dereferences p either way.
                if ( p == null )
                {
                    Debug.Log( "Region: particles are null!" );
                }
                else
                {
                    Debug.Log( "Region: particles initiated!" );
                }
                this.UnlockParticles.Add( p );

                p.Region = null;
                p.name = r.Memorial.name;

                // FindChild searches only direct children and returns null when there is none, so
                // the memorial needs a child with this exact name for the next line to work.
                Transform target = r.Memorial.transform.FindChild( "particleSpot" );
                p.Target = target.gameObject;

                p.SetActive( true );
            }
        }
    }

    // ===

    private void LocalizeAll()
    {
        // Every object collected in Initialize localizes itself in list order. Calling this before
        // Initialize would hit a null list.
        foreach ( ILocalizable l in this.LocalizableObjects )
        {
            l.Localize();
        }
    }
}
