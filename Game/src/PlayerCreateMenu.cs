/*
 * Runs the dialog where the player types and creates a new profile name. Awake localizes the
 * labels and sets up the GuiInput box. show copies the saved names, proposes a default name that
 * is not taken, and reveals the dialog; while it is visible, Update checks the typed text every
 * frame. The Create button, Enter in the box and the Return key all lead to OnCreateButtonClicked,
 * which saves the profile through SaveManager and hands control to PlayerList or MainMenu. Cancel
 * returns to PlayerList, and both properties must be set before these paths run.
 */
using UnityEngine;
using System;
using TMPro;

public class PlayerCreateMenu : MonoBehaviour
{
    private string m_InputText;
    /// <summary>
    /// Holds the text as it stood at the last validation; Update compares it with the current
    /// input, so validateName runs only after a change.
    /// </summary>
    private string m_PrevValidatedName;
    private string m_AllowedCharacters;
    private string m_DefaultName = string.Empty;
    /// <summary>
    /// Copy of the saved profile names made in show; validation, default naming and the duplicate
    /// checks all read it, so show must run before any of them.
    /// </summary>
    private string[] m_PlayerNames;

    private GuiBehavior m_CreateBehavior;
    private GuiBehavior m_CancelBehavior;

    private bool m_IsHidden;
    /// <summary>
    /// Set by showFirstTime; decides whether a successful create goes back to the player list or
    /// straight to the main menu.
    /// </summary>
    private bool m_IsFirstTime;

    private GuiInput m_Input;

    public int m_PlayerNameMaxLength;
    public float m_FadeInTime;
    public int m_MaxWidth = 250; // pixels
    TouchScreenKeyboard m_VirtualKeyboard;

    private PlayerList m_PlayerList;
    public PlayerList PlayerList
    {
        set { m_PlayerList = value; }
    }


    private MainMenu m_MainMenu;
    public MainMenu MainMenu
    {
        set { m_MainMenu = value; }
    }

    /// <summary>
    /// The setter stores the inverse of the value in m_IsHidden, so the getter reports what was
    /// set.
    /// </summary>
    public bool IsVisible
    {
        get { return !m_IsHidden; }
        set { m_IsHidden = !value; }
    }

    public GuiBehavior CancelButton
    {
        get { return m_CancelBehavior; }
    }

    void Awake()
    {
        LangManager langManager = LangManager.Instance;
        m_AllowedCharacters = langManager.GetText("allowedChars");

        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "playerCancelBtn":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("playerCancelBtn");
                    m_CancelBehavior = child.GetComponentInChildren<GuiBehavior>();
                    m_CancelBehavior.OnMouseClick = delegate(GuiBehavior o)
                    {
                        OnCancelButtonClicked();
                    };
                    break;

                case "playerCreateBtn":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("playerCreateBtn");
                    m_CreateBehavior = child.GetComponentInChildren<GuiBehavior>();
                    m_CreateBehavior.OnMouseClick = delegate(GuiBehavior o)
                    {
                        OnCreateButtonClicked();
                    };
                    break;

                case "playerCreateText":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("createProfile");
                    break;

                case "playerCreateEnterNameText":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("createProfileEnterName");
                    break;

                case "playerCreateBox":
                    m_Input = child.GetComponent<GuiInput>();
                    break;
            }
        }
        m_DefaultName = langManager.GetText("defaultPlayer");

        if (m_Input != null)
        {
            // Sets up the name box with the same localized character set that validateName
            // enforces, plus the length limit; pressing Enter in the box calls OnEnterClicked.
            m_Input.Text = langManager.GetText("defaultPlayer");
            m_Input.MaxLength = m_PlayerNameMaxLength;
            m_Input.AllowedChars = langManager.GetText("allowedChars");
            m_Input.OnTextEntered += delegate(GuiInput GuiInput) { OnEnterClicked(); };
            m_Input.MaxWidth = m_MaxWidth;
            m_Input.MovableObject = gameObject;
        }

        showComponents(false);
        enableComponents(false);
        m_IsHidden = true;

        // Both buttons must have been found above, because the swap reads both transforms.
        Utils.SwapPosition(m_CreateBehavior.transform, m_CancelBehavior.transform);
    }

    void Update()
    {
        // While the dialog is hidden nothing runs here, which also keeps validateName from reading
        // m_PlayerNames before show has filled it.
        if (m_IsHidden)
        {
            return;
        }
        m_InputText = m_Input.Text;

        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Return creates the profile only when validation has left Create clickable, so a
            // duplicate name cannot be sent this way.
            HideVirtualKeyboard();
            // click on Create button if enabled
            if (m_CreateBehavior.Clickable)
            {
                OnCreateButtonClicked(); 
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            HideVirtualKeyboard();
        }
        if (m_PrevValidatedName != m_InputText)
        {
            validateName();
        }
    }

    void validateName()
    {
        // check if the text size is more than limit
        if (m_Input.GetComponent<Renderer>().bounds.size.x > (m_Input.MaxWidth * m_Input.transform.lossyScale.x))
        {
            // If the drawn input is wider than MaxWidth scaled into world units, the last
            // character of the working text is dropped.
            m_InputText = m_InputText.Remove(m_InputText.Length - 1, 1);
        }

        // check for disallowed characters in the input text
        for (int i = 0; i < m_InputText.Length; ++i)
        {
            // After a removal the index steps back, so the character that moved into position i is
            // checked as well; two bad characters in a row are both removed.
            if (!m_AllowedCharacters.Contains(m_InputText[i].ToString()))
            {
                m_InputText = m_InputText.Remove(i, 1);
                --i;
            }
        }

        // check for disallowed characters in the visible input text
        for (int j = 0; j < m_Input.Text.Length; ++j)
        {
            // The same filter runs on the text shown in the input box, so the box and m_InputText
            // agree on which characters are allowed.
            if (!m_AllowedCharacters.Contains(m_Input.Text[j].ToString()))
            {
                m_Input.Text = m_Input.Text.Remove(j, 1);
                --j;
            }
        }

        // check for disallowed characters in the prev input text
        if (m_PrevValidatedName != null)
        {
            for (int k = 0; k < m_PrevValidatedName.Length; ++k)
            {
                if (!m_AllowedCharacters.Contains(m_PrevValidatedName[k].ToString()))
                {
                    m_PrevValidatedName = m_PrevValidatedName.Remove(k, 1);
                    --k;
                }
            }
        }

        // if input text is valid enable Create button and play keyboard sound if text changed
        bool validName = true;
        // Names are compared without regard to case: typing a saved name in any casing disables
        // Create.
        string lowerInputText = m_InputText.ToLower();
        string lowerPlayerName = string.Empty;

        foreach (string playerName in m_PlayerNames)
        {
            lowerPlayerName = playerName.ToLower();
            if (lowerPlayerName == lowerInputText)
            {
                validName = false;
                break;
            }
        }

        // The typing sound plays only when the filtered text differs from the last validated text,
        // so a keystroke that filtering removes makes no sound.
        if (m_PrevValidatedName != m_InputText)
        {
            AudioManager.Instance.PlayFX("gui_keyboard_typing");
        }
        m_PrevValidatedName = m_InputText;

        if (m_CreateBehavior.Clickable != validName)
        {
            m_CreateBehavior.Clickable = validName;
        }
    }

    /// <summary>
    /// Returns defaultName when no saved name matches it (ignoring case); otherwise it builds the
    /// next numbered name from m_DefaultName and calls itself until it finds a free one. Example
    /// with default text D and saved names D and D1: the first call matches D, whose length equals
    /// the base length, and makes D1. The next call matches d1, reads the suffix 1, converts it
    /// with Utils.ToInt and adds one, giving D2. A final call finds no match and returns D2.
    /// </summary>
    string GetDefaultName(string defaultName)
    {
        bool found = false;
        string newName = string.Empty;
        string lowerDefaultName = defaultName.ToLower();
        string lowerPlayerName = string.Empty;
        string identificationName = m_DefaultName;
        string defaultNameCount = "1";

        foreach (string playerName in m_PlayerNames)
        {
            lowerPlayerName = playerName.ToLower();
            if (lowerPlayerName == lowerDefaultName)
            {
                found = true;
                break;
            }
        }

        if (found)
        {
            // A match no longer than the base name has no number yet, so numbering starts at 1.
            if (lowerPlayerName.Length == m_DefaultName.Length)
            {
                newName = identificationName + defaultNameCount;
            }
            else
            {
                // The suffix is cut from the lowercased matched name, starting at the base name's
                // length.
                defaultNameCount = lowerPlayerName.Substring(m_DefaultName.Length);
                int count = Utils.ToInt(defaultNameCount);
                count++;
                defaultNameCount = count.ToString();
                newName = identificationName + defaultNameCount;
            }

            newName = GetDefaultName(newName);
        }
        else
        {
            newName = defaultName;
        }
        
        return newName;
    }

    public void show()
    {
        GeneralData data = SaveManager.Instance.GeneralData;

        showComponents(true);
        m_IsHidden = false;
        m_InputText = m_DefaultName;
        m_Input.Text = m_DefaultName;
        m_PrevValidatedName = m_InputText;
        int profileCount = data.PlayerCount;
        // Names are copied by index from the fixed PlayerName1 to PlayerName5 fields, in saved
        // order.
        m_PlayerNames = new string[profileCount];

        for (int i = 0; i < profileCount; ++i)
        {
            if (i == 0)
            {
                m_PlayerNames[i] = data.PlayerName1;
            }
            if (i == 1)
            {
                m_PlayerNames[i] = data.PlayerName2;
            }
            if (i == 2)
            {
                m_PlayerNames[i] = data.PlayerName3;
            }
            if (i == 3)
            {
                m_PlayerNames[i] = data.PlayerName4;
            }
            if (i == 4)
            {
                m_PlayerNames[i] = data.PlayerName5;
            }
        }

        // Replaces the plain default with the first numbered form no saved profile uses, so the
        // proposed name starts out valid.
        m_InputText = GetDefaultName(m_DefaultName);
        m_Input.Text = GetDefaultName(m_DefaultName);
        m_PrevValidatedName = m_InputText;

        // With zero profiles Cancel is disabled, so the dialog can only be left by creating a
        // profile.
        if (profileCount == 0)
        {
            m_CancelBehavior.Clickable = false;
        }
        else
        {
            m_CancelBehavior.Clickable = true;
        }

        m_IsFirstTime = false;
        AudioManager.Instance.PlayFX("gui_dialog_open", transform);
        // Validation runs once right away, so the Create button already matches the proposed name
        // before the first Update.
        validateName();
        m_Input.Active = true;

        // Any OnFadeIn still pending from an earlier show is cancelled before a new one is
        // scheduled half a second later.
        if (IsInvoking("OnFadeIn"))
        {
            CancelInvoke("OnFadeIn");
        }
        if (!m_IsFirstTime)
        {
            Invoke("OnFadeIn", 0.5f);
        }
    }

    void OnFadeIn()
    {
    }

    public void showFirstTime()
    {
        // show resets m_IsFirstTime to false, so the flag must be set after it; a create then goes
        // to the main menu instead of the player list.
        show();
        m_IsFirstTime = true;
    }

    public void hide()
    {
        if (IsInvoking("OnFadeIn"))
        {
            CancelInvoke("OnFadeIn");
        }
        // Setting the hidden flag stops Update from validating text or reacting to keys.
        m_IsHidden = true;
        showComponents(false);
        AudioManager.Instance.PlayFX("gui_dialog_close", transform);
        m_Input.Active = false;
    }

    void showComponents(bool isTrue)
    {
        if (isTrue)
        {
            // Showing fades the whole object to full opacity over m_FadeInTime, while hiding sets
            // the opacity to zero at once. The colliders follow in both cases, so a hidden dialog
            // receives no clicks.
            Utils.LeanFadeTo(gameObject, 1f, m_FadeInTime);
        }
        else
        {
            Utils.SetOpacity(gameObject, 0);
        }
        enableComponents(isTrue);
    }
    void enableComponents(bool isTrue)
    {
        Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();

        foreach (Collider2D collider in colliders)
        {
            collider.enabled = isTrue;
        }
    }

    void OnEnterClicked()
    {
        if (m_IsHidden)
        {
            return;
        }
        
        // Enter with an empty name does nothing here, while the Create button puts in a default
        // name instead.
        if (m_InputText.Length > 0)
        {
            // do not allow same name on player profiles
            if (m_PlayerList)
            {
                // This extra duplicate check runs only when a PlayerList has been assigned;
                // Unity's implicit object test also treats a destroyed list as absent.
                string lowerInputText = m_InputText.ToLower();
                foreach (string playerName in m_PlayerNames)
                {
                    if (playerName.ToLower() == lowerInputText)
                    {
                        return;
                    }
                }
            }

            if (gameObject.activeSelf)
                OnCreateButtonClicked();
        }
    }
    
    public void OnStartEscapeClicked()
    {
        // Ignores whatever was typed and creates a profile under the next free default name.
        m_InputText = GetDefaultName(m_DefaultName);
        OnCreateButtonClicked();
    }

    void OnCreateButtonClicked()
    {
        // Empty text is replaced by a generated default name, which by construction is not taken.
        if (m_InputText == string.Empty || m_InputText == null)
        {
            m_InputText = GetDefaultName(m_DefaultName);
        }

        // disallow duplicate name on the player profile list
        bool duplicate = false;
        // Duplicates are found without regard to case. On a match MainMenu is told, nothing is
        // saved, and the dialog stays open.
        string input = m_InputText.ToLower();
        string player = string.Empty;
        foreach (string playerName in m_PlayerNames)
        {
            player = playerName.ToLower();
            if(player == input)
            {
                duplicate = true;
                break;
            }
        }

        if (duplicate)
        {
            m_MainMenu.OnSameProfileName();
        }
        else
        {
            // The dialog is hidden first; then the profile is added and made current, and only
            // after that is MainMenu.SetWelcomeMessage called.
            hide();
            SaveManager.Instance.AddPlayer(m_InputText);
            SaveManager.Instance.CurrentPlayer = m_InputText;
            m_MainMenu.SetWelcomeMessage();

            // A normal create goes back to the player list so it can refresh its buttons; a
            // first-time create tells MainMenu directly that a profile was selected.
            if (!m_IsFirstTime)
            {
                m_PlayerList.OnPlayerProfileCreationFinished();
            }
            else
            {
                m_MainMenu.OnPlayerProfileSelected();
            }
        }
    }

    public void OnCancelButtonClicked()
    {
        // Cancel saves nothing: it hides the dialog and lets the player list refresh and show
        // itself again.
        hide();
        m_PlayerList.OnPlayerProfileCreationFinished();
    }

    void ShowVirtualKeyboard()
    {
        // The keyboard is opened once and then reused, filled in with the default name.
        if (m_VirtualKeyboard == null)
            m_VirtualKeyboard = TouchScreenKeyboard.Open(m_DefaultName);
        m_VirtualKeyboard.active = true;
        m_VirtualKeyboard.text = m_DefaultName;
    }
    void HideVirtualKeyboard()
    {
        // Acts only if a keyboard was opened earlier.
        if (m_VirtualKeyboard != null)
        {
            m_VirtualKeyboard.active = false;
            m_VirtualKeyboard.text = string.Empty;
        }
    }
}
