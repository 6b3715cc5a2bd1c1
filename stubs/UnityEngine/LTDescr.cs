// Stand-in for the tween package used with the game engine (LeanTween): one tween, its settings
// (the chained setters) and its stepping, driven by LeanTween.Update once a frame.
using System;
using UnityEngine;

public class LTDescr
{
	internal enum Kind { Move, MoveX, MoveY, Scale, Alpha, Color }

	public LeanTweenType tweenType = LeanTweenType.linear;

	internal GameObject m_GameObject;
	internal Kind m_Kind;
	internal bool m_Removed;
	// Move, MoveX, MoveY and Scale tween a Vector3 (MoveX/MoveY use x/y), Alpha tweens x.
	internal Vector3 m_From;
	internal Vector3 m_To;
	internal Color m_FromColor;
	internal Color m_ToColor;
	private float m_Time;
	private float m_Delay;
	private float m_Passed;
	private bool m_Started;
	private bool m_Forward = true;
	private bool m_UseEstimatedTime;
	private LeanTweenType m_LoopType = LeanTweenType.once;
	private Action m_OnComplete;
	private Action<object> m_OnCompleteObject;
	private object m_OnCompleteParam;

	internal LTDescr(GameObject gameObject, Kind kind, float time)
	{
		m_GameObject = gameObject;
		m_Kind = kind;
		m_Time = time;
	}

	public LTDescr setDelay(float delay)
	{
		m_Delay = delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		tweenType = easeType;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		m_OnComplete = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete)
	{
		m_OnCompleteObject = onComplete;
		return this;
	}

	public LTDescr setOnCompleteParam(object onCompleteParam)
	{
		m_OnCompleteParam = onCompleteParam;
		return this;
	}

	// Loops for ever, there and back.
	public LTDescr setLoopPingPong()
	{
		m_LoopType = LeanTweenType.pingPong;
		return this;
	}

	// once ends the tween; clamp restarts it from the start and pingPong turns it back, for ever.
	public LTDescr setLoopType(LeanTweenType loopType)
	{
		m_LoopType = loopType;
		return this;
	}

	// Runs on unscaled time, unaffected by Time.timeScale.
	public LTDescr setUseEstimatedTime(bool useEstimatedTime)
	{
		m_UseEstimatedTime = useEstimatedTime;
		return this;
	}

	// Advances the tween by one frame; true when it has ended (final value set).
	internal bool Step()
	{
		float dt = m_UseEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (m_Delay > 0f)
		{
			m_Delay -= dt;
			if (m_Delay > 0f)
				return false;
			dt = -m_Delay;
			m_Delay = 0f;
		}
		if (!m_Started)
		{
			// The start value is taken when the delay is over, as the package does.
			Begin();
			m_Started = true;
		}

		m_Passed += dt;
		if (m_Passed < m_Time)
		{
			Apply(Ratio());
			return false;
		}
		if (m_LoopType != LeanTweenType.clamp && m_LoopType != LeanTweenType.pingPong)
		{
			Apply(1f);
			return true;
		}

		if (m_Time <= 0f)
			m_Passed = 0f;
		while (m_Passed >= m_Time && m_Time > 0f)
		{
			m_Passed -= m_Time;
			if (m_LoopType == LeanTweenType.pingPong)
				m_Forward = !m_Forward;
		}
		Apply(Ratio());
		return false;
	}

	internal void Complete()
	{
		if (m_OnComplete != null)
			m_OnComplete();
		if (m_OnCompleteObject != null)
			m_OnCompleteObject(m_OnCompleteParam);
	}

	private float Ratio()
	{
		float t = m_Time > 0f ? m_Passed / m_Time : 1f;
		if (!m_Forward)
			t = 1f - t;
		return Ease(tweenType, t);
	}

	private static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeInQuad:
				return t * t;
			case LeanTweenType.easeOutQuad:
				return -t * (t - 2f);
			case LeanTweenType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
			case LeanTweenType.easeInSine:
				return 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case LeanTweenType.easeOutSine:
				return (float)Math.Sin(t * Math.PI / 2.0);
			case LeanTweenType.easeInOutSine:
				return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
			default:
				return t;
		}
	}

	// At 1 the target value itself, exactly.
	private static float Lerp(float from, float to, float e)
	{
		return e == 1f ? to : from + (to - from) * e;
	}

	private static Vector3 Lerp(Vector3 from, Vector3 to, float e)
	{
		return new Vector3(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e), Lerp(from.z, to.z, e));
	}

	private static Color Lerp(Color from, Color to, float e)
	{
		return new Color(Lerp(from.r, to.r, e), Lerp(from.g, to.g, e), Lerp(from.b, to.b, e), Lerp(from.a, to.a, e));
	}

	private void Begin()
	{
		Transform transform = m_GameObject.transform;
		switch (m_Kind)
		{
			case Kind.Move:
				m_From = transform.position;
				break;
			case Kind.MoveX:
				m_From = new Vector3(transform.position.x, 0f, 0f);
				break;
			case Kind.MoveY:
				m_From = new Vector3(0f, transform.position.y, 0f);
				break;
			case Kind.Scale:
				m_From = transform.localScale;
				break;
			case Kind.Alpha:
				m_From = new Vector3(ReadColour(new Color(1f, 1f, 1f, m_To.x)).a, 0f, 0f);
				break;
			case Kind.Color:
				m_FromColor = ReadColour(m_ToColor);
				break;
		}
	}

	private void Apply(float e)
	{
		Transform transform = m_GameObject.transform;
		Vector3 position;
		switch (m_Kind)
		{
			case Kind.Move:
				transform.position = Lerp(m_From, m_To, e);
				break;
			case Kind.MoveX:
				position = transform.position;
				position.x = Lerp(m_From.x, m_To.x, e);
				transform.position = position;
				break;
			case Kind.MoveY:
				position = transform.position;
				position.y = Lerp(m_From.y, m_To.y, e);
				transform.position = position;
				break;
			case Kind.Scale:
				transform.localScale = Lerp(m_From, m_To, e);
				break;
			case Kind.Alpha:
				float alpha = Lerp(m_From.x, m_To.x, e);
				WriteColours(c => new Color(c.r, c.g, c.b, alpha));
				break;
			case Kind.Color:
				Color colour = Lerp(m_FromColor, m_ToColor, e);
				WriteColours(c => colour);
				break;
		}
	}

	// An object with a sprite is coloured alone, as the package does (and as the scripts' instant
	// fades, which set only the sprite, expect); any other object together with its children,
	// inactive ones too.
	private Transform[] Parts()
	{
		if (m_GameObject.GetComponent<SpriteRenderer>() != null)
			return new Transform[] { m_GameObject.transform };
		return m_GameObject.GetComponentsInChildren<Transform>(true);
	}

	// The colour of the first coloured part, the object itself before its children; fallback when
	// nothing in it has a colour.
	private Color ReadColour(Color fallback)
	{
		foreach (Transform part in Parts())
		{
			SpriteRenderer sprite = part.GetComponent<SpriteRenderer>();
			if (sprite != null)
				return sprite.color;
			TMPro.TextMeshPro text = part.GetComponent<TMPro.TextMeshPro>();
			if (text != null)
				return text.color;
			Renderer renderer = part.GetComponent<Renderer>();
			if (renderer != null)
				return renderer.material.color;
		}
		return fallback;
	}

	// Recolours each part: a sprite's colour, else a text's colour, else a renderer's material
	// colour.
	private void WriteColours(Func<Color, Color> change)
	{
		foreach (Transform part in Parts())
		{
			SpriteRenderer sprite = part.GetComponent<SpriteRenderer>();
			if (sprite != null)
			{
				sprite.color = change(sprite.color);
				continue;
			}
			TMPro.TextMeshPro text = part.GetComponent<TMPro.TextMeshPro>();
			if (text != null)
			{
				text.color = change(text.color);
				continue;
			}
			Renderer renderer = part.GetComponent<Renderer>();
			if (renderer != null)
				renderer.material.color = change(renderer.material.color);
		}
	}
}
