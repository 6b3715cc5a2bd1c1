using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds scene objects by an interface, which FindObjectsOfType can't take.
/// </summary>
public static class InterfaceHelper
{
	/// <summary>
	/// Every MonoBehaviour in the scene that implements T; inactive ones too when includeInactive
	/// is set.
	/// </summary>
	public static IList<T> FindObjects<T>(bool includeInactive) where T : class
	{
		MonoBehaviour[] behaviours = includeInactive
			? Resources.FindObjectsOfTypeAll<MonoBehaviour>()
			: Object.FindObjectsOfType<MonoBehaviour>();

		List<T> found = new List<T>();
		foreach (MonoBehaviour behaviour in behaviours)
		{
			T item = behaviour as T;
			if (item != null)
				found.Add(item);
		}
		return found;
	}
}
