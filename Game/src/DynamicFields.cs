using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values set on one object in its scene, as name/value pairs. Names are matched without regard to
/// case, so a scene's "spawnChance" answers the callers' "spawnchance".
/// </summary>
public class DynamicFields : MonoBehaviour
{
	[Serializable]
	public class NameValue
	{
		public string Name;
		public string Value;
	}

	[SerializeField]
	private List<NameValue> m_Fields = new List<NameValue>();

	public bool HasField(string name)
	{
		return Find(name) != null;
	}

	/// <summary>
	/// Null when the object has no field of that name.
	/// </summary>
	public string GetValue(string name)
	{
		NameValue field = Find(name);
		return field != null ? field.Value : null;
	}

	private NameValue Find(string name)
	{
		foreach (NameValue field in m_Fields)
		{
			if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase))
			{
				return field;
			}
		}
		return null;
	}
}
