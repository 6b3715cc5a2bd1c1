/*
 * A water carrier that holds a small count of water units, pours them into plants, and refills at
 * its home stand or at a pump. When an action finishes it runs the next chained task or, failing
 * that, chooses between going home and walking to the nearest free pump. Refilling is started from
 * outside through restartSpawn, which schedules respawn by Invoke; respawn tops the carrier up,
 * frees its spawn position and signals the spawner. While a refill runs, IsAtHome reads false
 * whereas IsAtHomeOrSpawnWater still reads the raw home flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waterguy : CreatureBase
{
    private int m_Water;
    private bool m_LockedToPump;
    private WaterSpawner m_Spawner;
    /// <summary>
    /// Set while refilling from the stand, so IsAtHome reports false although the carrier still
    /// counts as home.
    /// </summary>
    private bool m_TempNotHome;

    private ProgressBar progressBar;

    public override bool IsAtHome
    {
        get { return (m_isAtHome && !m_TempNotHome); }
        set { base.IsAtHome = value; }
    }

    public bool IsAtHomeOrSpawnWater
    {
        get { return m_isAtHome; }
    }

    public override void ChangeVisibility(bool visible)
    {
        base.ChangeVisibility(visible);

        UpdateWaterIcon();
    }

    protected override void Awake()
    {
        base.Awake();

        m_HumanResourceType = HumanResourceType.Waterguy;

        m_Water = 0;
        m_LockedToPump = false;
    }

    protected override bool goBackHome()
    {
        if (!GotoHome())
        {
            setIdle();
            return false;
        }

        return true;
    }

    public void AddWater(int water)
    {
        m_Water += water;
        UpdateWaterIcon();
    }

    public void RemoveWater(int water)
    {
        m_Water -= water;
        UpdateWaterIcon();
    }

    public int GetWater()
    {
        return m_Water;
    }

    private void UpdateWaterIcon()
    {
        if (!GetComponent<Renderer>().enabled)
        {
            //We don't want the water icon to be visible when the Waterguy is not visible, so the check is here
            m_CarryIcon.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            //We have to do this, because we do not want to hide the headicon, we only want to hide the actual number-texture
            Renderer renderer = m_CarryIcon.GetComponent<Renderer>();
            // The carry icon frame follows the water count: 1 to 3 show frames 4 to 6 and 0 hides
            // it; any other count leaves the icon as it was.
            switch (m_Water)
            {
                case 0 :
                    renderer.enabled = false;
                    break;
                case 1 :
                    renderer.enabled = true;
                    m_CarryIconFrameAssist.Frame = 4;
                    break;
                case 2 :
                    renderer.enabled = true;
                    m_CarryIconFrameAssist.Frame = 5;
                    break;
                case 3 :
                    renderer.enabled = true;
                    m_CarryIconFrameAssist.Frame = 6;
                    break;
            }
        }
    }

    public override void OnActionStarted(ObjectBase obj)
    {
        base.OnActionStarted(obj);

        // Only as much water as the target still needs is given: cost 3 with 2 carried pours 2;
        // cost 1 with 3 carried pours 1 and keeps 2.
        int plantCost = obj.getRemainingWaterCost();
        if (plantCost > 0)
        {
            if (plantCost > m_Water)
            {
                addWaterToTarget(m_Water, obj);
            }
            else
            {
                addWaterToTarget(plantCost, obj);
            }
        }
    }

    private void addWaterToTarget(int water, ObjectBase target)
    {
        target.AddWater(water);
        RemoveWater(water);
    }

    public override void OnActionFinished(ObjectBase obj)
    {
        // After the level ends no score is added and no further action is started.
        if (GameWorld.Instance.IsLevelFinished)
        {
            return;
        }

        base.OnActionFinished(obj);

        if (!obj.IgnoreGoal())
        {
            addScore(obj);
        }

        Busy = false;
        startNextAction();
    }

    private void startNextAction()
    {
        // Chained tasks take priority; the choices below run only when none could start.
        if (!Singleton<ChainManager>.Instance.startNextChainedTask(this))
        {
            // Nothing more to do when already home, already bound for the home field, or locked to
            // a pump.
            if (IsAtHome || m_TargetField == m_Home.ParentField || m_LockedToPump)
            {
                return;
            }

            if (m_ExpertType == ExpertType.Water && ActionCount == 0)
            {
                goBackHome();
                return;
            }

            // A carrier that still holds water returns home rather than looking for a pump.
            if (m_Water > 0)
            {
                goBackHome();
                return;
            }

            // idleFlag ends false only when both the pump search and the walk home fail, in which
            // case goBackHome has already set the carrier idle.
            bool idleFlag = true;
            if (!goToClosestPump())
            {
                if (!goBackHome())
                {
                    idleFlag = false;
                }
            }

            //NOTE: this codeblock is needed in case the Waterguy had a task in the chain queue and is either going home or is idle.
            if (idleFlag && Singleton<ChainManager>.Instance.hasNextChainedTask(this))
            {
                Busy = true;
            }
        }
    }

    private bool goToClosestPump()
    {
        Pump[] pumps = GameObject.FindObjectsOfType<Pump>();
        Pump target = null;
        float smallestDistance = float.MaxValue;
        List<Field> shortestPath = new List<Field>();

        // The path home seeds the search, so a pump wins only if its path is no longer than the
        // way home; if home is unreachable any reachable pump can win.
        if (findPath(m_Home, true))
        {
            smallestDistance = m_cachedDistanceToTarget;
            shortestPath.AddRange(m_cachedPath);
        }

        foreach (Pump pump in pumps)
        {
            if (pump.isDead())
            {
                continue;
            }

            if (pump.Reserved)
            {
                continue;
            }

            // A free pump on the carrier's own field is taken at once, without a path search.
            if (ParentField == pump.ParentField)
            {
                pump.Reserved = true;
                m_LockedToPump = true;
                Goto(pump, 0.0f);
                return true;
            }

            // The cached path and distance are read after each findPath call, so the best path is
            // copied out; the <= lets a later pump of equal distance replace an earlier one.
            if (findPath(pump, true, false) && m_cachedDistanceToTarget <= smallestDistance)
            {
                target = pump;
                smallestDistance = m_cachedDistanceToTarget;
                shortestPath.Clear();
                shortestPath.AddRange(m_cachedPath);
            }
        }

        if (target != null)
        {
            // The winning path is put back into the cache, which otherwise holds whatever the last
            // search left.
            m_cachedTarget = target;
            if (m_cachedPath == null)
            {
                m_cachedPath = new List<Field>();
            }

            m_cachedPath.Clear();
            m_cachedPath.AddRange(shortestPath);
            shortestPath.Clear();

            // Reserving the pump keeps other carriers from choosing it; the lock keeps
            // startNextAction from redirecting this carrier until respawn clears it.
            target.Reserved = true;
            m_LockedToPump = true;
            Goto(target, 0.0f);
            return true;
        }

        return false;
    }

    protected bool OnHomeReturn()
    {
        Busy = false;

        IsAtHome = true;

        return true;
    }

    public void readyForNextAction()
    {
        Busy = false;

        // Back from a refill at the stand: restore the plain home state, refresh the stand's heads
        // and hide the carrier.
        if (m_isAtHome)
        {
            if (m_TempNotHome)
            {
                m_TempNotHome = false;
                m_Home.UpdateHeads();
                ChangeVisibility(false);
            }

            //Workaround to make sure that in case the worker has to do the task chain he will only do one task then.
            Waterstand waterstand = m_Home.GetComponent<Waterstand>();
            // While the stand has OnActionFinished pending, the carrier stays home with the heads
            // hidden and starts no chained task.
            if (waterstand != null && m_Home.GetComponent<Waterstand>().IsInvoking("OnActionFinished"))
            {
                m_Home.HideAllHeads();
                return;
            }
        }

        if (Singleton<ChainManager>.Instance.startNextChainedTask(this))
        {

        }
        else
        {
            if (!IsAtHome)
            {
                // Uses the base walk home, bypassing this class's override and its idle fallback.
                base.goBackHome();
            }
        }
    }

    public void restartSpawn(WaterSpawner spawner)
    {
        m_Spawner = spawner;
        // Expert water carriers scale the wait by the balance's FastWorkMod.
        float waterSpawnSpeed = m_Spawner.getSpawnTime();
        if (m_ExpertType == ExpertType.Water)
        {
            waterSpawnSpeed *= CreatureData.Balance.FastWorkMod;
        }

        // respawn fires after the wait; haltWaterSpawn and the outro and level-end handlers cancel
        // it by name.
        Invoke("respawn", waterSpawnSpeed);

        setAnimation("General", "Pouring", 1.0f, 0f, true);

        //set the returning waterguy to be unable to be joined for a task (dragon etc.)
        Busy = true;

        // Only a carrier at home switches to the temporary away state and becomes visible.
        if (IsAtHome)
        {
            m_TempNotHome = true;
            m_Home.UpdateHeads();
            ChangeVisibility(true);
        }

        // The spawner hands out a position held for this carrier until respawn or haltWaterSpawn
        // clears it.
        transform.position = m_Spawner.reserveSpawnPosition(this);
        // No progress bar is shown for a zero wait.
        if (waterSpawnSpeed > 0.0f)
        {
            progressBar = (GameObject.Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
            progressBar.ActivateProgressBar(transform.position, waterSpawnSpeed, false, true);
        }
    }

    private void respawn()
    {
        // With the spawner gone only the bar is closed; water and reservations are left untouched.
        if(m_Spawner == null)
        {
            if(progressBar != null)
            {
                progressBar.OnFinishMove();
            }

            return;
        }

        // Tops up to exactly WaterSpawnAmount: with an amount of 3 and 1 carried, 2 is added.
        AddWater(m_Spawner.WaterSpawnAmount - m_Water);

        readyForNextAction();
        // Start expert work if Waterguy has expert actions left.
        if (m_ExpertType == ExpertType.Water && ActionCount > 0)
        {
            StartExpertWork();
        }

        // The reservation is cleared and the spawner signalled only after readyForNextAction; a
        // Waterstand registered on the spawner frees a refill slot on this signal.
        m_Spawner.clearSpawnReservation(this);
        m_Spawner.OnWaterSpawnEnd();
        m_Spawner = null;
        m_LockedToPump = false;
    }

    public void haltWaterSpawn()
    {
        // Only a pending refill at home is undone, clearing its reservation and moving the carrier
        // on; the bar is closed either way.
        if (m_isAtHome && IsInvoking("respawn"))
        {
            m_Spawner.clearSpawnReservation(this);
            CancelInvoke("respawn");
            readyForNextAction();
        }

        if(progressBar != null)
        {
            progressBar.OnFinishMove();
        }
    }

    protected override void OnBoatArrivesLeaves(CreatureBase creature)
    {
        // Reacts only to other creatures and only while idle, re-running the next-action choice.
        if (this == creature)
        {
            return;
        }

        if (Busy)
        {
            return;
        }

        startNextAction();
    }

    protected override void Step()
    {
        base.Step();

        // Each step raises the burglar notice while any burglar is active.
        if (GameWorld.Instance.AreAnyBurglarsActive())
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesBurglar, this);
        }
    }

    public bool IsStuckHome()
    {
        Waterstand waterstand = m_Home.GetComponent<Waterstand>();

        // True for a carrier counted as home and not refilling while its stand has
        // OnActionFinished pending, the same case in which readyForNextAction stops early.
        if (waterstand != null && IsAtHome && waterstand.IsInvoking("OnActionFinished"))
        {
            return true;
        }

        return false;
    }

    protected override void OnOutroDialogue()
    {
        setIdle();
        m_data = null;
        // A pending refill is cancelled so no water is added and no task started during the outro.
        if (IsInvoking("respawn"))
        {
            CancelInvoke("respawn");
        }
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();
        if (IsInvoking("respawn"))
        {
            CancelInvoke("respawn");
        }
    }

    protected override void addScore(ObjectBase obj)
    {
        float score = obj.ObjectLevelObject.Balance.Score;

        // DoubleCoins doubles the balance score; a zero score is not reported.
        if (BonusMenu.DoubleCoins)
        {
            score *= 2.0f;
        }

        if (score != 0.0f)
        {
            GameWorld.Instance.addToScore(score);
        }
    }

    public override void StartExpertWork()
    {
        if (m_ExpertType == ExpertType.Water)
        {
            List<Plant> WaterPlants;
            GetWaterPlantsList(out WaterPlants);
            if (WaterPlants.Count != 0)
            {
                Plant target;
                // Only a plant with no creature already sent is started, and only then is an
                // expert action used up.
                FindShortestPath(out target, WaterPlants);
                if(target != null && !target.areAnyCreaturesSent())
                {
                    target.startAction(this, false, 0f);
                    target.SwitchChainTick(true);
                    ActionCount--; 
                }
                
            }

            // The counter label on the home is refreshed whether or not an action was started.
            TMPro.TextMeshPro NumberOfActions = m_Home.GetComponentInChildren<TMPro.TextMeshPro>();
            if (NumberOfActions != null)
            {
                NumberOfActions.text = "Actions : " + ActionCount;
            }
        }

        base.StartExpertWork();
    }

    private void FindShortestPath(out Plant plant, List<Plant> waterPlants)
    {
        plant = null;
        float minimumDistance = float.MaxValue;

        foreach (Plant p in waterPlants)
        {
            // Plants needing no more water are skipped; the first candidate seeds the minimum and
            // ties keep the earlier plant.
            if (p.getRemainingWaterCost() <= 0)
            {
                continue;
            }

            if (plant == null)
            {
                plant = p;
                findPath(plant, true, false);
                minimumDistance = m_cachedDistanceToTarget;
            }
            else
            {
                findPath(p, true, false);
                if (minimumDistance > m_cachedDistanceToTarget)
                {
                    minimumDistance = m_cachedDistanceToTarget;
                    plant = p;
                }
            }
        }
    }

    private void GetWaterPlantsList(out List<Plant> WaterPlants)
    {
        WaterPlants = new List<Plant>();
        foreach (Plant plant in GameWorld.Instance.m_AllPlants)
        {
            // A plant is gathered when its balance has a negative Water value; plants lacking a
            // level object or balance are skipped.
            if (plant.ObjectLevelObject != null)
                if (plant.ObjectLevelObject.Balance != null)
                    if (plant.ObjectLevelObject.Balance.Water < 0)
                    {
                        WaterPlants.Add(plant);
                    }
        }
    }
}
