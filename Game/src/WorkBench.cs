using UnityEngine;
using System;

/// <summary>
/// Workbench - special type of leveling obstacle.
/// can be build and upgrade as a normal leveling object 
/// then, if gained to max level, and is not damaged, can be switched to "working" state by double click
/// working workbench can give more resources off course, than work bech which isnt in working state
/// so, after activating time and gaining resources depends on current workbench mode, gained from two normal states
/// After damage, object lost it workExtraDepended mode and respawn in "halp-dead" mode
/// </summary>
public class WorkBench : LevelingObstacle
{
	// icon of hit bar which appears/disappears after each switch
	public GameObject m_BuildIcon;
	
	// one of two values below will be used for update gain obstacle cost
	// if one of them is 0, second one is used
	// the another one is gained from limit number in balance.xml 
	public int m_GainValue;
	public int m_WorkTime;
	
	// bool value defines if obstacle is in working mode or not
	private bool m_isWorkBench;
	// gain values are define them as an array of progresive resources gained
	private int[] m_GainValues;

	/// <summary>
	/// Overridden Start method from LevelingObstacle
	/// initialization and switching to working mode if its needed
	/// </summary>
	protected override void Start ()
	{
		// fake action wa skipped, but progressbar and all other must dissappear here
		base.Start ();
		// save initial balanceid to return curren object to its basic state
		m_originalBalanceID = m_LevelObject.BalanceID;
		// defailt is not working state
		
		m_isWorkBench = false;
		Utils.SetVisible(m_BuildIcon, true);
		
		// if we saved state as working, call switchToWorkbench method to init it
		if(m_FrameAssist.Frame == 1)
		{
			switchToWorkBench();
		}
	}
	
	
	/// <summary>
	/// save current state of object as bool {isWorkBench} and call base method to save other variables
	/// </summary>
	/// <param name='ctx'>
	/// state context - pairs containgin value and id
	/// </param>
	public override void Save (StateContext ctx)
	{
		// Saved before base.Save so the flag sits in the same context.
		ctx["isWorkBench"] = m_isWorkBench;
		base.Save(ctx);
	}
	
	
	/// <summary>
	/// load currnt state of baked object
	/// </summary>
	/// <param name='ctx'>
	/// Context.
	/// </param>
	public override void Load (StateContext ctx)
	{
		// load general variables (bool isWorkBench is included too)
		base.Load (ctx);
		
		// if value was saved "true", switch leving object to workbench mode by calling "switchToWorkbench method"
		if(Convert.ToBoolean(ctx["isWorkBench"]))
		{
			switchToWorkBench();
		}
	}
	
	
	/// <summary>
	/// switch static balance object to work bench mode - switch assets and update balance ids, sound etc
	/// every action, which is made inside WorkbenchGainObstacle class and derived are made here 
	/// </summary>
	private void switchToWorkBench()
	{
		// set bool varibale
		m_isWorkBench = true;
		
		// set new sub type from switch array by calling subclass of targetobject
		switchSubType(m_originalBalanceID+"Working", false, false);
		
		Utils.SetVisible(m_BuildIcon, false);
		
		// if gain value is defined
		if(m_GainValue != 0)
		{
			// get int array of needed resources
			m_GainValues = new int[m_ObjectCosts.Length];
			
			//gain goes for all resources (whith one type equal to 0)
			for(int i = 0; i<m_ObjectCosts.Length; i++)
			{
				// Only resources the bench costs are yielded. Each gives the same m_GainValue, and
				// the others give 0.
				if(m_ObjectCosts[i] > 0)
				{
					m_GainValues[i] = m_GainValue;
				}
				else 
				{
					m_GainValues[i] = 0;
				}
			}
			
		}
		
	}
	
	
	
	/// <summary>
	/// Determines whether this instance is dead. It has been overrided cause of living workbench States
	/// </summary>
	/// <returns>
	/// true if this instance is dead otherwise, false.
	/// </returns>
	public override bool isDead ()
	{
		// if it is good
		if(m_isWorkBench)
		{
			// A working bench counts as dead whenever it is not under attack, so it can always be
			// acted on.
			return !IsAttacked;
			
		}
		// if it is ugly
		else
		{
			return ((m_FrameAssist.Frame == 0)&&(!IsAttacked));
			
		}
	}

	
	/// <summary>
	/// Raises the action finish event. its overrided to switchTo workbench intead of ugraded
	/// </summary>
	protected override void OnActionFinish ()
	{
		if(m_CustomCosts != string.Empty)
		{
			m_CustomCosts = string.Empty;
		}
		
		base.OnActionFinish ();
		
		// The first finished action only turns the bench into a working bench. Later actions count
		// trophies.
		if(!m_isWorkBench)
		{
			switchToWorkBench();
		}
		/// second repley for this method includes saving trophy data, and reported trophy ellapse
		else
		{
            SaveData save = Singleton<SaveManager>.Instance.ProfileData;
            save.TrophyData.TrophyWorkbenchCount++;
			
            SocialManager social = Singleton<SocialManager>.Instance;
			
			// report achievement progress
            if (Singleton<SocialManager>.Instance.IsProgressive)
            {
                var trophyWorbenchState = (float)save.TrophyData.TrophyWorkbenchCount;
                var trophyWorbenchValue = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealWorkbench").TrophyForGold;
                // Progress is given as a percentage capped at 100, e.g. 25 of 500 gives 5.
                var percentCompletedWorkbench = Mathf.Clamp((trophyWorbenchState / trophyWorbenchValue) * 100, 0, 100);
				
                social.ReportAchievement("trophyRealWorkbench", (double)percentCompletedWorkbench, true);
            }
			
			switch(save.TrophyData.TrophyWorkbenchCount)
			{
			case 10:
                    save.UnlockTrophy("trophyRealWorkbench", 1);
				break;
			case 100:
					save.UnlockTrophy("trophyRealWorkbench", 2);
				break;
			case 500:
                    // Non-progressive services get one full report when the count reaches 500.
                    if (!Singleton<SocialManager>.Instance.IsProgressive)
					{
                        social.ReportAchievement("trophyRealWorkbench", 100, true);
					}
					
                    save.UnlockTrophy("trophyRealWorkbench", 3);
				break;
			}

            resetCreatureCounters();
            this.GaveResource = false;
		}
	}
	
	
	/// <summary>
	/// customly defined isDamageable method
	/// </summary>
	/// <returns>
	/// The damageable.
	/// </returns>
	public override bool IsDamageable ()
	{
		// Converts true to 1, so the bench can be damaged only in working mode and only while
		// m_DegradeLimit is 0 or less.
		if (Convert.ToInt32(m_isWorkBench) > m_DegradeLimit)
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// customly overriden method for replaing building and switching obstacle in workbench state tu normal state
	/// </summary>
	public override void DamageMe ()
	{
		m_isWorkBench = false;
		
		switchSubType(m_originalBalanceID, true, false);
		
		Utils.SetVisible(m_BuildIcon, true);
		
		base.DamageMe();
	}
	

	/// <summary>
	/// override mitgties getObjectCosts() - returns fake resource gains if workbench is in work state
	/// </summary>
	/// <returns>
	/// The object costs.
	/// </returns>
	public override int[] getObjectCosts ()
	{
		if(m_isWorkBench)
		{
			return getGainValues();
		}
		else 
		{
			return base.getObjectCosts();
		}
	}

	
	/// <summary>
	/// returns local fake costs
	/// </summary>
	/// <returns>
	/// The gain values.
	/// </returns>
	private int[] getGainValues()
	{
		if(m_GainValues != null)
		{
			return m_GainValues;		
		}
		else 
		{
			return base.getObjectCosts();
		}
	}
	
	/// <summary>
	/// Gets the action time
	/// </summary>
	/// <returns>
	/// The action time
	/// </returns>
	protected override float getWorkTime ()
	{
		if(m_WorkTime == 0)
		{
			return base.getWorkTime();			
		}
		
		return m_WorkTime;
	}
}
