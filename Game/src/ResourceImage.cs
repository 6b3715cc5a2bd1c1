/*
 * Shows an icon chosen by name from an inspector list, and can animate it between two points in
 * the GUI camera's space. Awake caches the main camera and the camera on the object tagged
 * GuiCamera, both of which MoveUp uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(SpriteRenderer))]
public class ResourceImage : MonoBehaviour
{
	public float m_Time;
	public Vector3 m_To;
	public Vector3 m_Startpos;
	public Vector3 m_Endpos;
	public float m_Seconds;
	public GameObject Target;
	private Camera m_MainCamera;
	private Camera m_GuiCamera;
	
	[System.Serializable]
	public class ResourceMap
    {
        public string Name;
        public Sprite Image;
    }
	
	public List<ResourceMap> m_Map;
	
	private string m_ResourceName;
    public string ResourceName 
	{ 
		get
		{
			return m_ResourceName; 
		}
		// The first entry whose name matches exactly sets the sprite; with no match the name is
		// still stored but the sprite stays as it was.
		set
		{
			m_ResourceName = value;
			foreach (ResourceMap strearData in m_Map)
            {
                if (strearData.Name == value)
                {
                    this.GetComponent<SpriteRenderer>().sprite = strearData.Image;
                    break;
                }
            }
		}
	}
	
    /// <summary>
    /// The enum setters pass the member's name, so list entries must be named after those members.
    /// </summary>
    public ResourceType ResourceType
    {
        set
        {
            ResourceName = value.ToString();
        }
    }

    public HumanResourceType HumanResourceType
    {
        set
        {
            ResourceName = value.ToString();
        }
    }
    
    public SpecialResourceType SpecialResourceType  
    {
        set
        {
            ResourceName = value.ToString();
        }
    }

    protected void Awake()
    {
		ResourceType = ResourceType.Tool;
		m_MainCamera = Camera.main;
		m_GuiCamera = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();
    }

	public IEnumerator MoveUp ()
	{
		float t = 0f;
		Vector3 sPos = m_Startpos;
		Vector3 ePos = m_Endpos;
		// Each frame re-projects the original world start and end points from the main camera into
		// GUI space and eases along them with SmoothStep over m_Seconds. Because m_Startpos and
		// m_Endpos are overwritten with GUI-space points, they need fresh world values before each
		// call.
		while (t <= 1.0f) 
		{
			Vector3 pos = m_MainCamera.WorldToScreenPoint(sPos);
			m_Startpos = m_GuiCamera.ScreenToWorldPoint(pos);
			m_Startpos.z = 0f;
			
			pos = m_MainCamera.WorldToScreenPoint(ePos);
			m_Endpos = m_GuiCamera.ScreenToWorldPoint(pos);
			m_Endpos.z = 0f;
			
			t += Time.deltaTime/m_Seconds;
			transform.position = Vector3.Lerp(m_Startpos, m_Endpos, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
	}
}
