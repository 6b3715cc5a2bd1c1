// Stand-in for the tween package used with the game engine (LeanTween): starts tweens on
// GameObjects, steps them once a frame (the host calls Update after the scripts' Update) and
// cancels them.
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
	private static List<LTDescr> s_Tweens = new List<LTDescr>();

	// Moves the object's world position.
	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.Move, time);
		tween.m_To = to;
		return Add(tween);
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.MoveX, time);
		tween.m_To = new Vector3(to, 0f, 0f);
		return Add(tween);
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.MoveY, time);
		tween.m_To = new Vector3(0f, to, 0f);
		return Add(tween);
	}

	// Tweens the local scale.
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.Scale, time);
		tween.m_To = to;
		return Add(tween);
	}

	// Fades the alpha of the object's sprite, or else of the texts and renderer materials in the
	// object and its children.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.Alpha, time);
		tween.m_To = new Vector3(to, 0f, 0f);
		return Add(tween);
	}

	// Tweens the whole colour (alpha included) of the same parts as alpha.
	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.Color, time);
		tween.m_ToColor = to;
		return Add(tween);
	}

	// Removes the object's tweens without calling their completion callbacks.
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr tween in s_Tweens.ToArray())
		{
			if ((object)tween.m_GameObject == (object)gameObject)
				Remove(tween);
		}
	}

	// Cancels the tweens of the object and of all its children.
	public static void cancelAll(GameObject gameObject)
	{
		foreach (Transform part in gameObject.GetComponentsInChildren<Transform>(true))
			cancel(part.gameObject);
	}

	// True while the object has a tween, a delayed one included.
	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr tween in s_Tweens)
		{
			if ((object)tween.m_GameObject == (object)gameObject)
				return true;
		}
		return false;
	}

	// One frame: steps each tween in the order they were started; a tween whose object was
	// destroyed is dropped silently. Tweens started or cancelled by a callback take effect at once
	// (started ones step from the next frame).
	internal static void Update()
	{
		foreach (LTDescr tween in s_Tweens.ToArray())
		{
			if (tween.m_Removed)
				continue;
			if (!tween.m_GameObject)
			{
				Remove(tween);
				continue;
			}
			if (tween.Step())
			{
				Remove(tween);
				tween.Complete();
			}
		}
	}

	private static LTDescr Add(LTDescr tween)
	{
		s_Tweens.Add(tween);
		return tween;
	}

	private static void Remove(LTDescr tween)
	{
		tween.m_Removed = true;
		s_Tweens.Remove(tween);
	}
}
