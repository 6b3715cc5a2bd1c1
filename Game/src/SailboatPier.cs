/*
 * A pier obstacle tied to one sailboat: on frame zero the boat is told to wait for the pier, and
 * when the pier's action finishes the boat is notified that the pier is built.
 */
using UnityEngine;
public class SailboatPier : Obstacle
{
    public NicoleBoat m_ConnectedSailBoat;
    public NicoleSing m_NicoleSing;

    protected override void Awake()
    {
        base.Awake();

        if (m_FrameAssist.Frame == 0)
        {
            m_ConnectedSailBoat.WaitForPier = true;
        }
    }

    protected override void Start()
    {
        base.Start();

        m_NicoleSing.Init(m_ConnectedSailBoat.m_SwitchTypes);
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();

        m_ConnectedSailBoat.OnPierBuild();
    }
}
