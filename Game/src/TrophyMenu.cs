/*
 * Runs the trophy gallery screen. Awake wires the back button and the heading, finds the
 * description panel and the trophies container, and hides the panel. Start loads the generic
 * sprites and fills each trophy's TrophyAward from balance data, saved progress and localized
 * text. Hovering a trophy fills the shared TrophyDesc panel and places it next to the trophy, and
 * leaving the trophy hides it. Update returns to the menu on Escape and hides the panel after a
 * click that hits no trophy and not the panel. A scene name containing "CE" changes the return
 * scene and the sprite set.
 */
using System;
using UnityEngine;

public class TrophyMenu : MonoBehaviour
{
    public Sprite[] m_GenericSprite;
    private TrophyDesc m_TrophyDesc;
    Transform m_CurrentTrophy;
    /// <summary>
    /// Set in Awake from the loaded scene name; it picks the scene to return to and the generic
    /// sprite sheet to load.
    /// </summary>
    Boolean CEMenu = false;

    Transform m_Trophies;

    [SerializeField]
    ButtonsTooltip m_ButtonsTooltip;

    GuiBehavior m_TrophyMapButton;

    void Awake()
    {
        LangManager langMan = LangManager.Instance;

        if (Application.loadedLevelName.Contains("CE"))
        {
            CEMenu = true;
        }

        foreach (Transform t in this.gameObject.transform)
        {
            switch (t.name)
            {
                case "trophyMapButton":
                    var trophyMapButton = t.GetComponent<GuiBehavior>();
                    m_TrophyMapButton = trophyMapButton;
                    if (!CEMenu)
                    {
                        trophyMapButton.OnMouseClick = delegate(GuiBehavior o) { LoadingMenu.LoadScene("menu"); };
                    }
                    else
                    {
                        trophyMapButton.OnMouseClick = delegate(GuiBehavior o) { LoadingMenu.LoadScene("CEMenu"); } ;
                    }
                    break;
                case "trophyText":
                    t.GetComponentInChildren<TMPro.TextMeshPro>().text = 
                        langMan.GetText("trophyTrophies");
                    break;
                case "trophyDesc":
                    m_TrophyDesc = t.GetComponentInChildren<TrophyDesc>();
                    break;
            }
        }

        m_TrophyDesc.showComponents(false);

        m_Trophies = this.gameObject.transform.FindChild("trophies");

        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    void Start ()
    {
        // These tooltip hooks use m_TrophyMapButton, so Awake must have found a child named
        // trophyMapButton.
        if (m_ButtonsTooltip != null)
        {
            m_TrophyMapButton.OnMouseExit += (o) => { m_ButtonsTooltip.Hide(); };
            m_TrophyMapButton.OnMouseEnter += (o) => { m_ButtonsTooltip.Show(m_TrophyMapButton, "trophyMapButton"); };
        }

        if (!CEMenu)
        {
            // The generic sheet supplies the frames for locked trophies; it must be loaded before
            // setTrophyButtons, which indexes it.
            m_GenericSprite = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/trophyGeneric_3x1");
        }
        else
        {
            m_GenericSprite = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/trophyCEGeneric_3x1");
        }

        setTrophyButtons(m_Trophies);

        AudioManager.Instance.SetMusic("mm_music", 1f, 1f);
        AudioManager.Instance.SetAmbient("mm_ambient", 2f);

        LangManager.Instance.SetLocalizedTMProFonts();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!CEMenu)
            {
                LoadingMenu.LoadScene("menu");
            }
            else
            {
                LoadingMenu.LoadScene("CEMenu");
            }
        }

        // A mouse release that reaches a trophy or the panel keeps the current selection; any
        // other release clears it and hides the panel.
        if (Input.GetMouseButtonUp(0))
        {
            foreach (Transform t in m_Trophies)
            {
                if (SortedRaycastManager.Instance.InteractWith(t.gameObject))
                    return;
            }
            if (SortedRaycastManager.Instance.InteractWith(m_TrophyDesc.gameObject))
                return;

            m_CurrentTrophy = null;
            m_TrophyDesc.showComponents(false);
        }
    }

    void setTrophyButtons(Transform parent)
    {
        var balMan = BalanceManager.Instance;
        var saveData = SaveManager.Instance.ProfileData;
        var langMan = LangManager.Instance;

        foreach (Transform t in parent.gameObject.transform)
        {
            Debug.Log(t.name);
            // Each child's name is a key for BalanceManager, and the saved level is appended to
            // the localization keys; at level 2, for example, the real id gets Name2 and Desc2.
            var trophyData = balMan.GetTrophyById(t.name);
            var trophyName = trophyData.TrophyRealID;

            var trophyAward = t.GetComponentInChildren<TrophyAward>();

            var trophyCurLevel = saveData.GetTrophyLevel(trophyName);

            trophyAward.TrophyID = trophyName;
            trophyAward.TrophyRealIDName = langMan.GetText(trophyName + "Name" + trophyCurLevel);
            trophyAward.TrophyRealIDDesc = langMan.GetText(trophyName + "Desc" + trophyCurLevel);
            trophyAward.TrophyLevel = trophyCurLevel;

            // Only trophies with a variable name get progress. The saved value is capped at the
            // current tier's target, so the fraction stays at or below 1 for a positive target.
            // Example: value 70 with bronze 50 and silver 100 targets 100, which gives 0.7.
            if (!String.IsNullOrEmpty(trophyData.TrophyVariableName))
            {
                var curVal = saveData.GetTrophyValue(trophyData.TrophyVariableName);
                // Value that needs to be achieved in current tier
                var curFinalVal = pickProgressValue(curVal,trophyData);
                if (curVal > curFinalVal)
                    curVal = curFinalVal;
                trophyAward.currentValue = curVal;
                trophyAward.finalValue = curFinalVal;
                trophyAward.HasProgress = true;
                trophyAward.TrophyProgressPercent = (float)curVal / (float)curFinalVal;
            }

            // Level 0 means locked: the generic frames are used, the trophy's own renderer is
            // disabled, and there is no unlock text.
            if (trophyCurLevel == 0)
            {
                (t.GetComponent<Renderer>() as SpriteRenderer).sprite = m_GenericSprite[0];
                t.GetComponentInChildren<FrameAssist>().Frames = m_GenericSprite;
                t.GetComponent<Renderer>().enabled = false;
                trophyAward.TrophyRealIDUnlock = String.Empty;
            }
            else
            {
                // Showing current trophy, loading their materials
                Sprite[] trophyFrames = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/" + trophyName + "_3x1");
                // Levels 1 to 3 map to frames 0 to 2 of the trophy's own 3x1 sheet, and
                // FrameGlobal gets the same index.
                t.GetComponentInChildren<FrameAssist>().Frames = trophyFrames;
                
                (t.GetComponent<Renderer>() as SpriteRenderer).sprite = trophyFrames[trophyCurLevel - 1];

                // Below level 3, the next tier's unlock text is loaded; level 3 gets none.
                if (trophyCurLevel < 3)
                    trophyAward.TrophyRealIDUnlock = langMan.GetText(trophyName + "Unlock" + trophyCurLevel);
                else
                    trophyAward.TrophyRealIDUnlock = String.Empty;

                t.GetComponentInChildren<GuiBehavior>().FrameGlobal = trophyCurLevel - 1;
            }

            var button = t;

            // The panel opens on hover, not on click: entering calls OnTrophyButtonClick with this
            // loop's trophy, and leaving hides the panel.
            t.GetComponentInChildren<GuiBehavior>().OnMouseEnter = 
                delegate(GuiBehavior o) 
                {
                    OnTrophyButtonClick(button);
                };
            t.GetComponentInChildren<GuiBehavior>().OnMouseExit = 
                delegate(GuiBehavior o) 
                { 
                    OnTrophyButtonExit();
                };
        }
    }

    void OnTrophyButtonClick(Transform award)
    {
        // Entering the trophy that is already shown turns the panel off instead of rebuilding it.
        if (m_CurrentTrophy == award)
        {
            OnTrophyButtonExit();
        }
        else
        {
            positionTrophyDesc(award);
            m_TrophyDesc.showComponents(true);
        }
    }

    void OnTrophyButtonExit()
    {
        m_CurrentTrophy = null;
        m_TrophyDesc.showComponents(false);
        m_TrophyDesc.transform.position = new Vector3(-52.5f, -541f, 0f);
    }

    void positionTrophyDesc(Transform award)
    {
        TrophyAward trophyAward = award.GetComponentInChildren<TrophyAward>();

        m_TrophyDesc.setUpWindow(trophyAward);

        Vector3 awardPosition = award.transform.position;
        Vector3 awardExtents = award.GetComponent<Renderer>().bounds.extents;
        Vector3 descExtents = m_TrophyDesc.GetComponent<Renderer>().bounds.extents;

        // A trophy whose bottom edge is below y -150 gets the panel above it, and any other trophy
        // gets it below; the centres are the two half-heights apart. Example: y -120 with
        // half-height 40 has its bottom at -160, so the panel goes above.
        if (awardPosition.y - awardExtents.y < -150.0f)
        {
            m_TrophyDesc.transform.position = new Vector3(awardPosition.x, awardExtents.y + descExtents.y + awardPosition.y,0f);
        }
        else
        {
            m_TrophyDesc.transform.position = new Vector3(awardPosition.x, -awardExtents.y - descExtents.y + awardPosition.y, 0f);
        }

        Vector3 sumPos = m_TrophyDesc.transform.position;
        // The panel is then clamped so its horizontal edges stay within x -463 to 460.
        if (sumPos.x + descExtents.x > 460)
        {
            sumPos.x = 460 - descExtents.x;
        }

        if (sumPos.x - descExtents.x < -463)
        {
            sumPos.x = -463 + descExtents.x;
        }

        m_TrophyDesc.transform.position = sumPos;

        // The unlock line is laid out only for levels 1 and 2, the levels for which
        // setTrophyButtons loaded unlock text.
        Boolean IsSame = trophyAward.TrophyLevel > 0 && trophyAward.TrophyLevel < 3;

        // The texts are set after setUpWindow and before positionText, which measures their
        // bounds.
        m_TrophyDesc.Title = trophyAward.TrophyRealIDName;
        m_TrophyDesc.WhatFor = trophyAward.TrophyRealIDDesc;
        m_TrophyDesc.Unlock = trophyAward.TrophyRealIDUnlock;

        m_TrophyDesc.positionText(IsSame);

        if (trophyAward.HasProgress)
        {
            m_TrophyDesc.setUpProgressBar(trophyAward);
        }
        // Recorded last, so entering the same trophy again turns the panel off.
        m_CurrentTrophy = award;
    }

    int pickProgressValue(int currentValue, BalanceManager.TrophyData trophyData)
    {
        // With a bronze threshold of 0, the gold value is the target.
        if (trophyData.TrophyForBronze == 0)
        {
            return trophyData.TrophyForGold;
        }

        // Otherwise the target is the first threshold not yet reached, falling back to gold.
        // Example: with bronze 10, silver 50 and gold 100, a value of 5 targets 10, 30 targets 50,
        // and 80 or more targets 100.
        if (currentValue < trophyData.TrophyForBronze)
        {
            return trophyData.TrophyForBronze;
        }

        if (currentValue < trophyData.TrophyForSilver)
        {
            return trophyData.TrophyForSilver;
        }

        return trophyData.TrophyForGold;
    }
}
