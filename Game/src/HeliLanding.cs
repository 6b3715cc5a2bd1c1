/*
 * Links a landing pad to its helicopter: frame 0 in Awake sets the helicopter waiting before its
 * Start, Start passes its resource words to m_NicoleSing, and finishing the pad calls
 * OnLandingBuild.
 */
using UnityEngine;


public class HeliLanding : Obstacle
{
    public Heli m_ConnectedHeli;
    public NicoleSing m_NicoleSing;

    protected override void Awake()
    {
        base.Awake();
        if (m_FrameAssist.Frame == 0)
        {
            m_ConnectedHeli.WaitForLanding = true;
        }
    }

    protected override void Start()
    {
        base.Start();
        m_NicoleSing.Init(m_ConnectedHeli.m_SwitchTypes);
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        m_ConnectedHeli.OnLandingBuild();
    }
}
