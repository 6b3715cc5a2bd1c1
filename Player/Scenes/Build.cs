// The small parts the scene builders are made of: objects, texts, buttons and colliders where
// clicks land, placeholder art by path, and serialized fields filled as a scene fills them.
using TMPro;
using UnityEngine;

namespace Player
{
	static class Build
	{
		// Half the height of the view in world units: the menus are laid out for 768 pixels.
		public const float ViewHalfHeight = 384f;

		/// <summary>An object at a local position under the parent, or a root when the parent is null.</summary>
		public static GameObject Object(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static TextMeshPro Text(string name, GameObject parent, float x = 0f, float y = 0f, string text = "")
		{
			TextMeshPro label = Object(name, parent, x, y).AddComponent<TextMeshPro>();
			label.text = text;
			return label;
		}

		/// <summary>A button: a "label" text, a box collider, and the behaviour that takes the clicks. It
		/// stands a unit in front of its parent, so a click lands on it rather than on the parent.</summary>
		public static T Button<T>(string name, GameObject parent, float x, float y, float width = 200f, float height = 60f) where T : GuiBehavior
		{
			GameObject go = Object(name, parent, x, y, -1f);
			Text("label", go);
			Box(go, width, height);
			return go.AddComponent<T>();
		}

		public static GuiBehavior Button(string name, GameObject parent, float x, float y, float width = 200f, float height = 60f)
		{
			return Button<GuiBehavior>(name, parent, x, y, width, height);
		}

		/// <summary>A button whose collider is a polygon: ConfirmMenu and MessageMenu switch only those.</summary>
		public static GuiBehavior PolygonButton(string name, GameObject parent, float x, float y, float width = 200f, float height = 60f)
		{
			GameObject go = Object(name, parent, x, y, -1f);
			Text("label", go);
			float w = width * 0.5f, h = height * 0.5f;
			go.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) };
			return go.AddComponent<GuiBehavior>();
		}

		/// <summary>A menu button that takes its text from the language sheet by key.</summary>
		public static TextButton TextButton(string name, GameObject parent, float x, float y, string key, float width = 200f, float height = 60f)
		{
			TextButton button = Button<TextButton>(name, parent, x, y, width, height);
			Set(button, "m_LocalizationKey", key);
			Set(button, "m_Label", button.GetComponentInChildren<TextMeshPro>());
			return button;
		}

		public static BoxCollider2D Box(GameObject go, float width, float height)
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			return box;
		}

		/// <summary>A sprite renderer showing the (blank) art at a path under Resources.</summary>
		public static SpriteRenderer Sprite(GameObject go, string path)
		{
			SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
			if (renderer == null) renderer = go.AddComponent<SpriteRenderer>();
			renderer.sprite = path == null ? null : Resources.Load<Sprite>(path);
			return renderer;
		}

		/// <summary>Sets a serialized field, as the scene file fills it.</summary>
		public static void Set(object target, string field, object value)
		{
			Host.SetField(target, field, value);
		}

		/// <summary>A camera, orthographic over the 768-unit-high layout; the scene's main camera (by its
		/// tag) also carries the raycaster that the sorted mouse messages to the menus go through.</summary>
		public static Camera Camera(float z = -10f, string name = "Main Camera", string tag = "MainCamera")
		{
			GameObject go = Object(name, null, 0f, 0f, z);
			go.tag = tag;
			Camera camera = go.AddComponent<Camera>();
			camera.orthographicSize = ViewHalfHeight;
			if (tag == "MainCamera") go.AddComponent<SortedRaycast>();
			return camera;
		}
	}
}
