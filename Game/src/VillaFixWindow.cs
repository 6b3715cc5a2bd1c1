/*
 * A popup panel shows one villa upgrade's name and cost beside that upgrade. It also draws an
 * eight-piece frame around the upgrade, red or green depending on whether the saved villa money
 * covers the cost, and offers buy and cancel buttons. Awake finds the child objects by name and
 * starts the panel invisible. showInfo is the entry point: it places the panel, sizes the frame,
 * fills the text and fades in. hide fades out and forgets the current upgrade. Button clicks are
 * passed back to the VillaGui in VillaGUI, which must be assigned before either button is clicked.
 */
#region Using

using UnityEngine;

#endregion

[AddComponentMenu("Scripts/Gameplay/Minigame/Villa/VillaFixWindow")]
public class VillaFixWindow : MonoBehaviour
{
    /// <summary>
    /// Duration passed to every fade-in and fade-out of the panel in showComponents.
    /// </summary>
    public float m_FadeTime;

	/// <summary>
	/// Extra leftward shift of the money icon in SetIconPosition, which widens the gap between the
	/// icon and the price text.
	/// </summary>
	public float m_CostOffset = 8f;
	
    private TMPro.TextMeshPro m_VillaUpgradeNameTextObj;
    private TMPro.TextMeshPro m_VillaUpgradeCostTextObj;
    private Transform m_VillaUpgradeFrame;
    private GameObject m_VillaMoneyIcon;
    private GameObject m_VillaWindow;

    /// <summary>
    /// m_LastUpgrade holds the upgrade from the previous showInfo call, so the panel is
    /// repositioned only when a different upgrade is selected; hide resets both fields to null.
    /// </summary>
    private VillaUpgradeElement m_CurrentUpgrade, m_LastUpgrade;
    private GameObject m_acceptButton;
    private GuiBehavior m_AccceptBehavior;
    private GameObject m_cancelButton;

    public VillaGui VillaGUI { get; set; }
    public bool Visible
    {
        get { return m_Visible; }
    }
    /// <summary>
    /// True only when both buttons are active in the hierarchy.
    /// </summary>
    public bool AcceptCancelButtonsActive
    {
        get { return m_acceptButton.activeInHierarchy && m_cancelButton.activeInHierarchy; }
    }

    private int m_CurrentLevel;
    private int m_CurrentUpgradePrice;
    /// <summary>
    /// World sizes of the top and right frame pieces, measured once in Awake; SetUpFrame divides
    /// the wanted edge lengths by them to get scales.
    /// </summary>
    private float m_FrameXLength;
    private float m_FrameYLength;

    private bool m_Visible;

    private void Awake()
    {
        // Children are matched by exact name, and any other child is ignored. A missing child
        // leaves its field null, so later calls that use that field throw.
        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "villaIconBuy":
                    m_acceptButton = child.gameObject;
                    m_AccceptBehavior = child.GetComponent<GuiBehavior>();
                    child.GetComponent<GuiBehavior>().OnMouseClick = o => OnBuyButtonClicked();
                    break;

                case "villaIconProblem":
                    m_cancelButton = child.gameObject;
                    child.GetComponent<GuiBehavior>().OnMouseClick = o => OnCancelButtonClicked();
                    break;

                case "villaUpgradeCost":
                    m_VillaUpgradeCostTextObj = child.GetComponent<TMPro.TextMeshPro>();
                    break;

                case "villaUpgradeName":
                    m_VillaUpgradeNameTextObj = child.GetComponent<TMPro.TextMeshPro>();
                    break;

                case "villaUpgradeFrame":
                    m_VillaUpgradeFrame = child;

                    // Both lengths are read in Awake, before SetUpFrame has rescaled any edge.
                    m_FrameXLength = child.FindChild("villaFrameN").GetComponent<Renderer>().bounds.size.x;
                    m_FrameYLength = child.FindChild("villaFrameE").GetComponent<Renderer>().bounds.size.y;
                    break;

                case "VillaMoneyIcon":
                    m_VillaMoneyIcon = child.gameObject;
                    break;
            }
        }

        // Opacity is set to 0 at once; showComponents(false) then disables colliders and clears
        // m_Visible before the first showInfo.
        Utils.SetOpacity(gameObject, 0, true);
        showComponents(false);
    }

    /// <summary>
    /// Fades the whole panel toward opacity 1 or 0 and switches every child 2D collider together,
    /// so the panel stops taking clicks as soon as a fade-out starts. m_Visible changes at once,
    /// not when the fade ends.
    /// </summary>
    private void showComponents(bool isTrue)
    {
        if (isTrue)
            Utils.LeanFadeTo(gameObject, 1, m_FadeTime);
        else
            Utils.LeanFadeTo(gameObject, 0, m_FadeTime);

        foreach (Collider2D c in gameObject.GetComponentsInChildren<Collider2D>())
            c.enabled = isTrue;

        m_Visible = isTrue;
    }


    /// <summary>
    /// Level 0 hides the buy button; any other level shows it. A bought upgrade counts as free: its
    /// shown price becomes 0 and hasMoney is forced true. SetIconPosition runs last so it measures
    /// the cost text that ShowCostText or HideCostText has just filled.
    /// </summary>
    public void showInfo(VillaUpgradeElement upgrade, int level)
    {
        if (level == 0)
        {
            m_acceptButton.SetActive(false);
            m_cancelButton.SetActive(true);
        }
        else
        {
            m_acceptButton.SetActive(true);
            m_cancelButton.SetActive(true);
        }
        m_CurrentUpgrade = upgrade;
        m_CurrentUpgradePrice = upgrade.Data.UpgradeCost;

		if (upgrade.IsBought)
			m_CurrentUpgradePrice = 0;

        m_CurrentUpgrade.fadeInUpgrade(0);
        m_CurrentLevel = level;

        Vector2 pos = m_CurrentUpgrade.transform.position;
        Vector2 exts = m_CurrentUpgrade.GetComponent<Renderer>().bounds.extents;
        Vector2 exts2 = GetComponent<Renderer>().bounds.extents;


        // For an upgrade whose name lacks "Tree", the first entry of Upgrades becomes the anchor
        // for placement and for the frame, so Upgrades must then hold at least one entry.
        if (!upgrade.name.Contains("Tree"))
        {
            pos = m_CurrentUpgrade.Upgrades[0].transform.position;
            exts = m_CurrentUpgrade.Upgrades[0].GetComponent<Renderer>().bounds.extents;
        }

        // Reselecting the same upgrade skips this block, so the panel keeps its earlier place,
        // including any shift made by checkForFixOutside.
        if (m_CurrentUpgrade != m_LastUpgrade) // hack, but works
        {
            // Example: an upgrade at x=120 with half-width 40 reaches 160, which is over 150, so
            // the panel goes to its left. With a panel half-width of 60 it lands at 120-40-60-25 =
            // -5. An upgrade at x=0 would instead put the panel at 0+40+60 = 100, to its right.
            if (pos.x + exts.x > 150)
            {
                transform.position = new Vector2(pos.x - exts.x - exts2.x - 25, pos.y);


                // If placing the panel on the left pushed it past -150 while it sits below y=0, it
                // moves above the upgrade instead, 20 units clear of the upgrade's top.
                if (transform.position.x < -150)
                {
                    if (transform.position.y < 0)
                        transform.position = new Vector2(pos.x, pos.y + exts.y + exts2.y + 20);
                }

                if (m_CurrentUpgrade.name.ToLower().Contains("cribbed"))
                    transform.position = new Vector2(transform.position.x, transform.position.y + 100);
            }
            else
            {
                transform.position = new Vector2(pos.x + exts.x + exts2.x, pos.y);
            }

            if(transform.position.y > 0)
            {
                transform.position = new Vector2(transform.position.x, transform.position.y - 10);
            }

            // This check comes last, so for upgrades above y=290 it overrides the placement above.
            // The panel is centred on the upgrade's x and sits below it by the panel's half-height
            // plus 80.
            if(pos.y > 290)
            {
                transform.position = new Vector2(pos.x, pos.y - exts2.y - 80);
            }
        }

        // Uses the full UpgradeCost, not m_CurrentUpgradePrice, which may already have been zeroed
        // for a bought upgrade.
        bool hasMoney = upgrade.Data.UpgradeCost <=
                        SaveManager.Instance.ProfileData.VillaMoneyAmount;

		if (upgrade.IsBought)
			hasMoney = true;
			
        SetUpFrame(pos, exts, hasMoney);

		if (m_CurrentUpgradePrice == 0)
            HideCostText();
		else
			ShowCostText ();
	
        m_VillaUpgradeNameTextObj.text = upgrade.FixWindowName;

	        
        if (level > 0)
            upgrade.fadeInUpgrade(level);

        m_LastUpgrade = m_CurrentUpgrade;

        checkForFixOutside(upgrade);

        showComponents(true);

		SetIconPosition();
    }

    /// <summary>
    /// When there is a price, the name moves up 30 local units, leaving room below for the cost
    /// line and the money icon.
    /// </summary>
    private void ShowCostText()
    {
		m_VillaUpgradeNameTextObj.transform.localPosition = new Vector3(0f, 30f, 0f);
        m_VillaUpgradeCostTextObj.text = m_CurrentUpgradePrice.ToString();
        m_VillaMoneyIcon.SetActive(true);
    }


    /// <summary>
    /// When there is no price, the name returns to the panel's local centre and the money icon is
    /// hidden.
    /// </summary>
    private void HideCostText()
    {
        m_VillaUpgradeCostTextObj.text = string.Empty;
        m_VillaUpgradeNameTextObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_VillaMoneyIcon.SetActive(false);
    }


    /// <summary>
    /// With no upgrade shown, only the fade-out and the collider switch-off happen. Clearing
    /// m_LastUpgrade makes the next showInfo reposition the panel, even for the same upgrade.
    /// </summary>
    public void hide()
    {
        if(m_CurrentUpgrade != null)
        {
            m_CurrentUpgrade.fadeOutUpgrade();
            m_CurrentUpgrade = null;
            m_LastUpgrade = null;
            m_CurrentUpgradePrice = -1;
        }

        showComponents(false);
    }

    /// <summary>
    /// exts is raised to at least 28 by 34. xOffset and xOffset2 measure how far the box would
    /// cross the right or left camera edge (half-width = orthographicSize*aspect); that side is
    /// pulled in and the top and bottom edges are re-centred. Example: half-width 200, pos.x=180,
    /// exts.x=50 gives xOffset=30. The right edge then sits at 50-14-30=6, and the top edge is
    /// 100-56-30=14 long, centred at -15.
    /// </summary>
    private void SetUpFrame(Vector2 pos, Vector2 exts, bool canBuy)
    {
        const float MIN_EXTS_X = 28.0f;
        const float MIN_EXTS_Y = 34.0f;

        const float BORDER_CORRECTION = 14f;
        const float HEIGHT_OFFSET = 17f;

        if (exts.x < MIN_EXTS_X)
            exts.x = MIN_EXTS_X;

        if (exts.y < MIN_EXTS_Y)
            exts.y = MIN_EXTS_Y;

        float xOffset = 0;
        float xOffset2 = 0;

        if(pos.x + exts.x > Camera.main.orthographicSize * Camera.main.aspect)
        {
            xOffset = pos.x + exts.x - Camera.main.orthographicSize * Camera.main.aspect;
        }

        // xOffset2 is negative here. For example, pos.x=-180 with exts.x=50 gives -30, which moves
        // the left edge inward by 30.
        if(pos.x - exts.x < -Camera.main.orthographicSize * Camera.main.aspect)
        {
            xOffset2 = pos.x - exts.x + Camera.main.orthographicSize * Camera.main.aspect;
        }

        m_VillaUpgradeFrame.position = pos;

        Transform topFrame = m_VillaUpgradeFrame.FindChild("villaFrameN");
        Transform rightFrame = m_VillaUpgradeFrame.FindChild("villaFrameE");
        Transform leftFrame = m_VillaUpgradeFrame.FindChild("villaFrameW");
        Transform botFrame = m_VillaUpgradeFrame.FindChild("villaFrameS");
        Transform topRightFrame = m_VillaUpgradeFrame.FindChild("villaFrameNE");
        Transform topLeftFrame = m_VillaUpgradeFrame.FindChild("villaFrameNW");
        Transform botRightFrame = m_VillaUpgradeFrame.FindChild("villaFrameSE");
        Transform botLeftFrame = m_VillaUpgradeFrame.FindChild("villaFrameSW");

        // When the player cannot buy, every piece turns red, the cost turns red, and the buy
        // button is made unclickable and hidden; cancel stays available.
        if (!canBuy)
        {
            topFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            rightFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            leftFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            botFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            topRightFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            topLeftFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            botRightFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            botLeftFrame.gameObject.GetComponent<VillaFrame>().SetRed();
            m_VillaUpgradeCostTextObj.color = Color.red;
            m_AccceptBehavior.Clickable = false;
            m_acceptButton.SetActive(false);
            m_cancelButton.SetActive(true);

        }
        else
        {
            topFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            rightFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            leftFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            botFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            topRightFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            topLeftFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            botRightFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            botLeftFrame.gameObject.GetComponent<VillaFrame>().SetGreen();
            // The buy button is not reactivated here; whether it is active still depends on the
            // level check in showInfo.
            m_AccceptBehavior.Clickable = true;
            m_VillaUpgradeCostTextObj.color = Color.white;
            m_cancelButton.SetActive(true);
        }

        topFrame.localPosition = new Vector2(-(xOffset + xOffset2) / 2, exts.y - HEIGHT_OFFSET);
        rightFrame.localPosition = new Vector2(exts.x - BORDER_CORRECTION - xOffset, 0f);
        leftFrame.localPosition = new Vector2(-exts.x + BORDER_CORRECTION - xOffset2, 0f);
        botFrame.localPosition = new Vector2(-(xOffset + xOffset2) / 2, -exts.y + HEIGHT_OFFSET);

        // Each edge spans the box minus 56 units across (68 vertically), divided by the measured
        // piece length to give the scale.
        topFrame.localScale = new Vector2((exts.x * 2 - 56 - xOffset + xOffset2) / m_FrameXLength, 1f);
        rightFrame.localScale = new Vector2(1f, (exts.y * 2 - 68) / m_FrameYLength);
        leftFrame.localScale = new Vector2(1f, (exts.y * 2 - 68) / m_FrameYLength);
        botFrame.localScale = new Vector2((exts.x * 2 - 56 - xOffset + xOffset2) / m_FrameXLength, 1f);

        // Corner pieces copy their coordinates from the edges beside them, so the edges must be
        // placed first.
        topRightFrame.localPosition = new Vector2(rightFrame.localPosition.x, topFrame.localPosition.y);
        topLeftFrame.localPosition = new Vector2(leftFrame.localPosition.x, topFrame.localPosition.y);
        botRightFrame.localPosition = new Vector2(rightFrame.localPosition.x, botFrame.localPosition.y);
        botLeftFrame.localPosition = new Vector2(leftFrame.localPosition.x, botFrame.localPosition.y);
    }

    /// <summary>
    /// Uses m_CurrentUpgrade, which must be non-null. Nothing happens unless the panel is within 40
    /// units vertically of that upgrade and within 285 horizontally. The slide distance dir2 is
    /// 325-dir, capped so that x+dir2 stays at or below 335. Example: panel x=100 and dir=50 give
    /// dir2=275; since 375 exceeds 335, dir2 becomes 235.
    /// </summary>
    public void moveOutOfTheWay(VillaUpgradeElement upgrade)
    {
        Vector2 pos = m_CurrentUpgrade.transform.position;
        Vector2 exts = m_CurrentUpgrade.GetComponent<Renderer>().bounds.extents;

        if (Mathf.Abs(pos.y - transform.position.y) > 40)
            return;

        float dir = 0;
        float dir2 = 0;

        if (pos.x + exts.x > 150)
        {
            dir = pos.x - transform.position.x;
        }
        else
        {
            dir = -pos.x + transform.position.x;
        }

        if (Mathf.Abs(dir) < 285)
        {
            if(transform.position.x + GetComponent<Renderer>().bounds.extents.x > Screen.width/2)
            {
                dir += 20;
            }
            dir2 = 325 - dir;
            if(transform.position.x + dir2 > 335)
            {
                // With min equal to dir2, the clamp only applies the upper bound 335 minus the
                // panel x.
                dir2 = Mathf.Clamp(dir2, dir2, 335 - transform.position.x);
            }
            GameObject frame = m_VillaUpgradeFrame.gameObject;

            if (pos.x + exts.x > 150)
            {
                LeanTween.move(gameObject, new Vector3(transform.position.x - dir2, transform.position.y,
                    transform.position.z), 0.25f);
                LeanTween.move(frame, new Vector3(m_VillaUpgradeFrame.position.x, m_VillaUpgradeFrame.position.y,
                    m_VillaUpgradeFrame.position.z), 0.25f);
            }
            else
            {
                LeanTween.move(gameObject, new Vector3(transform.position.x + dir2, transform.position.y,
                    transform.position.z), 0.25f);
                LeanTween.move(frame, new Vector3(m_VillaUpgradeFrame.position.x, m_VillaUpgradeFrame.position.y,
                    m_VillaUpgradeFrame.position.z), 0.25f);
            }

        }
    }

    /// <summary>
    /// Pulls the panel back on screen. The frame is a child of the panel, so it gets the opposite
    /// shift to stay where it was in the world. If the panel centre plus or minus a third of its
    /// width crosses the camera edge, the panel moves to the upgrade's x. If it is below y=-275, it
    /// is lifted to -275; for example, y=-300 gives dir.y=-25.
    /// </summary>
    public void checkForFixOutside(VillaUpgradeElement upgrade)
    {
        float x = Camera.main.orthographicSize * Camera.main.aspect;

        if (transform.position.x + GetComponent<Renderer>().bounds.size.x / 3 > x ||
            transform.position.x - GetComponent<Renderer>().bounds.size.x / 3 < -x)
        {
            Vector3 dir = new Vector3(transform.position.x - upgrade.transform.position.x,0f, 0f);
            transform.position -= dir;
            m_VillaUpgradeFrame.gameObject.transform.position += dir;
        }
        if(transform.position.y < -275f)
        {
            Vector3 dir = new Vector3(0, transform.position.y + 275, 0);
            transform.position -= dir;
            m_VillaUpgradeFrame.gameObject.transform.position += dir;
        }
    }

    /// <summary>
    /// An upgrade with UpgradeLevel above 0 is changed, otherwise it is bought, using the level
    /// from showInfo. hide runs after the call because it clears m_CurrentUpgrade.
    /// </summary>
    private void OnBuyButtonClicked()
    {
        if (m_CurrentUpgrade.UpgradeLevel > 0)
            VillaGUI.ChangeUpgrade(m_CurrentUpgrade, m_CurrentLevel);
        else
            VillaGUI.BuyUpgrade(m_CurrentUpgrade, m_CurrentLevel);

        hide();
    }

    /// <summary>
    /// The panel is hidden before VillaGui is told about the cancel and shows its buy buttons
    /// again.
    /// </summary>
    private void OnCancelButtonClicked()
    {
        hide();
        VillaGUI.OnCancelFixWindow();
        VillaGUI.ShowBuyButtons(true);
    }

    /// <summary>
    /// Public entry point that behaves exactly like the cancel button.
    /// </summary>
    public void OnBackButtonClicked()
    {
        OnCancelButtonClicked();
    }

    public void CancelButtonAction()
    {
        OnCancelButtonClicked();
    }

	/// <summary>
	/// Centres the money icon and the price as one row. ForceMeshUpdate makes the text bounds match
	/// the text set in this same call. Example: icon 20 wide and text 40 wide give a total of 60,
	/// so the icon goes to -30+10-8 = -28 and the text to -30+20+20 = 10.
	/// </summary>
	private void SetIconPosition()
	{
		m_VillaUpgradeCostTextObj.ForceMeshUpdate();
		float moneyIconWidth = m_VillaMoneyIcon.GetComponent<Renderer>().bounds.size.x;
		float costWidth = m_VillaUpgradeCostTextObj.GetComponent<Renderer>().bounds.size.x;

		float totalWidth = moneyIconWidth + costWidth;

		float moneyPos = -(totalWidth/2) + (moneyIconWidth/2) - m_CostOffset;
		float priceTextPos = -(totalWidth/2) + moneyIconWidth + (costWidth/2);

		m_VillaUpgradeCostTextObj.transform.localPosition = new Vector3(priceTextPos, 
			m_VillaUpgradeCostTextObj.transform.localPosition.y, m_VillaUpgradeCostTextObj.transform.localPosition.z);
		
		m_VillaMoneyIcon.transform.localPosition = new Vector3(moneyPos, m_VillaMoneyIcon.transform.localPosition.y, 
				m_VillaMoneyIcon.transform.localPosition.z);
	}
}
