/*
 * Drives a test scene for the client library: Start switches off the four optional panels,
 * initializes the client with GameID and opens a dashboard. From then on at most one UI from the
 * client, dashboard or more-games, is live. Update feeds that UI input, OnPostRender draws it, and
 * its EventHandler disposes it on dismiss. When none is live, OnGUI shows a menu that either
 * creates such a UI or enables one panel, and the menu hides while a panel is enabled.
 */
using System;
using UnityEngine;

using EvneNor.Bridge.API;

public class PromoTester : MonoBehaviour
{
    // 'bridge' scene version.
    // Contains fully functional client with all available platform features demonstration.
    public string GameID;

    public PromoPaywall Paywall;

    public PromoSubscription Newsletter;

    public PromoSubscription TellAFriend;

    public PromoRating Rating;

    // Starts client and initializes.
    public void Start()
    {
        // Panels start disabled so their OnGUI stays silent until ShowCustomUI enables one.
        if(HasPaywall)  Paywall.enabled = false;
        if(HasNewsletter) Newsletter.enabled = false;
        if(HasTellAFriend) TellAFriend.enabled = false;
        if(HasRating) Rating.enabled = false;

        if (string.IsNullOrEmpty(GameID))
        {
            Debug.LogError("EvneNor: GameID is not set.");
            return;
        }

        if (EvneNorClient.Initialize(GameID))
        {
            Debug.Log("EvneNor: initialized.");
        }
        else
        {
            Debug.LogError("EvneNor: initialization failed.");
        }

        // Runs whether or not Initialize reported success; if CreateDashboard returns null, NewUI
        // logs it and no UI is live.
        NewUI(EvneNorClient.CreateDashboard());
    }

    // Dispose client at exit
    public void OnDestroy()
    {
        // The live UI is disposed before the client it came from, and the client only when it
        // reports being initialized.
        if(HasEnabledCustomUI) CustomUI.enabled = false;
        DisposeUI();

        if (EvneNorClient.IsInitialized)
        {
            EvneNorClient.Dispose();
            Debug.Log("EvneNor: disposed.");
        }
    }

    // Simple UI
    private void OnGUI()
    {
        // While a panel is enabled it owns the screen; once its Back button disables it, this
        // check fails and the menu returns.
        if(HasEnabledCustomUI)
            return;

        // controls markup
        int mainX = 10;
        int mainY = 10;
        int controlWidth = 140;
        int controlHeight = Input.mousePresent ? 40 : 80;
        int gap = 10;

        // Rows are 50 apart with a mouse and 90 without; mainY advances even past a skipped
        // button, so each button keeps its row, e.g. Show Paywall always sits at y 110 with a
        // mouse.
        int verticalStep = controlHeight + gap;

        if (m_LiveUI == null)
        {
            // create Dashboard and subscribe to Dashboard events.
            if (GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Show Dashboard"))
            {
                NewUI(EvneNorClient.CreateDashboard());
            }
            mainY += verticalStep;

            // create More Games UI and subscribe to Dashboard events.
            if (GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Show MoreGames"))
            {
                NewUI(EvneNorClient.CreateMoreGames());
            }
            mainY += verticalStep;

            if(HasPaywall && GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Show Paywall"))
            {
                ShowCustomUI(Paywall);
            }
            mainY += verticalStep;

            if(HasNewsletter && GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Newsletter"))
            {
                ShowCustomUI(Newsletter);
            }
            mainY += verticalStep;

            if(HasTellAFriend && GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Tell A Friend"))
            {
                ShowCustomUI(TellAFriend);
            }
            mainY += verticalStep;

            if(HasRating && GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Rating"))
            {
                ShowCustomUI(Rating);
            }
            mainY += verticalStep;

            if(HasRating && GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Next Scene"))
            {
                Application.LoadLevel("testScene");
                Resources.UnloadUnusedAssets();
            }
            mainY += verticalStep;
        }
        else
        {
            // dispose current UI
            if (GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Back"))
            {
                DisposeUI();
            }
            mainY += verticalStep;
        }
    }

    // Update input for client to provide touch events for opened UI elements.
    public void Update()
    {
        // The client is updated every frame, while input is forwarded only when a UI is live.
        EvneNorClient.Update();

        if (m_LiveUI != null)
        {
            EvneNorClient.UpdateInput(m_LiveUI);
        }
    }

    // Render UI Elements on top of Unity scene.
    public void OnPostRender()
    {
        // Unity sends OnPostRender only to scripts on a camera, so drawing the live UI relies on
        // this component sitting on one.
        if(m_LiveUI != null)
        {
            EvneNorClient.Render(m_LiveUI);
        }
    }

    /// <summary>
    /// Disables the previous panel before swapping, so at most one panel is enabled through this
    /// path; passing null just closes the current one.
    /// </summary>
    private void ShowCustomUI(MonoBehaviour customUI)
    {
        if(HasCustomUI) CustomUI.enabled = false;
        CustomUI = customUI;
        if(HasCustomUI) CustomUI.enabled = true;
    }

    /// <summary>
    /// The handler is created once and reused for every UI this component opens; m_LiveUI takes the
    /// new value even when it is null, which leaves the menu showing.
    /// </summary>
    private void NewUI(IUI newUi)
    {
        // dispose previous if any.
        if(m_LiveUI != null)
        {
            DisposeUI();
        }

        m_LiveUI = newUi;

        if(m_LiveUI == null)
        {
            Debug.LogError("EvneNor: failed to create UI.");
            return;
        }

        if(m_UIEventHandler == null)
        {
            m_UIEventHandler = new EventHandler(this);
        }
        m_LiveUI.EventHandler = m_UIEventHandler;
    }

    /// <summary>
    /// Does nothing when no UI is live, so OnDestroy, the Back button and OnDismiss may all call
    /// it; nulling the field is what switches OnGUI back to the menu.
    /// </summary>
    private void DisposeUI()
    {
        if(m_LiveUI != null)
        {
            m_LiveUI.EventHandler = null;
            m_LiveUI.Dispose();
            m_LiveUI = null;
        }
    }

    /// <summary>
    /// Holds the tester weakly; OnDismiss routes a dismissal from the UI to DisposeUI, and button
    /// presses are only logged.
    /// </summary>
    private class EventHandler : IUIEventHandler
    {
        public EventHandler(PromoTester owner)
        {
            m_Owner = new WeakReference(owner);
        }

        public void OnDismiss()
        {
            (m_Owner.Target as PromoTester).DisposeUI();
        }

        public void OnButtonPressed(string id)
        {
            Debug.Log("EvneNor: Button \"" + id + "\" pressed.");
        }

        private WeakReference m_Owner;
    }

#region Visible properties
    private bool HasPaywall { get { return (this.Paywall != null); } }
    private bool HasNewsletter { get { return (this.Newsletter != null); } }
    private bool HasTellAFriend { get { return (this.TellAFriend != null); } }
    private bool HasRating { get { return (this.Rating != null); } }
    private bool HasCustomUI { get { return CustomUI != null; } }
    private bool HasEnabledCustomUI { get { return HasCustomUI && CustomUI.enabled; } }
#endregion Visible properties

#region Hidden
    private MonoBehaviour CustomUI;
    private IUI m_LiveUI;
    private EventHandler m_UIEventHandler;
#endregion Hidden
}
