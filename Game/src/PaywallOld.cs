/*
 * Shows a localized paywall text; the exit child, and any left or right mouse release, sends the
 * player to the main menu through LoadingMenu, or quits the app when QuitAfterClick is set.
 */
using UnityEngine;

public class PaywallOld : MonoBehaviour {

    /// <summary>
    /// Static, so whoever sets it must do so before or while this scene runs; Update reads it on
    /// every mouse release.
    /// </summary>
    public static bool      QuitAfterClick;

    private TMPro.TextMeshPro       m_Text;


    void Awake() {
        LangManager m_lang = Singleton<LangManager>.Instance;

        foreach (Transform child in transform) {
            switch(child.name) {
                case "paywallText":
                    m_Text = child.GetComponent<TMPro.TextMeshPro>();
                    m_Text.text = m_lang.GetTextWithNewLines("paywallText");
                    break;
                case "exit":
                    child.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior gui) { Exit(); };
                    break;
            }
        }
    }

    void Exit() {
        LoadingMenu.LoadScene("mainMenu", string.Empty);
    }

    void Update() {
        // Only button releases are checked, so a click anywhere, the exit button included, ends up
        // here.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
            if (QuitAfterClick) {
                Application.Quit();
            }
            else {
                LoadingMenu.LoadScene("mainMenu", string.Empty);
            }
        }
    }
}
