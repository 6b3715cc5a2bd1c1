/*
 * A stand that staffs a Ghosthunter worker and, when its action finishes, raises the event that
 * arms ghost spawners.
 */
using UnityEngine;

public class Ghoststand : Creaturestand
{
    protected override void Start()
    {
        m_WorkerName = "Ghosthunter";
        m_WorkerType = HumanResourceType.Ghosthunter;
        base.Start();
    }

	protected override void OnActionFinish()
	{
        Singleton<EventManager>.Instance.Trigger(GameEvent.GhostHunterActive, this);
        base.OnActionFinish();
	}
}
