/*
 * Runs a level obstacle that player creatures work on until it leaves frame 0, which isDead treats
 * as the unfinished state, and reaches its living frame. OnCreatureArrived waits for all needed
 * creatures, then works out a work time, starts the animations, a progress bar and a fade overlay,
 * and schedules OnActionFinish by name with Invoke. OnBonusFastWork rescales whatever time is left
 * when the fast-work bonus event fires. OnActionFinish switches frames, counts trophies and runs
 * the per-ID effects in checkSpecialTags and checkSpecialCases, and only then swaps to the
 * m_SwitchType subtype if one is set. Save and Load store reachability and whether that swap
 * already happened, so Load can replay it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Obstacle : ObjectBase 
{
	/// <summary>
	/// Write-only flag; EnableForRaft also sets it to true. While it is true, isDead leaves the
	/// collider alone.
	/// </summary>
	public bool IsOnRaft {
		set {
			m_IsOnRaft = value;
		}
	}

	/// <summary>
	/// When set, this creature receives the work time at start and the finish callback.
	/// OnActionFinish then skips setting the living frame itself.
	/// </summary>
	public ObstacleCreature ControllingCreature {
		get {
			return m_ControllingCreature;
		}
		set {
			m_ControllingCreature = value;
		}
	}

	/// <summary>
	/// Prefab whose LevelObject and FrameAssist replace this obstacle's after its first finished
	/// action. switchObstacleSubtype clears it, so null means either no subtype or the swap is
	/// done.
	/// </summary>
	public GameObject m_SwitchType;
	/// <summary>
	/// Added to the position by switchObstacleSubtype and subtracted again in UniqueID, so the ID
	/// stays the same across the swap.
	/// </summary>
	public Vector2 m_SwitchTypeOffset;

	protected WaterTank m_RegisteredWaterTank;
	protected ParticleSystem m_RedEffect;
	/// <summary>
	/// Built up with |= from each arrived creature, so within this class it only ever turns from
	/// false to true.
	/// </summary>
	protected bool m_TankSlowdown;
	protected bool m_IsOnRaft;
	/// <summary>
	/// Level time in seconds when the current work started or was last rescaled by OnBonusFastWork.
	/// </summary>
	protected float m_ActionStartTime;
	/// <summary>
	/// Work time in seconds that the current OnActionFinish invoke was scheduled with.
	/// </summary>
	protected float m_CurrentActionTime;
	protected ProgressBar m_ProgressBar;
	protected FadingObject m_FadeObject;
	/// <summary>
	/// When true, OnActionFinish does not make ParentField reachable.
	/// </summary>
	protected bool m_BlockParentField;

	/// <summary>
	/// Sounds started in OnActionFinish, kept so OnDestroy can stop each one on this transform.
	/// </summary>
	private List<string> _loopingSFX = new List<string>();

	/// <summary>
	/// Sets up each kind of object's look and sound by ID, clears the raft flag, and subscribes to
	/// the fast-work bonus event.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// Hides the fountain's child 0 water jet at once (zero duration, zero alpha);
		// checkSpecialCases fades it back in when the work finishes.
		if (m_LevelObject.BalanceID == "Fountain" || m_LevelObject.BalanceID == "FountainVilla" || m_LevelObject.BalanceID == "FountainJill") {
			GameObject waterJet = transform.GetChild(0).gameObject;
			Utils.LeanFadeTo(waterJet, 0, 0, true, true, LeanTweenType.linear);
		}
		if (m_LevelObject.BalanceIDBase == "Geyser") {
			_sfx.SFX = "g_special_geyser";
			_sfx.Interval = new Vector2(15f, 30f);
		}
		else if (m_LevelObject.BalanceIDBase == "pathMud" || m_LevelObject.BalanceIDBase == "pathWood" || m_LevelObject.BalanceIDBase == "iceWood") {
			if (m_goalStars == null) {
				// Created only if missing, placed 5 units below the object.
				m_goalStars = (Instantiate(IngameMenu.Instance.m_GoalStarsPrefab, transform.position + new Vector3(0,-5), Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
			}
		}
		m_IsOnRaft = false;
		// Registered with this object as owner, so each BonusFastWork event reaches
		// OnBonusFastWork.
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastWork, this, (param) => {
			OnBonusFastWork();
		});
	}
	
	/// <summary>
	/// The position-based ID is used only once no subtype swap is pending. The position is
	/// truncated to int after the offset is removed. Example: name "Rock" at (110.7, 45.2) with
	/// offset (10, -5) gives "Rock_100_50".
	/// </summary>
	public override string UniqueID
	{
		get
		{
			if (m_SwitchType == null)
			{
				return string.Format("{0}_{1}_{2}", name, (int)(transform.position.x - m_SwitchTypeOffset.x), (int)(transform.position.y - m_SwitchTypeOffset.y));
			}
			else
			{
				return base.UniqueID;
			}
		}
	}
	
	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		// An object with no ParentField is saved as reachable.
		ctx["reachable"] = ParentField == null || ParentField.IsReachable;
		// True when the swap has happened, but also for objects that never had a subtype. Load
		// tells these apart by checking m_SwitchType.
		ctx["switchType"] = (m_SwitchType == null);
	}

	public override void Load(StateContext ctx)
	{
		// The swap is replayed before base.Load, so the subtype's frames, balance ID and shifted
		// position are in place when the saved state is restored.
		bool subtype = Convert.ToBoolean(ctx["switchType"]);

		if (subtype && m_SwitchType != null) { 
			switchObstacleSubtype();
		}
		base.Load(ctx);
		// A reachable field that was saved is opened again after load.
		if (Convert.ToBoolean(ctx["reachable"]) && ParentField != null) {
			ParentField.makeReachable(null);
		}

		// Finished objects that grant a bonus get their bonus button rebuilt, since OnActionFinish
		// will not run again for them.
		if ((!isDead()) && m_DynamicFields != null && m_DynamicFields.HasField("addbonus")) {
			BonusMenu.Instance.initButton(m_DynamicFields.GetValue("addbonus"));
		}

		if (!isDead()) {
			// Re-applies the finished-state visuals and effects for objects that were already
			// done.
			checkSpecialCases();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		AudioManager am = Singleton<AudioManager>.Instance;
		if (am != null) {
			foreach (string sound in _loopingSFX) {
				am.StopFX(sound, transform);
			}
		}
	}
	
	public virtual void RegisterWaterTank(WaterTank tank)
	{
		m_RegisteredWaterTank = tank;
	}
	
	/// <summary>
	/// Reports whether the object still needs work and keeps the collider in step when the object
	/// is not on a raft.
	/// </summary>
	public override bool isDead()
	{
		// Frame 0 counts as dead, the state creatures work on; any other frame counts as finished.
		int deadFrame = (m_FrameAssist.GetFrameForIsDead());
		
		// On a raft the result is returned early, so the collider keeps whatever EnableForRaft
		// set.
		if(m_IsOnRaft)
		{
			return deadFrame == 0;
		}
		
		if(deadFrame != 0)
		{
			// This turns off the colliders if the item is dead
			// So items that are not dead have colliders
			if(m_Collider2D != null) m_Collider2D.enabled = false;
		}
		else
		{
			// enable if alive
			if(m_Collider2D != null) m_Collider2D.enabled = true;
		}
		
		return deadFrame == 0;
	}

	/// <summary>
	/// Player creatures are counted through base.OnCreatureArrived. Only the arrival that completes
	/// the team starts the work, and only while the object is still unfinished.
	/// </summary>
	public override void OnCreatureArrived(CreatureBase creature) 
	{
		if (creature.IsPlayerCreature) 
		{
			base.OnCreatureArrived(creature);
			
			// Earlier arrivals idle until the last one comes.
			if (haveAllCreaturesArrived() == false) {
				creature.setIdle();
			}
			else if(isDead()) {

				// Work time comes in milliseconds. Example: 4000 becomes 4 s; with fast work it is
				// multiplied by the "fastWork" modifier.
				m_CurrentActionTime = Convert.ToSingle(getWorkTime()) / 1000.0f;
				if (BonusMenu.FastWork) {
					m_CurrentActionTime *= BonusMenu.Instance.GetModifier("fastWork");
				}

				// Starts at 1, so creature factors below 1 never shorten the work.
				float maxGameSpeedFactor = 1;

				// Example: factors 1.0 and 1.5 leave 1.5, turning 4 s into 6 s at the multiply
				// below.
				for (int i = 0; i < m_CreaturesArrived; i++) {
					float gsf = m_CreaturesArrivedTable[i].GetWorkTimeFactor();
					if (gsf > maxGameSpeedFactor) {
						maxGameSpeedFactor = gsf;
					}	
					
					if (m_CurrentActionTime != 0) { // m_CurrentActionTime == 0 for commentor, which should not trigger any animations
						if (BonusMenu.FastWork) {
							m_CreaturesArrivedTable[i].setAnimation("General", getObjectWorkAnimation(), BonusMenu.Instance.GetModifier("fastWork"), 0.0f, true);
						}
						else {
							m_CreaturesArrivedTable[i].setAnimation("General", getObjectWorkAnimation(), 1, 0.0f, true);
						}
					}
					
					// Every arrived creature is told the action started, even when the time is 0
					// and no animation was set.
					m_CreaturesArrivedTable[i].OnActionStarted(this);

					if (m_CreaturesArrivedTable[i].InBoat != null) {
						m_CreaturesArrivedTable[i].InBoat.rotateForJobBy90Deg();
					}

					m_TankSlowdown |= m_CreaturesArrivedTable[i].TankSlowdown;
				}
	
				// The slowest factor among the arrived creatures scales the whole job.
				m_CurrentActionTime *= maxGameSpeedFactor;

				if (m_ControllingCreature != null) {
					m_ControllingCreature.OnFakeCreatureArrived(m_CurrentActionTime);
				}

				CreateWorkEffect();
				// Start time recorded so OnBonusFastWork can subtract the time already worked.
				m_ActionStartTime = Time.timeSinceLevelLoad;

				// With zero time there is no progress bar and no overlay, but OnActionFinish is
				// still invoked below with zero delay.
				if (m_CurrentActionTime > 0) {

					m_ProgressBar = (Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
					m_ProgressBar.ActivateProgressBar(creature.transform.position, m_CurrentActionTime);

					// Create jet overlay
					switch (m_LevelObject.BalanceIDBase) {

					case "DemoPit":
					case "OxygenStation":
					case "DemoSmall":
					case "DemoBig":
					case "BurglarObjFake":
					case "WolfDynamic":
					case "WolfDynamicFrenzy":
					case "BurglarObjFakeFrenzy":
					case "ScorpionObjFakeFrenzy":
						break;

					default:
						// The overlay is created only if the living overlay frame index exists in
						// Frames and no water cost remains. It fades toward that frame over the
						// work time.
						if (getLivingOverlayFrame() < m_FrameAssist.Frames.Count() && getRemainingWaterCost() == 0) {
							m_FadeObject = (Instantiate(IngameMenu.Instance.m_FadeObjectPrefab, transform.position, transform.rotation) as GameObject).GetComponent<FadingObject>();
							m_FadeObject.ActivateFading(m_FrameAssist.Frames[getLivingOverlayFrame()], m_CurrentActionTime, this);
							// Uses the world scale so the overlay matches the object's on-screen
							// size.
							m_FadeObject.transform.localScale = transform.lossyScale;
						}
						break;
					}
				}
				
				// Scheduled by method name so OnBonusFastWork can find it with IsInvoking and
				// cancel it.
				Invoke("OnActionFinish", m_CurrentActionTime);
			}
		}
		else if (creature is ObstacleCreature) {

			(creature as ObstacleCreature).OnNonPlayerCreatureArrived();
		}
	}
	
	/// <summary>
	/// Acts only while OnActionFinish is pending, then reschedules it with the time that is left.
	/// </summary>
	protected virtual void OnBonusFastWork()
	{
		if (IsInvoking("OnActionFinish") == true) {
			CancelInvoke("OnActionFinish");
			// Animations restart at the bonus speed or at normal speed, whichever applies now.
			for(int i = 0; i < m_CreaturesArrived; i++)
			{
				if (BonusMenu.FastWork) {
					m_CreaturesArrivedTable[i].setAnimation("General", getObjectWorkAnimation(), BonusMenu.Instance.GetModifier("fastWork"), 0.0f, true);
				}
				else {
					m_CreaturesArrivedTable[i].setAnimation("General", getObjectWorkAnimation(), 1, 0.0f, true);
				}
			}
			
			float curTimeDelta = Time .timeSinceLevelLoad;
			// Example: a 6 s job started at t=10 with the bonus toggled at t=12 has 4 s left; a
			// modifier of 0.5 makes that 2 s.
			m_CurrentActionTime = m_CurrentActionTime - (curTimeDelta - m_ActionStartTime);
			// Reset so a later toggle measures elapsed time from this point.
			m_ActionStartTime = curTimeDelta;

			if (BonusMenu.FastWork) {
				m_CurrentActionTime *= BonusMenu.Instance.GetModifier("fastWork");
			}
			else {
				// When the bonus ends, dividing by the same modifier undoes the earlier multiply
				// on the time left.
				m_CurrentActionTime /= BonusMenu.Instance.GetModifier("fastWork");
			}

			// Kept between 0 and the raw work time in seconds, getWorkTime()/1000, without the
			// creature factor.
			m_CurrentActionTime = Math.Min(Math.Max(0, m_CurrentActionTime), Convert.ToSingle(getWorkTime()) / 1000.0f);

			if (m_ProgressBar != null) {
				m_ProgressBar.SetTime(m_CurrentActionTime);
			}
			
			if (m_FadeObject != null) {
				m_FadeObject.UpdateTime(m_CurrentActionTime);
			}
			
			Invoke("OnActionFinish", m_CurrentActionTime);
		}
	}

	/// <summary>
	/// Completes the work. The frame change, notifications and side effects run first,
	/// base.OnActionFinish runs near the end, and the subtype swap comes last, so every ID check
	/// here still sees the pre-swap type.
	/// </summary>
	protected override void OnActionFinish()
	{
		if (m_ControllingCreature != null) {
			m_ControllingCreature.OnFakeActionFinished();
		}
		else if (getRemainingWaterCost() == 0) {
			// The living frame is set only when no water cost remains; otherwise the frame is left
			// as it is.
			m_FrameAssist.Frame = getLivingFrame();
		}
		
		if (GameWorld.Instance.ThiefMode) {
			doThiefModeStuff();
		}
		
		for(int i = 0; i < m_CreaturesArrived; i++)
		{
			m_CreaturesArrivedTable[i].OnActionFinished(this);
		}

		// Each finished object with one of these building IDs adds one to the profile's building
		// counter.
		if (
			m_LevelObject.BalanceID == "WoodStand" ||
			m_LevelObject.BalanceID == "SeedStand" ||
			m_LevelObject.BalanceID == "ToolStand" ||
			m_LevelObject.BalanceID == "RockStand" ||
			m_LevelObject.BalanceID == "WaterStand" ||
			m_LevelObject.BalanceID == "StorageStand" ||
			m_LevelObject.BalanceID == "ExchangeOutpost" ||
			m_LevelObject.BalanceID == "GeneralStand" ||
			m_LevelObject.BalanceID == "GhostStand" ||
			m_LevelObject.BalanceID == "AnimalStand" ||
			m_LevelObject.BalanceID == "SecurityStand" ||
			m_LevelObject.BalanceID == "DemoStand" ||
			m_LevelObject.BalanceID == "SwitchStand" ||
			m_LevelObject.BalanceID == "WorkerShack" ||
			m_LevelObject.BalanceID == "SwitchableWorkerStand" ||
			m_LevelObject.BalanceID == "DiverStand" ||
			m_LevelObject.BalanceID == "InsectStand" ||
			m_LevelObject.BalanceID == "GeneralStand") 
		{
			SaveData data = Singleton<SaveManager>.Instance.ProfileData;
			data.TrophyData.TrophyBuildingsCount += 1;
			SocialManager socialManager = Singleton<SocialManager>.Instance;

			if (Singleton<SocialManager>.Instance.IsProgressive) {
				float p = data.TrophyData.TrophyBuildingsCount;
				float max = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBuildings").TrophyForGold;
				// Example: a count of 50 with TrophyForGold 200 reports 25%; counts past the
				// maximum are clamped to 100.
				float percentage = Mathf.Clamp((p / max) * 100, 0, 100);
				socialManager.ReportAchievement("trophyRealBuildings", percentage);
			}

			// Tiers unlock only on the exact counts 20, 100 and 200, so each fires once as the
			// counter passes it.
			switch (data.TrophyData.TrophyBuildingsCount) {
			case 20:
				data.UnlockTrophy("trophyRealBuildings", 1);
				break;
			case 100:
				data.UnlockTrophy("trophyRealBuildings", 2);
				break;
			case 200:
				if (!Singleton<SocialManager>.Instance.IsProgressive) {
					socialManager.ReportAchievement("trophyRealBuildings", 100);
				}
				data.UnlockTrophy("trophyRealBuildings", 3);
				break;
			}
		}
		
		if (m_LevelObject.BalanceID == "Bottle") 
		{
			// Calls DoRefill(8) on the WaterTank of every object tagged "WaterTanks".
			GameObject[] watertanks = GameObject.FindGameObjectsWithTag("WaterTanks");

			WaterTank watertank = null;
			
			// Refill using all WaterTank
			foreach(GameObject wt in watertanks)
			{
				watertank = wt.GetComponent<WaterTank>();
				watertank.DoRefill(8);			
			}		
		}
		
		if (m_LevelObject.BalanceID == "BuoyCoin") 
		{
			GameWorld.Instance.TrophyCoinsBuoyCollected += 1;
		}
		
		if (m_LevelObject.BalanceID == "BalloonCoin") 
		{
			GameWorld.Instance.TrophyCoinsBalloonCollected += 1;
		}
		
		if (Singleton<LevelManager>.Instance.LevelID == "m02")
		{
			if (m_LevelObject.BalanceID == "Boulder")
			{
				// Only on level "m02" does a finished Boulder hand over to its
				// Special_M02Controller.
				GetComponent<Special_M02Controller>().PerformM02Switch();
			}
		}
		
		checkSpecialTags();
		
		// Only one owner is notified: the stand if there is one, otherwise the Nicole owner.
		if (m_OwnerStand != null) {
			m_OwnerStand.restartSpawn ();	
		} else if (m_OwnerNicole) {
			m_OwnerNicole.ResourceCollected ();
		}
		
		// With a subtype pending, the field is not opened. The swap at the end clears
		// m_SwitchType, so a two-stage obstacle opens its field only when its second stage is
		// finished.
		if ((m_SwitchType == null) && !m_BlockParentField) {
			ParentField.makeReachable(null);
		}

		checkSpecialCases();

		EndWorkEffect();

		string sfx = null;

		// Picks the finish sound by BalanceIDBase; IDs not listed play nothing.
		switch(m_LevelObject.BalanceIDBase) {
		case "BearTrap":
			sfx = "g_special_beartrap";
			break;
		case "Fountain":
		case "FountainVilla":
		case "FountainJill":
		case "Lizard":
			sfx = "g_special_fountain";
			break;
		case "DrinkFountainA":
		case "DrinkFountainB":
			sfx = "g_special_drinkFountain";
			break;
		case "Sprinkler":
			sfx = "g_special_sprinkler";
			break;
		case "Waterwheel":
			sfx = "g_special_watermill";
			break;
		case "Windmill":
			sfx = "g_special_windmill";
			break;
		case "SailDock":
			sfx = "g_stand_ready";
			break;
		}

		if (!String.IsNullOrEmpty(sfx)) {
			Singleton<AudioManager>.Instance.PlayFX(sfx, transform, 1f);
			// Recorded so OnDestroy stops it; finishing more than once adds the same name again.
			_loopingSFX.Add(sfx);
		}

		base.OnActionFinish();
		
		// The swap happens last, turning this object into its next stage.
		if(m_SwitchType != null)
		{
			switchObstacleSubtype();
		}
	}

	/// <summary>
	/// Invoked after 0.5 s to put this switch back into its unfinished state so it can be worked
	/// again.
	/// </summary>
	private void ResetThiefModeSwitch()
	{
		makeDead();
	}
	
	/// <summary>
	/// Thief-mode logic driven by dynamic fields. It toggles the listed gates and checks the
	/// per-level puzzle end states; ExploraPuzzleSolved lets each puzzle complete only once.
	/// </summary>
	private void doThiefModeStuff()
	{
		if (m_DynamicFields == null) {
			return;
		}
		
		if (m_DynamicFields.HasField ("exploraignoreadd")) {
			// Falls back to 0 when the value is not an int.
			GameWorld.Instance.ExploraIgnore += m_DynamicFields.GetValue("exploraignoreadd").ToInt(0);
		}
		
		if (m_DynamicFields.HasField("exploraswitchgates")){
			// Counts switch uses; b05 and c10 grant their trophy only at or below a set number of
			// uses.
			GameWorld.Instance.ExploraModeTrophyPuzzleCounter += 1;

			List<ExploraModeGate> dead = new List<ExploraModeGate> ();
			List<ExploraModeGate> alive = new List<ExploraModeGate> ();

			// Space-separated object names; each one must exist and carry an ExploraModeGate.
			string[] gates = m_DynamicFields.GetValue ("exploraswitchgates").Split (' ');
			foreach(string gate in gates)
			{
				ExploraModeGate gateObject = GameObject.Find (gate).GetComponent<ExploraModeGate> ();
				if (gateObject.isDead ()) {
					dead.Add (gateObject);
				} else {
					alive.Add(gateObject);
				}
			}
		
			// Each gate flips: dead ones are made alive, alive ones are made dead.
			foreach(ExploraModeGate g in dead){
				g.makeAlive();
			}
			if (dead.Count > 0) {
				Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", transform.position, 1f);
			}
		
			foreach(ExploraModeGate g in alive){
				// A gate being made dead blocks its field unless its ExploraIgnore is nonzero and
				// no higher than the world value. Example: gate 2 with world 3 does not block;
				// with world 1 it blocks; gate 0 always blocks.
				if(g.ExploraIgnore == 0 || g.ExploraIgnore > GameWorld.Instance.ExploraIgnore) {
					g.ExploraBlockDir.makeBlocking(g.ParentField);  
				}
				g.makeDead();
			}
		
			if (!GameWorld.Instance.ExploraPuzzleSolved) {
				// Finished Level B05
				if (Singleton<LevelManager>.Instance.LevelID == "b05"){
					ObjectBase gate1 = GameObject.Find ("Gate1").GetComponent<ObjectBase> ();
					ObjectBase gate2 = GameObject.Find ("Gate2").GetComponent<ObjectBase> ();
					ObjectBase gate4 = GameObject.Find ("Gate4").GetComponent<ObjectBase> ();
					ObjectBase gate5 = GameObject.Find ("Gate5").GetComponent<ObjectBase> ();
					ObjectBase gate6 = GameObject.Find ("Gate6").GetComponent<ObjectBase> ();			
					if (!gate1.isDead() && !gate2.isDead () && !gate4.isDead () && !gate5.isDead () && !gate6.isDead ()){
						// Trophy only if the puzzle took at most 5 switch uses.
						if (GameWorld.Instance.ExploraModeTrophyPuzzleCounter <= 5) {
							Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPuzzleB05", 3);
							Singleton<SocialManager>.Instance.ReportAchievement("trophyRealPuzzleB05", 100);
						}
						GameObject.Find("Switch1").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("Switch2").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("Switch3").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("Switch4").GetComponent<ObjectBase>().makeAlive();
						// The gate's GoalType is changed before the ObjectActionFinish event is
						// fired with it.
						gate1.ObjectLevelObject.Balance.GoalType = "GateB05";
						Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, gate1);
						GameWorld.Instance.ExploraPuzzleSolved = true;
					} else {
						Invoke ("ResetThiefModeSwitch", 0.5f); // reactivate switch at the end
					}
				}
				// Finished Level C10
				else  if (Singleton<LevelManager>.Instance.LevelID == "c10"){
					ObjectBase gate1 = GameObject.Find ("Gate1").GetComponent<ObjectBase> ();
					ObjectBase gate4 = GameObject.Find ("Gate4").GetComponent<ObjectBase> ();
					ObjectBase gateX = GameObject.Find ("GateX").GetComponent<ObjectBase> ();
					ObjectBase gateBlue3 = GameObject.Find ("GateBlue3").GetComponent<ObjectBase> ();
					ObjectBase gateBlue4 = GameObject.Find ("GateBlue4").GetComponent<ObjectBase> ();
					if (!gate1.isDead() && !gate4.isDead () && !gateX.isDead () && !gateBlue3.isDead () && !gateBlue4.isDead ()){
						// Here the limit is 8 switch uses.
						if (GameWorld.Instance.ExploraModeTrophyPuzzleCounter <= 8) {
							Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPuzzleC10", 3);
							Singleton<SocialManager>.Instance.ReportAchievement("trophyRealPuzzleC10", 100);
						}
						GameObject.Find("Switch1").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("Switch2").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("Switch3").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("SwitchX").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("SwitchBlue1").GetComponent<ObjectBase>().makeAlive();
						GameObject.Find("SwitchBlue2").GetComponent<ObjectBase>().makeAlive();
						gateBlue3.ObjectLevelObject.Balance.GoalType = "GateC10";
						Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, gateBlue3);
						GameWorld.Instance.ExploraPuzzleSolved = true;
					} else {
						Invoke ("ResetThiefModeSwitch", 0.5f); // reactivate switch at the end
					}
				}
				// Finished Level X03
				else if (Singleton<LevelManager>.Instance.LevelID == "x03"){
					ObjectBase gate2 = GameObject.Find ("Gate2").GetComponent<ObjectBase> ();
					ObjectBase gateBlue2 = GameObject.Find ("GateBlue2").GetComponent<ObjectBase> ();
					ObjectBase gatePurple1 = GameObject.Find ("GatePurple1").GetComponent<ObjectBase> ();
					ObjectBase gatePurple2 = GameObject.Find ("GatePurple2").GetComponent<ObjectBase> ();
					ObjectBase gatePurple3 = GameObject.Find ("GatePurple3").GetComponent<ObjectBase> ();
					ObjectBase gatePurple4 = GameObject.Find ("GatePurple4").GetComponent<ObjectBase> ();
					ObjectBase gatePurpleX = GameObject.Find ("GatePurpleX").GetComponent<ObjectBase> ();			
					if (!gate2.isDead() && !gateBlue2.isDead () && !gatePurple1.isDead () && !gatePurple2.isDead () && !gatePurple3.isDead ()&& !gatePurple4.isDead()&& !gatePurpleX.isDead()){
						// x03 revives every Switch in the scene instead of named ones, and has no
						// trophy limit.
						Switch[] array = FindObjectsOfType<Switch>();
						foreach (Switch current in array)
						{
							current.makeAlive();
						}
						gatePurple4.ObjectLevelObject.Balance.GoalType = "GateX03";
						Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, gatePurple4);
						GameWorld.Instance.ExploraPuzzleSolved = true;
					} else {
						Invoke ("ResetThiefModeSwitch", 0.5f); // reactivate switch at the end
					}
				}
			}
		}
		
		// These checks run on any thief-mode finish with dynamic fields, not only for gate
		// switches. They open GateB once all five AntiAlarm objects are alive.
		if (!GameWorld.Instance.ExploraPuzzleSolved) {
			// Finished Level E08
			if (Singleton<LevelManager>.Instance.LevelID == "e08"){
				ObjectBase a1 = GameObject.Find ("AntiAlarm1").GetComponent<ObjectBase> ();
				ObjectBase a2 = GameObject.Find ("AntiAlarm2").GetComponent<ObjectBase> ();
				ObjectBase a3 = GameObject.Find ("AntiAlarm3").GetComponent<ObjectBase> ();
				ObjectBase a4 = GameObject.Find ("AntiAlarm4").GetComponent<ObjectBase> ();
				ObjectBase a5 = GameObject.Find ("AntiAlarm5").GetComponent<ObjectBase> ();			
				if (!a1.isDead() && !a2.isDead () && !a3.isDead () && !a4.isDead () && !a5.isDead ()){
					ObjectBase gateB = GameObject.Find ("GateB").GetComponent<ObjectBase> ();
					gateB.makeAlive();
					Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", gateB.transform.position, 1f);
					GameWorld.Instance.ExploraPuzzleSolved = true;
				}
			}
			
			// Finished Level X09
			if (Singleton<LevelManager>.Instance.LevelID == "x09"){
				ObjectBase a1 = GameObject.Find ("AntiAlarm1").GetComponent<ObjectBase> ();
				ObjectBase a2 = GameObject.Find ("AntiAlarm2").GetComponent<ObjectBase> ();
				ObjectBase a3 = GameObject.Find ("AntiAlarm3").GetComponent<ObjectBase> ();
				ObjectBase a4 = GameObject.Find ("AntiAlarm4").GetComponent<ObjectBase> ();
				ObjectBase a5 = GameObject.Find ("AntiAlarm5").GetComponent<ObjectBase> ();			
				if (!a1.isDead() && !a2.isDead () && !a3.isDead () && !a4.isDead () && !a5.isDead ()){
					ObjectBase gateB = GameObject.Find ("GateB").GetComponent<ObjectBase> ();
					gateB.makeAlive();
					Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", gateB.transform.position, 1f);
					GameWorld.Instance.ExploraPuzzleSolved = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Called from OnActionFinish and from Load for finished objects, so it both gives the finished
	/// look and runs its counters in both cases.
	/// </summary>
	private void checkSpecialCases()
	{
		// When the gate is found, the method returns here and skips every later case, including
		// the finishFX tags.
		if (m_LevelObject.Balance.SpecialTag == "gateOpen") {
			string gateID = m_DynamicFields.GetValue ("gateid");
			if (gateID != null) {
				GameObject gateObj = GameObject.Find (gateID);
				if (gateObj != null) {
					gateObj.GetComponent<ObjectBase> ().makeAlive ();
					Singleton<AudioManager>.Instance.PlayFX ("g_special_gate_open", gateObj.transform, 1f);
					return;
				}
			}
		}
		
		if (m_LevelObject.BalanceID == "Fountain" || m_LevelObject.BalanceID == "FountainVilla" || m_LevelObject.BalanceID == "FountainVillaLV" || m_LevelObject.BalanceID == "FountainJill")
		{
			GameObject waterJet = transform.GetChild(0).gameObject;
			waterJet.GetComponent<Renderer>().enabled = true;
			// Counterpart to Start: the jet is shown and faded to full alpha over 0.5 s.
			Utils.LeanFadeTo(waterJet, 1, 0.5f, true, true, LeanTweenType.linear);
		}
		else if (m_LevelObject.BalanceID == "Windmill")
		{
			GameObject windStreamGraphics = transform.GetChild(0).gameObject;
			windStreamGraphics.GetComponent<Renderer>().enabled = true;
		}
		else if (m_LevelObject.BalanceID == "Sprinkler")
		{
			GameObject sprinklerGraphics = transform.GetChild(0).gameObject;
			sprinklerGraphics.GetComponent<Renderer>().enabled = true;
		}
		else if (m_LevelObject.BalanceID == "AntiAlarm")
		{
			// Child 0 is destroyed. In level "a06" the shared counter goes up, and at exactly 5
			// the StudioGate is set to frame 1 and its alarm pulse stops.
			Destroy(transform.GetChild(0).gameObject);
			
			if (Singleton<LevelManager>.Instance.LevelID == "a06")
			{
				GameWorld.Instance.A06GateOpen =  GameWorld.Instance.A06GateOpen + 1;
			}
			
			if (GameWorld.Instance.A06GateOpen == 5)
			{
				//PLAY ANIMATION ON Gate
				GameObject gate = GameObject.Find ("StudioGate");

				FrameAssist frameAssist=gate.GetComponent<FrameAssist>();
				frameAssist.Frame = 1;
				
				//STOP PULSE ALARM ON Panel
				GameObject.Find ("AlarmPulseGate").GetComponent<ParticleSystem>().Stop();
			}
		}
		else if (m_LevelObject.BalanceID == "Geyser")
		{
			transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().Stop();
		}
		else if (m_LevelObject.BalanceID == "Alarm")
		{
			transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().Play();
		}
		else if (m_LevelObject.BalanceID == "BearTrap")
		{
			Utils.LeanFadeTo(gameObject, 0, 1.0f, true, true, LeanTweenType.linear);
		}
		else if (m_LevelObject.BalanceID == "DemoPit" || m_LevelObject.BalanceID == "OxygenStation")
		{
			makeDead();
		}	
		else if(m_LevelObject.BalanceID == "Piranhas" && Singleton<LevelManager>.Instance.LevelID.StartsWith("x")) {
			SaveData data = Singleton<SaveManager>.Instance.ProfileData;

			data.TrophyData.TrophyCEPriahnasCount += 1;
			SocialManager socialManager = Singleton<SocialManager>.Instance;

			if (Singleton<SocialManager>.Instance.IsProgressive) {
				float p = data.TrophyData.TrophyCEPriahnasCount;
				float max = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyCEPirahnas").TrophyForGold;
				float percentage = Mathf.Clamp((p / max) * 100, 0, 100);
				socialManager.ReportAchievement("trophyCEPirahnas", percentage);
			}

			switch (data.TrophyData.TrophyCEPriahnasCount) {
			case 1:
				data.UnlockTrophy("trophyCEPirahnas", 1);
				break;
			case 4:
				data.UnlockTrophy("trophyCEPirahnas", 2);
				break;
			case 8:
				if (!Singleton<SocialManager>.Instance.IsProgressive) {
					socialManager.ReportAchievement("trophyCEPirahnas", 100);
				}
				data.UnlockTrophy("trophyCEPirahnas", 3);
				break;
			}
		}
		else if(m_LevelObject.BalanceID == "DemoSmall" || m_LevelObject.BalanceID == "DemoBig") {
			SaveData data = Singleton<SaveManager>.Instance.ProfileData;
			data.TrophyData.TrophyRubbleCount += 1;
			SocialManager socialManager = Singleton<SocialManager>.Instance;

			if (Singleton<SocialManager>.Instance.IsProgressive) {
				float p = data.TrophyData.TrophyRubbleCount;
				float max = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealRubbles").TrophyForGold;
				float percentage = Mathf.Clamp((p / max) * 100, 0, 100);
				socialManager.ReportAchievement("trophyRealRubbles", percentage);
			}

			// Rubble tiers unlock at 1, 10 and 25; non-progressive platforms report 100% only at
			// 25.
			switch (data.TrophyData.TrophyRubbleCount) {
			case 1:
				data.UnlockTrophy("trophyRealRubbles", 1);
				break;
			case 10:
				data.UnlockTrophy("trophyRealRubbles", 2);
				break;
			case 25:
				if (!Singleton<SocialManager>.Instance.IsProgressive) {
					socialManager.ReportAchievement("trophyRealRubbles", 100);
				}
				data.UnlockTrophy("trophyRealRubbles", 3);
				break;
			}
		} else if(m_LevelObject.BalanceID == "ChestSilver" || m_LevelObject.BalanceID == "ChestSilverLock" || m_LevelObject.BalanceID == "ChestGold" || m_LevelObject.BalanceID == "ChestGoldLock") {
			Singleton<AudioManager>.Instance.PlayFX("g_special_chest_wooden", transform, 1f);
			
			SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
			ProfileLevelData levelData = profileData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
			
			// ChestFound limits counting to once per level. The first letter of the level ID picks
			// the counter, with full-trophy counts of 3, 8, 7, 8 and 8 for a to e; other letters
			// only mark the chest as found.
			if (!levelData.ChestFound) {
				levelData.ChestFound = true;
				switch(Singleton<LevelManager>.Instance.LevelID[0]) {
				case 'a':
					profileData.TrophyData.TrophyChestsCollectedA += 1;
					if (profileData.TrophyData.TrophyChestsCollectedA == 3) {
						profileData.UnlockTrophy ("trophyRealChestsA", 3);
						Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChestsA", 100);
					}
					break;
				case 'b':
					profileData.TrophyData.TrophyChestsCollectedB += 1;
					if(profileData.TrophyData.TrophyChestsCollectedB == 8) {
						profileData.UnlockTrophy ("trophyRealChestsB", 3);
						Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChestsB", 100);
					}
					break;
				case 'c':
					profileData.TrophyData.TrophyChestsCollectedC += 1;
					if(profileData.TrophyData.TrophyChestsCollectedC == 7) {
						profileData.UnlockTrophy ("trophyRealChestsC", 3);
						Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChestsC", 100);
					}
					break;
				case 'd':
					profileData.TrophyData.TrophyChestsCollectedD += 1;
					if(profileData.TrophyData.TrophyChestsCollectedD == 8) {
						profileData.UnlockTrophy ("trophyRealChestsD", 3);
						Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChestsD", 100);
					}					
					break;
				case 'e':
					profileData.TrophyData.TrophyChestsCollectedE += 1;
					if(profileData.TrophyData.TrophyChestsCollectedE == 8) {
						profileData.UnlockTrophy ("trophyRealChestsE", 3);
						Singleton<SocialManager>.Instance.ReportAchievement("trophyRealChestsE", 100);
					}
					break;
				}
			}
		}
		
		if(m_LevelObject.Balance.SpecialTag == "finishFXBig") {
			// The first call creates the effect 10 units below the object; later calls replay the
			// existing one.
			if(m_FinishFx == null) {
				m_FinishFx = (Instantiate(IngameMenu.Instance.m_UpgradeBigFxPrefab, transform.position + new Vector3(0,-10,0), Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
			}
			else {
				StartCoroutine(Utils.PlayEffect(m_FinishFx, true));
			}
		}
		
		if(m_LevelObject.Balance.SpecialTag == "finishFX") {
			if(m_FinishFx == null) {
				m_FinishFx = (Instantiate(IngameMenu.Instance.m_UpgradeFxPrefab, transform.position + new Vector3(0,-10,0), Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
			}
			else {
				StartCoroutine(Utils.PlayEffect(m_FinishFx, true));
			}
		}
	}

	/// <summary>
	/// Runs the trigger actions stored in dynamic fields. Each named target is looked up with
	/// GameObject.Find.
	/// </summary>
	private void checkSpecialTags()
	{
		if(m_DynamicFields == null) {
			return;
		}
		
		if (m_DynamicFields.HasField("callghostspawner")) {
			GhostSpawner gs = GameObject.Find (m_DynamicFields.GetValue("callghostspawner")).GetComponent<GhostSpawner> ();
			if (gs != null) {
				gs.onPathClear();
			}
		}
		
		if (m_DynamicFields.HasField("deactivateburglarspawner")) {
			VandalSpawner bs = GameObject.Find(m_DynamicFields.GetValue("deactivateburglarspawner")).GetComponent<VandalSpawner>();
			if (bs != null) {
				bs.dectivateSpawner();
			}
		}
		
		// Checks for a non-null value rather than using HasField like the other keys.
		if (m_DynamicFields.GetValue("triggerstory") != null) {
			Singleton<AudioManager>.Instance.PlayFX ("g_town_mystery_found", transform, 1f);
			IngameMenu.Instance.showStoryMenu (m_DynamicFields.GetValue("triggerstory"));
		}
		
		if (m_DynamicFields.HasField("addbonus")) {
			BonusMenu.Instance.addButton (m_DynamicFields.GetValue ("addbonus"), transform);
		}
		
		if (m_DynamicFields.HasField ("triggerdialogue")) {
			IngameMenu.Instance.TriggerDialogue (m_DynamicFields.GetValue ("triggerdialogue"));
		}
		
		if (m_LevelObject.Balance.SpecialTag == "steamer") {
			// Space-separated cloud object names; killCloud is called on each.
			string cloudIds = m_DynamicFields.GetValue("cloudid");
			if (cloudIds != string.Empty) {
				string[] cloudIdsArray = cloudIds.Split(' ');
				
				foreach (string cloudId in cloudIdsArray) {
					if (cloudId != null) {
						GameObject CloudObj = GameObject.Find(cloudId);
						Cloud CloudScript = CloudObj.GetComponent<Cloud>();
						CloudScript.killCloud();
					}
				}
			}
		} 
	}

	/// <summary>
	/// Copies Points and Frames from the subtype prefab, switches the balance type, and shifts by
	/// m_SwitchTypeOffset. Clearing m_SwitchType makes this run once and moves UniqueID to its
	/// position-based branch.
	/// </summary>
	protected virtual void switchObstacleSubtype() 
	{
		LevelObject lo = m_SwitchType.GetComponent<LevelObject>();
		FrameAssist fa = m_SwitchType.GetComponent<FrameAssist>();
	
		m_FrameAssist.Points = fa.Points;
		m_FrameAssist.Frames = fa.Frames;

		switchSubType(lo.BalanceID, true);
	
		// Set positional offset of obstacle
		transform.position = new Vector3(transform.position.x + m_SwitchTypeOffset.x,  transform.position.y + m_SwitchTypeOffset.y, transform.position.z);
		m_SwitchType = null;
	}
	
	/// <summary>
	/// Frame index for the fade overlay; subclasses can override it, and the default is 1.
	/// </summary>
	protected virtual int getLivingOverlayFrame()
	{
		return 1;
	}	
	
	/// <summary>
	/// Frame shown when finished work left no water cost; the default is 1.
	/// </summary>
	protected virtual int getLivingFrame()
	{
		return 1;
	}	
		
	/// <summary>
	/// For unfinished objects, adds Score plus ScoreExtra when the sum is nonzero and finishes at
	/// once without creature work.
	/// </summary>
	public virtual void OnFixAllButtonPressed()
	{
		if(isDead()) 
		{	
			int score = ObjectLevelObject.Balance.Score;
			score += ObjectLevelObject.Balance.ScoreExtra;
			
			if(score != 0) {
				GameWorld.Instance.addToScore(score);
			}
			
			OnActionFinish();
		}
	}
	
	/// <summary>
	/// Checks goals for the current type and then, while a swap is pending, also for the subtype by
	/// briefly swapping m_LevelObject; the original is always restored.
	/// </summary>
	public override void CheckGoals()
	{
		base.CheckGoals();
		
		if(m_SwitchType != null)
		{
			LevelObject oldLevelObject = m_LevelObject;
			m_LevelObject = m_SwitchType.GetComponent<LevelObject>();
			
			if(m_LevelObject != null)
			{
				
				base.CheckGoals();
			}
			m_LevelObject = oldLevelObject;
		}
	}
	
	public void EnableForRaft(bool enabled)
	{
		// Set to true whichever value is passed, so from now on isDead no longer manages the
		// collider.
		m_IsOnRaft = true;
		
		EnableCollision = enabled;
		
		if(m_Collider2D != null) {
			m_Collider2D.enabled = enabled;
		}
		else {
			Debug.Log("false");
		}
	}
}
