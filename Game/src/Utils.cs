using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using TMPro;

using Object = UnityEngine.Object;

/// <summary>
/// Shared helpers: reading the config sheets and their cells, fades and visibility of objects,
/// texts and fonts, effects, and small screen and layout checks.
/// </summary>
public static class Utils
{
	private const string SHEET_MARKER = "#sheet";
	private const string POLISH_LETTERS = "ąćęłńóśźżĄĆĘŁŃÓŚŹŻ";

	#region Spreadsheet

	/// <summary>
	/// Reads the text asset at resourcePath (under Resources, any extension) into sheets, rows and
	/// cells. Format: one row a line (\n or \r\n), cells separated by tabs, kept as written (empty
	/// cells included, no quoting; a line break inside a text is written as the two characters \n);
	/// a blank line is a row of one empty cell. A line starting with "#sheet" opens the next sheet
	/// (the rest of that line is a free label); rows before the first marker form the first sheet,
	/// so a marker on the first line opens it. The file's last line break ends the last row. A
	/// missing asset gives one empty sheet.
	/// </summary>
	public static List<List<List<string>>> ReadSpreadsheet(string resourcePath)
	{
		List<List<List<string>>> sheets = new List<List<List<string>>>();
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		if (asset == null)
		{
			Debug.LogError("Utils::ReadSpreadsheet ERROR: '" + resourcePath + "' not found!");
			sheets.Add(new List<List<string>>());
			return sheets;
		}

		string[] lines = asset.text.Split('\n');
		int count = lines.Length;
		if (count > 0 && lines[count - 1].TrimEnd('\r') == string.Empty) count--;

		List<List<string>> sheet = null;
		for (int i = 0; i < count; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.StartsWith(SHEET_MARKER, StringComparison.Ordinal))
			{
				sheet = new List<List<string>>();
				sheets.Add(sheet);
				continue;
			}
			if (sheet == null)
			{
				sheet = new List<List<string>>();
				sheets.Add(sheet);
			}
			sheet.Add(new List<string>(line.Split('\t')));
		}

		if (sheets.Count == 0) sheets.Add(new List<List<string>>());
		return sheets;
	}

	#endregion

	#region Conversions

	/// <summary>
	/// Integer cell, e.g. "12" or "-3"; anything else gives 0.
	/// </summary>
	public static int ToInt(string value)
	{
		return ToInt(value, 0);
	}

	public static int ToInt(this string value, int defaultValue)
	{
		int result;
		if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			return result;
		return defaultValue;
	}

	public static int ToInt(bool value)
	{
		return value ? 1 : 0;
	}

	public static uint ToUInt(string value, uint defaultValue)
	{
		uint result;
		if (value != null && uint.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			return result;
		return defaultValue;
	}

	/// <summary>
	/// Number cell with a dot as decimal separator, e.g. "0.5"; anything else gives 0.
	/// </summary>
	public static float ToFloat(string value)
	{
		float result;
		if (value != null && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			return result;
		return 0f;
	}

	/// <summary>
	/// True for "true" (any case) or a whole number other than 0, e.g. "1"; false for anything
	/// else, an empty cell included.
	/// </summary>
	public static bool ToBool(string value)
	{
		if (value == null) return false;
		string text = value.Trim();
		bool result;
		if (bool.TryParse(text, out result)) return result;
		return ToInt(text, 0) != 0;
	}

	public static bool ToBool(int value)
	{
		return value != 0;
	}

	/// <summary>
	/// Vectors are numbers separated by spaces, e.g. "10 -2.5"; missing values are 0, so an empty
	/// or unset text gives a zero vector.
	/// </summary>
	public static Vector2 ToVector2(string value)
	{
		float[] v = ToFloats(value, 2, 0f);
		return new Vector2(v[0], v[1]);
	}

	public static Vector3 ToVector3(string value)
	{
		float[] v = ToFloats(value, 3, 0f);
		return new Vector3(v[0], v[1], v[2]);
	}

	public static Vector4 ToVector4(string value)
	{
		float[] v = ToFloats(value, 4, 0f);
		return new Vector4(v[0], v[1], v[2], v[3]);
	}

	/// <summary>
	/// "r g b" or "r g b a", each 0 to 1, separated by spaces; alpha is 1 when left out.
	/// </summary>
	public static Color ToColor(string value)
	{
		float[] v = ToFloats(value, 4, 1f);
		return new Color(v[0], v[1], v[2], v[3]);
	}

	private static float[] ToFloats(string value, int count, float last)
	{
		float[] result = new float[count];
		result[count - 1] = last;
		if (value == null) return result;

		string[] parts = value.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < count && i < parts.Length; i++)
			result[i] = ToFloat(parts[i]);
		return result;
	}

	/// <summary>
	/// Whole seconds as minutes and two-digit seconds, e.g. 75.6 gives "1:15" and -5 gives "-0:05".
	/// </summary>
	public static string TimeToString(float seconds)
	{
		int total = (int)seconds;
		string sign = total < 0 ? "-" : string.Empty;
		total = Math.Abs(total);
		return sign + (total / 60).ToString(CultureInfo.InvariantCulture) + ":" + (total % 60).ToString("00", CultureInfo.InvariantCulture);
	}

	#endregion

	#region Fades and visibility

	/// <summary>
	/// Sets the alpha at once, of the object and (recursive) its children: a sprite's colour, else
	/// a text's colour, else a renderer's material colour.
	/// </summary>
	public static void SetOpacity(GameObject obj, float alpha, bool recursive = true)
	{
		foreach (GameObject target in Targets(obj, recursive))
			SetAlpha(target, alpha);
	}

	/// <summary>
	/// Fades to alpha over time, each coloured object in the range with its own tween (so
	/// LeanTween.cancel on one stops only that one); useEstimatedTime runs it on unscaled time.
	/// A time of 0 or less sets the alpha at once. Running fades are not cancelled.
	/// </summary>
	public static void LeanFadeTo(this GameObject obj, float alpha, float time, bool recursive = true, bool useEstimatedTime = true, LeanTweenType ease = LeanTweenType.linear)
	{
		foreach (GameObject target in Targets(obj, recursive))
			Fade(target, alpha, time, 0f, useEstimatedTime, ease);
	}

	/// <summary>
	/// LeanFadeTo after cancelling every tween of the objects in the range.
	/// </summary>
	public static void LeanFadeToWithCancels(GameObject obj, float alpha, float time, bool recursive, bool useEstimatedTime, LeanTweenType ease)
	{
		foreach (GameObject target in Targets(obj, recursive))
			LeanTween.cancel(target);
		LeanFadeTo(obj, alpha, time, recursive, useEstimatedTime, ease);
	}

	/// <summary>
	/// Sets each coloured object's alpha to from at once and fades it back to the alpha it had,
	/// after delay.
	/// </summary>
	public static void LeanFadeFrom(GameObject obj, float from, float time, float delay, bool recursive, bool useEstimatedTime, LeanTweenType ease = LeanTweenType.linear)
	{
		foreach (GameObject target in Targets(obj, recursive))
		{
			float to;
			if (!GetAlpha(target, out to)) continue;
			SetAlpha(target, from);
			Fade(target, to, time, delay, useEstimatedTime, ease);
		}
	}

	/// <summary>
	/// Sets the object and its children to alpha from at once, then fades them to alpha to.
	/// </summary>
	public static void FadeFromTo(GameObject obj, float from, float to, float time)
	{
		SetOpacity(obj, from, true);
		LeanFadeTo(obj, to, time);
	}

	/// <summary>
	/// Puts the object at from and moves it back to where it was over time.
	/// </summary>
	public static void LeanMoveFrom(GameObject obj, Vector3 from, float time)
	{
		Vector3 to = obj.transform.position;
		obj.transform.position = from;
		LeanTween.move(obj, to, time);
	}

	/// <summary>
	/// Turns the renderers of the object and its active children on or off; alpha is left alone.
	/// </summary>
	public static void SetVisible(this GameObject obj, bool visible)
	{
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
			renderer.enabled = visible;
	}

	/// <summary>
	/// As SetVisible, inactive children included.
	/// </summary>
	public static void SetVisibleRecursively(this GameObject obj, bool visible)
	{
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
			renderer.enabled = visible;
	}

	/// <summary>
	/// Full alpha for the text.
	/// </summary>
	public static void Show(TextMeshPro text)
	{
		Color color = text.color;
		color.a = 1f;
		text.color = color;
	}

	/// <summary>
	/// Zero alpha for the text, so a later fade brings it back.
	/// </summary>
	public static void Hide(TextMeshPro text)
	{
		Color color = text.color;
		color.a = 0f;
		text.color = color;
	}

	private static List<GameObject> Targets(GameObject obj, bool recursive)
	{
		List<GameObject> targets = new List<GameObject>();
		if (!recursive)
		{
			targets.Add(obj);
			return targets;
		}
		foreach (Transform part in obj.GetComponentsInChildren<Transform>(true))
			targets.Add(part.gameObject);
		return targets;
	}

	private static void Fade(GameObject target, float alpha, float time, float delay, bool useEstimatedTime, LeanTweenType ease)
	{
		float current;
		// Objects without a colour of their own are left to the fades of their parts.
		if (!GetAlpha(target, out current)) return;

		if (time <= 0f && delay <= 0f)
		{
			SetAlpha(target, alpha);
			return;
		}
		LeanTween.alpha(target, alpha, time).setDelay(delay).setEase(ease).setUseEstimatedTime(useEstimatedTime);
	}

	private static bool GetAlpha(GameObject target, out float alpha)
	{
		alpha = 0f;
		SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
		if (sprite != null)
		{
			alpha = sprite.color.a;
			return true;
		}
		TextMeshPro text = target.GetComponent<TextMeshPro>();
		if (text != null)
		{
			alpha = text.color.a;
			return true;
		}
		Renderer renderer = target.GetComponent<Renderer>();
		if (renderer != null)
		{
			alpha = renderer.material.color.a;
			return true;
		}
		return false;
	}

	private static void SetAlpha(GameObject target, float alpha)
	{
		SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
		if (sprite != null)
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
			return;
		}
		TextMeshPro text = target.GetComponent<TextMeshPro>();
		if (text != null)
		{
			Color color = text.color;
			color.a = alpha;
			text.color = color;
			return;
		}
		Renderer renderer = target.GetComponent<Renderer>();
		if (renderer != null)
		{
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
	}

	#endregion

	#region Texts and fonts

	/// <summary>
	/// The language's own font, with its material; the colour is kept.
	/// </summary>
	public static void LocalizeTMProFont(TextMeshPro text)
	{
		SetFont(text, Singleton<LangManager>.Instance.LocalTMProFont);
	}

	/// <summary>
	/// The default (EN-US) font, for Latin names inside an Asian language's texts.
	/// </summary>
	public static void SetDefaultTMProFont(TextMeshPro text)
	{
		SetFont(text, Singleton<LangManager>.Instance.DefaultTMProFont);
	}

	private static void SetFont(TextMeshPro text, TextMeshProFont font)
	{
		if (font == null) return;
		// Kept aside, as setting the font may reset the colour.
		Color color = text.color;
		text.font = font;
		text.fontSharedMaterial = font.material;
		text.color = color;
	}

	public static void SetBold(TextMeshPro text, bool bold)
	{
		text.fontStyle = bold ? FontStyles.Bold : FontStyles.Normal;
	}

	/// <summary>
	/// Sets the text, breaking lines between words where a line would be wider than maxWidth
	/// (world units, measured by the renderer's bounds).
	/// </summary>
	public static void SetText(TextMesh textMesh, string text, float maxWidth)
	{
		Renderer renderer = textMesh.GetComponent<Renderer>();
		textMesh.text = WrapText(text, maxWidth, delegate(string line)
		{
			textMesh.text = line;
			return renderer != null ? renderer.bounds.size.x : 0f;
		});
	}

	/// <summary>
	/// SetText for TextMeshPro; returns the number of lines.
	/// </summary>
	public static int SetTextCustom(TextMeshPro textMesh, string text, float maxWidth)
	{
		Renderer renderer = textMesh.GetComponent<Renderer>();
		string wrapped = WrapText(text, maxWidth, delegate(string line)
		{
			textMesh.text = line;
			textMesh.ForceMeshUpdate();
			return renderer != null ? renderer.bounds.size.x : 0f;
		});
		textMesh.text = wrapped;
		return wrapped.Split('\n').Length;
	}

	private static string WrapText(string text, float maxWidth, Func<string, float> measure)
	{
		if (string.IsNullOrEmpty(text)) return string.Empty;

		StringBuilder result = new StringBuilder();
		string[] paragraphs = text.Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0) result.Append('\n');
			string line = string.Empty;
			foreach (string word in paragraphs[p].Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && measure(candidate) > maxWidth)
				{
					result.Append(line).Append('\n');
					line = word;
				}
				else
				{
					line = candidate;
				}
			}
			result.Append(line);
		}
		return result.ToString();
	}

	/// <summary>
	/// True when the text holds a Latin or Polish letter.
	/// </summary>
	public static bool ContainsPolishOrEnglishCharacters(string text)
	{
		if (text == null) return false;
		foreach (char c in text)
		{
			if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || POLISH_LETTERS.IndexOf(c) >= 0)
				return true;
		}
		return false;
	}

	#endregion

	#region Effects and game state

	/// <summary>
	/// Restarts the effect; with destroyWhenDone its object is destroyed once it stops playing.
	/// Run as a coroutine.
	/// </summary>
	public static IEnumerator PlayEffect(ParticleSystem effect, bool destroyWhenDone = false)
	{
		effect.Stop();
		effect.Play();
		if (!destroyWhenDone) yield break;

		while (effect != null && effect.isPlaying)
			yield return null;
		if (effect != null)
			Object.Destroy(effect.gameObject);
	}

	/// <summary>
	/// True while the level's fail screen is up.
	/// </summary>
	public static bool IsGameFailed()
	{
		IngameMenu menu = IngameMenu.Instance;
		return menu != null && menu.FailScreen != null && menu.FailScreen.Visible;
	}

	/// <summary>
	/// Waits in unscaled real time, also while the game is paused. Run as a coroutine.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
			yield return null;
	}

	public static object GetPropValue(object obj, string propertyName)
	{
		return obj.GetType().GetProperty(propertyName).GetValue(obj, null);
	}

	public static bool HasProperty(object obj, string propertyName)
	{
		return obj != null && obj.GetType().GetProperty(propertyName) != null;
	}

	#endregion

	#region Screen and layout

	/// <summary>
	/// True when the point is in the upper half of the screen.
	/// </summary>
	public static bool IsInUpperScreenPosition(Transform transform)
	{
		return Camera.main.WorldToScreenPoint(transform.position).y > Screen.height * 0.5f;
	}

	/// <summary>
	/// True when an object of these bounds at the transform's position reaches past the screen's
	/// left edge.
	/// </summary>
	public static bool IsHiddenLeft(Transform transform, Bounds bounds)
	{
		float left = Camera.main.ScreenToWorldPoint(Vector3.zero).x;
		return transform.position.x - bounds.extents.x < left;
	}

	public static bool IsHiddenRight(Transform transform, Bounds bounds)
	{
		float right = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x;
		return transform.position.x + bounds.extents.x > right;
	}

	/// <summary>
	/// The text's size on screen; world units are pixels here.
	/// </summary>
	public static Vector2 GetPixelSize(TextMeshPro text)
	{
		return text.GetComponent<Renderer>().bounds.size;
	}

	/// <summary>
	/// Rounds a centre coordinate so that the object's edges fall on whole pixels, e.g. 10.2 with
	/// size 31 gives 10.5 and with size 30 gives 10.
	/// </summary>
	public static float RoundPositionForBilinearFix(float position, float size)
	{
		float half = size * 0.5f;
		return Mathf.Floor(position - half + 0.5f) + half;
	}

	/// <summary>
	/// RoundPositionForBilinearFix on the object's position, by its renderer's size.
	/// </summary>
	public static void BilinearPositionFix(GameObject obj)
	{
		Renderer renderer = obj.GetComponent<Renderer>();
		if (renderer == null) return;

		Vector3 size = renderer.bounds.size;
		Vector3 pos = obj.transform.position;
		pos.x = RoundPositionForBilinearFix(pos.x, size.x);
		pos.y = RoundPositionForBilinearFix(pos.y, size.y);
		obj.transform.position = pos;
	}

	/// <summary>
	/// Exchanges the two objects' positions.
	/// </summary>
	public static void SwapPosition(Transform first, Transform second)
	{
		Vector3 pos = first.position;
		first.position = second.position;
		second.position = pos;
	}

	#endregion
}
