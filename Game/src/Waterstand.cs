/*
 * A home building that owns water carriers and limits how many refill at once. Its level sets both
 * the number of carriers spawned at start and the number of refill slots; m_PumpTaken counts slots
 * in use and RestartSpawnForAllInhabitants recounts and hands them out whenever carriers are
 * added, removed or finish filling. Carriers report back through the home-return and spawn-end
 * delegates registered in Start. Toggling Boosted adds one carrier or takes one away, deferring
 * the removal until a carrier in the field has walked home.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Waterstand : LevelingObstacle
{
    public GameObject m_BuildIcon;
    public GameObject m_UpgradeIcon;

    private List<Waterguy> m_inhabitants;
    public Object m_spawnPrefab;

    private HomeObject m_HomeObject;
    private WaterSpawner m_WaterSpawner;
    /// <summary>
    /// Refill slots in use, compared against m_level before another carrier may start filling.
    /// </summary>
    private int m_PumpTaken;
    /// <summary>
    /// True while a recalled carrier walks home to be removed; while set, workers may not leave the
    /// power-up stand.
    /// </summary>
    private bool m_WaitForBoostOff;
    private Waterguy m_BoostInhabitant;

    public override bool Boosted
    {
        get
        {
            return m_Boosted;
        }

        set
        {
            m_Boosted = value;
            // Boost on: a carrier held back for removal is released to work again; otherwise one
            // extra carrier is spawned and slots reassigned.
            if (m_Boosted)
            {
                if(m_BoostInhabitant != null)
                {
                    m_BoostInhabitant.BlockActions = false;
                    Singleton<ChainManager>.Instance.startNextChainedTask(m_BoostInhabitant);
                    m_BoostInhabitant = null;
                    m_WaitForBoostOff = false;
                }
                else
                {
                    SpawnCreature();
                    RestartSpawnForAllInhabitants();
                }
            }
            else
            {
                // Boost off: the nearest carrier goes; one at the stand is removed now, one in the
                // field is called home and blocked until OnCreatureHomeArrived removes it.
                m_BoostInhabitant = GetClosestInhabitant();
                if(m_BoostInhabitant != null)
                {
                    if(m_BoostInhabitant.IsAtHomeOrSpawnWater)
                    {
                        if(m_BoostInhabitant.IsAtHomeOrSpawnWater)
                        {
                            m_BoostInhabitant.haltWaterSpawn();
                            // A carrier interrupted below full held a slot, so the count drops
                            // with it.
                            if(m_BoostInhabitant.GetWater() < m_WaterSpawner.WaterSpawnAmount)
                            {
                                m_PumpTaken--;
                            }
                        } 

                        RemoveCreature(m_BoostInhabitant);
                    }
                    else
                    {
                        m_BoostInhabitant.breakActionAndGoHome(m_BoostInhabitant.TargetObj, true);
                        m_BoostInhabitant.BlockActions = true;
                        m_WaitForBoostOff = true;
                    }
                }

                RestartSpawnForAllInhabitants();
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        Utils.SetVisible(m_UpgradeIcon, false);
        Utils.SetVisible(m_BuildIcon, false);

        m_HomeObject = GetComponent<HomeObject>();
        m_HomeObject.ParentField = ParentField;

        HomeObject.OnCreatureHomeReturn onCreatureHomeReturn = new HomeObject.OnCreatureHomeReturn(OnCreatureHomeArrived);
        m_HomeObject.RegisterOnHomeReturnDelegate(onCreatureHomeReturn);

        m_WaterSpawner = GetComponent<WaterSpawner>();

        m_inhabitants = new List<Waterguy>();
        m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.WaterStandLev;
        // The starting level comes from the building's current animation frame.
        setLevel(m_FrameAssist.Frame, true);

        // All slots start taken because OnLevelStarted begins a refill for every new carrier.
        m_PumpTaken = m_level;
        for (int d = 0; d < m_level; ++d)
        {
            SpawnCreature();
        }

        OnLevelStarted();

        m_WaitForBoostOff = false;

        // make sure that freshly spawned waterguys first go to their stand instead of finishing their chained tasks
        WaterSpawner.OnWaterSpawnEndDelegate onWaterSpawnEnd = new WaterSpawner.OnWaterSpawnEndDelegate(OnWaterSpawnEnd);
        m_WaterSpawner.RegisterOnWaterSpawnEndDelegate(onWaterSpawnEnd);
    }

    public override void Load(StateContext ctx)
    {
        int savedLevel = System.Convert.ToInt32(ctx["level"]);
        // Adds a carrier for each level between the current and the saved one before base.Load
        // restores the rest.
        for (int d = m_level; d < savedLevel; ++d)
        {
            SpawnCreature();
        }

        RestartSpawnForAllInhabitants();

        base.Load(ctx);
    }

    protected override void setLevel(int level, bool init)
    {
        base.setLevel(level, init);

        if (level > 0)
        {
            Utils.SetVisible(m_BuildIcon, false);

            if (isDead())
            {
                // A dead stand above level 0 switches to the next level's balance ID, e.g. level 2
                // appends 3, and shows the upgrade icon.
                switchSubType(m_originalBalanceID + (level + 1).ToString(), false, false);
                Utils.SetVisible(m_UpgradeIcon, true);
            }
            else
            {
                Utils.SetVisible(m_UpgradeIcon, false);
            }
        }
        else
        {
            Utils.SetVisible(m_BuildIcon, true);
        }
    }

    public void OnLevelStarted()
    {
        for (int i = 0; i < m_level; ++i)
        {
            // The first m_level inhabitants start refilling; the list must hold at least that
            // many.
            m_inhabitants[i].restartSpawn(m_WaterSpawner);
        }
    }

    private void OnCreatureHomeArrived(CreatureBase creature)
    {
        if (m_WaitForBoostOff && creature == m_BoostInhabitant)
        {
            // While a boost-off removal is pending, the called-home carrier is removed on arrival,
            // not refilled.
            m_BoostInhabitant = null;
            m_WaitForBoostOff = false;
            RemoveCreature(creature);

            return;
        }

        // While OnActionFinish is pending, an arrival only hides the heads.
        if (!IsInvoking("OnActionFinish"))
        {
            Waterguy waterWaiter = creature as Waterguy;
            // A returning carrier fills only when a slot is free and it is not already full; a
            // full one with a free slot is sent on to its next action.
            if (m_PumpTaken < m_level)
            {
                if (waterWaiter.GetWater() < m_WaterSpawner.WaterSpawnAmount)
                {
                    waterWaiter.restartSpawn(m_WaterSpawner);
                    m_PumpTaken++;
                }
                else
                {
                    waterWaiter.readyForNextAction();
                }
            }
            else
            {
                waterWaiter.readyForNextAction();
            }
        }
        else
        {
            m_HomeObject.HideAllHeads();
        }
    }

    public override void OnCreatureArrived(CreatureBase creature)
    {
        // Any arriving creature halts every refill before the base handles it.
        haltAllWaterSpawn();
        m_HomeObject.HideAllHeads();
        base.OnCreatureArrived(creature);
    }

    protected override void OnActionFinish()
    {
        // Each finished action adds one carrier, and slots are reassigned after the base has run.
        SpawnCreature();

        base.OnActionFinish();
        RestartSpawnForAllInhabitants();
    }

    private void haltAllWaterSpawn()
    {
        for (int i = 0; i < m_inhabitants.Count; ++i)
        {
            m_inhabitants[i].haltWaterSpawn();
        }
    }

    private void SpawnCreature()
    {
        // New carriers appear on the field to the bottom left of the stand but are assigned the
        // stand's own field.
        GameObject newWaterguy = GameObject.Instantiate(m_spawnPrefab,
            ParentField.getNeighbor(NeighborPos.LeftBottom).GetComponent<Transform>().position, Quaternion.identity) as GameObject;

        Waterguy waterguy = newWaterguy.GetComponent<Waterguy>();
        waterguy.setHome(m_HomeObject);
        waterguy.ParentField = ParentField;

        m_inhabitants.Add(waterguy);
        waterguy.IsAtHome = true;

        Singleton<ResourceManager>.Instance.AddHumanResource(HumanResourceType.Waterguy, waterguy);
        newWaterguy.name = "waterguy" + Singleton<ResourceManager>.Instance.GetHumanResourceCount(HumanResourceType.Waterguy);

        m_HomeObject.AddHead(waterguy, "waterguy");
    }

    private void RemoveCreature(CreatureBase creature)
    {
        m_inhabitants.Remove((Waterguy)creature);
        // The carrier's field is made reachable again and all its pending invokes, including a
        // refill, are cancelled before it is destroyed.
        creature.ParentField.makeReachable(null);
        m_HomeObject.RemoveHead(creature);

        if (m_PowerUpStand != null)
        {
            m_PowerUpStand.LetWorkerGo();
        }

        creature.CancelInvoke();

        Singleton<ResourceManager>.Instance.SubtractHumanResources(creature);
        GameObject.Destroy(creature.gameObject);
    }

    protected override void OnDestroy()
    {
        if (m_inhabitants != null)
        {
            m_inhabitants.Clear();
        }

        base.OnDestroy();
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();

        // if this building is last, then make 1 worker to be happy.
        if (Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
        {
            // Only the first carrier counted at home, not one mid-refill, is made happy.
            foreach (Waterguy waterguy in m_inhabitants)
            {
                if (waterguy.IsAtHome)
                {
                    waterguy.IsAtHome = false;
                    waterguy.setHappy();
                    break;
                }
            }
        }
    }

    protected override void OnOutroDialogue()
    {
        haltAllWaterSpawn();
    }

    public override bool IsDamageable()
    {
        return false;
    }

    private void RestartSpawnForAllInhabitants()
    {
        // Recount from zero: at-home carriers below full start refilling and take a slot, full
        // ones are sent on, carriers already refilling keep theirs, and the loop stops once slots
        // reach m_level. With level 2 and carriers [refilling, empty, empty], the second starts
        // and the third waits.
        m_PumpTaken = 0;
        for (int d = 0; d < m_inhabitants.Count; ++d)
        {
            Waterguy waterguy = m_inhabitants[d];
            if (waterguy.IsAtHome)
            {
                if (waterguy.GetWater() < m_WaterSpawner.WaterSpawnAmount)
                {
                    waterguy.restartSpawn(m_WaterSpawner);
                    m_PumpTaken++;
                }
                else
                {
                    waterguy.readyForNextAction();
                }
            }
            else if (waterguy.IsAtHomeOrSpawnWater)
            {
                m_PumpTaken++;
            }

            if (m_PumpTaken >= m_level)
            {
                break;
            }
        }
    }

    private void OnWaterSpawnEnd()
    {
        // The finished carrier gives back its slot and the recount hands it out again.
        m_PumpTaken--;
        RestartSpawnForAllInhabitants();
    }

    private Waterguy GetClosestInhabitant()
    {
        // Pick arbitrary and check the rest
        if(m_inhabitants.Count == 0)
        {
            return null;
        }

        Waterguy closestInhabitant = m_inhabitants[0];
        // A carrier at or filling at the stand is returned at once; otherwise the one with the
        // fewest path fields to the stand wins, ties keeping the earlier.
        if(closestInhabitant.IsAtHomeOrSpawnWater)
        {
            return closestInhabitant;
        }

        int smallestPathFound = Singleton<PathfindingManager>.Instance.FindPath(closestInhabitant.ParentField, ParentField, closestInhabitant, false).Count();
        int currentPathFound = 0;

        foreach(Waterguy inhabitant in m_inhabitants)
        {
            if(inhabitant.IsAtHomeOrSpawnWater)
            {
                return inhabitant;
            }

            currentPathFound = Singleton<PathfindingManager>.Instance.FindPath(inhabitant.ParentField, ParentField, inhabitant, false).Count();
            if(currentPathFound < smallestPathFound)
            {
                closestInhabitant = inhabitant;
                smallestPathFound = currentPathFound;
            }
        }

        return closestInhabitant;
    }

    public override bool CanWorkerLeavePowerUpStand(PowerUpStand powerUpStand)
    {
        // Remembers the power-up stand so RemoveCreature can let its worker go.
        m_PowerUpStand = powerUpStand;
        return !m_WaitForBoostOff;
    }
}
