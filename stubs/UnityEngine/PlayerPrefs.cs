// Stand-in for the game engine: not the engine itself. Preferences kept in playerprefs.txt in the
// data folder (Application.persistentDataPath), one "type key value" a line, tab-separated and
// escaped. Read on first use; written by Save, as the engine writes them on Save and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Keeps all preferences in one dictionary, filled from the file the first time any getter,
	/// setter, HasKey or DeleteKey touches Values. Changes stay in memory until Save rewrites the
	/// whole file from that dictionary. Reload drops the dictionary so that the next access reads
	/// the file again.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.txt";

		static Dictionary<string, object> s_Values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) s_Values = Read();
				return s_Values;
			}
		}

		// A value stored as another type reads as the default.
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save()
		{
			if (s_Values == null) return;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_Values)
			{
				string type, value;
				if (pair.Value is int i) { type = "i"; value = i.ToString(CultureInfo.InvariantCulture); }
				else if (pair.Value is float f) { type = "f"; value = f.ToString("R", CultureInfo.InvariantCulture); }
				else { type = "s"; value = (string)pair.Value; }
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString(), new UTF8Encoding(false));
		}

		/// <summary>Host side: forgets what is held, so the next use reads the file again (between runs).</summary>
		internal static void Reload() { s_Values = null; }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, object> Read()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return values;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				// Lines without exactly three tab-separated fields, or with an unknown type tag or
				// a number that does not parse, are skipped.
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				int i;
				float f;
				if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
				else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
				else if (parts[0] == "s") values[key] = value;
			}
			return values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					text.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else text.Append(c);
			}
			return text.ToString();
		}
	}
}
