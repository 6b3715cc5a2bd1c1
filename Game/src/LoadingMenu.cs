using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Scene that sits between two levels: reads the static LevelToLoad/PreviousLevel set by LoadScene
/// and drives a progress bar while the target loads.
/// </summary>
public class LoadingMenu : MonoBehaviour
{ 
    public static string LevelToLoad = "mainMenu";
    public static string PreviousLevel = string.Empty;

    private GuiProgressbar m_ProgressBar;

    // Http://u3d.as/3hH
    // The async operation object will be stored so we can query for the progress later.
    private AsyncOperation m_LoadingOperation;

    // Flag to know wether we're already loading or not
    private bool m_bLoading = false;

    /// <summary>
    /// The three menu aliases all map to the "menu" scene and only differ in which MenuWrapper view
    /// is opened; a bare "menu" picks the view from whether level "e10" is completed.
    /// </summary>
    public static void LoadScene(string levelName, string prevLevel = "")
    {
        if (levelName == "mainMenu")
        {
            MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.MainMenu;
            levelName = "menu";
        }
        else if (levelName == "levelMenuWorldView")
        {
            MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.LevelMenuWorldMap;
            levelName = "menu";
        }
        else if (levelName == "levelMenuRegionView")
        {
            MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.LevelMenuRegionMap;
            levelName = "menu";
        }
        else if (levelName == "menu")
        {
            if (SaveManager.Instance.ProfileData.GetLevelData("e10").LevelCompleted)
            {
                MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.LevelMenuWorldMap;
            }
            else
            {
                MenuWrapper.VIEW = MenuWrapper.VIEW_TYPES.LevelMenuRegionMap;
            }
        }

        // Set loading splash
        PreLoadingSplashManager.Instance.ShowLoadingSplash();

        // Set next level and load loading screen first after Preloading splash
        LevelToLoad = levelName;
        // Both statics must be set before loading "loadingMenu", because its Start and Update read
        // them after the scene switch.
        PreviousLevel = prevLevel;

        Application.LoadLevel("loadingMenu");
    }

    private void Awake()
    {
        TextMeshPro t = transform.FindChild("loadingText").GetComponent<TextMeshPro>();
        t.font = LangManager.Instance.LocalTMProFont;
        t.fontSharedMaterial = LangManager.Instance.LocalTMProFont.material;      
        t.text = LangManager.Instance.GetText("loading");

        // Loading Image
        foreach (Transform child in transform)
        {
            if (child.name.Contains("loadingBackground"))
            {
                child.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(LangManager.Instance.LocalizationFolder + "/Img/EX_splash_local", typeof(Sprite));
            }
        }
    }

	// Use this for initialization
	private void Start()
    {
        m_ProgressBar = transform.GetComponentInChildren<GuiProgressbar>();
        m_ProgressBar.Value = 0.0f;
        m_bLoading = false;
        
        // An empty target falls back to "mainMenu", which is itself only an alias understood by
        // LoadScene.
        if (string.IsNullOrEmpty(LevelToLoad))
        {
            Debug.Log("Level to load is empty or null! Loading main menu...");
            // Without a Pro license the level loads synchronously, m_bLoading stays false and the
            // bar never moves.
            if (Application.HasProLicense())
            { 
                // Start the loading operation
                StartCoroutine(LoadLevelWithProgress("mainMenu"));
            }
            else
            {
                Application.LoadLevel("mainMenu");
            }
        }
        else
        {
            Debug.Log("Loading level: " + LevelToLoad);
            if (Application.HasProLicense())
            {
                // Start the loading operation
                StartCoroutine(LoadLevelWithProgress(LevelToLoad));
            }
            else
            {
                Application.LoadLevel(LevelToLoad);
            }
        }   
	}

    // http://u3d.as/3hH
    IEnumerator LoadLevelWithProgress(string levelToLoad)
    {
        m_LoadingOperation = Application.LoadLevelAsync(levelToLoad);
        m_bLoading = true;
        yield return m_LoadingOperation;
    }

    private void Update()
    {
        // Back button - Either quit game or load previous level
		if(Input.GetKeyUp(KeyCode.Escape))
		{
            // Back on the main menu target quits the app; elsewhere it returns to PreviousLevel,
            // and with no previous level the key is ignored.
            if (LevelToLoad == "mainMenu")
            {
                m_ProgressBar.Value = 1.0f;
                Application.Quit();
                return;
            }
            else if (PreviousLevel != string.Empty)
            {
                m_ProgressBar.Value = 1.0f;
                Application.LoadLevel(PreviousLevel);
                return;
            }
		}

        if (m_bLoading)
        {
            m_ProgressBar.Value = m_LoadingOperation.progress;

            // For some unknown reason the loading progress doesn't reach 1 after loading the levels (on PC 99% and on Android it drops from 80% to 50%), so we have to set it to 1.
            if (m_LoadingOperation.progress >= 0.9f)
            {
                m_ProgressBar.Value = 1.0f;
            }
        }
    }

    /// <summary>
    /// Pausing the app forces a synchronous load of the target, cutting short any async load in
    /// progress.
    /// </summary>
    private void OnApplicationPause()
    {
        m_ProgressBar.Value = 1.0f;
        Application.LoadLevel(LevelToLoad);
    }
}
