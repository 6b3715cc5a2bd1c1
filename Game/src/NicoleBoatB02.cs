/*
 * Keeps an animated prop idle until the LevelFinished event, then plays Run and tweens it to
 * m_Goal's position over m_Time seconds.
 */
using UnityEngine;

public class NicoleBoatB02 : MonoBehaviour
{
    public GameObject m_Goal;
    public float m_Time;

    private Animator m_Animator;

    private void Awake()
    {
        m_Animator = GetComponent<Animator>();
        m_Animator.Play("Idle");

        Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (p) => { OnLevelFinish(); });
    }

    private void OnLevelFinish()
    {
        if(m_Animator == null)
        {
            m_Animator = GetComponent<Animator>();
        }
        m_Animator.Play("Run");
        LeanTween.move(gameObject, m_Goal.transform.position, m_Time);
    }
    public void OnDestroy()
    {
        // Unbinding is skipped when the event manager singleton no longer exists.
        if (this == null || Singleton<EventManager>.Instance == null)
            return;

        Singleton<EventManager>.Instance.Unbind(this);
    }
}
