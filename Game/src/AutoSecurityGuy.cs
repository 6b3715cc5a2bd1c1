/*
 * Sends the guard after burglars, and in animal frenzy mode after frenzy wolves, that arrive on
 * the fields its shack watches, using one shack job for each chase. Start finds the shack through
 * the home and binds the arrival events. The arrival handler needs that shack reference.
 * m_IsSendToWork limits the guard to one target at a time. OnActionFinished clears that flag, then
 * sends the guard home or back to the watched field, and OnArrival leaves it idle there.
 */
using UnityEngine;

public class AutoSecurityGuy : Securityguard
{
    /// <summary>
    /// Copied from the shack in Start and written onto each matching target.
    /// </summary>
    private int m_CustomTime;
    private AutoShack m_AutoShack;
    /// <summary>
    /// Set when a chase starts and cleared in OnActionFinished; while true, every arrival event is
    /// ignored.
    /// </summary>
    private bool m_IsSendToWork;

    protected override void Awake()
    {
        // Set before base.Awake so the base setup already sees the security expert type.
        m_ExpertType = ExpertType.Security;
        base.Awake();
    }

    public void Start()
    {
        if(m_Home != null)
        {
            m_AutoShack = m_Home.GetComponent<AutoShack>();
            // A custom work time of 0 keeps the creature's own work time.
            m_CustomTime = m_AutoShack.m_CustomAutoWorkerWorkTime;
        }

        Singleton<EventManager>.Instance.Bind(GameEvent.BurglarArrivedOnField, this, delegate (object param) { this.OnBurglarArrivedOnField(param as CreatureOnField); });

        if (GameWorld.Instance.AnimalFrenzy)
        {
            // In animal frenzy mode wolves also go through the burglar handler, which only acts on
            // Burglar or WolfAnimalFrenzy.
            Singleton<EventManager>.Instance.Bind(GameEvent.WolfArrivedOnField, this, delegate (object param) { this.OnBurglarArrivedOnField(param as CreatureOnField); });
        }
    }

    /// <summary>
    /// The auto guard chases only what comes onto the fields its shack watches.
    /// </summary>
    public override void StartExpertWork()
    {
    }

    public void OnBurglarArrivedOnField(CreatureOnField data)
    {
        if(!m_IsSendToWork)
        {
            if(data.Creature is Burglar)
            {
                // A match is the main watched field or any field in the extra list.
                if (data.Field == m_AutoShack.m_FieldToWatch || m_AutoShack.m_FieldsToWatch.Contains(data.Field))
                {
                    Burglar burglar = data.Creature as Burglar;
                    if (m_CustomTime != 0)
                    {
                        // Sets the custom time before the escape check, so an escaping burglar can
                        // keep it.
                        burglar.ObstacleCreatureFake.m_CustomWorkTime = m_CustomTime;
                    }

                    if (burglar.CurrentAction == "escape")
                    {
                        return;
                    }

                    // The areAnyCreaturesSent check keeps a creature from getting a second worker.
                    if (m_AutoShack.State == AutoShack.AutoShackState.Active && !burglar.ObstacleCreatureFake.areAnyCreaturesSent())
                    {
                        // Using a job can drop the shack out of Active.
                        m_AutoShack.OnWorkerActionStart();
                        burglar.ObstacleCreatureFake.startAction(this);
                        burglar.ObstacleCreatureFake.SwitchChainTick(true);
                        m_IsSendToWork = true;
                    }
                }
            }

            else if(data.Creature is WolfAnimalFrenzy)
            {
                // Same steps as the burglar branch, applied to a frenzy wolf.
                if (data.Field == m_AutoShack.m_FieldToWatch || m_AutoShack.m_FieldsToWatch.Contains(data.Field))
                {
                    WolfAnimalFrenzy wolf = data.Creature as WolfAnimalFrenzy;
                    if (m_CustomTime != 0)
                    {
                        wolf.ObstacleCreatureFake.m_CustomWorkTime = m_CustomTime;
                    }

                    if (wolf.CurrentAction == "escape")
                    {
                        return;
                    }

                    if (m_AutoShack.State == AutoShack.AutoShackState.Active && !wolf.ObstacleCreatureFake.areAnyCreaturesSent())
                    {
                        m_AutoShack.OnWorkerActionStart();
                        wolf.ObstacleCreatureFake.startAction(this);
                        wolf.ObstacleCreatureFake.SwitchChainTick(true);
                        m_IsSendToWork = true;
                    }
                }
            }
        }
    }

    public override void OnActionFinished(ObjectBase obj)
    {
        // Clears the custom time that was set when the worker was sent.
        obj.m_CustomWorkTime = 0;
        m_IsSendToWork = false;
        base.OnActionFinished(obj);

        // ActionsLeft at 0 or below means the shack has no jobs left, so the guard goes home at
        // once.
        if (m_AutoShack.ActionsLeft <= 0)
        {
            onGoBackHomeEvent();
        }
        else
        {
            // Cancels a scheduled home trip so the guard stays on duty while jobs remain.
            if (IsInvoking("onGoBackHomeEvent"))
            {
                CancelInvoke("onGoBackHomeEvent");
            }

            Goto(m_AutoShack.m_FieldToWatch);
        }
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);

        // Only the main watched field makes the guard idle; arrivals elsewhere keep the state the
        // base set.
        if (target == m_AutoShack.m_FieldToWatch)
        {
            setIdle();
        }

        // Any arrival cancels a scheduled home trip.
        if (IsInvoking("onGoBackHomeEvent"))
        {
            CancelInvoke("onGoBackHomeEvent");
        }
    }
}
