// Stand-in for the game engine: not the engine itself. Instantiate's copying: a hierarchy with its
// components, each on or off as in the original, serialized fields copied and references into the
// original pointed into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		/// <summary>place, when given, puts the copy where it goes before it wakes, as the engine does.</summary>
		internal static Object Instantiate(Object original, Action<Transform> place = null)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Anything that is not a GameObject or a component comes back as itself, uncopied, and
			// null gives null. Unity copies such assets and throws on null.
			if (source == null) return original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject copy = CopyHierarchy(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
			if (place != null) place(copy.transform);
			Host.Wake(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				Host.RemoveRoot(childCopy);
				childCopy.transform.AttachTo(copy.transform);
			}
			return copy;
		}

		/// <summary>Copies the fields the engine would serialize: all of the engine's own components'
		/// state, and a script's public or [SerializeField] fields.</summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!allFields && !Serialized(f)) continue;
					object value;
					if (TryCopy(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
				}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (value == null) return true;
			if (value is Object o)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) copy = mapped;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
			if (value is Array array)
			{
				Array a = Array.CreateInstance(vt.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					TryCopy(array.GetValue(i), vt.GetElementType(), map, out item);
					a.SetValue(item, i);
				}
				copy = a;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object element in (IList)value)
				{
					object item;
					TryCopy(element, vt.GetGenericArguments()[0], map, out item);
					list.Add(item);
				}
				copy = list;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				object clone = Activator.CreateInstance(vt);
				CopyFields(value, clone, map, false);
				copy = clone;
				return true;
			}
			return false;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return o.GetInstanceID(); }
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}
}
