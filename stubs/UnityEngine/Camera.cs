// Stand-in for the game engine: not the engine itself. An orthographic 2D camera: it converts
// between screen pixels (origin bottom-left) and world units; it draws nothing.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		// The part of the screen the camera covers, in fractions of the screen (the whole screen by default).
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float aspect { get { return PixelWidth / PixelHeight; } }

		float PixelWidth { get { return rect.width * Screen.width; } }
		float PixelHeight { get { return rect.height * Screen.height; } }

		/// <summary>The first enabled camera tagged "MainCamera", else any enabled camera; null when none.</summary>
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (!camera.enabled) continue;
					if (camera.gameObject.tag == "MainCamera") return camera;
					if (any == null) any = camera;
				}
				return any;
			}
		}

		// z of a screen point is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2f * orthographicSize / PixelHeight;
			Vector3 center = transform.position;
			return new Vector3(
				center.x + (position.x - rect.x * Screen.width - PixelWidth * 0.5f) * unitsPerPixel,
				center.y + (position.y - rect.y * Screen.height - PixelHeight * 0.5f) * unitsPerPixel,
				center.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float pixelsPerUnit = PixelHeight / (2f * orthographicSize);
			Vector3 center = transform.position;
			return new Vector3(
				rect.x * Screen.width + PixelWidth * 0.5f + (position.x - center.x) * pixelsPerUnit,
				rect.y * Screen.height + PixelHeight * 0.5f + (position.y - center.y) * pixelsPerUnit,
				position.z - center.z);
		}
	}
}
