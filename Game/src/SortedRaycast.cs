using UnityEngine;

/// <summary>
/// A raycaster that SortedRaycastManager asks each frame for the object under the mouse. It
/// registers with the manager while enabled and hits the front-most 2D collider under the mouse:
/// the highest raycast priority first, then the nearest to the camera (lowest z), then the highest
/// sorting order.
/// </summary>
public class SortedRaycast : MonoBehaviour
{
	/// <summary>
	/// Priority of an object with no RaycastMonoBehavior, or one that keeps the default.
	/// </summary>
	public const int DEFAULT_PRIORITY = 0;

	void OnEnable()
	{
		Singleton<SortedRaycastManager>.Instance.Add(this);
	}

	void OnDisable()
	{
		// Found, not created: a manager is not made again while the scene is being torn down.
		SortedRaycastManager manager = FindObjectOfType<SortedRaycastManager>();
		if (manager != null)
		{
			manager.Remove(this);
		}
	}

	/// <summary>
	/// The object whose collider is in front under the mouse, as seen by the camera this raycaster
	/// sits on, or null. A collider on the "Ignore Raycast" layer is passed through.
	/// </summary>
	public GameObject Raycast()
	{
		Camera raycastCamera = GetComponent<Camera>();
		if (raycastCamera == null || !raycastCamera.enabled)
		{
			return null;
		}
		Vector2 point = raycastCamera.ScreenToWorldPoint(Input.mousePosition);
		int ignoredLayer = LayerMask.NameToLayer("Ignore Raycast");

		GameObject front = null;
		foreach (Collider2D collider in FindObjectsOfType<Collider2D>())
		{
			if (!collider.enabled || !collider.gameObject.activeInHierarchy || collider.gameObject.layer == ignoredLayer || !collider.OverlapPoint(point))
			{
				continue;
			}
			if (front == null || IsInFront(collider.gameObject, front))
			{
				front = collider.gameObject;
			}
		}
		return front;
	}

	private static bool IsInFront(GameObject a, GameObject b)
	{
		int priorityA = GetPriority(a);
		int priorityB = GetPriority(b);
		if (priorityA != priorityB)
		{
			return priorityA > priorityB;
		}

		float zA = a.transform.position.z;
		float zB = b.transform.position.z;
		if (zA != zB)
		{
			return zA < zB;
		}

		return GetSortingOrder(a) > GetSortingOrder(b);
	}

	private static int GetPriority(GameObject target)
	{
		RaycastMonoBehavior raycastBehaviour = target.GetComponent<RaycastMonoBehavior>();
		return raycastBehaviour != null ? raycastBehaviour.GetRaycastPriority() : DEFAULT_PRIORITY;
	}

	private static int GetSortingOrder(GameObject target)
	{
		Renderer renderer = target.GetComponent<Renderer>();
		return renderer != null ? renderer.sortingOrder : 0;
	}
}
