using UnityEngine;
using System;
using System.Collections.Generic;

public class CrowSpawner : StateBehaviour {

	public GameObject m_SpawnCrowPrefab;
	public GameObject m_SpawnCrowMiniPrefab;

	private bool m_SpawnerActive;	

	private int m_SpawnChance;
	private int m_SpawnLimit;
	private float m_SpawnTimeMin;
	private float m_SpawnTimeMax;

	bool m_CrowMini = false;
	bool m_CrowNoSteal = false;
	bool[] m_CrowEscapeSections = new bool[4] {false, false, false, false};
	
	int m_CrowPosToleranceX = -1;
	int m_CrowPosToleranceY = -1;

	//Spawned Crows List
	private List<Crow> m_Crows;
	private int m_CrowsSpawned;
	
	private Field ParentField;
	
	protected void Start() {
		Utils.SetVisible(gameObject, false);
		
		//Initialize Crows List
		m_Crows = new List<Crow>();
		
		m_SpawnerActive = false;

		//Dynamic parameters from Unity object
		DynamicFields d = GetComponent<DynamicFields>();
		if(d != null) {
			//Chance when a crow is spawned
			if(d.HasField("spawnchance")) {
				m_SpawnChance = Utils.ToInt(d.GetValue("spawnchance"), 0);
			} else {Debug.LogError("Crow spawner error: no spawnChance value set");}
			
			//Maximum of distributed crows
			if(d.HasField("spawnlimit")) {
				m_SpawnLimit = Utils.ToInt(d.GetValue("spawnlimit"), 0);
			} else {Debug.LogError("Crow spawner error: no spawnLimit value set");}
			
			//Time for spawning the next crow
			if(d.HasField("spawntime")) {
				Vector2 spawnTime = Utils.ToVector2(d.GetValue("spawntime"));
				m_SpawnTimeMin = spawnTime.x;
				m_SpawnTimeMax = spawnTime.y;				
			} else {Debug.LogError("Crow spawner error: no spawnTime values set");}

			//Set to true if this crow spawns the mini version on spawn
			if(d.HasField("crowmini")) {
				m_CrowMini = d.GetValue("crowmini") == "true";
			}
			
			//Set to true if this crow instantly escapes
			if(d.HasField("crownosteal")) {
				m_CrowNoSteal = d.GetValue("crownosteal") == "true";
			}
			
			//Position Tolerance of spawn position of the crow
			if(d.HasField("crowpostolerance")) {
				string[] nrs = d.GetValue("crowpostolerance").Split(' ');
				// Each tolerance value is halved so the spawn point varies by plus or minus half
				// of it; for example, 40 gives plus or minus 20.
				m_CrowPosToleranceX = Convert.ToInt16(nrs[0])/2;
				m_CrowPosToleranceY = Convert.ToInt16(nrs[1])/2;
			}
			
			//Adjust the escaping sections the crow takes
			if(d.HasField("crowescapesections")) {
				string[] nrs = d.GetValue("crowescapesections").Split(' ');
				foreach(string nr in nrs)
				{
					// Sections are given 1-based in the data and stored 0-based.
					m_CrowEscapeSections[Convert.ToInt16(nr)-1] = true;
				}
			}
		}

		//Spawn prespecified amount of crows
		m_CrowsSpawned = 0;
		// The whole pool is built up front as hidden crows, as many as the spawn limit.
		for(int i = 0; i < m_SpawnLimit; i ++) {
			m_Crows.Add(SpawnCreature());
		}
		
		ActivateSpawner();
	}
	
	//---> StateBehaviour
	public override string UniqueID {
		get {
			return string.Format ("{0}_{1}_{2}", name, transform.position.x, transform.position.y);
		}
	}
	
	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["spawnerActive"] = m_SpawnerActive;
	}
	
	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		if(Convert.ToBoolean(ctx["spawnerActive"])) 
		{
			ActivateSpawner();
		}
	}

	//Spawns a crow-object from the crow prefab
	private Crow SpawnCreature()
	{
		//Check which prefab we should spawn
		GameObject creature;
		if(m_CrowMini)
		{
			creature = Instantiate(m_SpawnCrowMiniPrefab, transform.position, Quaternion.identity) as GameObject;
		}
		else
		{
			creature = Instantiate(m_SpawnCrowPrefab, transform.position, Quaternion.identity) as GameObject;	
		}

		Crow crow = creature.GetComponent<Crow>();
		
		//Set Attributes
		crow.CrowMini = m_CrowMini;
		crow.CrowNoSteal = m_CrowNoSteal;
		// All crows share this one array, so a change to it reaches every crow of the spawner.
		crow.CrowEscapeSections = m_CrowEscapeSections;
		crow.setHome(GetComponent<HomeObject>());
		crow.SetSpawner(this);
		crow.SwitchToAttackMode();
		crow.IsAlive = false;

		//IMPORTANT: otherly child gameobjects are visible
		Utils.SetVisible(crow.gameObject, false);
		// The crow is faded to zero right away, so a later fade-in starts from full transparency.
		Utils.LeanFadeTo(crow.gameObject, 0.0f, 0.0f, true, true, LeanTweenType.linear); 
		return crow;
	}
	
	public void dectivateSpawner() 
	{
		if (!m_SpawnerActive) {
			return;
		}
		
		m_SpawnerActive = false;
	}
	
	public void ActivateSpawner() 
	{
		if (m_SpawnerActive) {
			return;
		}
		
		m_SpawnerActive = true;
		BeginCrowSpawnEvent();
	}

	private void BeginCrowSpawnEvent()
	{
		// The next spawn attempt happens after a random delay between the configured minimum and
		// maximum.
		float time = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
		Invoke("SpawnCrow", time);
	}

	//If a crow should be spawned (random chance and amount of spawned crows) a dead crow in the object list it set to alive
	private void SpawnCrow()
	{
		//Don't set new invokes if the spawner is deactivated
		if (!m_SpawnerActive)
		{
			return;
		}
		
		//When level is not started don't spawn regular crows, try again later
		if (!m_CrowMini && !GameWorld.Instance.IsLevelStarted) 
		{
			BeginCrowSpawnEvent();
			return;
		}
		

		//Only spawn crow if spawnlimit is not reached
		if (m_CrowsSpawned < m_SpawnLimit) 
		{
			//Random spawning chance percentage
			float percentage = UnityEngine.Random.Range(0, 99);

			if (m_SpawnChance > percentage) 
			{
				//Pop the last entry from the list and mark it as alive
				Crow crow = m_Crows[m_Crows.Count-1]; 
				m_Crows.RemoveAt(m_Crows.Count-1);
				
				//Add Position Tolerance (if set)
				if(m_CrowPosToleranceX!=-1)
				{
					Vector3 spawnPosition = transform.position;
					
					spawnPosition.x = UnityEngine.Random.Range(spawnPosition.x-m_CrowPosToleranceX, spawnPosition.x+m_CrowPosToleranceX);
					spawnPosition.y = UnityEngine.Random.Range(spawnPosition.y-m_CrowPosToleranceY, spawnPosition.y+m_CrowPosToleranceY);
					crow.transform.position = spawnPosition; 
				}
				
				//Enable spawned crow
				Utils.SetVisible(crow.gameObject, true);
				Utils.LeanFadeTo(crow.gameObject, 1.0f, 0.5f, true, true, LeanTweenType.linear);
				
				m_CrowsSpawned ++;
				crow.ResetAttackCrow();
			}
		}
		
		//Start next Spawn invoke
		BeginCrowSpawnEvent();
	}

	//A killed crow is "removed" from the crow-list the crow acted on while the crow gets back to the list
	public void CrowKilled(Crow crow) 
	{
		// The crow goes back into the pool, which frees a slot for the next spawn.
		m_CrowsSpawned --;
		
		//Turn invisible
		Utils.SetVisible(crow.gameObject, false);
		Utils.LeanFadeTo(crow.gameObject, 0.0f, 0.0f, true, true, LeanTweenType.linear); 
		m_Crows.Add(crow);
	}
	
	protected void OnDestroy() {
		if(m_Crows!=null)
		{
			foreach(var crow in m_Crows)
			{
				// Only pooled crows are destroyed here; crows in flight are not in the list.
				UnityEngine.Object.Destroy(crow);
			}
		}
	}
}
