// Stand-in for the game engine: not the engine itself. The look of immediate-mode GUI controls: the
// styles keep what is set on them; text is measured roughly, as nothing is drawn.
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		const float DefaultFontSize = 13f;

		public GUIStyle() {}

		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState(other.normal);
			hover = new GUIStyleState(other.hover);
			onHover = new GUIStyleState(other.onHover);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			alignment = other.alignment;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
		}

		internal GUIStyle(RectOffset padding, RectOffset margin)
		{
			this.padding = padding;
			this.margin = margin;
		}

		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
		public RectOffset margin { get; set; } = new RectOffset(0, 0, 0, 0);
		public TextAnchor alignment { get; set; }
		// 0 is the default size.
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }

		float FontSize { get { return fontSize > 0 ? fontSize : DefaultFontSize; } }

		/// <summary>The height of one line of text.</summary>
		public float lineHeight { get { return (float)Math.Round(FontSize * 1.2f); } }

		/// <summary>A rough size of the content with this style's padding.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			Vector2 text = TextMetrics.RoughSize(content.text, FontSize);
			return new Vector2(text.x + padding.left + padding.right, Math.Max(text.y, lineHeight) + padding.top + padding.bottom);
		}

		/// <summary>A style named as a string: the current skin's style of that name.</summary>
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public class GUIStyleState
	{
		public GUIStyleState() {}

		internal GUIStyleState(GUIStyleState other)
		{
			textColor = other.textColor;
			background = other.background;
		}

		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIContent
	{
		public GUIContent(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
	}

	/// <summary>The styles of the standard controls.</summary>
	public sealed class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle(new RectOffset(2, 2, 1, 2), new RectOffset(4, 4, 2, 2));
		public GUIStyle button { get; set; } = new GUIStyle(new RectOffset(6, 6, 3, 3), new RectOffset(4, 4, 2, 2));
		public GUIStyle box { get; set; } = new GUIStyle(new RectOffset(4, 4, 4, 4), new RectOffset(4, 4, 4, 4));
		public GUIStyle textField { get; set; } = new GUIStyle(new RectOffset(3, 3, 3, 3), new RectOffset(4, 4, 2, 2));

		internal GUIStyle GetStyle(string styleName)
		{
			switch ((styleName ?? "").ToLowerInvariant())
			{
				case "label": return label;
				case "button": return button;
				case "box": return box;
				case "textfield": return textField;
			}
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4,
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
	}
}
