using UnityEngine;

/// <summary>
/// Worker that dives from a boat; the oxygen station and oxygen resource targets skip the dive and
/// use the base worker flow.
/// </summary>
public class Diver : Worker
{
	#region Public Members
	public GameObject m_WaterParticlesPrefab;
	public float m_DiveTime = 1f;
	#endregion

	#region Private Members
	private DiverParticles m_DiverParticles;
	private ObjectBase m_UnderwaterObject;
	private Vector3 m_WakeOffset = Vector3.zero;
	#endregion

	#region Worker Overrides
	protected override void Awake()
	{
		base.Awake();

		m_HumanResourceType = HumanResourceType.Diver;
	}

	public override void OnActionFinished(ObjectBase obj)
	{
		string baseID = obj.ObjectLevelObject.BalanceIDBase;
		if (baseID != "OxygenStation" && baseID != "oxygenRes")
		{
			// Stop Diver-Particles
			if (m_DiverParticles != null)
			{
				m_DiverParticles.StopAll();
			}
			m_UnderwaterObject = obj;
			setAnimation("General", "BoatBack");

			// Trophies and Achievements
			SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
			// The dive count rises on every finished dive, and both the progressive percentage and
			// the trophy tiers are read from it.
			saveData.TrophyData.TrophyDiveCount++;
			
			SocialManager socialManager = Singleton<SocialManager>.Instance;

			// Progressive achievements
			if (Singleton<SocialManager>.Instance.IsProgressive)
			{
				float diveCount = (float)saveData.TrophyData.TrophyDiveCount;
				float achievementTotal = (float)Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealDiver").TrophyForGold;

				// Example: 25 dives against a gold total of 100 reports 25 percent; it is clamped
				// so dives past the total still report 100.
				float achievementPercentage = Mathf.Clamp(diveCount / achievementTotal * 100f, 0f, 100f);

				socialManager.ReportAchievement("trophyRealDiver", achievementPercentage);
			}

			// Tiers are only unlocked on an exact match with 1, 50 or 100, so the count must rise
			// by one per dive.
			switch (saveData.TrophyData.TrophyDiveCount)
			{
				case 1: // First boat dive
					saveData.UnlockTrophy("trophyRealDiver", 1);
					break;
				case 50: // 50 boat dives
					saveData.UnlockTrophy("trophyRealDiver", 2);
					break;
				case 100: // 100 boat dives
					// Nonprogressive achievement
					if (!Singleton<SocialManager>.Instance.IsProgressive)
						socialManager.ReportAchievement("trophyRealDiver", 100f);

					saveData.UnlockTrophy("trophyRealDiver", 3);
					break;
			}

			// Opening targets can take a while, that's why we call the function to relocate the boat after a small delay.
			Invoke("AfterOnActionFinished", m_DiveTime);
		}
		else
		{
			base.OnActionFinished(obj);
		}
	}

	public void AfterOnActionFinished()
	{
		// m_UnderwaterObject is the stored target, because Invoke cannot pass arguments.
		base.OnActionFinished(m_UnderwaterObject);
		SetBoatDirection();
	}

	public override void TargetReached(ObjectBase target)
	{
		string baseID = target.ObjectLevelObject.BalanceIDBase;
		if (baseID != "OxygenStation" && baseID != "oxygenRes")
		{
			// Position the direction of the boat
			SetBoatDirection();

			// Dive animation
			m_DiverParticles = (Instantiate(m_WaterParticlesPrefab, transform.position + m_WakeOffset, transform.rotation) as GameObject).GetComponent<DiverParticles>();
			m_DiverParticles.PlayAll();

			m_UnderwaterObject = target;
			setAnimation("General", "Dive");

			// The base target handling is deferred by m_DiveTime so the dive animation plays
			// first.
			Invoke("AfterTargetReached", m_DiveTime);
		}
		else
		{
			base.TargetReached(target);
		}
	}

	public void AfterTargetReached()
	{
		base.TargetReached(m_UnderwaterObject);
		SetBoatDirection();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Sets the reference to the diver particles
	/// </summary>
	/// <param name="diverParticles">The particles belonging to this diver</param>
	public void SetDiverParticles(DiverParticles diverParticles)
	{
		m_DiverParticles = diverParticles;
	}

	/// <summary>
	/// Handles the direction of the diving boat
	/// Each of the 4 direction ranges of the diver sets a boat direction
	/// and the matching offset for the water wake.
	/// </summary>
	public void SetBoatDirection()
	{
		if (m_InBoat == null)
			return;

		// Direction for boat
		int dir = m_CreatureData.Direction;
		// A direction outside 0 to 16 leaves both the boat direction and the wake offset
		// unchanged.
		if (dir >= 0 && dir <= 4)
		{
			m_InBoat.setDirection(6);
			m_WakeOffset = new Vector3(15f, 10f);
		}
		else if (dir > 4 && dir <= 8)
		{
			m_InBoat.setDirection(10);
			m_WakeOffset = new Vector3(15f, -10f);
		}
		else if (dir > 8 && dir <= 12)
		{
			m_InBoat.setDirection(14);
			m_WakeOffset = new Vector3(-15f, -10f);
		}
		else if (dir > 12 && dir <= 16)
		{
			m_InBoat.setDirection(2);
			m_WakeOffset = new Vector3(-15f, 10f);
		}
	}
	#endregion
}
