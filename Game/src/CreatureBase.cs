/*
 * Moves a grid creature along a list of fields found by PathfindingManager. FixedUpdate moves the
 * position between fields over time and calls Step when each segment ends. Step takes the next
 * field from the end of m_path, gets into or out of boats and gliders, and, once the path is
 * empty, hands arrival to TargetReached, OnHomeReturn or OnArrival. findPath stores a path and a
 * target in a cache, and Goto_internal reuses that path when the same object is passed, so calling
 * findPath and then Goto costs one search. Loads picked up through SetCarryingObject are added to
 * ResourceManager at home or at a storage by floatCarried, and events bound in Awake (ghosts,
 * thieves, scorpions, boats, level end, fast run) re-plan work or call UpdateSpeed to recompute
 * speed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Awake and UpdateSpeed read the Creature component without a fallback, so Unity is made to add
/// one wherever this script is attached.
/// </summary>
[RequireComponent(typeof(Creature))]
/// <summary>
/// Base class for each character from which all other characters are derived.
/// </summary>
public class CreatureBase : StateBehaviour
{
	public const int MaxDirections = 16;

	/// <summary>
	/// Updated with the creature's transform in each FixedUpdate while the renderer is visible, and
	/// disabled in OnDestroy.
	/// </summary>
	protected RepeatedSFX _sfx = new RepeatedSFX();
	/// <summary>
	/// Scales progress in FixedUpdate: at speed 100 a segment 87 units long takes 87 / (100 * 0.87)
	/// = 1 second.
	/// </summary>
	protected const float WORKER_SPEED_MOD = 0.87f;

	public ExpertType m_ExpertType;
	public bool IsPlayerCreature;
	public bool CanBeScared;
	public bool CanTravelOnWater;
	public bool CanBeStolenFrom;
	public bool CanBeDazed;

	public GameObject m_CarryIcon;

	private int m_CreatureId;

	public int CreatureId
	{
		get { return m_CreatureId; }
		set { m_CreatureId = value; }
	}

	/// <summary>
	/// Number of facing sectors LookAt divides the circle into; with 16, each sector covers 22.5
	/// degrees.
	/// </summary>
	private int directions = 16;

	/// <summary>
	/// Fraction of a staying long enough in a field to start moving the another one.
	/// </summary>
	protected float m_FieldStepDepth = 0.4f;

	/// <summary>
	/// Flag currently running daze effect.
	/// </summary>
	protected bool m_isDazed = false;

	/// <summary>
	/// While true, FixedUpdate skips all movement and OnBonusFastRun stores the bonus in
	/// m_fastRunAfterDazed until the daze ends.
	/// </summary>
	public bool Dazed
    {
        set { m_isDazed = value; }
        get { return m_isDazed; }
    }


	/// <summary>
	/// Flag that we changed the creature speed.
	/// </summary>
	protected bool m_fastRunAfterDazed = false;

	/// <summary>
	/// Fetched in Awake only when m_CarryIcon is assigned; SetCarryingObject sets its Frame to pick
	/// the icon that is shown.
	/// </summary>
	protected FrameAssist m_CarryIconFrameAssist;
	protected Creature m_CreatureData = null;
	public Creature CreatureData
	{
		get { return m_CreatureData; }
	}

	//! Used for drawing red particle effect when tank is empty
	protected WaterTank m_RegisteredWaterTank = null;
	/// <summary>
	/// Created by RegisterWaterTank; PerformWaterTankAction and ChangeVisibility start and stop it.
	/// </summary>
	protected ParticleSystem m_RedEffect = null;
	/// <summary>
	/// True while the registered tank's DeductAction returns true; UpdateSpeed then divides move
	/// speed by WATERTANK_WORK_SLOWDOWN_FACTOR and GetWorkTimeFactor returns that factor.
	/// </summary>
	protected bool m_TankSlowdown = false;

	public float GoHomeDelay = 2f;

	protected string m_dazeQueue;

	public bool TankSlowdown
	{
		get { return m_TankSlowdown; }
	}

	/// <summary>
	/// Struct that is packing data used for detection of movement
	/// </summary>
	public class MoveData
	{
		public float StartTime;
		/// <summary>
		/// Distance from Begin to End in world units; FixedUpdate divides by it, so a zero length
		/// gives a non-finite factor.
		/// </summary>
		public float Length;
		public Vector3 Begin;
		public Vector3 End;
	};

	/// <summary>
	/// Steps are taken from the end of this list, so the last entry is the next field to enter and
	/// index 0 is the destination.
	/// </summary>
	protected List<Field> m_path = null;
	protected MoveData m_data = null;

	//! Object offset, used if the object is not exactly in the middle of the field
	protected Vector3 Offset;
	/// <summary>
	/// Added to the angle in LookAt, in degrees; Awake sets it to 0.
	/// </summary>
	protected float LookAtOffset = 0f;

	//! Lowest distance that was found when creature was asked if they can go to some field
	protected float m_cachedDistanceToTarget = 0f;
	/// <summary>
	/// Set to the pathfinder's TotalCost when findPath caches lengths, to float.MaxValue on
	/// failure, and to 0 by clearCachedPath.
	/// </summary>
	public float CachedDistanceToTarget
	{
		get { return m_cachedDistanceToTarget; }
		set { m_cachedDistanceToTarget = value; }
	}

	//! Cached path that was found using for Finding the path
	protected List<Field> m_cachedPath = null;
	//! Cached target that was asked a creature if it can reach it. It can be a Target field or an Object.
	protected ObjectBase m_cachedTarget = null;

	protected Collider2D m_Collider = null;
	protected Rigidbody2D m_RigidBody = null;
	protected Renderer m_Renderer = null;

	/// <summary>
	/// Step switches this to the next field when a segment starts, not when it ends, so during
	/// movement it names the field being entered.
	/// </summary>
	protected Field m_ParentField = null;
	public Field ParentField
	{
		get { return m_ParentField; }
		set { m_ParentField = value; }
	}
	/// <summary>
	/// On arrival Step copies ParentField here, so after a trip both name the field reached;
	/// scorpions compare against it.
	/// </summary>
	protected Field m_prevParentField = null;
	public Field PreviousField
	{
		get { return m_prevParentField; }
		set { m_prevParentField = value; }
	}

	protected bool m_workInProgress = false;
	/// <summary>
	/// Set by OnActionStarted and cleared by OnActionFinished; scorpions leave the creature alone
	/// while it is set.
	/// </summary>
	public bool WorkInProgress
	{
		get { return m_workInProgress; }
		set { m_workInProgress = value; }
	}

	protected bool m_isBusy = false;
	/// <summary>
	/// Goto_internal sets this for player creatures sent to an object outside thief mode;
	/// OnHomeReturn, OnStorageArrival and breakActionAndGoHome clear it.
	/// </summary>
	public bool Busy
	{
		get { return m_isBusy; }
		set { m_isBusy = value; }
	}
	protected HomeObject m_Home = null;
	public HomeObject Home
	{
		get { return m_Home; }
	}

	protected bool m_BlockActions = false;
	/// <summary>
	/// While true, OnHomeReturn deposits cargo but starts no chained task; breakActionAndGoHome
	/// sets it when the home's name contains "Switch".
	/// </summary>
	public bool BlockActions
	{
		get { return m_BlockActions; }
		set { m_BlockActions = value; }
	}
	protected bool m_isAtHome = false;
	/// <summary>
	/// The setter hides the creature and calls OnHomeEnter, or shows it and calls OnHomeLeave, only
	/// when a home is set; Awake writes the field directly, so no callback fires there.
	/// </summary>
	public virtual bool IsAtHome
	{
		get { return m_isAtHome; }
		set
		{
			m_isAtHome = value;
			if (m_Home != null)
			{
				if (value)
				{
					ChangeVisibility(false);
					m_Home.OnHomeEnter(this);
				}
				else
				{
					ChangeVisibility(true);
					m_Home.OnHomeLeave(this);
				}
			}
		}
	}
	/// <summary>
	/// The red tank effect plays only while the creature is visible and slowed; hiding always stops
	/// it, and showing restarts it only under slowdown.
	/// </summary>
	public virtual void ChangeVisibility(bool visible)
	{
		m_Renderer.enabled = visible;

		if (m_RedEffect != null)
		{
			if (m_TankSlowdown && visible)
			{
				m_RedEffect.Play();
			}
			else
			{
				m_RedEffect.Stop();
			}
		}
	}

	//! information about the object that character is going to deliver and return home
	protected ObjectBase m_carriedObject = null;

	/// <summary>
	/// Per-resource amounts credited to ResourceManager by floatCarried; OnStorageArrival may raise
	/// the positive entries before that.
	/// </summary>
	private int[] m_carriedObjectCosts = null;
	public int[] CarriedObjectCosts { get { return m_carriedObjectCosts; } }
	private int[] m_carriedObjectSpecialCosts = null;
	public int[] CarriedObjectSpecialCosts { get { return m_carriedObjectSpecialCosts; } }

	/// <summary>
	/// A WorkBenchUniversal supplies its carried cost, and any other object supplies its object
	/// costs. Either way the object is flagged GaveResource and the carry icon is shown with the
	/// given frame. Passing null clears both arrays and hides the icon, and floatCarried relies on
	/// that after depositing.
	/// </summary>
	protected void SetCarryingObject(ObjectBase carriedObject, int iconFrame = 0)
	{
		m_carriedObject = carriedObject;
		if (m_carriedObject != null)
		{
			carriedObject.GaveResource = true;
			if (carriedObject is WorkBenchUniversal)
			{
				WorkBenchUniversal carried = m_carriedObject as WorkBenchUniversal;
				m_carriedObjectCosts = carried.GetCarriedCost();
			}
			else
			{
				m_carriedObjectCosts = m_carriedObject.getObjectCosts();
			}
			m_carriedObjectSpecialCosts = m_carriedObject.getObjectSpecialCosts();

			m_CarryIconFrameAssist.Frame = iconFrame;
			m_CarryIcon.GetComponent<Renderer>().enabled = true;
		}
		else
		{
			m_carriedObjectCosts = null;
			m_carriedObjectSpecialCosts = null;
			m_CarryIcon.GetComponent<Renderer>().enabled = false;
		}
	}
	public bool isCarrying()
	{
		return m_carriedObject != null;
	}

	//! Object or field that unit is going to
	protected ObjectBase m_LastTargetObj = null;
	protected ObjectBase m_TargetObj = null;
	/// <summary>
	/// Non-null only while Step's call to TargetReached runs; Step clears it right after.
	/// </summary>
	public ObjectBase LastTargetObj
	{
		get { return m_LastTargetObj; }
	}
	public ObjectBase TargetObj
	{
		get { return m_TargetObj; }
	}
	protected Field m_TargetField = null;
	/// <summary>
	/// Set by GotoHome on success and cleared by Goto; Step reads it to tell a trip home from a
	/// plain trip to the home field.
	/// </summary>
	protected bool m_isGoingHome = false;

	/// <summary>
	/// Set by goToClosestStorage and cleared by OnStorageArrival; while set, OnBoatArrivesLeaves
	/// does not re-route the carrier.
	/// </summary>
	protected bool m_IsLockedToStorage = false;

	public HumanResourceType m_HumanResourceType = HumanResourceType.None;
	public HumanResourceType CreatureType { get { return m_HumanResourceType; } }

	private int m_ActionCount = 0;
	public int ActionCount
	{
		get { return m_ActionCount; }
		set { m_ActionCount = value; }
	}

	/// <summary>
	/// World units per second before WORKER_SPEED_MOD, recomputed by UpdateSpeed.
	/// </summary>
	protected int m_Speed = 0;
	public int GetSpeed()
	{
		return m_Speed;
	}

	//! When available we consider character to be in the boat, if not - just on the sand
	protected Boat m_InBoat = null;
	/// <summary>
	/// Assigning recomputes speed at once, so boat speed applies from the segment that starts after
	/// boarding.
	/// </summary>
	public Boat InBoat
	{
		get { return m_InBoat; }
		set
		{
			m_InBoat = value;
			UpdateSpeed();
		}
	}
	private bool m_InGlider = false;
	/// <summary>
	/// Step assigns this on every step from the field being left, which also runs UpdateSpeed each
	/// step.
	/// </summary>
	public bool InGlider
	{
		get { return m_InGlider; }
		set
		{
			m_InGlider = value;
			UpdateSpeed();
		}
	}

	/// <summary>
	/// Centre of the FlyAround circle, captured by setIdle.
	/// </summary>
	private Vector3 m_StartingPosition;
	/// <summary>
	/// FlyAround ends its loop when this is true; Step, getRunAnimationName and setIdle set it, and
	/// FlyAround clears it on start.
	/// </summary>
	private bool m_StopFlyIdleAnimation;

	/// <summary>
	/// Refreshed at the start of every FixedUpdate, even while dazed; setIdle derives FlyAround's
	/// start angle from it.
	/// </summary>
	private int m_LastDir = 0;

	/// <summary>
	/// Water field where the boat is left when the creature reaches land; Step sets it one step
	/// before leaving the boat.
	/// </summary>
	protected Field m_LastAquaField = null;

	/// <summary>
	/// Field next to a multi-actor target that this creature reserved; on arrival its ForceWorkDir
	/// wins over the target's.
	/// </summary>
	protected Field m_MultijobReserveField = null;

	/// <summary>
	/// Read by OnActionFinished, which sends the creature home and resets the flag.
	/// </summary>
	private bool m_GoHomeAfterAction = false;
	public bool GoHomeAfterAction
	{
		get { return m_GoHomeAfterAction; }
		set { m_GoHomeAfterAction = value; }
	}

	protected virtual void Awake()
	{
		// Looks for the Renderer on this object first, then on a child named "graphics".
		m_Collider = GetComponent<Collider2D>();
		m_RigidBody = GetComponent<Rigidbody2D>();
		m_Renderer = GetComponent<Renderer>();
		if (m_Renderer == null)
		{
			m_Renderer = transform.Find("graphics").GetComponent<Renderer>();
		}

		// Unity reports 2D trigger contacts only when one of the objects has a Rigidbody2D, so one
		// is added; making it kinematic keeps physics from moving the creature, which FixedUpdate
		// positions itself.
		if (m_Collider != null && m_RigidBody == null)
		{
			m_RigidBody = gameObject.AddComponent<Rigidbody2D>();
		}

		if (m_RigidBody != null)
		{
			m_RigidBody.isKinematic = true;
			m_Collider.isTrigger = true;
		}

		m_HumanResourceType = HumanResourceType.None;

		// In thief mode the object named worker1 stands 20 units above field centres instead of
		// 15; FixedUpdate and Step treat it differently as well.
		if (GameWorld.Instance.ThiefMode && this.name == "worker1")
		{
			Offset = new Vector3(0, 20, 0);
		}
		else
		{
			Offset = new Vector3(0, 15, 0);
		}
		LookAtOffset = 0f;

		m_CreatureData = GetComponent<Creature>();
		
		if (m_CreatureData != null && IsPlayerCreature) 
		{
			m_CreatureData.AnimEventsEnabled = true;
		}

		m_TargetObj = null;
		m_TargetField = null;
		Busy = false;
        // Creatures start hidden because they start at home, matching m_isAtHome below.
        ChangeVisibility(false);

		m_isDazed = false;
		m_fastRunAfterDazed = false;
		m_dazeQueue = String.Empty;

		m_isAtHome = true;
		m_BlockActions = false;

		m_IsLockedToStorage = false;

		// Needs m_CreatureData from above; returns without a speed when the Creature has no
		// Balance yet.
		UpdateSpeed();

		if (m_CarryIcon != null)
		{
			m_CarryIconFrameAssist = m_CarryIcon.GetComponent<FrameAssist>();
			m_CarryIcon.GetComponent<Renderer>().enabled = false;
			// The carry icon starts hidden and is drawn on the "ChainTicks" sorting layer.
			m_CarryIcon.GetComponent<Renderer>().sortingLayerName = "ChainTicks";
		}

		if (CanBeScared)
		{
		    // Every binding is keyed on this object, so the single Unbind(this) in OnDestroy
		    // removes all of them.
		    Singleton<EventManager>.Instance.Bind(GameEvent.GhostSpawned, this, (object param) => OnGhostSpawned());
            Singleton<EventManager>.Instance.Bind(GameEvent.GhostAllCleared, this, (object param) => OnGhostAllCleared());
		}

		if (CanBeStolenFrom)
		{
            Singleton<EventManager>.Instance.Bind(GameEvent.BurglarNotifiesActor, this, (object o) => OnBurglarNotifiesActor(o as Burglar));
		}

		if (CanBeDazed)
		{
            Singleton<EventManager>.Instance.Bind(GameEvent.ScorpionNotifiesActor, this, (object o) => OnScorpionNotifiesActor(o as Scorpion));
		}

		if (IsPlayerCreature)
		{
			Singleton<EventManager>.Instance.Bind(GameEvent.BoatArrivesLeaves, this, (object param) => OnBoatArrivesLeaves(param as CreatureBase));
            
            Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (object param) => OnLevelFinished());
			
			Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, (object param) => OnOutroDialogue());
			
			Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastRun, this, (object param) => OnBonusFastRun());
		}
	}

	protected virtual void FixedUpdate()
	{
		// Recorded before the dazed check, so setIdle still gets the current facing while dazed.
		m_LastDir = CreatureData.Direction;

		if (m_isDazed)
		{
			return;
		}

		if (m_data != null)
		{
			// Progress is recomputed from elapsed time instead of being accumulated; at speed 100
			// on an 87-unit segment, 0.5 s gives 0.5. A speed change during a segment therefore
			// moves the creature at once to a new point on it.
			float factor = (Time.time - m_data.StartTime) * m_Speed * WORKER_SPEED_MOD / m_data.Length;

			if (GameWorld.Instance.ThiefMode && this.name == "worker1" && !(TargetObj is Obstacle))
			{
				if (factor >= 1)
				{
					// A NaN position is never written; the inputs are logged and the creature
					// waits for the next frame.
					if (!float.IsNaN(Vector3.Lerp(m_data.Begin, m_data.End, 1f).x))
					{
						transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 1f);
						Step();
					}
					else
					{
						Debug.LogWarning("Warning! NaN value for: " + m_data.Begin + ", " + m_data.End + ", " + factor);
					}
				}
				else
				{
					if (!float.IsNaN(Vector3.Lerp(m_data.Begin, m_data.End, factor).x))
					{
						transform.position = Vector3.Lerp(m_data.Begin, m_data.End, factor);
					}
					else
					{
						Debug.LogWarning("Warning! NaN value for: " + m_data.Begin + ", " + m_data.End + ", " + factor);
					}

					if (InBoat != null)
					{
						InBoat.transform.position = transform.position;
					}
				}
			}
			else
			{
				//
				// we have to handle the special case where the path to the current target is just single step
				// in this case the current field is already "almost" where the path ends -> to make the looking glider animation possible
				// we wait for this depth instead to fire the step
				//
				if (m_path != null && m_path.Count == 0 && factor >= m_FieldStepDepth)
				{
					// With depth 0.4 and a 100-unit final segment, the creature stops 40 units
					// along and arrives there.
					transform.position = Vector3.Lerp(m_data.Begin, m_data.End, m_FieldStepDepth);
					Step();
				}
				else
				{
					// The position is not snapped to End here; Step reads transform.position as
					// the next Begin, so each segment starts wherever the last frame left the
					// creature.
					if (factor >= 1)
					{
						Step();
					}
					else
					{
						transform.position = Vector3.Lerp(m_data.Begin, m_data.End, factor);
						if (InBoat != null)
						{
							InBoat.transform.position = transform.position;
						}
					}
				}
			}
		}

		// check if the renderer is still valid
		if (m_Renderer == null)
		{
			m_Renderer = GetComponent<Renderer>();
		}

		// Repeated sounds follow the creature only while it is visible, so creatures at home stay
		// silent.
		if (m_Renderer != null && m_Renderer.enabled)
		{
			_sfx.Update(gameObject.transform);
		}
	}

	/// <summary>
	/// Updates the actual speed of the crew when state has changed (like riding a boat/glider or being chased by a ghost)
	/// </summary>
	protected virtual void UpdateSpeed()
	{
		// The base speed comes from the boat, the glider balance or the creature's own balance, in
		// that order of precedence. At most one bonus applies: scared mode doubles the speed,
		// otherwise tank slowdown divides it (60 with factor 2 gives 30), otherwise fast run
		// multiplies it.
		int speed = 0;

		if (m_CreatureData.Balance == null)
		{
			return;
		}

		// Check various states
		if (InBoat != null)
		{
			speed = InBoat.getBoatSpeed();
		}
		else if (InGlider)
		{
			var glider = Singleton<BalanceManager>.Instance.GetCreatureById("glider");
			speed = glider.Speed;
		}
		else
		{
			speed = m_CreatureData.Balance.Speed;
		}

		// Check bonuses
		if (GameWorld.Instance.IsScaredMode && CanBeScared)
		{
			speed *= 2;
		}
		else if (m_TankSlowdown)
		{
            speed = (int)((float)speed / WaterTank.WATERTANK_WORK_SLOWDOWN_FACTOR);
		}
		else if (BonusMenu.FastRun)
		{
            // The modifier is cast to int before multiplying, so a modifier of 1.5 leaves the
            // speed unchanged.
            speed *= (int)BonusMenu.Instance.GetModifier("fastRun");
		}

		m_Speed = speed;
	}

	/// <summary>
	/// Returns 1, or WATERTANK_WORK_SLOWDOWN_FACTOR while the tank slowdown is active.
	/// </summary>
	public float GetWorkTimeFactor()
	{
		float factor = 1.0f;

		if (m_TankSlowdown)
		{
			factor *= WaterTank.WATERTANK_WORK_SLOWDOWN_FACTOR;
		}

		return factor;
	}

	/// <summary>
	/// A moving creature gets its new speed and a run animation played at 1/modifier of its time; a
	/// dazed one only sets m_fastRunAfterDazed, which Daze handles when it ends.
	/// </summary>
	private void OnBonusFastRun()
	{
		if (!m_isDazed)
		{
			UpdateSpeed();
			if (m_data != null)
			{
				setAnimation("General", getRunAnimationName(), 1f / BonusMenu.Instance.GetModifier("fastRun"));
			}
		}
		else
		{
			m_fastRunAfterDazed = true;
		}
	}

	public void setHome(HomeObject home)
	{
		m_Home = home;
	}

	public void setAnimation(string animName, string state = null, float time = 1f, float normalizedTime = 0f, bool wait = true)
	{
		m_CreatureData.setAnimation(animName, state, time, normalizedTime, wait);
	}

	/// <summary>
	/// Step calls this once the path toward an object is used up; m_data is already cleared, so the
	/// creature no longer moves.
	/// </summary>
	public virtual void TargetReached(ObjectBase target)
	{
		target.OnCreatureArrived(this);
	}

	/// <summary>
	/// On success the path is cached for Goto, and unless dontMultijobReserve is set, the field
	/// next to a multi-actor target is reserved at once.
	/// </summary>
	public bool findPath(ObjectBase target, bool cachePathLength = false, bool dontMultijobReserve = false)
	{
		m_cachedTarget = target;
		if (findPath_internal(target.ParentField, cachePathLength))
		{
			if (!dontMultijobReserve)
			{
				performMultijobReserve(target, m_cachedPath);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Clearing m_cachedTarget makes a later Goto for any object search again instead of reusing
	/// this home path.
	/// </summary>
	public bool findPath(HomeObject target, bool cachePathLength = false)
	{
		m_cachedTarget = null; // not necessary, this prevents a bug
		return findPath_internal(target.ParentField, cachePathLength);
	}

	/// <summary>
	/// When the creature already stands on the target field this returns true without touching the
	/// cache, so m_cachedPath and the cached distance keep their earlier values.
	/// </summary>
	private bool findPath_internal(Field targetField, bool cachePathLength)
	{
		// If current field is a target then min distance = 0.
		if (ParentField == targetField)
		{
			return true;
		}

        PathfindingManager.Path path = Singleton<PathfindingManager>.Instance.FindPath(ParentField, targetField, this, false);
        if (path != null)
        {
            m_cachedPath = path.ToList();
        }
        else
        {
			m_cachedPath = null; // not necessary, this prevents a possible bug
			m_cachedTarget = null; // not necessary, this prevents a possible bug
			// A failed search leaves float.MaxValue, so readers of CachedDistanceToTarget rank
			// this target after any reachable one.
			m_cachedDistanceToTarget = float.MaxValue;
            return false;
        }

        if (cachePathLength)
        {
            // TotalCost is the pathfinder's cost, not a straight-line distance.
            m_cachedDistanceToTarget = path.TotalCost;
		}

		return true;
	}

	public virtual void StartExpertWork()
	{
	}

	/// <summary>
	/// Also releases the multijob field reservation, so a cached path that is never used doesn't
	/// hold a field.
	/// </summary>
	public void clearCachedPath()
	{
		m_cachedPath = null;
		m_cachedTarget = null;
		m_cachedDistanceToTarget = 0f;

		clearMultijobReserve();
	}

	/// <summary>
	/// Needs a home; the null target keeps Busy unset, and m_isGoingHome is only set when a route
	/// exists.
	/// </summary>
	public bool GotoHome()
	{
		if (Goto_internal(null, m_Home.ParentField))
		{
			m_isGoingHome = true;
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool Goto(ObjectBase target, float sendDelay = 0)
	{
		m_isGoingHome = false;
		return Goto_internal(target, target.ParentField, sendDelay);
	}

	public bool Goto(Field target)
	{
		m_isGoingHome = false;
		return Goto_internal(null, target);
	}

	/// <summary>
	/// Builds a one-field path without pathfinding or boat bookings; after the first Step the path
	/// is empty, so FixedUpdate ends the move at m_FieldStepDepth of the way.
	/// </summary>
	public void Goto_simple(Field target)
	{
		m_isGoingHome = false;

		m_TargetObj = null;
		m_TargetField = target;

		if (m_path == null)
		{
			m_path = new List<Field>();
		}
		else
		{
			m_path.Clear();
		}
		m_path.Add(target);

		StartCoroutine(beginStep());
	}

	/// <summary>
	/// Old boat bookings are released while m_path still holds the previous route, and a pending
	/// delayed trip home is cancelled. The new route is then taken from the cache or searched, and
	/// boats are booked before the current field is dropped from the list. Returns false and clears
	/// both targets only when no path exists.
	/// </summary>
	protected virtual bool Goto_internal(ObjectBase target, Field field, float sendDelay = 0)
	{
		if (GameWorld.Instance.PiersPresent)
		{
			// remove all the reservations !!!
			if (m_path != null && m_path.Count > 0)
			{
				clearBoatReservations();
			}
		}

		if (IsPlayerCreature)
		{
			if (IsInvoking("onGoBackHomeEvent"))
			{
				CancelInvoke("onGoBackHomeEvent");
			}
			if (target != null && !GameWorld.Instance.ThiefMode)
			{
				Busy = true;
			}

			if (IsAtHome)
			{
				// With a delay the creature stays hidden at home; delayedBeginStep clears IsAtHome
				// when the timer fires.
				if (sendDelay == 0 || ParentField == field)
				{
					IsAtHome = false;
				}
			}
		}

		m_TargetObj = target;
		m_TargetField = field;
		if (ParentField == field)
		{
			StartCoroutine(beginStep());
			return true;
		}

		// The cached path is copied before clearCachedPath runs, and that call also drops the
		// reservation findPath made; player creatures reserve again further down.
		if (target != null && m_cachedTarget == target)
		{
			if (m_path != null)
			{
				m_path.Clear();
			}
			m_path = m_cachedPath.ToList();
			clearCachedPath();
		}
		else
		{
            var path = Singleton<PathfindingManager>.Instance.FindPath(ParentField, field, this, false);
            if (path == null)
            {
                m_TargetObj = null;
                m_TargetField = null;
                return false;
            }

            m_path = path.ToList();
		}

		if (GameWorld.Instance.PiersPresent)
		{
			// do the bookings for all the needed boats !!!
			reserveBoats();
		}

		// Superfluous.
		m_path.RemoveAt(m_path.Count - 1);

		if (target != null && IsPlayerCreature)
		{
			performMultijobReserve(target, m_path);
		}

		if (InBoat)
		{
			InBoat.setMoving(true);
		}

		if (sendDelay > 0)
		{
			// Invoke calls by method name, so delayedBeginStep must keep that name.
			Invoke ("delayedBeginStep", sendDelay);
		}
		else
		{
			StartCoroutine(beginStep());
		}

		return true;
	}

	void delayedBeginStep() 
	{
		if (IsPlayerCreature && IsAtHome)
		{
			IsAtHome = false;
		}

		StartCoroutine (beginStep ());
	}

	/// <summary>
	/// Waits one frame before the first Step and starts nothing if the level has finished
	/// meanwhile.
	/// </summary>
	protected IEnumerator beginStep()
	{
		// Give a chance for UI to update a little.
		yield return null;

		if (!GameWorld.Instance.IsLevelFinished)
		{
			Step();
		}
	}

	public void performMultijobReserveOnCachedPath()
	{
		performMultijobReserve(m_cachedTarget, m_cachedPath);
	}

	/// <summary>
	/// Only targets whose balance needs more than one actor, with paths of at least two fields,
	/// reserve path[1], the field beside the destination.
	/// </summary>
	protected void performMultijobReserve(ObjectBase target, List<Field> path)
	{
		if (path != null && target != null && target.ObjectLevelObject.Balance.ActorCount > 1 && path.Count > 1)
		{
			path[1].setMultijobReserve(true);
			m_MultijobReserveField = path[1];
		}
	}

	/// <summary>
	/// Releases the field but keeps the reference, so its ForceWorkDir still sets facing on arrival
	/// and clearMultijobReserve can release it again later.
	/// </summary>
	public void pre_clearMultijobReserve()
	{
		if (m_MultijobReserveField != null)
		{
			m_MultijobReserveField.setMultijobReserve(false);
		}
	}

	protected void clearMultijobReserve()
	{
		if (m_MultijobReserveField != null)
		{
			m_MultijobReserveField.setMultijobReserve(false);
			m_MultijobReserveField = null;
		}
	}

	/// <summary>
	/// Walks the untrimmed path in travel order, from the current field at the end toward index 0.
	/// Entering water without a boat takes that field's boat, and crossing from water back to land
	/// books the last water field for the boat. For the travel order L1, W1, W2, L2, the boat found
	/// at W1 is booked to W2.
	/// </summary>
	protected void reserveBoats()
	{
		Field path_part = null;
		Boat currentBoat = this.InBoat;
		Field lastAquaField = m_LastAquaField;
		// place boats before sending harvester
		for (int i = m_path.Count - 1; i >= 0; i--)
		{
			// boat reservation
			path_part = m_path[i];
			if (path_part.IsWater && currentBoat == null)   // if currentBoat != null the worker will come to the field.
			{
				currentBoat = path_part.getBoatObject(null);
				currentBoat.assignUser(this);
			}

			if (lastAquaField != null && lastAquaField.IsWater && !path_part.IsWater)
			{
				if (currentBoat != null)
				{
					lastAquaField.reserveForBoat(currentBoat, this);
					currentBoat = null;
				}
				else if (lastAquaField != m_LastAquaField)
				{
					Debug.LogError("creature::reserveBoats - currentBoat reservation FAILED! Somehow there is no boat! Impossible? Seems not.");
				}
			}

			lastAquaField = path_part;
		}
	}

	/// <summary>
	/// ParentField is appended so the field underneath is also checked, and removed again
	/// afterwards; boats assigned to this creature are released, otherwise a field's boat booking
	/// is cleared.
	/// </summary>
	protected void clearBoatReservations()
	{
		m_path.Add(ParentField);    // add current Field
		Field path_part = null;
		Boat currentBoat = null;
		// place boats before sending harvester
		for (int i = m_path.Count - 1; i >= 0; i--)
		{
			// boat reservation
			path_part = m_path[i];
			currentBoat = path_part.getBoatObject(this);

			if (currentBoat != null)
			{
				currentBoat.assignUser(null);
			}
			else if (path_part.isReservedForBoat())
			{
				path_part.clearBoatReservation();
			}
		}

		m_path.RemoveAt(m_path.Count - 1);  // remove our current Field
	}

	/// <summary>
	/// For player creatures this method allows every field; other creatures avoid fields marked
	/// IsBlockedForNonPlayerCreature.
	/// </summary>
	public virtual bool CanWalkOn(Field field)
	{
		bool walkOn = true;
		if (!IsPlayerCreature)
		{
			walkOn = !field.IsBlockedForNonPlayerCreature;
		}
		return walkOn;
	}

	/// <summary>
	/// Look at field or arbitrary place
	/// </summary>
	public void LookAt(Field field)
	{
		LookAt(field.transform.position);
	}

	/// <summary>
	/// Offset is added to the target to match the creature's own raised position. With LookAtOffset
	/// 0, a target straight above gives atan2 = -90, (-90 - 90 - 11.25) / 22.5 = -8.5, truncated to
	/// -8, and (8 + 8) % 16 = 0, which Step's switch calls "N". The truncated quotient ranges from
	/// -12 to 3, so the result is always 0 to 15.
	/// </summary>
	public void LookAt(Vector3 target)
	{
		float angle = 360f / directions;
		CreatureData.Direction = (directions / 2 - (int)(((Mathf.Atan2(transform.position.y - (target.y + Offset.y), transform.position.x - (target.x + Offset.x)) * Mathf.Rad2Deg - 90f - angle / 2f + LookAtOffset)) / angle)) % directions;
	}

	/// <summary>
	/// x arrives in degrees; setIdle passes 22 * (m_LastDir - 2), so direction 6 starts at 88. The
	/// creature then circles m_StartingPosition at radius 25 and 5 radians per second, facing a
	/// point 5 radians back on the circle, until m_StopFlyIdleAnimation is set.
	/// </summary>
	public IEnumerator FlyAround(float x)
	{
		x *= Mathf.Deg2Rad;
		setAnimation("General", "Fly");

		float radius = 25;

		m_StopFlyIdleAnimation = false;

		while (true)
		{
			if (m_StopFlyIdleAnimation)
			{
				yield break;
			}

			setAnimation("General", "Fly");

			transform.position = m_StartingPosition + new Vector3(Mathf.Cos(x), Mathf.Sin(x)) * radius;

			x += Time.deltaTime * 5;

			//dont look in circle's direction
			Vector3 nexPos = m_StartingPosition + new Vector3(Mathf.Cos(x - 5), Mathf.Sin(x - 5)) * radius;
			LookAt(nexPos);
			yield return null;
		}
	}

	/// <summary>
	/// Called by Step with the field reached when the trip had no target object and was not a trip
	/// home; empty here.
	/// </summary>
	public virtual void OnArrival(Field target)
	{
	}

	/// <summary>
	/// An empty path means arrival: facing is set, m_data is cleared so FixedUpdate stops, and the
	/// matching handler runs. Otherwise the next field is popped, boats and gliders are switched,
	/// and a new MoveData segment starts from the current position.
	/// </summary>
	protected virtual void Step()
	{
		if (m_path == null || m_path.Count == 0)
		{
			if (CreatureData == null)
			{
				return;
			}

			if (ParentField != null)
			{
				PreviousField = ParentField;
			}

			// Upon arrival do stuff
			if (InBoat != null)
			{
				InBoat.setMoving(false);
			}

			// The eight compass names map to even directions 0 to 14, two 22.5-degree sectors
			// apart, the same scale LookAt uses.
			if (m_MultijobReserveField != null && m_MultijobReserveField.ForceWorkDir != string.Empty)
			{
				switch (m_MultijobReserveField.ForceWorkDir)
				{
					case "N":
						m_CreatureData.Direction = 0;
						break;

					case "NE":
						m_CreatureData.Direction = 2;
						break;

					case "E":
						m_CreatureData.Direction = 4;
						break;

					case "SE":
						m_CreatureData.Direction = 6;
						break;

					case "S":
						m_CreatureData.Direction = 8;
						break;

					case "SW":
						m_CreatureData.Direction = 10;
						break;

					case "W":
						m_CreatureData.Direction = 12;
						break;

					case "NW":
						m_CreatureData.Direction = 14;
						break;
				}
			}
			else if (m_TargetObj != null && m_TargetObj.m_ForceWorkDir != string.Empty)
			{
				switch (m_TargetObj.m_ForceWorkDir)
				{
					case "N":
						m_CreatureData.Direction = 0;
						break;

					case "NE":
						m_CreatureData.Direction = 2;
						break;

					case "E":
						m_CreatureData.Direction = 4;
						break;

					case "SE":
						m_CreatureData.Direction = 6;
						break;

					case "S":
						m_CreatureData.Direction = 8;
						break;

					case "SW":
						m_CreatureData.Direction = 10;
						break;

					case "W":
						m_CreatureData.Direction = 12;
						break;

					case "NW":
						m_CreatureData.Direction = 14;
						break;
				}
			}
			else if (m_TargetField != null)
			{
				LookAt(m_TargetField);
			}

			if (m_TargetObj != null)
			{
				// Targets are cleared before TargetReached runs, so the handler can start a new
				// Goto without it being erased afterwards.
				ObjectBase arrivedTarget = m_TargetObj;
				m_data = null;
				m_TargetField = null;
				m_LastTargetObj = m_TargetObj;
				m_TargetObj = null;
				TargetReached(arrivedTarget);
				m_LastTargetObj = null;
			}
			else if (m_TargetField != null)
			{
				if (m_Home != null && m_TargetField == m_Home.ParentField && m_isGoingHome)
				{
					m_isGoingHome = false;
					// When OnHomeReturn starts a chained task, m_TargetField is left as it is, so
					// a target set during that call survives.
					if (!OnHomeReturn())
					{
						m_TargetField = null;
					}
					m_data = null;
				}
				else
				{
					if (GameWorld.Instance.ThiefMode && this.name == "worker1")
					{
						setIdle();
					}

					// The field is copied before clearing so an OnArrival override can start a new
					// trip.
					var arrivedTarget = m_TargetField;
					m_TargetField = null;
					m_data = null;
					OnArrival(arrivedTarget);
				}
			}
			else
			{
				m_data = null;
			}
		}
		else
		{
			// Take next fields	
			Field path_part = m_path[m_path.Count - 1];

			m_path.RemoveAt(m_path.Count - 1);

			LookAt(path_part);

			if (ParentField.IsWater && InBoat == null)
			{
				// Boarding happens when the step leaves a water field; with piers, the field's
				// booking is cleared, and without them the boat is assigned and shown.
				InBoat = ParentField.getBoatObject(this);

				if (InBoat != null)
				{
					InBoat.userInBoat(this);
					InBoat.setMoving(true);
					InBoat.reassignField(null);
					if (!GameWorld.Instance.PiersPresent)
					{
						InBoat.assignUser(this);
						InBoat.gameObject.SetActive(true);
					}
					else
					{
                        ParentField.clearBoatReservation();
					}

					Singleton<EventManager>.Instance.Trigger(GameEvent.BoatArrivesLeaves, this);
				}
			}

			// Taken from the field being left, so glider speed and animation change one step after
			// entering or leaving air.
			InGlider = ParentField.IsAir;

			if (InBoat != null)
			{
				// Boat workers only make half step
				InBoat.setDirection(m_CreatureData.Direction);
				// ParentField is still the field being left. For W1, W2, L1, L2, the step out of
				// W2 records W2, and the step out of L1 parks the boat back at W2.
				if (!ParentField.IsWater)
				{
					InBoat.assignUser(null);
					InBoat.reassignField(m_LastAquaField);
					if (!GameWorld.Instance.PiersPresent)
					{
						InBoat.gameObject.SetActive(false);
					}
					else
					{
                        m_LastAquaField.clearBoatReservationCreature();
					}
					InBoat.setMoving(false);
					InBoat.userInBoat(null);
					InBoat = null;
					m_LastAquaField = null;

					Singleton<EventManager>.Instance.Trigger(GameEvent.BoatArrivesLeaves, this);
				}
				else if (!path_part.IsWater)
				{
					m_LastAquaField = ParentField;
				}
			}

			// Set at segment start, so pathfinding begun mid-move plans from the field being
			// entered.
			ParentField = path_part;

			m_data = new MoveData();

			m_data.Begin = transform.position;
			// End is raised by Offset, matching the height every creature keeps above field
			// centres.
			m_data.End = path_part.transform.position + Offset;
			m_data.StartTime = Time.time;
			m_data.Length = Vector3.Distance(m_data.Begin, m_data.End);

			var animationName = getRunAnimationName();

			// The glider start sound plays on the step out of the first air field while the run
			// animation is not yet "Fly".
			if (animationName != "Fly" && ParentField.IsFirstInAir)
			{
				Singleton<AudioManager>.Instance.PlayFX("gliderStart");
			}

			if (animationName == "Fly" && ParentField.IsFirstInAir)
			{
				Invoke("StopGliderFx", 0.75f);
			}

			if (IsPlayerCreature && BonusMenu.FastRun)
			{
				setAnimation("General", animationName, 1f / BonusMenu.Instance.GetModifier("fastRun"));
			}
			else
			{
				setAnimation("General", animationName);
			}

			
			m_StopFlyIdleAnimation = true;
		}
	}

	private void StopGliderFx()
	{
	}

	/// <summary>
	/// Setting the stop flag here ends any idle flight circle whenever a run animation is chosen.
	/// </summary>
	public virtual string getRunAnimationName()
	{
		m_StopFlyIdleAnimation = true;
		if (InBoat != null)
		{
			return "Paddling";
		}
		else if (InGlider)
		{
			return "Fly";
		}
		else
		{
			return "Run";
		}
	}
	/// <summary>
	/// In a boat the boat turns for the job and Animalhunter uses the plain idle. Circling flight
	/// only starts on air fields past the first.
	/// </summary>
	public void setIdle()
	{
		m_StopFlyIdleAnimation = true;
		if (InBoat != null)
		{
			InBoat.rotateForJobBy90Deg();
			if (this is Animalhunter)
			{
				setAnimation("General", "Idle");
			}
			else
			{
				setAnimation("General", "BoatIdle");
			}
		}
		else if (InGlider && ParentField.IsAir && !ParentField.IsFirstInAir)
		{
			m_StartingPosition = transform.position;
			StartCoroutine("FlyAround", (22 * (m_LastDir - 2)));
			setAnimation("General", "Fly");
		}
		else
		{
			setAnimation("General", "Idle");
		}
	}
	/// <summary>
	/// Gliding creatures and failed games fall back to the idle pose.
	/// </summary>
	public void setHappy()
	{
		if (InGlider || Utils.IsGameFailed())
		{
			setIdle();
			return;
		}
		setAnimation("General", "Happy");
	}

	protected ObjectBase m_CurrentActionObject = null;
	public ObjectBase CurrentActionObject
	{
		get { return m_CurrentActionObject; }
		set { m_CurrentActionObject = value; }
	}

	/// <summary>
	/// The creature has reached its work spot, so the field it reserved beside a multi-actor target
	/// is released.
	/// </summary>
	public virtual void OnActionStarted(ObjectBase obj)
	{
		if (obj != null && obj.ObjectLevelObject != null)
		{
			if (obj.ObjectLevelObject.BalanceIDBase == "ExchangeOutpostTrader")
			{
				Singleton<AudioManager>.Instance.PlayFX("g_exchange_resource", transform, 1.0f);
			}
		}
		clearMultijobReserve();

		if (GameWorld.Instance.ThiefMode)
		{
			Busy = true;
		}
		WorkInProgress = true;
	}
	/// <summary>
	/// The pickup sound plays when canGiveResources() returns -1 or more, then a per-building sound
	/// chosen by the balance ID base. Any ID containing "Boatshack" is treated as "BoatShack", and
	/// WorkBench IDs without "Working" get the generic sound. The current action is cleared only
	/// when it is this object.
	/// </summary>
	public virtual void OnActionFinished(ObjectBase obj)
	{
		if (obj != null)
		{
			if (obj.canGiveResources() > -1)
			{
				Singleton<AudioManager>.Instance.PlayFX("g_worker_pickup", transform, 1.0f);
			}

			if (obj.ObjectLevelObject)
			{
				string idBase = obj.ObjectLevelObject.BalanceIDBase;
				if (idBase.Contains("Boatshack"))
				{
					idBase = "BoatShack";
				}

				// check which object the characters leaves the action. 
				// every building has its own sound for that
				switch (idBase)
				{
					case "Van":
						Singleton<AudioManager>.Instance.PlayFX("g_van_ready", obj.transform, 1.0f);
						break;
					case "ToolStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_tool", obj.transform, 1.0f);
						break;
					case "WoodStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_wood", obj.transform, 1.0f);
						break;
					case "RockStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_rock", obj.transform, 1.0f);
						break;
					case "SeedStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_seed", obj.transform, 1.0f);
						break;
					case "WaterStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_water", obj.transform, 1.0f);
						break;
					case "GhostStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_ghost", obj.transform, 1.0f);
						break;
					case "DemoStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_demo", obj.transform, 1.0f);
						break;
					case "AnimalStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_hunter", obj.transform, 1.0f);
						break;
					case "GeneralStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_general", obj.transform, 1.0f);
						break;
					case "CashStatue":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_cash", obj.transform, 1.0f);
						break;
					case "ExchangeOutpost":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_exchange", obj.transform, 1.0f);
						break;
					case "Chapel":
						Singleton<AudioManager>.Instance.PlayFX("g_chapel_ready", obj.transform, 1.0f);
						break;
					case "StorageStand":
						Singleton<AudioManager>.Instance.PlayFX("g_storage_ready", obj.transform, 1.0f);
						break;
					case "SecurityStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_security", obj.transform, 1.0f);
						break;
					case "ChoosableStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_choosable", obj.transform, 1.0f);
						break;
					case "Alarm":
						Singleton<AudioManager>.Instance.PlayFX("g_alarm_ready", obj.transform, 1.0f);
						break;
					case "Pier":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready", obj.transform, 1.0f);
						break;
					case "BoatShack":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready", obj.transform, 1.0f);
						break;
					case "DiverStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_diver", obj.transform, 1.0f);
						break;
					case "InsectStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_insect", obj.transform, 1.0f);
						break;
					case "SwitchStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_switchable", obj.transform, 1.0f);
						break;
					case "SwitchableWorkerStand":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_switchable", obj.transform, 1.0f);
						break;
					case "WorkerShack":
						Singleton<AudioManager>.Instance.PlayFX("g_stand_ready_worker", obj.transform, 1.0f);
						break;
				}
				if (idBase.Contains("WorkBench") && !idBase.Contains("Working"))
				{
					Singleton<AudioManager>.Instance.PlayFX("g_stand_ready", obj.transform, 1.0f);
				}
			}
		}

		if (m_CurrentActionObject == obj)
		{
			m_CurrentActionObject = null;
		}

		WorkInProgress = false;

		// go home if needed
		if (m_GoHomeAfterAction == true) // this is performed when a switchable ufo worker finishes his last action
		{
			breakActionAndGoHome(this.m_TargetObj, true);
			m_GoHomeAfterAction = false;
		}
	}
	/// <summary>
	/// Returns false while a trip home is already scheduled. In scared mode it leaves for home at
	/// once; otherwise it idles and leaves 2 seconds later. Without a home it returns false and
	/// starts nothing.
	/// </summary>
	protected virtual bool goBackHome()
	{
		if (IsInvoking("onGoBackHomeEvent"))
		{
			return false;
		}

		if (GameWorld.Instance.IsScaredMode && CanBeScared)
		{
			if (m_Home != null)
			{
				onGoBackHomeEvent();
				return true;
			}
		}
		else
		{
			setIdle();
			if (m_Home != null)
			{
				Invoke ("onGoBackHomeEvent", 2f);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Falls back to idling where it stands when no route home exists.
	/// </summary>
	protected void onGoBackHomeEvent()
	{
		if (!GotoHome())
		{
			setIdle();
		}
	}

	/// <summary>
	/// Bound only for player creatures and ignored for the creature whose boat moved. A carrier not
	/// already heading home or to storage tries the nearest storage, then home. An idle creature
	/// away from home takes the next chained task, or goes home if there is none.
	/// </summary>
	protected virtual void OnBoatArrivesLeaves(CreatureBase creature)
	{
		if (GameWorld.Instance.CoinFrenzy || GameWorld.Instance.AnimalFrenzy)
		{
			return;
		}

		if (GetComponent<NicoleBoat>() != null)			// Nicole Boat -> boss has no auto salvation action after boatarrival
		{
			return;
		}

		if (this == creature)
		{
			// It is us, that is understood. ;)
			return;
		}

		if (Busy && !isCarrying())
		{
			// If I am busy, I don't care about boats.
			return;
		}

		if (isCarrying())
		{
			if (isGoingHome() || m_IsLockedToStorage)
			{
				return;
			}

			// autoworker dont return to storage when a boat arrives
			if (this is AutoWorker)
			{
				return;
			}


			if (!goToClosestStorage())
			{
				goBackHome();
			}
		}
		else if (Dazed) 
		{
			return;
		}
		else
		{

			// We are not doing anything.. let's check if somebody is on boat.
			if (!Singleton<ChainManager>.Instance.startNextChainedTask(this) && !IsAtHome && !isGoingHome())
			{
				goBackHome();
			}
		}
	}

	/// <summary>
	/// Deposits any cargo first; returns true only when a chained task was started.
	/// </summary>
	protected virtual bool OnHomeReturn()
	{
		Busy = false;
		IsAtHome = true;
		floatCarried();

		if (!m_BlockActions && !m_isDazed)
		{
			return Singleton<ChainManager>.Instance.startNextChainedTask(this);
		}

		return false;
	}

	/// <summary>
	/// Boosting adds boostValue to each positive cost: {3, 0, 2} with boost 1 becomes {4, 0, 3}. It
	/// needs a current load, since it reads the cost array.
	/// </summary>
	public void OnStorageArrival(bool isBoosted = false, int boostValue = 1)
	{
		Busy = false;
		m_IsLockedToStorage = false;
		// apply workstand boost if necessary
		if (isBoosted)
		{
			for (int i = 0; i < m_carriedObjectCosts.Length; i++)
			{
				if (m_carriedObjectCosts [i] > 0) 
				{
					m_carriedObjectCosts [i] += boostValue;
				}
			}
		}
		floatCarried();

		if (!Singleton<ChainManager>.Instance.startNextChainedTask(this))
		{
			goBackHome();
		}
	}
		
	/// <summary>
	/// Credits both cost arrays to ResourceManager, then SetCarryingObject(null) clears them and
	/// hides the icon.
	/// </summary>
	protected void floatCarried()
	{
		if (isCarrying())
		{
			Singleton<AudioManager>.Instance.PlayFX("g_worker_store", transform, 1.0f);
			Singleton<ResourceManager>.Instance.AddResources(m_carriedObjectCosts, gameObject);
			Singleton<ResourceManager>.Instance.AddSpecialResources(m_carriedObjectSpecialCosts, gameObject);

			// Free cargo
			SetCarryingObject(null);
		}
	}

	/// <summary>
	/// The route home sets the distance to beat, so a storage is chosen only when it is no farther
	/// than home; with equal distances the later storage wins. Demoguy and Diver skip every storage
	/// and always get false. The best path is put back into the cache with its target, so Goto
	/// reuses it.
	/// </summary>
	protected bool goToClosestStorage()
	{
		Storage[] storages = UnityEngine.Object.FindObjectsOfType<Storage>();

		Storage nearestStorage = null;
		float nearestStorageDistance = float.MaxValue;
		List<Field> bestPath = new List<Field>();
		if (findPath(m_Home, true))									// also respect path length to home !!!
		{
			nearestStorageDistance = m_cachedDistanceToTarget;		// makes sure no one would go on that storage to store that resource
			if (m_cachedPath != null)
			{
				bestPath.AddRange(m_cachedPath);
			}
		}

		foreach (Storage storage in storages)
		{
			if (storage.isDead() || this is Demoguy || this is Diver)
			{
				continue;
			}

			if (findPath(storage, true, false) && m_cachedDistanceToTarget <= nearestStorageDistance)
			{
				nearestStorage = storage;
				nearestStorageDistance = m_cachedDistanceToTarget;

				bestPath.Clear();
				if (m_cachedPath != null)
				{
					bestPath.AddRange(m_cachedPath);
				}
			}
		}

		if (nearestStorage != null)
		{
			m_cachedTarget = nearestStorage;
			if (m_cachedPath == null)
			{
				m_cachedPath = new List<Field>();
			}
			m_cachedPath.Clear();
			m_cachedPath.AddRange(bestPath);

			bestPath.Clear();

			m_IsLockedToStorage = true;
			Goto(nearestStorage);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Compares the target field with the home field instead of reading m_isGoingHome, and needs a
	/// home.
	/// </summary>
	protected bool isGoingHome()
	{
		return m_TargetField == m_Home.ParentField;
	}

	/// <summary>
	/// GaveScore limits each object to one payout; double coins turns 50 into 100, and a zero
	/// amount is not reported.
	/// </summary>
	protected virtual void addScore(ObjectBase obj)
	{
		if (obj.GaveScore)
		{
			return;
		}

		obj.GaveScore = true;

		float scoreAmount = obj.ObjectLevelObject.Balance.Score;
		if (BonusMenu.DoubleCoins)
		{
            scoreAmount *= 2f;
		}

		if (scoreAmount != 0)
		{
			GameWorld.Instance.addToScore(scoreAmount);
		}
	}

	/// <summary>
	/// Breaks the action being performed at the moment (if any)
	/// and sends the unit to the home,
	/// </summary>
	public void breakActionAndGoHome(ObjectBase obj, bool clear = true)
	{
		if (m_Home.gameObject.name.Contains("Switch"))
		{
			BlockActions = true;
		}
		// A chained object is put back at the front of the chain list and the creature is
		// released. A creature from a switchable worker stand always goes home; others try the
		// next task first. Without a chained object, only a creature away from home goes home.
		if (obj != null && obj.Chained)
		{
			clearMultijobReserve();
			if (clear)
			{
				obj.resetCreatureCounters();
			}

			Singleton<ChainManager>.Instance.AddToChainListToBeginning(obj);

			m_TargetObj = null;
			m_CurrentActionObject = null;
			m_isBusy = false; 

			if (CanBeScared && GameWorld.Instance.IsScaredMode)
			{
				Singleton<AudioManager>.Instance.PlayFX("g_ghost_scare", transform, 1.0f);
			}

			if (m_Home.gameObject.GetComponent<SwitchableWorkerStand>() != null)
			{
				goBackHome();
			}
            else if (!Singleton<ChainManager>.Instance.startNextChainedTask(this))
            {
                goBackHome();
            }
		}
		else if (!m_isAtHome)
		{
			goBackHome();
		}
	}

	/**
	 * Same as above but without going home and remove any chained anw
	 */
	public void BreakAction()
	{
		// Otherwise it might lead to double booking for multijob items.
		clearMultijobReserve();

		//in case of worker, add object to the waiting list
		if (TargetObj != null && !(this is Diver) && !(this is Demoguy))
		{
			TargetObj.RemoveCreatureSent(this);
		}
		else
		{
			return;
		}

		// Only reached for non-Diver, non-Demoguy creatures with a target. The route is dropped,
		// so the next Step counts as arrival.
		m_path = null;
		
		// For each creature type, startAction runs for at most one found creature; if fewer were
		// found than required, the object goes back to the front of the chain list.
		Dictionary<HumanResourceType, int> creatureTypes = CurrentActionObject.getCreatureTypesList();
		//re-add the object to the waiting chain
		foreach(HumanResourceType h in creatureTypes.Keys) {
			int numCreatures = creatureTypes[h];
			List<CreatureBase> creatures;
			Singleton<ResourceManager>.Instance.findBestCreatures(h, numCreatures, CurrentActionObject, out creatures);
			foreach (CreatureBase creature in creatures) {
				CurrentActionObject.startAction(creature, false, 0);
				break;
			}
			if (creatures.Count < numCreatures) {
				Singleton<ChainManager>.Instance.AddToChainListToBeginning(CurrentActionObject);
			}
		}
		
		m_TargetObj = null;
		m_CurrentActionObject = null;
	}

	/// <summary>
	/// Scared mode changes speed, so it is recomputed first. Only creatures away from home, busy
	/// and not carrying abandon work, and only for objects whose finish isn't already scheduled
	/// through Invoke.
	/// </summary>
	public void OnGhostSpawned()
	{
		UpdateSpeed();

		if (!IsAtHome && Busy && !isCarrying())
		{
			if (m_TargetObj != null && !m_TargetObj.IsInvoking("OnActionFinished"))
			{
				breakActionAndGoHome(m_TargetObj);
			}

			if (m_CurrentActionObject != null && !m_CurrentActionObject.IsInvoking("OnActionFinish"))
			{
				breakActionAndGoHome(m_CurrentActionObject);
			}
		}
	}

	/// <summary>
	/// Restores normal speed and gives idle creatures their next chained task.
	/// </summary>
	private void OnGhostAllCleared()
	{
		UpdateSpeed();

		if (!Busy)
		{
			Singleton<ChainManager>.Instance.startNextChainedTask(this);
		}
	}

	protected void OnBurglarNotifiesActor(Burglar burglar)
	{
		burglar.DoPickpocket(this);
	}

	/// <summary>
	/// Reacts only to a live scorpion that isn't attacking or being killed, and only when it stands
	/// on the creature's field or on the field it came from.
	/// </summary>
	protected void OnScorpionNotifiesActor(Scorpion scorpion)
	{
		if (!scorpion.IsAlive || scorpion.GettingKilled || !CanBeDazed || scorpion.IsAttacking || WorkInProgress)
		{
			return;
		}

		if (scorpion.PreviousField == null)
		{
			return;
		}

		if (scorpion.ParentField == ParentField || scorpion.PreviousField == ParentField)
		{
			if (TargetObj != scorpion.FakeObstacle)
			{
			// "self daze"-bug if character worked somewhere nearby
			scorpion.PreAttack(this);
				
		}
		}
	}

	/// <summary>
	/// The event manager may no longer exist while the scene is torn down, so it is checked before
	/// unbinding.
	/// </summary>
	protected virtual void OnDestroy()
	{
		 _sfx.Enabled = false;
		// Make sure objects are unbound.
        if (Singleton<EventManager>.Instance)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

	/// <summary>
	/// Creatures away from home stop where they are: movement and the scheduled trip home are
	/// cancelled, and Busy keeps new work away.
	/// </summary>
	protected virtual void OnLevelFinished()
	{
		if (!IsAtHome)
		{
			m_TargetObj = null;
			m_data = null;
			m_TargetField = null;
			if (IsInvoking("onGoBackHomeEvent"))
			{
				CancelInvoke("onGoBackHomeEvent");
			}
			Busy = true;
			if (Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
			{
				setHappy();
			}
			else
			{
				setIdle();
			}
		}
	}
	protected virtual void OnOutroDialogue()
	{
		OnLevelFinished();
	}

	/// <summary>
	/// Must run as a coroutine. Dazed creatures stand still for the daze duration, then resume a
	/// chained task if free and apply any deferred fast run. They stay immune for the cooldown, so
	/// a 3 s daze with a 5 s cooldown blocks dazing for 8 s.
	/// </summary>
	public IEnumerator Daze(WolfDynamic wolf)
	{
		if (IsInvoking("onGoBackHomeEvent"))
		{
			CancelInvoke("onGoBackHomeEvent");
		}
		m_isDazed = true;

		CanBeDazed = false;

		setAnimation("General", "Daze");

		yield return new WaitForSeconds (wolf.WOLF_DAZE_DURATION);

		setAnimation("General", "Idle");

		m_isDazed = false;

		if (Singleton<ChainManager>.Instance.hasNextChainedTask(this) && !Busy) 
		{
			Singleton<ChainManager>.Instance.startNextChainedTask(this);
		}

		if (m_fastRunAfterDazed) {
			m_fastRunAfterDazed = false;
			OnBonusFastRun ();
		}

		yield return new WaitForSeconds (wolf.WOLF_DAZE_COOLDOWN);
		CanBeDazed = true;
	}

	/// <summary>
	/// Same sequence as the wolf version, timed by the scorpion's constants.
	/// </summary>
	public IEnumerator Daze(Scorpion scorpion)
	{
		if (IsInvoking("onGoBackHomeEvent"))
		{
			CancelInvoke("onGoBackHomeEvent");
		}
		m_isDazed = true;
		
		CanBeDazed = false;
		
		setAnimation("General", "Daze");
		
		yield return new WaitForSeconds (scorpion.SCORPION_DAZE_DURATION);
		
		setAnimation("General", "Idle");
		
		m_isDazed = false;
		
		if (Singleton<ChainManager>.Instance.hasNextChainedTask(this) && !Busy) 
		{
			Singleton<ChainManager>.Instance.startNextChainedTask(this);
		}
		
		if (m_fastRunAfterDazed) {
			m_fastRunAfterDazed = false;
			OnBonusFastRun ();
		}
		
		yield return new WaitForSeconds (scorpion.SCORPION_DAZE_COOLDOWN);
		CanBeDazed = true;
	}

	public IEnumerator Pickpocket() {
		// Blocks pickpocketing for Burglar.BURGLAR_PICKPOCKET_COOLDOWN seconds.
		CanBeStolenFrom = false;
		yield return new WaitForSeconds (Burglar.BURGLAR_PICKPOCKET_COOLDOWN);
		CanBeStolenFrom = true;
	}

	public IEnumerator DazeCooldown() {
        // Blocks dazing for 5 seconds.
        CanBeDazed = false;
        yield return new WaitForSeconds(5f);
        CanBeDazed = true;
    }

	/// <summary>
	/// Registers a water tank.
	/// </summary>
	public virtual void RegisterWaterTank(WaterTank tank)
	{
			
		// The tank effect is created at the creature and halved in size; PerformWaterTankAction
		// and ChangeVisibility start and stop it.
		m_RegisteredWaterTank = tank;
		m_RedEffect = tank.CreateEffect(transform, new Vector2 ());
		m_RedEffect.startSize *= 0.5f;


	}
	
	/// <summary>
	/// Only changes between slowed and normal recompute speed; while DeductAction keeps returning
	/// true, later calls change nothing.
	/// </summary>
	public void PerformWaterTankAction()
	{
		if (m_RegisteredWaterTank == null)
		{
			return;
		}
		
		if (m_RegisteredWaterTank.DeductAction())
		{
			if (!m_TankSlowdown)
			{
				m_RedEffect.Play();
				m_TankSlowdown = true;
				UpdateSpeed();
			}
		}
		else if (m_TankSlowdown)
		{
			m_RedEffect.Stop();
			m_TankSlowdown = false;
			UpdateSpeed();
		}
		
		
	}

	public virtual void OnCreatureArrivedOnPath(Field field)
	{
	}
}
