/*
 * Shows the credits as timed pages of text lines read from LangManager and grouped by page number.
 * Every page change goes through HidePage, whose coroutine fades out the current page and then
 * either starts ShowPageInternal for the next page or, for page -1, closes the menu via
 * HideInternal. While either transition flag is set, new requests are dropped. Update advances
 * pages when the page timer expires and closes the menu on Escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class CreditsMenu : MonoBehaviour
{
	const float CREDITS_BLEND_TIME = 0.2f;
    const float CREDITS_SLIDE_OFFSET = 100f;
    const float CREDITS_PAGE_TIME = 7.0f;					// seconds to next page

    bool m_IsHidingPage = false;
    bool m_IsShowingPage = false;
	/// <summary>
	/// Line spacing in world units, measured once from the first laid-out label and reused on every
	/// later page.
	/// </summary>
	float m_H;
	
	public UnityEngine.Object m_CreditsTextPrefab;
	public MainMenu MainMenu;

    /// <summary>
    /// Credit lines keyed by page number; the numbers may have gaps, which ShowNextPage skips.
    /// </summary>
    Dictionary<int, List<LangManager.CreditsText>> m_Data = new Dictionary<int, List<LangManager.CreditsText>>();

	/// <summary>
	/// -1 means no page is shown; HidePageInternal fades labels out only when this is 0 or more.
	/// </summary>
	int m_CurrentPage = -1;
    int m_NextPage = -1;

    /// <summary>
    /// Label pool shared by all pages; it grows to the largest page seen, and labels past the
    /// current page's count are left untouched.
    /// </summary>
    List<GameObject> m_Labels = new List<GameObject>();

    bool m_Visible;
    public bool Visible
    {
        get { return m_Visible; }
        set
        {
            m_Visible = value;
	        ShowComponents(m_Visible);
        }
    }

    float m_NextPageTime = 0f;

    void Awake()
    {
	    LangManager lang = Singleton<LangManager>.Instance;
		
        // Lines come from keys creditsText1 up to creditsTextN, where N is read from
        // creditsTextCount; null entries are skipped.
        int count = Utils.ToInt(lang.GetText("creditsTextCount"), 0);
        for (int i = 1; i <= count; i++)
        {
            LangManager.CreditsText data = lang.GetCredits("creditsText" + i);
            if (data != null)
            {
                if (!m_Data.ContainsKey(data.Page))
                {
					m_Data[data.Page] = new List<LangManager.CreditsText>();
                }
                m_Data[data.Page].Add(data);
            }
        }

        var closeBtnTransform = transform.FindChild("btnBack");

        closeBtnTransform.GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("creditsCloseButton");
        closeBtnTransform.GetComponent<GuiBehavior>().OnMouseClick = delegate
        {
            Hide();
        };

		Visible = false;
    }

	void Update () {
        if (!Visible)
        {
            return;
        }

        // Update next page time
        if (m_NextPageTime > 0f && m_NextPageTime <= Time.timeSinceLevelLoad)
        {
	        ShowNextPage();
        }

		if (Input.GetKeyUp(KeyCode.Escape))
        {
	        Hide();
        }
	}

	/// <summary>
	/// Stretches the background to the camera's view plus 20 units of padding and places the back
	/// button near the bottom edge.
	/// </summary>
	void UpdateSize() {
		float height = Camera.main.orthographicSize * 2.0f;
		float width = height * Camera.main.aspect;

		float padding = 20.0f;
		transform.FindChild("background").localScale = new Vector3(width + padding, height + padding);

		var closeBtnTransform = transform.FindChild("btnBack");
        var btnBackSprite = closeBtnTransform.GetComponent<SpriteRenderer>().sprite;
        float btnTextH = btnBackSprite.bounds.size.y;
		closeBtnTransform.position = new Vector3(0.0f, btnTextH * 0.75f - Camera.main.orthographicSize, 0.0f);
	}

    private void ShowComponents(bool show) {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers) {
            renderer.enabled = show;
        }

        Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
        
        foreach (Collider2D coll in colliders) {
            coll.enabled = show;
        }
    }

	public void Show() {
		UpdateSize();
        Visible = true;

		// Start credits
		ShowPage(1);
        Singleton<AudioManager>.Instance.ClearAmbient(1f);
		Singleton<AudioManager>.Instance.SetMusic("mm_music", 1f, 1f);

        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1f);
    }

	/// <summary>
	/// Ignored while a transition runs; otherwise it fades out the current page and then closes the
	/// menu.
	/// </summary>
	public void Hide() {
		if (!m_IsHidingPage && !m_IsShowingPage) {
			HidePage(-1);
		}
    }
	
	void HideInternal() {
		if (MainMenu != null) {
			MainMenu.OnCreditsClosed();
		}

		m_CurrentPage = -1;
		Visible = false;

		Singleton<AudioManager>.Instance.SetMusic("mm_music", 1f, 1f);
		Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2f);
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1f);
    }
	
	///////////////////////////////// PAGES ////////////////////////////////////

    public void ShowPage(int page)
	{
		// A new page appears only after a hide pass, so even page 1 goes through HidePage, which
		// fades nothing while m_CurrentPage is -1.
		if (Visible && !m_IsHidingPage && !m_IsShowingPage) {
			HidePage(page);
		}
	}
	
	IEnumerator ShowPageInternal(int page)
	{
		if (!Visible) {
			yield break;
		}

        m_IsShowingPage = true;

		var texts = new List<LangManager.CreditsText>();
        if (m_Data.ContainsKey(page))
        {
            texts = m_Data[page];
        }

        while (m_Labels.Count < texts.Count)
        {
			var g = Instantiate(m_CreditsTextPrefab) as GameObject;
			Utils.LocalizeTMProFont(g.GetComponent<TextMeshPro>());
            g.transform.parent = transform;
			m_Labels.Add(g);
		}

		// Layout runs down from the top of the orthographic view. It leaves 1.5 m_H above the
		// first line, one m_H per line, and an extra m_H before each SpaceBefore line. For
		// example, with a size of 5 and m_H of 0.5, lines sit at y 4.25, then 3.75.
		float y = Camera.main.orthographicSize;

		bool areFirst = true;
		for (int l = 0; l < m_Labels.Count; l++)
        {
			if (l < texts.Count)
            {
				var text = texts[l];

				var label = m_Labels[l].GetComponent<TextMeshPro>();
				label.text = text.Text;
				label.ForceMeshUpdate();
				if (text.Header) {
					Utils.SetBold(label, true);
				}
				else {
					Utils.SetBold(label, false);
				}
				
		        // In Japanese or Korean, lines holding Polish or English characters get the
		        // default font and all other lines get the localized font.
		        if (Singleton<LangManager>.Instance.IsJapanese || Singleton<LangManager>.Instance.IsKorean) {
	                if (text.HasPolishOrEnglishChars) {
	                    Utils.SetDefaultTMProFont(label);
	                }
	                else {
	                    Utils.LocalizeTMProFont(label);
	                }
				}

				var obj = m_Labels[l];

				if (m_H == 0f)
				{
					Debug.Log(m_H + " " + text.Text);
					m_H = obj.GetComponent<MeshRenderer>().bounds.size.y * 1.4f;
                }

				if (areFirst)
                {
					y -= m_H * 1.5f;
					areFirst = false;
                }

				if (text.SpaceBefore) {
					y -= m_H;
				}
				
				obj.transform.position = new Vector3(0f, y, 0f);
				y -= m_H;
			}
		}

		// Close button.
		var  closeBtnTransform = transform.FindChild("btnBack");
		float btnTextH = closeBtnTransform.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
		closeBtnTransform.position = new Vector3(0.0f, btnTextH * 0.55f - Camera.main.orthographicSize, 0.0f);

		// Check if labels don't cover close button.
		float bottomLabelY = closeBtnTransform.position.y + btnTextH * 0.5f;
		// bottomLabelY is the close button's top edge; when the last line ends above it, every
		// label moves down by half the gap. For example, y 1 against -4 moves the labels down by
		// 2.5.
		if (y > bottomLabelY)
        {
			float moveAmount = (y - bottomLabelY) * 0.5f;
			foreach (GameObject label in m_Labels)
            {
				label.transform.position -= new Vector3(0.0f, moveAmount, 0.0f);
			}
		}

		// show
        float offset = CREDITS_SLIDE_OFFSET;

        // show visible
        for (int i = 0; i < m_Labels.Count; i++)
        {
            if (i < texts.Count)
            {
                var label = m_Labels[i];

                Utils.SetVisible(label, true);
                Utils.LeanFadeTo(label, 1f, CREDITS_BLEND_TIME, true, true);

                // The slide direction flips at each SpaceBefore line, so groups of lines enter
                // from alternating sides, starting from the right.
                if (texts[i].SpaceBefore) {
                    offset = -offset;
                }
				
                Utils.LeanMoveFrom(label, label.transform.position + new Vector3(offset, 0f, 0f),
	                CREDITS_BLEND_TIME);
			}
		}

        m_CurrentPage = page;
		m_NextPageTime = Time.timeSinceLevelLoad + CREDITS_PAGE_TIME;

        yield return new WaitForSeconds(CREDITS_BLEND_TIME);

        m_IsShowingPage = false;
	}

    void HidePage(int nextPage)
	{
		if (!m_IsHidingPage && !m_IsShowingPage)
		{
	        m_NextPage = nextPage;
	        StartCoroutine(HidePageInternal());
		}
    }

	IEnumerator HidePageInternal() {
        m_IsHidingPage = true;

		// hide existing page
		if (m_CurrentPage >= 0)
        {
	        var texts = new List<LangManager.CreditsText>();
	        if (m_Data.ContainsKey(m_CurrentPage))
	        {
		        texts = m_Data[m_CurrentPage];
	        }

            float offset = CREDITS_SLIDE_OFFSET;

	        for (int i = 0; i < m_Labels.Count; i++)
	        {
		        if (i < texts.Count)
		        {
			        var label = m_Labels[i];

			        Utils.LeanFadeTo(label, 0f, CREDITS_BLEND_TIME, true, true);

			        if (texts[i].SpaceBefore) {
				        offset = -offset;
			        }
			
			        LeanTween.move(label, label.transform.position + new Vector3(offset, 0f, 0f),
				        CREDITS_BLEND_TIME);
		        }
	        }

	        yield return new WaitForSeconds(CREDITS_BLEND_TIME);
		}

        // show the new page (or close window if it's beyond last page)
		if (m_NextPage >= 0)
        {
            // StartCoroutine runs ShowPageInternal up to its first yield at once, so
            // m_IsShowingPage is set before m_IsHidingPage is cleared below.
            StartCoroutine(ShowPageInternal(m_NextPage));
        }
        else
        {
            HideInternal();
        }

        m_IsHidingPage = false;
    }

	public void ShowNextPage()
    {
        // m_Data needs at least one page here, because Max over an empty key set throws.
        var lastPage = Enumerable.Max(m_Data.Keys);
        int page = m_CurrentPage + 1;
        // The last page is always a key, so any page that passes the check below exists. For
        // example, with pages 1, 3 and 5, page 2 is skipped after page 1; after page 5 the menu
        // closes.
        while (page < lastPage && !m_Data.ContainsKey(page))
        {
            page++;
        }

        if (page <= lastPage)
        {
			ShowPage(page);
        }
        else
        {
            Hide();
        }
	}
}
