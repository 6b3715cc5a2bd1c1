/*
 * Drives a crow that sits idle on the field, flies to a dead seed resource to steal it, and flies
 * off screen to escape. PerformAIAction sets m_CurrentAction and starts a flight. When Step runs,
 * escape hands the crow back to its CrowSpawner or kills it, while steal makes it idle and
 * schedules StealAction 10 to 15 seconds later. Crows can be attached to a mother crow through
 * dynamic fields; they share her field, forward finished fake actions to her and escape with her.
 * When the fake action finishes, every crow in the group is counted toward the animal trophy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crow : ObstacleCreature {
	
	//Dynamic AI attributes
	private bool m_IsAlive;
	private CrowSpawner m_Spawner;
	private string m_CurrentAction = null;
	private ObjectBase m_StealItem;
	public bool IsAlive
	{
		get{return m_IsAlive;}
		set{ m_IsAlive = value;}
	}

	private bool m_CorrectDir = false;

	private bool m_CrowMini = false;
	public bool CrowMini
	{
		get{return m_CrowMini;}
		set{ m_CrowMini = value;}
	}

	private bool m_CrowNoSteal = false;
	public bool CrowNoSteal
	{
		get{return m_CrowNoSteal;}
		set{ m_CrowNoSteal = value;}
	}

	private bool[] m_CrowEscapeSections = new bool[4] {false, false, false, false};
	public bool[] CrowEscapeSections
	{
		get{return m_CrowEscapeSections;}
		set{ m_CrowEscapeSections = value;}
	}

	private int m_EscapeSectionsTrueCount = 0;

	private Crow m_MotherCrow;
	public Crow MotherCrow
	{
		get{return m_MotherCrow;}
		set{ m_MotherCrow = value;}
	}

	private List<Crow> m_AttachedCrows;

	/// <summary>
	/// -1 means no forced direction, and setIdle then picks a random one.
	/// </summary>
	private int m_ForceIdleDir = -1;

	/// <summary>
	/// Bounds in seconds for the random delay between the steal step and StealAction.
	/// </summary>
	private static float CROW_MIN_WAIT_FOR_STEAL = 10f;
	private static float CROW_MAX_WAIT_FOR_STEAL = 15f;
	
	protected override void Awake() {
		base.Awake();

		m_CurrentAction = null;
		m_CorrectDir = false;

		DynamicFields dynamicFields = GetComponent<DynamicFields>();
		if(dynamicFields != null)
		{
			if(dynamicFields.HasField("crowattachedto"))
			{
				// The mother is looked up by GameObject name and collects this crow in
				// AddAttachedCrow.
				Crow mother = GameObject.Find(dynamicFields.GetValue("crowattachedto")).GetComponent<Crow>();
				mother.AddAttachedCrow(this);
			}

			if(dynamicFields.HasField("forceidledir"))
			{
				string dir = dynamicFields.GetValue("forceidledir");

				// The directions map to even indices from 0 to 14, going clockwise from north; an
				// unknown string leaves -1.
				switch(dir)
				{
				case "N": m_ForceIdleDir = 0; break;
				case "NE": m_ForceIdleDir = 2; break;
				case "E": m_ForceIdleDir = 4; break;
				case "SE": m_ForceIdleDir = 6; break;
				case "S": m_ForceIdleDir = 8; break;
				case "SW": m_ForceIdleDir = 10; break;
				case "W": m_ForceIdleDir = 12; break;
				case "NW": m_ForceIdleDir = 14; break;
				}
			}
		}

		//Collider is deactivated for better _INPUT experience, it is only activated while the crow is sleeping
		m_Collider = GetComponent<CircleCollider2D>();
		m_Collider.enabled = false;

		//The crows are invisible and not at home when level is started
		m_IsAlive = true;
		IsAtHome = false;
		ChangeVisibility(true);
		
		// if there is dynamic fields data this has to go into post initialize otherwise will get Load() nullrefs
		StartCoroutine(PostInitialize());

		_sfx.SFX = "g_bird";
		_sfx.Interval = new Vector2(15,30);
	}

	// dynamic field data is only available one frame after Awake
	private IEnumerator PostInitialize(){
		yield return null; // skip frame
		
		UpdateSpeed();
		// Mini crows are not made idle here, so their collider stays off until a later
		// SwitchToIdle.
		if( !m_CrowMini){
			// random dir
			SwitchToIdle(m_ForceIdleDir);
		}
		
		// calc escape pattern numbers
		m_EscapeSectionsTrueCount = 0;
		// Counting after the skipped frame includes a CrowEscapeSections array that a spawner
		// assigns right after instantiation; SwitchToEscape uses this count.
		for(int i=0;i<4;i++){
			if( m_CrowEscapeSections[i] ){
				m_EscapeSectionsTrueCount++;
			}
		}

		LevelObject levelObj = m_FakeObstacle.ObjectLevelObject;

		float indicatorMod = levelObj.Balance.IndicatorWidthSizeMod;
		// A balance value of 0 is treated as 1, which gives an indicator width of 0.5.
		if(indicatorMod == 0f){
			indicatorMod = 1f;
		}
		m_FakeObstacle.IndicatorWidth = indicatorMod/2f;
		// The y of the indicator offset is flipped; for example, an offset of (0,2,0) places the
		// indicator 2 units below the crow.
		m_FakeObstacle.IndicatorPosition = this.transform.position +
												Vector3.Scale(m_FakeObstacle.ObjectLevelObject.Balance.IndicatorOffset, new Vector3(1, -1, 1));
	}

	public override string UniqueID {
		get{			
			// A crow owned by a spawner reports no ID. A free crow's ID joins its name and
			// position, for example crow_1.5_-2_creature.
			if(m_Spawner != null) {
				return null;
			} else {
				return string.Format ("{0}_{1}_{2}_creature", name, transform.position.x, transform.position.y);
			}
		}
	}

	public override void StateContextNotFound() {
		// A crow with a home does nothing when no saved state exists; any other crow goes back to
		// its spawner or is killed.
		if(m_Home!=null) {
			return;
		}

		if(m_Spawner!=null) {
			m_Spawner.CrowKilled(this);
		} else {
			killYourself();
		}
	}

	
	private void SwitchToIdle(int forceIdleDir = -1)
	{
		m_Collider.enabled = true;
		m_FakeObstacle.FakeDead = true;
		setIdle(forceIdleDir);
	}

	private void AddAttachedCrow(Crow crow)
	{
		if (m_AttachedCrows == null) {
			m_AttachedCrows = new List<Crow>();
		}

		// Only the first attachment starts PrepareCrowGroup. The coroutine waits a frame and then
		// walks the whole list, so all crows attached in the same frame are prepared.
		if (m_AttachedCrows.Count == 0) {
			StartCoroutine(PrepareCrowGroup());
		}

		m_AttachedCrows.Add(crow);
	}

	private IEnumerator PrepareCrowGroup()
	{
		//we need to wait until the grid has been initialized
		yield return null;

		foreach (Crow crow in m_AttachedCrows) {
			crow.m_FakeObstacle.clearFieldLock();
			// Each attached crow drops its own field lock and takes the mother's field, so the
			// whole group occupies one field.
			crow.m_FakeObstacle.ParentField = crow.ParentField = m_FakeObstacle.ParentField;
			crow.MotherCrow = this;
			(crow.m_FakeObstacle as CrowFake).MotherCrowFake = m_FakeObstacle as CrowFake;
		}
	}

	//---> ObstacleCreature
	public override void PerformAIAction(string action)
	{
		m_CurrentAction = action;
		// Both actions clear FakeDead and disable the collider, which undoes SwitchToIdle.
		if (action == "escape") 
		{
			m_FakeObstacle.FakeDead = false;
			m_Collider.enabled = false;
			SwitchToEscape();
			Singleton<AudioManager>.Instance.PlayFX("g_bird_steal_seeds", transform, 1.0f);
		} 
		else if (action == "steal") 
		{
			m_FakeObstacle.FakeDead = false;
			m_Collider.enabled = false;

			// A no-steal crow turns a steal into an escape, and the recursive call sets
			// m_CurrentAction to escape.
			if (m_CrowNoSteal)
			{
				PerformAIAction("escape");
				return;
			}

			ObjectBase stealItem = FindNearestStealableResource();
			Singleton<AudioManager>.Instance.PlayFX("g_bird_steal_seeds", transform, 1.0f);
			if (stealItem != null) 
			{
				FlyTo(stealItem);
				m_StealItem = stealItem;
				// Marking the item keeps FindNearestStealableResource from offering it to other
				// crows.
				m_StealItem.IsBeingStolen = true;
			} 
			else 
			{
				PerformAIAction("escape");
			}
		}
	}

	private void setIdle(int forceIdleDir)
	{
		m_Renderer.sortingLayerName = "Elements";
		if(forceIdleDir == -1)
		{
			forceIdleDir = RandomizeIdleDir();
		}

		setAnimation("General", "Idle", 1.0f, UnityEngine.Random.value, true);
		m_CreatureData.Direction = forceIdleDir;
	}

	private int RandomizeIdleDir()
	{
		// With int arguments, Range(0, 7) returns 0 to 6, so the result is one of 0, 2, ..., 12.
		return UnityEngine.Random.Range(0, 7)*2;
	}

	public void SetSpawner(CrowSpawner spawner) {
		m_Spawner = spawner;
	}

	protected override void UpdateSpeed()
	{
		if(m_CrowMini)
		{
			m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById("crowMini").Speed;
		}
		else
		{
			m_Speed = Singleton<BalanceManager>.Instance.GetCreatureById("crow").Speed;
		}
	}


	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		// Awake is the only place that clears m_CorrectDir, so the crow turns toward m_data.End
		// once, on the first physics step that has both a controller and move data.
		if (!m_CorrectDir && m_CreatureData.CurrentController != null && m_data != null) 
		{
			//Have to turn them otherwise the sprites look weird
			LookAt(m_data.End - Offset);
			m_CorrectDir = true;
		}

	}

	//---> CreatureBase
	public override string getRunAnimationName()
	{
		return "Fly";
	}

	public void SwitchToAttackMode()
	{
		// Switches to the balance entry named BalanceID plus Evil; for example, an ID of crow
		// becomes crowEvil.
		m_FakeObstacle.switchSubType(m_FakeObstacle.ObjectLevelObject.BalanceID+"Evil", false, false);
		m_FakeObstacle.clearFieldLock();
	}

	public void ResetAttackCrow()
	{
		// CrowSpawner calls this when it revives a pooled crow. It restores the alive state and
		// the fake counters, then starts a steal.
		m_IsAlive = true;
		m_CurrentAction = null;
		m_FakeObstacle.FakeDead = true;
		m_FakeObstacle.resetCreatureCounters();
		PerformAIAction("steal");
	}

	//---> ObstacleCreatureFake
	public override void OnFakeActionStarted()
	{
		// Pending steal and idle-end invokes are cancelled, and the steal item is released so any
		// crow may pick it again.
		if (IsInvoking("StealAction"))
		{
			CancelInvoke("StealAction");
		}

		if (IsInvoking("EndIdleAction"))
		{
			CancelInvoke("EndIdleAction");
		}

		if (m_StealItem != null) 
		{
			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
		}
	}

	public override void OnFakeActionFinished()
	{
		// An attached crow only forwards to its mother, which handles the whole group.
		if (m_MotherCrow != null) 
		{
			m_MotherCrow.OnFakeActionFinished();
			return;
		}

		base.OnFakeActionFinished();

		PerformAIAction("escape");

		SaveData data = Singleton<SaveManager>.Instance.ProfileData;
		// previousCount is taken before any increment, so a threshold crossed by the mother or by
		// any attached crow unlocks its tier. For example, 49 plus a mother and one attached crow
		// gives 51, which unlocks tier 2.
		int previousCount = data.TrophyData.TrophyAnimalCount;
		data.TrophyData.TrophyAnimalCount++;

		var social = Singleton<SocialManager>.Instance;
		if(Singleton<SocialManager>.Instance.IsProgressive) {
			var count = (float)data.TrophyData.TrophyAnimalCount;
			var total = (float)Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealAnimals").TrophyForGold;
			// For example, 75 against a gold target of 150 gives 50; the result is clamped to 0 to
			// 100.
			var percent = Mathf.Clamp(count/total*100f, 0f, 100f);
			
			social.ReportAchievement("trophyRealAnimals", percent, true);
		}
	
		if ((m_AttachedCrows != null) && (m_AttachedCrows.Count > 0))
		{
			foreach (Crow crow in m_AttachedCrows) 
			{
				crow.PerformAIAction("escape");
				data.TrophyData.TrophyAnimalCount++;
			}
		}

		if(previousCount<1 && data.TrophyData.TrophyAnimalCount>=1) {
			data.UnlockTrophy("trophyRealAnimals",1);
		}
		if(previousCount<50 && data.TrophyData.TrophyAnimalCount>=50) {
			data.UnlockTrophy("trophyRealAnimals",2);
		}
		if(previousCount<150 && data.TrophyData.TrophyAnimalCount>=150) {
			data.UnlockTrophy("trophyRealAnimals",3);
			// Without progressive reporting, the achievement is reported only at the top tier, as
			// 100 percent.
			if (!Singleton<SocialManager>.Instance.IsProgressive) 	{
				social.ReportAchievement("trophyRealAnimals", 100d, true);
			}
		}
	}
	
	//---> Own helpers for AI
	private void SwitchToEscape()
	{
		int x = 0;
		int y = 0;

		int section = 1;
		if (m_EscapeSectionsTrueCount > 0)
		{
			// pick runs from 1 to the enabled count and counts down over the enabled entries. For
			// example, with indices 1 and 3 enabled, a pick of 2 stops at index 3, which is the
			// top edge.
			int pick = UnityEngine.Random.Range(1, m_EscapeSectionsTrueCount + 1);
			for(int j=0; j < 4; j++)
			{
				if(m_CrowEscapeSections[j])
				{
					pick--;
					if(pick == 0)
					{
						section = j;
						break;
					}
				}
			}
		}
		else
		{
			// Without enabled sections, Range(1, 4) yields 1 to 3, so section 0 is never chosen
			// here.
			section = UnityEngine.Random.Range(1, 4);
		}

		switch (section) 
		{
			case 0: x = -800; y = UnityEngine.Random.Range(-500, 500); break;
			case 1: x = 800; y = UnityEngine.Random.Range(-500, 500); break;
			case 2: x = UnityEngine.Random.Range(-600, 600); y = -500; break;
			case 3: x = UnityEngine.Random.Range(-600, 600); y = 500; break;
		}

		FlyTo(new Vector3(x, y, transform.position.z));
	}	

	private void FlyTo(ObjectBase target) {
		FlyTo(target.transform.position);
	}
	
	private void FlyTo(Vector3 goal) {
		m_FakeObstacle.clearFieldLock();
		// The Clouds sorting layer is used during flight until setIdle sets Elements again.
		m_Renderer.sortingLayerName = "Clouds";
		m_data = new CreatureBase.MoveData();
		m_data.Begin = transform.position;
		// Offset is added to the end point, and FixedUpdate subtracts it again when it turns the
		// crow.
		m_data.End = goal + Offset;
		m_data.StartTime = Time.time;
		
		m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);
		setAnimation("General", getRunAnimationName(), 1.0f, 0.0f, true);
		
		LookAt(goal);
	}

	//---> From CreatureBase
	protected override void Step()
	{
		// While stealing, the crow and its fake obstacle take the item's field on every step.
		if (m_StealItem != null) {
			Field itemField = m_StealItem.ParentField;
			m_FakeObstacle.ParentField = itemField;
			ParentField = itemField;
		}

		base.Step();
		
		if (m_CurrentAction == "escape") 
		{
			// After an escape the crow counts as not alive and is returned to its spawner's pool
			// or killed.
			m_IsAlive = false;
			if (m_Spawner!=null) 
			{
				m_Spawner.CrowKilled(this);
			} 
			else 
			{
				killYourself();
			}
		} 
		else if (m_CurrentAction == "steal") 
		{
			SwitchToIdle(-1);

			float time = UnityEngine.Random.Range(CROW_MIN_WAIT_FOR_STEAL, CROW_MAX_WAIT_FOR_STEAL);
			Invoke("StealAction", time);
		}
	}

	private void StealAction()
	{
		m_StealItem.IsBeingStolen = false;

		// If the item is still dead and no creature was sent to it, the item and the crow's fake
		// are removed from the chain list wherever they are chained. The item is then made alive
		// and the crow escapes.
		if (m_StealItem.isDead() && !m_StealItem.areAnyCreaturesSent()) 
		{
			if (m_StealItem.Chained)
			{
				Singleton<ChainManager>.Instance.RemoveFromChainList(m_StealItem);
			}

			if (m_FakeObstacle.Chained)
			{
				Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
			}

			m_StealItem.makeAlive();
			PerformAIAction("escape");
		}
		else 
		{
			// Otherwise the crow drops the item and unchains only its own fake, and only when no
			// creatures are sent to it.
			if (!m_FakeObstacle.areAnyCreaturesSent() && m_FakeObstacle.Chained)
			{
				Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
			}

			m_StealItem.IsBeingStolen = false;
			m_StealItem = null;
			PerformAIAction("escape");
		}
	}

	private ObjectBase FindNearestStealableResource()
	{
		// Only objects tagged Stealable whose name contains seedRes are considered. Each must not
		// be marked as being stolen, must be dead and must have no creatures sent, and the nearest
		// by straight-line distance wins.
		GameObject[] resources = GameObject.FindGameObjectsWithTag("Stealable");
		
		float smallestDistance = 0;
		ObjectBase closestItem = null;
		ObjectBase	candidate = null;
		float currentDistance = 0;

		foreach (GameObject resource in resources) 
		{
			if (!resource.name.Contains("seedRes")) 
				continue;
			
			candidate = resource.GetComponent<ObjectBase>();
			if (!candidate.IsBeingStolen && candidate.isDead() && !candidate.areAnyCreaturesSent()) 
			{
				if (closestItem != null) 
				{
					currentDistance = Vector3.Distance(transform.position, candidate.transform.position);
					if (currentDistance < smallestDistance) 
					{
						closestItem = candidate;
						smallestDistance = currentDistance;
					}
				}
				else 
				{
					// The first candidate sets the baseline distance.
					closestItem = candidate;
					smallestDistance = Vector3.Distance(transform.position, candidate.transform.position);
				}
			}
		}
		
		return closestItem;
	}

	//---> ObjectBase
	public override int GetRaycastPriority()
	{
		return 3;
	}
}
