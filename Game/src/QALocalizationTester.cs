/*
 * Lets a tester page through localized strings and see each one rendered in the game's own UI
 * widgets: briefing menu, in-game trophy, tutorial and goal bonus. Start instantiates each
 * assigned widget prefab, hides them, and builds dictionaries from LangManager data by matching
 * substrings in the keys. OnGUI draws subject buttons on the left, the current key with Next/Prev
 * on the right, and exit and debug toggles at the bottom. A Show method hides every widget, resets
 * the shared index m_DictIndex to 0, shows one widget and fills it. Next and Previous then move
 * that index within the selected subject's dictionary and refill the widget.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QALocalizationTester : MonoBehaviour
{
    public GameObject m_GoalPrefab; 

    //briefing menu
    public Object m_BriefingMenuPrefab;
    /// <summary>
    /// Found among the children of the instantiated briefing prefab and filled by SetBriefContent.
    /// </summary>
    BriefingMenu m_BriefingMenu;

    //ingame trophy
    public Object m_IngameTrophyPrefab;
    IngameTrophy m_IngameTrophy;

    //tutorial
    public Object m_TutorialPrefab;
    Tutorial m_Tutorial;

    //bonus
    public GameObject m_GoalBonusPrefab;
    GoalBonus m_GoalBonus;

    //full trophy
    public Object m_FullTrophyPrefab;
    TrophyDesc m_FullTrophy;

    /// <summary>
    /// Text of the top-right button: a subject name right after a Show call, then the current
    /// dictionary key once a Set*Content method runs.
    /// </summary>
    string m_elementID;

    string showDebugOptionsLabel = "Show Debug Options";
    
    //---------enums--------//
    private enum TestSubject { Brief, IngameTrophy, FullTrophy, Bonus, Tutorial };

    /// <summary>
    /// Chooses which dictionary Next and Previous walk. It holds the enum default Brief until a
    /// Show method sets it.
    /// </summary>
    TestSubject m_selectedSubject;

    //------------ QADataColections-------//
    Dictionary<string, string[]> m_BriefContents;
    /// <summary>
    /// SetBriefContent reads m_BriefTitles, m_BriefNumbers and m_BriefContents at the same
    /// position, so it pairs their entries by index, not by key.
    /// </summary>
    Dictionary<string, string[]> m_BriefTitles;
    Dictionary<string, string[]> m_BriefNumbers;
    Dictionary<string, string[]> m_TutorialDict;
    Dictionary<string, string[]> m_TrophyTitleDict;
    Dictionary<string, string[]> m_TrophyAllDict;
    Dictionary<string, string[]> m_GoalBonusDict;

    /// <summary>
    /// Position passed to ElementAt on the selected dictionary. Next and Previous keep it between 0
    /// and Count - 1, and every Show method resets it to 0.
    /// </summary>
    int m_DictIndex;

    //------FontFlag-------//
    bool m_IsFontSetForGoalBonus;
    bool m_IsFontSetForBrief;
    bool m_IsFontSetForTutorial;
    bool m_IsFontSetForTrophy;

    //------------------------ObjectsToTest-------------------------//
    public GameObject m_AchievemetnsTestObj;   

    void Start()
    {
        m_IsFontSetForGoalBonus = false;
        m_IsFontSetForBrief = false;
        m_IsFontSetForTutorial = false;
        m_IsFontSetForTrophy = false;

        // Placeholder label for the ID button until a subject is chosen.
        m_elementID = "ID";

        //get briefing menu
        if (m_BriefingMenuPrefab != null)
        {
            // Instantiate returns an Object here, so the result is cast to GameObject before its
            // children are searched for the component.
            m_BriefingMenu = (Instantiate(m_BriefingMenuPrefab) as GameObject).GetComponentInChildren<BriefingMenu>();
        }

        if(m_FullTrophyPrefab != null)
        {
        }

        if(m_IngameTrophyPrefab != null)
        {
            m_IngameTrophy = (Instantiate(m_IngameTrophyPrefab) as GameObject).GetComponentInChildren<IngameTrophy>();
            // A zero offset with a MiddleCenter anchor places the trophy widget in the screen
            // centre for inspection.
            m_IngameTrophy.GetComponent<GuiResponsive>().Offset = new Vector2(0, 0);
            m_IngameTrophy.GetComponent<GuiResponsive>().Anchor = GuiResponsive.GuiAnchor.MiddleCenter;
        }
           

        if(m_TutorialPrefab != null)
        {
            m_Tutorial = (Instantiate(m_TutorialPrefab) as GameObject).GetComponentInChildren<Tutorial>();
        }

        if (m_GoalBonusPrefab != null)
        {
            m_GoalBonus = Instantiate<GameObject>(m_GoalBonusPrefab).GetComponent<GoalBonus>();

            m_GoalBonus.GetComponent<GuiResponsive>().Offset = new Vector2(0, 0);
            m_GoalBonus.GetComponent<GuiResponsive>().Anchor = GuiResponsive.GuiAnchor.MiddleCenter;
        }

        // Every widget starts hidden, so nothing shows until a subject button is pressed.
        HideAllElements();

        m_DictIndex = 0;

        // Contains matches the substring anywhere in the key, so one key can land in more than one
        // dictionary.
        m_BriefContents = Singleton<LangManager>.Instance.Data.Where(d => d.Key.Contains("_briefing")).ToDictionary(d => d.Key, d => d.Value);
        
        //get brief dicts
        m_BriefTitles = Singleton<LangManager>.Instance.Data.Where(d => d.Key.Contains("_title")).ToDictionary(d => d.Key, d => d.Value);
        m_BriefNumbers = Singleton<LangManager>.Instance.Data.Where(d => d.Key.Contains("_number")).ToDictionary(d => d.Key, d => d.Value);

        //get tutorial dict
        m_TutorialDict = Singleton<LangManager>.Instance.Data.Where(d => d.Key.Contains("tut_")).ToDictionary(d => d.Key, d => d.Value);

        //get trophy dicts
        m_TrophyAllDict = Singleton<LangManager>.Instance.Data.Where(d => d.Key.Contains("trophyReal")).ToDictionary(d => d.Key, d => d.Value);

        //get goal bonus dicts
        m_GoalBonusDict = Singleton<LangManager>.Instance.Data.Where(d => d.Key.Contains("goalBonusDesign")).ToDictionary(d => d.Key, d => d.Value);

        // Trophy titles are the trophyReal entries whose key also contains "Name". Such a key is
        // in both m_TrophyAllDict and m_TrophyTitleDict.
        m_TrophyTitleDict = m_TrophyAllDict.Where(d => d.Key.Contains("Name")).ToDictionary(d => d.Key, d => d.Value);
    }

    void OnGUI()
    {
        // Scales all sizes to the camera's pixels per world unit. For example, a screen height of
        // 1080 and an orthographic size of 540 give a factor of 1, so buttons are 200 by 80
        // pixels.
        float scaleFactor = Screen.height * 0.5f / Camera.main.orthographicSize;
        float buttonWidth = 200 * scaleFactor;
        float buttonPosX = 0;
        float marginX = 0;
        float buttonHeight = 80 * scaleFactor;

        float buttonPosY = 70 * scaleFactor;
        float buttonMargin = 5 * scaleFactor;

        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize = (int)(17 * scaleFactor);

        if (GUI.Button(new Rect(buttonPosX, buttonPosY, buttonWidth, buttonHeight), "IngameTrophy", buttonStyle))
        {
            ShowIngameTrophy();
        }

        // Stacks the left column downward. At factor 1 each step adds 80 + 5 = 85, giving rows at
        // y = 70, 155, 240 and so on.
        buttonPosY += buttonHeight + buttonMargin;

        if (GUI.Button(new Rect(buttonPosX, buttonPosY, buttonWidth, buttonHeight), "Brief", buttonStyle))
        {
            ShowBrief();
        }

        buttonPosY += buttonHeight + buttonMargin;

        if (GUI.Button(new Rect(buttonPosX, buttonPosY, buttonWidth, buttonHeight), "Tutorial", buttonStyle))
        {
            ShowTutorial();
        }

        buttonPosY += buttonHeight + buttonMargin;

        if(GUI.Button(new Rect(buttonPosX, buttonPosY, buttonWidth, buttonHeight), "Bonus", buttonStyle))
        {
            ShowGoalBonus();
        }

        buttonPosY += buttonHeight + buttonMargin;

        if (GUI.Button(new Rect(buttonPosX, buttonPosY, buttonWidth, buttonHeight), "AchievementsTest", buttonStyle))
        {
            ShowAchievements();
        }

        // The right column starts at the same top as the left one.
        buttonPosY = 70 * scaleFactor;
        float widthScale = 1;

        if (m_selectedSubject == TestSubject.IngameTrophy)
        {
            // Trophy keys get a button one and a half times as wide.
            widthScale = 1.5f;
        }

        // This button has no click action and only shows m_elementID.
        if (GUI.Button(new Rect(Screen.width - (buttonWidth * widthScale), buttonPosY, buttonWidth * widthScale, buttonHeight), m_elementID, buttonStyle))
        {
        }

        buttonPosY += buttonHeight + buttonMargin;

        // Next and Prev each take half of the right-hand button width, with Next on the left half
        // and Prev on the right.
        if (GUI.Button(new Rect(Screen.width - buttonWidth, buttonPosY, buttonWidth / 2, buttonHeight), "Next", buttonStyle))
        {
            Next();
        }

        if (GUI.Button(new Rect(Screen.width - buttonWidth / 2, buttonPosY, buttonWidth / 2, buttonHeight), "Prev", buttonStyle))
        {
            Previous();
        }

        if (GUI.Button(new Rect(Screen.width / 2 - (buttonWidth / 2), Screen.height - buttonHeight, buttonWidth, buttonHeight), "MainMenu", buttonStyle))
        {
            // The QA flag is cleared before the main menu loads.
            Singleton<QAToolsManager>.Instance.IsQATestScene = false;
            LoadingMenu.LoadScene("mainMenu");
        }

        if (GUI.Button(new Rect(Screen.width / 2, Screen.height - buttonHeight, buttonWidth, buttonHeight), showDebugOptionsLabel, buttonStyle))
        {
            // Flips QAToolsManager.DebugGUIVisible and relabels the button to match the new state.
            bool show = Singleton<QAToolsManager>.Instance.DebugGUIVisible;

            show = !show;

            if(show)
            {
                showDebugOptionsLabel = "Hide Debug Options";
            }
            else
            {
                showDebugOptionsLabel = "Show Debug Options";
            }

            Singleton<QAToolsManager>.Instance.DebugGUIVisible = show;
        }
    }

    void ShowAchievements()
    {
        // Toggles the achievements test object based on whether it is currently active in the
        // hierarchy. HideAllElements never touches it.
        m_AchievemetnsTestObj.SetActive(!m_AchievemetnsTestObj.activeInHierarchy);
    }

    /// <summary>
    /// Moves one entry forward in the selected subject's dictionary and refreshes its widget. At
    /// the last index it returns with no change.
    /// </summary>
    void Next()
    {
        switch(m_selectedSubject)
        {
            case TestSubject.Brief:

                // The brief bound uses the title count, because SetBriefContent indexes the other
                // brief dictionaries by the title position.
                if (m_DictIndex == m_BriefTitles.Count - 1)
                {
                    return;
                }

                m_DictIndex++;
                SetBriefContent();
                break;

            case TestSubject.IngameTrophy:

                if (m_DictIndex == m_TrophyTitleDict.Count - 1)
                {
                    return;
                }

                m_DictIndex++;
                SetIngameTrophyContent();
                break;

            case TestSubject.FullTrophy:

                if (m_DictIndex == m_TrophyAllDict.Count - 1)
                {
                    return;
                }

                m_DictIndex++;
                SetIngameTrophyContent();
                break;

            case TestSubject.Bonus:

                if (m_DictIndex == m_GoalBonusDict.Count - 1)
                {
                    return;
                }

                m_DictIndex++;
                SetGoalBonusContent();
                break;

            case TestSubject.Tutorial:

                if (m_DictIndex == m_TutorialDict.Count - 1)
                {
                    return;
                }

                m_DictIndex++;
                SetTutorialContent();
                break;

            default:

                HideAllElements();
                break;
        }
    }

    /// <summary>
    /// Mirror of Next: moves one entry back and refreshes, returning unchanged at index 0.
    /// </summary>
    void Previous()
    {
        switch (m_selectedSubject)
        {
            case TestSubject.Brief:

                if (m_DictIndex == 0)
                {
                    return;
                }

                m_DictIndex--;
                SetBriefContent();
                break;

            case TestSubject.IngameTrophy:

                if (m_DictIndex == 0)
                {
                    return;
                }

                m_DictIndex--;
                SetIngameTrophyContent();
                break;

            case TestSubject.FullTrophy:

                if (m_DictIndex == 0)
                {
                    return;
                }

                m_DictIndex--;
                SetIngameTrophyContent();
                break;

            case TestSubject.Bonus:

                if (m_DictIndex == 0)
                {
                    return;
                }

                m_DictIndex--;
                SetGoalBonusContent();
                break;

            case TestSubject.Tutorial:

                if (m_DictIndex == 0)
                {
                    return;
                }

                m_DictIndex--;
                SetTutorialContent();
                break;

            default:

                HideAllElements();
                break;
        }
    }

    /// <summary>
    /// Fills the briefing menu for the title at m_DictIndex, along with the matching number,
    /// content and bonus goal text.
    /// </summary>
    private void SetBriefContent()
    {
        KeyValuePair<string, string[]> element = m_BriefTitles.ElementAt(m_DictIndex);
        string Key = element.Key;

        // Dropping "_title" from the key gives the level id. For example, "lvl3_title" becomes
        // "lvl3", which is then used to look up level data.
        string briefId = Key.Replace("_title", string.Empty);
        m_elementID = briefId;

        //get bonus goal text
        var levelDataBrief = Singleton<LevelManager>.Instance.getLevelData(briefId);

        string goalDescription = levelDataBrief.BonusDesignGoal;
        string completeGoalDesign = string.Empty;

        // The goal text is translated only when the level has a bonus goal; otherwise an empty
        // string is passed on.
        if (goalDescription.Length > 0)
        {
            completeGoalDesign = Singleton<LangManager>.Instance.GetGoalText(goalDescription);
        }

        // Each dictionary value is a string array, and only its first element is shown.
        m_BriefingMenu.SetContent(briefId, m_BriefTitles.ElementAt(m_DictIndex).Value[0], m_BriefNumbers.ElementAt(m_DictIndex).Value[0], m_BriefContents.ElementAt(m_DictIndex).Value[0], completeGoalDesign, m_GoalPrefab);
    }

    /// <summary>
    /// Shows the first string of the tutorial entry at m_DictIndex and records its key as the
    /// element ID.
    /// </summary>
    private void SetTutorialContent()
    {
        KeyValuePair<string, string[]> element = m_TutorialDict.ElementAt(m_DictIndex);
        string Key = element.Key;
        string[] Values = element.Value;

        m_elementID = Key;

        m_Tutorial.SetContent(Values[0]);
    }

    /// <summary>
    /// Shows the first string of the trophy title at m_DictIndex in the in-game trophy widget.
    /// </summary>
    private void SetIngameTrophyContent()
    {
        KeyValuePair<string, string[]> element = m_TrophyTitleDict.ElementAt(m_DictIndex);
        string Key = element.Key;
        string[] Values = element.Value;

        m_elementID = Key;

        m_IngameTrophy.SetContent(Values[0]);
    }

    /// <summary>
    /// Reads the same title dictionary as SetIngameTrophyContent, but only updates m_elementID and
    /// fills no widget.
    /// </summary>
    private void SetFullTrophyContent()
    {
        KeyValuePair<string, string[]> element = m_TrophyTitleDict.ElementAt(m_DictIndex);
        string Key = element.Key;
        string[] Values = element.Value;

        m_elementID = Key;


    }

    /// <summary>
    /// Unlike the other subjects, the goal bonus takes the second string of its value array.
    /// </summary>
    private void SetGoalBonusContent()
    {
        KeyValuePair<string, string[]> element = m_GoalBonusDict.ElementAt(m_DictIndex);
        string key = element.Key;
        string[] values = element.Value;

        m_elementID = key;

        m_GoalBonus.SetQAText = values[1];
    }

    /// <summary>
    /// The order matters: hide everything, reset the index and subject, activate the widget, fill
    /// it at index 0, then load localized fonts once.
    /// </summary>
    void ShowBrief()
    {
        HideAllElements();
        m_elementID = "Brief";
        m_DictIndex = 0;
        m_selectedSubject = TestSubject.Brief;
        m_BriefingMenu.gameObject.SetActive(true);
        SetBriefContent();

        if(!m_IsFontSetForBrief)
        {
            m_IsFontSetForBrief = true;
            Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
        }
    }

    void ShowTutorial()
    {
        HideAllElements();
        m_elementID = "Tutorial";
        m_DictIndex = 0;
        m_selectedSubject = TestSubject.Tutorial;
        m_Tutorial.gameObject.SetActive(true);
        SetTutorialContent();

        if (!m_IsFontSetForTutorial)
        {
            m_IsFontSetForTutorial = true;
            Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
        }
    }

    void ShowIngameTrophy()
    {
        HideAllElements();
        m_elementID = "Trophy";
        m_DictIndex = 0;
        m_selectedSubject = TestSubject.IngameTrophy;
        m_IngameTrophy.gameObject.SetActive(true);
        SetIngameTrophyContent();

        if (!m_IsFontSetForTrophy)
        {
            m_IsFontSetForTrophy = true;
            Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
        }
    }

    /// <summary>
    /// Reuses the IngameTrophy subject and widget, so Next and Previous then walk the trophy title
    /// dictionary.
    /// </summary>
    void ShowFullTrophy()
    {
        HideAllElements();
        m_elementID = "Trophy";
        m_DictIndex = 0;
        m_selectedSubject = TestSubject.IngameTrophy;
        m_IngameTrophy.gameObject.SetActive(true);
        SetFullTrophyContent();
    }

    void ShowGoalBonus()
    {
        HideAllElements();
        m_elementID = "Bonus";
        m_DictIndex = 0;
        m_selectedSubject = TestSubject.Bonus;
        m_GoalBonus.gameObject.SetActive(true);
        SetGoalBonusContent();

        if (!m_IsFontSetForGoalBonus)
        {
            m_IsFontSetForGoalBonus = true;
            Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
        }
    }

    /// <summary>
    /// Deactivates the four text widgets, so only the one turned back on by a Show method stays
    /// visible.
    /// </summary>
    private void HideAllElements()
    {
        m_BriefingMenu.gameObject.SetActive(false);
        m_Tutorial.gameObject.SetActive(false);
        m_IngameTrophy.gameObject.SetActive(false);
        m_GoalBonus.gameObject.SetActive(false);
    }

}
