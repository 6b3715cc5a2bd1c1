/*
 * Builds and runs the in-level bonus bar. On wake it reads the level's unlocked bonus names, shows
 * the matching child BonusButton objects in a centred row along a per-platform step, and spawns
 * shared particle effects. Buttons report back through OnActivatedBonus and OnFinishedBonus. These
 * set or clear the static flags that other game code reads, play sounds, fire game events and
 * advance trophy counters in the saved profile. addButton appends a bonus during play with a
 * fly-in effect. RespawnBonuses, TurnOffAllBonuses and EnableComponents act on the collected
 * buttons.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

public class BonusMenu : MonoBehaviour
{
	#region Public Variables

	/// <summary>
	/// Points to the first BonusMenu that woke. A later instance logs an error but still
	/// initializes itself.
	/// </summary>
	public static BonusMenu Instance = null;

	public const int BONUS_COUNT = 7;

	/// <summary>
	/// Static flags that other code reads to apply each bonus. OnActivatedBonus sets them,
	/// OnFinishedBonus clears them and Awake resets them.
	/// </summary>
	public static bool FastWork = false;
	public static bool FastRun = false;
	public static bool FastStand = false;
	public static bool TimeHalt = false;
	public static bool HalfPrice = false;
	public static bool AddOneRes = false;
	public static bool DoubleCoins = false;
	public static bool AddOneWorker = false;

	public Vector2 m_BtnPositionOffset = new Vector2(0.0f, -1.0f);
	public Vector2 m_BtnPositionOffsetPhone = new Vector2(-1.7f, 0.0f);
	public Vector2 m_ParticleOffset = new Vector2(0.0f, -0.2f);
	private Vector2 m_UsedInitialPosition = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Step between neighbouring buttons, chosen in Awake from the desktop or phone offset.
	/// </summary>
	private Vector2 m_UsedBtnPositionOffset = new Vector2(0.0f, 0.0f);

	public UnityEngine.Object m_ActivationEffectPrefab;
	public UnityEngine.Object m_RespawnEffectPrefab;

	#endregion


	#region Trophy Variables

	private Dictionary<string, bool> m_TrophyAllBonusesUsed = new Dictionary<string, bool>();

	#endregion


	#region Private Variables

	private ParticleSystem m_RespawnEffect;
	private GameObject m_ActivationEffect;

	private BonusTooltip m_BonusTooltip;

	private List<BonusButton> m_BonusButtons;

	/// <summary>
	/// Running layout position. It starts at the offset that centres m_BonusCount buttons and moves
	/// forward one step on each initButton call.
	/// </summary>
	private Vector2 m_CurrentButtonOffset;

	private String[] m_UnlockedBonuses;
	private int m_BonusCount;

	private int m_ActiveBonuses;

	/// <summary>
	/// Camera size captured in Awake. PlayActivationEffect uses it to scale button positions when
	/// the camera zoom has changed.
	/// </summary>
	private float m_OrthoOriginalSize;

	#endregion


	#region Initialization

	void Awake()
	{
		// Reset variables in respawns
		FastWork = false;
		FastRun = false;
		FastStand = false;
		TimeHalt = false;
		HalfPrice = false;
		AddOneRes = false;
		DoubleCoins = false;
		AddOneWorker = false;

		if (BonusMenu.Instance == null)
		{
			BonusMenu.Instance = this;
		}
		else
		{
			Debug.LogError("Bonus Menu already created");
		}

		if (!MobileUtils.UseMobileGoals)
		{
			m_UsedBtnPositionOffset = m_BtnPositionOffset;
		}
		else
		{
			m_UsedBtnPositionOffset = m_BtnPositionOffsetPhone;
		}

		m_BonusTooltip = gameObject.GetComponentInChildren<BonusTooltip>();

		// Bonus names arrive as one space-separated string. An empty string yields no buttons.
		if (Singleton<LevelManager>.Instance.CurrentLevel.UnlockedBonuses != string.Empty)
		{
			m_UnlockedBonuses = Singleton<LevelManager>.Instance.CurrentLevel.UnlockedBonuses.Split(' ');
			m_BonusCount = m_UnlockedBonuses.Length;
		}
		else
		{
			m_BonusCount = 0;
			m_UnlockedBonuses = new String [0];
		}

		// In relaxed mode, outside coin and animal frenzy, timeHalt is removed before counting, so
		// the row is centred on the remaining buttons.
		if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.RelaxedMode && !GameWorld.Instance.CoinFrenzy && !GameWorld.Instance.AnimalFrenzy)
		{
			List<String> list = m_UnlockedBonuses.ToList();
			if (list.Contains("timeHalt"))
			{
				list.Remove("timeHalt");
				m_UnlockedBonuses = list.ToArray();
				m_BonusCount = m_UnlockedBonuses.Length;
			}
		}

		// Centres the row, and m_BonusCount / 2 is integer division. With 3 buttons and step
		// (0,-1) the start is (0,1), giving positions 1, 0, -1. With 4 buttons the start is (0,2)
		// plus half a step, which is (0,1.5), giving 1.5, 0.5, -0.5, -1.5.
		m_CurrentButtonOffset = m_UsedBtnPositionOffset * -Mathf.FloorToInt(m_BonusCount / 2);
		m_CurrentButtonOffset += ((m_BonusCount + 1) % 2) * m_UsedBtnPositionOffset / 2;

		m_BonusButtons = new List<BonusButton>();
		// Buttons must be collected before initButton runs, because it looks them up in this list
		// by name.
		foreach (Transform child in transform)
		{
			BonusButton bonusButton = child.GetComponent<BonusButton>();
			if (bonusButton != null)
			{
				bonusButton.BonusTooltip = m_BonusTooltip;
				m_BonusButtons.Add(bonusButton);
			}
		}

		foreach (string bonusName in m_UnlockedBonuses)
		{
			initButton(bonusName);
		}

		// One shared respawn effect is used by addButton. Each button also receives its own
		// instance in initButton.
		m_RespawnEffect = ((GameObject) Instantiate(m_RespawnEffectPrefab)).GetComponent<ParticleSystem>();
		m_ActivationEffect = ((GameObject) Instantiate(m_ActivationEffectPrefab));

		m_RespawnEffect.name = "FX_" + m_RespawnEffect.name;
		m_ActivationEffect.name = "FX_" + m_ActivationEffect.name;

		// Button colliders start disabled.
		EnableComponents(false);

		m_OrthoOriginalSize = Camera.main.orthographicSize;

		m_ActiveBonuses = 0;
	}

	/// <summary>
	/// Shows the named button at the current layout position and gives it its own respawn effect,
	/// then advances the position by one step. It expects a child button with that name to exist.
	/// </summary>
	public BonusButton initButton(string bonusName)
	{
		BonusButton bonusButton =  m_BonusButtons.Find(o => o.m_BonusName == bonusName);

		bonusButton.Visible = true;

		// Both axes of the running offset are used, so the layout follows the per-platform direction.
		bonusButton.GetComponent <GuiResponsive>().Offset = new Vector2(m_CurrentButtonOffset.x, m_CurrentButtonOffset.y);
		bonusButton.RespawnEffect = ((GameObject) Instantiate(m_RespawnEffectPrefab)).GetComponent<ParticleSystem>();
		m_CurrentButtonOffset += m_UsedBtnPositionOffset;

		return bonusButton;
	}

	/// <summary>
	/// Appends one bonus during play and places it after the last button. The activation effect
	/// flies from objTrans to the new button, and the shared respawn effect plays at the button
	/// using its sorting layer and order. The row is not re-centred for the extra button.
	/// </summary>
	public void addButton(string bonusName, Transform objTrans)
	{
		BonusButton bonusButton = initButton(bonusName);

		StartCoroutine(PlayActivationEffect(objTrans, bonusButton));

		m_RespawnEffect.GetComponent<Renderer>().sortingLayerID = bonusButton.GetComponent<Renderer>().sortingLayerID;
		m_RespawnEffect.GetComponent<Renderer>().sortingOrder = bonusButton.GetComponent<Renderer>().sortingOrder;
		m_RespawnEffect.transform.position = bonusButton.transform.position;
		StartCoroutine(Utils.PlayEffect(m_RespawnEffect, false));
		++m_BonusCount;
	}

	#endregion


	#region Bonus Logic

	/// <summary>
	/// Called when a button is activated. Other visible idle buttons get a 0.5 second cooldown, the
	/// saved usage counter rises, trophies are checked and this bonus's static flag is set.
	/// </summary>
	public void OnActivatedBonus(BonusButton activatedBonus)
	{

		//Disable not activated bonus buttons
		foreach (BonusButton bonus in m_BonusButtons)
		{
			//Only disable visible bonuses that are not currently activated.
			if (bonus.Visible && !bonus.Activated && bonus != activatedBonus)
			{
				bonus.TurnIntoCooldown(0.5f);
			}
		}

		//Trophies
		//Increase bonus count
		SaveData save = Singleton<SaveManager>.Instance.ProfileData;
		save.TrophyData.TrophyBonusesUsed++;

		SocialManager social = Singleton<SocialManager>.Instance;
		if (Singleton<SocialManager>.Instance.IsProgressive)
		{
			// Progressive reporting sends a percentage of the gold target, clamped to 0..100. For
			// example, 25 uses against a target of 50 gives 50.
			float val = save.TrophyData.TrophyBonusesUsed;
			float max = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBonusUsed").TrophyForGold;
		
			float progress = Mathf.Clamp(val / max * 100.0f, 0, 100);
			social.ReportAchievement("trophyRealBonusUsed", progress);
		}

		//Check bonus count to trigger trophy
		if (save.TrophyData.TrophyBonusesUsed == 50)
		{
			save.UnlockTrophy("trophyRealBonusUsed", 1);
		}
		else if (save.TrophyData.TrophyBonusesUsed == 250)
		{
			save.UnlockTrophy("trophyRealBonusUsed", 2);
		}
		else if (save.TrophyData.TrophyBonusesUsed == 500)
		{
			// Without progressive reporting, the achievement is reported complete only at the top
			// tier.
			if (!Singleton<SocialManager>.Instance.IsProgressive)
			{
				social.ReportAchievement("trophyRealBonusUsed", 100);
			}
			save.UnlockTrophy("trophyRealBonusUsed", 3);
		}

		//Count unique bonuses
		m_TrophyAllBonusesUsed[activatedBonus.BonusName] = true;

		// Counts running bonuses. OnFinishedBonus decrements it.
		m_ActiveBonuses++;

		switch (activatedBonus.BonusName)
		{
			case "fastRun":
				FastRun = true;
				// The index written here marks this bonus's slot in the saved array that drives
				// the all-bonuses trophy below.
				save.TrophyData.TrophyAllBonussUsed[0] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_run_start", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastRun);
				Debug.Log("Fast Run has started!");
				break;
			case "fastWork":
				FastWork = true;
				save.TrophyData.TrophyAllBonussUsed[1] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_work_start", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastWork);

				// On level a04 the tutorial is notified, unless it was skipped.
				if (Singleton<LevelManager>.Instance.LevelID == "a04")
				{
					if (!Tutorial.Instance.IsTutorialSkipped)
						Tutorial.Instance.OnFastWorkBonusA04Hack();
				}

				Debug.Log("Fast Work has started!");
				break;
			case "fastStand":
				FastStand = true;
				save.TrophyData.TrophyAllBonussUsed[2] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_stand_start", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastStand);
				Debug.Log("Fast Stand has started!");
				break;
			case "timeHalt":
				TimeHalt = true;
				save.TrophyData.TrophyAllBonussUsed[3] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_freeze_time_start", transform);
				Debug.Log("Time Halt has started!");
				break;
			case "halfPrice":
				HalfPrice = true;
				save.TrophyData.TrophyAllBonussUsed[4] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_50_off_start", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusHalfPrice);
				Debug.Log("Half Price has started!");
				break;
			case "addOneRes":
				AddOneRes = true;
				save.TrophyData.TrophyAllBonussUsed[5] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_res_start", transform);
				Debug.Log("Add One Resource has started!");
				break;
			case "doubleCoins":
				DoubleCoins = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_double_score_start", transform);
				Debug.Log("Double Coins has started!");
				break;
			case "addOneWorker":
				AddOneWorker = true;
				save.TrophyData.TrophyAllBonussUsed[6] = true;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_worker_start", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusAddOneWorker);
				Debug.Log("Add One Worker has started!");
				break;
		}

		// The all-bonuses trophy unlocks once every slot in the saved array is true. After that it
		// is unlocked and reported again on each later activation.
		bool allBonusesPlayed = true;
		foreach(var tr in save.TrophyData.TrophyAllBonussUsed)
		{
			if(!tr)
			{
				allBonusesPlayed = false;
				break;
			}
		}

		if(allBonusesPlayed)
		{
			save.UnlockTrophy("trophyRealAll8Bonuses", 3);
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAll8Bonuses", 100);
		}
	}

	/// <summary>
	/// Clears the finished bonus's static flag, plays its end sound and fires the same event used
	/// at start. Listeners must read the flag to tell start from finish.
	/// </summary>
	public void OnFinishedBonus(BonusButton bonusButton)
	{
		switch (bonusButton.BonusName)
		{
			case "fastRun":
				FastRun = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_run_end", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastRun);
				Debug.Log("Fast Run has finished!");
				break;
			case "fastWork":
				FastWork = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_work_end", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastWork);
				Debug.Log("Fast Work has finished!");
				break;
			case "fastStand":
				FastStand = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_fast_stand_end", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusFastStand);
				Debug.Log("Fast Stand has finished!");
				break;
			case "timeHalt":
				TimeHalt = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_freeze_time_end", transform);
				Debug.Log("Time Halt has finished!");
				break;
			case "halfPrice":
				HalfPrice = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_50_off_end", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusHalfPrice);
				Debug.Log("Half Price has finished!");
				break;
			case "addOneRes":
				AddOneRes = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_res_end", transform);
				Debug.Log("Add One Resource has finished!");
				break;
			case "doubleCoins":
				DoubleCoins = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_double_score_end", transform);
				Debug.Log("Double Coins has finished!");
				break;
			case "addOneWorker":
				AddOneWorker = false;
				Singleton<AudioManager>.Instance.PlayFX("g_bonus_add_one_worker_end", transform);
				Singleton<EventManager>.Instance.Trigger(GameEvent.BonusAddOneWorker);
				Debug.Log("Add One Worker has finished!");
				break;
		}

		m_ActiveBonuses--;
	}

	#endregion


	#region API

	/// <summary>
	/// Returns every visible, idle button to its active state. Running bonuses keep going.
	/// </summary>
	public void RespawnBonuses()
	{
		foreach (BonusButton bonus in m_BonusButtons)
		{
			//Only respawn visible bonuses that are not currently activated.
			if (bonus.Visible && !bonus.Activated)
				bonus.TurnIntoActive();
		}
	}

	/// <summary>
	/// Turns clicks on or off for all collected buttons, whether shown or not.
	/// </summary>
	public void EnableComponents(bool isTrue)
	{
		foreach (BonusButton bn in m_BonusButtons)
		{
			bn.EnableCollider = isTrue;
		}
	}

	/// <summary>
	/// Moves the shared activation effect from the source transform to the button over one second,
	/// then stops its particles.
	/// </summary>
	private IEnumerator PlayActivationEffect(Transform objTrans, BonusButton bonusButton)
	{
		m_ActivationEffect.transform.position = objTrans.position;
		foreach (Renderer r in m_ActivationEffect.GetComponentsInChildren<Renderer>())
		{
			r.sortingLayerID = bonusButton.GetComponent<Renderer>().sortingLayerID;
			// One below the button, so the effect draws just under it.
			r.sortingOrder = bonusButton.GetComponent<Renderer>().sortingOrder - 1;
		}

		foreach (ParticleSystem ps in m_ActivationEffect.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Play();
		}

		// Scales the button position by the current over the original orthographic size, then adds
		// the camera position. For example, with original size 5, current 10 and a button at
		// (2,3), the result is (4,6) plus the camera offset. z is then flattened to 0.
		Vector3 bonusPos = bonusButton.transform.position * (Camera.main.orthographicSize / m_OrthoOriginalSize);
		bonusPos += Camera.main.transform.position;
		bonusPos.z = 0;
		LeanTween.move(m_ActivationEffect.gameObject, bonusPos, 1);
		yield return new WaitForSeconds(1);
		foreach (ParticleSystem ps in m_ActivationEffect.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Stop();
		}
	}

	/// <summary>
	/// Assumes a button named bonusName is present in the collected list.
	/// </summary>
	public float GetModifier(string bonusName)
	{
		return m_BonusButtons.Find(bonus => bonus.BonusName == bonusName).BonusModifier;
	}

	public BonusButton GetBonusButtonByName(string bonusName)
	{
		return m_BonusButtons.Find(bonus => bonus.BonusName == bonusName);
	}

	/// <summary>
	/// Ends every running bonus at once. Each one has its remaining time zeroed, gets a one second
	/// cooldown and goes through OnFinishedBonus so its flag and the active count are cleared.
	/// </summary>
	public void TurnOffAllBonuses()
	{
		foreach (BonusButton bonus in m_BonusButtons)
		{
			if(!bonus.Activated)
				continue;
			bonus.CurrentDuration = 0.0f;
			bonus.CurrentDuration = 0.0f;
			bonus.Activated = false;
			bonus.TurnIntoCooldown(1f);
			Instance.OnFinishedBonus(bonus);
		}
	}

	#endregion
}
