/*
 * Drives the panel that describes a trophy: a title, a description, an optional next-unlock line
 * and an optional progress bar. Awake finds the three text meshes among the direct children, keeps
 * the default background and the gold bar's full half-width, and hides the bar. TrophyMenu calls
 * setUpWindow, sets the three texts, calls positionText and, for trophies with progress,
 * setUpProgressBar. That order matters because positionText measures the renderer bounds left by
 * the text setters and builds on the vertical reset done in setUpWindow.
 */
using System;
using UnityEngine;
    
public class TrophyDesc : MonoBehaviour
{
    public float m_TitleLineLength;
    public float m_WhatForLineLength;
    public float m_UnlockLineLength;
    /// <summary>
    /// Extra gap added between stacked text blocks in positionText.
    /// </summary>
    public float m_LabelSpacingFactor = 10f;
    public Sprite m_ProgressBg;
    public Transform m_Bar;

    TMPro.TextMeshPro m_Title;
    TMPro.TextMeshPro m_WhatFor;
    TMPro.TextMeshPro m_Unlock;
    Sprite m_NormalBg;
    SpriteRenderer m_BgRenderer;
    /// <summary>
    /// Half-width of the gold bar at full scale, captured before any progress scaling;
    /// setUpProgressBar places the bar from it.
    /// </summary>
    float m_GoldBarExtentX;
    /// <summary>
    /// World y scale, used to scale the extra gap added when the unlock line is hidden.
    /// </summary>
    float m_ScaleY;

    void Awake()
    {
        foreach (Transform t in gameObject.transform)
        {
            switch (t.name)
            {
                case "trophyDescTitle":
                    m_Title = t.GetComponentInChildren<TMPro.TextMeshPro>();
                    break;
                case "trophyDescWhatFor":
                    m_WhatFor = t.GetComponentInChildren<TMPro.TextMeshPro>();
                    break;
                case "trophyDescNextUnlock":
                    m_Unlock = t.GetComponentInChildren<TMPro.TextMeshPro>();
                    break;
            }
        }

        m_ScaleY = transform.lossyScale.y;

        m_BgRenderer = gameObject.GetComponent<SpriteRenderer>();
        m_NormalBg = m_BgRenderer.sprite;

        Transform goldTransform = m_Bar.transform.FindChild("trophyGold");
        m_GoldBarExtentX = goldTransform.transform.GetComponent<Renderer>().bounds.extents.x;

        // The bar stays hidden until setUpWindow gets a trophy with progress.
        m_Bar.gameObject.SetActive(false);
    }

    public String Title
    {
        set
        {
            // The line count returned by Utils.SetTextCustom is kept for positionText's spacing
            // check.
            TitleLineCount = Utils.SetTextCustom(m_Title, value, m_TitleLineLength);
        }
    }

    public String WhatFor
    {
        set
        {
            WhatForLineCount = Utils.SetTextCustom(m_WhatFor, value, m_WhatForLineLength);
        }
    }

    public String Unlock
    {
        set
        {
            UnlockLineCount = Utils.SetTextCustom(m_Unlock, value, m_WhatForLineLength);
        }
    }

    public Int32 TitleLineCount { get; set; }

    public Int32 WhatForLineCount { get; set; }

    public Int32 UnlockLineCount { get; set; }

    public void setUpWindow(TrophyAward trophyAward)
    {
        // Each text's local y is reset to zero first, so shifts from earlier showings don't build
        // up under the progress shift and positionText's moves.
        m_Title.transform.localPosition = new Vector3(m_Title.transform.localPosition.x, 0f, 0f);
        m_WhatFor.transform.localPosition = new Vector3(m_WhatFor.transform.localPosition.x, 0f, 0f);
        m_Unlock.transform.localPosition = new Vector3(m_Unlock.transform.localPosition.x, 0f, 0f);

        Vector3 progressOffset;

        // With progress, the texts move 63 units up in world space and the progress background and
        // bar are shown; without it, they move 6 units up and the default background returns.
        if (trophyAward.HasProgress)
        {
            progressOffset = new Vector3(0.0f, 63f, 0f);
            m_BgRenderer.sprite = m_ProgressBg;
            m_Bar.gameObject.SetActive(true);
        }
        else
        {
            progressOffset = new Vector3(0.0f, 6f, 0f);
            m_BgRenderer.sprite = m_NormalBg;
            m_Bar.gameObject.SetActive(false);
        }

        m_Title.transform.position += progressOffset;
        m_WhatFor.transform.position += progressOffset;
        m_Unlock.transform.position += progressOffset;
    }

    public void positionText(Boolean IsUnlockTextVisible)
    {
        Single minY = 0f;

        Vector3 offset, posOffset;

        Bounds textBounds = m_Title.GetComponent<Renderer>().bounds;
        Vector3 size = textBounds.size;
        // The description is moved below the title by the title's height plus the spacing factor.
        offset = new Vector3(minY, size.y + m_LabelSpacingFactor, 0f);

        // Example: with no unlock line, a one-line title and a two-line description total 3, which
        // is under 4, so 10 times the y scale is added to the gap.
        if (!IsUnlockTextVisible && (TitleLineCount + WhatForLineCount) < 4)
            offset.y += 10f * m_ScaleY;

        m_WhatFor.transform.localPosition -= offset;

        if (IsUnlockTextVisible)
        {
            Bounds midBounds = m_WhatFor.GetComponent<Renderer>().bounds;
            Vector3 midBoundsSize = midBounds.size;
            // The unlock line goes below the description by adding the description's height and
            // spacing to the same offset.
            offset.y += midBoundsSize.y + m_LabelSpacingFactor;
            m_Unlock.transform.localPosition -= offset;
            Bounds thirdBounds = m_Unlock.GetComponent<Renderer>().bounds;
            Vector3 thirdBoundsSize = thirdBounds.size;
            offset.y += thirdBoundsSize.y;
        }
        else
        {
            Bounds midBounds = m_WhatFor.GetComponent<Renderer>().bounds;
            Vector3 midBoundsSize = midBounds.size;
            offset.y += midBoundsSize.y;
        }

        posOffset = new Vector3();
        // posOffset is half the vertical span from the title's top to the lowest block's bottom.
        // Example: a top at 40 and a bottom at -60 give a shift of +50, which moves the whole
        // stack up by half its height.
        if (IsUnlockTextVisible)
            posOffset = m_Title.GetComponent<Renderer>().bounds.max - m_Unlock.GetComponent<Renderer>().bounds.min;
        else
            posOffset = m_Title.GetComponent<Renderer>().bounds.max - m_WhatFor.GetComponent<Renderer>().bounds.min;

        posOffset.x = posOffset.z = 0f;
        posOffset *= 0.5f;


        if (!IsUnlockTextVisible)
            posOffset.y -= 2f;

        m_Title.transform.position += posOffset;
        m_WhatFor.transform.position += posOffset;

        if (IsUnlockTextVisible)
            m_Unlock.transform.position += posOffset;
    }

    public void setUpProgressBar(TrophyAward trophyAward)
    {
        Transform goldTransform = m_Bar.FindChild("trophyGold");
        // The gold sprite is scaled on x by the progress fraction and recentred so its left edge
        // stays at the bar's left end. Example: half-width 100, fraction 0.25 and bar x 0 put the
        // centre at -75, so it covers -100 to -50.
        goldTransform.transform.localScale = new Vector3(trophyAward.TrophyProgressPercent, 1f, 1f);

        Single barLength = m_GoldBarExtentX * trophyAward.TrophyProgressPercent;
        Vector3 posY = goldTransform.transform.position;
        goldTransform.transform.position = new Vector3(-m_GoldBarExtentX + barLength + m_Bar.transform.position.x, posY.y, 0f);
        // Only the trophy with id trophyRealTime shows its values formatted as time.
        if (trophyAward.TrophyID == "trophyRealTime")
        {
            m_Bar.transform.GetComponentInChildren<TMPro.TextMeshPro>().text =
                Utils.TimeToString(trophyAward.currentValue) + " / " + Utils.TimeToString(trophyAward.finalValue);
        }
        else
        {
            m_Bar.transform.GetComponentInChildren<TMPro.TextMeshPro>().text =
                trophyAward.currentValue + " / " + trophyAward.finalValue;
        }
    }

    public void showComponents(Boolean isTrue)
    {
        // Every active renderer under the panel, text meshes included, is toggled, so the panel
        // hides without being deactivated; renderers under an inactive bar are not returned.
        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer t in renderers)
        {
            t.GetComponent<Renderer>().enabled = isTrue;
        }
    }

    public void SetContent(String title, String whatFor, String nextUnlock)
    {
        Title = title;
        Unlock = nextUnlock;
        WhatFor = whatFor;
    }
}
