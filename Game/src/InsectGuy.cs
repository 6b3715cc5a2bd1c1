/*
 * Sends an insect worker to a wasp. In Insect expert mode it collects every object tagged "Wasp"
 * and picks the reachable fake-dead one with the shortest path. It starts that wasp's obstacle
 * action, spends one action and updates the action label on its home. Awake marks the worker as
 * impossible to daze.
 */
using System.Collections.Generic;
using UnityEngine;

public class InsectGuy : Worker
{
	protected override void Awake()
	{
		base.Awake();
		m_HumanResourceType = HumanResourceType.InsectGuy;
		base.CanBeDazed = false;
	}

	public override void StartExpertWork()
	{
		if (m_ExpertType == ExpertType.Insect)
		{
			List<Wasp> wasps;
			GetWaspList(out wasps);
			if (wasps.Count != 0)
			{
				Wasp wasp;
				FindShortestPath(out wasp, wasps);
				// A wasp that already has creatures sent, or has no home hive, is skipped, so no
				// action is spent on it.
				if (wasp != null && !wasp.ObstacleCreatureFake.areAnyCreaturesSent() && wasp.HomeHive != null)
				{
					wasp.ObstacleCreatureFake.startAction(this);
					wasp.ObstacleCreatureFake.SwitchChainTick(true);
					ActionCount--;
				}
			}
			// The label is refreshed even when no wasp was claimed.
			TMPro.TextMeshPro componentInChildren = m_Home.GetComponentInChildren<TMPro.TextMeshPro>();
			if (componentInChildren != null)
			{
				componentInChildren.text = "Actions : " + ActionCount;
			}
		}
		base.StartExpertWork();
	}

	private void FindShortestPath(out Wasp wasp, List<Wasp> wasps)
	{
		wasp = null;
		float shortestDistance = float.MaxValue;
		foreach (Wasp candidate in wasps)
		{
			// The distance is read from m_cachedDistanceToTarget straight after findPath succeeds,
			// so the two steps must stay together.
			if (candidate.ObstacleCreatureFake.FakeDead && findPath(candidate.ObstacleCreatureFake, true))
			{
				float cachedDistanceToTarget = m_cachedDistanceToTarget;
				if (shortestDistance > cachedDistanceToTarget)
				{
					shortestDistance = cachedDistanceToTarget;
					wasp = candidate;
				}
			}
		}
	}

	private void GetWaspList(out List<Wasp> wasps)
	{
		GameObject[] waspObjects = GameObject.FindGameObjectsWithTag("Wasp");
		wasps = new List<Wasp>();
		foreach (GameObject waspObject in waspObjects)
		{
			wasps.Add(waspObject.GetComponent<Wasp>());
		}
	}
}
