/*
 * At Awake, swaps the logo sprite for one loaded from the current language's Img folder, using the
 * _small image on screens 480 pixels tall or less. An empty name skips loading.
 */
using UnityEngine;

[RequireComponent (typeof(SpriteRenderer))]
public class LocalizedLogo : MonoBehaviour {
	private SpriteRenderer m_Renderer;
	
	private string m_LocalizedLogoName = "EX_logo_local";
	
	public string LocalizedLogoName {
		get { return m_LocalizedLogoName; }
		set { m_LocalizedLogoName = value; }
	}


	void Awake() {
		if (m_LocalizedLogoName.Length <= 0) {
			return;
		}
		
		SetSprite();
	}


	void SetSprite() {
		string fullImagePath = Singleton<LangManager>.Instance.LocalizationFolder + "/Img/" + m_LocalizedLogoName;
		if (Screen.height <= 480) {
			fullImagePath += "_small";
		}
		GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(fullImagePath);
	}
}
