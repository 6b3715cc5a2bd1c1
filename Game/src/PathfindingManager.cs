/*
 * Finds a route between two fields by best-first search over each field's Neighbors, returning it
 * as a chain of Path nodes. A PriorityQueue holds partial paths; each loop dequeues the
 * lowest-keyed one, marks its head checked and extends it by every usable neighbor. FindPath also
 * applies the creature's water and blocking rules, which FindPathForIndicators leaves out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class PathfindingManager : Singleton<PathfindingManager>
{
	/// <summary>
	/// Each node shares its Tail with the path it grew from, so AddStep allocates one node and
	/// sibling candidates reuse the same prefix.
	/// </summary>
	public class Path : IEnumerable<Field>
	{
		#region IEnumerable implementation
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		private Path(Field lastStep, Path previousSteps, float totalCost)
		{
			Head = lastStep;
			Tail = previousSteps;
			TotalCost = totalCost;
		}

		public Path(Field start)
			:this(start, null, 0)
		{
		}

		public Field Head
		{
			get;
			private set;
		}

		public Path Tail
		{
			get;
			private set;
		}

		public float TotalCost
		{
			get;
			private set;
		}

		public Path AddStep(Field step, float stepCost)
		{
			return new Path(step, this, TotalCost + stepCost);
		}

		/// <summary>
		/// Walks from Head back through Tail, so fields come out destination first and start last.
		/// </summary>
		public IEnumerator<Field> GetEnumerator()
		{
			Path path = this;

			while (path != null)
			{
				yield return path.Head;

				path = path.Tail;
			}
		}
	}

	/// <summary>
	/// Equal priorities come out in insertion order, since each key owns a FIFO queue and the
	/// SortedDictionary keeps keys ascending.
	/// </summary>
	public class PriorityQueue<T, V>
	{
		private SortedDictionary<T, Queue<V>> _dict = new SortedDictionary<T, Queue<V>>();
		
		public void Enqueue(T priority, V value)
		{
			Queue<V> q;
			
			if (!_dict.TryGetValue(priority, out q))
			{
				q = new Queue<V>();
				
				_dict.Add(priority, q);
			}
			
			q.Enqueue(value);
		}

		/// <summary>
		/// Takes from the smallest key and removes that key once its queue empties, so IsEmpty
		/// means no entries are left; on an empty queue First throws.
		/// </summary>
		public V Dequeue()
		{
			KeyValuePair<T, Queue<V>> pair = _dict.First();

			V v = pair.Value.Dequeue();

			if (pair.Value.Count == 0)
			{
				_dict.Remove(pair.Key);
			}

			return v;
		}

		public bool IsEmpty
		{
			get { return !_dict.Any(); }
		}
	}
	
	public Path FindPath(Field start, Field destination, CreatureBase creature, bool debug = false)
	{
		Path newShortestPath = null;

		HashSet<Field> checkedNodes = new HashSet<Field>();
	
		PriorityQueue<double, Path> candidatePaths = new PriorityQueue<double, Path>();
	
		candidatePaths.Enqueue(0, new Path(start));

		while (!candidatePaths.IsEmpty)
		{
			// A field may be queued by several paths; the first one dequeued marks it checked, and
			// later copies are still expanded.
			newShortestPath = candidatePaths.Dequeue();

			checkedNodes.Add(newShortestPath.Head);

			foreach (Field field in newShortestPath.Head.Neighbors)
			{
				if (debug)
				{
					field.Renderer.enabled = true;
				}
				
				// A restricted field is passable only when its restricting object sits on the
				// start or destination and its actor count is not 1; otherwise it is closed for
				// the rest of the search.
				if (field.RestrictFor != null)
				{
					if ((field.RestrictFor.ParentField != start && field.RestrictFor.ParentField != destination)
						|| field.RestrictFor.ObjectLevelObject.Balance.ActorCount == 1)
					{
						checkedNodes.Add(field);
						continue;
					}
				}

				if (checkedNodes.Contains(field))
				{
					continue;
				}

				// The destination is returned as soon as it appears as a neighbor, before the
				// water and blocking tests, so it is reached even if it is water or blocking.
				if (field == destination)
				{
					return newShortestPath.AddStep(field, Vector3.Distance(newShortestPath.Head.transform.position, field.transform.position));
				}

				if (field.IsWater && !creature.CanTravelOnWater)
				{
					checkedNodes.Add(field);
					continue;
				}
				

				// Water blocking against the current head is tested only when the world has piers.
				if (field.isBlocking() || (GameWorld.Instance.PiersPresent && 
					field.isWaterBlocking(newShortestPath.Head, creature)))
				{
					checkedNodes.Add(field);
					continue;
				}

				Path nextStep = newShortestPath.AddStep(field, Vector3.Distance(newShortestPath.Head.transform.position, field.transform.position));

				// The key weights cost twice against straight distance measured from the field
				// being expanded, not the neighbor: cost 3 plus a step of 1 and distance 5 gives 4
				// * 2 + 5 = 13.
				var estimationToDestination = Vector3.Distance(newShortestPath.Head.transform.position, destination.transform.position);
				
				candidatePaths.Enqueue(nextStep.TotalCost * 2 + estimationToDestination, nextStep);
			}
		}

		// Reached when the queue runs dry without meeting the destination.
		return null;
	}

	public Path FindPathForIndicators(Field start, Field destination)
	{
		Path newShortestPath = null;
		
		HashSet<Field> checkedNodes = new HashSet<Field>();
		
		PriorityQueue<double, Path> candidatePaths = new PriorityQueue<double, Path>();
		
		candidatePaths.Enqueue(0, new Path(start));
		
		while (!candidatePaths.IsEmpty)
		{
			newShortestPath = candidatePaths.Dequeue();
			
			checkedNodes.Add(newShortestPath.Head);
			
			foreach (Field field in newShortestPath.Head.Neighbors)
			{
				if (field.RestrictFor != null)
				{
					if ((field.RestrictFor.ParentField != start && field.RestrictFor.ParentField != destination)
					    || field.RestrictFor.ObjectLevelObject.Balance.ActorCount == 1)
					{
						checkedNodes.Add(field);
						continue;
					}
				}
				
				if (checkedNodes.Contains(field))
				{
					continue;
				}
				
				if (field == destination)
				{
					return newShortestPath.AddStep(field, Vector3.Distance(newShortestPath.Head.transform.position, field.transform.position));
				}
				
				Path nextStep = newShortestPath.AddStep(field, Vector3.Distance(newShortestPath.Head.transform.position, field.transform.position));
				
				var estimationToDestination = Vector3.Distance(newShortestPath.Head.transform.position, destination.transform.position);
				
				candidatePaths.Enqueue(nextStep.TotalCost * 2 + estimationToDestination, nextStep);
			}
		}
		
		return null;
	}

}
