/*
 * Models a water tank whose level is counted in eighths and shown as frames 0–8 on its "Tank"
 * child. DeductAction takes one action at a time and sets the frame to the ceiling of actions left
 * over actions per eighth. Emptying the tank plays the effect, a sound and trophy checks, and
 * DoRefill adds water back. Finishing the tank's own action refills it by m_Refill and kills the
 * obstacle. Start builds the effect and registers the tank with m_ConnectTo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class WaterTank : Obstacle
{
	//------------------
	//ConfigurationStuff
	//------------------

	public Obstacle m_ConnectTo;
	public UnityEngine.Object m_EffectPrefab;

	public static readonly float WATERTANK_WORK_SLOWDOWN_FACTOR = 1.5f;
	public static readonly float WATERTANK_ANIM_SLOWDOWN_FACTOR = 1.3f;

	//------------------
	//dynamic-changes
	//------------------

	private float m_ActionsPerUnit;
	/// <summary>
	/// Remaining actions, between 0 and m_MaxActions. DeductAction clamps it, so it can reach
	/// exactly 0.
	/// </summary>
	private float m_ActionsLeft;
	private float m_MaxActions;
	private int m_Refill;
	private int m_InitWater;
	private ParticleSystem m_Effect;
	private FrameAssist m_TankAssist;

	// --------------------------------------------------------------------------
	// public methods
	// --------------------------------------------------------------------------

	public bool IsEmpty
	{
		get
		{
			if (m_ActionsLeft == 0)
			{
				return true;
			}

			return false;
		}
	}

    // --------------------------------------------------------------------------
    // overridden from component ObstacleBase
    // --------------------------------------------------------------------------

	protected override void Start()
	{
		//References
		base.Start();
		// Requires a child named "Tank" carrying a FrameAssist.
		m_TankAssist = this.transform.FindChild("Tank").GetComponent<FrameAssist>();

		//Data
		DynamicFields fields = this.GetComponent<DynamicFields>();
		// Without DynamicFields, every value stays zero, giving an empty tank at frame 0 with the
		// effect playing.
		if (fields != null)
		{
			m_InitWater = Utils.ToInt(fields.GetValue("initwater"));
			m_Refill = Utils.ToInt(fields.GetValue("refill"));
			m_MaxActions = Utils.ToFloat(fields.GetValue("maxactions"));
			// One eighth of the maximum. For example, maxactions 40 gives 5 per unit, and
			// initwater 4 then gives 20 actions.
			m_ActionsPerUnit = m_MaxActions * (1 / 8f);
			m_ActionsLeft = m_ActionsPerUnit * m_InitWater;
		}
		m_TankAssist.Frame = m_InitWater;
		CreateEffectAndConnectToObject();
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["tankFrame"] = m_TankAssist.Frame;
		ctx["refil"] = m_Refill;
		ctx["actionsLeft"] = m_ActionsLeft;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		m_TankAssist.Frame = Convert.ToInt32(ctx["tankFrame"]);
		m_Refill = Convert.ToInt32(ctx["refil"]);
		m_ActionsLeft = Convert.ToInt32(ctx["actionsLeft"]);

		// Frame 0 means empty, so the effect plays; any other frame stops it.
		if (m_TankAssist.Frame == 0)
		{
			m_Effect.Play();
		}
		else
		{
			m_Effect.Stop();
		}
	}

    // --------------------------------------------------------------------------
    // private implementation
    // --------------------------------------------------------------------------

	protected void CreateEffectAndConnectToObject()
	{
		// The effect sits at offset (-1,31) from the tank child.
		m_Effect = CreateEffect(m_TankAssist.transform, new Vector2(-1, 31));

		if (m_InitWater == 0)
		{
			m_Effect.Play();
		}
		//connect
		m_Effect.transform.parent = this.transform;
		if (m_ConnectTo != null)
		{
			m_ConnectTo.RegisterWaterTank(this);
		}
	}

    // --------------------------------------------------------------------------
    // overridden from component ObstacleBase
    // --------------------------------------------------------------------------

	protected override int getLivingFrame()
	{
		return 0;
	}

    // --------------------------------------------------------------------------
    // private API
    // --------------------------------------------------------------------------

	protected override void OnActionFinish()
	{
		// Refills before makeDead, so the water reaches any connected users.
		base.OnActionFinish();
		DoRefill(m_Refill);
		makeDead();
		m_HasWater = 0;
	}

	public void DoRefill(int refill)
	{
		//stop particle
		if (m_ActionsLeft == 0)
		{
			m_Effect.Stop();
		}

		// For example, frame 6 plus refill 4 is capped at 8.
		m_TankAssist.Frame = Mathf.Min(m_TankAssist.Frame + refill, 8);

		// For example, 5 per unit, maximum 40 and 30 left with refill 4 gives min(40, 50) = 40.
		m_ActionsLeft = Mathf.Min(m_MaxActions, m_ActionsLeft + ((m_ActionsPerUnit) * refill));
	}


	public bool DeductAction()
	{
		if (m_ActionsLeft == 0)
			return true;

		m_ActionsLeft = Mathf.Max(0f, m_ActionsLeft - 1);
		// For example, 5 per unit and 21 left gives ceil(4.2) = 5. Dropping to 20 gives frame 4.
		m_TankAssist.Frame = Mathf.CeilToInt(m_ActionsLeft / m_ActionsPerUnit);

		if (m_ActionsLeft == 0)
		{
			m_Effect.Play();
			AudioManager.Instance.PlayFX("g_watertank_empty", transform.position, 1f);

			// Emptying any tank clears the world's never-empty flag.
			GameWorld.Instance.TrophyWatertankNeverEmpty = false;
			bool anyNotEmpty = false;
			// The trophy unlocks when every tank in the scene, this one included, is empty.
			var tanks = FindObjectsOfType<WaterTank>();
			foreach (var tank in tanks)
			{
				if (!tank.IsEmpty)
				{
					anyNotEmpty = true;
					break;
				}
			}
			if (!anyNotEmpty)
			{
				SaveManager.Instance.ProfileData.UnlockTrophy("trophyRealChalNoWater", 3);
			}
		}

		return false;
	}

	public ParticleSystem CreateEffect(Transform transform, Vector2 offset = new Vector2())
	{
		//creare
		ParticleSystem effect = ((GameObject)Instantiate(m_EffectPrefab)).GetComponent<ParticleSystem>();

		//position
		effect.transform.position = new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, transform.position.z);
		effect.transform.parent = transform;
		effect.transform.localScale = new Vector3(1, 1, 1);

		if (effect.isPlaying)
		{
			effect.Stop();
		}

		return effect;
	}

    // --------------------------------------------------------------------------
    // overwritten from ObjectBase
    // --------------------------------------------------------------------------
	protected override IEnumerator startGlowEvent()
	{
		// A running glow is removed first, with a short wait, before restarting.
		if (this.IsGlowEvent)
		{
			removeGlowEvent();
			yield return new WaitForSeconds(0.01f);
		}
		IsGlowEvent = true;
		LeanTween.color(this.gameObject, (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"]).setLoopType((LeanTweenType)GLOW_PARAMS["looptype"]);
		// The Tank child has its own sprite, so it is tinted as well.
		LeanTween.color(this.m_TankAssist.gameObject, (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"]).setLoopType((LeanTweenType)GLOW_PARAMS["looptype"]);

		Invoke("removeGlowEvent", 4 * ObjectBase.GLOW_TIME);
	}

	protected override void removeGlowEvent()
	{
		base.removeGlowEvent();
		// Stops the tank tint and resets its sprite to white.
		LeanTween.cancel(this.m_TankAssist.gameObject);
		this.m_TankAssist.GetComponent<SpriteRenderer>().color = Color.white;
	}
}
