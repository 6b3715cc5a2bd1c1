/*
 * A storage building where carrying creatures unload through OnStorageArrival with the boost
 * settings, while other creatures get the base handling; the build icon shows only while it is
 * unbuilt.
 */
using UnityEngine;

public class Storage : LevelingObstacle
{
    public GameObject m_BuildIcon;

    protected override void Start()
    {
        base.Start();
        Utils.SetVisible(m_BuildIcon, isDead());
    }

    public override void OnCreatureArrived(CreatureBase creature)
    {
        if (creature.isCarrying())
        {
            creature.OnStorageArrival(m_Boosted, m_BoostValue);
        }
        else
        {
            base.OnCreatureArrived(creature);
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        Utils.SetVisible(m_BuildIcon, false);
    }

    public override bool IsDamageable()
    {
        return false;
    }

    public override bool isDead()
    {
        // Unbuilt means sprite frame 0 and not under attack.
        return (m_FrameAssist.Frame == 0) && !IsAttacked;
    }
}
