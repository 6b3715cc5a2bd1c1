/*
 * Swaps the scene's look: Awake hides the second background and every path-mud object, and
 * PerformM02Switch hides the first background and shows the second background and all muds.
 */
using UnityEngine;

public class Special_M02Controller : MonoBehaviour 
{
    public GameObject m_Background;
	public GameObject m_BackgroundB;
	public GameObject[] m_PathMuds;

	private void Awake()
	{
		m_BackgroundB.SetActive(false);
		foreach(GameObject m_PathMud in m_PathMuds)
		{
			m_PathMud.SetActive(false);
		}
	}

	public void PerformM02Switch()
	{
		m_Background.SetActive(false);
		m_BackgroundB.SetActive(true);

		foreach(GameObject m_PathMud in m_PathMuds)
		{
			m_PathMud.SetActive(true);
		}
	}
}
