using UnityEngine;
using System.Collections.Generic;

public class Paywall : MonoBehaviour
{
    
    public static Paywall Instance;

    public Vector2      m_LabelPosition;
    public float        m_LabelVerticalOffset;
    public GameObject   m_LabelPrefab;
    public float        m_LumiaOffset;

    private Vector2     m_ExitButtonDefaultRspOffset;     

    public GameObject m_LoadingIndicator;

    // Orientations
    private ScreenOrientation m_LastScreenOrientation;
    
    // Objects
    private Transform       m_ExitButton = null;

    private bool            m_Shown = false;
    public bool Shown {
        get {
            return m_Shown;
        }
    }

    private MessageMenu m_MessageMenu;

    public static bool      QuitAfterClick;

    private TMPro.TextMeshPro       m_Text;

    private GuiBehavior m_GuiUnlockBeh;
    private List<TMPro.TextMeshPro>     m_Texts = new List<TMPro.TextMeshPro>();

    private string              m_LogoPath = "/Img/EX_logo_local";

    void Awake() {
        Instance = this;

        LangManager m_lang = Singleton<LangManager>.Instance;

        // LogoPath
        m_LogoPath = m_lang.LocalizationFolder + m_LogoPath;

        // Check for small resolutions
        if (Screen.height <= 480) {
            m_LogoPath += "_small";
        }
        
        foreach (Transform child in transform) {
            switch(child.name) {
                case "unlockNow":
                    foreach (Transform unlockText in child.transform) {
                        TMPro.TextMeshPro label = unlockText.GetComponent<TMPro.TextMeshPro>();

                        if (label != null) {
                            label.text = m_lang.GetTextWithNewLines("paywallUnlock");
                        }
                    }

                    m_GuiUnlockBeh = child.GetComponent<GuiBehavior>();
                    child.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior gui) { UnlockNow(); };
                    break;
                case "logo":
                    child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(m_LogoPath);
                    break;
                case "descriptionGallery":
                    foreach (Transform galleryText in child.transform) {
                        switch (galleryText.name)  {
                            case "label1":
                                galleryText.GetComponent<TMPro.TextMeshPro> ().text = m_lang.GetTextWithNewLines("paywallText1");
                                break;
                            case "label2":
                                galleryText.GetComponent<TMPro.TextMeshPro> ().text = m_lang.GetTextWithNewLines("paywallText2");
                                break;
                            case "label3":
                                galleryText.GetComponent<TMPro.TextMeshPro> ().text = m_lang.GetTextWithNewLines("paywallText3");
                                break;
                            case "label4":
                                galleryText.GetComponent<TMPro.TextMeshPro> ().text = m_lang.GetTextWithNewLines("paywallText4");
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "exit":
                    child.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior gui) { Exit(); };
                    m_ExitButton = child;
                    m_ExitButtonDefaultRspOffset = child.GetComponent<GuiResponsive>().Offset;
                    break;
                case "LoadingIndicator":
                    m_LoadingIndicator = child.gameObject;
                    break;
            }
        }   
    }

    void Start() {
        GameObject m_Logo = GameObject.Find("Logo");

        if (m_Logo != null) {
            m_Logo.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(Singleton<LangManager>.Instance.LocalizationFolder + "/Img/EX_splash_local");
        }

        Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
    }

    public void LumiaGUICorrection ()
    {
        if(Screen.orientation == ScreenOrientation.LandscapeLeft) 
        {
            m_ExitButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_ExitButtonDefaultRspOffset.x - m_LumiaOffset, m_ExitButtonDefaultRspOffset.y);
        }
        else if(Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            m_ExitButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_ExitButtonDefaultRspOffset.x, m_ExitButtonDefaultRspOffset.y);
        }
    }

    public void ShowLoading() {
        if (m_LoadingIndicator != null) {
            m_LoadingIndicator.GetComponent<PaywallLoadingIndicator>().Show();
        }
    }

    public void HideLoading() {
        if (m_LoadingIndicator != null) {
            m_LoadingIndicator.GetComponent<PaywallLoadingIndicator>().Hide();
        }
    }

    void UnlockNow() {
#if !UNITY_IOS
        if (Singleton<SaveManager>.Instance.IsGoldProfile) {
            Singleton<EvneNorManager>.Instance.DebugPurchase();
            Application.LoadLevel( "mainMenu" );
        }
#endif
    }

    void Exit() {
        if (BuildConfig.ENABLE_EVNENOR) {
            // If the paywall request was done by the user we quit the paywall
            if ( Singleton<EvneNorManager>.Instance.PaywallRequestFromGame ) {
                Singleton<EvneNorManager>.Instance.PaywallRequestFromGame = false;
                Singleton<EvneNorManager>.Instance.FirstTimePaywall = false;

                // Force to enable the main Paywall UI
                GetComponent<BoxCollider2D>().enabled = true;

                // Force to disable the paywall ui other elements
                m_GuiUnlockBeh.GetComponent<Collider2D>().enabled = false;
                GetComponentInChildren<PaywallAlreadyPaidButton>().GetComponent<Collider2D>().enabled = false;
                m_ExitButton.GetComponent<Collider2D>().enabled = false;

                Singleton<EvneNorManager>.Instance.ShowMoreGames();
                return;
            }
            // else we still want to exit the current menu
            if( Singleton<EvneNorManager>.Instance.IsActiveUI ) {
                Camera.main.GetComponent<EvneNorCameraHelper>().Close();
                return;
            }
        }

        if (QuitAfterClick) {
            Application.Quit();
        }
        else {
            Application.LoadLevel( "mainMenu" );
        }
    }
    
    void Hide() {
        gameObject.SetActive(false);
        HideLoading();
        m_Shown = false;
    }

    public void Show() {
        gameObject.SetActive(true);
        m_Shown = true;
    }

    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Exit();
        }
    }

    void AddText(string text) {
        Vector2 lineOffset = new Vector2(0, 0);
        foreach (TMPro.TextMeshPro label in m_Texts) {
            lineOffset.y -= label.GetComponent<Renderer>().bounds.extents.y + label.GetComponent<Renderer>().bounds.extents.y * label.lineSpacing + m_LabelVerticalOffset;
        }

        GameObject newLine = Instantiate(m_LabelPrefab, new Vector2(m_LabelPosition.x + lineOffset.x, m_LabelPosition.y + lineOffset.y), Quaternion.identity) as GameObject;
        TMPro.TextMeshPro[] labels = newLine.GetComponentsInChildren<TMPro.TextMeshPro>();
        foreach (TMPro.TextMeshPro label in labels) {
            label.text = text;
        }
        m_Texts.Add(labels[0]);
    }
}
