/*
 * Sets up the cutscene selection screen: title text, menu music and ambient, and a map button that
 * returns to "menu", or to "CEMenu" when CEMenu is set. Each child of "playButtons" named
 * "play<Name>" is wired to play that cutscene with playedFromMenu true, so its endscene returns
 * here. Buttons whose cutscenes are not yet unlocked are made unclickable.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class CutsceneSelectionMenu : MonoBehaviour
{
    [SerializeField]
    TextMeshPro m_MenuTitleLabel;
    [SerializeField]
    ButtonsTooltip m_ButtonsTooltip;

    [SerializeField]
    bool CEMenu = false;
    private void Awake()
    {

        if (m_MenuTitleLabel != null)
        {
            m_MenuTitleLabel.text = LangManager.Instance.GetText("cutsceneSelectionMenuTitle");
        }

        AudioManager.Instance.SetMusic("mm_music");
        AudioManager.Instance.SetAmbient("mm_ambient", 2);


        foreach (Transform child in this.gameObject.transform)
        {
            switch (child.name)
            {
                case "cutMapButton":
                    GuiBehavior beh = child.GetComponentInChildren<GuiBehavior>();
                    if (!CEMenu)
                    {
                        beh.OnMouseClick = (o) => { LoadingMenu.LoadScene("menu"); };
                    }
                    else {
                        beh.OnMouseClick = (o) => { LoadingMenu.LoadScene("CEMenu"); };
                    }
                    // The tooltip handlers are added only when a tooltip is assigned in the
                    // inspector.
                    if (m_ButtonsTooltip != null)
                    {
                        beh.OnMouseEnter += (o) => { m_ButtonsTooltip.Show(beh, "villaMapButton"); };
                        beh.OnMouseExit += (o) => { m_ButtonsTooltip.Hide(); };
                    }
                    break;
            }
        }

        SetCutscenesButtons(transform.FindChild("playButtons"));


    }

    private void SetCutscenesButtons(Transform parent)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name.StartsWith("play"))
            {
                // The cutscene name is the child name without "play", such as "playCutOne" giving
                // "CutOne".
                string cutsceneName = child.name.Replace("play", string.Empty);
                string levelPrefix = CutsceneManager.Instance.GetLevel(cutsceneName);
                CutsceneSelectionButton gui = child.GetComponent<CutsceneSelectionButton>();
                gui.OnMouseClick = (o) => { CutsceneMenu.PlayCutscene(cutsceneName, playedFromMenu: true); };

                // Survey builds allow only CutOne and CutIntro.
                if (BuildConfig.SURVEY && cutsceneName != "CutOne" && cutsceneName != "CutIntro")
                {
                    gui.Clickable = false;
                }

                // Cutscenes linked to a level stay locked until that level is completed.
                if (!string.IsNullOrEmpty(levelPrefix))
                {
                    if (!SaveManager.Instance.ProfileData.GetLevelData(levelPrefix).LevelCompleted)
                    {
                        gui.Clickable = false;
                    }
                }
                else
                {
                    // Cutscenes with no level are locked only if they are the CE intro, which
                    // unlocks once CEIntroViewed is set. This branch can set Clickable back to
                    // true after the survey lock above.
                    if (cutsceneName.ToLower().Contains("ceintro"))
                    {
                        if (SaveManager.Instance.ProfileData.CEIntroViewed)
                        {
                            gui.Clickable = true;
                        }
                        else {
                            gui.Clickable = false;
                        }
                    }
                }
            }
        }
    }
}
