// Stand-in for the game engine: not the engine itself. Renderers draw nothing; they keep what is set
// on them (enabled, material, sorting) and report their bounds in world space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		static readonly List<string> s_SortingLayers = new List<string> { "Default" };

		Material m_Material;
		int m_MaterialOwner;        // the instance id of the renderer that made m_Material its own copy
		int m_SortingLayerID;

		/// <summary>The unscaled size of what is drawn, when it is neither a sprite nor text; set by the host.</summary>
		internal Vector3 m_Size;

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }

		// Sorting layers are known by name; each name gets an id the first time it is used.
		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = value; }
		}
		public string sortingLayerName
		{
			get { return m_SortingLayerID >= 0 && m_SortingLayerID < s_SortingLayers.Count ? s_SortingLayers[m_SortingLayerID] : ""; }
			set
			{
				int id = s_SortingLayers.IndexOf(value ?? "");
				if (id < 0) { id = s_SortingLayers.Count; s_SortingLayers.Add(value); }
				m_SortingLayerID = id;
			}
		}

		/// <summary>This renderer's own material: the first use copies the shared one.</summary>
		public Material material
		{
			get
			{
				if (m_Material == null || m_MaterialOwner != GetInstanceID())
				{
					m_Material = m_Material == null ? new Material("Default-Material") : new Material(m_Material);
					m_MaterialOwner = GetInstanceID();
				}
				return m_Material;
			}
			set { m_Material = value; m_MaterialOwner = GetInstanceID(); }
		}

		public Material sharedMaterial
		{
			get
			{
				if (m_Material == null) m_Material = new Material("Default-Material");
				return m_Material;
			}
			set { m_Material = value; m_MaterialOwner = 0; }
		}

		/// <summary>An axis-aligned box at the transform's position, the drawn size scaled by lossyScale.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 size = LocalSize;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)));
			}
		}

		internal virtual Vector3 LocalSize
		{
			get
			{
				TMPro.TextMeshPro pro = GetComponent<TMPro.TextMeshPro>();
				if (pro != null) return TextMetrics.RoughSize(pro.text, TMPro.TextMeshPro.DefaultFontSize);
				TextMesh mesh = GetComponent<TextMesh>();
				if (mesh != null) return TextMetrics.RoughSize(mesh.text, TextMesh.DefaultFontSize);
				return m_Size;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Vector3 LocalSize
		{
			get { return sprite != null ? sprite.bounds.size : m_Size; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}
}
