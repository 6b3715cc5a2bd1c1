// Stand-in for the game engine: not the engine itself. A text mesh keeps its text; nothing is drawn.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		internal const float DefaultFontSize = 13f;

		public string text { get; set; } = "";

		internal override string HostText { get { return text; } }
	}

	public sealed class Font : Object
	{
		internal Font(string name)
		{
			this.name = name;
		}
	}
}
