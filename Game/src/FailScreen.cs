/*
 * Level-failed overlay. Awake fills the label and button texts from the language manager, wires
 * the retry and menu buttons, and makes the screen transparent with its colliders off. Show fades
 * it in, turns its colliders on, disables the in-game menu buttons, fires LevelFinished and idles
 * all workers. While it is visible, Escape acts like the menu button.
 */
using System;
using System.Linq;
using UnityEngine;

public class FailScreen : MonoBehaviour
{
    public float m_FadeInTime;

    private bool m_Visible;

    public bool Visible
    {
        get
        {
            return m_Visible;
        }
    }

    private void Awake()
    {
        var lm = Singleton<LangManager>.Instance;

        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "label":
                    child.GetComponentInChildren<TMPro.TextMeshPro>().text = lm.GetText("failScreen");
                    break;

                case "retryButton":
                    child.GetComponentInChildren<TMPro.TextMeshPro>().text = lm.GetText("summaryButtonReplay");
                    child.GetComponentInChildren<GuiBehavior>().OnMouseClick = (GuiBehavior o) => OnRetryButtonClicked();
                    break;

                case "menuButton":
                    child.GetComponentInChildren<TMPro.TextMeshPro>().text = lm.GetText("summaryButtonContinue");
                    child.GetComponentInChildren<GuiBehavior>().OnMouseClick = (GuiBehavior o) => OnMenuButtonClicked();
                    break;
            }

            // This runs inside the loop, so the hide repeats after each child; with no children
            // neither call runs.
            Utils.SetOpacity(gameObject, 0.0f, true);
            showComponents(false);
        }
    }

    public void Update()
    {
        if (!m_Visible)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnMenuButtonClicked();
        }
    }

    public void Show()
    {
        showComponents(true);

        IngameMenu.Instance.MenuButton.Clickable = false;

        if (IngameMenu.Instance.GuideMenuButton != null)
        {
            IngameMenu.Instance.GuideMenuButton.Clickable = false;
        }

        if (IngameMenu.Instance.FinishButton != null)
        {
            IngameMenu.Instance.FinishButton.SetActive(false);
        }

        Singleton<EventManager>.Instance.Trigger(GameEvent.LevelFinished, null);

        GameWorld.Instance.SetIdleAllWorkers();
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", this.transform, 1.0f);
    }

    public void Hide()
    {
        showComponents(false);
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", this.transform, 1.0f);
    }

    private void showComponents(bool isTrue)
    {
        if (isTrue)
        {
            Utils.LeanFadeTo(gameObject, 1.0f, m_FadeInTime, true, true, LeanTweenType.linear);
        }
        else
        {
            Utils.SetOpacity(gameObject, 0.0f, true);
        }

        // Colliders follow visibility, so the transparent overlay takes no clicks while hidden.
        foreach (Collider2D collider in gameObject.transform.GetComponentsInChildren<Collider2D>())
        {
            collider.enabled = isTrue;
        }

        m_Visible = isTrue;
    }

    private void OnRetryButtonClicked()
    {
        // Retry reloads the level by the LevelManager's current LevelID.
        LoadingMenu.LoadScene(Singleton<LevelManager>.Instance.LevelID, string.Empty);
    }

    private void OnMenuButtonClicked()
    {
        // Scene names containing "x" return to the CEMenu scene; all others return to the menu
        // scene.
        if (Application.loadedLevelName.Contains("x"))
        {
            LoadingMenu.LoadScene("CEMenu", string.Empty);
        }
        else
        {
            LoadingMenu.LoadScene("menu", string.Empty);
        }
    }
}
