/*
 * Runs the villa screen. Awake wires the scene's child buttons and panels. Start restores saved
 * upgrade state and story extras. Buy, preview, change and cancel actions then pass between the
 * buy buttons, the choice menu, the fix window and the confirm menu. Every purchase or change
 * writes a lowercase name-plus-level key into the save profile and then rebuilds the buy buttons
 * from VillaUpgradeElement.AllUpgrades. Elements named in another upgrade's UpgradeControlling
 * follow that controller's level through SetUpUpgrades, SetExtension and BuyControlledUpgrades.
 * m_choiceMenuClosed, m_ActiveUpgrade and m_externVillaHack carry the state these handlers share
 * between frames.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Object = UnityEngine.Object;

public class VillaGui : MonoBehaviour
{
    /// <summary>
    /// SetWedding chains these three times: fade the splash in for 1.0 s, hold so the total wait is
    /// 1.0 + 7.0 = 8 s, fade out for 1.0 s and wait that 1.0 s, so the GUI returns about 9 s after
    /// the coroutine starts.
    /// </summary>
    private const float VILLA_FADE_TIME = 1.9f;
    private const float VILLA_OUTRO_FADE_TIME = 1.0f;
    private const float VILLA_SPLASH_TIME = 7.0f;

    /// <summary>
    /// Starts true and becomes false only when a buy-button click opens the choice menu. While
    /// false, further buy-button clicks are ignored. Escape, a mouse release that hits no buy
    /// button, and OnCloseChoiceMenu set it back to true.
    /// </summary>
    private bool m_choiceMenuClosed = true;
    public float m_LumiaOffset;

    /// <summary>
    /// Offsets read once in Awake, so LumiaGUICorrection can subtract m_LumiaOffset from a fixed
    /// base instead of from an already shifted value.
    /// </summary>
    private Vector2 m_MapButtonDefaultRspOffset;
    private Vector2 m_VillaSummaryDefaultRspOffset;
    private ScreenOrientation m_LastScreenOrientation;

    private Transform m_MapButton;

    public Object m_VillaUpgradeBuyButtonPrefab;
    public Object m_VillaUpgradeChoiceMenuPefab;
    public Object m_ConfirmMenuPrefab;
    public Object m_MessageMenuPrefab;

    private VillaSummary m_VillaSummary;
    private VillaFixWindow m_VillaFixWindow;

    [SerializeField]
    private Tutorial m_Tutorial;

    /// <summary>
    /// Created from m_VillaUpgradeChoiceMenuPefab in Awake. If that prefab is not assigned, this
    /// stays null, and every handler that calls Hide, ChangeChoice or Target on it expects it to
    /// exist.
    /// </summary>
    private ChoiceMenu m_ChoiceMenu;
    private ConfirmMenu m_ConfirmMenu;
    private MessageMenu m_MessageMenu;

    public bool IsChoiceVisible
    {
        get
        {
            // The choice menu counts as visible while it has a target upgrade.
            return m_ChoiceMenu.Target != null;
        }
    }

    private Transform m_BackButton;
    private Transform m_StoreButton;
    
    private Transform m_TrophyPanel;
    private Transform m_Curtain;
    
    private Transform m_WeddingStuff;
    private Transform m_Workers;

    /// <summary>
    /// Set only when ShowVillaTutFirstTime starts the villa tutorial. It makes Escape skip the
    /// tutorial and makes buy and store clicks report progress to m_Tutorial.
    /// </summary>
    private bool m_TutorialIsOn;
    /// <summary>
    /// Set when a preview has faded controlled elements to a level they were not saved at.
    /// OnCancelFixWindow uses it to run SetExtension(true) once and put them back.
    /// </summary>
    private bool m_externVillaHack;

    /// <summary>
    /// Filled by AddBuyButton and trimmed by RefreshBuyButton. showGui, ShowBuyButtons,
    /// SetBuyButtonsActive and the mouse-release check in Update each walk this list.
    /// </summary>
    private List<VillaUpgradeBuyButton> m_BuyButtons;
    /// <summary>
    /// The upgrade the fix window and choice menu currently act on. A buy-button click or preview
    /// sets it, and BuyUpgrade or ChangeUpgrade clears it. The choice menu's click handler reads
    /// it, so it must be set before that menu can be clicked.
    /// </summary>
    private VillaUpgradeElement m_ActiveUpgrade;

    private int m_HouseBaseLevel;
    private int m_HouseRoofLevel;

    private WeddingReadiness m_WeddingReadiness;


    private DialogueMenu m_DialogueMenu;

    public static bool m_StartDialog = false;
    private Transform m_OutroSplash;

    [SerializeField]
    private ButtonsTooltip m_ButtonsTooltip;

    [SerializeField]
    private GameObject m_SecBed;

    [SerializeField]
    private GameObject m_SecCannopy;

    [SerializeField]
    private GameObject m_Baby;

    [SerializeField]
    private GameObject m_BabySec;

    [SerializeField]
    private ParticleSystem m_SecCribParticle;

    private static List<string> m_WaterSources = new List<string>();


    private void Awake()
    {
        var langMan = Singleton<LangManager>.Instance;

        // Resets the time scale so the scaled-time WaitForSeconds in SetWedding and the delayed
        // Invoke calls run at normal speed, even if the previous scene left time paused.
        Time.timeScale = 1.0f;

        m_BuyButtons = new List<VillaUpgradeBuyButton>();

        // Fields are filled by matching the names of direct children only. A renamed child leaves
        // its field null, and Start, showGui and ToggleStoreMode then dereference it.
        foreach (Transform obj in transform)
        {
            switch (obj.name)
            {
                case "VillaSummary":
                    m_VillaSummary = obj.GetComponent<VillaSummary>();
                    m_VillaSummaryDefaultRspOffset = obj.GetComponent<GuiResponsive>().Offset;
                    break;
                case "villaFixWindow":
                    m_VillaFixWindow = obj.GetComponent<VillaFixWindow>();
                    m_VillaFixWindow.VillaGUI = this;
                    break;
                case "villaMapButton":
                    m_MapButton = obj;
                    GuiBehavior behMap = obj.GetComponent<GuiBehavior>();
                    // The click handler is assigned with = and replaces any earlier one. Enter and
                    // exit use +=, so tooltips are added only when m_ButtonsTooltip is set in the
                    // inspector.
                    behMap.OnMouseClick = (o) => { OnMapButtonClicked(); };
                    if (m_ButtonsTooltip != null)
                    {
                        behMap.OnMouseEnter += (o) => { m_ButtonsTooltip.Show(behMap, obj.name); };
                        behMap.OnMouseExit += (o) => { m_ButtonsTooltip.Hide(); };
                    }
                    m_MapButtonDefaultRspOffset = obj.GetComponent<GuiResponsive>().Offset;
                    break;
                case "villaStoreButton":
                    m_StoreButton = obj;
                    GuiBehavior behStore = obj.GetComponent<GuiBehavior>();
                    behStore.OnMouseClick = (o) => { OnStoreButtonClicked(); };
                    if (m_ButtonsTooltip != null)
                    {
                        behStore.OnMouseEnter += (o) => { m_ButtonsTooltip.Show(behStore, obj.name); };
                        behStore.OnMouseExit += (o) => { m_ButtonsTooltip.Hide(); };
                    }
                    break;
                case "villaBackButton":
                    m_BackButton = obj;
                    GuiBehavior behBack = obj.GetComponent<GuiBehavior>();
                    behBack.OnMouseClick = (o) => { OnBackButtonClicked(); };
                    if (m_ButtonsTooltip != null)
                    {
                        behBack.OnMouseEnter += (o) => { m_ButtonsTooltip.Show(behBack, obj.name); };
                        behBack.OnMouseExit += (o) => { m_ButtonsTooltip.Hide(); };
                    }
                    break;
                case "villaCurtain":
                    m_Curtain = obj;
                    Transform tC = m_Curtain.transform;
                    // Doubles the curtain's x-scale once per Awake. For example, a localScale of
                    // (3, 1, 1) becomes (6, 1, 1), and y and z are unchanged.
                    tC.localScale = new Vector3(tC.localScale.x * 2f, tC.localScale.y, tC.localScale.z);
                    break;
                case "villaOutroSplash":
                    m_OutroSplash = obj;
                    break;
            }
        }

        if (m_ConfirmMenuPrefab != null)
        {
            m_ConfirmMenu = ((GameObject)Instantiate(m_ConfirmMenuPrefab)).GetComponentInChildren<ConfirmMenu>();
        }
        if (m_MessageMenuPrefab != null)
        {
            m_MessageMenu = ((GameObject)Instantiate(m_MessageMenuPrefab)).GetComponentInChildren<MessageMenu>();
        }

        if (m_VillaUpgradeChoiceMenuPefab != null)
        {
            m_ChoiceMenu = ((GameObject)Instantiate(m_VillaUpgradeChoiceMenuPefab)).GetComponent<ChoiceMenu>();
            m_ChoiceMenu.VillaBlockChoiceMenu = true;
            // When the choice menu hides by any route, the fix window closes, the buy buttons
            // reappear, and controlled elements are reset to and saved at their controllers'
            // levels. This undoes any preview made while the menu was open.
            m_ChoiceMenu.OnHide += (choice) =>
                                    {
                                       m_VillaFixWindow.hide();
                                       ShowBuyButtons(true);
                                       SetExtension(true);
                                    };
            // The choice index from the menu is ignored. Only the level and the current
            // m_ActiveUpgrade are passed on.
            m_ChoiceMenu.OnMouseClick += (choice, level) => { OnHandleChoiceClick(m_ActiveUpgrade, level, true); };
        }
        // Needs m_StoreButton and m_BackButton from the loop above. It starts in non-store mode:
        // the store button is shown and the back button is hidden.
        ToggleStoreMode(false);

        m_WeddingReadiness = this.GetComponentInChildren<WeddingReadiness>();
        // GameObject.Find returns only active objects, so a "dialogueMenu" and an "ingameTrophy"
        // object must be active when Awake runs.
        m_DialogueMenu = GameObject.Find("dialogueMenu").GetComponent<DialogueMenu>();
        m_TrophyPanel = GameObject.Find("ingameTrophy").transform;

        Singleton<AudioManager>.Instance.SetMusic ("mm_music");
    }

    private void Start()
    {

        m_Curtain.GetComponent<Renderer>().enabled = true;

        // A zero time makes FadeTo set the alpha at once, so the curtain and splash renderers are
        // switched on but start fully transparent.
        FadeTo(m_Curtain.gameObject, 0, 0);

        m_OutroSplash.GetComponent<Renderer>().enabled = true;
        FadeTo(m_OutroSplash.gameObject, 0, 0);

        var profile = Singleton<SaveManager>.Instance.ProfileData;
        // CheckDialogue runs at the end of Start, after this check. On the visit where it first
        // sets DialogueVillaTwoSeen, this block has already been skipped, so the second bed
        // appears from the next visit on.
        if (m_SecBed != null && Singleton<SaveManager>.Instance.ProfileData.DialogueVillaTwoSeen && Singleton<SaveManager>.Instance.ProfileData.GetLevelData("c09").LevelCompleted)
        {
            m_SecBed.SetActive(true);
            m_SecCannopy.SetActive(true);
            if (profile.GetLevelData("e09").LevelCompleted)
            {
                Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealBirth", 3);
                Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBirth", 100, true); // 100% complete

                m_Baby.SetActive(true);
                m_BabySec.SetActive(true);
                var upgradeName = "villaUpCribBeddingSec";
                var unlockedUpgrade = GameObject.Find(upgradeName).GetComponent<VillaUpgradeElement>();
                // The baby objects copy the current levels of the scene elements named
                // villaUpCribBeddingSec and villaUpCribBedding. Both elements must exist in the
                // scene, or the GetComponent call fails on a null result.
                m_BabySec.GetComponent<VillaUpgradeElement>().UpgradeLevel = unlockedUpgrade.UpgradeLevel;

                upgradeName = "villaUpCribBedding";
                unlockedUpgrade = GameObject.Find(upgradeName).GetComponent<VillaUpgradeElement>();
                m_Baby.GetComponent<VillaUpgradeElement>().UpgradeLevel = unlockedUpgrade.UpgradeLevel;
                // HasUpgrade guards this block, so the extras message and the two AddUpgrade calls
                // happen only on the first qualifying visit.
                if (!profile.HasUpgrade("villaUpBaby"))
                {
                    if (BuildConfig.CE)
                        Invoke("showUnlockedExtrasMessage", 1.1f);

                    profile.AddUpgrade("villaUpBaby");
                    profile.AddUpgrade("villaUpBabySec");
                }
            }
        }

        // The order matters. ControlledBy must be set before SetBuyButtons, because AddBuyButton
        // and RefreshBuyButton test IsControlled. The buy buttons must exist before
        // ShowStoreButtons counts them.
        SetUpUpgrades();
        SetBuyButtons();
        ShowStoreButtons();

        // This runs before CheckDialogue marks the first dialogue seen, so on the very first visit
        // the tutorial is not started from here.
        if (profile.DialogueVillaOneSeen)
        {
            ShowVillaTutFirstTime();
        }

        SetExtension(true);

        Singleton<AudioManager>.Instance.SetMusic("mm_music");
        Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2.0f);

        // The wedding outro hides the GUI for about 9 s and then shows it again through
        // ShowOutroSpash.
        if (m_WeddingReadiness.isWedding)
           StartCoroutine(SetWedding(true));

        CheckDialogue();
    }

    /// <summary>
    /// Runs only while VillaTutorialSeen is false. If the player can afford an upgrade and
    /// tutorials are on, the tutorial starts and is marked seen and saved at once. Otherwise the
    /// store button is deactivated and, with tutorials on, only an info hint is shown, with
    /// VillaTutorialSeen left false.
    /// </summary>
    public void ShowVillaTutFirstTime()
    {
        var profile = Singleton<SaveManager>.Instance.ProfileData;
        if (!profile.VillaTutorialSeen)
        {
            if (VillaMenu.HasEnoughMoneyForUpgrades())
            {
                if (Singleton<SaveManager>.Instance.AreTutorialsOn)
                {
                    m_Tutorial.VillaMenuTutorialStarted();
                    m_TutorialIsOn = true;
                    profile.VillaTutorialSeen = true;
                    Singleton<SaveManager>.Instance.SaveProfile();
                }
            }
            else
            {
                GameObject.Find("villaStoreButton").SetActive(false);
                if (Singleton<SaveManager>.Instance.AreTutorialsOn)
                    m_Tutorial.ShowInfo("tut_villa_3", new Vector2(0, 100));
            }
        }
    }

    /// <summary>
    /// In LandscapeLeft, the summary and map button are shifted left by m_LumiaOffset. For example,
    /// a default x of 50 with an offset of 20 gives 30. LandscapeRight restores the defaults. Any
    /// other orientation leaves the offsets as they are.
    /// </summary>
    public void LumiaGUICorrection()
    {
        if(Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            m_VillaSummary.GetComponent<GuiResponsive>().Offset = new Vector2(m_VillaSummaryDefaultRspOffset.x - m_LumiaOffset, m_VillaSummaryDefaultRspOffset.y);
            m_MapButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_MapButtonDefaultRspOffset.x - m_LumiaOffset, m_MapButtonDefaultRspOffset.y);
        }
        else if(Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            m_VillaSummary.GetComponent<GuiResponsive>().Offset = new Vector2(m_VillaSummaryDefaultRspOffset.x, m_VillaSummaryDefaultRspOffset.y);
            m_MapButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_MapButtonDefaultRspOffset.x, m_MapButtonDefaultRspOffset.y);
        }
    }

    private void Update()
    {
        var raycastManager = Singleton<SortedRaycastManager>.Instance;

        // Escape is handled by priority: skip a running tutorial first, then cancel an open fix
        // window (and close the choice menu with it), then close the choice menu, and only when
        // nothing is open, leave the villa the way the map button does.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (m_TutorialIsOn)
            {
                m_Tutorial.Skip();
                m_TutorialIsOn = false;
            }
            else if (m_VillaFixWindow.Visible && m_VillaFixWindow.AcceptCancelButtonsActive)
            {
                m_VillaFixWindow.CancelButtonAction();
                if (!m_choiceMenuClosed)
                {
                    m_ChoiceMenu.Hide();
                    m_choiceMenuClosed = true;
                }
            }
            else if (!m_choiceMenuClosed)
            {
                m_ChoiceMenu.Hide();
                m_choiceMenuClosed = true;
            }
            else
            {
                OnMapButtonClicked();
            }
        }

        // When a left release hits any buy button, the method returns early, which keeps a
        // just-opened choice menu counted as open. A release that hits none of them marks the menu
        // closed.
        if (Input.GetMouseButtonUp(0))
        {
            foreach (var buyButton in m_BuyButtons)
            {
                if (raycastManager.InteractWith(buyButton.gameObject))
                {
                    return;
                }
            }
            m_choiceMenuClosed = true;
        }        
    }

    public void SpecialCribShow()
    {
        Debug.Log("DUPA");
        m_SecBed.SetActive(true);
        // The second bed is first set to zero alpha and then faded to full over 0.5 s. The canopy
        // is shown at once and the crib particles play.
        Utils.LeanFadeTo(m_SecBed, 0f, 0f);
        m_SecCannopy.SetActive(true);
        m_SecCribParticle.Play();
        Utils.LeanFadeTo(m_SecBed, 1f, 0.5f);
    }

    private void CheckDialogue()
    {
        // At most one dialogue plays per call. The kidstwo branch needs DialogueVillaOneSeen to be
        // true, and the kidsone branch needs it to be false. Each flag is saved before its
        // dialogue starts, so a dialogue that is interrupted is not replayed.
        if (Singleton<SaveManager>.Instance.ProfileData.DialogueVillaOneSeen == true && Singleton<SaveManager>.Instance.ProfileData.DialogueVillaTwoSeen == false && Singleton<SaveManager>.Instance.ProfileData.GetLevelData("c09").LevelCompleted)
        {
            Singleton<SaveManager>.Instance.ProfileData.DialogueVillaTwoSeen = true;
            Singleton<SaveManager>.Instance.SaveProfile();
            showGui(false);
            m_DialogueMenu.PlayDialogue("kidstwo");
        }

        if (Singleton<SaveManager>.Instance.ProfileData.DialogueVillaOneSeen == false)
        {
            Singleton<SaveManager>.Instance.ProfileData.DialogueVillaOneSeen = true;
            Singleton<SaveManager>.Instance.SaveProfile();
            showGui(false);
            m_DialogueMenu.PlayDialogue("kidsone");
        }
    }

    private IEnumerator SetWedding(bool onStart = true)
    {
        showGui(false);
        FadeTo(m_OutroSplash.gameObject, 1, VILLA_OUTRO_FADE_TIME);
        // Waits for the fade-in (1.0 s) plus the splash hold (7.0 s) before fading back out.
        yield return new WaitForSeconds(VILLA_OUTRO_FADE_TIME + VILLA_SPLASH_TIME);
        FadeTo(m_OutroSplash.gameObject, 0, VILLA_OUTRO_FADE_TIME);
        yield return new WaitForSeconds(VILLA_OUTRO_FADE_TIME);
        yield return StartCoroutine(ShowOutroSpash());
    }

    /// <summary>
    /// Toggles only renderers, not colliders, for the map, back and store buttons and the trophy
    /// panel. It always leaves store mode through OnBackButtonClicked. The buy buttons are the only
    /// elements deactivated outright.
    /// </summary>
    public void showGui(bool show)
    {
        m_MapButton.GetComponent<Renderer>().enabled = show;
        foreach (var item in m_MapButton.GetComponentsInChildren<Renderer>())
        {
            item.GetComponent<Renderer>().enabled = show;
        }

        m_BackButton.GetComponent<Renderer>().enabled = show;
        foreach (var item in m_BackButton.GetComponentsInChildren<Renderer>())
        {
            item.GetComponent<Renderer>().enabled = show;
        }

        // Leaving store mode here hides the buy buttons through ShowBuyButtons(false) before the
        // loop below sets their active state to show.
        OnBackButtonClicked();
        m_VillaSummary.show(show);

        m_StoreButton.GetComponent<Renderer>().enabled = show;
        foreach (var item in m_StoreButton.GetComponentsInChildren<Renderer>())
        {
            item.GetComponent<Renderer>().enabled = show;
        }

        m_VillaFixWindow.GetComponent<Renderer>().enabled = show;
        m_TrophyPanel.GetComponent<Renderer>().enabled = show;
        foreach (var item in m_TrophyPanel.GetComponentsInChildren<Renderer>())
        {
            item.GetComponent<Renderer>().enabled = show;
        }

        foreach (var buyButton in m_BuyButtons)
        {
            buyButton.gameObject.SetActive(show);
        }
    }

    public IEnumerator ShowOutroSpash()
    {
        // Waits one frame before showing the extras message and restoring the GUI.
        yield return null;
        if (BuildConfig.CE)
            Invoke("showUnlockedExtrasMessage", 1.1f);

        showGui(true);
    }

    private void showUnlockedExtrasMessage()
    {

        m_MessageMenu.setMessage(Singleton<LangManager>.Instance.GetText("villaExtrasUnlocked"), null);
        m_MessageMenu.show();
    }

    /// <summary>
    /// A positive time tweens through LeanTween. A time of zero or less sets the SpriteRenderer
    /// alpha immediately, and an object without a SpriteRenderer is left unchanged in that case.
    /// </summary>
    private void FadeTo(GameObject gameObject, float alpha, float time)
    {
        if (time > 0)
        {
            LeanTween.alpha(gameObject, alpha, time);
        }
        else
        {
            var sr = gameObject.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                var color = sr.color;
                color.a = alpha;
                sr.color = color;
            }
        }
    }

    /// <summary>
    /// For each upgrade, every element named in its UpgradeControlling gets ControlledBy set to
    /// that upgrade's name. Names with no matching element are skipped. If two upgrades list the
    /// same element, the later one in AllUpgrades wins.
    /// </summary>
    private void SetUpUpgrades()
    {
        foreach (var upgrade in VillaUpgradeElement.AllUpgrades)
        {
            foreach (var upgradeName in upgrade.Data.UpgradeControlling)
            {
                var controlledUpgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
                if (controlledUpgrade != null)
                {
                    controlledUpgrade.ControlledBy = upgrade.name;
                }
            }
        }
    }

    /// <summary>
    /// Every upgrade is faded in at its saved level. An upgrade that already has a buy button as a
    /// child is refreshed, and any other upgrade goes through AddBuyButton's eligibility checks.
    /// </summary>
    private void SetBuyButtons()
    {
        foreach (var upgrade in VillaUpgradeElement.AllUpgrades)
        {
            upgrade.fadeInUpgrade(upgrade.UpgradeLevel);
            var button = upgrade.GetComponentInChildren<VillaUpgradeBuyButton>();

            if (button != null)
            {
                RefreshBuyButton(button);
            }
            else
            {
                AddBuyButton(upgrade);
            }
        }
    }

    void OnCloseChoiceMenu()
    {
        m_choiceMenuClosed = true;
    }

    /// <summary>
    /// Creates a buy button only when every gate passes: balance data exists, the upgrade is
    /// unbought or changeable, it is not a controlled element that is already leveled or free, and
    /// its requirement is met. The lookup of Upgrades[0] happens before the null check, so every
    /// upgrade passed here needs at least one child upgrade.
    /// </summary>
    private void AddBuyButton(VillaUpgradeElement villaUpgrade)
    {
        var langMan = Singleton<LangManager>.Instance;
        var upgradeData = Singleton<BalanceManager>.Instance.GetVillaData(villaUpgrade.gameObject);
        var upgradeChildData = Singleton<BalanceManager>.Instance.GetVillaData(villaUpgrade.Upgrades[0].gameObject);
        var profile = Singleton<SaveManager>.Instance.ProfileData;

        if (upgradeData == null)
        {
            return;
        }

        // A zero cost is replaced by the first child's cost. This writes into the balance data
        // object, so later checks and purchases see the child's cost too.
        if(upgradeData.UpgradeCost == 0)
        {
            upgradeData.UpgradeCost = upgradeChildData.UpgradeCost;
        }

        if (villaUpgrade.IsBought == false || villaUpgrade.IsChangeable)
        {
            if((villaUpgrade.IsControlled && villaUpgrade.UpgradeLevel > 0) || (villaUpgrade.IsControlled && villaUpgrade.Data.UpgradeCost == 0))
            {
                return;
            }

            VillaUpgradeElement requiresUpgrade = null;
            
            // The requirement comes from the upgrade's own data or, when that is empty, from its
            // first child's data. If the required element exists but is not bought, no button is
            // made.
            if (!string.IsNullOrEmpty(upgradeData.UpgradeRequirement))
            {
                requiresUpgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeData.UpgradeRequirement);
            }
            else
            {
                requiresUpgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeChildData.UpgradeRequirement);
            }

            if (requiresUpgrade != null && !requiresUpgrade.IsBought)
            {
                return;
            }

            // An empty own requirement passes here at once. Otherwise the profile must hold the
            // requirement name in lowercase, the form BuyUpgrade stores, although BuyUpgrade
            // appends a level digit to it.
            if (string.IsNullOrEmpty(upgradeData.UpgradeRequirement) || profile.HasUpgrade(upgradeData.UpgradeRequirement.ToLower()))
            {
                var fixWindowName = langMan.GetText(villaUpgrade.gameObject.name);
                villaUpgrade.FixWindowName = fixWindowName;
                
                var buyButton = ((GameObject)Instantiate(m_VillaUpgradeBuyButtonPrefab)).GetComponent<VillaUpgradeBuyButton>();

                buyButton.Upgrade = villaUpgrade;
                buyButton.OnMouseClick = (o) =>
                                         {
                                             if (m_TutorialIsOn)
                                             {
                                                 m_Tutorial.HideTutorial();
                                             }

                                             // Clicks are ignored while the confirm menu is up or
                                             // the choice menu is open, so only one upgrade is
                                             // previewed at a time.
                                             if (m_ConfirmMenu.Visible)
                                             {
                                                 return;
                                             }

                                             if (!m_choiceMenuClosed)
                                             {
                                                 return;
                                             }

                                             m_ActiveUpgrade = villaUpgrade;
                                             
                                             // The house extension is previewed at the house
                                             // base's level, and its roof element is faded to the
                                             // base roof's current level so the preview matches
                                             // the house.
                                             if (villaUpgrade.name == "villaUpHouseExtension")
                                             {
                                                 int houseBaseLvl = this.GetUpgradeLevel("villaUpHouseBase");
                                                 int houseBaseRoofLvl = this.GetUpgradeLevel("villaUpHouseBaseRoof");

                                                 VillaUpgradeElement extensionRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionRoof");

                                                 this.OnHandleMouseEnter(villaUpgrade, houseBaseLvl, false);
                                                 extensionRoof.fadeInUpgrade(houseBaseRoofLvl);
                                             }
                                             else if (villaUpgrade.IsControlled)
                                             {
                                                 int controlledLvl = this.GetUpgradeLevel(villaUpgrade.ControlledBy);
                                                 this.OnHandleMouseEnter(villaUpgrade, controlledLvl, false);
                                             }
                                             else if (villaUpgrade.HasChoice)
                                             {
                                                 // A zero icon position in the data means no custom
                                                 // position, so null is passed and the choice menu
                                                 // places itself.
                                                 Vector2? iconPos = null;
                                                 if (villaUpgrade.Data.UpgradeIconPosition != Vector3.zero)
                                                 {
                                                     iconPos = villaUpgrade.Data.UpgradeIconPosition;
                                                 }

                                                 m_ChoiceMenu.ShowWithPositionCheck(villaUpgrade
                                                                                    , true
                                                                                    , villaUpgrade.Upgrades.Length
                                                                                    , villaUpgrade.UpgradeLevel
                                                                                    , villaUpgrade.name
                                                                                    , villaUpgrade.Data.UpgradeCostumChoiceRadius
                                                                                    , iconPos);
                                                 m_VillaFixWindow.showInfo(villaUpgrade, 0);
                                                 m_choiceMenuClosed = false;
                                                 m_VillaFixWindow.moveOutOfTheWay(villaUpgrade);
                                             }
                                             else
                                             {
                                                 this.OnHandleMouseEnter(villaUpgrade, 1, false);
                                             }

                                             // All buy buttons hide during a preview. The choice
                                             // menu's OnHide handler brings them back.
                                             ShowBuyButtons(false);
                                         };
                buyButton.OnMouseEnter = (o) => { };
                buyButton.OnMouseExit = (o) => { };
                m_BuyButtons.Add(buyButton);
            }
        }
    }

    /// <summary>
    /// Each controller pushes its current level to its controlled elements that are already above
    /// level 0. Controlled elements at level 0 stay hidden. With save set, the levels are written
    /// as well as shown. For example, a controller at level 2 moves a controlled element from level
    /// 1 to 2, and leaves one at 0 at 0.
    /// </summary>
    private void SetExtension(bool save = false)
    {
        foreach (var upgrade in VillaUpgradeElement.AllUpgrades)
        {
            int thisLevel = upgrade.UpgradeLevel;
            foreach (var upgradeName in upgrade.Data.UpgradeControlling)
            {
                var controlledUpgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
                if (controlledUpgrade != null)
                {
                    if (controlledUpgrade.UpgradeLevel > 0)
                    {
                        if (save)
                        {
                            controlledUpgrade.UpgradeLevel = thisLevel;
                        }

                        controlledUpgrade.fadeInUpgrade(thisLevel);
                    }
                    else
                    {
                        if (save)
                        {
                            controlledUpgrade.UpgradeLevel = 0;
                        }

                        controlledUpgrade.fadeInUpgrade(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expects an element with this exact name in AllUpgrades. FirstOrDefault returns null
    /// otherwise, and reading UpgradeLevel would then throw.
    /// </summary>
    private int GetUpgradeLevel(string name)
    {
        var upgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == name);
        return upgrade.UpgradeLevel;
    }

    private void RefreshBuyButton(VillaUpgradeBuyButton buyButton)
    {
        var upgrade = buyButton.Upgrade;
        var profile = Singleton<SaveManager>.Instance.ProfileData;

        // A controlled upgrade that has been bought loses its button. It is removed from
        // m_BuyButtons so later show and hide passes skip it.
        if (upgrade.IsControlled && upgrade.IsBought)
        {
            m_BuyButtons.Remove(buyButton);
            buyButton.show(false);
        }
        else if (upgrade.IsChangeable)
        {
            buyButton.Upgrade = upgrade;
        }
        else if (upgrade.IsBought || upgrade.Data.UpgradeCost > profile.VillaMoneyAmount)
        {
            buyButton.Upgrade = upgrade;
        }
    }

    /// <summary>
    /// true enters store mode: the store button is hidden, the back button is shown and the buy
    /// buttons are displayed. false reverses each of these.
    /// </summary>
    private void ToggleStoreMode(bool isTrue)
    {
        m_StoreButton.gameObject.SetActive(!isTrue);
        m_StoreButton.GetComponent<Collider2D>().enabled = !isTrue;

        m_BackButton.gameObject.SetActive(isTrue);
        m_BackButton.GetComponent<Collider2D>().enabled = isTrue;

        foreach (var item in m_BackButton.GetComponentsInChildren<Renderer>())
        {
            item.enabled = isTrue;
        }

        foreach (var item in m_StoreButton.GetComponentsInChildren<Renderer>())
        {
            item.enabled = !isTrue;
        }


        ShowBuyButtons(isTrue);
    }

    public void ShowBuyButtons(bool isTrue)
    {
        foreach (var buyBtn in m_BuyButtons)
        {
            // Bought upgrades that cannot be changed keep their buttons hidden whatever the
            // request.
            if (buyBtn.Upgrade.IsBought && !buyBtn.Upgrade.IsChangeable)
            {
                continue;
            }

            buyBtn.show(isTrue);
        }
    }

    public void SetBuyButtonsActive(bool active)
    {
        foreach (var buyBtn in m_BuyButtons)
        {
            buyBtn.GetComponent<Collider2D>().enabled = active;
        }
    }

    /// <summary>
    /// Resets to non-store mode. If no upgrade produced a buy button, both store and back buttons
    /// are hidden as well. The ShowBuyButtons(true) call then has an empty list to walk.
    /// </summary>
    public void ShowStoreButtons()
    {
        m_StoreButton.gameObject.SetActive(true);
        m_BackButton.gameObject.SetActive(false);

        m_StoreButton.GetComponent<Collider2D>().enabled = true;
        m_BackButton.GetComponent<Collider2D>().enabled = false;

        ShowBuyButtons(false);

        if (m_BuyButtons.Count == 0)
        {
            m_StoreButton.gameObject.SetActive(false);
            m_BackButton.gameObject.SetActive(false);
            ShowBuyButtons(true);
        }
    }

#region Events

    public void BuyUpgrade(VillaUpgradeElement upgrade, int level)
    {
        // The choice menu is hidden before the money check, so a purchase the player cannot afford
        // still closes it.
        m_ChoiceMenu.Hide();

        if (upgrade.Data.UpgradeCost > Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount)
        {
            return;
        }

        var profile = Singleton<SaveManager>.Instance.ProfileData;

        // Some purchases also set a dependent element to the level of a related base element and
        // record it. For example, buying villaUpGarage with villaUpHouseBaseRoof at level 2 sets
        // villaUpGarageRoof to 2 and adds the key "villaupgarageroof2".
        if (upgrade.name == "villaUpHouseExtension")
        {
            int houseBaseRoofLvl = this.GetUpgradeLevel("villaUpHouseBaseRoof");
            VillaUpgradeElement extensionRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionRoof");

            extensionRoof.UpgradeLevel = houseBaseRoofLvl;
            profile.AddUpgrade("villaUpExtensionRoof".ToLower() + this.GetUpgradeLevel("villaUpHouseBaseRoof").ToString());
        }
        else if (upgrade.name == "villaUpGarage")
        {
            int houseBaseRoofLvl = this.GetUpgradeLevel("villaUpHouseBaseRoof");
            VillaUpgradeElement garageRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarageRoof");

            garageRoof.UpgradeLevel = houseBaseRoofLvl;
            profile.AddUpgrade("villaUpGarageRoof".ToLower() + this.GetUpgradeLevel("villaUpHouseBaseRoof").ToString());
        }
        else if (upgrade.name == "villaUpHouseBaseRoof")
        {
            int houseBaseLvl = this.GetUpgradeLevel("villaUpHouseBase");
            VillaUpgradeElement houseBase = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseBaseB");

            houseBase.UpgradeLevel = houseBaseLvl;
            profile.AddUpgrade("villaUpHouseBaseB".ToLower() + this.GetUpgradeLevel("villaUpHouseBase").ToString());
        }

        upgrade.UpgradeLevel = level;

        // Profile keys are the lowercase name followed by the level. For example, villaUpGarage
        // bought at level 1 stores "villaupgarage1".
        profile.AddUpgrade(upgrade.name.ToLower() + level.ToString());

        profile.VillaMoneyAmount -= upgrade.Data.UpgradeCost;
        m_VillaSummary.Cash = profile.VillaMoneyAmount;

        if (upgrade.Data.UpgradeWeddingReadiness)
        {
            m_WeddingReadiness.AddNewUpgrade();
        }

        // The purchase counter rises on every BuyUpgrade call, and the switch below unlocks tiers
        // only when it equals 1, 11 or 23 exactly.
        profile.TrophyData.TrophyVillaUpgrades += 1;

        // TROPHY // REAL & EXTERNAL // VILLA UPGRADES
        SocialManager socialManager = Singleton<SocialManager>.Instance;

        if(Singleton<SocialManager>.Instance.IsProgressive) {
            // PROGRESS
            float currentUpgradesCount = profile.TrophyData.TrophyVillaUpgrades;
            float maxUpgradesCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealVilla").TrophyForGold;
            // Progress is the count as a share of the gold target, clamped to 0–100. For example,
            // 5 purchases against a TrophyForGold of 20 reports 25.
            float percentComplete = Mathf.Clamp(currentUpgradesCount / maxUpgradesCount * 100, 0, 100);
            socialManager.ReportAchievement("trophyRealVilla", percentComplete, true);
        }

        switch (profile.TrophyData.TrophyVillaUpgrades)
        {
            case 1:
                // REAL TROPHY // Bronze // 1 upgrade bought
                profile.UnlockTrophy("trophyRealVilla", 1);
                break;
            case 11:
                // REAL TROPHY // Silver // 11 upgrades bought
                profile.UnlockTrophy("trophyRealVilla", 2);
                break;
            case 23:
            {
                // REAL TROPHY // Gold // Full Villa Bought
                if(!Singleton<SocialManager>.Instance.IsProgressive) {
                    socialManager.ReportAchievement("trophyRealVilla", 100, true);
                }
                profile.UnlockTrophy("trophyRealVilla", 3);
                    
                break;
            }
        }

        // Saving happens before the buy buttons are rebuilt and before BuyControlledUpgrades runs.
        // The controlled level changes made there are not followed by another SaveProfile call in
        // this method.
        Singleton<SaveManager>.Instance.SaveProfile();
        Singleton<AudioManager>.Instance.PlayFX ("mm_buy_villa_part", upgrade.transform.position);

        SetBuyButtons();
        ShowBuyButtons(true);

        m_VillaFixWindow.hide();
        m_ActiveUpgrade = null;

        if (m_TutorialIsOn)
        {
            m_Tutorial.VillaMenuTutorialOnBuy();
        }
        
        if (upgrade.Data.UpgradeControlling.Length > 0)
        {
            this.BuyControlledUpgrades(upgrade);        
        }

        // VillaTutorialSeen is read again after the purchase. It is still false here when the
        // tutorial was not started through ShowVillaTutFirstTime.
        if (!profile.VillaTutorialSeen)
        {
            m_Tutorial.VillaMenuTutorialOnBuyButton();
        }
    }

    /// <summary>
    /// Switches an owned upgrade to another level without any cost or money check. The old key is
    /// swapped for the new one, so moving from level 1 to 3 removes "name1" and adds "name3" in
    /// lowercase.
    /// </summary>
    public void ChangeUpgrade(VillaUpgradeElement upgrade, int level)
    {
        m_ChoiceMenu.Hide();

        int oldLvl = upgrade.UpgradeLevel;
        upgrade.UpgradeLevel = level;

        var profile = Singleton<SaveManager>.Instance.ProfileData;

        profile.RemoveUpgrade(upgrade.name.ToLower() + oldLvl.ToString());
        profile.AddUpgrade(upgrade.name.ToLower() + level.ToString());

        Singleton<SaveManager>.Instance.SaveProfile();

        SetBuyButtons();
        ShowBuyButtons(true);

        m_VillaFixWindow.hide();
        m_ActiveUpgrade = null;

        if (upgrade.Data.UpgradeControlling.Length > 0)
        {
            this.BuyControlledUpgrades(upgrade);        
        }
    }

    /// <summary>
    /// Controlled elements that are already leveled, or that cost nothing, take the controller's
    /// new level. Unleveled paid ones are left for their own purchase.
    /// </summary>
    private void BuyControlledUpgrades(VillaUpgradeElement upgrade)
    {
        foreach (var upgradeName in upgrade.Data.UpgradeControlling)
        {
            var controlledUpgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
            if (controlledUpgrade != null)
            {
                if (controlledUpgrade.UpgradeLevel > 0 || controlledUpgrade.Data.UpgradeCost == 0)
                {
                    controlledUpgrade.fadeInUpgrade(upgrade.UpgradeLevel);
                    controlledUpgrade.UpgradeLevel = upgrade.UpgradeLevel;
                }
            }
        }
    }

    /// <summary>
    /// Previews an upgrade at a level. The choice menu selection is moved and controlled elements
    /// are faded to that level, which sets m_externVillaHack so a cancel restores them. The fix
    /// window is updated only when no confirm is pending and the choice menu is not aimed at a
    /// different upgrade.
    /// </summary>
    private void OnHandleMouseEnter(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
    {
        ShowBuyButtons(false);
        m_ChoiceMenu.ChangeChoice(level);

        // For villaUpHouseExtension and villaUpGarage
        foreach (var upgradeName in upgrade.Data.UpgradeControlling)
        {
            var controlledUpgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
            if (controlledUpgrade != null)
            {
                if (controlledUpgrade.UpgradeLevel > 0 || controlledUpgrade.Data.UpgradeCost == 0)
                {
                    controlledUpgrade.fadeInUpgrade(level);
                    m_externVillaHack = true;
                }
            }
        }

        if (m_ConfirmMenu.Visible || (m_ChoiceMenu.Target != null && m_ChoiceMenu.Target != upgrade))
        {
            return;
        }

        m_ActiveUpgrade = upgrade;
        m_VillaFixWindow.showInfo(m_ActiveUpgrade, level);
    }

    /// <summary>
    /// Closing the choice menu also fires its OnHide handler. The extra SetExtension pass here runs
    /// only after a preview has touched controlled elements.
    /// </summary>
    public void OnCancelFixWindow()
    {
        m_ChoiceMenu.Hide();

        // For villaUpHouseExtension and villaUpGarage
        if (m_externVillaHack)
        {
            this.SetExtension(true);
            m_externVillaHack = false;
        }
    }
    
    private void OnHandleChoiceClick(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
    {
        // Controlled upgrades ignore the chosen level and preview at the house base's level
        // instead.
        if (upgrade.IsControlled)
        {
            int controlledLvl = this.GetUpgradeLevel("villaUpHouseBase");
            this.OnHandleMouseEnter(upgrade, controlledLvl, false);
            m_externVillaHack = true;
        }
        else
        {
            this.OnHandleMouseEnter(upgrade, level, false);
        }
    }

    /// <summary>
    /// Does nothing when the upgrade costs more than the player's villa money. For unbought
    /// upgrades it asks for confirmation, and a cancel fades the preview out. The confirm callback
    /// buys m_ActiveUpgrade as it is when pressed, not necessarily the upgrade passed in here. For
    /// changeable upgrades the change applies at once, at level - 1.
    /// </summary>
    private void OnHandleMouseClick(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
    {
        if (upgrade.Data.UpgradeCost > Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount)
        {
            return;
        }
        
        m_ActiveUpgrade = upgrade;

        if (upgrade.HasChoice)
        {
            upgrade.fadeInUpgrade(level - 1);
        }

        if (!m_ActiveUpgrade.IsBought)
        {
            m_ConfirmMenu.setConfirmMenu(Singleton<LangManager>.Instance.GetTextWithNewLines("areYouSureYouWantToBuyThisUpgrade"), (menu) =>
            {
                this.BuyUpgrade(m_ActiveUpgrade, level);
                m_ConfirmMenu.hide();
            },
            (menu) =>
            {
                m_ConfirmMenu.hide();
                upgrade.fadeOutUpgrade();
            });
            m_ConfirmMenu.show();
        }
        else if (m_ActiveUpgrade.IsChangeable)
        {
            this.ChangeUpgrade(upgrade, level - 1);
        }

        if (m_TutorialIsOn)
        {
            m_Tutorial.VillaMenuTutorialOnBuyButton();
        }
    }

    private void OnStoreButtonClicked()
    {
        ToggleStoreMode(true);

        if (m_TutorialIsOn)
        {
            m_Tutorial.VillaMenuTutorialOnStoreButton();
        }
    }

    /// <summary>
    /// Returns to "CEMenu" when the villa was entered from there, and to "menu" in every other
    /// case.
    /// </summary>
    private void OnMapButtonClicked()
    {
        if(LoadingMenu.PreviousLevel == "CEMenu")
            LoadingMenu.LoadScene("CEMenu");
        else
            LoadingMenu.LoadScene("menu");
    }

    /// <summary>
    /// The fix window handles the back action first, and then store mode is left, which hides the
    /// buy buttons.
    /// </summary>
    private void OnBackButtonClicked()
    {
        m_VillaFixWindow.OnBackButtonClicked();
        ToggleStoreMode(false);
    }

#endregion

    public void TriggerMaxWedding()
    {
    }
}
