/*
 * Shows the saved player profiles on a fixed set of slot buttons and lets the player select,
 * delete or create one. Awake localizes the labels and wires up every button; show rebuilds the
 * slots from SaveManager data and marks the current player. The selection is held in
 * m_CurrentProfile, which the select and delete paths read. Creating and confirming a delete are
 * handed to PlayerCreateMenu and ConfirmMenu, and the final choice goes to MainMenu; all three
 * must be set through the setter properties before use.
 */
using UnityEngine;
using TMPro;

public class PlayerList : MonoBehaviour
{
    /// <summary>
    /// Slot buttons in display order. Their count sets the profile limit, but updateButtons fills
    /// in names only for the first five slots.
    /// </summary>
    public Transform[] m_PlayerListButtons;
    public float m_FadeInTime;

    /// <summary>
    /// The selected slot button, or null when nothing is selected; its label holds the profile
    /// name.
    /// </summary>
    private Transform m_CurrentProfile;
    private int m_MaximumProfileCount;
    private int m_ProfileCount;
    private bool m_Visible;

    private PlayerCreateMenu m_PlayerCreateMenu;
    private MainMenu m_MainMenu;
    private ConfirmMenu m_ConfirmMenu;
    private string m_ConfirmDeleteText;

    private GuiBehavior m_SelectBehavior;
    private GuiBehavior m_DeleteBehavior;
    private GuiBehavior m_CreateBehavior;

    public bool Visible
    {
        get { return m_Visible; }
    }

    public MainMenu MainMenu
    {
        set { m_MainMenu = value; }
    }

    public ConfirmMenu ConfirmMenu
    {
        set { m_ConfirmMenu = value; }
    }

    public PlayerCreateMenu PlayerCreateMenu
    {
        set { m_PlayerCreateMenu = value; }
    }

    void Awake ()
    {
        LangManager langManager = LangManager.Instance;
        // The profile limit comes from the number of slot buttons in the public array.
        m_MaximumProfileCount = m_PlayerListButtons.Length;

        foreach(Transform child in gameObject.transform)
        {
            switch(child.name)
            {
                case "playerListCreateBtn":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("playerListCreateBtn");
                    m_CreateBehavior = child.GetComponentInChildren<GuiBehavior>();
                    m_CreateBehavior.OnMouseClick = delegate(GuiBehavior o) { OnCreateButtonClicked(); };
                    break;

                case "playerListDeleteBtn":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("playerListDeleteBtn");
                    m_DeleteBehavior = child.GetComponentInChildren<GuiBehavior>();
                    m_DeleteBehavior.OnMouseClick = delegate(GuiBehavior o) { OnDeleteButtonClicked(); };
                    break;

                case "playerListSelectBtn":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("playerListSelectBtn");
                    m_SelectBehavior = child.GetComponentInChildren<GuiBehavior>();
                    m_SelectBehavior.OnMouseClick = delegate(GuiBehavior o) { OnSelectButtonClicked(); };
                    break;

                case "selectPlayerText":
                    child.GetComponentInChildren<TextMeshPro>().text = langManager.GetText("selectProfile");
                    break;
            }
        }

        initializeListButtons();
        m_ConfirmDeleteText = langManager.GetText("areYouSureYouWantToDelete");

        showComponents(false);
        enableComponents(false);
    }

    public void Update()
    {
        if (m_PlayerCreateMenu != null)
        {
            // Each frame the list moves to the create menu's position, so the two dialogs share
            // one place.
            transform.position = m_PlayerCreateMenu.transform.position;
        }
    }
    
    void initializeListButtons()
    {
        for (int index = 0; index < m_MaximumProfileCount; index++)
        {
            // The index is copied into a new local on each pass, so each closure keeps its own
            // slot number; capturing the loop variable itself would make every button report the
            // final value.
            int i = index;

            m_PlayerListButtons[index].GetComponentInChildren<GuiBehavior>().OnMouseClick
                = delegate(GuiBehavior o) { OnPlayerButtonClicked(i); };
        }
    }

    void updateButtons()
    {
        m_ProfileCount = SaveManager.Instance.GeneralData.PlayerCount;
        string currentPlayer = SaveManager.Instance.GeneralData.CurrentPlayer;

        // Slots from the profile count to the end are turned off. For example, with five buttons
        // and three profiles, slots 4 and 3 are hidden and slots 0 to 2 are shown.
        for (int index = m_MaximumProfileCount - 1; index >= m_ProfileCount; index--)
        {
            m_PlayerListButtons[index].gameObject.SetActive(false);
        }
        for (int index = 0; index < m_ProfileCount; index++)
        {
            m_PlayerListButtons[index].gameObject.SetActive(true);
            string playerName = string.Empty;

            switch (index)
            {
                case 0:
                    playerName = SaveManager.Instance.GeneralData.PlayerName1;
                    break;
                case 1:
                    playerName = SaveManager.Instance.GeneralData.PlayerName2;
                    break;
                case 2:
                    playerName = SaveManager.Instance.GeneralData.PlayerName3;
                    break;
                case 3:
                    playerName = SaveManager.Instance.GeneralData.PlayerName4;
                    break;
                case 4:
                    playerName = SaveManager.Instance.GeneralData.PlayerName5;
                    break;
            }

            m_PlayerListButtons[index].GetComponentInChildren<TextMeshPro>().text = playerName;

            // The slot whose name equals the saved current player becomes the selection, after any
            // earlier selection is cleared.
            if (playerName == currentPlayer)
            {
                if (m_CurrentProfile != null)
                {
                    deselectCurrentProfile();
                }
                selectCurrentProfile(index);
            }
        }

        // Create is disabled once every slot holds a profile.
        if (m_ProfileCount == m_MaximumProfileCount)
        {
            m_CreateBehavior.Clickable = false;
        }
        else
        {
            m_CreateBehavior.Clickable = true;
        }
    }

    void showComponents(bool isTrue)
    {
        if (isTrue)
        {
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

        // The root object must also have a Collider2D. m_Visible follows the last state set here,
        // including when hide goes through showComponents.
        GetComponent<Collider2D>().enabled = isTrue;
        m_Visible = isTrue;
    }

    public void show()
    {
        updateButtons();
        showComponents(true);
        AudioManager.Instance.PlayFX("gui_dialog_open", transform);
    }
    public void hide()
    {
        showComponents(false);
        AudioManager.Instance.PlayFX("gui_dialog_close", transform);
    }
    
    void OnCreateButtonClicked()
    {
        // The list's colliders stay off while the create dialog is open;
        // OnPlayerProfileCreationFinished turns them back on.
        enableComponents(false);
        m_PlayerCreateMenu.show();
    }
    void OnDeleteButtonClicked()
    {
        // With no profiles there is nothing to delete.
        if (m_ProfileCount == 0)
        {
            return;
        }

        GuiBehavior.MouseDelegate yesButtonAction = delegate(GuiBehavior o) { OnDeleteConfirmed(); };
        // Saying no turns input on the list back on and moves the confirm dialog back to the
        // origin.
        GuiBehavior.MouseDelegate noButtonAction = delegate(GuiBehavior o)
        {
            enableComponents(true);
            m_ConfirmMenu.transform.position = Vector3.zero;
        };

        enableComponents(false);
        m_ConfirmMenu.setConfirmMenu(m_ConfirmDeleteText, yesButtonAction, noButtonAction);
        // The confirm dialog is placed at the list's height, centered horizontally.
        m_ConfirmMenu.transform.position = new Vector3(0f, transform.position.y, 0f);
        m_ConfirmMenu.show();
    }

    void OnDeleteConfirmed()
    {
        m_ConfirmMenu.transform.position = Vector3.zero;
        m_ConfirmMenu.hide();
        enableComponents(true);
        // The name is read from the selected slot's label, so a profile must be selected. The
        // selection is cleared before SaveManager removes the player.
        string deleteProfile = m_CurrentProfile.GetComponentInChildren<TextMeshPro>().text;

        deselectCurrentProfile();
        SaveManager.Instance.RemovePlayer(deleteProfile);

        m_ProfileCount = SaveManager.Instance.GeneralData.PlayerCount;

        // Deleting the last profile opens the create dialog.
        if (m_ProfileCount == 0)
        {
            m_PlayerCreateMenu.show();
        }
        else
        {
            // Selects the first slot and makes the first remaining name current; updateButtons then
            // refreshes labels after the removal.
            selectCurrentProfile(0);
            SaveManager.Instance.CurrentPlayer = SaveManager.Instance.GeneralData.PlayerName1;
        }
        updateButtons();
    }
    
    public void SelectButtonAction()
    {
        OnSelectButtonClicked();
    }
    void OnSelectButtonClicked()
    {
        hide();
        if (m_CurrentProfile != null)
        {
            SaveManager.Instance.CurrentPlayer = m_CurrentProfile.GetComponentInChildren<TextMeshPro>().text;
        }
        else
        {
            // With nothing selected, the localized default player name becomes current.
            SaveManager.Instance.CurrentPlayer = LangManager.Instance.GetText("defaultPlayer");
        }
        m_MainMenu.OnPlayerProfileSelected();
    }
    void OnPlayerButtonClicked(int i)
    {
        // Clicking the slot that is already selected does nothing.
        if (m_PlayerListButtons[i] != m_CurrentProfile)
        {
            if (m_CurrentProfile != null)
            {
                deselectCurrentProfile();
            }
            selectCurrentProfile(i);
        }
    }

    void selectCurrentProfile(int index)
    {
        GuiBehavior currentFrame = m_PlayerListButtons[index].GetComponentInChildren<GuiBehavior>();

        // The selected slot stops being clickable, and Select and Delete become available.
        currentFrame.FrameDisabled = 3; // bright
        currentFrame.Clickable = false;

        m_CurrentProfile = m_PlayerListButtons[index];
        m_SelectBehavior.Clickable = true;
        m_DeleteBehavior.Clickable = true;
    }

    void deselectCurrentProfile()
    {
        // Needs a current selection; the slot's frame and its clickability are restored before the
        // selection is cleared.
        GuiBehavior currentFrame = m_CurrentProfile.GetComponentInChildren<GuiBehavior>();

        currentFrame.FrameDisabled = 2; // normal
        currentFrame.Clickable = true;

        m_CurrentProfile = null;
    }

    /// <summary>
    /// Called by PlayerCreateMenu after a create or a cancel. The buttons are refreshed before the
    /// list is shown, so a new profile is already in a slot, and the colliders come back on.
    /// </summary>
    public void OnPlayerProfileCreationFinished()
    {
        updateButtons();
        showComponents(true);
    }
}
