/*
 * Plays the splash screens in m_SplashScreens in order, then loads the main menu through
 * LoadingMenu.LoadScene. ShowSplashScreen fades the current screen in and schedules
 * HideSplashScreen with Invoke. HideSplashScreen advances the counter, then either fades the
 * screen out and schedules the next show, or goes to the menu. m_IsFadingOut records which Invoke
 * is pending, so a click can cancel it and skip ahead. Start also rebuilds the settings resolution
 * list and sets a default resolution when the saved one is missing.
 */
using UnityEngine;
using System.Collections.Generic; //Needed to use Lists

public class SplashScreenMenu : MonoBehaviour
{
    public Transform[] m_SplashScreens;
    public float m_FadeInTime;
    public float m_FadeOutTime;
    public float m_WaitTime; // Time the splashscreen should stay up
    public float m_BlackTime; // Time to wait until next splashscreen

    private bool m_IsFadingOut;
    private SplashScreenControler m_CurrentSplashScreen;
    /// <summary>
    /// Index of the screen being shown; when it reaches the array length, the sequence ends.
    /// </summary>
    private int m_Counter;

    private bool m_IsWaitingForOBB;
    private bool m_DownloadFailed;

	private void Awake()
	{
        SaveManager sm = SaveManager.Instance;
        m_IsFadingOut = false;
		m_CurrentSplashScreen = null;
		m_Counter = 0;
	}

	private void Start()
	{
        SetResolution();

        // Localize Sprites
        foreach (Transform child in m_SplashScreens)
        {
            // Only this child gets the localized sprite; the others keep the sprites assigned to
            // them.
            if(child.name == "splashscreenGameLocal")
            {
                child.gameObject.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(LangManager.Instance.LocalizationFolder + "/Img/EX_splash_local", typeof(Sprite));
            }
        }

		ShowSplashScreen();
	}
    
    private void SetResolution()
    {
        Resolution[] resolutions = Screen.resolutions;
        // Each call creates a new list, so entries from an earlier run do not pile up.
        SettingsMenu.ResolutionList = new List<Resolution>();
        List<Resolution> resList = SettingsMenu.ResolutionList;

        bool savedResolutionFound = false;
        bool gotFullHD = false;
        bool got43 = false;
        bool got169 = false;

        // Add all 16:9 resolutions, but priorize 4:3 because we support for old HD phones
        foreach (Resolution res in resolutions)
        {
            // Each got flag keeps a size from being added twice when the device lists it at
            // several refresh rates, and the default choice below also reads these flags.
            if (!got43 && res.width == 1024 && res.height == 768)
            {
                got43 = true;
                resList.Add(CreateResolution(res.width, res.height));
            }
            if (!got169 && res.width == 1366 && res.height == 768)
            {
                got169 = true;
                resList.Add(CreateResolution(res.width, res.height));
            }
            if (!gotFullHD && res.width == 1920 && res.height == 1080)
            {
                gotFullHD = true;
                resList.Add(CreateResolution(res.width, res.height));
            }
            // Only the width is compared.
            if (SaveManager.Instance.ScreenWidht == res.width)
            {
                savedResolutionFound = true;
            }
        }

        // Add all other resolutions
        foreach (Resolution res in resolutions)
        {
            // 1280x800 is added only when 1366x768 is missing, and 1680x1050 only when full HD is
            // missing.
            if (!got169 && res.width == 1280 && res.height == 800)
            {
                resList.Add(CreateResolution(res.width, res.height));
            }
            if (!gotFullHD && res.width == 1680 && res.height == 1050)
            {
                resList.Add(CreateResolution(res.width, res.height));
            }
            if (SaveManager.Instance.ScreenWidht == res.width)
            {
                savedResolutionFound = true;
            }
        }

        // If the saved resolution was not found, get new one by 1024, 1366 or full HD. iPad is given full HD here, but we can't do much about it.
        if (!savedResolutionFound || SaveManager.Instance.ScreenHight == 0)
        {
            // The chosen default is the largest listed of full HD, 1366x768 and 1024x768; with only
            // fallback sizes listed the first of them is taken.
            if (gotFullHD)
            {
                ResolutionManager.Instance.SetNewResolution(1920, 1080, true);
            }
            else if (got169)
            {
                ResolutionManager.Instance.SetNewResolution(1366, 768, true);
            }
            else if (got43 || resList.Count == 0)
            {
                // When none of the listed sizes exists, 1024x768 is still requested.
                ResolutionManager.Instance.SetNewResolution(1024, 768, true);
            }
            else
            {
                ResolutionManager.Instance.SetNewResolution(resList[0].width, resList[0].height, true);
            }

            SaveManager.Instance.ToggleFullscreen(Screen.fullScreen);

            // Save new resolution
            PlayerPrefs.SetInt("screenWidth", Screen.currentResolution.width);
            PlayerPrefs.SetInt("screenHeight", Screen.currentResolution.height);
        }
    }
    
    private Resolution CreateResolution(int width, int height)
    {
        // Only width and height are set; the refresh rate keeps its default.
        Resolution res = new Resolution();
        res.width = width;
        res.height = height;
        return res;
    }

	public void ShowSplashScreen()
	{
		m_IsFadingOut = false;
		if(m_Counter < m_SplashScreens.Length)
		{
            // In a CE build, a screen whose name contains "SE" is swapped for the scene object
            // with "CE" in its name, if one exists. The array slot is overwritten so that later
            // uses get the swapped screen.
            if (m_SplashScreens[m_Counter].name.Contains("SE") && BuildConfig.CE)
            {
                string new_name = m_SplashScreens[m_Counter].name.Replace("SE", "CE");
                GameObject go = GameObject.Find(new_name);

                if (go != null)
                {
                    m_SplashScreens[m_Counter] = go.transform;
                }
            }

			m_CurrentSplashScreen = m_SplashScreens[m_Counter].GetComponent<SplashScreenControler>();
			// The last screen fades in at a fifth of m_FadeInTime and is hidden without waiting;
			// for example, m_FadeInTime 2 gives 0.4 s. Its hide then reaches the array length, so
			// it goes to the menu without fading out.
			if(m_Counter == m_SplashScreens.Length - 1)
			{
				m_CurrentSplashScreen.FadeIn(m_FadeInTime*0.2f);
				Invoke("HideSplashScreen", m_FadeInTime*0.2f);
			}
			else
			{
				m_CurrentSplashScreen.FadeIn(m_FadeInTime);
				Invoke("HideSplashScreen", m_FadeInTime + m_WaitTime);
			}
		}		
	}
	
	private void HideSplashScreen()
	{
		// The counter rises before the check; with 3 screens, the hide after index 2 sets it to 3
		// and goes to the main menu.
		m_Counter++;
		if(m_Counter == m_SplashScreens.Length)
		{
			GotoMainMenu();
		}
		else
		{
			m_CurrentSplashScreen.FadeOut(m_FadeOutTime);

			// Stays true from this fade-out until the next ShowSplashScreen resets it.
			m_IsFadingOut = true;

			Invoke("ShowSplashScreen", m_FadeOutTime + m_BlackTime);
		}
	}

	private void GotoMainMenu()
	{
        // Stops the last screen's sound before the scene changes.
        m_CurrentSplashScreen.StopSound();

        if (BuildConfig.SURVEY)
        {
            LoadingMenu.LoadScene("mainMenu", string.Empty);
        }
        else
        {
            LoadingMenu.LoadScene("mainMenu", string.Empty);
        }
    }

	private void OnMouseUpAsButton()
    {
		if(m_IsWaitingForOBB || m_DownloadFailed)
		{
			return;
		}
	
		// During a fade-out, a click hides the current screen at once and shows the next one.
		// Otherwise, it snaps the current screen visible and advances at once. In both cases the
		// pending Invoke is cancelled so the step does not run twice.
		if(m_IsFadingOut)
		{
			m_CurrentSplashScreen.CancelFadeAndHide();
			CancelInvoke("ShowSplashScreen");
			ShowSplashScreen();
		}
		else
		{
			m_CurrentSplashScreen.CancelFadeAndShow();
			CancelInvoke("HideSplashScreen");
			HideSplashScreen();
		}
    }

    private void Update()
    {
        //Back button - quit game.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape quits at any point in the sequence.
            Application.Quit();
        }
    }    
}
