using UnityEngine;

/// <summary>
/// This script controls the securityguardStory
/// </summary>
public class A06SecurityguardStory : Worker
{
    /// <summary>
    /// Has this security guard arrived?
    /// </summary>
    bool m_arrived;

    /// <summary>
    /// Gets a value indicating whether this instance has arrived.
    /// </summary>
    /// <value><c>true</c> if this instance has arrived; otherwise, <c>false</c>.</value>
    public bool hasArrived
    {
        get
        {
            return m_arrived;
        }
    }

    /// <summary>
    /// Initialize the instance.
    /// </summary>
    protected override void Awake()
    {
        // The base Awake runs first so the fields set below are not overwritten by it.
        base.Awake();
        m_arrived = false;
        m_HumanResourceType = HumanResourceType.Securityguard;
    }

    /// <summary>
    /// When the security guard is chasing after player, OnArrival() function be called when it arrives a field.
    /// </summary>
    /// <param name="target">Target.</param>
    public override void OnArrival(Field target)
    {
        // The guard goes idle at its target field; the arrived flag stays true from here on and
        // A06SecurityGuards polls it every frame.
        setIdle();
        m_arrived = true;
    }

    /// <summary>
    /// Does nothing because it is not used.
    /// </summary>
    protected override void OnOutroDialogue()
    {
    }
}
