/*
 * Runs a pump obstacle. While it is dead, it shows a build icon and passes arriving creatures to
 * the base obstacle logic. Once it is alive, arrivals restart the pump's WaterSpawner. The
 * Reserved flag is cleared on start and again whenever the spawner reports that its spawn has
 * ended.
 */
using UnityEngine;

public class Pump : Obstacle
{
    public GameObject m_BuildIcon;

    private bool m_bIsReserved;

    private WaterSpawner m_WaterSpawner;

    public bool Reserved
    {
        get { return m_bIsReserved; }
        set { m_bIsReserved = value; }
    }

    protected override void Start()
    {
        base.Start();

        Utils.SetVisible(m_BuildIcon, isDead());

        m_WaterSpawner = GetComponent<WaterSpawner>();
        WaterSpawner.OnWaterSpawnEndDelegate onWaterSpawnEndDelegate = OnWaterSpawnEnd;
        // The callback is registered here, so a WaterSpawner component must be on the same object.
        m_WaterSpawner.RegisterOnWaterSpawnEndDelegate(onWaterSpawnEndDelegate);

        Reserved = false;
    }

    public override void OnCreatureArrived(CreatureBase creature)
    {
        if (!isDead())
        {
            // The as-cast yields null for any creature that is not a Waterguy, and the next line
            // would then throw, so only Waterguys may arrive at a working pump.
            Waterguy worker = creature as Waterguy;
            worker.restartSpawn(m_WaterSpawner);
        }
        else
        {
            base.OnCreatureArrived(creature);
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        // The build icon is hidden once the base action completes.
        Utils.SetVisible(m_BuildIcon, false);
    }

    private void OnWaterSpawnEnd()
    {
        Reserved = false;
    }
}
