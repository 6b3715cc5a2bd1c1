/*
 * Runs a one-level stand whose generated coin, each time it respawns, is lobbed across the coin's
 * field in two hops. Start works out which side the coin enters from and hides the coin at level
 * 0. respawnResource sets IsDead false for the flight, and afterLand sets it true when the last
 * tween ends.
 */
using UnityEngine;

public class CashStatue : Stand {

	/// <summary>
	/// The second hop peaks at three quarters of the field's half-width past the centre.
	/// </summary>
	private const float SECOND_HOP_FRACTION = 0.75f;

	private Field m_CoinField;
	private bool m_SpawnToLeft;
	private ParticleSystem particle;
	private float m_CoinFieldSizeX;
	
	protected override void Start ()
	{
		base.Start ();
		
		m_maxLevel = 1;		
		
		// Unbinding this event makes the statue ignore the fast-stand bonus.
		Singleton<EventManager>.Instance.Unbind(GameEvent.BonusFastStand, this);

		m_CoinField = m_GenResObject.ParentField;
		Vector3 coinPos = m_CoinField.transform.position;
		Vector3 pos = transform.position;
		// A statue to the right of the coin field makes the coin enter from the right and lob
		// leftwards.
		m_SpawnToLeft = pos.x > coinPos.x;
		particle = GetComponentInChildren<ParticleSystem>();
		particle.Stop();

		if (m_level == 0) {
			Coin coin = m_GenResObject as Coin;
			if (coin != null) {
				coin.IsDead=false;
				coin.gameObject.SetActive(false);
			}
		}

		// extents.x is half the field's rendered width.
		m_CoinFieldSizeX = m_CoinField.Renderer.bounds.extents.x;
	}
	
	protected override void OnActionFinish ()
	{
		base.OnActionFinish ();
	}
	
	protected override void respawnResource() {
		m_GeneratedResource.SetActive(true);
		Coin coin = m_GenResObject as Coin;
		if (coin != null) {
			coin.IsDead = false;
		}
		
		//LOB MOVE
		Vector3 fieldPos = m_CoinField.transform.position;
		// With fieldPos.x at 0, a half-width of 50 and entry from the right: start at x 50, then
		// 25, 0 (raised 20), -25, -37.5 (raised 10) and -50.
		Vector3 pos1=fieldPos,pos2 = fieldPos,pos3 = fieldPos,pos4 = fieldPos,pos5 = fieldPos;
		float size = m_CoinFieldSizeX;
		
		if(m_SpawnToLeft)
		{
			m_GeneratedResource.transform.position = new Vector3(fieldPos.x + size, transform.position.y, 0);
			pos1 = new Vector3(fieldPos.x + size * 0.5f, fieldPos.y, 0);
			pos2 = new Vector3(fieldPos.x, fieldPos.y + 20f, 0);
			pos3 = new Vector3(fieldPos.x - size * 0.5f, fieldPos.y, 0);

			pos4 = new Vector3(fieldPos.x - size * SECOND_HOP_FRACTION, fieldPos.y + 10f, 0);
			pos5 = new Vector3(fieldPos.x - size * 1f, fieldPos.y, 0);
		}
		else
		{
			m_GeneratedResource.transform.position = new Vector3(fieldPos.x - size, transform.position.y, 0);
			pos1 = new Vector3(fieldPos.x - size * 0.5f, fieldPos.y, 0);
			pos2 = new Vector3(fieldPos.x, fieldPos.y + 20f, 0);
			pos3 = new Vector3(fieldPos.x + size * 0.5f, fieldPos.y, 0);
			
			pos4 = new Vector3(fieldPos.x + size * SECOND_HOP_FRACTION, fieldPos.y + 10f, 0);
			pos5 = new Vector3(fieldPos.x + size * 1f, fieldPos.y, 0);
		}
		
		
		// Each of the following tweens starts as the one before it ends (delays 0.3, 0.4875, 0.675
		// and 0.7875), so the lob lasts 0.9 s.
		Utils.LeanFadeTo(m_GeneratedResource, 1, 0.5f, true, true, LeanTweenType.linear);
		
		//LOB HORIZONTALLY TO FIELD CENTER
		LeanTween.move(m_GeneratedResource, pos1, 0.3f).setEase(LeanTweenType.easeInSine);
		
		//LOB VERTICALLY UP
		LeanTween.move(m_GeneratedResource, pos2, 0.1875f).setEase(LeanTweenType.easeOutSine).setDelay(0.3f);
		
		//LOB VERTICALLY DOWN
		LeanTween.move(m_GeneratedResource, pos3, 0.1875f).setEase(LeanTweenType.easeInSine).setDelay(0.4875f);
		
		//LOB AGAIN VERTICALLY UP
		LeanTween.move(m_GeneratedResource, pos4, 0.1125f).setEase(LeanTweenType.easeOutSine).setDelay(0.675f);
		
		//LOB AGAIN VERTICALLY DOWN
		LeanTween.move(m_GeneratedResource, pos5, 0.1125f).setEase(LeanTweenType.easeInSine).setDelay(0.7875f).setOnComplete(afterLand);
        if(coin!=null)
        {
            coin.resetCreatureCounters();
            // Starts the coin animation 43% of the way through rather than from its beginning.
            coin.GetComponent<Animator>().Play("Coin", -1, 0.43f);
        }
        

		particle.Play();
		Singleton<AudioManager>.Instance.PlayFX("g_respawn_coin", transform);
	}
	
	private void afterLand() {
		Coin coin = m_GenResObject as Coin;
		if (coin != null) {
			coin.IsDead = true;
		}
	}
	
	/// <summary>
	/// Empty overrides switch off these behaviours of the base stand.
	/// </summary>
	protected override void switchGeneratedResource() {}
	
	protected override void UpdateAnimationSpeed() {}
}
