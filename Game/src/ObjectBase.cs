using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of every object on a level that creatures work on: it stands on a field, reads its costs,
/// work time and creature needs from its balance row, counts the creatures sent to it and arrived
/// at it, and answers the sorted mouse messages. Costs are signed per slot: negative values are
/// paid, positive values are gained.
/// </summary>
public class ObjectBase : StateBehaviour
{
	/// <summary>
	/// Neighbour indices for Field.getNeighbor; the north neighbour is the field's first one, the
	/// one the other stands spawn their creatures on.
	/// </summary>
	public static class D
	{
		public const int NORTH = 0;
	}

	public const float GLOW_TIME = 0.5f;
	public static readonly Dictionary<string, object> GLOW_PARAMS = new Dictionary<string, object>()
	{
		{ "color", new Color(1f, 0.45f, 0.45f) },
		{ "time", GLOW_TIME },
		{ "looptype", LeanTweenType.pingPong }
	};

	// Objects whose layer follows IgnoreCollisionsOnObjects.
	private static List<ObjectBase> s_CollisionSet = new List<ObjectBase>();
	private static bool s_IgnoreCollisionsOnObjects = false;

	/// <summary>
	/// While set, every object in the collision set is moved to the Ignore Raycast layer, so clicks
	/// pass through; an object moved back to its layer (as the tutorial does) is clickable again.
	/// </summary>
	public static bool IgnoreCollisionsOnObjects
	{
		get { return s_IgnoreCollisionsOnObjects; }
		set
		{
			s_IgnoreCollisionsOnObjects = value;
			s_CollisionSet.RemoveAll(obj => obj == null);
			foreach (ObjectBase obj in s_CollisionSet)
			{
				obj.applyCollisionLayer();
			}
		}
	}

	public static void RemoveObjectFromCollisionSet(ObjectBase obj)
	{
		s_CollisionSet.Remove(obj);
	}

	public Field m_ParentField;
	public string m_ForceWorkDir = string.Empty;
	public int m_CustomWorkTime;
	public int m_DegradeLimit;
	// Costs for the next action only, as five numbers in ResourceType order.
	public string m_CustomCosts = string.Empty;

	protected LevelObject m_LevelObject;
	protected FrameAssist m_FrameAssist;
	protected DynamicFields m_DynamicFields;
	protected Collider2D m_Collider2D;
	protected RepeatedSFX _sfx = new RepeatedSFX();

	protected Dictionary<HumanResourceType, int> m_CreatureTypesList;
	protected int m_CreaturesNeeded;
	protected int m_CreaturesSent;
	protected int m_CreaturesArrived;
	protected List<CreatureBase> m_CreaturesSentTable = new List<CreatureBase>();
	protected List<CreatureBase> m_CreaturesArrivedTable = new List<CreatureBase>();

	protected int[] m_ObjectCosts = new int[5];
	protected int[] m_CustomObjectCosts;
	protected bool m_InPaidAction;
	protected int m_HasWater;

	protected bool m_IsAttacked;
	protected bool m_AllowActionWhenNotReachable;
	protected bool m_SetIndicatorRed;

	protected ObstacleCreature m_ControllingCreature;
	protected Stand m_OwnerStand;
	protected ObstacleCreature m_OwnerNicole;

	protected GameObject m_ChainTick;
	protected ParticleSystem m_goalStars;
	protected ParticleSystem m_FinishFx;

	private Renderer m_Renderer;
	private bool m_Chained;
	private bool m_EnableCollision = true;
	private int m_CollisionLayer;
	private Vector3 m_IndicatorPosition;
	private float m_IndicatorWidth;
	private bool m_IndicatorValuesSet;
	private int[] m_PaidCosts;
	private int[] m_PaidSpecialCosts;
	private BalanceManager.WorkEffectData m_WorkEffect;

	public LevelObject ObjectLevelObject
	{
		get { return m_LevelObject; }
	}

	/// <summary>
	/// The field the object stands on. One that names none, as an object made at run time, takes
	/// the nearest field, without standing in its way.
	/// </summary>
	public Field ParentField
	{
		get
		{
			if (m_ParentField == null)
			{
				m_ParentField = Field.FindNearest(this);
			}
			return m_ParentField;
		}
		set { m_ParentField = value; }
	}

	public FrameAssist FrameAssist
	{
		get { return m_FrameAssist; }
	}

	public Renderer Renderer
	{
		get { return m_Renderer; }
	}

	public Vector3 Size
	{
		get { return m_Renderer != null ? m_Renderer.bounds.size : Vector3.zero; }
	}

	/// <summary>
	/// Set once the order is queued and paid; cleared when all its creatures have arrived.
	/// </summary>
	public virtual bool Chained
	{
		get { return m_Chained; }
		set { m_Chained = value; }
	}

	public bool GaveResource { get; set; }
	public bool GaveScore { get; set; }
	public bool IsBeingDestroyed { get; set; }
	public bool IsBeingStolen { get; set; }

	public bool IsAttacked
	{
		get { return m_IsAttacked; }
		set { m_IsAttacked = value; }
	}

	public bool IsReachable
	{
		get { return ParentField != null && ParentField.IsReachable; }
	}

	public bool AllowActionWhenNotReachable
	{
		get { return m_AllowActionWhenNotReachable; }
		set { m_AllowActionWhenNotReachable = value; }
	}

	public bool SetIndicatorRed
	{
		get { return m_SetIndicatorRed; }
		set { m_SetIndicatorRed = value; }
	}

	public Vector3 IndicatorPosition
	{
		get { return m_IndicatorPosition; }
		set { m_IndicatorPosition = value; m_IndicatorValuesSet = true; }
	}

	public float IndicatorWidth
	{
		get { return m_IndicatorWidth; }
		set { m_IndicatorWidth = value; m_IndicatorValuesSet = true; }
	}

	public bool IndicatorValuesSet
	{
		get { return m_IndicatorValuesSet; }
	}

	public int HasWater
	{
		get { return m_HasWater; }
	}

	/// <summary>
	/// An object with collision off takes no clicks and is left out of IgnoreCollisionsOnObjects.
	/// </summary>
	public bool EnableCollision
	{
		get { return m_EnableCollision; }
		set
		{
			m_EnableCollision = value;
			if (value)
			{
				if (!s_CollisionSet.Contains(this))
				{
					s_CollisionSet.Add(this);
				}
			}
			else
			{
				s_CollisionSet.Remove(this);
			}
			applyCollisionLayer();
		}
	}

	public List<CreatureBase> CreaturesSentTable
	{
		get { return m_CreaturesSentTable; }
	}

	public List<CreatureBase> CreaturesArrivedTable
	{
		get { return m_CreaturesArrivedTable; }
	}

	protected bool IsGlowEvent { get; set; }

	protected virtual void Awake()
	{
		m_LevelObject = GetComponent<LevelObject>();
		m_FrameAssist = GetComponent<FrameAssist>();
		m_DynamicFields = GetComponent<DynamicFields>();
		m_Collider2D = GetComponent<Collider2D>();
		m_Renderer = GetComponent<Renderer>();
		// A creature's obstacle (ObstacleCreatureFake) is controlled by the creature beside it.
		if (m_ControllingCreature == null)
		{
			m_ControllingCreature = GetComponent<ObstacleCreature>();
		}

		if (m_ParentField != null)
		{
			m_ParentField.AssignObject(this);
		}

		m_CollisionLayer = gameObject.layer;
	}

	protected virtual void Start()
	{
		// Joined here: an object whose Start doesn't run this one (the mole, which is clicked
		// whenever it is up) is left out of IgnoreCollisionsOnObjects.
		s_CollisionSet.Add(this);
		applyCollisionLayer();
		m_CreatureTypesList = readCreatureTypes();
		resetCreatureCounters();

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (param) => OnLevelFinished());
		Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, (param) => OnOutroDialogue());

		// The goals are set up once every Start has run.
		Invoke("CheckGoals", 0);
	}

	protected virtual void Update()
	{
		_sfx.Update(transform);
	}

	protected virtual void OnDestroy()
	{
		_sfx.Enabled = false;
		EndWorkEffect();
		if (m_ChainTick != null)
		{
			Destroy(m_ChainTick);
		}
		if (Singleton<EventManager>.Instance)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		if (m_FrameAssist != null)
		{
			ctx["frame"] = m_FrameAssist.Frame;
		}
		ctx["hasWater"] = m_HasWater;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		if (ctx.ContainsKey("frame"))
		{
			SetFrame(Convert.ToInt32(ctx["frame"]));
		}
		m_HasWater = Convert.ToInt32(ctx["hasWater"]);
	}

	protected virtual void OnLevelFinished()
	{
	}

	protected virtual void OnOutroDialogue()
	{
		OnLevelFinished();
	}

	// ---- state ---------------------------------------------------------------------------------

	/// <summary>
	/// Dead means the work on the object is still to be done; frame 0 shows that state.
	/// </summary>
	public virtual bool isDead()
	{
		return m_FrameAssist != null && m_FrameAssist.Frame == 0;
	}

	public virtual bool isRunThrough()
	{
		return false;
	}

	public void SetFrame(int frame)
	{
		m_FrameAssist.Frame = frame;
	}

	/// <summary>
	/// Puts the object back to be worked on, with fresh creature counters. isDead is asked at once,
	/// as an obstacle's collider follows its state there, so the object takes clicks again.
	/// </summary>
	public void makeDead()
	{
		SetFrame(0);
		resetCreatureCounters();
		isDead();
	}

	/// <summary>
	/// Shows the object done. A done object no longer blocks its field, so the way on opens when
	/// the field can already be reached.
	/// </summary>
	public void makeAlive()
	{
		SetFrame(1);
		if (ParentField != null && ParentField.IsReachable)
		{
			ParentField.makeReachable(null);
		}
	}

	public virtual bool IsDamageable()
	{
		return false;
	}

	public virtual void BeforeDamageMe()
	{
	}

	public virtual void DamageMe()
	{
		IsAttacked = false;
		resetCreatureCounters();
	}

	public virtual bool IgnoreGoal()
	{
		return false;
	}

	/// <summary>
	/// Lights the goal stars on an object that an open goal still waits for.
	/// </summary>
	public virtual void CheckGoals()
	{
		if (!isDead() || !isGoalTarget())
		{
			return;
		}
		if (m_goalStars == null)
		{
			IngameMenu menu = IngameMenu.Instance;
			if (menu == null || menu.m_GoalStarsPrefab == null)
			{
				return;
			}
			m_goalStars = (Instantiate(menu.m_GoalStarsPrefab, transform.position, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
		}
		m_goalStars.Play();
	}

	private bool isGoalTarget()
	{
		IngameMenu menu = IngameMenu.Instance;
		if (menu == null || menu.Goals == null || m_LevelObject == null)
		{
			return false;
		}
		BalanceManager.ObjectData data = m_LevelObject.Balance;
		if (data == null)
		{
			return false;
		}
		foreach (Goal goal in menu.Goals)
		{
			string subtype = goal.m_Subtype;
			if (goal.Completed || string.IsNullOrEmpty(subtype) || string.Equals(goal.m_Type, "gather", StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}
			if (subtype == m_LevelObject.BalanceID || subtype == data.BaseId)
			{
				return true;
			}
			if (data.GoalType != null && Array.IndexOf(data.GoalType.Split(' '), subtype) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns the object into another balance type. resetToDead shows it to be worked on again;
	/// keepCreatures leaves the creatures already sent to it counted.
	/// </summary>
	public void switchSubType(string balanceID, bool resetToDead = false, bool keepCreatures = false)
	{
		m_LevelObject.BalanceID = balanceID;
		m_ObjectCosts = readObjectCosts();
		m_CreatureTypesList = readCreatureTypes();

		if (resetToDead)
		{
			SetFrame(0);
			isDead();
		}
		if (keepCreatures)
		{
			m_CreaturesNeeded = countCreaturesNeeded();
		}
		else
		{
			resetCreatureCounters();
		}
	}

	public void setOwnedByStand(Stand stand)
	{
		m_OwnerStand = stand;
	}

	public void setOwnedByNicole(ObstacleCreature owner)
	{
		m_OwnerNicole = owner;
	}

	// ---- balance: costs, time, creatures -------------------------------------------------------

	/// <summary>
	/// Resource costs in ResourceType order. The half-price bonus halves what is paid, rounding the
	/// payment up.
	/// </summary>
	public virtual int[] getObjectCosts()
	{
		int[] costs;
		if (m_CustomObjectCosts != null)
		{
			costs = (int[])m_CustomObjectCosts.Clone();
		}
		else
		{
			m_ObjectCosts = readObjectCosts();
			costs = (int[])m_ObjectCosts.Clone();
		}

		if (BonusMenu.HalfPrice)
		{
			for (int i = 0; i < costs.Length; i++)
			{
				costs[i] = costs[i] < 0 ? Mathf.FloorToInt(costs[i] / 2f) : costs[i];
			}
		}
		return costs;
	}

	/// <summary>
	/// Special costs: water to deliver (slot 0), time, cash back, extra score, TNT and oxygen.
	/// </summary>
	public virtual int[] getObjectSpecialCosts()
	{
		int[] special = new int[6];
		BalanceManager.ObjectData data = getBalance();
		if (data == null)
		{
			return special;
		}
		special[(int)SpecialResourceType.Tool] = data.CashBack;
		special[0] = data.Water;
		special[(int)SpecialResourceType.Time] = data.Time;
		special[(int)SpecialResourceType.Score] = data.ScoreExtra;
		special[(int)SpecialResourceType.TNT] = data.Tnt;
		special[(int)SpecialResourceType.Oxygen] = data.Oxygen;
		return special;
	}

	public void SetCustomObjectCost(int[] costs)
	{
		m_CustomObjectCosts = costs;
	}

	private int[] readObjectCosts()
	{
		int[] costs = new int[5];
		if (!string.IsNullOrEmpty(m_CustomCosts))
		{
			string[] values = m_CustomCosts.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < values.Length && i < costs.Length; i++)
			{
				costs[i] = Utils.ToInt(values[i]);
			}
			return costs;
		}

		BalanceManager.ObjectData data = getBalance();
		if (data != null)
		{
			costs[(int)ResourceType.Tool] = data.Tool;
			costs[(int)ResourceType.Seed] = data.Seed;
			costs[(int)ResourceType.Wood] = data.Wood;
			costs[(int)ResourceType.Rock] = data.Rock;
			costs[(int)ResourceType.Cash] = data.Cash;
		}
		return costs;
	}

	/// <summary>
	/// The level's resources cover the action. blink makes the lacking resources blink and the
	/// stands that are full say so.
	/// </summary>
	public bool canAffordAction(bool blink = false)
	{
		if (!Singleton<ResourceManager>.Instance.CheckResources(getObjectCosts(), blink))
		{
			return false;
		}
		return canAffordActionSpecial(blink);
	}

	/// <summary>
	/// TNT and oxygen go through their stands, which hold only so much.
	/// </summary>
	public bool canAffordActionSpecial(bool clicked = false)
	{
		int[] special = getObjectSpecialCosts();
		ResourceManager resources = Singleton<ResourceManager>.Instance;

		int tnt = special[(int)SpecialResourceType.TNT];
		if (tnt != 0 && !resources.CheckTntCount(tnt, clicked))
		{
			return false;
		}
		int oxygen = special[(int)SpecialResourceType.Oxygen];
		if (oxygen != 0 && !resources.CheckOxygenCount(oxygen, clicked))
		{
			return false;
		}
		return true;
	}

	protected IngameSubtitles.SubtitleType getResourceSubtitleType()
	{
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		IngameSubtitles.SubtitleType type = resources.GetMissingResourceSubtitleType(getObjectCosts());
		if (type != IngameSubtitles.SubtitleType.None)
		{
			return type;
		}

		int[] special = getObjectSpecialCosts();
		int tnt = special[(int)SpecialResourceType.TNT];
		if (tnt != 0 && !resources.CheckTntCount(tnt, false))
		{
			return tnt < 0 ? IngameSubtitles.SubtitleType.NoTNT : IngameSubtitles.SubtitleType.MaxTNT;
		}
		int oxygen = special[(int)SpecialResourceType.Oxygen];
		if (oxygen != 0 && !resources.CheckOxygenCount(oxygen, false))
		{
			return oxygen < 0 ? IngameSubtitles.SubtitleType.NoO2 : IngameSubtitles.SubtitleType.MaxO2;
		}
		return type;
	}

	/// <summary>
	/// Takes the action's costs from the level; what was taken is kept for a refund.
	/// </summary>
	public void PayForAction()
	{
		m_PaidCosts = getObjectCosts();
		m_PaidSpecialCosts = getObjectSpecialCosts();
		Singleton<ResourceManager>.Instance.SubtractAllResources(m_PaidCosts, m_PaidSpecialCosts, false, gameObject);
		m_InPaidAction = true;
	}

	public void RecoverPaymentForAction()
	{
		if (!m_InPaidAction)
		{
			return;
		}
		Singleton<ResourceManager>.Instance.SubtractAllResources(m_PaidCosts, m_PaidSpecialCosts, true, gameObject);
		m_InPaidAction = false;
	}

	/// <summary>
	/// Work time in milliseconds.
	/// </summary>
	protected virtual float getWorkTime()
	{
		if (m_CustomWorkTime != 0)
		{
			return m_CustomWorkTime;
		}
		BalanceManager.ObjectData data = getBalance();
		return data != null ? data.WorkTime : 0;
	}

	public virtual string getObjectWorkAnimation()
	{
		BalanceManager.ObjectData data = getBalance();
		return data != null ? data.WorkAnim : null;
	}

	/// <summary>
	/// The resource slot a creature carries away from the finished action, or -1 when it gives
	/// nothing (or has already given it).
	/// </summary>
	public virtual int canGiveResources()
	{
		if (GaveResource)
		{
			return -1;
		}
		int[] costs = getObjectCosts();
		for (int i = 0; i < costs.Length; i++)
		{
			if (costs[i] > 0)
			{
				return i;
			}
		}
		int[] special = getObjectSpecialCosts();
		for (int i = 0; i < special.Length; i++)
		{
			if (special[i] > 0 && i != (int)SpecialResourceType.Score)
			{
				return 0;
			}
		}
		return -1;
	}

	public void AddWater(int water)
	{
		m_HasWater += water;
	}

	/// <summary>
	/// Water still to be delivered before the action counts; the balance gives the need as a cost.
	/// </summary>
	public int getRemainingWaterCost()
	{
		BalanceManager.ObjectData data = getBalance();
		if (data == null)
		{
			return 0;
		}
		return Mathf.Max(0, -data.Water - m_HasWater);
	}

	/// <summary>
	/// How many creatures of each kind the action needs. ActorTypes lists one kind per actor;
	/// when ActorCount asks for more actors, the rest are of the first kind.
	/// </summary>
	public virtual Dictionary<HumanResourceType, int> getCreatureTypesList()
	{
		if (m_CreatureTypesList == null)
		{
			m_CreatureTypesList = readCreatureTypes();
		}
		return m_CreatureTypesList;
	}

	private Dictionary<HumanResourceType, int> readCreatureTypes()
	{
		Dictionary<HumanResourceType, int> list = new Dictionary<HumanResourceType, int>();
		BalanceManager.ObjectData data = getBalance();
		if (data == null || string.IsNullOrEmpty(data.ActorTypes))
		{
			return list;
		}

		ResourceManager resources = Singleton<ResourceManager>.Instance;
		string[] types = data.ActorTypes.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < types.Length; i++)
		{
			int count = 1;
			if (i == 0 && data.ActorCount > types.Length)
			{
				count += data.ActorCount - types.Length;
			}
			HumanResourceType type = resources.ConvertToHumanResource(types[i]);
			if (type == HumanResourceType.None)
			{
				continue;
			}
			int listed;
			list.TryGetValue(type, out listed);
			list[type] = listed + count;
		}
		return list;
	}

	private BalanceManager.ObjectData getBalance()
	{
		return m_LevelObject != null ? m_LevelObject.Balance : null;
	}

	// ---- creatures -----------------------------------------------------------------------------

	public bool hasEnoughHumanResorces()
	{
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		foreach (KeyValuePair<HumanResourceType, int> entry in getCreatureTypesList())
		{
			if (!resources.CheckHumanResource(entry.Key, entry.Value))
			{
				return false;
			}
		}
		return true;
	}

	public bool needsMoreCreaturesByType(HumanResourceType type)
	{
		int needed;
		if (!getCreatureTypesList().TryGetValue(type, out needed))
		{
			return false;
		}
		int sent = 0;
		foreach (CreatureBase creature in m_CreaturesSentTable)
		{
			if (creature.CreatureType == type)
			{
				sent++;
			}
		}
		return sent < needed;
	}

	public bool needsMoreSentCreatures()
	{
		return m_CreaturesSent < m_CreaturesNeeded;
	}

	public virtual bool areAnyCreaturesSent()
	{
		return m_CreaturesSent > 0;
	}

	public bool haveAllCreaturesArrived()
	{
		return m_CreaturesArrived >= m_CreaturesNeeded;
	}

	/// <summary>
	/// Forgets the creatures sent and arrived, so the object can be ordered again.
	/// </summary>
	public void resetCreatureCounters()
	{
		m_CreaturesSent = 0;
		m_CreaturesSentTable.Clear();
		m_CreaturesArrived = 0;
		m_CreaturesArrivedTable.Clear();
		m_CreaturesNeeded = countCreaturesNeeded();
		GaveResource = false;
		GaveScore = false;
		SwitchChainTick(false);
	}

	private int countCreaturesNeeded()
	{
		int needed = 0;
		foreach (int count in getCreatureTypesList().Values)
		{
			needed += count;
		}
		return needed;
	}

	public void RemoveCreatureSent(CreatureBase creature)
	{
		if (m_CreaturesSentTable.Remove(creature))
		{
			m_CreaturesSent--;
		}
	}

	/// <summary>
	/// Sends the creature to work here. chained marks an order handed out by the chain.
	/// </summary>
	public void startAction(CreatureBase creature, bool chained = false, float sendDelay = 0f)
	{
		m_CreaturesSentTable.Add(creature);
		m_CreaturesSent++;
		creature.CurrentActionObject = this;
		if (chained)
		{
			SwitchChainTick(true);
		}
		// A creature chased by the one sent stops what it was doing.
		if (m_ControllingCreature != null)
		{
			m_ControllingCreature.OnFakeActionStarted();
		}
		creature.Goto(this, sendDelay);
	}

	public virtual void OnCreatureArrived(CreatureBase creature)
	{
		m_CreaturesArrivedTable.Add(creature);
		++m_CreaturesArrived;

		if (m_CreaturesArrived == m_CreaturesNeeded)
		{
			Chained = false;
		}
		else if (m_CreaturesArrived > m_CreaturesNeeded)
		{
			Debug.LogError("ObjectBase::OnCreatureArrived ERROR: More actors arrived than needed!");
		}
	}

	/// <summary>
	/// Runs when the work is done (through Invoke by name): the order is closed, and the level
	/// hears of it through GameEvent.ObjectActionFinish.
	/// </summary>
	protected virtual void OnActionFinish()
	{
		m_InPaidAction = false;
		Chained = false;
		resetCreatureCounters();
		if (m_goalStars != null)
		{
			m_goalStars.Stop();
		}

		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
		CheckGoals();
	}

	// ---- orders --------------------------------------------------------------------------------

	protected void proceedSpecialCases(ObjectBase obj, int val)
	{
		Singleton<ChainManager>.Instance.proceedSpecialCases(obj, val);
	}

	/// <summary>
	/// Queues the order, which pays for it, and hands it to the idle creatures nearest to it.
	/// </summary>
	protected virtual void scheduleAction()
	{
		ChainManager chain = Singleton<ChainManager>.Instance;
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		chain.AddToChainList(this);

		foreach (KeyValuePair<HumanResourceType, int> entry in getCreatureTypesList())
		{
			if (!resources.CheckHumanResource(entry.Key, 1))
			{
				continue;
			}
			List<CreatureBase> creatures;
			resources.findBestCreatures(entry.Key, entry.Value, this, out creatures);
			// The chain finds each creature its way again, and keeps the fields it needs then.
			foreach (CreatureBase creature in creatures)
			{
				creature.clearCachedPath();
			}
			foreach (CreatureBase creature in creatures)
			{
				chain.startNextChainedTask(creature);
			}
		}
	}

	protected virtual void ShowInactiveChoiceMenu()
	{
	}

	/// <summary>
	/// Shows or hides the tick that marks an order whose creatures are on their way.
	/// </summary>
	public void SwitchChainTick(bool show)
	{
		if (m_ChainTick == null)
		{
			IngameMenu menu = IngameMenu.Instance;
			if (!show || menu == null || menu.m_ChainTickPrefab == null)
			{
				return;
			}
			m_ChainTick = Instantiate(menu.m_ChainTickPrefab, transform.position, Quaternion.identity) as GameObject;
		}
		m_ChainTick.transform.position = transform.position;
		m_ChainTick.SetActive(show);
	}

	// ---- mouse ---------------------------------------------------------------------------------

	private void applyCollisionLayer()
	{
		gameObject.layer = (m_EnableCollision && !s_IgnoreCollisionsOnObjects) ? m_CollisionLayer : LayerMask.NameToLayer("Ignore Raycast");
	}

	private bool isIgnoringMouse()
	{
		return gameObject.layer == LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void OnSortedMouseEnter()
	{
		IngameMenu menu = IngameMenu.Instance;
		if (isIgnoringMouse() || menu == null || GameWorld.Instance.IsLevelFinished)
		{
			return;
		}
		menu.CostTooltip.Target = this;
		menu.Indicator.Target = this;
	}

	public virtual void OnSortedMouseExit()
	{
		IngameMenu menu = IngameMenu.Instance;
		if (menu == null)
		{
			return;
		}
		if (menu.CostTooltip.Target == this)
		{
			menu.CostTooltip.Target = null;
		}
		if (menu.Indicator.Target == this)
		{
			menu.Indicator.Target = null;
		}
	}

	/// <summary>
	/// A click orders the work when it can be done: enough creatures, resources the level covers
	/// and a way there. Otherwise the player is told why and the object glows.
	/// </summary>
	public virtual void OnSortedMouseUp()
	{
		if (isIgnoringMouse() || !isDead())
		{
			return;
		}
		IngameMenu menu = IngameMenu.Instance;
		menu.CostTooltip.Target = null;
		menu.Indicator.Target = null;
		if (GameWorld.Instance.IsLevelFinished)
		{
			return;
		}
		if (GameWorld.Instance.ThiefMode)
		{
			Worker worker = GameWorld.Instance.ThiefModeWorker;
			if (worker != null && (worker.ThiefModeEscaping || worker.Busy))
			{
				menu.showSubtitle(IngameSubtitles.SubtitleType.Busy);
				return;
			}
		}
		if (Chained || areAnyCreaturesSent())
		{
			return;
		}

		if (!hasEnoughHumanResorces())
		{
			Singleton<AudioManager>.Instance.PlayFX("g_not_enough_res", transform, 1);
			ShowInactiveChoiceMenu();
			menu.showSubtitle(IngameSubtitles.SubtitleType.NoActors);
			StartCoroutine(startGlowEvent());
			return;
		}
		if (!canAffordAction(true))
		{
			Singleton<AudioManager>.Instance.PlayFX("g_not_enough_res", transform, 1);
			menu.showSubtitle(getResourceSubtitleType());
			ShowInactiveChoiceMenu();
			if (Tutorial.Instance != null)
			{
				Tutorial.Instance.OnNotEnoughResources(this);
			}
			StartCoroutine(startGlowEvent());
			return;
		}
		if (!IsReachable && !AllowActionWhenNotReachable)
		{
			Singleton<AudioManager>.Instance.PlayFX("g_path_blocked", transform, 1);
			menu.showSubtitle(IngameSubtitles.SubtitleType.NoAcess);
			ShowInactiveChoiceMenu();
			StartCoroutine(startGlowEvent());
			CreatureBase creature = Singleton<ResourceManager>.Instance.FindFirstCreature(this);
			if (creature != null && creature.Home != null && PathIndicator.Instance != null)
			{
				PathIndicator.Instance.BlinkTo(creature.Home.ParentField, ParentField);
			}
			return;
		}
		if (m_SetIndicatorRed)
		{
			StartCoroutine(startGlowEvent());
			return;
		}

		if (Tutorial.Instance != null)
		{
			Tutorial.Instance.OnObjectClicked(this);
		}
		proceedSpecialCases(this, 1);
		scheduleAction();
	}

	// ---- glow ----------------------------------------------------------------------------------

	public void StartGlowing()
	{
		StartCoroutine(startGlowEvent());
	}

	/// <summary>
	/// Pulses the object's colour; the glow ends by itself after four periods.
	/// </summary>
	protected virtual IEnumerator startGlowEvent()
	{
		if (IsGlowEvent)
		{
			removeGlowEvent();
			yield return new WaitForSeconds(0.01f);
		}

		IsGlowEvent = true;
		LeanTween.color(gameObject, (Color)GLOW_PARAMS["color"], (float)GLOW_PARAMS["time"]).setLoopType((LeanTweenType)GLOW_PARAMS["looptype"]);
		Invoke("removeGlowEvent", 4 * GLOW_TIME);
	}

	protected virtual void removeGlowEvent()
	{
		if (!IsGlowEvent)
		{
			return;
		}
		LeanTween.cancel(gameObject);
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null)
		{
			sprite.color = Color.white;
		}
		IsGlowEvent = false;
		if (IsInvoking("removeGlowEvent"))
		{
			CancelInvoke("removeGlowEvent");
		}
	}

	// ---- work effect ---------------------------------------------------------------------------

	/// <summary>
	/// Shows the balance's work effect while the work runs; an animation-based effect plays on
	/// each work beat of the creatures' animation instead (TriggerWorkEffect).
	/// </summary>
	protected void CreateWorkEffect()
	{
		EndWorkEffect();
		if (m_LevelObject == null)
		{
			return;
		}
		m_WorkEffect = Singleton<BalanceManager>.Instance.InstantiateWorkEffect(m_LevelObject.BalanceID);
		if (m_WorkEffect == null || m_WorkEffect.Effect == null)
		{
			return;
		}

		Transform effect = m_WorkEffect.Effect.transform;
		effect.position = transform.position + new Vector3(m_WorkEffect.Offset.x, m_WorkEffect.Offset.y, 0f);
		if (m_WorkEffect.Size != Vector2.zero)
		{
			effect.localScale = new Vector3(m_WorkEffect.Size.x, m_WorkEffect.Size.y, 1f);
		}
		if (!m_WorkEffect.AnimationBased)
		{
			playWorkEffect();
		}
	}

	public void TriggerWorkEffect()
	{
		if (m_WorkEffect != null && m_WorkEffect.Effect != null && m_WorkEffect.AnimationBased)
		{
			playWorkEffect();
		}
	}

	private void playWorkEffect()
	{
		foreach (ParticleSystem particles in m_WorkEffect.Effect.GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play();
		}
	}

	protected void EndWorkEffect()
	{
		if (m_WorkEffect != null && m_WorkEffect.Effect != null)
		{
			Destroy(m_WorkEffect.Effect);
		}
		m_WorkEffect = null;
	}
}
