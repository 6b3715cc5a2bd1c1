using UnityEngine;

/// <summary>
/// Base of the managers. Instance is the one T, or, when there is none, a new object carrying T
/// made on first use. The first T to wake is kept across scene loads; a second copy that a scene
/// brings is removed. A manager whose own Awake does not call this one's is not kept and lives for
/// its scene. Managers are also StateBehaviours, so one can keep its part of a saved level
/// (ResourceManager does).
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
	/// Registers this object as the instance and keeps it across loads, unless a live one is
	/// already known: then this copy is removed.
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
		if (m_Instance != this)
		{
			// At once, so that nothing of the scene finds the copy before it goes.
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	protected virtual void OnApplicationQuit()
	{
		m_IsQuitting = true;
	}
}
