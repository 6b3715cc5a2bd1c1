/*
 * Obstacle whose Animator stays off until its action finishes; once the Animator is enabled, the
 * fix-all button no longer acts on this obstacle.
 */
using UnityEngine;

[RequireComponent (typeof(Animator))]
public class AnimatedObstacle : Obstacle
{
    private Animator m_Animator;

    protected override void Awake()
    {
        base.Awake();

        m_Animator = GetComponent<Animator>();
        m_Animator.enabled = false;
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();

        m_Animator.enabled = true;
    }

    public override void OnFixAllButtonPressed()
    {
        if (m_Animator.enabled)
        {
            return;
        }

        base.OnFixAllButtonPressed();
    }
}
