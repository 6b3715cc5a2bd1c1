// Stand-in for the game engine: not the engine itself. A desktop has no on-screen keyboard: one
// that is opened keeps its text and active flag and shows nothing.
namespace UnityEngine
{
	public sealed class TouchScreenKeyboard
	{
		TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard(text); }

		public string text { get; set; }
		public bool active { get; set; }
	}
}
