/*
 * Captures error and exception log messages through Unity's log callback and opens the console
 * window by itself as soon as the first one arrives. It draws nothing until one is logged, and
 * nothing at all if no camera tagged "GuiCamera" was found.
 */
using UnityEngine;
using System.Collections.Generic;

/* This class intercepts error and exception log messages and shows them in
 * an on-screen window, so that failures can be inspected where the unity
 * editor is not available.*/
public class DebugConsole : MonoBehaviour
{
    private Camera m_Camera;

    private struct Log
    {
        public string message;
        public string stack;
        public LogType logType;
    }

    private List<Log> m_logs = new List<Log>();
    /// <summary>
    /// Forced to false in Awake and set to true by HandleLog.
    /// </summary>
    private bool m_consoleVisable = true;

    private static readonly Dictionary<LogType, Color> m_logColors = new Dictionary<LogType, Color>() {
        { LogType.Log,       Color.white },
        { LogType.Error,     Color.red },
        { LogType.Exception, Color.red },
        { LogType.Warning,   Color.yellow },
        { LogType.Assert,    Color.white }
    };

    private Vector2 m_scrollPosition;

    private void Awake()
    {
        GameObject cameraObj = GameObject.FindWithTag("GuiCamera");
        if (cameraObj != null)
        {
            m_Camera = cameraObj.GetComponent<Camera>();
        }

        m_consoleVisable = false;
    }


    private void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps the handler registered only
        // while the component is enabled.
        Application.logMessageReceived += HandleLog;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    private void OnGUI()
    {
        if (m_Camera == null)
        {
            return;
        }

        if (m_consoleVisable == false)
        {
            return;
        }

        // GUI colours are saved and restored so other OnGUI code keeps its own colours.
        Color prevBackgroundColor = GUI.backgroundColor;
        Color prevColor = GUI.color;
        GUI.backgroundColor = Color.black;
        GUI.color = Color.white;
        Rect winRect = new Rect(50, 50, Screen.width - 100, Screen.height - 100);
        winRect = GUILayout.Window(12345, winRect, ConsoleWindow, "Console");
        GUI.backgroundColor = prevBackgroundColor;
        GUI.color = prevColor;
    }

    private void HandleLog(string message, string stackTrace, LogType type)
    {
        // Only errors and exceptions are stored and shown, so every line drawn uses red.
        if (type == LogType.Error || type == LogType.Exception )
        {
            m_consoleVisable = true;
            m_logs.Add(new Log()
            {
                message = message,
                stack = stackTrace,
                logType = type
            });
        }
    }

    void ConsoleWindow(int windowID)
    {
        m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

        for (int i = 0; i < m_logs.Count; i++)
        {
            var log = m_logs[i];
            GUIStyle defaultStyle = new GUIStyle(GUI.skin.button);

            // Font size follows screen height over camera size; a 720-pixel screen with
            // orthographicSize 360 gives scaling 1 and a font size of 20.
            float scaling = (Screen.height * 0.5f) / m_Camera.orthographicSize;
            defaultStyle.fontSize = (int)(20 * scaling);
            defaultStyle.fontStyle = FontStyle.Bold;

            GUI.contentColor = m_logColors[log.logType];
            GUILayout.Label("" + log.message + " Stack trace: " + log.stack, defaultStyle);

        }

        GUILayout.EndScrollView();
        GUI.contentColor = Color.white;
    }
}
