/*
 * Collectible coin that plays a sound, increments the collected count and removes itself once
 * picked up; coins tied to a stand are hidden instead of destroyed.
 */
using UnityEngine;

public class Coin : Obstacle 
{
    private bool m_IsDead = true;

    public bool IsDead { get { return m_IsDead; } set { m_IsDead = value; } }

    protected override void Awake()
    {
        base.Awake();
        // A random start time keeps coins from animating in step.
        GetComponent<Animator>().Play("Coin", 0, Random.value);
    }

    public override void StateContextNotFound()
    {
        KillYourself();
    }

    public override bool isRunThrough() { return !GameWorld.Instance.ThiefMode; }

    public override bool isDead () 
    {
        return m_IsDead;
    }

    protected override void OnActionFinish () 
    {
		m_IsDead = false;
        base.OnActionFinish();
        Singleton<AudioManager>.Instance.PlayFX("g_worker_pickup_coin", transform, 1f);
        GameWorld.Instance.TrophyCoinsCollected++;
		
        KillYourself();
	}

    private void KillYourself()
    {
        // A coin with an owner stand is faded out instantly, deactivated and marked not dead; any
        // other coin is destroyed.
        if (m_OwnerStand != null)
        {
            Utils.LeanFadeTo(gameObject, 0f, 0f, true, true, LeanTweenType.linear);
            m_IsDead = false;
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
