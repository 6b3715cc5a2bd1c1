/*
 * Keeps an ordered list of chained objects waiting for creatures to work on them, along with the
 * payment and stand counters that go with chaining. Objects join through AddToChainList or
 * AddToChainListToBeginning. They leave through removal calls that call RecoverPaymentForAction,
 * or through startNextChainedTask once enough creatures have been sent. startNextChainedTask hands
 * a creature the first listed object that needs its type and that it can reach, so list order is
 * priority. The list is cleared on level load and on level end.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class ChainManager : Singleton<ChainManager>
{
    /// <summary>
    /// The front of the list is tried first by startNextChainedTask; an object appears at most
    /// once, since both add methods check Contains.
    /// </summary>
    private List<ObjectBase> m_ChainList;

    private ChainManager()
    {
        m_ChainList = new List<ObjectBase>();
    }

    /// <summary>
    /// Inserts at the front only if the object is not already listed and hasEnoughHumanResorces
    /// holds. Unlike AddToChainList it charges nothing and leaves Chained untouched, and it calls
    /// SwitchChainTick(false) on the object.
    /// </summary>
    public void AddToChainListToBeginning(ObjectBase obj)
    {
        if(!m_ChainList.Contains(obj) && obj.hasEnoughHumanResorces())
        {
            m_ChainList.Insert(0, obj);
            obj.SwitchChainTick(false);
            Singleton<AudioManager>.Instance.PlayFX("g_action_chained", obj.transform);
        }
    }

    public void AddToChainList(ObjectBase obj)
    {
        // Payment happens once per chaining because the Chained flag blocks a second PayForAction.
        // When CheckResources fails, the object is still appended below, without being paid for or
        // flagged.
        if(!obj.Chained && Singleton<ResourceManager>.Instance.CheckResources(obj.getObjectCosts()))
        {
            obj.Chained = true;
            obj.PayForAction();
        }
        if(!m_ChainList.Contains(obj))
        {
            m_ChainList.Add(obj);
            Singleton<AudioManager>.Instance.PlayFX("g_action_chained", obj.transform);
        }
    }

    public void RemoveLastFromChainList()
    {
        if(m_ChainList.Count>0)
        {
            ObjectBase obj = m_ChainList[m_ChainList.Count-1];
            // Only the tail can be undone this way, and only before any creature has been sent to
            // it; otherwise the call does nothing.
            if (!obj.areAnyCreaturesSent())
            {
                obj.Chained = false;
                m_ChainList.Remove(obj);
                obj.RecoverPaymentForAction();
                Singleton<AudioManager>.Instance.PlayFX("g_action_unchained", obj.transform);

                proceedSpecialCases(obj, -1);
            }
        }
    }

    /// <summary>
    /// Unlike RemoveLastFromChainList this removes without checking for sent creatures, and it also
    /// calls resetCreatureCounters.
    /// </summary>
    public void RemoveFromChainList(ObjectBase obj)
    {
        obj.Chained = false;
        m_ChainList.Remove(obj);
        obj.RecoverPaymentForAction();
        obj.resetCreatureCounters();
        Singleton<AudioManager>.Instance.PlayFX("g_action_unchained", obj.transform);

        proceedSpecialCases(obj, -1);
    }

    /// <summary>
    /// Adjusts, by val, the IsComming count on the stand that serves the object's base id; the
    /// removals here pass -1, and other ids are ignored.
    /// </summary>
    public void proceedSpecialCases(ObjectBase obj, int val)
    {
        string id = obj.ObjectLevelObject.BalanceIDBase;
        switch(id)
        {
            case "DemoPit":
            case "DemoTNT":
                GameWorld.Instance.Demostand.IsComming += val;
                break;
            case "OxygenStation":
            case "oxygenRes":
                GameWorld.Instance.DiverStand.IsComming += val;
                break;
        }
    }

    public bool startNextChainedTask(CreatureBase creature)
    {
        // Experts never take chained work, and neither do creatures that can be scared while
        // scared mode is on.
        if (creature.m_ExpertType != CreatureBase.ExpertType.None) { return false; }
        if (GameWorld.Instance.IsScaredMode && creature.CanBeScared) { return false;}
        if(m_ChainList.Count>0)
        {
            for(int i=0; i<m_ChainList.Count; i++)
            {
                ObjectBase obj = m_ChainList[i];
                if(obj.needsMoreCreaturesByType(creature.CreatureType))
                {
                    // A waterguy skips an object that still has a water cost while it holds less
                    // than 1 water. It also skips when IsAtHomeOrSpawnWater is set but it is not
                    // at home, and whenever IsStuckHome is true.
                    if(creature.CreatureType == HumanResourceType.Waterguy)
                    {
                        Waterguy waterGuy = (Waterguy)creature;
                        if(obj.getRemainingWaterCost()>0 && waterGuy.GetWater()<1) { continue; }
                        if(waterGuy.IsAtHomeOrSpawnWater && !waterGuy.IsAtHome) { continue; }
                        if (waterGuy.IsStuckHome()) { continue; }
                    }
                    // For an unreachable object the cached path is cleared and the scan moves on.
                    // On success the object leaves the list once needsMoreSentCreatures is false,
                    // and the method returns straight after, so the removal does not disturb the
                    // loop.
                    if(creature.findPath(obj, false, false))
                    {
                        obj.startAction(creature, true);
                        if(!obj.needsMoreSentCreatures())
                        {
                            m_ChainList.Remove(obj);
                        }
                        return true;
                    }
                    else
                    {
                        creature.clearCachedPath();
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks only the creature type, with none of the expert, scared, water or path checks, so it
    /// can return true where startNextChainedTask finds nothing.
    /// </summary>
    public bool hasNextChainedTask(CreatureBase creature)
    {
        if (m_ChainList.Count > 0)
        {
            for(int i=0; i<m_ChainList.Count; i++)
            {
                ObjectBase obj = m_ChainList[i];
                if (obj.needsMoreCreaturesByType(creature.CreatureType))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each pass drops the first object that no longer hasEnoughHumanResorces, sends its arrived
    /// and sent creatures home, then restarts because the list changed; it stops after a pass that
    /// removes nothing. E.g. with A, B and C where only A and C are short, pass one removes A, pass
    /// two removes C, and pass three ends.
    /// </summary>
    public void UpdateChainListAfterRemove()
    {
        bool result = false;
        do
        {
            result = false;
            if(m_ChainList.Count > 0)
            {
                for(int i=0; i<m_ChainList.Count; i++)
                {
                    ObjectBase obj = m_ChainList[i];
                    if (!obj.hasEnoughHumanResorces())
                    {
                        result = true;
                        if(obj.CreaturesArrivedTable != null)
                        {
                            foreach(var creature in obj.CreaturesArrivedTable)
                            {
                                creature.breakActionAndGoHome(obj,false);
                            }
                        }
                        if (obj.CreaturesSentTable != null)
                        {
                            foreach (var creature in obj.CreaturesSentTable)
                            {
                                creature.breakActionAndGoHome(obj, false);
                            }
                        }
                        RemoveFromChainList(obj);
                        break;
                    }
                }
            }
        }while(result);
    }

    /// <summary>
    /// Empties the list between levels, so objects from a previous level are never handed to
    /// creatures.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        if(m_ChainList.Count!=0)
        {
            m_ChainList.Clear();
        }
    }

    public void OnLevelFinished()
    {
        if(m_ChainList.Count!=0)
        {
            m_ChainList.Clear();
        }
    }

}
