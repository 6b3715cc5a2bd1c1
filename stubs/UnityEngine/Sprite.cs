// Stand-in for the game engine: not the engine itself. A sprite is a named rectangle of a texture;
// one world unit is one pixel, and the pivot is the centre.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		/// <summary>A blank sprite of the given size in pixels, with its own blank texture (missing art).</summary>
		internal Sprite(string name, int width, int height)
		{
			this.name = name;
			rect = new Rect(0f, 0f, width, height);
			texture = new Texture2D(width, height) { name = name };
		}

		public Rect rect { get; }
		public Texture2D texture { get; }

		// Local bounds, centred on the pivot.
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0f)); } }
	}
}
