/*
 * Shows a percentage discount tag on a sprite: Awake loads a localized sprite, then Start sets the
 * label to the current language font and shows the object only when the discount is nonzero and
 * the promotion switch is on.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class AMPromoDiscount : MonoBehaviour {

	[SerializeField]
	private TMPro.TextMeshPro m_DiscountLabel;

	private int m_DiscountAmount;

	private string m_LocalizedDiscountTagName = "discount_blank_nftd_2_local";

	/// <summary>
	/// Changing this after Awake does not reload the sprite, since SetupSprite runs only from Init.
	/// </summary>
	public string LocalizedDiscountTagName
	{
		get { return m_LocalizedDiscountTagName; }		
		set { m_LocalizedDiscountTagName = value; }
	}

	// Use this for initialization
	void Awake () {

		Init();

	}

	void Start()
	{
		SetupLabel();
	}

	void Init()
	{
		if (m_DiscountLabel == null)
		{
			Debug.LogError("AMPromoDiscount:Init(): No discount label attached!");
			return;
		}

		m_DiscountAmount = 0;

		SetupSprite();

		if (!EvneNorManager.USE_EVNENOR)
			return;

	}

	void SetupLabel()
	{
		m_DiscountLabel.font = Singleton<LangManager>.Instance.DefaultTMProFont;
		m_DiscountLabel.fontMaterial = Singleton<LangManager>.Instance.DefaultTMProFont.material;
		m_DiscountLabel.fontMaterial.DisableKeyword("UNDERLAY_ON");

		// For an amount of 25 the label reads "25%"; a zero amount or a disabled switch
		// deactivates the whole GameObject instead.
		if (m_DiscountAmount != 0 && EvneNorManager.USE_EVNENOR)
		{
			m_DiscountLabel.text = m_DiscountAmount.ToString() + "%";
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	void SetupSprite()
	{
		string localizationPath = Singleton<LangManager>.Instance.LocalizationFolder + "/Img/" + m_LocalizedDiscountTagName;
		GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(localizationPath);
	}
}
