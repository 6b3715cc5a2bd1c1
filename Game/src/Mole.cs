/*
 * A mole that pops up at a given point and stays for a random time while its collider is enabled,
 * then digs back down. Clicking it grants special resources and, once per level, advances the mole
 * trophy counters. MoleSpawner calls ShowAt, and Update counts down while the collider is enabled.
 * Hide disables the collider, plays the hide animation and fades the mound out. While A01Hack is
 * set, ShowAt and Hide do nothing, so the mole stays put. A click during an unskipped tutorial
 * clears the flag and confirms the tutorial step half a second later.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator), typeof(SpriteRenderer))]
public class Mole : ObjectBase
{
	public bool A01Hack
	{
		get
		{
			return m_A01Hack;
		}
		set
		{
			m_A01Hack = value;
			// Setting true enables the collider; setting false leaves the collider as it is.
			if (value)
			{
				GetComponent<Collider2D>().enabled = value;
			}
		}
	}

	/// <summary>
	/// x is the shortest and y the longest stay, in seconds, passed to Random.Range.
	/// </summary>
	private Vector2 m_StayTimeRange;

	public SpriteRenderer m_Mound;

	private float m_TimeToHide;

	private Animator m_Anim;

	private SpriteRenderer m_SpriteRenderer;

	public Object m_DirtParticlesPrefab;

	public Object m_PebbleParticlesPrefab;

	public Object m_OnMouseUpParticlesPrefab;

	private ParticleSystem m_DirtParticles;

	private ParticleSystem m_PebbleParticles;

	private ParticleSystem m_OnMouseUpParticles;

	private bool m_A01Hack;

	public Vector2 StayTimeRange
	{
		get
		{
			return m_StayTimeRange;
		}
		set
		{
			m_StayTimeRange = value;
		}
	}

	protected override void Start()
	{
		m_Anim = GetComponent<Animator>();
		m_SpriteRenderer = GetComponent<SpriteRenderer>();
		// The instant hide at start turns the collider off and makes the mole fully transparent,
		// with no animation or effects.
		Hide(false, true);
	}

	protected override void Update()
	{
		// An enabled collider marks the mole as up, so the stay timer runs only then.
		if (m_Collider2D.enabled)
		{
			m_TimeToHide -= Time.deltaTime;
			if (m_TimeToHide <= 0f)
			{
				Hide();
			}
		}
	}

	public void ShowAt(Transform point)
	{
		if (A01Hack)
		{
			return;
		}
		base.transform.position = point.position;
		// Restores full opacity after an instant hide has set the sprite alpha to 0.
		if (m_SpriteRenderer.color.a <= 0f)
		{
			m_SpriteRenderer.color = new Color(m_SpriteRenderer.color.r, m_SpriteRenderer.color.g, m_SpriteRenderer.color.b, 1f);
		}
		// The mound is reset to transparent so the tween always fades it in from 0 to 1 over 0.5
		// seconds.
		if (m_Mound.color.a > 0f)
		{
			m_Mound.color = new Color(m_Mound.color.r, m_Mound.color.g, m_Mound.color.b, 0f);
		}
		if (m_Mound != null)
		{
			LeanTween.alpha(m_Mound.gameObject, 1f, 0.5f);
		}
		PlayDigFX();
		m_Anim.SetBool("Hide", false);
		// For example, a range of (2, 4) keeps the mole up for 2 to 4 seconds.
		m_TimeToHide = Random.Range(StayTimeRange.x, StayTimeRange.y);
		m_Collider2D.enabled = true;
	}

	public override void OnSortedMouseUp()
	{
		if (GameWorld.Instance.IsLevelFinished)
		{
			return;
		}
		// Resources are granted on every click, even after this level's mole has been recorded.
		Singleton<ResourceManager>.Instance.AddSpecialResources(getObjectSpecialCosts(), base.gameObject);
		SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
		ProfileLevelData levelData = Singleton<SaveManager>.Instance.ProfileData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
		// HasCompletedMole lets the trophy counters rise at most once per level.
		if (!levelData.HasCompletedMole)
		{
			levelData.HasCompletedMole = true;
			// Level IDs starting with "x" count toward trophyCEMole instead of trophyRealMole.
			if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
			{
				profileData.TrophyData.TrophyMoleCount++;
				SocialManager socialManager = Singleton<SocialManager>.Instance;
				if (Singleton<SocialManager>.Instance.IsProgressive)
				{
					float moleCount = profileData.TrophyData.TrophyMoleCount;
					float trophyForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealMole").TrophyForGold;
					// For example, 10 moles with TrophyForGold 50 give 20 percent.
					float percent = Mathf.Clamp(moleCount / trophyForGold * 100f, 0f, 100f);
					socialManager.ReportAchievement("trophyRealMole", percent);
				}
				Singleton<SocialManager>.Instance.ReportAchievement("trophyRealMole", 1.0);
				// Tiers unlock exactly when the counter reaches 1, 25 or 50.
				switch (profileData.TrophyData.TrophyMoleCount)
				{
				case 1:
					profileData.UnlockTrophy("trophyRealMole", 1);
					break;
				case 25:
					profileData.UnlockTrophy("trophyRealMole", 2);
					break;
				case 50:
					if (!Singleton<SocialManager>.Instance.IsProgressive)
					{
						socialManager.ReportAchievement("trophyRealMole", 100.0);
					}
					profileData.UnlockTrophy("trophyRealMole", 3);
					break;
				}
			}
			else
			{
				profileData.TrophyData.TrophyCEMoleCount++;
				SocialManager socialManager = Singleton<SocialManager>.Instance;
				if (Singleton<SocialManager>.Instance.IsProgressive)
				{
					float moleCount = profileData.TrophyData.TrophyCEMoleCount;
					float trophyForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyCEMole").TrophyForGold;
					float percent = Mathf.Clamp(moleCount / trophyForGold * 100f, 0f, 100f);
					socialManager.ReportAchievement("trophyCEMole", percent);
				}
				Singleton<SocialManager>.Instance.ReportAchievement("trophyCEMole", 1.0);
				// This set's tiers unlock at 1, 5 and 10.
				switch (profileData.TrophyData.TrophyCEMoleCount)
				{
				case 1:
					profileData.UnlockTrophy("trophyCEMole", 1);
					break;
				case 5:
					profileData.UnlockTrophy("trophyCEMole", 2);
					break;
				case 10:
					if (!Singleton<SocialManager>.Instance.IsProgressive)
					{
						socialManager.ReportAchievement("trophyCEMole", 100.0);
					}
					profileData.UnlockTrophy("trophyCEMole", 3);
					break;
				}
				// Each count above 10 requests tier 3 again.
				if (profileData.TrophyData.TrophyCEMoleCount > 10)
				{
					profileData.UnlockTrophy("trophyCEMole", 3);
				}
			}
		}
		Tutorial tutorial = Object.FindObjectOfType<Tutorial>();
		// Clears A01Hack first so the Hide below actually runs, then schedules the tutorial
		// confirmation.
		if (tutorial != null && !tutorial.IsTutorialSkipped)
		{
			A01Hack = false;
			StartCoroutine(OnA01Hack());
		}
		Hide(true);
	}

	public IEnumerator OnA01Hack()
	{
		yield return new WaitForSeconds(0.5f);
		// The tutorial is looked up again after the half-second wait rather than reusing the
		// earlier lookup.
		Tutorial tut = Object.FindObjectOfType<Tutorial>();
		tut.OnOkButtonClicked();
	}

	public void Hide(bool onMouseUp = false, bool instant = false)
	{
		if (!A01Hack)
		{
			if (!instant)
			{
				m_Collider2D.enabled = false;
				m_Anim.SetBool("Hide", true);
				if (m_Mound.color.a < 1f)
				{
					m_Mound.color = new Color(m_Mound.color.r, m_Mound.color.g, m_Mound.color.b, 1f);
				}
				// CancelInvoke drops every pending Invoke on this behaviour, so only the newest
				// HideMound remains.
				CancelInvoke();
				// The mound is forced opaque, then HideMound fades it out after 0.5 seconds.
				Invoke("HideMound", 0.5f);
				// A timeout plays the dig effects without sound; a click plays the pickup effects
				// and coin sound.
				if (!onMouseUp)
				{
					PlayDigFX(false);
				}
				else
				{
					PlayOnMouseUpFX();
				}
			}
			else
			{
				m_Collider2D.enabled = false;
				Utils.SetOpacity(base.gameObject, 0f);
			}
		}
	}

	private void HideMound()
	{
		if (m_Mound != null)
		{
			LeanTween.alpha(m_Mound.gameObject, 0f, 0.5f);
		}
	}

	private void PlayDigFX(bool withSound = true)
	{
		if (m_DirtParticles == null)
		{
			// The first call creates the particle object at the mole's position without calling
			// PlayEffect. Later calls move that same instance and replay it, so each effect uses a
			// single reused object.
			m_DirtParticles = ((GameObject)Object.Instantiate(m_DirtParticlesPrefab, base.transform.position, Quaternion.identity)).GetComponent<ParticleSystem>();
		}
		else
		{
			m_DirtParticles.transform.position = base.transform.position;
			StartCoroutine(Utils.PlayEffect(m_DirtParticles));
		}
		if (m_PebbleParticles == null)
		{
			m_PebbleParticles = ((GameObject)Object.Instantiate(m_PebbleParticlesPrefab, base.transform.position, Quaternion.identity)).GetComponent<ParticleSystem>();
		}
		else
		{
			m_PebbleParticles.transform.position = base.transform.position;
			StartCoroutine(Utils.PlayEffect(m_PebbleParticles));
		}
		if (withSound)
		{
			Singleton<AudioManager>.Instance.PlayFX("moleAppear01", base.transform.position);
		}
	}

	private void PlayOnMouseUpFX()
	{
		if (m_OnMouseUpParticles == null)
		{
			// Uses the same create-once, then move-and-replay pattern as the dig effects.
			m_OnMouseUpParticles = ((GameObject)Object.Instantiate(m_OnMouseUpParticlesPrefab, base.transform.position, Quaternion.identity)).GetComponent<ParticleSystem>();
		}
		else
		{
			m_OnMouseUpParticles.transform.position = base.transform.position;
			StartCoroutine(Utils.PlayEffect(m_OnMouseUpParticles));
		}
		Singleton<AudioManager>.Instance.PlayFX("g_worker_pickup_coin", base.transform.position);
	}
}
