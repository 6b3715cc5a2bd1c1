/*
 * Runs a moving creature paired with an ObstacleCreatureFake on the same game object. The fake
 * stands on the field as an obstacle, and the creature copies its own ParentField to the fake on
 * Awake, on each Step and on arrival. Each physics tick it also moves the fake's chain tick. While
 * acting randomly, each arrival starts the next move: either an AI action taken from balance data
 * or a walk to a random neighbour. Subclasses fill in the empty hooks to react to the fake's
 * actions.
 */
using UnityEngine;

public class ObstacleCreature : CreatureBase
{
	protected ObstacleCreatureFake m_FakeObstacle;
	protected bool m_AttackMode = false;
	protected bool m_ActingRandomly = false;
	protected Field m_PrevRandomField;
	
	public ObstacleCreatureFake ObstacleCreatureFake
	{
		get
		{
			return m_FakeObstacle;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		m_FakeObstacle = GetComponent<ObstacleCreatureFake>();
		ParentField = m_FakeObstacle.ParentField;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		m_FakeObstacle.updatePosition();
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		
		m_FakeObstacle.ParentField = target;
		m_ParentField = target;
		
		// The random walk continues only when the creature is not busy. RandomMove also returns
		// early unless m_ActingRandomly is set.
		if (!Busy && m_ActingRandomly)
		{
			RandomMove();
		}
	}
	
	protected override void Step()
	{
		base.Step();
		
		m_FakeObstacle.ParentField = m_ParentField;
	}

	public virtual void OnFakeActionStarted()
	{}

	public virtual void OnFakeCreatureArrived(float workTime = 0)
	{}

	public virtual void OnNonPlayerCreatureArrived()
	{}

	public virtual void OnFakeActionFinished()
	{
		m_FakeObstacle.FakeDead = false;
	}
	
	public virtual void PerformAIAction(string action)
	{}

	protected virtual void killYourself()
	{
		m_FakeObstacle.clearFieldLock();
		Destroy(m_FakeObstacle.gameObject);
		Destroy(gameObject);
	}
	
	public void RandomMove(bool dontRandomize = false)
	{
		if (!m_ActingRandomly) return;
		if (m_ParentField == null) return;
		
		setAnimation("General", "Run", 1.0f, 0);
		
		if (!dontRandomize && Random.value < m_CreatureData.Balance.ActionChance)
		{
			string action = m_CreatureData.Balance.RandomBehavior;
			if (!string.IsNullOrEmpty(action))
			{
				PerformAIAction(action);
				return;
			}
		}
		
		// The previous field is passed in so the walk tends not to step straight back. If no
		// neighbour is found, or the chosen one fails IsTargetInRange, the move falls back to the
		// field just left.
		Field nextField = m_ParentField.getRandomNeighbor(m_PrevRandomField, this, false);
		if (nextField == null) nextField = m_PrevRandomField;
		if (!IsTargetInRange(nextField)) nextField = m_PrevRandomField;
		
		m_PrevRandomField = m_ParentField;
		
		Goto_simple(nextField);
	}

	/// <summary>
	/// Verificat daca tinta poate fi atacata (in cazul obstacolelor care pot ataca)
	/// </summary>
	public virtual bool IsTargetInRange(Field target)
	{
		return true;
	}
	
	public virtual void ResourceCollected()
	{}
}
