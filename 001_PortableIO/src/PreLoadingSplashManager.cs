using UnityEngine;

public class PreLoadingSplashManager : Singleton<PreLoadingSplashManager>
{
	public GameObject m_LoadingSplashPrefab;
	private GameObject m_LoadingSplash;
	
	/// <summary>
	/// Makes the splash from the prefab the scene gives, hidden and kept across loads.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		if (m_LoadingSplashPrefab != null)
		{
			m_LoadingSplash = (GameObject)Instantiate(m_LoadingSplashPrefab);
			m_LoadingSplash.SetActive(false);
			DontDestroyOnLoad(m_LoadingSplash);
		}
	}

	/// <summary>
	/// Does nothing while m_LoadingSplash is null, as for a manager made without the prefab.
	/// </summary>
	public void ShowLoadingSplash()
	{
		if (m_LoadingSplash == null)
		{
			return;
		}
		

		// The scene name must match exactly, and the enlarged scale stays on the object after it
		// is set.
		if (Application.loadedLevelName == "cutsceneMenu")
		{
			m_LoadingSplash.transform.localScale = new Vector3(1.406f, 1.406f, 1.0f);
		}
		m_LoadingSplash.SetActive(true);
	}
	
	private void OnLevelWasLoaded(int level)
	{
		if (m_LoadingSplash != null)
		{
			m_LoadingSplash.SetActive(false);
		}
	}
}
