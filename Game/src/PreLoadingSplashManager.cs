using UnityEngine;

public class PreLoadingSplashManager : Singleton<PreLoadingSplashManager>
{
	public GameObject m_LoadingSplashPrefab;
	private GameObject m_LoadingSplash;
	
	/// <summary>
	/// Does nothing while m_LoadingSplash is null, as for a manager made without the prefab
	/// or on the splash scene, before the splash is made.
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
	
	/// <summary>
	/// Makes the splash from the prefab the scene gave once the splash scene is left, so that
	/// PreLoadingSplash.Awake sets its picture and text; it is kept across loads, hidden.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		if (m_LoadingSplash == null && m_LoadingSplashPrefab != null && Application.loadedLevelName != "splashScreen")
		{
			m_LoadingSplash = Instantiate(m_LoadingSplashPrefab);
			DontDestroyOnLoad(m_LoadingSplash);
		}
		if (m_LoadingSplash != null)
		{
			m_LoadingSplash.SetActive(false);
		}
	}
}
