using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A spot of a level's walk graph: objects stand on fields and creatures walk from a field to its
/// Neighbors. A reachable field is one the player's creatures can get to; reachability spreads from
/// field to field and stops at fields whose objects still block the way.
/// </summary>
public class Field : MonoBehaviour
{
	public Field[] Neighbors = new Field[0];
	public bool IsReachable;
	public bool IsWater;
	public bool IsAir;
	public bool IsFirstInAir;
	public bool IsBlockedForNonPlayerCreature;
	public string ForceWorkDir = string.Empty;
	// A field next to an object that more creatures work on, kept for the creatures of that object.
	public ObjectBase RestrictFor;

	private List<ObjectBase> m_Objects = new List<ObjectBase>();
	private bool m_MultijobReserve;
	private Boat m_Boat;
	private Boat m_ReservedBoat;
	private CreatureBase m_ReservedCreature;
	private CreatureBase m_CoinFrenzyWorker;
	private Renderer m_Renderer;

	public Renderer Renderer
	{
		get
		{
			if (m_Renderer == null)
			{
				m_Renderer = GetComponent<Renderer>();
			}
			return m_Renderer;
		}
	}

	public List<ObjectBase> AssignedObjects
	{
		get { return m_Objects; }
	}

	public static Field FindNearest(Component component)
	{
		Field nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (Field field in FindObjectsOfType<Field>())
		{
			float distance = Vector2.Distance(field.transform.position, component.transform.position);
			if (distance < nearestDistance)
			{
				nearest = field;
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	public void AssignObject(ObjectBase obj)
	{
		if (!m_Objects.Contains(obj))
		{
			m_Objects.Add(obj);
		}
	}

	public void RemoveObject(ObjectBase obj)
	{
		m_Objects.Remove(obj);
	}

	public Field getNeighbor(int index)
	{
		return Neighbors[index];
	}

	/// <summary>
	/// The neighbour lying most nearly in the given direction.
	/// </summary>
	public Field getNeighbor(NeighborPos pos)
	{
		float dirX = 0f;
		float dirY = 0f;
		switch (pos)
		{
		case NeighborPos.LeftBottom:
			dirX = -1f;
			dirY = -1f;
			break;
		}
		Field best = null;
		float bestScore = float.MinValue;
		foreach (Field neighbor in Neighbors)
		{
			float length = Vector2.Distance(neighbor.transform.position, transform.position);
			if (length == 0f)
			{
				continue;
			}
			float score = ((neighbor.transform.position.x - transform.position.x) * dirX + (neighbor.transform.position.y - transform.position.y) * dirY) / length;
			if (score > bestScore)
			{
				best = neighbor;
				bestScore = score;
			}
		}
		return best;
	}

	/// <summary>
	/// A random neighbour other than exclude that the creature may step on, or null.
	/// </summary>
	public Field getRandomNeighbor(Field exclude, CreatureBase creature, bool flying)
	{
		List<Field> candidates = new List<Field>();
		foreach (Field neighbor in Neighbors)
		{
			if (neighbor == null || neighbor == exclude)
			{
				continue;
			}
			if (!flying && (!creature.CanWalkOn(neighbor) || neighbor.isBlocking()))
			{
				continue;
			}
			candidates.Add(neighbor);
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// No path leads through the field: an object on it still waits for its work, or a creature
	/// of a multi-creature job keeps it.
	/// </summary>
	public bool isBlocking()
	{
		return m_MultijobReserve || hasBlockingObject();
	}

	private bool hasBlockingObject()
	{
		foreach (ObjectBase obj in m_Objects)
		{
			if (obj != null && obj.gameObject.activeInHierarchy && !obj.isRunThrough() && obj.isDead())
			{
				return true;
			}
		}
		return false;
	}

	public void setMultijobReserve(bool reserve)
	{
		m_MultijobReserve = reserve;
	}

	/// <summary>
	/// Marks the field reachable and spreads on to its neighbours, except past an object that still
	/// blocks the way. Water is reached as land is; only creatures that travel on water go there.
	/// </summary>
	public void makeReachable(Field from = null)
	{
		IsReachable = true;
		if (m_CoinFrenzyWorker != null)
		{
			unlockCoinFrenzyWorker();
		}
		if (hasBlockingObject())
		{
			return;
		}
		foreach (Field neighbor in Neighbors)
		{
			if (neighbor == null || neighbor == from || neighbor.IsReachable)
			{
				continue;
			}
			neighbor.makeReachable(this);
		}
	}

	/// <summary>
	/// Closes the way past from (the field of a gate that closes) into this field: what is reached
	/// only that way is no longer reachable; what is also reached from from's other neighbours stays.
	/// </summary>
	public void makeBlocking(Field from)
	{
		List<Field> near = new List<Field> { from };
		foreach (Field neighbor in from.Neighbors)
		{
			if (neighbor != null && neighbor != this)
			{
				neighbor.collectReachable(near);
			}
		}
		List<Field> behind = new List<Field> { from };
		collectReachable(behind);
		foreach (Field field in behind)
		{
			field.IsReachable = near.Contains(field);
		}
	}

	private void collectReachable(List<Field> found)
	{
		if (!IsReachable || found.Contains(this))
		{
			return;
		}
		found.Add(this);
		if (hasBlockingObject())
		{
			return;
		}
		foreach (Field neighbor in Neighbors)
		{
			if (neighbor != null)
			{
				neighbor.collectReachable(found);
			}
		}
	}

	/// <summary>
	/// A frenzy worker waiting on this field joins the player's creatures once the field is reached.
	/// </summary>
	public void setCoinFrenzyWorkerNeedsUnlocking(CreatureBase worker)
	{
		m_CoinFrenzyWorker = worker;
	}

	private void unlockCoinFrenzyWorker()
	{
		CreatureBase worker = m_CoinFrenzyWorker;
		m_CoinFrenzyWorker = null;

		ResourceManager resources = Singleton<ResourceManager>.Instance;
		resources.AddHumanResource(resources.ConvertToHumanResource("worker"), worker);
		if (GameWorld.Instance.CoinFrenzy)
		{
			GameWorld.Instance.CoinFrenzyCollectedFriends++;
		}
		else
		{
			GameWorld.Instance.AnimalFrenzyCollectedFriends++;
		}
	}

	// ---- boats ---------------------------------------------------------------------------------

	public void setHasBoat(Boat boat)
	{
		m_Boat = boat;
	}

	/// <summary>
	/// A launched boat here that the creature may take: one of its own, or a free one. With no
	/// creature, only a free boat.
	/// </summary>
	public Boat getBoatObject(CreatureBase creature)
	{
		if (m_Boat != null && isBoatFor(m_Boat, creature))
		{
			return m_Boat;
		}
		foreach (ObjectBase obj in m_Objects)
		{
			Boat boat = obj as Boat;
			if (boat != null && isBoatFor(boat, creature))
			{
				return boat;
			}
		}
		return null;
	}

	private bool isBoatFor(Boat boat, CreatureBase creature)
	{
		if (!boat.isSpawned())
		{
			return false;
		}
		if (creature == null)
		{
			return !boat.isUserAssigned();
		}
		return !boat.isUserAssigned() || boat.isThisUserAssigned(creature);
	}

	/// <summary>
	/// Keeps the field for a boat to wait at, and for the creature that will come back to it.
	/// </summary>
	public void reserveForBoat(Boat boat, CreatureBase creature)
	{
		m_ReservedBoat = boat;
		m_ReservedCreature = creature;
	}

	public bool isReservedForBoat()
	{
		return m_ReservedBoat != null;
	}

	public void clearBoatReservation()
	{
		m_ReservedBoat = null;
		m_ReservedCreature = null;
	}

	public void clearBoatReservationCreature()
	{
		m_ReservedCreature = null;
	}

	/// <summary>
	/// With piers, a water field kept for another creature's boat is closed, and going afloat from
	/// land needs a boat here the creature may take.
	/// </summary>
	public bool isWaterBlocking(Field from, CreatureBase creature)
	{
		if (!IsWater)
		{
			return false;
		}
		if (m_ReservedCreature != null && m_ReservedCreature != creature)
		{
			return true;
		}
		if (from != null && !from.IsWater && creature.InBoat == null)
		{
			return getBoatObject(creature) == null;
		}
		return false;
	}
}
