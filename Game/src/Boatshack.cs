/*
 * Builds a boatshack that owns a set of boats, sized by m_BoatCount or by a "boatcount" dynamic
 * field. The boats are instantiated at Start whatever the state. Whenever the shack stands, either
 * at start, after a load or once its build action finishes, the front sprite is shown and each
 * boat is spawned without touching field reachability. Each finished action also advances the pier
 * trophy count.
 */
using UnityEngine;

public class Boatshack : Obstacle
{
	public GameObject m_Front;
	public GameObject m_BoatPrefab;

	public int m_BoatCount;
	private Boat[] m_Boat;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		// The level data's "boatcount" replaces the inspector value.
		if (m_DynamicFields != null && m_DynamicFields.HasField("boatcount"))
		{
			m_BoatCount = Utils.ToInt(m_DynamicFields.GetValue("boatcount"), 0);
		}

		// Boats are created even for an unbuilt shack, so a later build can spawn them.
		m_Boat = new Boat[m_BoatCount];

		for (int i = 0; i < m_BoatCount; ++i)
		{
			GameObject boatobj = Instantiate(m_BoatPrefab, transform.position, Quaternion.identity) as GameObject;
			m_Boat[i] = boatobj.GetComponent<Boat>();
		}

		if (!isDead())
		{
			m_Front.SetActive(true);
			m_Front.GetComponent<SpriteRenderer>().sortingLayerName = "Particle";
			// Invoked a frame later, so each new boat's own Start has run first.
			Invoke("SpawnBoats", 0f);
		}
	}

	public override void Load (StateContext ctx)
	{
		base.Load (ctx);

		// After a load the boats are spawned immediately, without the delayed Invoke used at
		// start.
		if (!isDead())
		{
			m_Front.SetActive(true);
			SpawnBoats();
		}
	}

	/// <summary>
	/// Passing true skips making each boat's field reachable.
	/// </summary>
	private void SpawnBoats()
	{
		for (int i = 0; i < m_BoatCount; ++i)
		{
			m_Boat[i].spawnBoat(true);
		}
	}

	protected override void OnActionFinish()
	{
		{//TROPHY BOATSHACK BUILD STUFF.
			SaveData sdata = Singleton<SaveManager>.Instance.ProfileData;
			
			sdata.TrophyData.TrophyBoatshackCount++;
			SocialManager sm = Singleton<SocialManager>.Instance;

			if (Singleton<SocialManager>.Instance.IsProgressive)
			{
				float cur = (float)sdata.TrophyData.TrophyBoatshackCount;
				float max = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealPier").TrophyForGold;
				
				float res = Mathf.Clamp((cur / max) * 100.0f, 0.0f, 100.0f);
				
				sm.ReportAchievement("trophyRealPier", res);
			}
			
			switch (sdata.TrophyData.TrophyBoatshackCount)
			{
			case 1:
				sdata.UnlockTrophy("trophyRealPier", 1);
				break;
			case 10:
				sdata.UnlockTrophy("trophyRealPier", 2);
				break;
			case 25:
				sdata.UnlockTrophy("trophyRealPier", 3);

				if (!Singleton<SocialManager>.Instance.IsProgressive)
				{
					sm.ReportAchievement("trophyRealPier", 100);
				}

				break;
			}
		}

		// The base finishes the action before the front is layered as Particle and the boats
		// spawn.
		base.OnActionFinish();
		m_Front.SetActive(true);
		m_Front.GetComponent<SpriteRenderer>().sortingLayerName = "Particle";
		SpawnBoats();
	}
}
