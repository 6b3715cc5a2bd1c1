/*
 * Base component whose raycast priority subclasses can override; defaults to
 * SortedRaycast.DEFAULT_PRIORITY.
 */
using UnityEngine;

public class RaycastMonoBehavior : MonoBehaviour
{
	public virtual int  GetRaycastPriority() {
		return SortedRaycast.DEFAULT_PRIORITY;
	}
}
