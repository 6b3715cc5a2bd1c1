using UnityEngine;

public class PreLoadingSplashManager : Singleton<PreLoadingSplashManager>
{
	public GameObject m_LoadingSplashPrefab;
	private GameObject m_LoadingSplash;
	
	/// <summary>
	/// Does nothing while m_LoadingSplash is null; nothing shown here assigns it.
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
	}
}
