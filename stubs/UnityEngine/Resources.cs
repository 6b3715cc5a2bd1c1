// Stand-in for the game engine: not the engine itself. Assets by path under the game's Resources
// folder (Game/Resources, or the folder GAME_RESOURCES_PATH names): a text file comes back
// as a TextAsset; art, sound, fonts and materials are blank placeholders named after the path
// (missing art); the host can register an asset, such as a prefab, for a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;

namespace UnityEngine
{
	public static class Resources
	{
		// The file extensions the engine imports as text.
		static readonly string[] s_TextExtensions = { ".txt", ".html", ".htm", ".xml", ".bytes", ".json", ".csv", ".yaml", ".fnt" };

		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static string s_Root;

		/// <summary>Host side: what Load gives for a path before files and placeholders, e.g. a prefab.</summary>
		internal static void Register(string path, Object asset) { s_Registered[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>The asset at the path of the given type, or null when there is none.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object registered;
			if (s_Registered.TryGetValue(path, out registered) && registered && systemTypeInstance.IsInstanceOfType(registered))
				return registered;

			string key = systemTypeInstance.FullName + ":" + path;
			Object loaded;
			if (s_Loaded.TryGetValue(key, out loaded) && loaded) return loaded;

			loaded = null;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) loaded = LoadText(path);
			if (loaded == null) loaded = Placeholder(path, systemTypeInstance);
			if (loaded != null) s_Loaded[key] = loaded;
			return loaded;
		}

		/// <summary>The registered assets of the type at the path or under it; else the one asset Load gives
		/// for the path; else none.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string folder = path.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, Object> pair in s_Registered)
				if ((pair.Key == path || pair.Key.StartsWith(folder, StringComparison.Ordinal)) && pair.Value is T asset && asset)
					found.Add(asset);
			if (found.Count == 0)
			{
				T one = Load<T>(path);
				if (one != null) found.Add(one);
			}
			return found.ToArray();
		}

		/// <summary>All objects of the type, active or not: those in the scene and the registered assets.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> found = new List<T>();
			List<GameObject> objects = new List<GameObject>(Host.AllGameObjects());
			foreach (Object asset in s_Registered.Values)
				if (asset is GameObject prefab && prefab && !objects.Contains(prefab)) AddHierarchy(prefab, objects);
			foreach (GameObject go in objects)
			{
				if (go is T t) found.Add(t);
				foreach (Component c in go.GetComponents<Component>())
					if (c is T tc) found.Add(tc);
			}
			foreach (Object asset in s_Registered.Values)
				if (!(asset is GameObject) && asset is T ta && ta && !found.Contains(ta)) found.Add(ta);
			return found.ToArray();
		}

		static void AddHierarchy(GameObject go, List<GameObject> objects)
		{
			objects.Add(go);
			foreach (Transform child in go.transform) AddHierarchy(child.gameObject, objects);
		}

		/// <summary>Drops a loaded asset; the next Load of its path loads it again.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_Loaded))
				if (ReferenceEquals(pair.Value, assetToUnload)) s_Loaded.Remove(pair.Key);
		}

		/// <summary>Nothing is held that is not in use; done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true, progress = 1f };
		}

		/// <summary>Host side: forgets what was loaded and registered and where the folder is, for a fresh run.</summary>
		internal static void Reset()
		{
			s_Registered.Clear();
			s_Loaded.Clear();
			s_Root = null;
		}

		static TextAsset LoadText(string path)
		{
			string root = Root;
			if (root == null) return null;
			string file = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
			string folder = Path.GetDirectoryName(file);
			string name = Path.GetFileName(file);
			if (!Directory.Exists(folder)) return null;
			foreach (string candidate in Directory.GetFiles(folder, name + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(candidate) != name) continue;
				if (Array.IndexOf(s_TextExtensions, Path.GetExtension(candidate).ToLowerInvariant()) < 0) continue;
				return new TextAsset(name, File.ReadAllText(candidate, Encoding.UTF8));
			}
			return null;
		}

		// Art, sound, fonts and materials that are asked for are blank, named after the last part of the path.
		static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Sprite)) return new Sprite(name, 100, 100);
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(100, 100) { name = name };
			if (type == typeof(AudioClip)) return new AudioClip(name);
			if (type == typeof(Font)) return new Font(name);
			if (type == typeof(TextMeshProFont)) return new TextMeshProFont(name);
			if (type == typeof(Material)) return new Material(name);
			return null;
		}

		// GAME_RESOURCES_PATH, else the first Game/Resources found walking up from the program.
		static string Root
		{
			get
			{
				if (s_Root != null) return s_Root;
				string setting = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(setting)) return s_Root = setting;
				for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "Game", "Resources");
					if (Directory.Exists(candidate)) return s_Root = candidate;
				}
				return null;
			}
		}
	}
}
