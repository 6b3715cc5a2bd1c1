// Stand-in for the game engine: not the engine itself. Automatically laid-out GUI controls; nothing
// is laid out or drawn, the controls are only noted in GUI.Drawn.
namespace UnityEngine
{
	public static class GUILayout
	{
		/// <summary>A window: its contents are what the function draws, placed inside the window's rect.</summary>
		public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text)
		{
			GUI.Note("window", text);
			GUI.PushGroup(clientRect);
			try { func(id); }
			finally { GUI.PopGroup(); }
			return clientRect;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
		public static void EndScrollView() {}

		public static void Label(string text, GUIStyle style) { GUI.Note("label", text); }
	}
}
