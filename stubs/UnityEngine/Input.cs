// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Tab = 9, Return = 13, Escape = 27, BackQuote = 96 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	/// <summary>The host feeds the mouse, keys and typed text for each frame; there is no touch screen.</summary>
	public static class Input
	{
		static readonly bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static string inputString { get; internal set; } = "";
		public static bool mousePresent { get { return true; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }

		public static bool GetMouseButton(int button) { return s_Held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

		public static void ResetInputAxes() { ClearFrame(); }

		internal static void SetButton(int button, bool held)
		{
			if (s_Held[button] == held) return;
			s_Held[button] = held;
			if (held) s_Down[button] = true; else s_Up[button] = true;
		}

		/// <summary>A key pressed and released within one frame.</summary>
		internal static void PressKey(KeyCode key) { s_KeysDown.Add(key); s_KeysUp.Add(key); }

		internal static void ClearFrame()
		{
			for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			inputString = "";
		}
	}
}
