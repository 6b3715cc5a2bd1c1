using UnityEngine;

public class TheRockObstacleFake : Obstacle
{
	#region Private members

	private TheRock m_Rock;

	private bool m_WasBuild;
	#endregion
	
	#region Public properties

	public bool WasBuild { get{return m_WasBuild;} }
	#endregion

	#region Start - well it is the Start method

	protected override void Start()
	{
		base.Start();
		
		Utils.SetVisible( gameObject, false );

		m_WasBuild = false;

		// The parent must carry a TheRock component, since every later callback calls into it.
		m_Rock = transform.parent.GetComponent<TheRock>();
	}
	#endregion
	
	#region Overriden Obstacle interface

	protected override void OnActionFinish()
	{
		base.OnActionFinish();

		m_BlockParentField = true;

		m_Rock.onSwitchDestroyType( name );
		ParentField.IsReachable = false;
		m_WasBuild = true;
	}
	
	public override void OnCreatureArrived(CreatureBase creature)
	{
		m_Rock.Dead = false;
		m_BlockParentField = true;
		ParentField.IsReachable = false;
		base.OnCreatureArrived (creature);
		
		// The fade starts only once the last creature has arrived.
		if( haveAllCreaturesArrived() )
		{
			m_Rock.ActivateFade( name, m_CurrentActionTime );
		}
	}
	
	protected override void OnBonusFastWork()
	{
		if( IsInvoking("OnActionFinish") )
		{
			CancelInvoke("OnActionFinish");
			
			for( int j = 0; j < m_CreaturesArrived; j++ )
			{
				if( BonusMenu.FastWork )
				{
					m_CreaturesArrivedTable[j].setAnimation("General", getObjectWorkAnimation(), BonusMenu.Instance.GetModifier("fastWork"), 0, true );
				}
				else
				{
					m_CreaturesArrivedTable[j].setAnimation("General", getObjectWorkAnimation(), 1.0f, 0, true );
				}
			}
			
			float current = Time.timeSinceLevelLoad;
			// Remaining time is computed, then scaled. Example: with 10 s planned and 4 s elapsed,
			// 6 s remain; with fast work and a modifier of 0.5 that becomes 3 s, and without fast
			// work the remaining time is divided by the modifier instead.
			m_CurrentActionTime = m_CurrentActionTime - (current - m_ActionStartTime);
			m_ActionStartTime = current;
			
			if( BonusMenu.FastWork )
			{
				m_CurrentActionTime = m_CurrentActionTime * BonusMenu.Instance.GetModifier("fastWork");
			}
			else
			{
				m_CurrentActionTime = m_CurrentActionTime / BonusMenu.Instance.GetModifier("fastWork");
			}
			
			// Clamped to the range 0 to getWorkTime()/1000, so rescaling never goes past the full
			// work time.
			m_CurrentActionTime = System.Math.Min( System.Math.Max(0.0f, m_CurrentActionTime), System.Convert.ToSingle( getWorkTime() ) / 1000.0f );
			
			if( m_ProgressBar != null )
			{
				m_ProgressBar.SetTime( m_CurrentActionTime );
			}

			m_Rock.ActivateFade( name, m_CurrentActionTime );
			
			Invoke("OnActionFinish", m_CurrentActionTime );
		}
	}
	#endregion
}
