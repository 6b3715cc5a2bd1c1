/*
 * Routes game events to listeners: each GameEvent value indexes a list of callbacks, each tagged
 * with the owner object that bound it. Bind adds entries, the two Unbind overloads remove them by
 * owner, and Trigger calls every bound callback with one shared parameter.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManager : Singleton<EventManager>
{
    public delegate void EventCallback(object param);

    protected class EventData
    {
        public EventCallback callback;
        public object parent;
    }

    /// <summary>
    /// One slot per event, with its list created on first Bind; a GameEvent whose int value is 33
    /// or more would index past the array.
    /// </summary>
    protected List<EventData>[] m_Data = new List<EventData>[33];

    public EventManager() 
    {
    }

    public override void Awake()
    {
        // Important
        base.Awake();

        // Awake empties the lists but keeps the array, so old bindings do not survive a new Awake.
        if (m_Data != null)
        {
            foreach (var list in m_Data)
            {
                if (list != null)
                {
                    list.Clear();
                }
            }
        }
    }

    public void Bind(GameEvent type, object parent, EventCallback callback)
    {
        EventData eventData = new EventData();
        eventData.callback = callback;
        eventData.parent = parent;

        if (m_Data[(int)type] == null)
            m_Data[(int)type] = new List<EventData>();

        // An owner binds at most once per event, and a second Bind with the same owner is ignored
        // even with another callback. Owners are compared by reference.
        foreach (var item in m_Data[(int)type])
        {
            if (item.parent == parent)
            {
                return;
            }
        }

        m_Data[(int)type].Add(eventData);
    }

    public void Unbind(GameEvent type, object parent)
    {
        if (m_Data[(int)type] == null)
            return;

        foreach (EventData item in m_Data[(int)type])
        {
            if (item.parent == parent)
            {
                m_Data[(int)type].Remove(item);
                // Stopping after the first removal keeps the foreach from going on over a changed
                // list, which would throw; Bind allows only one entry per owner anyway.
                break;
            }
        }
    }

    /// <summary>
    /// Removes the owner's binding from every event.
    /// </summary>
    public void Unbind(object parent)
    {
        foreach (var list in m_Data)
        {
            if (list == null)
                continue;

            foreach (EventData item in list)
            {
                if (item.parent == parent)
                {
                    list.Remove(item);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Listeners run in binding order; one that binds or unbinds for this same event while it runs
    /// changes only the list, not the copy being enumerated.
    /// </summary>
    public void Trigger(GameEvent type, object param = null)
    {
        if (m_Data[(int)type] == null)
            return;

        foreach (EventData item in m_Data[(int)type].ToArray())
        {
            item.callback(param);
        }
    }
}
