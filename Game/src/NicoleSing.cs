/*
 * Lays out one icon per word of a space-separated resource list, reusing m_SwitchIcon for the
 * first word and cloning it as a child for each further word. Each icon gets a sprite frame by
 * resource type and a position from a fixed slot table chosen by the word count.
 */
using UnityEngine;

public class NicoleSing : MonoBehaviour
{
	private GameObject[] m_Icons;
	private int[] m_Resources;
    
	public GameObject m_SwitchIcon;
	
	private Vector2[] m_ResourcesPosition = {
		new Vector2(-8.5f, 0f),
		new Vector2(8.5f, 4.5f),
		new Vector2(-8.5f, 7f),
		new Vector2(7.5f, 11f),
		new Vector2(1.5f, -5f),
		new Vector2(-9f, 6.5f),
		new Vector2(9.5f, 10.5f),
		new Vector2(9.5f, -3.5f),
		new Vector2(-8.5f, -10f)
		};

	/// <summary>
	/// Start slot in m_ResourcesPosition per word count: 2 words use slots 0 to 1, 3 words use 2 to
	/// 4, 4 words use 5 to 8. A single word keeps the icon's own position.
	/// </summary>
	protected int[] m_IconIdx = { 0, 2, 5 };

	public void Init (string resources)
	{	
		var parsed = resources.ToLower().Split(' ');
		
		if (parsed != null)
		{
			int count = parsed.Length;
			
			m_Icons = new GameObject[count];
			
			int pos = 0;
			if(count > 1)
			{
				pos = m_IconIdx[count - 2];
			}
			
			for (int i = 0; i < count; i++)
			{
				if(i == 0)
				{
					m_Icons[0] = m_SwitchIcon;
				}
				else
				{
					m_Icons[i] = Instantiate(m_SwitchIcon, gameObject.transform.position, Quaternion.identity) as GameObject;
					m_Icons[i].transform.parent = gameObject.transform;
					if (count == 4)
					{
						m_Icons[i].transform.localScale = new Vector3(0.95f, 0.95f, 1f);
					}
                    if (count == 3)
                    {
                        m_Icons[i].transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    if (count == 4)
                    {
                        m_Icons[i].transform.localScale = new Vector3(1.15f, 1.15f, 1f);
                    }
				}
				string type = parsed[i].ToLower();
				// Frames are tool 0, seed 1, rock 2 and wood 3; any other word leaves the icon's
				// frame unchanged.
				if (type == "tool")
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 0;
				}
				else if (type == "seed")
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 1;
				}
				else if (type == "wood")
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 3;
				}
				else if (type == "rock")
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 2;
				}
				if(count > 1)
				{
					m_Icons[i].transform.localPosition = new Vector3(m_ResourcesPosition[pos].x, m_ResourcesPosition[pos].y, transform.position.z);
				}
				m_Icons[i].SetActive(true);
				// Icons are drawn two sorting orders above this object's renderer so they appear
				// on top of it.
				m_Icons[i].GetComponent<Renderer>().sortingOrder = GetComponent<Renderer>().sortingOrder + 2;
				
				++pos;
			}
		}
	}
}
