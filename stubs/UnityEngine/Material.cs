// Stand-in for the game engine: not the engine itself. A material keeps the colour, shader values
// and keywords set on it; nothing is drawn with it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();

		internal Material(string name)
		{
			this.name = name;
		}

		// A copy, as a renderer makes of a shared material the first time it asks for its own.
		internal Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Keywords = new HashSet<string>(source.m_Keywords);
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		// An unset value reads as zero.
		public float GetFloat(string name)
		{
			float value;
			return m_Floats.TryGetValue(name, out value) ? value : 0f;
		}
		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		public Vector4 GetVector(string name)
		{
			Vector4 value;
			return m_Vectors.TryGetValue(name, out value) ? value : new Vector4(0f, 0f, 0f, 0f);
		}
		public void SetVector(string name, Vector4 vector) { m_Vectors[name] = vector; }

		public void SetColor(string name, Color color) { m_Vectors[name] = new Vector4(color.r, color.g, color.b, color.a); }

		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
	}

	public sealed class Shader : Object
	{
		Shader() {}

		/// <summary>There are no shaders to load.</summary>
		public static void WarmupAllShaders() {}
	}
}
