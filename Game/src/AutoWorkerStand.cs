/*
 * Runs a stand that, once built, hires an automatic worker for a fixed number of jobs. The first
 * finished build action counts a supplier trophy and spawns the worker on the field north of the
 * stand. Each finished action then activates it: the counter is set to m_ActionsCount, the lamp
 * turns green and the base spawn cycle restarts. Each respawned resource hands the worker an
 * action priced at m_ResourcesCount and decrements the counter; at zero the lamp turns red and the
 * stand falls back to Ready. In Ready, costs come from AutoWorkerHireCost and scheduling rebuilds
 * to hire again.
 */
using UnityEngine;

public class AutoWorkerStand:StandSwitch
{
	public Object m_spawnPrefab;
	public int m_ResourcesCount;// количество ресурсов, заменяющих деньги за автомат работник
	public int m_ActionsCount = 5;// количество работ, которые сделает автомат работник
	protected string m_WorkerName = "Creature";
	protected HumanResourceType m_WorkerType;
	protected CreatureBase m_AutoWorker;
	protected HomeObject m_HomeObject;
	protected Van m_VanObject;
	private bool m_IsWorkerAtHome;
    public HomeObject Home { get { return m_HomeObject; } }
    public bool IsWorkerAtHome { get { return m_IsWorkerAtHome; } set { m_IsWorkerAtHome = value; } }
	private FrameAssist m_CounterAssist;
	private FrameAssist m_LampAssist;
	private AutoWorkerHireCost m_HireCostAssist;
	/// <summary>
	/// NotBuild lasts until a positive level is set, Ready means built but idle or out of actions,
	/// and Active means the action counter is running.
	/// </summary>
	public enum AutoShackState
	{
		NotBuild=0,
		Ready=1,
		Active=2
	}
	private AutoShackState m_State;
	/// <summary>
	/// The counter lives in the ActionsCount sprite frame. Any write of zero or less turns the lamp
	/// red and sets Ready, so with m_ActionsCount 5 the fifth decrement ends the run.
	/// </summary>
	public int ActionsLeft
	{
		get 
		{
			return m_CounterAssist.Frame;
		}
		set
		{
			m_CounterAssist.Frame = value;
            if (value <= 0)
            {
                LightRed();
				m_State = AutoShackState.Ready;
            }
		}
	}
	protected override void Awake()
	{
		m_State = AutoShackState.NotBuild;
		m_CounterAssist = transform.FindChild("ActionCounter").GetComponent<FrameAssist>();
		m_LampAssist = transform.FindChild("Lamp").GetComponent<FrameAssist>();
		m_CounterAssist.gameObject.SetActive (false);
		m_LampAssist.gameObject.SetActive (false);
		m_HireCostAssist = GetComponent<AutoWorkerHireCost>();

		// Nine (x, y) pairs per array. The loop shifts each x by 54 and turns each y into 54 minus
		// y, so the first live pair -13,2 becomes 41,52.
		m_IconLivePositions = new int[18] {-13,2, -13,-30, -13,2, 0,-27,-27,-23, -13,2, -13,-29, 2,-17, -28,-11};
		m_IconDeadPositions = new int[18] {-35,-37, -18,-12, -43,-25, -23,-41, -18,-12, -38,-15, -36,-36, -15,-34, -18,-14};

		for (int i = 0; i < m_IconDeadPositions.Length; ++i)
		{
			if ((i % 2) == 0)
			{
				m_IconDeadPositions[i] += 54;
				m_IconLivePositions[i] += 54;
			}
			else
			{
				m_IconDeadPositions[i] *= -1;
				m_IconLivePositions[i] *= -1;
				m_IconDeadPositions[i] += 54;
				m_IconLivePositions[i] += 54;
			}
		}

		// The single-icon pairs are used exactly as written and skip the shift applied above.
		m_SingleIconDeadPosition = new int[2] { 37,67 };
		m_SingleIconLivePosition = new int[2] { 41,53 };

		// restartSpawn returns early unless this is true, so the worker starts out counted as
		// home.
		IsWorkerAtHome = true;
		base.Awake();
	}

	protected override void Start ()
	{
		base.Start();
		//shack position
		m_GenResObject.transform.position = m_StandWorker.transform.position;
		m_HomeObject = GetComponent<HomeObject>();
		m_VanObject = GameObject.FindObjectOfType<Van>();
		m_HomeObject.ParentField = ParentField;
		//unit situation
        setLevel(m_FrameAssist.Frame, true);
        if (m_level > 0)
        {
            SpawnCreature(false);
        }
	}

    /// <summary>
    /// A positive level only promotes NotBuild to Ready and never demotes Active. It also shows the
    /// counter and lamp and switches to the Build subtype before the base applies the level.
    /// </summary>
    protected override void setLevel(int level, bool init)
    {
		if (level > 0)
		{
			if(m_State == AutoShackState.NotBuild)
			{
				m_State = AutoShackState.Ready;
			}
			switchToWorking();
		}

        base.setLevel(level, init);
    }

    public override void Load(StateContext ctx)
    {
        // Spawns a single worker when the saved state gains a level, before the base load raises
        // the level, so a loaded stand is never left without its worker.
        int serializedLevel = System.Convert.ToInt32(ctx["level"]);
        if (m_level < serializedLevel)
        {
            SpawnCreature(false);
        }
        base.Load(ctx);
    }

	/// <summary>
	/// A single-level stand counts as alive while its worker is Active, whatever the base reports.
	/// </summary>
	public override bool isDead ()
	{
		if(AvailableLevels == 1 && m_State == AutoShackState.Active)
		{
			return false;
		}
		return base.isDead();
	}

	#region StandSwitch
	protected override void switchGeneratedResource()
	{
		base.switchGeneratedResource();
        //объект заказаных действий неактивен до появления рабочего
        m_GeneratedResource.GetComponent<SpriteRenderer>().enabled = false;
		m_GenResObject.GetComponent<Collider2D>().enabled = false;
	}
	
	/// <summary>
	/// The worker is marked away before the base respawn, so restartSpawn refuses further spawns
	/// until it is home again.
	/// </summary>
	protected override void respawnResource ()
	{
		IsWorkerAtHome = false;
		base.respawnResource();
		//объект заказаных действий неактивен до появления рабочего
        m_GenResObject.GetComponent<SpriteRenderer>().enabled = false;
		m_GenResObject.GetComponent<Collider2D>().enabled = false;
		//полнительные ресурсы за запуск автомата рабочего
		int[] costs = m_GenResObject.getObjectCosts();
		// Each positive cost becomes m_ResourcesCount and zeros stay zero: costs {0,30,0} with
		// m_ResourcesCount 10 become {0,10,0}.
		for (int i = 0; i < costs.Length; i++) 
		{
			if(costs[i] > 0)
			{
				costs[i] = m_ResourcesCount;//money
			}
		}
		m_GenResObject.SetCustomObjectCost(costs);
		// The worker starts the priced action, and the decrement that follows may hit zero and put
		// the stand back in Ready through the ActionsLeft setter.
		m_GenResObject.startAction(m_AutoWorker,false);
		//счетчик действий
		ActionsLeft--;
	}

	//активация перед работой
	protected override void OnActionFinish ()
	{
		// Only the first build, while still NotBuild, counts the trophy and spawns the worker.
		// Every finish, including rehires, reaches ActivateAutoWorker.
		if(m_State == AutoShackState.NotBuild)
		{
			SaveData sdata = Singleton<SaveManager>.Instance.ProfileData;

			sdata.TrophyData.TrophySupplierCount++;
			SocialManager sm = Singleton<SocialManager>.Instance;

			if (Singleton<SocialManager>.Instance.IsProgressive)
			{
				float cur = (float)sdata.TrophyData.TrophySupplierCount;
				float max = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealSupplier").TrophyForGold;
				
				// Progressive platforms get a clamped percentage, for example 5 of 25 gives 20.
				// Tiers unlock only on exactly 1, 10 and 25.
				float res = Mathf.Clamp((cur / max) * 100.0f, 0.0f, 100.0f);
				
				sm.ReportAchievement("trophyRealSupplier", res);
			}
			
			switch (sdata.TrophyData.TrophySupplierCount)
			{
			case 1:
				sdata.UnlockTrophy("trophyRealSupplier", 1);
				break;
			case 10:
				sdata.UnlockTrophy("trophyRealSupplier", 2);
				break;
			case 25:
				sdata.UnlockTrophy("trophyRealSupplier", 3);

					if (!Singleton<SocialManager>.Instance.IsProgressive)
					{
                        sm.ReportAchievement("trophyRealSupplier", 100);
					}
				break;
			}

			SpawnCreature(false);
		}

		ActivateAutoWorker ();
		base.OnActionFinish();
	}

	/// <summary>
	/// The worker appears on the north neighbour field and is wired to this stand's home, the
	/// scene's van and the stand's field. It starts at home and inherits any registered water tank.
	/// </summary>
	protected virtual void SpawnCreature(bool init = false)
	{
		GameObject human = Instantiate (m_spawnPrefab, ParentField.getNeighbor (D.NORTH).transform.position,Quaternion.identity) as GameObject;
		AutoWorker worker = human.GetComponent<AutoWorker>();
		worker.setHome(m_HomeObject);
		worker.setVan(m_VanObject);
		worker.setStand(this);
		worker.ParentField = ParentField;
		m_AutoWorker = worker;
		worker.IsAtHome = true;
        if (m_RegisteredWaterTank != null)
        {
            worker.RegisterWaterTank(m_RegisteredWaterTank);
        }
		if(!init)
		{
			Singleton<ChainManager>.Instance.startNextChainedTask(worker);
		}
	}

	/// <summary>
	/// The state must be Active and the counter refilled before restartSpawn, because restartSpawn
	/// returns unless both hold. A positive counter write leaves the state alone.
	/// </summary>
	protected void ActivateAutoWorker()
	{
		LightGreen ();
		ActionsLeft = m_ActionsCount;
		m_State = AutoShackState.Active;
		Singleton<AudioManager>.Instance.PlayFX("expert_paying", transform.position, 1f);
		restartSpawn ();
	}
	
	/// <summary>
	/// The stand's own worker is hidden at once. On a happy end, an auto worker that is a Worker
	/// and still at home is shown and set happy.
	/// </summary>
	protected override void OnLevelFinished()
	{
		base.OnLevelFinished ();
		//удалить первого работника, без анимаций
		Utils.SetVisible(m_StandWorker,false);

		if(Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd && m_AutoWorker != null)
		{
			var worker = m_AutoWorker as Worker;
			if(worker != null && worker.IsAtHome)
			{
				worker.ChangeVisibility(true);
				worker.IsAtHome = false;
				worker.setHappy();
			}
		}
	}

	protected override void OnOutroDialogue()
	{
		// Only a worker out in the field is dazed for the outro.
		if (m_AutoWorker != null && m_AutoWorker.IsAtHome == false)
		{
			m_AutoWorker.Dazed = true;
		}
	}

	/// <summary>
	/// The base spawn runs only when the worker is home, the stand is Active and at least one
	/// action remains.
	/// </summary>
	public override void restartSpawn ()
	{
		if(!IsWorkerAtHome)
			return;
		if(m_State != AutoShackState.Active)
			return;
		if(ActionsLeft <= 0)
			return;
		
		base.restartSpawn ();
	}

	/// <summary>
	/// Switches the lamp off and leaves the stand ready to hire again.
	/// </summary>
	private void OnTimeoutEnd()
	{
		LightOff ();
		m_State = AutoShackState.Ready;
	}
	#endregion
	#region AutoQueue

	public void LightRed()
	{
		Singleton<AudioManager>.Instance.PlayFX("shackClose", transform.position, 1f);
		// Lamp frames used here: 0 off, 1 red, 2 green.
		m_LampAssist.Frame = 1;
	}
	
	public void LightGreen()
	{
		Singleton<AudioManager>.Instance.PlayFX("g_action_hunter01", transform.position, .75f);
		m_LampAssist.Frame = 2;
	}
	
	public void LightOff()
	{
		m_LampAssist.Frame = 0;
	}

	private void switchToWorking()
	{
		m_CounterAssist.gameObject.SetActive (true);
		m_LampAssist.gameObject.SetActive (true);

		// The subtype id is the original balance id with "Build" appended.
		switchSubType (m_originalBalanceID + "Build", false);
	}

	/// <summary>
	/// While Ready, the shown price is the hire price rather than the base cost.
	/// </summary>
	public override int[] getObjectCosts ()
	{
		if(m_State == AutoShackState.Ready)
		{
			return m_HireCostAssist.getHireValues();
		}
		return base.getObjectCosts ();
	}
	
	public override int[] getObjectSpecialCosts ()
	{
        return base.getObjectSpecialCosts();
	}

	/// <summary>
	/// In Ready, BaseScheduleAction runs before the base build; other states go straight to the
	/// base build.
	/// </summary>
	public override void BuildByChoice (int level)
	{
		if(m_State == AutoShackState.Ready)
		{
			BaseScheduleAction();
			base.BuildByChoice(level);
		}
		else
		{
			base.BuildByChoice(level);
		}
	}

	/// <summary>
	/// A single-level stand ignores scheduling while Active and otherwise builds level 1 directly.
	/// Multi-level stands open the choice menu. In both cases Ready clears m_switchCurResId to -1
	/// first.
	/// </summary>
	protected override void scheduleAction ()
	{
		if(AvailableLevels == 1)
		{
			if(m_State == AutoShackState.Active)
			{
				return;
			}
			if(m_State == AutoShackState.Ready)
			{
				m_switchCurResId = -1;
			}
			BuildByChoice(1);
			return;
		}
		if(m_State == AutoShackState.Ready)
		{
			m_switchCurResId = -1;
		}
		ChoiceMenu _menu = IngameMenu.Instance.ChoiceMenu;
		_menu.Show(this,true);
	}

	#endregion
}
