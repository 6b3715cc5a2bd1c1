/*
 * Draws a key-toggled debug panel that changes screen resolution, game language and the mobile HUD
 * flag, and switches between a localization test scene and the main menu. Awake seeds the
 * selections from the current screen and MobileUtils through Setup and records whether the test
 * scene is loaded. Update flips visibility on the trigger key, and OnGUI draws the panel only
 * while it is visible and the save profile reports IsGoldProfile. Language and HUD changes reload
 * the current scene through LoadingMenu.
 */
using UnityEngine;

public class QAToolsManager : Singleton<QAToolsManager>
{
	/// <summary>
	/// Serialized so it can be changed in the inspector; it defaults to the backquote key.
	/// </summary>
	[SerializeField]	private KeyCode m_KeyTrigger = KeyCode.BackQuote;

	private SystemLanguage m_SelectedLanguage;
	private Vector2 m_SelectedResolution;
	private bool m_UseMobileHUD;
	private bool m_IsFullScreen;
	private string[] levelNames;
	
	public bool IsQATestScene
	{
		get
		{
			return m_IsQATestScene;
		}
		set
		{
			m_IsQATestScene = value;
		}
	}

	public SystemLanguage SelectedLanguage
	{
		get
		{
			return m_SelectedLanguage;
		}
		set
		{
			m_SelectedLanguage = value;
		}
	}

	public Vector2 SelectedResolution
	{
		get
		{
			return m_SelectedResolution;
		}
		set
		{
			m_SelectedResolution = value;
		}
	}

	public bool UseMobileHUD
	{
		get
		{
			return m_UseMobileHUD;
		}
		set
		{
			m_UseMobileHUD = value;
		}
	}

	public bool DebugGUIVisible
	{
		get
		{
			return m_DebugGUIVisible;
		}
		set
		{
			m_DebugGUIVisible = value;
		}
	}

	private void Setup()
	{
		SelectedLanguage = SystemLanguage.English;
		SelectedResolution = new Vector2(Screen.width, Screen.height);
		m_IsFullScreen = Screen.fullScreen;
		UseMobileHUD = MobileUtils.UseMobileGoals;
		// The text fields start with the current size as strings, for example "1920" and "1080".
		m_InputResX = SelectedResolution.x.ToString();
		m_InputResY = SelectedResolution.y.ToString();
	}

	public override void Awake()
	{
		base.Awake();

		Setup();

		// Set QA Tools defaults
		if(Application.loadedLevelName == "QATestScene")
		{
			m_IsQATestScene = true;
		}
		else
		{
			m_IsQATestScene = false;
		}
		m_DebugGUIVisible = false;
	}

	void SetResolution(Vector2 resolution, bool IsFullscreen = false)
	{
		Screen.SetResolution((int)resolution.x, (int)resolution.y, IsFullscreen);
	}

	void SetLanguage(SystemLanguage lang)
	{
		// SelectedLanguage is assigned before the three managers reload, and the current scene is
		// reloaded last.
		SelectedLanguage = lang;

		LangManager.Instance.Reload();
		Singleton<DialogueManager>.Instance.Load();
		Singleton<GuideManager>.Instance.Load();
		
		// force reload of things that use localized clips - extra strings for user progress may need updating
		LoadingMenu.LoadScene(Application.loadedLevelName, string.Empty);
	}

	void Update()
	{
		// Both checks test the same key, so every press both toggles the panel and captures a
		// screenshot.
		if(Input.GetKeyDown(m_KeyTrigger))
		{
			m_DebugGUIVisible = !m_DebugGUIVisible;
		}
		if (Input.GetKeyDown (m_KeyTrigger)) 
		{
			// Just a temp hack for taking screenshots
			Application.CaptureScreenshot ("Screenshot.png");
		}
	}

	private string hudButtonLabel = "Mobile HUD: OFF";
	private bool m_IsQATestScene;
	private bool m_DebugGUIVisible;
	private string m_InputResX;
	private string m_InputResY;
	private GUIContent[] comboBoxList;
	private ComboBox comboBoxControl = new ComboBox();
	private GUIStyle listStyle = new GUIStyle();

	// Use this for initialization
	void Start ()
	{
		// The order of these codes must match the cases in GetSystemLanguage, because the combo
		// box index is passed straight to it; adding a language means growing the array and adding
		// a case.
		comboBoxList = new GUIContent[11];
		comboBoxList[0] = new GUIContent("DE");
		comboBoxList[1] = new GUIContent("EN");
		comboBoxList[2] = new GUIContent("ES");
		comboBoxList[3] = new GUIContent("FR");
		comboBoxList[4] = new GUIContent("IT");
		comboBoxList[5] = new GUIContent("JA");
		comboBoxList[6] = new GUIContent("PL");
		comboBoxList[7] = new GUIContent("PT");
		comboBoxList[8] = new GUIContent("RU");
		comboBoxList[9] = new GUIContent("ZH");
		comboBoxList[10] = new GUIContent("KO");
		
		listStyle.normal.textColor = Color.white; 
		// The chained assignment gives hover and onHover the same 2x2 texture, and the next one
		// sets all four paddings to 10.
		listStyle.onHover.background =
		listStyle.hover.background = new Texture2D(2, 2);
		listStyle.padding.left =
		listStyle.padding.right =
		listStyle.padding.top = 
		listStyle.padding.bottom = 10;
	}

	void OnGUI()
	{
		//Scale GUI Elements by camera orthographic size
		float scale = Screen.height * 0.5f / Camera.main.orthographicSize;
		
		float width = 200 * scale;
		float buttonWidthStart = (Screen.width / 2) - width;
		
		float height = 80.0f * scale;
		float heightOffset = 70.0f * scale;
		float pad = 5.0f * scale;


		
		string language = "Lang: " + SelectedLanguage.ToString();
		string resolution = "Change Resolution";

		var guiButtonStyle = new GUIStyle(GUI.skin.button);
		guiButtonStyle.fontSize = (int)(17 * scale);

		// Nothing is drawn unless the panel is visible and the profile is gold.
		if(m_DebugGUIVisible && Singleton<SaveManager>.Instance.IsGoldProfile)
		{
			if(GUI.Button(new Rect (buttonWidthStart, heightOffset, width, height), resolution, guiButtonStyle))
			{
				int x, y;
				// A parse failure resets both fields to "0"; a zero width or height returns from
				// OnGUI, so the remaining controls are skipped for that frame.
				if ( int.TryParse(m_InputResX, out x) && int.TryParse(m_InputResY, out y) )
				{
					if( x == 0 || y == 0 )
						return;
					SelectedResolution = new Vector2(x,y);
					Screen.SetResolution((int)SelectedResolution.x,(int)SelectedResolution.y,m_IsFullScreen);
				}
				else
				{
					m_InputResX = "0";
					m_InputResY = "0";
				}
			}
			
			m_InputResX = GUI.TextField (new Rect (buttonWidthStart + width, heightOffset, width, height / 2), m_InputResX, guiButtonStyle);
			m_InputResY = GUI.TextField (new Rect (buttonWidthStart + width, heightOffset + (height / 2), width, height / 2), m_InputResY, guiButtonStyle);
			// The fullscreen toggle only takes effect when Change Resolution is pressed.
			m_IsFullScreen = GUI.Toggle(new Rect (buttonWidthStart + (2 * width), heightOffset + (height / 2), width, height), m_IsFullScreen, "Fullscreen");

			heightOffset += height + pad;

			int selIndex = comboBoxControl.GetSelectedItemIndex();
			float yOffset = 0.0f;
			// The value returned by List is used as the index into comboBoxList on the next frame,
			// so it has to stay within 0 to 10.
			selIndex = comboBoxControl.List (new Rect(buttonWidthStart + width, heightOffset - yOffset, width, height / 2),
			                                 comboBoxList[selIndex].text, comboBoxList, listStyle);

			if(GUI.Button(new Rect (buttonWidthStart, heightOffset - yOffset, width, height), language, guiButtonStyle))
			{
				// The language is applied only when this button is pressed, not when the dropdown
				// selection changes.
				SetLanguage(GetSystemLanguage(selIndex));
			}

			heightOffset += height + pad;
			if(GUI.Button(new Rect (buttonWidthStart, heightOffset, width, height), hudButtonLabel, guiButtonStyle))
			{
				if(!UseMobileHUD)
				{
					hudButtonLabel = "Mobile HUD: ON";
					UseMobileHUD = true;
				}
				else
				{
					hudButtonLabel = "Mobile HUD: OFF";
					UseMobileHUD = false;
				}
				
				// force reload of things that use mobile utils via db settings
				if( Application.loadedLevelName.Length < 4 )
				{
					LoadingMenu.LoadScene(Application.loadedLevelName, string.Empty);
				}

			}

			heightOffset += height + pad;
			// The flag is set before loading, so the next frame shows the opposite button.
			if(!m_IsQATestScene)
			{
				if(GUI.Button(new Rect (buttonWidthStart, heightOffset, width, height), "Test Localization", guiButtonStyle))
				{
					m_IsQATestScene = true;
					LoadingMenu.LoadScene("QATestScene", string.Empty);
				}
			}
			else
			{
				if(GUI.Button(new Rect (buttonWidthStart, heightOffset, width, height), "Main Menu", guiButtonStyle))
				{
					m_IsQATestScene = false;
					LoadingMenu.LoadScene("mainMenu", string.Empty);
				}
			}
		}
	}

	/// <summary>
	/// Any index outside 0 to 10 falls back to English.
	/// </summary>
	private SystemLanguage GetSystemLanguage(int listChoice)
	{
		switch(listChoice) 
		{
		case 0: return SystemLanguage.German;		//GER
		case 1: return SystemLanguage.English;		//ENG
		case 2: return SystemLanguage.Spanish;		//SPA
		case 3: return SystemLanguage.French;		//FRE
		case 4: return SystemLanguage.Italian;		//ITA
		case 5: return SystemLanguage.Japanese;	//JPN
		case 6: return SystemLanguage.Polish;		//POL
		case 7: return SystemLanguage.Portuguese;	//POR
		case 8: return SystemLanguage.Russian;		//RUS
		case 9: return SystemLanguage.Chinese;		//CHI
		case 10: return SystemLanguage.Korean;		//KOR
		default: return SystemLanguage.English;
		}
	}
}
