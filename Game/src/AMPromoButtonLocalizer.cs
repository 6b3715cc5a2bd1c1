/*
 * Swaps a button's sprite between a localized normal frame and a localized pushed frame. In Awake,
 * each relative path is prefixed with LangManager's LocalizationFolder. The GameObject's name then
 * picks which of the three pairs to load from Resources, and the normal frame is shown. The four
 * OnSorted handlers run only after Awake, because they use the renderer and frames that Awake
 * stores. Hovering and pressing show the pushed frame, while leaving and releasing as a button
 * restore the normal frame.
 */
using UnityEngine;
using System.Collections.Generic; //Needed to use Lists

public class AMPromoButtonLocalizer : MonoBehaviour
{

    private Sprite m_NormalFrame;
    private Sprite m_PushFrame;
    private SpriteRenderer m_Renderer;

    /// <summary>
    /// Each path starts with a slash because Awake prepends the localization folder, so a folder
    /// "Lang" yields "Lang/Img/ambutton_newsletter_local".
    /// </summary>
    private string m_PromoButtonNormalPath = "/Img/ambutton_newsletter_local";
    private string m_PromoButtonOverPath = "/Img/ambutton_newsletter_over_local";

    private string m_MoreGamesButtonNormalPath = "/Img/ambutton_more_games_local";
    private string m_MoreGamesButtonOverPath = "/Img/ambutton_more_games_over_local";

    private string m_RateMeNormalPath = "/Img/ambutton_rate_local";
    private string m_RateMeOverPath = "/Img/ambutton_rate_over_local";   


    void Awake()
    {
        LangManager lm = LangManager.Instance;
        m_PromoButtonNormalPath = lm.LocalizationFolder + m_PromoButtonNormalPath;
        m_PromoButtonOverPath = lm.LocalizationFolder + m_PromoButtonOverPath;
        m_MoreGamesButtonNormalPath = lm.LocalizationFolder + m_MoreGamesButtonNormalPath;
        m_MoreGamesButtonOverPath = lm.LocalizationFolder + m_MoreGamesButtonOverPath;
        m_RateMeNormalPath = lm.LocalizationFolder + m_RateMeNormalPath;
        m_RateMeOverPath = lm.LocalizationFolder + m_RateMeOverPath;

        // Only these three object names load sprites; any other name leaves both frames null and
        // goes to the error branch below.
        switch (transform.name)
        {
            case "mmAMPromoButton":
                m_NormalFrame = (Sprite)Resources.Load(m_PromoButtonNormalPath, typeof(Sprite));
                m_PushFrame = (Sprite)Resources.Load(m_PromoButtonOverPath, typeof(Sprite));
                break;
            case "mmAMMoreGamesButton":
                m_NormalFrame = (Sprite)Resources.Load(m_MoreGamesButtonNormalPath, typeof(Sprite));
                m_PushFrame = (Sprite)Resources.Load(m_MoreGamesButtonOverPath, typeof(Sprite));
                break;
            case "mmAMRateMe":
                m_NormalFrame = (Sprite)Resources.Load(m_RateMeNormalPath, typeof(Sprite));
                m_PushFrame = (Sprite)Resources.Load(m_RateMeOverPath, typeof(Sprite));
                break;
        }

        m_Renderer = transform.GetComponent<SpriteRenderer>();
        // Both frames must load, or the button would switch between a real sprite and null.
        if (m_NormalFrame != null && m_PushFrame != null)
        {
            m_Renderer.sprite = m_NormalFrame;
        }
        else
        {
            Debug.LogError("AMPromoButton: Localized button sprites weren't loaded (" + transform.name + ")");
            // Using the sprite already on the renderer for both frames keeps the image unchanged
            // on hover and press, instead of clearing it.
            m_NormalFrame = m_Renderer.sprite;
            m_PushFrame = m_Renderer.sprite;
        }        
    }

	// Use this for initialization
	void Start ()
    {        
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void OnSortedMouseEnter()
    {
        m_Renderer.sprite = m_PushFrame;        
    }

    public void OnSortedMouseExit()
    {
        m_Renderer.sprite = m_NormalFrame;        
    }


    public void OnSortedMouseDown()
    {
        m_Renderer.sprite = m_PushFrame;        
    }


    public void OnSortedMouseUpAsButton()
    {
        m_Renderer.sprite = m_NormalFrame;        
    }
}
