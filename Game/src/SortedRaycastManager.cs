/*
 * Replaces Unity's built-in mouse messages with a z-sorted pick: registered SortedRaycast
 * components are kept in ascending transform z order, and each frame the first one whose own
 * Raycast returns an object picks the active object. Update then sends enter, exit, over, down, up
 * and up-as-button messages by name, tracking the object under the pointer, the previous frame's
 * object and the pressed object. A lock raised by multi-touch, pinching or a touch drag onto
 * another object stops presses from being recorded until all touches lift. A right-button release
 * removes the last link from ChainManager's chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortedRaycastManager : Singleton<SortedRaycastManager>
{
	/* Private variables */
	private List<SortedRaycast>		m_Raycasts = new List<SortedRaycast>();
	private GameObject				m_ActiveObject;
	private GameObject				m_LastActiveObject;
	private GameObject				m_MouseDownObject;
	private IComparer<SortedRaycast>m_Comparer;

	private string m_OnMouseEnterMessage	= "OnSortedMouseEnter";
	private string m_OnMouseExitMessage		= "OnSortedMouseExit";
	private string m_OnMouseOverMessage		= "OnSortedMouseOver";
	private string m_OnMouseDownMessage		= "OnSortedMouseDown";
	private string m_OnMouseUpMessage		= "OnSortedMouseUp";
	private string m_OnMouseUpAsButtonMessage = "OnSortedMouseUpAsButton";
    SendMessageOptions m_MessageOptions     = SendMessageOptions.DontRequireReceiver;
    private CameraPinch m_CameraPinch;
    private bool m_Lock = false;
    /* End of Private variables */

	public class SortRaycast : IComparer<SortedRaycast>
	{
		/// <summary>
		/// Orders by ascending z, so a raycaster at z 1 is tried before one at z 5.
		/// </summary>
		public int Compare(SortedRaycast raycast1, SortedRaycast raycast2)
		{
			float a = raycast1.transform.position.z;
			float b = raycast2.transform.position.z;
			if (a > b)
			{
				return 1;
			}
			if (a < b)
			{
				return -1;
			}
			return 0;
		}
	}

	public override void Awake()
	{
		if (m_Comparer == null)
		{
			m_Comparer = new SortRaycast();
		}

        m_CameraPinch = FindObjectOfType<CameraPinch>();
	}

    void Start()
    {
        m_ActiveObject      = null;
        m_LastActiveObject  = null;
        m_MouseDownObject   = null;
    }

	public void Add(SortedRaycast raycast)
	{
		// Duplicates are ignored, and the list is re-sorted after each add so the first-hit order
		// in Raycast holds.
		if (m_Raycasts.Contains(raycast))
		{
			return;
		}
		m_Raycasts.Add(raycast);
		if (m_Raycasts.Count > 1)
		{
			m_Raycasts.Sort(m_Comparer);
		}
	}

	public void Remove(SortedRaycast raycast)
	{
		m_Raycasts.Remove(raycast);
	}

	/// <summary>
	/// True when the object is under the pointer this frame or last frame, or is the one pressed.
	/// </summary>
	public bool InteractWith(GameObject gameObject)
	{
		if (m_ActiveObject == gameObject)
		{
			return true;
		}
		if (m_LastActiveObject == gameObject)
		{
			return true;
		}
		if (m_MouseDownObject == gameObject)
		{
			return true;
		}
		return false;
	}
    
    /// <summary>
    /// Same three checks as InteractWith, but true for any tracked object on the Gui layer.
    /// </summary>
    public bool InteractWithGui()
    {
        if ((m_ActiveObject != null && m_ActiveObject.layer == LayerMask.NameToLayer("Gui")))
        {
            return true;
        }
        if ((m_LastActiveObject != null && m_LastActiveObject.layer == LayerMask.NameToLayer("Gui")))
        {
            return true;
        }
        if ((m_MouseDownObject != null && m_MouseDownObject.layer == LayerMask.NameToLayer("Gui")))
        {
            return true;
        }
        return false;
    }

	void Update()
	{
        // The lock clears only once no touches remain; a pinch or a second finger sets it again in
        // the same frame.
        if (Input.touchCount == 0)
        {
            m_Lock = false;
        }

        if (m_CameraPinch != null && m_CameraPinch.IsPinching)
        {
            m_Lock = true;
        }

        if ( Input.touchCount > 1 )
        {
            m_Lock = true;
        }

        bool mouseDown  = Input.GetMouseButtonDown(0);
        bool mouseUp    = Input.GetMouseButtonUp(0);
        bool rightMouseUp = Input.GetMouseButtonUp(1);
        
        m_LastActiveObject  = m_ActiveObject;
        m_ActiveObject      = Raycast();
        
        // A finger dragged onto a different object drops the hover and locks, so sliding across
        // items does not count as a press.
        if( m_ActiveObject != m_LastActiveObject 
            && Input.touchCount > 0 )
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                m_Lock = true;
                m_ActiveObject = null;
            }
        }

        if (m_LastActiveObject != m_ActiveObject)
        {
            if (m_LastActiveObject != null)
            {
                m_LastActiveObject.SendMessage(m_OnMouseExitMessage, m_MessageOptions);
            }
            if (m_ActiveObject != null)
            {
                m_ActiveObject.SendMessage(m_OnMouseEnterMessage, m_MessageOptions);
            }
        }
        
        // A press is recorded only while unlocked, and up-as-button later needs the release to
        // land on this same object.
        if(mouseDown && !m_Lock)
        {
            m_MouseDownObject = m_ActiveObject;
        }

        if(rightMouseUp == true)
        {
            Singleton<ChainManager>.Instance.RemoveLastFromChainList();
        }

        // Messages use DontRequireReceiver, so objects without a handler are skipped without
        // error.
        if (m_ActiveObject != null)
        {
            m_ActiveObject.SendMessage(m_OnMouseOverMessage, m_MessageOptions);
            if (mouseDown)
            {
                m_ActiveObject.SendMessage(m_OnMouseDownMessage, m_MessageOptions);
            }
            else if (mouseUp)
            {
                m_ActiveObject.SendMessage(m_OnMouseUpMessage, m_MessageOptions);
                // Up-as-button fires only when released over the object pressed; the press is then
                // cleared so one press fires it once.
                if (m_ActiveObject == m_MouseDownObject)
                {
                    m_ActiveObject.SendMessage(m_OnMouseUpAsButtonMessage, m_MessageOptions);
                    m_MouseDownObject = null;
                }
            }
        }
	}

    /// <summary>
    /// Returns the first hit in z order, or null when no raycaster hits.
    /// </summary>
    private GameObject Raycast()
    {
        foreach( SortedRaycast r in m_Raycasts )
        {
            GameObject ob = r.Raycast();
            if( ob != null )
            {
                return ob;
            }
        }
        return null;
    }
}
