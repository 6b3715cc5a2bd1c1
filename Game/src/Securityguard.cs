/*
 * Picks the nearest on-screen burglar for expert work. StartExpertWork gathers all objects tagged
 * Burglar and keeps those whose sprite box fits inside the camera half-extents, whose fake
 * obstacle is FakeDead, and that findPath can reach. It chooses the one with the smallest cached
 * path distance, starts its action, and refreshes the action-count label on the home object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A worker type whose expert work is chasing off the nearest burglar in view.
/// </summary>
public class Securityguard : Worker {

	public Camera m_MainCamera;

	protected override void Awake () {
		base.Awake();
		m_MainCamera = Camera.main;
		m_HumanResourceType = HumanResourceType.Securityguard;
	}

	public override void StartExpertWork () {
		if (m_ExpertType == ExpertType.Security) {
			List<Burglar> burglars;
			GetBurglarList(out burglars);
			Burglar burglar;
			FindShortestPath(out burglar, burglars);
			// One action is spent only when a burglar no one is sent after was targeted.
			if (burglar != null && !burglar.ObstacleCreatureFake.areAnyCreaturesSent()) {
				burglar.ObstacleCreatureFake.startAction(this);
				burglar.ObstacleCreatureFake.SwitchChainTick(true);
				ActionCount--;
			}
			// The label is refreshed even when no burglar was targeted.
			TMPro.TextMeshPro actionCountText = m_Home.GetComponentInChildren<TMPro.TextMeshPro>();
			if (actionCountText != null) {
				actionCountText.text = "Actions : " + ActionCount;
			}
		}
	}

	private void FindShortestPath(out Burglar burglar, List<Burglar> burglars) {
		burglar = null;
		float curShortestDistance = float.MaxValue;
		foreach(Burglar _burglar in burglars) {
			if(!IsInCameraRange(_burglar)) continue;
			if(!_burglar.ObstacleCreatureFake.FakeDead) continue;
			if(!findPath(_burglar.ObstacleCreatureFake, true, false)) continue;
			// m_cachedDistanceToTarget is read only after findPath succeeded; the strict
			// comparison keeps the first burglar on a tie.
			if(curShortestDistance > m_cachedDistanceToTarget) {
				curShortestDistance = m_cachedDistanceToTarget;
				burglar = _burglar;
			}
		}
	}

	private bool IsInCameraRange(Burglar b) {
		// The box is this guard's own sprite extents placed around the burglar's position; all
		// four edges must lie inside ±m_HalfWidht and ±m_HalfHeight.
		Vector3 topLeft = new Vector3(b.transform.position.x - ((m_Renderer as SpriteRenderer).bounds.extents.x), b.transform.position.y + ((m_Renderer as SpriteRenderer).bounds.extents.y), 0);
		Vector3 botRight = new Vector3(b.transform.position.x + ((m_Renderer as SpriteRenderer).bounds.extents.x), b.transform.position.y - ((m_Renderer as SpriteRenderer).bounds.extents.y), 0);
		bool camleft = topLeft.x > -GameWorld.Instance.m_HalfWidht;
		bool camRight = botRight.x < GameWorld.Instance.m_HalfWidht;
		bool camTop = topLeft.y < GameWorld.Instance.m_HalfHeight;
		bool camBot = botRight.y > -GameWorld.Instance.m_HalfHeight;
		return (camleft && camRight && camTop && camBot);
	}
	
	private void GetBurglarList(out List<Burglar> burglars) {
		GameObject[] burglarGameObjs = GameObject.FindGameObjectsWithTag("Burglar");
		burglars = new List<Burglar>();
		foreach(GameObject burglarGo in burglarGameObjs) {
			burglars.Add(burglarGo.GetComponent<Burglar>());
		}
	}
}
