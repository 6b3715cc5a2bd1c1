/*
 * Keeps this stand's TNT count and a count of TNT still on its way (m_isComming), and shows the
 * held count as a frame on the child "Counter". The counter is hidden in Awake. It is shown at
 * Start when the living frame is 1, and after each finished action. Start registers the stand with
 * GameWorld before base.Start runs. The capacity checks count held plus incoming TNT against a
 * limit of 5.
 */
using UnityEngine;

public class Demostand : Creaturestand
{

	#region Member Variables
	private int m_tntCnt;
	private int m_isComming;
	private FrameAssist m_CounterAssist;
	#endregion

	#region Behaviour Methods
	protected override void Awake()
	{
		Transform counter = transform.FindChild("Counter");
		m_CounterAssist = counter.GetComponent<FrameAssist>();

		m_tntCnt = 0;
		m_isComming = 0;
		m_CounterAssist.gameObject.SetActive(false);

		base.Awake();
	}

	protected override void Start()
	{
		GameWorld.Instance.Demostand = this;
		m_WorkerName = "DemoGuy";
		m_WorkerType = HumanResourceType.Demoguy;

		base.Start();

		if ( getLivingFrame() == 1 && !m_CounterAssist.gameObject.activeInHierarchy )
		{
			m_CounterAssist.gameObject.SetActive(true);	
		}
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();

		if ( !m_CounterAssist.gameObject.activeInHierarchy )
		{
			m_CounterAssist.gameObject.SetActive(true);	
		}
		m_CounterAssist.Frame = m_tntCnt;
	}
	#endregion

	#region Standing Methods
	public void CollectTNT( int count ,bool reverse )
	{
		// With reverse set, the count is subtracted. Only a forward, positive collection lowers
		// the incoming count. For example, with IsComming 3, CollectTNT(2, false) adds 2 held and
		// leaves 1 incoming.
		if (reverse) count = -count;

		m_tntCnt += count;
		m_CounterAssist.Frame = m_tntCnt;

		if ((reverse==false) && (count > 0)) m_isComming -= count;
	}

	/// <summary>
	/// Example: with 2 held, 2 incoming and count 2, the total is 6, which is over 5, so this
	/// returns false and shows MaxTNT when clicked. A negative count is a removal and fails without
	/// a subtitle if fewer TNT are held.
	/// </summary>
	public bool CheckStandTNTCount( int count , bool IsClicked = true)
	{
		if (m_tntCnt + count + m_isComming > 5)
		{
			if (IsClicked)
			{
				IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.MaxTNT);
			}
			return false;
		}

		if (count < 0)
		{
			count = -count;
			if (m_tntCnt < count) return false;
		}

		return true;
	}
	/// <summary>
	/// Runs the same capacity test as CheckStandTNTCount, with no subtitle and no removal check.
	/// </summary>
	public bool IsOverMaximum( int count)
	{
		return (m_tntCnt + count + m_isComming > 5 );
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
