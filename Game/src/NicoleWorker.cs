/*
 * Animates the worker figure on a boat or helicopter and tracks how long it rests. Awake registers
 * it with a parent NicoleBoat or Heli. Show and SetIdle begin a rest span, and Hide adds the
 * elapsed span to TotalRestTime, which NicoleBoat checks when the level ends.
 */
using UnityEngine;

public class NicoleWorker : MonoBehaviour
{
	public string m_Direction;
	
	private Animator m_Animator;
	private float m_Speed;
	private bool m_Unpacking;
	public float TotalRestTime
	{
		get
		{
			return m_TotalRestTime;
		}
	}
	
	private float m_StartRestTime;
	private float m_TotalRestTime;
	
	protected void Awake()
	{
		m_Speed = 1;
		m_Animator = GetComponent<Animator>();
		
		NicoleBoat boat = null;
		boat = transform.parent.GetComponent<NicoleBoat>();
		if (boat != null)
		{
			boat.ConnectNicoleDummy(this);
		}
		else
		{
			Heli heli = null;
			heli = transform.parent.GetComponent<Heli>();
			if (heli != null)
			{
				heli.ConnectNicoleDummy(this);
			}
		}
	}

	protected void Start()
	{
		m_TotalRestTime = 0.0f;

		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, (p) => { OnBonusFastStand(); });
		
		string direction = m_Direction.ToLower().Trim();
		float dir = 0.0f;

        Animator anim = GetComponent<Animator>();
		// Facing strings map to the Animator's dir value: sw 0, nw 1, ne 2, se 3; anything else
		// stays 0.
		switch (direction)
		{
		case "sw":
			dir = 0;
			break;
		case "se":
			dir = 3;
			break;
		case "nw":
			dir = 1;
			break;
		case "ne":
			dir = 2;
			break;
		}
		
        anim.SetFloat("dir", dir);
	}
	
	public void UnpackResource()
	{
		m_Animator.speed = m_Speed;
		GetComponent<Animator>().Play("Unpack");
		
		m_Unpacking = true;
	}
	
	public void SetIdle()
	{
		m_StartRestTime = Time.time;
		m_Animator.speed = 1;
		GetComponent<Animator>().Play("Idle");
		
		m_Unpacking = false;
	}
	
	public void Hide()
	{
		// A zero start time means no rest span has begun yet, so nothing is added.
		if(m_StartRestTime != 0.0f)
		{
			m_TotalRestTime += Time.time - m_StartRestTime;
		}
		GetComponent<Renderer>().enabled = false;
	}
	
	public void Show()
	{
		m_StartRestTime = Time.time;
		GetComponent<Renderer>().enabled = true;
	}
	
	private void OnBonusFastStand()
	{
		if(BonusMenu.FastStand)
		{
			// Animation speed is the inverse of the modifier, so a modifier of 0.5 plays Unpack
			// twice as fast, matching NicoleBoat's shortened timer; it takes effect immediately
			// only during an unpack.
			m_Speed = 1f / BonusMenu.Instance.GetModifier("fastStand");
		}
		else
		{
			m_Speed = 1f;
		}
		
		if(m_Unpacking && m_Animator != null)
		{
			m_Animator.speed = m_Speed;
		}
	}
}
