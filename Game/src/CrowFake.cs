/*
 * Fake obstacle for a crow. Once linked to a mother crow's fake, it forwards Chained reads and
 * writes, areAnyCreaturesSent and mouse-up handling to the mother, so a group of crows acts as one
 * target.
 */
using UnityEngine;

public class CrowFake : ObstacleCreatureFake {

	private CrowFake m_MotherCrowFake;
	public CrowFake MotherCrowFake
	{
		get{return m_MotherCrowFake;}
		set{ m_MotherCrowFake = value;}
	}

	public override bool Chained
	{
		get
		{
			if (m_MotherCrowFake != null)
			{
				return m_MotherCrowFake.Chained;
			}

			return base.Chained;
		}
		set
		{
			if (m_MotherCrowFake != null)
			{
				m_MotherCrowFake.Chained = value;
				return;
			}

			base.Chained = value;
		}
	}

	public override bool areAnyCreaturesSent()
	{
		if (m_MotherCrowFake != null)
		{
			return m_MotherCrowFake.areAnyCreaturesSent();
		}

		return base.areAnyCreaturesSent();
	}

	public override void OnSortedMouseUp()
	{
		if (m_MotherCrowFake != null)
		{
			m_MotherCrowFake.OnSortedMouseUp();
			return;
		}

		base.OnSortedMouseUp();
	}
}
