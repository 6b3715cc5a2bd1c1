using UnityEngine;

public class Animalhunter : Worker
{

	protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake so the base value is overwritten.
        m_HumanResourceType = HumanResourceType.Animalhunter;
    }
}
