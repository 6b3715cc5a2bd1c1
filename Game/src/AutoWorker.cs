/*
 * Worker with no resource type that walks to its van after each action, calls floatCarried on
 * arrival there and heads home. On returning home it marks its stand as having the worker back and
 * restarts the stand's spawning, so setVan and setStand must be called first.
 */
using UnityEngine;

public class AutoWorker : Worker
{
    private Van m_Van;
    private AutoWorkerStand m_Stand;

    protected override void Awake()
    {
        base.Awake();
        m_HumanResourceType = HumanResourceType.None;
    }

    public void setVan(Van van)
    {
        m_Van = van;
    }

    public void setStand(AutoWorkerStand stand)
    {
        m_Stand = stand;
    }

    public override void OnActionFinished(ObjectBase obj)
    {
        base.OnActionFinished(obj);
        Goto(m_Van);
    }

    protected override bool OnHomeReturn()
    {
        base.OnHomeReturn();
        m_Stand.IsWorkerAtHome = true;
        m_Stand.restartSpawn();
        return true;
    }

    public override void TargetReached(ObjectBase target)
    {
        if (target == m_Van)
        {
            floatCarried();
            GotoHome();
        }
        else
        {
            base.TargetReached(target);
        }
    }
}
