/*
 * Coin on a raft that hides after pickup instead of being destroyed and can be shown again;
 * SetCoins picks its subtype and the matching animation.
 */
using UnityEngine;

public class CoinRaft : Obstacle 
{
	protected override void Awake()
	{
        base.Awake();
        GetComponent<Animator>().Play("Coin", 0, Random.value);
	}
	
	protected override void OnActionFinish () 
	{
        base.OnActionFinish();
        Singleton<AudioManager>.Instance.PlayFX("g_worker_pickup_coin", transform, 1f);
		HideCoin();
	}	

	public override bool isRunThrough() { return !GameWorld.Instance.ThiefMode; }

	public void HideCoin() { Utils.SetVisible(gameObject, false); }
	public void ShowCoin() { Utils.SetVisible(gameObject, true); }

    // Do not save liquid coins
    public override bool isDead() { return true; }

    public void SetCoins(string chosen)
    {
        switchSubType(chosen, true, false);

        // Checked in this order, so an id containing both "2" and "3" plays Coin2; any other id
        // plays Coin.
        if (chosen.Contains("2"))
            GetComponent<Animator>().Play("Coin2", 0, Random.value);
        else if (chosen.Contains("3"))
            GetComponent<Animator>().Play("Coin3", 0, Random.value);
        else
            GetComponent<Animator>().Play("Coin", 0, Random.value);
    }
}
