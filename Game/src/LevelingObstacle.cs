/*
 * An obstacle that gains one level each time its action finishes and shows the frame for its
 * current level. It saves and restores the level, and counts upgrades toward the upgrades trophy.
 * Start resets the level and m_maxLevel to 0 and remembers the starting BalanceID. With m_maxLevel
 * at 0, isDead stays false for any non-negative level until m_maxLevel is raised.
 */
using System;
using UnityEngine;

public class LevelingObstacle : Obstacle
{
	protected PowerUpStand m_PowerUpStand;

	protected int m_level;

	protected string m_originalBalanceID;

	protected int m_maxLevel;

	protected bool m_Boosted;

	protected int m_BoostValue;

	public string OrginalBalanceId
	{
		get
		{
			return m_originalBalanceID;
		}
	}

	public int MaxLevel
	{
		get
		{
			return m_maxLevel;
		}
	}

	public int Level
	{
		get
		{
			return m_level;
		}
	}

	public virtual bool Boosted
	{
		get
		{
			return m_Boosted;
		}
		set
		{
			m_Boosted = value;
		}
	}

	public int BoostValue
	{
		set
		{
			m_BoostValue = value;
		}
	}

	protected override void Start()
	{
		base.Start();
		m_level = 0;
		m_originalBalanceID = m_LevelObject.BalanceID;
		m_Boosted = false;
		m_maxLevel = 0;
	}

	public override void Save(StateContext ctx)
	{
		ctx["level"] = m_level;
		base.Save(ctx);
	}

	public override void Load(StateContext ctx)
	{
		// setLevel runs only when the saved level differs, and always with init false.
		int savedLevel = Convert.ToInt32(ctx["level"]);
		if (m_level != savedLevel)
		{
			setLevel(savedLevel, false);
		}
		base.Load(ctx);
	}

	public override bool isDead()
	{
		// True while the obstacle is still below its maximum level.
		return m_level < m_maxLevel;
	}

	public string getOriginalBalanceID()
	{
		return m_originalBalanceID;
	}

	protected override int getLivingOverlayFrame()
	{
		// The overlay frame is always one ahead of the living frame; for example, level 2 uses
		// overlay frame 3.
		return m_level + 1;
	}

	protected override int getLivingFrame()
	{
		return m_level;
	}

	protected virtual void setLevel(int level, bool init)
	{
		m_level = level;
		SetFrame(getLivingFrame());
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		// Only actions that start from level 1 or higher count as upgrades, and WorkBench and
		// Trader are excluded.
		if (m_level > 0 && !(this is WorkBench) && !(this is Trader))
		{
			SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
			profileData.TrophyData.TrophyUpgradesCount++;
			SocialManager socialManager = Singleton<SocialManager>.Instance;
			if (Singleton<SocialManager>.Instance.IsProgressive)
			{
				float upgradesCount = profileData.TrophyData.TrophyUpgradesCount;
				float trophyForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealUpgrades").TrophyForGold;
				// For example, 50 upgrades with TrophyForGold 250 give 20 percent; the clamp holds
				// the value at 100 beyond that.
				float percent = Mathf.Clamp(upgradesCount / trophyForGold * 100f, 0f, 100f);
				socialManager.ReportAchievement("trophyRealUpgrades", percent);
			}
			// Exact counts are matched, so each tier unlocks only when the counter reaches 1, 100
			// or 250.
			switch (profileData.TrophyData.TrophyUpgradesCount)
			{
			case 1:
				profileData.UnlockTrophy("trophyRealUpgrades", 1);
				break;
			case 100:
				profileData.UnlockTrophy("trophyRealUpgrades", 2);
				break;
			case 250:
				// In non-progressive mode, the achievement is reported only once, at 100 percent,
				// when the gold tier is reached.
				if (!Singleton<SocialManager>.Instance.IsProgressive)
				{
					socialManager.ReportAchievement("trophyRealUpgrades", 100.0);
				}
				profileData.UnlockTrophy("trophyRealUpgrades", 3);
				break;
			}
		}
		// The level rises after every finished action, including for the types excluded from the
		// trophy count.
		setLevel(m_level + 1, false);
	}

	public int GetLevel()
	{
		return m_level;
	}

	public virtual bool CanWorkerLeavePowerUpStand(PowerUpStand powerUpStand)
	{
		return true;
	}
}
