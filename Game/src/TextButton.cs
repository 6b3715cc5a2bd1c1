/*
 * Fills its label from a localization key and applies the language's font whenever it is
 * localized.
 */
using UnityEngine;

public class TextButton : GuiBehavior {
	[SerializeField]
	private string m_LocalizationKey;
	[SerializeField]
	private TMPro.TextMeshPro m_Label;

	public override void Localize() {
		m_Label.text = Singleton<LangManager>.Instance.GetText(m_LocalizationKey);
		Utils.LocalizeTMProFont(m_Label);
		base.Localize();
	}
}
