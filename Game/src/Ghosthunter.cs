/*
 * A worker that marks itself with the Ghosthunter resource type after the base setup.
 */
using UnityEngine;

public class Ghosthunter : Worker
{
    protected override void Awake()
    {
        base.Awake();
        m_HumanResourceType = HumanResourceType.Ghosthunter;
    }
}
