using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Creaturestand : LevelingObstacle
{
	public GameObject m_BuildIcon;

	protected string m_WorkerName = "Creature";

	public UnityEngine.Object m_spawnPrefab;
	protected HumanResourceType	m_WorkerType;
	protected List<CreatureBase> m_inhabitants;
	protected HomeObject m_HomeObject;
	protected bool m_WaitForBoostOff;

	protected override void Start()
	{
		base.Start();
		m_HomeObject = GetComponent<HomeObject>();
		m_HomeObject.ParentField = ParentField;
		m_WaitForBoostOff = false;

		HomeObject.OnCreatureHomeReturn callback = OnCreatureHomeArrived;
		m_HomeObject.RegisterOnHomeReturnDelegate(callback);
		
		// The level comes from the frame of the frame assist, and one creature is spawned at start
		// for any built hut, except an expert shack and a switchable stand, which spawn their own.
		setLevel(m_FrameAssist.Frame,true);
		if(m_level>0 && !(this is ExpertShack) && !(this is SwitchableWorkerStand)) 
			SpawnCreature(false);
	}

	public override void Load(StateContext ctx)
	{
		int targetLevel = Convert.ToInt32(ctx["level"]);
		// Spawns one creature per missing level before base.Load raises m_level; if base.Load ran
		// first, the loop would see no gap and spawn nothing.
		for(int i = m_level; i < targetLevel; i++) {
			SpawnCreature(false);
		}
		
		base.Load(ctx);
		
	}
	protected void baseOnActionFinish()
	{
		base.OnActionFinish();
	}

	protected override void OnActionFinish()
	{
		//we want to spawn the creature when the construction mask is gone.
		//this is done in the script so we can control spawn behaviour according to the animation
		SpawnCreature();
		base.OnActionFinish();
	}
	protected override void setLevel(int level, bool init)
	{
		base.setLevel(level, init);
		
		Utils.SetVisible(m_BuildIcon, level == 0);
	}

	protected virtual void OnCreatureHomeArrived(CreatureBase creature)
	{
		// Only one waiting creature is removed per boost-off, and the flag clears on the first
		// arrival.
		if (m_WaitForBoostOff)
		{
			m_WaitForBoostOff = false; 
			RemoveCreature(creature);
			return;
		}
	}
	
	/// <summary>
	/// Adds the creature to the resource pool, and its name uses the pool count after adding, so
	/// the third worker is named "Creature3".
	/// </summary>
	protected virtual void SpawnCreature(bool init = false)
	{	
		GameObject creature = Instantiate(m_spawnPrefab, ParentField.getNeighbor(D.NORTH).GetComponent<Transform>().position, Quaternion.identity) as GameObject;
		CreatureBase creatureBase = creature.GetComponent<CreatureBase>();
		creatureBase.setHome(m_HomeObject);
		creatureBase.ParentField = ParentField;
		if (m_inhabitants == null) {
			m_inhabitants = new List<CreatureBase>();
		}

		m_inhabitants.Add(creatureBase);
		creatureBase.IsAtHome = true;

		Singleton<ResourceManager>.Instance.AddHumanResource(m_WorkerType, creatureBase);
		creature.name=m_WorkerName+Singleton<ResourceManager>.Instance.GetHumanResourceCount(m_WorkerType);

		if (m_RegisteredWaterTank != null)
		{
			creatureBase.RegisterWaterTank(m_RegisteredWaterTank);
		}

		// A creature spawned at start, on load or for a finished build is offered the next chained
		// task; init keeps it back.
		if(!init) {
			Singleton<ChainManager>.Instance.startNextChainedTask(creatureBase);
		}
	}
	
	public override bool isDead()
	{
		return m_level==0;
	}

	protected override void OnLevelFinished()
	{
		base.OnLevelFinished();

		if (Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
		{
			if(m_inhabitants!=null) {
				// Only the first worker found at home is sent out to celebrate.
				foreach(CreatureBase inhabitant in m_inhabitants) {
					Worker worker = inhabitant as Worker;
					if(worker!=null && worker.IsAtHome) {
						worker.ChangeVisibility(true);
						worker.IsAtHome = false;
						worker.setHappy();
						break;
					}
				}
			}
		}
	}

	protected override void OnOutroDialogue()
	{
		if(m_inhabitants!=null) {
			foreach(CreatureBase inhabitant in m_inhabitants) {
				Worker worker = inhabitant as Worker;
				if(worker!=null && !worker.IsAtHome) {
					worker.Dazed = true;
				}
			}
		}
	}

	public override void RegisterWaterTank(WaterTank tank)
	{
		base.RegisterWaterTank(tank);

		// Every inhabitant is cast to Worker here, so this loop assumes the list holds only
		// workers. A hut with no creature yet has no list; SpawnCreature registers the tank later.
		if (m_inhabitants == null)
			return;
		foreach (Worker worker in m_inhabitants) {
			if (m_RegisteredWaterTank != null)
			{
				worker.RegisterWaterTank(tank);
			}
		}
	}

	private CreatureBase GetClosestInhabitant()
	{
		if(m_inhabitants.Count==0) {
			return null;
		}
		
		CreatureBase closestInhabitant = m_inhabitants[0];
		if(closestInhabitant.IsAtHome) {
			return closestInhabitant;
		}

		int lastDist = Singleton<PathfindingManager>.Instance.FindPath(closestInhabitant.ParentField, ParentField, closestInhabitant).Count();
		int currentDist = 0;

		// Any creature at home wins at once; otherwise the path length is compared against the
		// first inhabitant's path length.
		foreach(CreatureBase inhabitant in m_inhabitants) {
			if (inhabitant.IsAtHome)
			{
				return inhabitant;
			}
			else
			{
				currentDist = Singleton<PathfindingManager>.Instance.FindPath(inhabitant.ParentField, ParentField, inhabitant).Count();
				if(currentDist<lastDist) {
					closestInhabitant = inhabitant;
				}
			}
		}

		return closestInhabitant;
	}

	protected virtual void RemoveCreature(CreatureBase creature)
	{
		// The creature leaves the list, its field and the home head count before it is taken out
		// of the resource pool.
		m_inhabitants.Remove(creature);
		creature.ParentField.makeReachable(null);
		m_HomeObject.RemoveHead(creature);

		if(m_PowerUpStand!=null)
			m_PowerUpStand.LetWorkerGo();
		creature.CancelInvoke();

		Singleton<ResourceManager>.Instance.SubtractHumanResources(creature);

		Destroy(creature.gameObject);	
	}

	
	public override bool CanWorkerLeavePowerUpStand(PowerUpStand powerUpStand)
	{
		// Remembers the stand, so a later removal can release the worker from it.
		m_PowerUpStand=powerUpStand;
		return !m_WaitForBoostOff;
	}
}
