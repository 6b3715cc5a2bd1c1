// Stand-in for the game engine: not the engine itself. The text of a file that Resources loads.
namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly string m_Text;

		internal TextAsset(string name, string text)
		{
			this.name = name;
			m_Text = text;
		}

		public string text { get { return m_Text; } }
	}
}
