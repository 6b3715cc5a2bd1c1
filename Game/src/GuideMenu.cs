/*
 * Shows a paged guide overlay. Start finds the buttons, text and image among the direct children
 * by name and hides them. SetGuideMenu wires the buttons, and show(id) opens page 1 of that guide,
 * pausing the game and locking the in-game menu and bonus menu while they exist. Each page loads
 * its text and image sequence from GuideManager, and the previous and next buttons appear only
 * when a neighbouring page has data. hide reverses the lock and restores collisions or hands
 * control back to the tutorial.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class GuideMenu: MonoBehaviour
{
	private TextMeshPro m_guideText;
	private GuiBehavior m_NextBeh;
	private GuiBehavior m_PrevBeh;
	private GuiBehavior m_ExitBeh;
    private SpriteRenderer m_ImageRenderer;

	private int m_CurrentPageNumber;
	private GuideManager m_GuideManager;
	private string m_LevelId;
	/// <summary>
	/// Tracks whether the renderers and colliders are enabled; the GameObject itself stays active.
	/// </summary>
	private bool m_Visable;

	public bool Visable 
    {
		get {
			return m_Visable;
		}
	}

    void Start()
    {
        m_GuideManager = Singleton<GuideManager>.Instance;
        m_CurrentPageNumber = 1;
        // Only direct children whose names match exactly are used; a missing name leaves its field
        // null.
        foreach(Transform t in this.gameObject.transform){
            switch(t.name){
			    case "guideLeft":
				    m_PrevBeh = t.GetComponentInChildren<GuiBehavior>();
				    break;
			    case "guideRight":
				    m_NextBeh = t.GetComponentInChildren<GuiBehavior>();
				    break;	
			    case "guideX":
				    m_ExitBeh = t.GetComponentInChildren<GuiBehavior>();
				    break;	
			    case "guideTextFrame":
				    m_guideText = t.GetComponentInChildren<TextMeshPro>();
				    break;	
			    case "guideImage":
				    m_ImageRenderer = t.GetComponentInChildren<SpriteRenderer>();
				    break;
            }
        }
        showComponents(false);
    }

	/// <summary>
	/// Must be called after Start, which finds the buttons. Each call replaces the earlier
	/// handlers; a supplied exitAction runs before hide.
	/// </summary>
	public void SetGuideMenu(GuiBehavior.MouseDelegate exitAction) {
		m_PrevBeh.OnMouseClick = (b) => this.LeftButtonClick();
		m_NextBeh.OnMouseClick = (b) => this.RightButtonClick();
		if(exitAction != null){
			m_ExitBeh.OnMouseClick = exitAction;
            m_ExitBeh.OnMouseClick += (b) => this.hide();
        }else{
            m_ExitBeh.OnMouseClick = (b) => this.hide();
        }
	}

	private void LeftButtonClick()
	{
		m_CurrentPageNumber --;
		setupPage();
	}

	private void RightButtonClick()
	{
		m_CurrentPageNumber ++;
		setupPage();
	}

	private void setupPage(){	
		// Pages are keyed by id, "p" and the page number: id "L1" on page 2 gives "L1p2".
		string curGuideId = m_LevelId + "p" + m_CurrentPageNumber;
		GuideManager.GuideData curGuideData = m_GuideManager.GetData(curGuideId);
		string image = curGuideData.Image;
		string text = curGuideData.Text;
		
		Sprite[] guideMenuAnimation = Resources.LoadAll<Sprite>("game/menu/guideMenu/images/" + image);
		// When no sprites load, the previous image and frames stay.
		if(guideMenuAnimation != null && guideMenuAnimation.Length > 0)
		{
			m_ImageRenderer.gameObject.GetComponentInChildren<FrameAssist>().Frames = guideMenuAnimation;
			if(guideMenuAnimation.Length > 0)
			{
				m_ImageRenderer.sprite = guideMenuAnimation[0];
			}
		}
		m_guideText.text = text;
		
		// On page 1 the previous key is "<id>p0", so the previous button shows only if such data
		// exists.
		int prevGuideNumber = m_CurrentPageNumber - 1;
		GuideManager.GuideData prevPageData = m_GuideManager.GetData(m_LevelId + "p" + prevGuideNumber);
		int nextGuideNumber = m_CurrentPageNumber + 1;
		GuideManager.GuideData postPageData = m_GuideManager.GetData(m_LevelId + "p" + nextGuideNumber);
		
		m_PrevBeh.gameObject.SetActive(prevPageData != null);
		m_NextBeh.gameObject.SetActive(postPageData != null);
	}


	public void show(string id){
		showComponents(true);
		m_LevelId = id;
		m_CurrentPageNumber = 1;
		setupPage();
		// Pausing and locking apply only while an IngameMenu exists.
		if(IngameMenu.Instance != null)
		{
			IngameMenu.Instance.PauseGame();
			ObjectBase.IgnoreCollisionsOnObjects = true;
			IngameMenu.Instance.MenuButton.Clickable = false;
			IngameMenu.Instance.MenuButton.GetComponent<Collider2D>().enabled = false;
            BonusMenu.Instance.EnableComponents(false);
		}
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", this.transform);
	}

	public void hide()
	{
		showComponents(false);
		
		if(IngameMenu.Instance != null)
		{
			IngameMenu.Instance.ResumeGame();
			// While the tutorial blocks, or runs first before the level starts, collisions stay
			// ignored and UnlockTutorialObjects is called instead.
			if(Tutorial.Instance != null && (Tutorial.Instance.IsBlocking ||
			   (Tutorial.Instance.TutorialFirst && !GameWorld.Instance.IsLevelStarted)))
			{
				Tutorial.Instance.UnlockTutorialObjects();
			}
			else
			{
				ObjectBase.IgnoreCollisionsOnObjects = false;
			}
            BonusMenu.Instance.EnableComponents(true);
            IngameMenu.Instance.MenuButton.Clickable = true;
			IngameMenu.Instance.MenuButton.GetComponent<Collider2D>().enabled = true;
		}
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", this.transform);
	}

	/// <summary>
	/// Only renderers and PolygonCollider2D components are toggled.
	/// </summary>
	private void showComponents(bool isTrue)
	{
		Renderer[] allRenderers = this.gameObject.GetComponentsInChildren<Renderer>();
		foreach(var eachRenderer in allRenderers)
		{
			eachRenderer.enabled = isTrue;
		}
		PolygonCollider2D[] polyCollider = this.gameObject.GetComponentsInChildren<PolygonCollider2D>();
		foreach(var eachCollider in polyCollider)
		{
			eachCollider.enabled = isTrue;
		}
		m_Visable = isTrue;
		
	}
}
