/*
 * Shows a row of head icons on a home, one per registered inhabitant, with only those at home
 * visible. AddHead and RemoveHead keep m_Heads and m_Inhabitants as parallel lists, index for
 * index, and UpdateHeads lays the visible heads out from a left edge set by how many are home.
 * Entering and leaving refresh the row, and entering also calls the registered return callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs a head name with the prefab AddHead instantiates for it.
/// </summary>
[Serializable]
public class HomeHead
{
    public string HeadName;
    public UnityEngine.Object HeadObject;
    public HomeHead(string key, UnityEngine.Object value)
    {
        HeadName = key;
        HeadObject = value;
    }
}

public class HomeObject : MonoBehaviour
{
    public List<HomeHead> m_HeadPrefabs;

    public float m_XHeadOffset;
    public float m_YHeadOffset;
    public float m_XHeadSpace;

    private Field m_Field;
    private int m_CurrentAtHome = 0;
    private List<GameObject> m_Heads;
    private List<CreatureBase> m_Inhabitants;

    public Field ParentField { get { return m_Field; } set { m_Field = value; } }

    public delegate void OnCreatureHomeReturn(CreatureBase creature);
    private OnCreatureHomeReturn m_OnHomeReturnCallback;

    public void OnHomeEnter(CreatureBase creature)
    {
        this.UpdateHeads();

        if (m_OnHomeReturnCallback != null)
        {
            m_OnHomeReturnCallback(creature);
        }
    }

    public void OnHomeLeave(CreatureBase creature)
    {
        this.UpdateHeads();
    }

    /// <summary>
    /// Only one callback is kept; registering another replaces it.
    /// </summary>
    public void RegisterOnHomeReturnDelegate(OnCreatureHomeReturn callback)
    {
        m_OnHomeReturnCallback = callback;
    }

    /// <summary>
    /// Hides the heads without changing the inhabitants; the next UpdateHeads shows them again by
    /// at-home state.
    /// </summary>
    public void HideAllHeads()
    {
        if (m_Heads == null)
        {
            return;
        }
        foreach(GameObject head in m_Heads)
        {
            head.SetVisible(false);
        }
    }

    /// <summary>
    /// Counts inhabitants at home, starts at minus half that count times m_XHeadSpace, and places
    /// each visible head one space further right. Example: three at home with spacing 1 gives
    /// offsets -1.5, -0.5 and 0.5, each added to m_XHeadOffset; the local z is the home's world z.
    /// </summary>
    public void UpdateHeads()
    {
        if(m_Heads == null)
        {
            return;
        }
        float atHomeCount = 0;
        foreach (CreatureBase inhabitant in m_Inhabitants)
        {
            if(inhabitant.IsAtHome)
            {
                atHomeCount++;
            }
        }
        CreatureBase creatureRef;
        GameObject headObject;
        float currentHeadOffset = -atHomeCount / 2 * m_XHeadSpace;
        for (int headId = 0; headId < m_Heads.Count; headId++)
        {
            headObject = m_Heads[headId];
            creatureRef = m_Inhabitants[headId];
            if (creatureRef.IsAtHome)
            {
                headObject.SetVisible(true);
                headObject.transform.localPosition = new Vector3(m_XHeadOffset + currentHeadOffset, m_YHeadOffset, this.transform.position.z);
                headObject.transform.localScale = Vector3.one;
                currentHeadOffset += m_XHeadSpace;
            }
            else
            {
                headObject.SetVisible(false);
            }
        }
    }
    /// <summary>
    /// Both lists are created on the first head, so UpdateHeads and HideAllHeads return at once
    /// before any AddHead. The prefab is found by name in m_HeadPrefabs and its copy parented under
    /// this home.
    /// </summary>
    public void AddHead(CreatureBase creature, string headName)
    {
        if (m_Heads == null)
        {
            m_Heads = new List<GameObject>();
            m_Inhabitants = new List<CreatureBase>();
        }
        m_Inhabitants.Add(creature);
        GameObject head = GameObject.Instantiate(m_HeadPrefabs.Find((HomeHead head)=> { return head.HeadName == headName; } ).HeadObject) as GameObject;
        head.transform.parent = gameObject.transform;
        m_Heads.Add(head);
        this.UpdateHeads();
    }

    /// <summary>
    /// Finds the creature's index in m_Inhabitants and removes the head and inhabitant at that same
    /// index, keeping the two lists aligned.
    /// </summary>
    public void RemoveHead(CreatureBase creature)
    {
        if (m_Heads == null)
        {
            return;
        }
        int i = 0;
        for (; i < m_Heads.Count; i++)
        {
            if (m_Inhabitants[i] == creature)
            {
                break;
            }
        }
        GameObject head = m_Heads[i];
        m_Heads.Remove(head);
        GameObject.Destroy(head);
        m_Inhabitants.RemoveAt(i);
        this.UpdateHeads();
    }

    void OnDestroy()
    {
        if (m_Heads != null)
        {
            m_Heads.Clear();
        }

        if (m_Inhabitants != null)
        {
            m_Inhabitants.Clear();
        }
    }

}
