/*
 * Loads the localized string table for one language and answers text lookups, with credits and
 * goal-sentence builders on top. CheckDeviceLocalization picks the language and sets the folder,
 * the table path and the fonts. It must run before the table is read, so Load and Reload both call
 * it first and then fill m_Data from the table's rows. Awake loads once and, on a gold profile,
 * reloads so that the QA-selected language takes effect. Most lookups of a missing id log an error
 * and return a '#id#'-style placeholder, while GetTextOrNull and GetCredits return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;

using UnityEngine;
using EvneNor.Bridge;
using TMPro;

using Debug = UnityEngine.Debug;


public class LangManager : Singleton<LangManager>
{
	//defaults
	[SerializeField] protected TextMeshProFont m_LocalTMProFont;
	[SerializeField] protected TextMeshProFont m_DefaultTMProFont;

	protected bool m_ForceBreakLines = false;
	/// <summary>
	/// One credits line, built by GetCredits from a table row.
	/// </summary>
	public class CreditsText
	{
		public string Text;
		public bool Header;
		public bool SpaceBefore;
		public bool HasPolishOrEnglishChars;
		public int Page;
	};	
	
	protected string m_ParentFolder = "localization";
	protected string m_DefaultFolder = "localization/EN-US";
	/// <summary>
	/// CheckDeviceLocalization overwrites this before any table is read, so the initial value only
	/// matters until Load runs.
	/// </summary>
	protected string m_LocalizationFolder = "localization/EN-US";
	/// <summary>
	/// Rebuilt as folder + '/lang' each time the language is checked, e.g. 'localization/DE/lang'.
	/// </summary>
	protected string m_Source = "localization/lang";

	protected SystemLanguage m_CurrentLanguage = SystemLanguage.Unknown;

	/// <summary>
	/// Keys compare case-insensitively, so 'goalcollectWood' finds 'goalCollectWood'. Each value
	/// holds the row's cells after the id column.
	/// </summary>
	protected Dictionary<string, string[]> m_Data = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

	public Dictionary<string, string[]> Data { get { return m_Data; } }

	public string LocalizationFolder { get { return m_LocalizationFolder; } }
	/// <summary>
	/// Strips the parent folder name and the slashes. For example, 'localization/EN-US' becomes
	/// '/EN-US' and then 'EN-US'.
	/// </summary>
	public string LanguageCode { 
		get { 
			string path = m_LocalizationFolder.Replace(m_ParentFolder, String.Empty);
			path = path.Replace("\\", String.Empty);
			path = path.Replace("/", String.Empty); 
			return path; 
		} 
	}
	public TextMeshProFont LocalTMProFont { get { return m_LocalTMProFont; } }
	public TextMeshProFont DefaultTMProFont { get { return m_DefaultTMProFont; } }

	public string LocalFolder { get { return m_LocalizationFolder; } }
	public SystemLanguage Language { get { return m_CurrentLanguage; } }
	public bool IsRussian { get { return Language == SystemLanguage.Russian; } }
	public bool IsSpanish { get { return Language == SystemLanguage.Spanish; } }
	public bool IsGerman { get { return Language == SystemLanguage.German; } }
	public bool IsFrench { get { return Language == SystemLanguage.French; } }
	public bool IsPortuguese { get { return Language == SystemLanguage.Portuguese; } }
	public bool IsPolish { get { return Language == SystemLanguage.Polish; } }
	public bool IsItalian { get { return Language == SystemLanguage.Italian; } }
	public bool IsJapanese { get { return Language == SystemLanguage.Japanese; } }
	public bool IsChinese { get { return Language == SystemLanguage.Chinese; } }
	public bool IsKorean { get { return Language == SystemLanguage.Korean; } }
	
	public override void Awake()
	{
		base.Awake();

		this.tag = "LangManager";

		Load();

		// On a gold profile the table is read a second time with the QA tools language, which
		// replaces what Load filled.
		if (Singleton<SaveManager>.Instance.IsGoldProfile)
		{
			Reload();
		}
		
		SetupFontVariables();
	}

	/// <summary>
	/// An unknown id logs an error and yields a one-element placeholder, so callers can index [0]
	/// without a null check. For example, 'menuPlay' gives '#menuPlay#'.
	/// </summary>
	private string[] GetData(string id)
	{
		if (!m_Data.ContainsKey(id))
		{
			Debug.LogError("LangManager::GetData ERROR: id '" + id + "' not found!");
			return new string[] { "#" + id + "#" };
		}
		else
		{
			return m_Data[id];
		}
	}
	
	/// <summary>
	/// Needs at least four cells after the id. Header is a case-insensitive match on 'header', and
	/// the character flag is computed from the text cell.
	/// </summary>
	public CreditsText GetCredits(string id)
	{
		if (!m_Data.ContainsKey(id)) return null;
		string[] ls = m_Data[id];
		if (ls.Length < 4) return null;
		CreditsText arr = new CreditsText
		{
			Text = ls[0],
			Header = ls[1].ToLowerInvariant() == "header",
			SpaceBefore = Utils.ToBool(ls[2]),
			HasPolishOrEnglishChars = Utils.ContainsPolishOrEnglishCharacters(ls[0]),
			Page = Utils.ToInt(ls[3], 0),
		};
		
		return arr;
	}
	
	public string GetText(string id)
	{
		string[] ls = GetData(id);
		if (ls.Length > 0 && ls[0] != null) return ls[0];
		
		Debug.LogError("LangManager::GetText ERROR: id '" + id + "' [0] Array index is out of range!");
		return "#" + id + "[0]#";
	}


	public string GetTextWithNewLines(string id)
	{
		// Turns the two-character sequence backslash-n stored in the table into the platform
		// newline.
		return GetText(id).Replace("\\n", Environment.NewLine);
	}
	
	/// <summary>
	/// Reads the second cell after the id. A missing id gets the one-element placeholder, fails the
	/// length check and returns '#id[1]#'.
	/// </summary>
	public string GetGoalText(string id)
	{
		string[] ls = GetData(id);
		if (ls.Length > 1 && ls[1] != null) return ls[1];
		
		Debug.LogError("LangManager::GetGoalText ERROR: id '" + id + "' [1] Array index is out of range!");
		return "#" + id + "[1]#";
	}

	/// <summary>
	/// Reads the first cell, which GetGoalText uses as a grammatical case name.
	/// </summary>
	private string GetGoalNoun(string id)
	{
		string[] ls = GetData(id);
		if (ls.Length > 0 && ls[0] != null) return ls[0];
		
		Debug.LogError("LangManager::GetGoalText ERROR: id '" + id + "' [0] Array index is out of range!");
		return "#" + id + "[0]#";
	}
	
	public string GetTextOrNull(string id)
	{
		// Returns the first cell, or null when the id is absent, without logging.
		return m_Data.ContainsKey(id) ? m_Data[id][0] : null;
	}

	/// <summary>
	/// Fills goal templates from the table. Example: type 'collect', subtype 'Wood', amount 2,
	/// required 5. [MORE] becomes the goalMore text with 2 and 5 filled in, and nounID is
	/// 'goalcollectWood', whose first cell names a case X. The 'goalCollect' template then gets
	/// [NOUN] from 'goalNounX' and [SUBTYPE] from the second cell of 'goalcollectWood'. type must
	/// be non-empty because its first character is upper-cased.
	/// </summary>
	public string GetGoalText(string type, string subtype, int amount, int required, bool noMore = false, bool allowNL = true)
	{
		// more information
		string more = "";
		// Zero or negative counts are treated as one required item with no progress text.
		if (required <= 0)
		{
			required = 1;
			more = "";
		}
		else if (required != 1)
		{
			more = GetGoalText("goalMore").Replace("[AMOUNTCOMPLETE]", amount.ToString());
			more = more.Replace("[AMOUNTTOTAL]", required.ToString());
		}
		else more = "";
		
		// goalNoun
		// goalType goalSubtype1
		// goal goalNoun goalTypeToDo
		// word better: goal goalWord goalType goalSubtype1 goalMore
		
		// goalNoun
		string nounID = "goal" + type + subtype + (required == 1 ? "1" : "");
		// The singular row carries a '1' suffix, e.g. 'goalcollectWood1' when exactly one is
		// required.
		string grammaticalCaseName = GetGoalNoun(nounID);
		
		string goalMsg = GetGoalText("goal" + type[0].ToString().ToUpper() + type.Substring(1));
		goalMsg = goalMsg.Replace("[NOUN]", GetGoalText("goalNoun" + grammaticalCaseName));
		goalMsg = goalMsg.Replace("[SUBTYPE]", GetGoalText(nounID));
		if (noMore) goalMsg = goalMsg.Replace("[MORE]", "");
		else goalMsg = goalMsg.Replace("[MORE]", "" + more);

		// remove newline characters for clear text
		if (!allowNL) goalMsg = goalMsg.Replace('\n', ' ');

		// filter
		goalMsg = goalMsg.Replace("  ", "");
		
		// The returned text has had each pair of adjacent spaces deleted outright rather than
		// collapsed to one, so 'a  b' becomes 'ab'.
		return goalMsg;
	}
	
	/// <summary>
	/// Chooses the language without the QA override, then fills m_Data. The language check must
	/// come first because m_Source is rebuilt from the chosen folder.
	/// </summary>
	private void Load()
	{
		m_Data.Clear();

		// init custom language toggle
		CheckDeviceLocalization();
		
		List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(m_Source);
		
		// Only the first row of the first sheet is treated as a header. idx is not reset per
		// sheet, so the first rows of later sheets are read as data.
		int idx = 1;
		for (int i = 0, imax = spreadsheet.Count; i < imax; ++i)
		{
			for (int j = 0, jmax = spreadsheet[i].Count; j < jmax; ++j)
			{
				if (idx > 0) { idx--; continue; }

				string id = spreadsheet[i][j][0];
				// Blank ids are skipped, and reading continues with the next row.
				if (id == String.Empty) continue;
				
				try
				{
					// The first occurrence of an id wins. Skip(1) drops the id, so index 0 of the
					// stored array is the first text cell.
					if (!m_Data.ContainsKey(id)) m_Data.Add(id, spreadsheet[i][j].Skip(1).ToArray());
				}
				catch (Exception e)
				{
					Debug.Log("LangManager:Load() Exception!\nDsc: " + e);
				}
			}
		}
	}

	/// <summary>
	/// Same read as Load, but a gold profile lets the QA tools language override English.
	/// </summary>
	public void Reload()
	{
		m_Data.Clear();
		
		// init custom language toggle
		CheckDeviceLocalization(true);
		
		List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(m_Source);
		
		int idx = 1;
		for (int i = 0, imax = spreadsheet.Count; i < imax; ++i)
		{
			for (int j = 0, jmax = spreadsheet[i].Count; j < jmax; ++j)
			{
				if (idx > 0) { idx--; continue; }
				
				string id = spreadsheet[i][j][0];
				if (id == String.Empty) continue;
				
				try
				{
					if (!m_Data.ContainsKey(id)) m_Data.Add(id, spreadsheet[i][j].Skip(1).ToArray());
				}
				catch (Exception e)
				{
					Debug.Log("LangManager:Reload() Exception!\nDsc: " + e);
				}
			}
		}
	}

	/// <summary>
	/// Points every active TextMeshPro in the loaded scenes at the local font and that font's
	/// material, keeping each object's color.
	/// </summary>
	public void SetLocalizedTMProFonts()
	{
		TextMeshProFont localTMProFont = Singleton<LangManager>.Instance.LocalTMProFont;

		if (m_LocalTMProFont != null)
		{
			// setup fonts
			UnityEngine.Object[] allTextMeshFonts = GameObject.FindObjectsOfType(typeof(TextMeshPro));

			foreach (TextMeshPro textMeshPro in allTextMeshFonts)
			{
				// NOTE: we use this temporary value, because of Shader=TextMesh + Rebuild Bug.
				Color32 actualColor = textMeshPro.color;
				
				textMeshPro.font = localTMProFont;
				textMeshPro.fontSharedMaterial = localTMProFont.material;
				
				textMeshPro.color = actualColor;
			}
		}
	}

	/// <summary>
	/// The language is resolved in order: English, then the QA selection when requested on a gold
	/// profile, then the custom build language. A custom build language therefore overrides both.
	/// </summary>
	private void CheckDeviceLocalization(bool CheckQATools = false)
	{
		SystemLanguage actualDeviceLanguage = SystemLanguage.Unknown;
		actualDeviceLanguage = SystemLanguage.English; // EN-US FIX for now on everything :D
		// or customized language?
		if (CheckQATools && Singleton<SaveManager>.Instance.IsGoldProfile)
		{
			actualDeviceLanguage = Singleton<QAToolsManager>.Instance.SelectedLanguage;
		}

		if (BuildConfig.CUSTOM_BUILD == "&true&")
		{
			actualDeviceLanguage = BuildConfig.CUSTOM_BUILD_LANG;
		}
		
		switch (actualDeviceLanguage)
		{
			case SystemLanguage.English:
				m_LocalizationFolder = m_ParentFolder + "/EN-US";
				break;

			case SystemLanguage.German:
				m_LocalizationFolder = m_ParentFolder + "/DE";
				break;

			case SystemLanguage.French:
				m_LocalizationFolder = m_ParentFolder + "/FR";
				break;


			case SystemLanguage.Japanese:
				m_LocalizationFolder = m_ParentFolder + "/JA";
				break;


			case SystemLanguage.Chinese:
				m_LocalizationFolder = m_ParentFolder + "/ZH-HANS";
				break;

			case SystemLanguage.Italian:
				m_LocalizationFolder = m_ParentFolder + "/IT";
				break;
			
			case SystemLanguage.Spanish:
				m_LocalizationFolder = m_ParentFolder + "/ES";
				break;

			case SystemLanguage.Portuguese:
				m_LocalizationFolder = m_ParentFolder + "/PT-BR";
				break;


			case SystemLanguage.Polish:
				m_LocalizationFolder = m_ParentFolder + "/PL";
				break;

			case SystemLanguage.Russian:
				m_LocalizationFolder = m_ParentFolder + "/RU";
				break;

			case SystemLanguage.Korean:
				m_LocalizationFolder = m_ParentFolder + "/KO";
				break;

			// Unlisted languages read the default folder while m_CurrentLanguage still records the
			// actual language. For example, Dutch reads EN-US text but Language reports Dutch.
			default:
				m_LocalizationFolder = m_DefaultFolder;
				break;
		}
		
		m_Source = m_LocalizationFolder + "/lang";
		
		m_CurrentLanguage = actualDeviceLanguage;

		SetupFontVariables();
	} // CheckDeviceLocalization

	/// <summary>
	/// Loads localTMProFont from the chosen folder, e.g. 'localization/DE/localTMProFont',
	/// overwriting the serialized fields. A folder without one falls back to the font in the
	/// default folder.
	/// </summary>
	private void SetupFontVariables()
	{
		// set local tmpro font
		m_LocalTMProFont = Resources.Load<TextMeshProFont>(m_LocalizationFolder + "/localTMProFont");
		m_DefaultTMProFont = Resources.Load<TextMeshProFont>(m_DefaultFolder + "/localTMProFont");
		
		if (m_LocalTMProFont == null)
		{
			m_LocalTMProFont = m_DefaultTMProFont;
		}
	}
}
