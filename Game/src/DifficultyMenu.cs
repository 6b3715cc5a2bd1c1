/*
 * Lets the player pick one of three difficulty modes. The mode is written into the profile as soon
 * as a toggle is chosen, and the toggles, labels and description are updated to match. The window
 * re-syncs when the profile changes. OK or Escape saves settings, hides the window and notifies
 * MainMenu. When the window was opened through ShowBeforeIntro and the intro has not been viewed,
 * it also marks the intro viewed, saves the profile and plays the intro cutscene.
 */
using UnityEngine;

public class DifficultyMenu : GuiWindow
{
  /// <summary>
  /// The declaration order fixes the ints 0, 1 and 2 stored in ProfileData.DifficultyMode;
  /// reordering changes which mode a stored value selects.
  /// </summary>
  private enum DifficultyMode
  {
    RelaxedMode,
    TimedMode,
    ExpertMode,
  }

  [SerializeField] [Header("Buttons")] private GuiBehavior m_ButtonDefault;
  [SerializeField] private GuiBehavior m_ToggleRelaxedMode;
  [SerializeField] private GuiBehavior m_ToggleTimedMode;
  [SerializeField] private GuiBehavior m_ToggleExpertMode;

  [Header("Mode Description")]
  [SerializeField] private TMPro.TextMeshPro m_LabelDescripton;
  [SerializeField] private string m_LangKeyRelaxedDescription;
  [SerializeField] private string m_LangKeyTimedDescription;
  [SerializeField] private string m_LangKeyExpertDescription;

  [SerializeField] private TMPro.TextMeshPro m_RelaxedLabel;
  [SerializeField] private TMPro.TextMeshPro m_TimedLabel;
  [SerializeField] private TMPro.TextMeshPro m_ExpertLabel;

  public MainMenu MainMenu { get; set; }

  private string m_TextDescription;
  /// <summary>
  /// Set only by ShowBeforeIntro; it decides whether OK plays the intro.
  /// </summary>
  private bool m_ShowBeforeIntro;
  
  public void Start()
  {
    // The binding is removed in OnDestroy.
    Singleton<EventManager>.Instance.Bind(GameEvent.ProfileChanged, this, (o) => this.OnProfileChanged());
    
    // SelectDifficultyMode writes into ProfileData, so it is called only when a profile exists.
    if (Singleton<SaveManager>.Instance.ProfileData != null)
    {
      this.SelectDifficultyMode(Singleton<SaveManager>.Instance.ProfileData.DifficultyMode);
    }
  }

  public override void SetupButtonActions()
  {
    this.m_ButtonOk.OnMouseClick = (o) => this.OnOkButtonClicked();
    this.m_ButtonDefault.OnMouseClick = (o) => this.OnDefaultButtonClicked();
    // Toggles pass false, so the description fades instead of switching at once.
    this.m_ToggleRelaxedMode.OnMouseClick = (o) => this.SelectDifficultyMode((int)DifficultyMode.RelaxedMode, false);
    this.m_ToggleTimedMode.OnMouseClick = (o) => this.SelectDifficultyMode((int)DifficultyMode.TimedMode, false);
    this.m_ToggleExpertMode.OnMouseClick = (o) => this.SelectDifficultyMode((int)DifficultyMode.ExpertMode, false);
  }

  private void SelectDifficultyMode(int diffMode, bool instantTransition = true)
  {
    Color nonSelectColor;
    Color selectedColor;
    nonSelectColor = Color.white;
    selectedColor = Color.green;
    // Both colors take the relaxed label's current alpha, so changing the selection does not
    // change the labels' transparency.
    nonSelectColor.a = m_RelaxedLabel.color.a;
    selectedColor.a = nonSelectColor.a;
    // A value outside 0 to 2 matches no case and leaves the visuals unchanged.
    switch (diffMode)
    {
      case (int)DifficultyMode.RelaxedMode:
        SetToggleFrames(m_ToggleRelaxedMode, 3);
        SetToggleFrames(m_ToggleTimedMode, 0);
        SetToggleFrames(m_ToggleExpertMode, 0);
        // The selected toggle shows frame 3 and cannot be clicked, so only the other two modes can
        // be chosen.
        m_ToggleRelaxedMode.m_CanBeClicked = false;
        m_ToggleTimedMode.m_CanBeClicked = true;
        m_ToggleExpertMode.m_CanBeClicked = true;
        m_RelaxedLabel.color = selectedColor;
        m_TimedLabel.color = nonSelectColor;
        m_ExpertLabel.color = nonSelectColor;
        setDescription(m_LangKeyRelaxedDescription, instantTransition);
        break;

      case (int)DifficultyMode.TimedMode:
        SetToggleFrames(m_ToggleRelaxedMode, 0);
        SetToggleFrames(m_ToggleTimedMode, 3);
        SetToggleFrames(m_ToggleExpertMode, 0);
        m_ToggleRelaxedMode.m_CanBeClicked = true;
        m_ToggleTimedMode.m_CanBeClicked = false;
        m_ToggleExpertMode.m_CanBeClicked = true;
        m_RelaxedLabel.color = nonSelectColor;
        m_TimedLabel.color = selectedColor;
        m_ExpertLabel.color = nonSelectColor;
        setDescription(m_LangKeyTimedDescription, instantTransition);
        break;

      case (int)DifficultyMode.ExpertMode:
        SetToggleFrames(m_ToggleRelaxedMode, 0);
        SetToggleFrames(m_ToggleTimedMode, 0);
        SetToggleFrames(m_ToggleExpertMode, 3);
        m_ToggleRelaxedMode.m_CanBeClicked = true;
        m_ToggleTimedMode.m_CanBeClicked = true;
        m_ToggleExpertMode.m_CanBeClicked = false;
        m_RelaxedLabel.color = nonSelectColor;
        m_TimedLabel.color = nonSelectColor;
        m_ExpertLabel.color = selectedColor;
        setDescription(m_LangKeyExpertDescription, instantTransition);
        break;
    }

    // The value is stored even when no case matched.
    Singleton<SaveManager>.Instance.ProfileData.DifficultyMode = diffMode;
  }

  private void setDescription(string langKey, bool instant = true)
  {
    // The text is kept in a field because the fade-out callback applies it later; after rapid
    // toggling, the callback shows the latest text.
    m_TextDescription = Singleton<LangManager>.Instance.GetText(langKey);
    if (instant)
    {
      m_LabelDescripton.text = m_TextDescription;
      }
      else
      {
        // The label fades out over 0.2 s; AfterLabelFadeOut swaps the text and fades it back in
        // over 0.2 s, for 0.4 s in all.
        LeanTween.alpha(m_LabelDescripton.gameObject, 0, 0.2f).setOnComplete(AfterLabelFadeOut);
      }
  }

    private void AfterLabelFadeOut()
    {
        m_LabelDescripton.text = m_TextDescription;
        LeanTween.alpha(m_LabelDescripton.gameObject, 1, 0.2f);
    }

    private void SetToggleFrames(GuiBehavior button, int normalFrame)
    {
        button.FrameGlobal = normalFrame;

        // For a non-zero frame, the hover and click frames keep whatever values they had before.
        if (normalFrame == 0)
        {
            button.FrameMouseOver = 1;
            button.FrameMouseClick = 2;
        }
    }

    /// <summary>
    /// Profile changes re-sync the selection without a fade.
    /// </summary>
    private void OnProfileChanged()
    {
        this.SelectDifficultyMode(Singleton<SaveManager>.Instance.ProfileData.DifficultyMode);
    }

    public void Update()
    {
        if (this.IsVisible == false)
        {
            return;
        }

        // While the window is visible, Escape acts as OK.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            this.OnOkButtonClicked();
        }
    }

    public override void OnOkButtonClicked()
    {
        Singleton<SaveManager>.Instance.SaveSettings();
        this.Hide();

        if (this.MainMenu != null)
        {
            this.MainMenu.OnSettingsChanged();
        }

        // The intro plays only when the intro is unseen and the window came from ShowBeforeIntro.
        if (!Singleton<SaveManager>.Instance.ProfileData.IntroViewed && this.m_ShowBeforeIntro)
        {
            Singleton<SaveManager>.Instance.ProfileData.IntroViewed = true;
            Singleton<SaveManager>.Instance.SaveProfile();

            CutsceneMenu.PlayCutscene("CutIntro", false);
        }
    }

    public override void Show()
    {
        // Show clears the flag, so ShowBeforeIntro must set it after calling Show.
        this.m_ShowBeforeIntro = false;
        this.gameObject.SetActive(true);
        base.Show();
    }

    public void ShowBeforeIntro()
    {
        this.Show();
        this.m_ShowBeforeIntro = true;
    }

    public override void Hide()
    {
        base.Hide();
        this.gameObject.SetActive(false);
    }

    private void OnDefaultButtonClicked()
    {
        // Default selects TimedMode with a fade, then saves general data and flushes PlayerPrefs.
        this.SelectDifficultyMode((int)DifficultyMode.TimedMode, false);
        Singleton<SaveManager>.Instance.SaveGeneralData();
        PlayerPrefs.Save();
    }

    public void OnDestroy()
    {
        // Check singletons since is might already been destroyed of the app is shut down.
        if (Singleton<EventManager>.Instance != null)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }
}
