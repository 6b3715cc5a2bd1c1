/*
 * A lever obstacle. When its action finishes, the lever sound always plays. Unless thief mode is
 * on, it also makes every gate named in its gateobj field alive and plays the gate sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch : Obstacle
{
    [SerializeField]
    private List<Obstacle> m_GateObjects;

    protected override void Awake()
    {
        base.Awake();

        var df = GetComponent<DynamicFields>();
        if (df != null && df.HasField("gateobj"))
        {
            StringToObjects(m_DynamicFields.GetValue("gateobj"));
        }
    }

    private void StringToObjects(string gates)
    {
        // Names are separated by single spaces and looked up with GameObject.Find; the list is
        // replaced, not appended to.
        m_GateObjects = new List<Obstacle>();
        var g = gates.Split(' ');
        foreach (var gate in g)
        {
            m_GateObjects.Add(GameObject.Find(gate).GetComponent<Obstacle>());
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        Singleton<AudioManager>.Instance.PlayFX(@"g_special_lever", 1.0f);
        if (GameWorld.Instance.ThiefMode == false)
        {
            OnNormalActionFinish();
        }
    }

    private void OnNormalActionFinish()
    {
        bool anyGateOpened = false;
        foreach (var showGate in m_GateObjects)
        {
            showGate.makeAlive();
            anyGateOpened = true;
        }

        // The gate sound plays only when the list holds at least one gate.
        if (anyGateOpened)
        {
            Singleton<AudioManager>.Instance.PlayFX(@"g_special_gate_open", transform, 1.0f);
        }
    }
}
