/*
 * Represents an upgradable home for workers: its level, starting from the editor frame and capped
 * by the current level's VanLev, sets the sprite frame, how many workers it spawns and the van
 * achievement progress. Start must run before Load, because Load tops up the inhabitant list that
 * Start creates; only the level is saved, and workers are re-spawned from it. Spawned workers go
 * to a neighbouring field, are registered as human resources and attached to the HomeObject,
 * except in Explora and Thief modes where they start away from home. A repeating Invoke timer can
 * grant the scarcest configured resource, and the BonusAddOneWorker event adds or removes one
 * bonus worker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Van : Obstacle
{
	public GameObject m_UpgradeIcon = null;
	public GameObject m_VanIndicator = null;

	public string m_ResGenTypes;
	public int m_ResGenTime;
	/// <summary>
	/// Enabled resource types by index: 0 tool, 1 seed, 2 wood, 3 rock; spawnResGen casts the index
	/// straight to ResourceType.
	/// </summary>
	bool[] m_bResGenResources;

	int m_level;
	/// <summary>
	/// Base balance ID captured in Start; each upgrade appends level + 1 to it, e.g. level 2
	/// selects the base ID followed by 3.
	/// </summary>
	string m_originalBalanceID;
	int m_maxLevel;
	List<Worker> m_inhabitants;
	/// <summary>
	/// Kept apart so SpawnCreature can leave it out when picking a character, and so the bonus
	/// toggle can reuse or remove it.
	/// </summary>
	Worker m_BonusWorker = null;

	public UnityEngine.Object[] m_spawnPrefabs = null;
	public UnityEngine.Object m_spawnPrefabThief = null;
	[SerializeField]
	UnityEngine.Object m_spawnPrefabAnimalFrenzy;
	HomeObject m_HomeObject;

	protected override void Awake ()
	{
		base.Awake ();
		// && binds tighter than ||, so the indicator is removed in thief mode, or in a frenzy mode
		// on any van not named Van1.
		if ((GameWorld.Instance.AnimalFrenzy || GameWorld.Instance.CoinFrenzy) && gameObject.name != "Van1" || GameWorld.Instance.ThiefMode) {
			Destroy (m_VanIndicator);
			m_VanIndicator = null;
		}
	}

	protected override void Start ()
	{
		base.Start ();

		m_HomeObject = GetComponent<HomeObject> ();
		m_HomeObject.ParentField = ParentField;
		m_HomeObject.RegisterOnHomeReturnDelegate (OnCreatureHomeArrived);

		m_inhabitants = new List<Worker> ();
		m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.VanLev;
		m_originalBalanceID = m_LevelObject.BalanceID;
		// An editor frame of 0 means level 1; init is true so setLevel spawns nothing and the loop
		// below spawns one worker per level without starting chained tasks.
		setLevel (m_FrameAssist.Frame + 1, true);

		for (int i = 0; i < m_level; i++) {
			SpawnCreature (true);
		}

		// With a frenzy in Explora or Thief mode only Van1 stays active and opens its neighbour;
		// without a frenzy the van is deactivated but its neighbour is still opened.
		if (GameWorld.Instance.ExploraMode || GameWorld.Instance.ThiefMode) {
			if (GameWorld.Instance.CoinFrenzy || GameWorld.Instance.AnimalFrenzy) {
				if (gameObject.name == "Van1") {
					ParentField.getNeighbor (0).makeReachable ();
				}
				else {
					gameObject.SetActive (false);
				}
			}
			else {
				gameObject.SetActive (false);
				ParentField.getNeighbor (0).makeReachable ();
			}
		} else {
			ParentField.getNeighbor (0).makeReachable ();
		}

		// SpawnCreature skips resource registration in frenzy modes, so the first worker is
		// registered here if its field is reachable, or else counted as a friend to unlock; this
		// needs at least one inhabitant, i.e. a level of 1 or more.
		if (GameWorld.Instance.CoinFrenzy) {
			CreatureBase worker = m_inhabitants [0];
			if (!worker.ParentField.IsReachable) {
				GameWorld.Instance.CoinFrenzyTotalFriends++;
				worker.ParentField.setCoinFrenzyWorkerNeedsUnlocking (worker);
			} else {
				Singleton<ResourceManager>.Instance.AddHumanResource (HumanResourceType.Worker, worker);
			}
		}

		if (GameWorld.Instance.AnimalFrenzy) {
			CreatureBase worker = m_inhabitants [0];
			if (!worker.ParentField.IsReachable) {
				GameWorld.Instance.AnimalFrenzyTotalFriends++;
				worker.ParentField.setCoinFrenzyWorkerNeedsUnlocking (worker);
			} else {
				// Registered as hunter or guard from the level's default creature; any other value
				// leaves the worker unregistered.
				string defaultWorker = Singleton<LevelManager>.Instance.CurrentLevel.DefaultCreature.ToLower ();
				if (defaultWorker == "animalhunter") {
					Singleton<ResourceManager>.Instance.AddHumanResource (HumanResourceType.Animalhunter, worker);
				} else if (defaultWorker == "securityguard") {
					Singleton<ResourceManager>.Instance.AddHumanResource (HumanResourceType.Securityguard, worker);
				}
			}
		}
		if (m_VanIndicator != null)
			m_VanIndicator.GetComponent<VanIndicator> ().SetLevel (m_level);
		
		Singleton<EventManager>.Instance.Bind (GameEvent.BonusAddOneWorker, this, (object param) => {
			OnBonusAddOneWorker ();
		});
	}

	public override void Save (StateContext ctx)
	{
		base.Save (ctx);
		ctx ["level"] = m_level;
	}

	public override void Load (StateContext ctx)
	{
		base.Load (ctx);
		// setLevel with init false already spawns one worker when lvl > 0; the loop then tops up
		// to lvl, and a bonus worker in the list counts toward it.
		int lvl = Convert.ToInt32 (ctx ["level"]);
		if (lvl != m_level) {
			setLevel (lvl, false);
		}
		// do not save workers, but workers could have been destroyed in andOfLevel
		while (m_inhabitants.Count < lvl) {
			SpawnCreature (false);
		}

	}

	public override void Postload ()
	{
		base.Postload ();
		// Reopens the neighbour field after loading, as Start does.
		ParentField.getNeighbor (0).makeReachable ();
	}

	void setLevel (int level, bool init)
	{
		m_level = level;
		// Level 0 skips the subtype switch, the spawn and the icon update.
		if (level > 0) {
			// While the van is below its maximum level it switches to the balance entry of the
			// next upgrade, and the upgrade icon is shown only in that case.
			if (isDead ()) {
				switchSubType (m_originalBalanceID + (level + 1), false, false);
			}
			if (!init)
				SpawnCreature ();
			Utils.SetVisible (m_UpgradeIcon, isDead ());
		}
		SetFrame (getLivingFrame ());
        
		if (Singleton<SocialManager>.Instance.IsProgressive) {
            // value between 0 and 100
			float levels = level;
			float totalLevels = 4;
			// Progress is the level out of 4 as a percentage, e.g. level 2 gives 50 and level 5 is
			// clamped to 100.
			float progress = Mathf.Clamp (levels / totalLevels * 100f, 0f, 100f);
			Singleton<SocialManager>.Instance.ReportAchievement ("trophyRealVan", progress, true);
		}
		
        // Trophy tiers 1 to 3 unlock at levels 2 to 4; level 4 also reports the achievement as
        // complete.
        switch(level)
		{
			case 2:
				Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealVan", 1);
			break;
			
		case 3:
				Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealVan", 2);
			break;
			
		case 4:
				Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealVan", 3);
				Singleton<SocialManager>.Instance.ReportAchievement ("trophyRealVan", 100, true);
			break;
        }
	}

	protected override int getLivingOverlayFrame ()
	{
		return m_level;
	}

	protected override int getLivingFrame ()
	{
		return m_level - 1;
	}

	/// <summary>
	/// True while a further upgrade is possible, e.g. with VanLev 3, levels 1 and 2 count as dead
	/// and level 3 does not.
	/// </summary>
	public override bool isDead ()
	{
		return m_level < m_maxLevel;
	}

	protected override void OnActionFinish ()
	{
		base.OnActionFinish ();
		// A finished upgrade action raises the level by one, which also spawns one more worker.
		setLevel (m_level + 1, false);
		if (m_VanIndicator != null)
			m_VanIndicator.GetComponent<VanIndicator> ().SetLevel (m_level);
	}

	protected override void OnOutroDialogue ()
	{
		stopResgen ();
	}

	void SpawnCreature (bool init = false)
	{
		Field freeField = null;
		// The first neighbour is used unless there are several and it carries a restriction, in
		// which case the second is used.
		if (ParentField.Neighbors.Length == 1) {
			freeField = ParentField.getNeighbor (0);
		} else {
			if (ParentField.getNeighbor (0).RestrictFor != null) {
				freeField = ParentField.getNeighbor (1);
			} else {
				freeField = ParentField.getNeighbor (0);
			}
		}

		string headName = string.Empty;

		//spawn a character based on its VanNumber field in the level's config file.
		GameObject newObj;
		string[] vanCharacters = Singleton<LevelManager>.Instance.CurrentLevel.VanCharacters;

		// If there is some bonus worker this shouldn't count as character
		int bonusWorker = (m_BonusWorker == null) ? 0 : 1;
		// In frenzy modes the character comes from the van's own number, e.g. Van2 uses
		// vanCharacters[1]; otherwise from the count of regular inhabitants, so with two
		// characters the first two workers get them and later ones the plain "worker" head.
		if (GameWorld.Instance.CoinFrenzy || GameWorld.Instance.AnimalFrenzy) {
			int vanNr = Utils.ToInt (this.gameObject.name.Replace ("Van", string.Empty), 0);
			//catch exception when there are too many characters for Vans in character array compared to actual number of vans
			if (vanNr <= vanCharacters.Length) {
				headName = "worker" + vanCharacters [vanNr - 1];
			} else {
				headName = "worker";
			}
		} else if (m_inhabitants.Count - bonusWorker < vanCharacters.Length) {
			headName = "worker" + vanCharacters [m_inhabitants.Count - bonusWorker]; 
		} else {
			headName = "worker";
		}

		if (GameWorld.Instance.AnimalFrenzy) {
			newObj = Instantiate (m_spawnPrefabAnimalFrenzy, freeField.transform.position, Quaternion.identity) as GameObject;
		} else {
			// First throws if no prefab has the chosen name, so m_spawnPrefabs must hold one for
			// every head name the level config can produce.
			newObj = Instantiate (m_spawnPrefabs.First (x => x.name == headName), freeField.transform.position, Quaternion.identity) as GameObject;
		}
		Worker newMainBase = newObj.GetComponent<Worker> ();
		newMainBase.setHome (m_HomeObject);
		newMainBase.ParentField = freeField;

		m_inhabitants.Add (newMainBase);
		if (!GameWorld.Instance.CoinFrenzy && !GameWorld.Instance.AnimalFrenzy) {
			Singleton<ResourceManager>.Instance.AddHumanResource (HumanResourceType.Worker, newMainBase);
		}

		if (m_RegisteredWaterTank != null) {
			newMainBase.RegisterWaterTank (m_RegisteredWaterTank);
		}

		// Named after the current Worker count, so the name reflects the registration just above
		// when it happened.
		newObj.name = "worker" + (Singleton<ResourceManager>.Instance.GetHumanResourceCount (HumanResourceType.Worker)).ToString ();

		// Workers spawned during Start take no chained task; later ones do.
		if (!init) {
			Singleton<ChainManager>.Instance.startNextChainedTask (newMainBase);
		}

		// In Explora and Thief modes the worker starts away from home, with no HomeObject and
		// idle; thief mode also records it and the van's field as its starting position.
		if (GameWorld.Instance.ExploraMode || GameWorld.Instance.ThiefMode) {
			if (GameWorld.Instance.ThiefMode) {
				GameWorld.Instance.ThiefModeWorker = newMainBase;
				//register thief's starting pos
				newMainBase.ThiefModeStartingPosition = ParentField;
			}
			

			newMainBase.IsAtHome = false;
			newMainBase.setHome (null);
			newMainBase.setIdle ();
		} else {
			m_HomeObject.AddHead (newMainBase, headName);
		}
	}

	public void triggerResgen ()
	{
		string[] lesResources;
		// Dynamic field values take precedence over the inspector values; with neither source the
		// timer is never started.
		if (m_DynamicFields != null && m_DynamicFields.HasField ("resgentime") && m_DynamicFields.HasField ("resgentypes")) {
			m_ResGenTime = Convert.ToInt16 (m_DynamicFields.GetValue ("resgentime"));
			lesResources = m_DynamicFields.GetValue ("resgentypes").ToLower ().Split (' ');
		} else if (m_ResGenTime != 0 && m_ResGenTypes != string.Empty) {
			lesResources = m_ResGenTypes.ToLower ().Split (' ');
		} else {
			return;
		}

		m_bResGenResources = new bool [4];
		// Types are space separated and case-insensitive; unknown words are ignored.
		foreach (string res in lesResources) {
			if (res == "tool") {
				m_bResGenResources [0] = true;
			} else if (res == "seed") {
				m_bResGenResources [1] = true;
			} else if (res == "wood") {
				m_bResGenResources [2] = true;
			} else if (res == "rock") {
				m_bResGenResources [3] = true;
			}
		}

		beginResGenSpawn ();
	}

	void beginResGenSpawn ()
	{
		Invoke ("spawnResGen", m_ResGenTime);
	}

	void spawnResGen ()
	{
		// While the level hasn't started or the tutorial is showing, this tick grants nothing and
		// only reschedules itself.
		if (!GameWorld.Instance.IsLevelStarted || Tutorial.Instance.Shown) {
			beginResGenSpawn ();
			return;
		}
		
		int lowestPossibleResource = 0;
		int lowestPossibleResourceValue = -1;
		// Picks the enabled type with the lowest stock, keeping the earlier index on ties, e.g.
		// seed 5 and wood 3 gives wood; with no type enabled, index 0 is granted.
		for (int i = 0; i < 4; i++) {
			if (m_bResGenResources [i]) {
				int thisResource = Singleton<ResourceManager>.Instance.GetResource ((ResourceType)i);
				if (lowestPossibleResourceValue == -1 || (thisResource < lowestPossibleResourceValue)) {
					lowestPossibleResource = i;
					lowestPossibleResourceValue = thisResource;
				}
			}
		}
		
		//create 1 resource of the lowest type
		int[] resources = {
			0,
			0,
			0,
			0,
			0
		};
		resources [lowestPossibleResource] = 1;
		
		Singleton<ResourceManager>.Instance.AddResources (resources, gameObject);
		// Reschedules itself, so generation repeats every m_ResGenTime seconds until stopResgen
		// cancels it.
		beginResGenSpawn ();
		
	}

	protected void stopResgen ()
	{
		if (IsInvoking ("spawnResGen"))
			CancelInvoke ("spawnResGen");
	}

	protected override void OnDestroy ()
	{
		ObjectBase.RemoveObjectFromCollisionSet (this);
		// Only empties the list; the worker objects themselves are not destroyed here.
		if (m_inhabitants != null) {
			m_inhabitants.Clear ();
		}
		base.OnDestroy ();
	}

	protected override void OnLevelFinished ()
	{
		base.OnLevelFinished ();
		stopResgen ();
		// On a happy end only the first inhabitant found at home is sent out and made happy.
		if (Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd) {
			foreach (Worker w in m_inhabitants) {
				if (w.IsAtHome) {
					w.IsAtHome = false;
					w.setHappy ();
					break;
				}
			}
		}

	}


	/// <summary>
	/// Same steps as setLevel, without the achievement and trophy reporting.
	/// </summary>
	public void setExactLevel (int level, bool init)
	{
		m_level = level;
		if (level>0) {
			if (isDead ()) {
				switchSubType (m_originalBalanceID + (level + 1), false, false);
			}
			if (!init)
				SpawnCreature ();
			Utils.SetVisible (m_UpgradeIcon, isDead ());
		}
	    SetFrame (getLivingFrame ());
	}

	public void OnFinishButtonAppeared ()
	{
		// Frenzy modes never restart the indicator here.
		if (m_VanIndicator != null && !GameWorld.Instance.CoinFrenzy && !GameWorld.Instance.AnimalFrenzy) {
			m_VanIndicator.GetComponent<VanIndicator> ().StartIndicator ();
		}
	}

	#region Bonus

	public override void RegisterWaterTank (WaterTank tank)
	{
		base.RegisterWaterTank (tank);
		// Passes the tank to current inhabitants; workers spawned later get it in SpawnCreature
		// through m_RegisteredWaterTank.
		foreach (Worker x in m_inhabitants) {
			x.RegisterWaterTank (tank);
		}
	}

	public void OnBonusAddOneWorker ()
	{
		// Add bonus worker and init or activate
		if (BonusMenu.AddOneWorker && m_BonusWorker == null) {
			GameObject newObj;
			// Spawned from the first prefab at the first neighbour's position but given the van's
			// own field as ParentField, and counted as at home straight away.
			newObj = Instantiate (m_spawnPrefabs [0], ParentField.getNeighbor (0).GetComponent<Transform> ().position, Quaternion.identity) as GameObject;
			Worker newMainBase = newObj.GetComponent<Worker> ();
			newMainBase.setHome (m_HomeObject);
			newMainBase.ParentField = ParentField;
			// set bonus worker on and keep track of this worker
			newMainBase.IsBonusWorker = true;
			m_inhabitants.Add (newMainBase);
			m_BonusWorker = newMainBase;
			newMainBase.IsAtHome = true;
			Singleton<ResourceManager>.Instance.AddHumanResource (HumanResourceType.Worker, newMainBase);
			newObj.name = "worker" + (Singleton<ResourceManager>.Instance.GetHumanResourceCount (HumanResourceType.Worker)).ToString ();
			m_HomeObject.AddHead (newMainBase, "worker");
			Singleton<ChainManager>.Instance.startNextChainedTask (m_BonusWorker);
		} else if (BonusMenu.AddOneWorker && m_BonusWorker != null) {
			m_BonusWorker.BlockActions = false;
			Singleton<ResourceManager>.Instance.AddHumanResource (HumanResourceType.Worker, m_BonusWorker);
			m_BonusWorker.Busy = true;
			Singleton<ChainManager>.Instance.startNextChainedTask (m_BonusWorker);
		} else if (!BonusMenu.AddOneWorker && m_BonusWorker != null) {
			Singleton<ResourceManager>.Instance.SubtractHumanResources (m_BonusWorker);
			Singleton<ChainManager>.Instance.UpdateChainListAfterRemove ();
			// set bonus worker off
			m_BonusWorker.Busy = true;
			if (m_BonusWorker.IsAtHome) {
				RemoveBonusWorker ();
			} else {
			m_BonusWorker.BlockActions = true;
			}
		}
	}

	public void OnCreatureHomeArrived (CreatureBase creature)
	{
		// Reached through the HomeObject return delegate registered in Start; completes a removal
		// that waited because the bonus worker was away.
		if (creature == m_BonusWorker && !BonusMenu.AddOneWorker) {
			RemoveBonusWorker ();
		}
	}

	public void RemoveBonusWorker ()
	{
		// Requires a bonus worker; clearing m_BonusWorker lets the next enable create a new one.
		m_inhabitants.Remove (m_BonusWorker);
		m_BonusWorker.ParentField.makeReachable ();
		m_HomeObject.RemoveHead (m_BonusWorker);
		m_BonusWorker.CancelInvoke ();
		Destroy (m_BonusWorker.gameObject);
		m_BonusWorker = null;
	}

	#endregion
}
