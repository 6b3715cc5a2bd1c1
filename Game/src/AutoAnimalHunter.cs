/*
 * Event-driven wolf hunter tied to an auto shack: it does not pick targets itself, but waits for
 * WolfArrivedOnField events and takes a wolf only when it lands on a field the shack watches. Each
 * job spends one shack action, and m_IsSendToWork blocks new jobs until OnActionFinished clears
 * it. After a job it walks back to the watch field and idles there, or goes home once the shack's
 * actions run out.
 */
using UnityEngine;

public class AutoAnimalHunter : Animalhunter
{
    private AutoShack m_AutoShack;
    private bool m_IsSendToWork;

    protected override void Awake()
    {
        m_ExpertType = ExpertType.Animal;
        base.Awake();
    }

    public void Start()
    {
        if (m_Home != null)
        {
            m_AutoShack = m_Home.GetComponent<AutoShack>();
        }

        Singleton<EventManager>.Instance.Bind(GameEvent.WolfArrivedOnField, this, delegate (object param) { this.OnWolfArrivedOnField(param as CreatureOnField); });
    }

    /// <summary>
    /// The auto hunter chases only the wolves that come onto the fields its shack watches.
    /// </summary>
    public override void StartExpertWork()
    {
    }

    public void OnWolfArrivedOnField(CreatureOnField data)
    {
        if (!m_IsSendToWork && data.Creature is WolfDynamic)
        {
            if (data.Field == m_AutoShack.m_FieldToWatch || m_AutoShack.m_FieldsToWatch.Contains(data.Field))
            {
                WolfDynamic wolf = data.Creature as WolfDynamic;

                if (wolf.CurrentAction == "escape")
                {
                    return;
                }

                // Only an active shack claims the wolf, and only if no creature has been sent to
                // it yet; OnWorkerActionStart then takes one action off the shack's counter.
                if (m_AutoShack.State == AutoShack.AutoShackState.Active && !wolf.ObstacleCreatureFake.areAnyCreaturesSent())
                {
                    m_AutoShack.OnWorkerActionStart();
                    wolf.ObstacleCreatureFake.startAction(this);
                    wolf.ObstacleCreatureFake.SwitchChainTick(true);
                    wolf.m_CheckedByAutoHunter = true;
                    m_IsSendToWork = true;
                }
            }
        }
    }

    public override void OnActionFinished(ObjectBase obj)
    {
        m_IsSendToWork = false;
        base.OnActionFinished(obj);


        // With the default five actions, the fifth job's start brings the counter to 0, so
        // finishing that job sends the hunter home.
        if (m_AutoShack.ActionsLeft <= 0)
        {
            onGoBackHomeEvent();
        }
        else
        {
            // A pending delayed home return is cancelled so that it does not pull the hunter away
            // from the watch field.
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

        if (target == m_AutoShack.m_FieldToWatch)
        {
            setIdle();
        }

        if (IsInvoking("onGoBackHomeEvent"))
        {
            CancelInvoke("onGoBackHomeEvent");
        }
    }
}
