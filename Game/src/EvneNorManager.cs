/*
 * Holds promotion and purchase state as a singleton, gated by the static USE_EVNENOR switch. Awake
 * copies the saved full-version flag, and when the switch is on it also reads the game and product
 * IDs from an XML resource. Level-specific rate prompts are remembered by level name so each level
 * is prompted at most once.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml.Linq;

/// <summary>
/// Singleton holding the promotion state; every public entry point returns early while
/// USE_EVNENOR is false, leaving only the purchase flag and plain property storage in effect.
/// </summary>
public class EvneNorManager : Singleton<EvneNorManager>
{
	public static readonly bool USE_EVNENOR = false;

	private string m_GameConfigFilepath;

	public string m_GameID = string.Empty;
	public string m_ProductID = string.Empty;

	public string ProductID
	{
		get { return m_ProductID; }
	}

	private bool m_IsActive;

	private bool m_FirstTimePaywall;
	private bool m_PaywallRequestFromGame;

	public bool m_ShowMockStore;

	private List<string> m_ShownLevelPrompts = new List<string>();

	[SerializeField]
	private
	bool m_IsFullgamePurchased;

	public bool FirstTimePaywall
	{
		get { return m_FirstTimePaywall; }
		set { m_FirstTimePaywall = value; }
	}

	public bool PaywallRequestFromGame
	{
		get { return m_PaywallRequestFromGame; }
		set { m_PaywallRequestFromGame = value; }
	}

	public bool IsFullgamePurchased
	{
		get { return m_IsFullgamePurchased; }
	}

	/// <summary>
	/// Sets the purchase flag regardless of USE_EVNENOR, unlike the promotion entry points.
	/// </summary>
	public void DebugPurchase()
	{
		m_IsFullgamePurchased = true;
	}

	public bool IsActiveUI
	{
		get { return m_IsActive; }
		set { m_IsActive = value; }
	}

	bool m_InitSuccessfull;

	public bool InitSuccessfull
	{
		get { return m_InitSuccessfull; }
	}

	public Camera m_ActiveCamera;

	public Camera ActiveCamera
	{
		get { return m_ActiveCamera; }
		set { m_ActiveCamera = value; }
	}

	/// <summary>
	/// Called after any scene is loaded, necessary 
	/// for EvneNor to initialize only at the main menu
	/// </summary>
	public void OnLevelWasLoaded()
	{
		if (!USE_EVNENOR)
			return;
	}

	public override void Awake()
	{
		// Runs before the USE_EVNENOR check so the purchase flag reflects the saved full version
		// even when promotions are off.
		if (SaveManager.IsFullVersion)
		{
			m_IsFullgamePurchased = SaveManager.IsFullVersion;
		}

		base.Awake();

		if (!USE_EVNENOR)
			return;

		m_FirstTimePaywall = true;
		m_GameConfigFilepath = "gameconfig";

		// With the switch on, the flag is first cleared and then set again from SaveManager after
		// LoadGameID, so it ends true only for a full-version save.
		m_InitSuccessfull = false;
		m_IsFullgamePurchased = false;

		LoadGameID();

		if (SaveManager.IsFullVersion)
		{
			m_IsFullgamePurchased = SaveManager.IsFullVersion;
		}

		m_IsActive = false;
	}

	public void SetDebugMockStore()
	{
		if (!USE_EVNENOR)
			return;

		// Only gold profiles can toggle the mock store; other profiles leave m_ShowMockStore
		// unchanged.
		if (Singleton<SaveManager>.Instance.IsGoldProfile)
			m_ShowMockStore = true;
	}

	public void RevertDebugMockStore()
	{
		if (!USE_EVNENOR)
			return;

		if (Singleton<SaveManager>.Instance.IsGoldProfile)
			m_ShowMockStore = false;
	}

	public void Update()
	{
		if (!USE_EVNENOR)
			return;
	}

	public void ShowLandingPage()
	{
		if (!USE_EVNENOR)
			return;
	}

	public void ShowMoreGames()
	{
		if (!USE_EVNENOR)
			return;

	}

	public void ShowMoreGamesAfterLastLevel()
	{
		if (!USE_EVNENOR)
			return;

	}

	public void SendNewsletter()
	{
		if (!USE_EVNENOR)
			return;

	}

	public void RateApp()
	{
		if (!USE_EVNENOR)
			return;

	}

	public void DisplayRatePrompt()
	{
		if (!USE_EVNENOR)
			return;
	}

	public void DisplayRatePrompt(string lvlName)
	{
		if (!USE_EVNENOR)
			return;

		// Each level name triggers at most one prompt while this instance lives, since the list is
		// only ever appended to.
		if (m_ShownLevelPrompts.Contains(lvlName))
			return;

		m_ShownLevelPrompts.Add(lvlName);

		EvneNorClient.Rating.ShowRatePrompt();
	}
	
	/// <summary>
	/// Empty override, so the base class's OnApplicationQuit is not run from here.
	/// </summary>
	protected override void OnApplicationQuit()
	{

	}

	void LoadGameID()
	{
		TextAsset textAsset = null;
		XDocument xDoc = null;

		// Reads the "gameconfig" text asset from Resources; it must hold a root with
		// EvneNorClientId and ProductId elements.
		textAsset = Resources.Load(m_GameConfigFilepath) as TextAsset;

		if (textAsset != null)
		{
			xDoc = XDocument.Parse(textAsset.text);
		}

		// Both lookups use exact element names under the root; the values replace the string.Empty
		// defaults of the public ID fields.
		string gameId = xDoc.Root.Element("EvneNorClientId").Value;
		string productId = xDoc.Root.Element("ProductId").Value;

		m_ProductID = productId;

		m_GameID = gameId;

	}
}
