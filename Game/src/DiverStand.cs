/*
 * Keeps this stand's oxygen count and a count of oxygen still on its way (m_isComming), and shows
 * the held amount as a frame on the child "Counter". The counter starts hidden. It appears at
 * Start when the living frame is 1, and after each finished action. Start registers the stand with
 * GameWorld before base.Start. Capacity checks compare held plus incoming oxygen against 5.
 */
using UnityEngine;

public class DiverStand : Creaturestand
{
	#region Member Variables
	private int m_OxygenCnt;
	private int m_isComming;
	private FrameAssist m_CounterAssist;
	#endregion

	#region Behaviour Methods
	protected override void Awake()
	{
		Transform counter = transform.FindChild("Counter");
		m_CounterAssist = counter.GetComponent<FrameAssist>();

		m_OxygenCnt = 0;
		m_isComming = 0;
		m_CounterAssist.gameObject.SetActive(false);

		base.Awake();
	}

	protected override void Start()
	{
		GameWorld.Instance.DiverStand = this;
		m_WorkerName = "Diver";
		m_WorkerType = HumanResourceType.Diver;

		base.Start();

		if (getLivingFrame() == 1)
		{
			if (!m_CounterAssist.gameObject.activeInHierarchy)
			{
				m_CounterAssist.gameObject.SetActive(true);
			}
		}
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();

		if (!m_CounterAssist.gameObject.activeInHierarchy)
		{
			m_CounterAssist.gameObject.SetActive(true);
		}
		m_CounterAssist.Frame = m_OxygenCnt;
	}
	#endregion

	#region Standing Methods
	public void CollectOxygen(int count, bool reverse)
	{
		// A reverse call subtracts the count. Only forward, positive deliveries reduce the
		// incoming count. For example, with IsComming 2, CollectOxygen(1, false) adds 1 held and
		// leaves 1 incoming.
		if (reverse) count = -count;

		m_OxygenCnt += count;
		m_CounterAssist.Frame = m_OxygenCnt;

		if ((reverse == false) && (count > 0)) m_isComming -= count;
	}

	/// <summary>
	/// Example: with 4 held, 1 incoming and count 1, the total is 6, so this returns false and
	/// shows MaxO2 if clicked. A negative count requests a removal and fails silently when fewer
	/// are held.
	/// </summary>
	public bool CheckStandOxygenCount(int count, bool IsClicked = true)
	{
		if (m_OxygenCnt + count + m_isComming > 5)
		{
			if (IsClicked)
			{
				IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.MaxO2);
			}
			return false;
		}

		if (count < 0)
		{
			count = -count;
			if (m_OxygenCnt < count) return false;
		}
		return true;
	}
	/// <summary>
	/// The same capacity test as CheckStandOxygenCount, without the subtitle or the removal check.
	/// </summary>
	public bool IsOverMaximum(int count)
	{
		return (m_OxygenCnt + count + m_isComming > 5);
	}
	#endregion

	#region Final Properties

	public int IsComming
	{
		get { return m_isComming; }
		set { m_isComming = value; }
	}

	#endregion
}
