using UnityEngine;
using System.Collections.Generic;

public class Plant : Obstacle
{
	public int GrownLevel
	{
		get { return m_GrownLevel; }
		set { m_GrownLevel = value; }
	}
	
	public bool CanChangeType
	{
		get { return m_CanChangeType; }
		set { m_CanChangeType = value; }
	}

	public string OriginalBalanceID
	{
		get { return m_originalBalanceID; }
	}
	
	public string PlantType
	{
		// Current balance key, for example original ID "rose" at grown level 2 gives "rose2".
		get { return m_originalBalanceID + m_GrownLevel.ToString(); }
	}

	public int AvailablePlantLevel
	{
		get { return m_AvailablePlantLevel; }
	}
	
	private int m_GrownLevel;
	private int m_SelectedGrownLevel;
	private bool m_CanChangeType;
	private bool m_TypeLocked;
	private int m_DeadFrame;
	private int m_LivingFrame;
	private bool m_ScoreCollected;
	private bool m_IsWaterPlant = false; // some plants require watering after planting
	private int m_AvailablePlantLevel;
	
	private string m_originalBalanceID; // when we switch the plant types, the balance ID will be changed
										// so we need to keep a copy of the original ones
	private Dictionary<HumanResourceType, int> m_OriginalCreatureTypesList;
	private string m_originalWorkAnimation;
	
	public float m_TimeLeftToDestroy;

	private ParticleSystem m_AnimalFrenzyParticle;
	
	protected override void Start()
	{
		m_GrownLevel = 0;
		m_SelectedGrownLevel = 0;
		m_CanChangeType = false;
		m_DeadFrame = 0;
		// Frame 0 shows the dead plant and frame 1 the planted one until a choice or watering
		// changes them.
		m_LivingFrame = 1;
		m_IsWaterPlant = false;

		if (Application.loadedLevelName == "c04")
		{
			// in this level the first status is "in progress" rather than "planted" or "fixed"
			if (m_FrameAssist.Frame > 0)
			{
				m_TypeLocked = true;
				m_CanChangeType = true;
				// Deferred with a zero delay so the goal event fires after Start, once base setup
				// and listeners are ready.
				Invoke("C04_registerGoal", 0);
			}
		}
		
		base.Start();

		m_originalBalanceID = m_LevelObject.BalanceID;
		
		m_OriginalCreatureTypesList = new Dictionary<HumanResourceType, int>();
		m_originalWorkAnimation = m_LevelObject.Balance.WorkAnim;
		foreach (KeyValuePair<HumanResourceType, int> kvp in m_CreatureTypesList)
		{
			m_OriginalCreatureTypesList.Add(kvp.Key, kvp.Value);
		}
		
		string suffix = m_LevelObject.BalanceID;
		// Strips a trailing "plant"; the ID must be at least five characters or Substring throws.
		string key = suffix.Substring(0, suffix.Length - "plant".Length);

		// the string is like "plant1 1 plant2 1 plant3 1"
		string[] tokens = Singleton<LevelManager>.Instance.CurrentLevel.AvailablePlants.Split(new char[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);
		m_AvailablePlantLevel = 1;
		// Tokens come in name/level pairs; a name without a following level would index past the
		// array.
		for (int i = 0; i < tokens.Length; i += 2)
		{
			if (string.Equals(key, tokens[i], System.StringComparison.OrdinalIgnoreCase))
			{
				// A matched but unparsable level becomes 0; unmatched plants default to level 1.
				m_AvailablePlantLevel = Utils.ToInt(tokens[i + 1], 0);
				break;
			}
		}
	}
	
	public override void Save(StateContext ctx)
	{
		base.Save(ctx);

		ctx["grownLevel"] = m_GrownLevel;
		ctx["selectedGrownLevel"] = m_SelectedGrownLevel;
		ctx["canChangeType"] = m_CanChangeType;
		ctx["deadFrame"] = m_DeadFrame;
		ctx["livingFrame"] = m_LivingFrame;
		ctx["isWaterPlant"] = m_IsWaterPlant;
		ctx["typeLocked"] = m_TypeLocked;
	}
	
	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		m_GrownLevel = System.Convert.ToInt32(ctx["grownLevel"]);
		m_CanChangeType = System.Convert.ToBoolean(ctx["canChangeType"]);
		m_SelectedGrownLevel = System.Convert.ToInt32(ctx["selectedGrownLevel"]);
		m_DeadFrame = System.Convert.ToInt32(ctx["deadFrame"]);
		m_LivingFrame = System.Convert.ToInt32(ctx["livingFrame"]);
		m_IsWaterPlant = System.Convert.ToBoolean(ctx["isWaterPlant"]);
		m_TypeLocked = System.Convert.ToBoolean(ctx["typeLocked"]);

		// set the sprite for water plant (if it's already built)
		if (m_IsWaterPlant)
		{
			// Restores the watering look on load, since the subtype switch is not itself saved.
			switchSubType(m_originalBalanceID + "Water", false, false);
			resetCreatureCounters();
		}
	}
	
	private void C04_registerGoal()
	{
		// CanChangeType is cleared only while the event fires, so listeners count this plant as a
		// goal, then restored.
		m_CanChangeType = false;
		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
		m_CanChangeType = true;
	}
	
	public override bool isDead()
	{
		// Attacked plants and any plant during an animal frenzy are never actionable.
		if (IsAttacked || GameWorld.Instance.AnimalFrenzy)
			return false;

		return (m_FrameAssist.GetFrameForIsDead() == m_DeadFrame ||
		        m_CanChangeType);
	}
	
	public void BuildByChoice(int level)
	{
		m_SelectedGrownLevel = level;
		if (m_CanChangeType && m_IsWaterPlant)
		{
			// once a plant is changing its type during the gameplay, no need for extra watering
			m_LivingFrame = (level + 4);
		}
		else
		{
			m_LivingFrame = level;
		}

		base.scheduleAction();
	}

	protected override void ShowInactiveChoiceMenu()
	{
		if (AvailablePlantLevel != 1 && !m_IsWaterPlant)
		{
			IngameMenu.Instance.ChoiceMenu.Show(this, false);
		}
	}

	protected override void scheduleAction()
	{
		ChoiceMenu choice = IngameMenu.Instance.ChoiceMenu;
		if (m_CanChangeType)
		{
			// show menu in wait mode
			// it will close itself when a choice has been made
			// then the collect button will appear
			choice.Show(this, true);
		}
		else
		{
			if (m_TypeLocked)
			{
				// don't insist working on the plant if it has been already watered
				if (m_IsWaterPlant && getRemainingWaterCost() != 0)
				{
					// if some more water is needed, requests workers only
					base.scheduleAction();
				}
			}
			else
			{
				// show the menu for the first time only
				if (AvailablePlantLevel == 1)
				{
					BuildByChoice(1);
				}
				else
				{
					choice.Show(this, true);
				}
			}
		}
	}

	public override void OnCreatureArrived(CreatureBase creature)
	{
		if (!m_TypeLocked || m_CanChangeType)
		{
			// The first arriving worker fixes the chosen type until the plant is damaged.
			m_TypeLocked = true;
		}
		
		base.OnCreatureArrived(creature);
	}

	protected override void OnActionFinish()
	{
		// Grown level is committed before base completion so handlers see the new plant type.
		m_GrownLevel = m_SelectedGrownLevel;
		base.OnActionFinish();

		// Counts only a first planting; re-types and waterings don't raise the plant trophy.
		if (!CanChangeType && !m_IsWaterPlant) 
		{
			SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
			saveData.TrophyData.TrophyPlantCount++;
			
			SocialManager social = Singleton<SocialManager>.Instance;
			if (Singleton<SocialManager>.Instance.IsProgressive)
			{
				float plantCount = saveData.TrophyData.TrophyPlantCount;
				float maxPlantCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealPlants").TrophyForGold;
				// Percent toward the gold tier: 50 plants against 250 gives 20.
				float progress = Mathf.Clamp(plantCount / maxPlantCount * 100, 0, 100);
				social.ReportAchievement("trophyRealPlants", progress);
			}

			// Trophy tiers unlock only on exact counts, so each fires once as the count passes
			// through.
			switch (saveData.TrophyData.TrophyPlantCount)
			{
				case 20:
					saveData.UnlockTrophy("trophyRealPlants", 1);
					break;
				case 100:
					saveData.UnlockTrophy("trophyRealPlants", 2);
					break;
				case 250:
					if (!Singleton<SocialManager>.Instance.IsProgressive) social.ReportAchievement("trophyRealPlants", 100);
					saveData.UnlockTrophy("trophyRealPlants", 3);
					break;
				default:
					break;
			}
		}
		
		// if the plant has the "water" tag, it needs watering after being planted
		if (m_LevelObject.Balance.SpecialTag == "water")
		{
			// A water plant stays actionable on its current frame; the frame four higher shows it
			// watered.
			m_DeadFrame = m_FrameAssist.Frame;
			m_LivingFrame = (m_FrameAssist.Frame + 4);
			m_IsWaterPlant = true;
			switchSubType(m_originalBalanceID + "Water", false, false);
		}
		else if (m_IsWaterPlant)// reset the creature counters for another watering
		{
			CheckGoals();
			// Workers are reset for another round until all water is delivered.
			if (getRemainingWaterCost() != 0)
			{
				resetCreatureCounters();
			}
			else
			{
				// trophy tracking
				if (!CanChangeType)
				{
					SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
					saveData.TrophyData.TrophyWateringCount++;
					SocialManager social = Singleton<SocialManager>.Instance;
					if (Singleton<SocialManager>.Instance.IsProgressive)
					{
						float wateringCount = saveData.TrophyData.TrophyWateringCount;
						float maxWateringCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealWatering").TrophyForGold;
						float progress = Mathf.Clamp(wateringCount / maxWateringCount * 100, 0, 100);
						social.ReportAchievement("trophyRealWatering", progress);
					}

					switch (saveData.TrophyData.TrophyWateringCount)
					{
					case 10:
						saveData.UnlockTrophy("trophyRealWatering", 1);
						break;
					case 100:
						saveData.UnlockTrophy("trophyRealWatering", 2);
						break;
					case 200:
						if (!Singleton<SocialManager>.Instance.IsProgressive) social.ReportAchievement("trophyRealWatering", 100);
						saveData.UnlockTrophy("trophyRealWatering", 3);
						break;
					default:
						break;
					}
				}

				// Only after full watering can a plant with several levels be re-typed.
				if (AvailablePlantLevel > 1)
				{
					m_CanChangeType = true;
					resetCreatureCounters();
				}
			}
		}
		else if (AvailablePlantLevel > 1)
		{
			// from now on, the plant type can be changed by the player
			m_CanChangeType = true;
			
			resetCreatureCounters();
		}

		Singleton<EventManager>.Instance.Trigger(GameEvent.PlantActionFinished, this);
	}

	protected override int getLivingOverlayFrame()
	{
		return m_LivingFrame;
	}
	
	protected override int getLivingFrame()
	{
		return m_LivingFrame;
	}

	public override string getObjectWorkAnimation()
	{
		if (m_CanChangeType)
		{
			return m_originalWorkAnimation;
		}
		
		return base.getObjectWorkAnimation();
	}
	
	public override int[] getObjectCosts()
	{
		if (m_CanChangeType)
		{
			// Re-typing is free: zero resource and special costs.
			return new int[5];
		}
		
		return base.getObjectCosts();
	}
	
	public override int[] getObjectSpecialCosts()
	{
		if (m_CanChangeType)
		{
			return new int[6];
		}
		
		return base.getObjectSpecialCosts();
	}
	
	public override Dictionary<HumanResourceType, int> getCreatureTypesList()
	{
		if (m_CanChangeType)
		{
			// Re-typing uses the creature requirements from first placement, not the current
			// subtype's.
			return m_OriginalCreatureTypesList;
		}
		
		return base.getCreatureTypesList();
	}
	
	public override bool IgnoreGoal()
	{
		return m_CanChangeType;
	}

	public override bool IsDamageable()
	{
		return m_FrameAssist.Frame > 0;
	}

	public override void BeforeDamageMe()
	{
		ChoiceMenu choice = IngameMenu.Instance.ChoiceMenu;
		if (choice.Target == this)
		{
			choice.Hide();
		}
	}

	public override void DamageMe()
	{
		if (GameWorld.Instance.AnimalFrenzy)
		{
			// Frenzy damage undoes one watering step of four frames, clamped at frame 0.
			if (FrameAssist.Frame > 4)
			{
				SetFrame(FrameAssist.Frame - 4);
			}
			else
			{
				SetFrame(0);
			}

			GameWorld.Instance.CheckAnimalFrenzyEnd();
		}
		else
		{
			// Ordinary damage resets the plant to unplanted: original subtype, no type lock, no
			// water.
			makeDead();
			m_GrownLevel = 0;
			m_LivingFrame = 1;
			m_DeadFrame = 0;
			switchSubType(m_originalBalanceID, true, false);
			m_TypeLocked = false;
			m_CanChangeType = false;
			m_IsWaterPlant = false;
			m_HasWater = 0;
		}
		
		base.DamageMe();
	}
	
	public override void CheckGoals()
	{
		if (m_IsWaterPlant && getRemainingWaterCost() == 0)
		{
			return;
		}
		
		if (!m_IsWaterPlant && m_CanChangeType)
		{
			return;
		}
		
		base.CheckGoals();
	}
	
	public override void OnFixAllButtonPressed()
	{
		if (isDead())
		{
			// Score is granted once per plant, even if fix-all runs again.
			if (!m_ScoreCollected)
			{
				int score = ObjectLevelObject.Balance.Score;
				if (score != 0)
				{
					GameWorld.Instance.addToScore(score);
				}
				m_ScoreCollected = true;
			}
			
			// this will update the command center as if this plant had been fixed
			OnActionFinish();
			
			// relying on a single OnActionFinish is not enough. Sometimes with high load we don't get onActionFinish if we call it
			// at 1st time, without this all repair button disapears 
			
			// we need to set that the object has no water so it will redo the process of HireWorkers
			m_HasWater = -m_LevelObject.Balance.Water; 
			
			if (isDead())
			{
				OnActionFinish();
			}

			// so when bomb explodes we can detect this
			m_GrownLevel = 1;
		}

		Singleton<EventManager>.Instance.Trigger(GameEvent.PlantActionFinished, this);
	}
	
	public override int GetRaycastPriority()
	{
		if (m_ParentField == null)
		{
			return 0;
		}

		if (!isDead())
		{
			return 0;
		}
		
		if (!m_ParentField.IsReachable)
		{
			return 1;
		}
		
		if (!canAffordAction())
		{
			return 1;
		}

		if (!hasEnoughHumanResorces())
		{
			return 1;
		}
		
		if (m_IsWaterPlant && getRemainingWaterCost() == 0)
		{
			return 1;
		}
		
		if (!m_IsWaterPlant && m_CanChangeType)
		{
			return 1;
		}
		
		return 2;
	}

	public void StartParticlesAnimalFrenzy()
	{
		if (m_AnimalFrenzyParticle == null)
		{
			// Created once and reused; later frenzies only replay it.
			GameObject particles = Resources.Load("game/assets/common/fx/Repair") as GameObject;
			particles = Instantiate(particles, transform.position, Quaternion.identity) as GameObject;
			m_AnimalFrenzyParticle = particles.GetComponent<ParticleSystem>();
		}

		m_AnimalFrenzyParticle.Play();
	}

	public void StopParticlesAnimalFrenzy()
	{
		if (m_AnimalFrenzyParticle != null)
		{
			m_AnimalFrenzyParticle.Stop();
		}
	}
}
