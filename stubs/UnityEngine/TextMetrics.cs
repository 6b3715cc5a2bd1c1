// Stand-in for the game engine: not the engine itself. Nothing is drawn, so text has no glyphs to
// measure; this gives a rough size from the number of characters and lines.
using System;

namespace UnityEngine
{
	static class TextMetrics
	{
		internal static Vector2 RoughSize(string text, float fontSize)
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.TrimEnd('\r').Length);
			return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize * 1.2f);
		}
	}
}
