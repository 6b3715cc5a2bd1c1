/*
 * Draws an on-screen debug panel with level name, FPS, a water toggle, level reload and
 * navigation, resource grants, save and load, a fix-all-obstacles button and a time-scale slider.
 * Tab toggles it. Update measures the frame rate in real time, independent of the time scale, and
 * refreshes the displayed average every _fpsUpdateInterval seconds.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
    private Camera m_Camera;
    private GameObject m_Waves;

    private bool m_IsVisible;

    /// <summary>
    /// Pressing this key flips m_IsVisible in Update.
    /// </summary>
    private KeyCode m_KeyTrigger = KeyCode.Tab;
    #region FPS
    /// <summary>
    /// Length in real seconds of each window over which the FPS figure is averaged.
    /// </summary>
    public float _fpsUpdateInterval = 0.5f;

    private float _fpsAccum;
    private int _fpsDrawn;
    private float _fpsTimeLeft;
    private float _fps;
    #endregion

    private void Awake()
    {
        GameObject cameraObj = GameObject.FindWithTag("GuiCamera");
        if (cameraObj != null)
        {
            m_Camera = cameraObj.GetComponent<Camera>();
        }

        // The water toggle is only drawn when a WaterWaves object exists at startup.
        WaterWaves waterWaves = FindObjectOfType<WaterWaves>();
        if (waterWaves != null)
        {
            m_Waves = waterWaves.gameObject;
        }

        m_IsVisible = true;
    }

    private void Start()
    {
        _fpsTimeLeft = _fpsUpdateInterval;
    }

    private void OnGUI()
    {
        if (m_Camera == null || !m_IsVisible)
        {
            return;
        }

        // Every size below scales with screen height over camera size, so the panel keeps its
        // on-screen proportions.
        float scaling = (Screen.height * 0.5f) / m_Camera.orthographicSize;

        float iPosition = 70 * scaling;
        float ysize = 40 * scaling;
        float xsize = 70 * scaling;
        float ydMargin = 5 * scaling;
        GUIStyle defaultStyle = new GUIStyle(GUI.skin.button);
        defaultStyle.fontSize = (int)(17 * scaling);

        GUIStyle fpsStyle = new GUIStyle(GUI.skin.textField);
        fpsStyle.alignment = TextAnchor.MiddleCenter;
        fpsStyle.fontSize = (int)(17 * scaling);
        fpsStyle.fontStyle = FontStyle.Bold;
        // Colour bands for the FPS label: below 10 red, below 30 yellow, otherwise green.
        if( _fps < 10)
            fpsStyle.normal.textColor = Color.red;
        else if(_fps < 30)
            fpsStyle.normal.textColor = Color.yellow;
        else
            fpsStyle.normal.textColor = Color.green;

        GUI.Label(new Rect(Screen.width - 50 - scaling * 85, scaling * 65, scaling * 150, scaling * 30), "FPS: " + _fps.ToString("0.00"), fpsStyle);


        GUI.Label(new Rect(xsize * 1.1f, iPosition, xsize, ysize), Application.loadedLevelName, defaultStyle);

        ResourceManager resources = Singleton<ResourceManager>.Instance;

        if (m_Waves != null)
        {
            bool isWaterActive = GUI.Toggle(new Rect(0, iPosition, xsize, ysize), m_Waves.activeSelf, "water", defaultStyle);
            if (m_Waves.activeSelf != isWaterActive)
            {
                m_Waves.SetActive(isWaterActive);
            }
        }

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Reload\nLevel", defaultStyle))
        {
            LoadingMenu.LoadScene(Singleton<LevelManager>.Instance.LevelID, string.Empty);
        }

        // Each button moves the next one down by its height plus a margin, with a double margin
        // between groups.
        iPosition += ysize + ydMargin * 2;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Prev\nLevel", defaultStyle))
        {
            LoadingMenu.LoadScene(Singleton<LevelManager>.Instance.CurrentLevel.Prev, string.Empty);
        }

        iPosition += ysize + ydMargin;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Next\nLevel", defaultStyle))
        {
            LoadingMenu.LoadScene(Singleton<LevelManager>.Instance.CurrentLevel.Next, string.Empty);
        }

        iPosition += ysize + ydMargin * 2;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Add\nTools", defaultStyle))
        {
            // Each grant array adds 5 to one of five slots, in the order of the button labels
            // Tools, Seed, Wood, Rock and Cash.
            resources.AddResources(new int[]{5,0,0,0,0}, null);
        }

        iPosition += ysize + ydMargin;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Add\nSeed", defaultStyle))
        {
            resources.AddResources(new int[]{0,5,0,0,0}, null);
        }

        iPosition += ysize + ydMargin;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Add\nWood", defaultStyle))
        {
            resources.AddResources(new int[]{0,0,5,0,0}, null);
        }

        iPosition += ysize + ydMargin;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Add\nRock", defaultStyle))
        {
            resources.AddResources(new int[]{0,0,0,5,0}, null);
        }

        iPosition += ysize + ydMargin;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Add\nCash", defaultStyle))
        {
            resources.AddResources(new int[]{0,0,0,0,5}, null);
        }

        iPosition += ysize + ydMargin * 2;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Add\nAll Res", defaultStyle))
        {
            resources.AddResources(new int[]{5,5,5,5,5}, null);
        }

        iPosition += ysize + ydMargin * 2;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Save", defaultStyle))
        {
            Singleton<GameStateManager>.Instance.Save();
        }

        iPosition += ysize + ydMargin;

        if (GUI.Button(new Rect(0, iPosition, xsize, ysize), "Load", defaultStyle))
        {
            Singleton<GameStateManager>.Instance.LoadInternal();
        }

        if (GUI.Button(new Rect(xsize * 1.1f, iPosition, xsize, ysize), "Fix All\nBeta", defaultStyle))
        {
            Obstacle[] obstacles = FindObjectsOfType<Obstacle>();
            
            foreach (Obstacle obstacle in obstacles)
            {
                obstacle.OnFixAllButtonPressed();
            }
        }

        iPosition += ysize + ydMargin + 3;

        // Time scale tools
        iPosition = Screen.height * 0.77f;
        GUI.Box(new Rect(0, iPosition, xsize * 2.5f, ysize + ysize / 2f + ysize * 0.75f), "Timescale: " + Time.timeScale.ToString("0.00"));
        iPosition += ysize;

        // The slider value is written back to Time.timeScale on every OnGUI call, in a range of 0
        // to 10.
        Time.timeScale = GUI.HorizontalSlider(new Rect(0, iPosition, xsize * 2.5f, ysize / 2f), Time.timeScale, 0.0f, 10.0f);
        iPosition += ysize / 2f;
        if (GUI.Button(new Rect(0, iPosition, xsize, ysize * 0.75f), "Reset", defaultStyle))
        {
            Time.timeScale = 1.0f;
        }

        iPosition += ysize * 0.75f + ydMargin + 3;
    }

    private void Update()
    {
        if (Input.GetKeyDown(m_KeyTrigger))
        {
            m_IsVisible = !m_IsVisible;
        }

        #region FPS
        // Skipped when paused or on a zero-length frame, which also avoids dividing by zero.
        if (Time.timeScale > 0f && Time.deltaTime > 0f)
        {
            // Dividing by timeScale turns scaled delta time into real elapsed time; with timeScale
            // 2 and deltaTime 0.033 that is about 0.0167 seconds, or about 60 frames per second
            // added to the sum.
            _fpsTimeLeft -= Time.deltaTime / Time.timeScale;
            _fpsAccum += (Time.timeScale / Time.deltaTime);
            _fpsDrawn++;
        }
        if (_fpsTimeLeft <= 0.0)
        {
            // At the end of each interval the mean of the summed per-frame rates is shown, and the
            // counters restart.
            _fps = _fpsAccum / _fpsDrawn;
            _fpsTimeLeft = _fpsUpdateInterval;
            _fpsAccum = 0f;
            _fpsDrawn = 0;
        }
        #endregion
    }
}
