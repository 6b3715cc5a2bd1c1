// Stand-in for the text package used with the game engine (TextMeshPro): not the package itself.
// A text label keeps what is set on it (text, colour, font, style, alignment, spacing); nothing is
// drawn, and its renderer's bounds come from a rough measure of the text.
using UnityEngine;

namespace TMPro
{
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(TextContainer))]
	public class TextMeshPro : MonoBehaviour
	{
		internal const float DefaultFontSize = 36f;

		TextMeshProFont m_Font;
		Material m_SharedMaterial;
		Material m_Material;
		int m_MaterialOwner;        // the instance id of the label that made m_Material its own copy

		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public FontStyles fontStyle { get; set; }
		public TextAlignmentOptions alignment { get; set; }
		public float lineSpacing { get; set; }

		/// <summary>Setting the font also sets its material as the shared one.</summary>
		public TextMeshProFont font
		{
			get { return m_Font; }
			set
			{
				m_Font = value;
				if (value != null) fontSharedMaterial = value.material;
			}
		}

		public Material fontSharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_Material = null; }
		}

		/// <summary>This label's own material: the first use copies the shared one.</summary>
		public Material fontMaterial
		{
			get
			{
				if (m_Material == null || m_MaterialOwner != GetInstanceID())
				{
					m_Material = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material("Default Font Material");
					m_MaterialOwner = GetInstanceID();
				}
				return m_Material;
			}
			set { m_SharedMaterial = m_Material = value; m_MaterialOwner = GetInstanceID(); }
		}

		/// <summary>The box the text is laid out in; the label makes one when it has none.</summary>
		public TextContainer textContainer
		{
			get
			{
				TextContainer container = GetComponent<TextContainer>();
				return container != null ? container : gameObject.AddComponent<TextContainer>();
			}
		}

		// The bounds follow the text at once, so there is nothing to rebuild.
		public void ForceMeshUpdate() {}

		public void Show() { color = new Color(color.r, color.g, color.b, 1f); }
		public void Hide() { color = new Color(color.r, color.g, color.b, 0f); }

		internal override string HostText { get { return text; } }
	}

	public class TextContainer : Component
	{
		public float width { get; set; } = 20f;
	}

	public class TextMeshProFont : Object
	{
		internal TextMeshProFont(string name)
		{
			this.name = name;
			material = new Material(name + " Material");
		}

		public Material material { get; set; }
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 0,
		Center = 5,
		Right = 6,
	}

	[System.Flags]
	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
		Strikethrough = 64,
	}
}
