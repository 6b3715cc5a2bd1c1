using UnityEngine;

/// <summary>
/// Base of the managers. Instance is the one T in the scene, or, when the scene has none, a new
/// object carrying T made on first use. Managers are also StateBehaviours, so one can keep its
/// part of a saved level (ResourceManager does).
/// </summary>
public class Singleton<T> : StateBehaviour where T : MonoBehaviour
{
	private static T m_Instance;
	private static bool m_IsQuitting = false;

	/// <summary>
	/// Null once the application is quitting, so objects torn down after a manager do not make a
	/// new one; callers that run on quit check for that.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (m_IsQuitting)
			{
				return null;
			}
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();
				if (m_Instance == null)
				{
					GameObject singleton = new GameObject(typeof(T).Name);
					m_Instance = singleton.AddComponent<T>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Registers this object as the instance unless a live one is already known.
	/// </summary>
	public virtual void Awake()
	{
		// A manager waking means the application runs, also after an earlier run ended in the
		// same process.
		m_IsQuitting = false;
		if (m_Instance == null)
		{
			m_Instance = this as T;
		}
	}

	protected virtual void OnApplicationQuit()
	{
		m_IsQuitting = true;
	}
}
