/*
 * Runs a stand that parks a player worker and boosts a linked leveling obstacle while the worker
 * is there. When a player worker arrives, it is hidden, removed from the available human resources
 * and stored in m_ArrivedWorker, and ActivateBoost sets frame 1 and the linked obstacle's Boosted
 * flag. Clicks and the BonusAddOneWorker event flip between frame 0 and frame 1. The worker is
 * handed back through OnActionFinish only when the linked obstacle's CanWorkerLeavePowerUpStand
 * allows it.
 */
using UnityEngine;

public class PowerUpStand : Obstacle
{
    /// <summary>
    /// Must be assigned before the object wakes, because both Awake and Start dereference it
    /// without a null check.
    /// </summary>
    public LevelingObstacle m_ConnectedStand;

    public int m_PowerUpValue;

    private Worker m_ArrivedWorker = null;

    private ParticleSystem m_PowerPulse;

    protected override void Awake()
    {
        base.Awake();
        m_PowerPulse = GetComponentInChildren<ParticleSystem>();
        // Stopped at once so the pulse plays only while a boost is active.
        m_PowerPulse.Stop();

        // Pushed in Awake, so the linked obstacle knows its boost amount before any Start runs.
        m_ConnectedStand.BoostValue = m_PowerUpValue;
    }

    protected override void Start()
    {
        base.Start();

        // The stand shares the field of its linked obstacle instead of using its own.
        ParentField = m_ConnectedStand.ParentField;

        Singleton<EventManager>.Instance.Bind(GameEvent.BonusAddOneWorker, this, delegate(object param)
        {
            OnBonusAddOneWorker();
        });
    }

    public override bool IsDamageable()
    {
        return false;
    }

    public override void OnCreatureArrived(CreatureBase creature)
    {
        if (creature.IsPlayerCreature)
        {
            m_CreaturesArrivedTable.Add(creature);
            ++m_CreaturesArrived;

            // Chained is cleared only when the count reaches m_CreaturesNeeded exactly; extra
            // arrivals only log an error.
            if (m_CreaturesArrived == m_CreaturesNeeded)
            {
                Chained = false;
            }
            else if (m_CreaturesArrived > m_CreaturesNeeded)
            {
                Debug.LogError("ObjectBase::OnCreatureArrived ERROR: More actors arrived than needed!");
            }

            creature.setIdle();
            creature.ChangeVisibility(false);
            // The cast assumes every player creature that arrives here is a Worker; any other type
            // throws.
            m_ArrivedWorker = (Worker)creature;
            m_PowerPulse.Play();
            makeAlive();
            ActivateBoost();

            // The worker stays unavailable while parked here and is added back in OnActionFinish.
            Singleton<ResourceManager>.Instance.SubtractHumanResources(creature);
        }
    }

    protected override void OnActionFinish()
    {
        // With no parked worker there is nothing to release, so repeated calls from LetWorkerGo or
        // clicks do nothing.
        if (m_ArrivedWorker == null)
        {
            return;
        }

        base.OnActionFinish();
        m_PowerPulse.Stop();
        makeDead();
        Singleton<ResourceManager>.Instance.AddHumanResource(m_ArrivedWorker.CreatureType, m_ArrivedWorker);
        m_ArrivedWorker.ChangeVisibility(true);
        m_ArrivedWorker = null;

        // Custom costs are dropped once the worker leaves.
        m_CustomObjectCosts = null;
    }

    public override void OnSortedMouseUp()
    {
        // Level 0 on the linked obstacle blocks all interaction: it shows a subtitle and a glow
        // and then returns.
        if (m_ConnectedStand.GetLevel() == 0)
        {
            IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.NoStand, false);

            StartCoroutine(startGlowEvent());
            return;
        }
        if (m_ArrivedWorker == null)
        {
            // An empty stand falls back to the base click handling.
            base.OnSortedMouseUp();
            return;
        }

        // A bonus worker cannot be toggled by clicks while the AddOneWorker bonus is off.
        if (m_ArrivedWorker.IsBonusWorker && !BonusMenu.AddOneWorker)
        {
            return;
        }

        // Frame 0 means the boost is off and frame 1 means it is on. A click at frame 1 switches
        // the boost off, but the worker is freed only if the linked obstacle allows it.
        if (m_FrameAssist.Frame == 0)
        {
            ActivateBoost();
        }
        else if (m_FrameAssist.Frame == 1)
        {
            DeactivateBoost();

            if (m_ConnectedStand.CanWorkerLeavePowerUpStand(this))
            {
                OnActionFinish();
            }
        }
    }

    public override void OnSortedMouseEnter()
    {
        if (m_ArrivedWorker == null)
        {
            // The cost tooltip is shown only while no worker is parked; the indicator is shown
            // either way.
            IngameMenu.Instance.CostTooltip.Target = this;
        }

        IngameMenu.Instance.Indicator.Target = this;
    }

    public override void OnSortedMouseExit()
    {
        IngameMenu.Instance.CostTooltip.Target = null;

        IngameMenu.Instance.Indicator.Target = null;
    }

    public void ActivateBoost()
    {
        m_PowerPulse.Play();
        SetFrame(1);

        // Because the field is declared as LevelingObstacle, this test passes for any non-null
        // linked obstacle.
        if (m_ConnectedStand is Stand || m_ConnectedStand is LevelingObstacle)
        {
            m_ConnectedStand.Boosted = true;
        }
    }

    public void DeactivateBoost()
    {
        m_PowerPulse.Stop();
        SetFrame(0);

        if (m_ConnectedStand is Stand || m_ConnectedStand is LevelingObstacle)
        {
            m_ConnectedStand.Boosted = false;
        }
    }

    public override bool isDead()
    {
        // Reports dead unconditionally, whatever the worker state.
        return true;
    }

    public bool isStandDead()
    {
        // Returns true when the linked obstacle's level is not zero.
        return !(m_ConnectedStand.GetLevel() == 0);
    }

    public void LetWorkerGo()
    {
        if (m_ArrivedWorker != null)
        {
            OnActionFinish();
        }
    }

    public override void Load(StateContext ctx)
    {
    }

    public override void Save(StateContext ctx)
    {
    }

    public void OnBonusAddOneWorker()
    {
        // Reacts only when a parked bonus worker exists. The boost then follows the current
        // AddOneWorker flag, using the same frame-based toggle as a click.
        if (m_ArrivedWorker == null)
        {
            return;
        }

        if (!m_ArrivedWorker.IsBonusWorker)
        {
            return;
        }

        if (BonusMenu.AddOneWorker)
        {
            if (m_FrameAssist.Frame == 0)
            {
                ActivateBoost();
            }
        }
        else if (m_FrameAssist.Frame == 1)
        {
            DeactivateBoost();

            if (m_ConnectedStand.CanWorkerLeavePowerUpStand(this))
            {
                OnActionFinish();
            }
        }
    }
}
