/*
 * Runs a levelled stand that keeps respawning a collectible resource object beside it. Start
 * classifies the stand by substrings of its original balance ID, sets the max level and the
 * resource subtype prefix, then applies the starting level. setLevel swaps the resource's subtype
 * per level and toggles the build and upgrade icons. restartSpawn schedules respawnResource with
 * Invoke after a random delay, scaled by water-tank and fast-stand factors, and shows a progress
 * bar; respawnResource calls makeDead on the resource and plays a sound. Creature arrivals,
 * damage, level end and the outro cancel the pending Invoke through stopRespawn, and
 * OnBonusFastStand rescales whatever time is left.
 */
using System;
using UnityEngine;
using EvneNor.Bridge;

public class Stand : LevelingObstacle
{
	/// <summary>
	/// Chosen in Start by substring match on the original balance ID; GeneralStand and SwitchStand
	/// skip building the colour-based resource prefix.
	/// </summary>
	private enum StandType {
		None,
		WoodStand,
		SeedStand,
		ToolStand,
		RockStand,
		GeneralStand,
		SwitchStand
	}
    public GameObject m_GeneratedResource; // the resource is an ObjectBase prefab
    public GameObject m_BuildIcon;
	public GameObject m_UpgradeIcon;
    public bool m_IsStatic;

    /// <summary>
    /// ObjectBase of the generated resource; Start takes it from m_GeneratedResource, and
    /// subclasses may point it at another object later.
    /// </summary>
    protected ObjectBase m_GenResObject;
    /// <summary>
    /// Optional worker, shown while a respawn is pending and hidden when it completes or is
    /// cancelled; when null, all worker visuals are skipped.
    /// </summary>
    protected GameObject m_StandWorker;
    protected bool m_Blocked;

	/// <summary>
	/// Balance entry looked up from the level object's spawn type; supplies Color for the subtype
	/// prefix and MinTime/MaxTime for the spawn delay.
	/// </summary>
	private BalanceManager.ResourceData m_GeneratedResourceData;
	/// <summary>
	/// Subtype prefix built as Color + "ResStand"; with a Color of "wood" this is "woodResStand",
	/// and level 2 then selects "woodResStandTwo".
	/// </summary>
	private string m_CurrentGeneratedResource;

    /// <summary>
    /// Start mark (seconds since level load) of the current countdown; OnBonusFastStand subtracts
    /// it from the current time to get the elapsed part of m_CurrentResSpawnTime.
    /// </summary>
    private float m_ResSpawnStartTime;
    private float m_CurrentResSpawnTime;

	protected ProgressBar m_StandProgressBar;

	private StandType m_StandType;

    /// <summary>
    /// Stores the worker and hides it at once; a null argument leaves any previously connected
    /// worker in place.
    /// </summary>
    public void ConnectStandWorker(GameObject standWorker)
    {
        if (standWorker != null)
        {
            m_StandWorker = standWorker;
			Utils.SetVisible(m_StandWorker, false);
        }
    }
    
    protected override void Start()
    {
        base.Start();

		// Both icons start hidden; the setLevel call further down decides which one to show.
		Utils.SetVisible(m_UpgradeIcon, false);
		Utils.SetVisible(m_BuildIcon, false);

		// Without a resource the stand stays unconfigured: type, max level, initial level and the
		// bonus binding are all skipped.
		if (m_GeneratedResource == null) {
			Debug.LogError("STAND ERROR: No connected resource!");
			return;
		}
      
        m_GenResObject = m_GeneratedResource.GetComponent<ObjectBase>();
        m_GenResObject.setOwnedByStand(this);

		m_GeneratedResourceData = Singleton<BalanceManager>.Instance.GetResourceById(m_LevelObject.Balance.SpawnType);

		// Matching is by substring, so the first branch whose key occurs in the ID wins. Only the
		// four single-resource stands add to the trophy stand total that setLevel compares
		// against.
		if(m_originalBalanceID.Contains("WoodStand"))
		{
			m_StandType = StandType.WoodStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.WoodStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("SeedStand"))
		{
			m_StandType = StandType.SeedStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.SeedStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("ToolStand"))
		{
			m_StandType = StandType.ToolStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.ToolStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("RockStand"))
		{
			m_StandType = StandType.RockStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.RockStandLev;
			GameWorld.Instance.TrophyStandCount++;
		}
		else if(m_originalBalanceID.Contains("GeneralStand"))
		{
			m_StandType = StandType.GeneralStand;
			m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.GeneralStandLev;
		}
		else if(m_originalBalanceID.Contains("SwitchStand"))
		{
			m_StandType = StandType.SwitchStand;
			m_maxLevel = 1;
		}
		else if(m_originalBalanceID.Contains("CashStatue"))
		{
			m_StandType = StandType.None;
			m_maxLevel = 1;
		}
		else
		{
			// Any other ID keeps StandType.None, and m_maxLevel is not assigned here.
			m_StandType = StandType.None;
		}

        // General and switch stands have no single resource colour, so no prefix is built;
        // StandGeneral overrides switchGeneratedResource and picks objects directly.
        if (m_StandType != StandType.GeneralStand && m_StandType != StandType.SwitchStand)
        { 
			m_CurrentGeneratedResource = m_GeneratedResourceData.Color + "ResStand";
        }

		// Applies the starting level taken from the frame as an init call. This runs after the
		// resource, type and prefix are set up, because setLevel uses all three.
		setLevel(m_FrameAssist.Frame, true);
		resetCreatureCounters();
        CheckGoals();

		// The bonus handler only rescales a countdown that is already pending.
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, (param) => {
			OnBonusFastStand();
		});
    }

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);

		// After a state restore, a built stand whose resource is not dead starts a countdown;
		// restartSpawn ignores the call if one is already pending.
		if (m_level > 0 && !m_GenResObject.isDead())
			restartSpawn();
	}
      
	public override void OnCreatureArrived(CreatureBase creature)
    {
		base.OnCreatureArrived(creature);
		Debug.Log(creature.name);

		// when a creature reached the stand
		// stop respawn on player arrived
        if (creature.IsPlayerCreature)
            this.stopRespawn();

		// A wolf halts the countdown only when this stand is the one it is attacking.
		if(creature is WolfDynamic && ((WolfDynamic)creature).AttackedStand == this)
		{
			this.stopRespawn();
		}
    }

	protected override void OnActionFinish()
    {
        base.OnActionFinish();

		// if level finished after action, restart spawn
        if (!m_GenResObject.isDead())
            this.restartSpawn();
    }

	/// <summary>
	/// Static stands never report dead. Others report true while still upgradeable and not under
	/// attack: level 2 of max 4 gives true, level 4 of 4 gives false.
	/// </summary>
	public override bool isDead()
	{
		if(m_IsStatic)
			return false;
		else
			return m_level < m_maxLevel && !IsAttacked;
	}

    protected override void setLevel(int level, bool init)
    {
        base.setLevel(level, init);

        // On init the resource starts on frame 1; a non-static stand above level 0 overrides this
        // with frame 0 below.
        if(init)
        {
            m_GenResObject.SetFrame(1);
        }

        if (level > 0)
        {
            // A static stand changes its resource subtype only during init, and while built it
            // shows no icons.
            if (m_IsStatic)
            {
                if (init)
                    this.switchGeneratedResource();
            }
            else
            {
                if (init)
                    m_GenResObject.SetFrame(0);

                this.switchGeneratedResource();

                // show upgrade icon
                if (m_level < m_maxLevel)
                {
                    // Moves this stand to the next level's subtype by appending level + 1 to the
                    // original ID, e.g. "WoodStand" at level 2 becomes "WoodStand3".
                    this.switchSubType(m_originalBalanceID + (level + 1).ToString(), false, false);

					Utils.SetVisible(m_UpgradeIcon, true);
                }
                else
                {
                    // hide upgrade icon
					Utils.SetVisible(m_UpgradeIcon, false);
                    m_CreaturesArrived = 0;
                    m_CreaturesSent = 0;
                }
				Utils.SetVisible(m_BuildIcon, false);
            }
        }
        else
        {
			// show "Build" icon
			Utils.SetVisible(m_BuildIcon, true);
			Utils.SetVisible(m_UpgradeIcon, false);
        }

        if (level == 4)
        {
            // Counts each setLevel call that reaches level 4 toward the trophy tally started in
            // Start.
            GameWorld.Instance.TrophyStandLevelFourCount++;
            if (GameWorld.Instance.TrophyStandCount > 0 && GameWorld.Instance.TrophyStandLevelFourCount == GameWorld.Instance.TrophyStandCount)
            {
            }
        }
    }

	/// <summary>
	/// Maps m_level 1–4 to the suffixes One–Four on the current prefix; level 0 or any value above
	/// 4 leaves the resource subtype unchanged.
	/// </summary>
	protected virtual void switchGeneratedResource()
    {
		switch(m_level)
		{
			case 1:
				m_GenResObject.switchSubType(m_CurrentGeneratedResource + "One", false, true);
				break;
			case 2:
				m_GenResObject.switchSubType(m_CurrentGeneratedResource + "Two", false, true);
				break;
			case 3:
				m_GenResObject.switchSubType(m_CurrentGeneratedResource + "Three", false, true);
				break;
			case 4:
				m_GenResObject.switchSubType(m_CurrentGeneratedResource + "Four", false, true);
				break;
		}
    }

	public virtual void restartSpawn()
    {

        if (m_level == 0)
        {
            // don't spawn resources for level 0 stand
            return;
        }

        // These guards keep a second countdown from being scheduled while one is running, so
        // repeated calls from Load, OnActionFinish and DamageMe do not stack.
        if (IsInvoking("OnActionFinish"))
        {
            // dont spawn if finish action is still running
            return;
        }

        if (IsInvoking("respawnResource"))
        {
            return;
        }

        if (m_StandWorker != null)
        {
			Utils.SetVisible(m_StandWorker, true);
        }

		if (Singleton<LevelManager>.Instance.LevelID == "a01") {
			// For booting tutorial only: fast respawn
			m_CurrentResSpawnTime = 8; //in seconds	
		} else {
			// Dividing by 1000 turns the balance range into seconds for Invoke, e.g. 4000 to 10000
			// gives 4 to 10 s.
			m_CurrentResSpawnTime = System.Convert.ToSingle(UnityEngine.Random.Range(
				m_GeneratedResourceData.MinTime, 
				m_GeneratedResourceData.MaxTime
			)) / 1000;
			// tatsächliche spawn Zeit des Stands
		}

		// With a registered tank, each countdown tries to deduct a tank action. Success multiplies
		// the delay by the slowdown factor and starts the red effect once; failure stops it.
		// m_TankSlowdown tracks the current state.
		if(m_RegisteredWaterTank != null)
		{
			if(m_RegisteredWaterTank.DeductAction())
			{
				m_CurrentResSpawnTime *= WaterTank.WATERTANK_WORK_SLOWDOWN_FACTOR;

				if(!m_TankSlowdown)
				{
					m_RedEffect.Play();
					m_TankSlowdown = true;
				}
			}
			else
			{
				if(m_TankSlowdown)
				{
					m_RedEffect.Stop();
					m_TankSlowdown = false;
				}
			}
		}

		// Runs after m_TankSlowdown is settled, so the worker's animation speed matches the
		// current slowdown or bonus.
		UpdateAnimationSpeed();

        m_ResSpawnStartTime = Time.timeSinceLevelLoad;
		// The bonus modifier scales the delay, e.g. 10 s with a modifier of 0.5 becomes 5 s.
		if (BonusMenu.FastStand) {
			m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
		}

		// A delay of zero or less gets no progress bar.
		if(m_CurrentResSpawnTime > 0)
		{
			m_StandProgressBar = ((GameObject)Instantiate (IngameMenu.Instance.m_ProgressBarPrefab)).GetComponent<ProgressBar>();
			m_StandProgressBar.ActivateProgressBar( transform.position, m_CurrentResSpawnTime, true, Singleton<SortedRaycastManager>.Instance.InteractWith(this.gameObject));
		}

		// The cost override is cleared on every countdown. When boosted, each non-zero base cost
		// gains m_BoostValue and zero entries stay zero, e.g. costs {0,3,0,2,0} with a boost of 2
		// become {0,5,0,4,0}.
		m_GenResObject.SetCustomObjectCost(null);
		// boost aktiv für sammelobjekt
		if(m_Boosted)
		{
			m_GenResObject.SetCustomObjectCost(null); 
			int[] boostedCosts = new int[5];
			for (int i = 0; i < 5; ++i)
				if (m_GenResObject.getObjectCosts()[i] == 0)
					boostedCosts[i] = 0;
				else
					boostedCosts[i] = m_GenResObject.getObjectCosts()[i] + m_BoostValue;
			m_GenResObject.SetCustomObjectCost(boostedCosts);
		}

		Singleton<EventManager>.Instance.Trigger(GameEvent.StandStartRespawn, this);
		Invoke("respawnResource", m_CurrentResSpawnTime);
    }

	/// <summary>
	/// Runs when the Invoke delay expires: hides the worker, calls makeDead on the resource and
	/// picks a respawn sound by the resource's balance ID prefix, with a generic sound for any
	/// other prefix.
	/// </summary>
	protected virtual void respawnResource()
    {
        if (m_StandWorker != null)
        {
			Utils.SetVisible(m_StandWorker, false);
        }

        // make resource visible again
        m_GenResObject.makeDead();

		if(m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("rockResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_rock", this.gameObject.transform, 1.0f);
		}
		else if(m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("seedResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_seed", this.gameObject.transform, 1.0f);
		}
		else if(m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("toolResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_tool", this.gameObject.transform, 1.0f);
		}
		else if(m_GenResObject.ObjectLevelObject.BalanceID.StartsWith("woodResStand"))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_wood", this.gameObject.transform, 1.0f);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlayFX("g_respawn_resource", this.gameObject.transform, 1.0f);
		}
    }

    /// <summary>
    /// Cancels a pending respawn and hides the worker. Any progress bar is finished even when
    /// nothing was pending, so calling this more than once does no harm.
    /// </summary>
    protected void stopRespawn()
    {
		if(IsInvoking("respawnResource"))
		{
			// wolf arrived in creature encounter radius
			// pause spawn
			CancelInvoke("respawnResource");
			if (m_StandWorker != null)
			{
				Utils.SetVisible(m_StandWorker, false);
			}
		}
		if(m_StandProgressBar != null)
		{
			m_StandProgressBar.OnFinishMove();
		}
    }
    
    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();
        
        stopRespawn();

        // Plays the worker's Happy animation at speed 1 only for a built stand on a level marked
        // HappyEnd, which overrides any slowdown speed set earlier.
        if (m_level > 0 && m_StandWorker != null && Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
        {
			Utils.SetVisible(m_StandWorker, true);
			m_StandWorker.GetComponent<Animator>().speed = 1f;
			m_StandWorker.GetComponent<Animator>().Play("Happy");
        }
    }

	/// <summary>
	/// Tank slowdown takes priority over the fast-stand bonus, and each divides the normal speed of
	/// 1 by its factor: a bonus modifier of 0.5 halves the spawn delay and doubles the animation
	/// speed to 2.
	/// </summary>
	protected virtual void UpdateAnimationSpeed()
	{
		if (m_StandWorker == null)
			return;
		Animator animator = (Animator)m_StandWorker.GetComponent<Animator>();

		if(m_TankSlowdown)
		{
			animator.speed = 1f / WaterTank.WATERTANK_ANIM_SLOWDOWN_FACTOR;
		}
		else if(BonusMenu.FastStand)
		{
			animator.speed = 1f / BonusMenu.Instance.GetModifier("fastStand");
		}
		else
		{
			animator.speed = 1f;	
		}
	}

	private void OnBonusFastStand()
	{
		// With nothing pending there is nothing to rescale; the next restartSpawn reads
		// BonusMenu.FastStand itself.
		if(IsInvoking("respawnResource")){
			CancelInvoke("respawnResource");

			UpdateAnimationSpeed();

			float now = Time.timeSinceLevelLoad;
			// Remaining time is the stored delay minus the elapsed time. It is then multiplied by
			// the modifier if the bonus is now on, or divided if it is off. Example: 10 s delay, 4
			// s elapsed and a modifier of 0.5 leave 6 s, which becomes 3 s. The result is then
			// clamped to at least 0 and at most MaxTime.
			m_CurrentResSpawnTime -= now - m_ResSpawnStartTime;
			m_ResSpawnStartTime = now;
			if (BonusMenu.FastStand) {
				m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
			} else {
				m_CurrentResSpawnTime /= BonusMenu.Instance.GetModifier("fastStand");
			}
			// benötigte zeit des Stands wird angehängt bis der bonus gesnapt wird (quasie was er an der stelle noch gespawnt hätte)

			m_CurrentResSpawnTime = Math.Min(Math.Max(0, m_CurrentResSpawnTime), m_GeneratedResourceData.MaxTime);
			if(m_StandProgressBar != null)
			{
				m_StandProgressBar.SetTime(m_CurrentResSpawnTime);
			}
			Invoke("respawnResource", m_CurrentResSpawnTime);
		}
	}

	protected override void OnOutroDialogue()
	{
		stopRespawn();
	}

	public override void DamageMe()
	{
		// Drops one level as a non-init call. A built stand with a live resource then restarts its
		// countdown so the new level's timing and costs apply; at level 0 the countdown just
		// stops. base.DamageMe runs last.
		this.setLevel(m_level-1, false);
		resetCreatureCounters();
		
	
		if(m_level > 0)
		{
			if(!m_GenResObject.isDead())
			{
				stopRespawn();
				restartSpawn();
			}
		}
		else
		{
			stopRespawn();
		}

		base.DamageMe();
	}

	public override bool IsDamageable()
	{
		// Damage is allowed only while the level is above m_DegradeLimit: with a limit of 1, a
		// level-3 stand can drop to 1 but no lower.
		return m_level > m_DegradeLimit;
	}
    
    public override void RegisterWaterTank(WaterTank tank)
    {
        base.RegisterWaterTank(tank);
		// The tank's effect is created at the worker's transform and its start size is halved.
		m_RedEffect = tank.CreateEffect(m_StandWorker.transform);
		m_RedEffect.startSize *= 0.5f;
    }

	public override void OnSortedMouseEnter()
	{
		// The progress bar shows only while the pointer is over the stand, and OnSortedMouseExit
		// hides it again.
		if(m_StandProgressBar != null)
		{
			m_StandProgressBar.Show();
		}
		base.OnSortedMouseEnter();
	}

	public override void OnSortedMouseExit()
	{
		if(m_StandProgressBar != null)
		{
			m_StandProgressBar.Hide();
		}
		base.OnSortedMouseExit();
	}
}
