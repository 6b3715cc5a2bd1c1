/*
 * Drives a worker creature through finishing actions. It scores the object, then either banks
 * resources at once or carries them. It then picks what to do next: an expert task, the next
 * chained task, a storage run or a return home. Thief mode adds an escape run back to a starting
 * field at doubled speed, which ends on arrival. Resource and workbench experts choose work by
 * first finding the least-stocked resource types. They then take the nearest eligible obstacle for
 * those types, widening the type list when nothing is reachable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Worker : CreatureBase {
    public Worker() {
        // The backing field is declared further down, but the constructor already sets it true.
        this.m_CanBePickpocket = true;
    }

    protected bool m_IsBonusWorker;
    private bool m_bThiefModeEscaping = false;
    private Field m_ThiefModeStartingPosition = null;
    public bool IsBonusWorker {
        get {
            return this.m_IsBonusWorker;
        }
        set {
            this.m_IsBonusWorker = value;
        }
    }
    private bool m_CanBePickpocket;
    public bool CanBePickpocket { get { return this.m_CanBePickpocket; } }

    protected override void Awake() {
        base.Awake();
        tag = "Worker";
        m_HumanResourceType = HumanResourceType.Worker;
    }

    /// <summary>
    /// The id is non-null only in explora, coin frenzy, thief or animal frenzy mode and only with a
    /// home; a home named "Hut3" gives "Hut3_worker".
    /// </summary>
    public override string UniqueID {
        get {
            GameWorld gw = GameWorld.Instance;
            if (!gw.ExploraMode && !gw.CoinFrenzy && !gw.ThiefMode && !gw.AnimalFrenzy)
                return null;
            if (m_Home == null)
                return null;
            return m_Home.name + "_worker";
        }
    }
    public override void Save(StateContext ctx) {
        base.Save(ctx);
        // The parent field's position is written as "x y z" so Load can parse it back and match
        // the field.
        ctx["field"] = string.Format("{0} {1} {2}",
            m_ParentField.transform.position.x,
            m_ParentField.transform.position.y,
            m_ParentField.transform.position.z);
    }

    public override void Load(StateContext ctx) {
        base.Load(ctx);
        // update position
        transform.position = Utils.ToVector3(Convert.ToString(ctx["field"]));
        // A field matches only if its position equals the loaded one exactly. If several match,
        // the last found wins; if none match, ParentField is left unchanged.
        foreach (Field f in Field.FindObjectsOfType<Field>()) {
            if (f.transform.position == transform.position) {
                ParentField = f;
            }
        }
        Debug.Log("Worker loaded");
    }

    /// <summary>
    /// The checks run in priority order: boat, then glider, then carrying.
    /// </summary>
    public override string getRunAnimationName() {
        if (InBoat != null) return "Paddling";
        if (InGlider) return "Fly";
        if (isCarrying()) return "Carry";
        return "Run";
    }

    public override void OnActionFinished(ObjectBase obj) {
        // Once the level is finished, the worker does no further work here.
        if (GameWorld.Instance.IsLevelFinished)
            return;
        base.OnActionFinished(obj);

        if (!obj.IgnoreGoal()) {
            addScore(obj);
        }

        var givesRes = obj.canGiveResources();
        // A value of -1 means the object gives no resources. In explora mode resources are banked
        // immediately and the worker is freed. Other modes make the worker carry the object.
        if (givesRes != -1) {
            // if level type is Explora, add resource to GameWorld.Resources, no token is set
            // otherwise set carrying object
            if (GameWorld.Instance.ExploraMode) {
                Singleton<AudioManager>.Instance.PlayFX("g_worker_store", transform);
                Singleton<ResourceManager>.Instance.AddResources(obj.getObjectCosts(), gameObject);
                Singleton<ResourceManager>.Instance.AddSpecialResources(obj.getObjectSpecialCosts(), gameObject);
                this.Busy = false;
                obj.GaveResource = true;
            } else {
                SetCarryingObject(obj, givesRes);
            }
        } else if (obj.ObjectLevelObject.Balance.ScoreExtra > 0) {
            // Coin objects give their special resources without the store sound.
            if (!obj.ObjectLevelObject.BalanceID.Contains("Coin"))
                Singleton<AudioManager>.Instance.PlayFX("g_worker_store", transform);
            Singleton<ResourceManager>.Instance.AddSpecialResources(obj.getObjectSpecialCosts(), gameObject);
            Busy = false;
        } else {
            Busy = false;
        }
        // A worker who is not carrying goes on to the next job. Experts search for new work and
        // fall back to going home when no target is found. Other workers start the next chained
        // task, or go home if there is none.
        if (!isCarrying()) {
            if (!m_BlockActions) {
                if (m_ExpertType != ExpertType.None) {
                    StartExpertWork();
                    if (m_TargetObj == null) {
                        goBackHome();
                    }
                } else if (!Singleton<ChainManager>.Instance.startNextChainedTask(this)) {
                    goBackHome();
                }
            } else {
                // While actions are blocked, only insect and security experts keep working; all
                // other workers head home.
                if (m_ExpertType == ExpertType.Insect || m_ExpertType == ExpertType.Security) {
                    StartExpertWork();
                    if (m_TargetObj == null) {
                        goBackHome();
                    }
                } else {
                    GotoHome();
                }
            }
        } else {
            // A carrying worker takes the load to the nearest storage, or heads home if none is
            // reachable.
            if (!goToClosestStorage()) {
                goBackHome();
            }
        }
    }

    /// <summary>
    /// A carrying worker heads straight home instead of taking the base behaviour. It is set idle
    /// if no route home exists.
    /// </summary>
    protected override bool goBackHome() {
        if (isCarrying()) {
            if (!GotoHome()) {
                setIdle();
                return false;
            }
        } else {
            return base.goBackHome();
        }
        return false;
    }

    /// <summary>
    /// On each step, thief mode checks the catch tolerance. Nearby burglars are notified while the
    /// worker can be stolen from, and scorpions and wolves while it can be dazed.
    /// </summary>
    protected override void Step() {
        base.Step();
        // thief mode stuff
        if (GameWorld.Instance.ThiefMode) {
            GameWorld.Instance.ThiefMode_CheckCatchToleration();
        }

        if (CanBeStolenFrom && GameWorld.Instance.AreAnyBurglarsActive()) {
            Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesBurglar, this);
        }

        if (CanBeDazed) {
            Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesScorpion, this);
            Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesWolf, this);
        }
    }

    protected override void OnOutroDialogue() {
        if (!IsAtHome) {
            // Retargeting the parent field and clearing the target and path stops the current
            // movement. The pending GotoHome call is also cancelled, so it cannot restart the trip
            // during the outro.
            m_TargetField = m_ParentField;
            m_TargetObj = null;
            m_path = null;
            if (this.IsInvoking("GotoHome"))
                this.CancelInvoke("GotoHome");
            setIdle();
            ChangeVisibility(true);
        }
    }

    public bool ThiefModeEscaping {
        get { return this.m_bThiefModeEscaping; }
        set { this.m_bThiefModeEscaping = value; }
    }

    public Field ThiefModeStartingPosition {
        get { return this.m_ThiefModeStartingPosition; }
        set { this.m_ThiefModeStartingPosition = value; }
    }

    public void ThiefModeEscape() {
        GameWorld.Instance.ThiefModeTrophyCaughtCounter++;
        // Escaping is set before UpdateSpeed so that the doubled speed applies to this run.
        this.ThiefModeEscaping = true;
        this.UpdateSpeed();
        this.Goto(this.ThiefModeStartingPosition);
    }

    protected override void UpdateSpeed() {
        if (GameWorld.Instance.ThiefMode) {
            if (this.ThiefModeEscaping) {
                base.UpdateSpeed();
                // The speed is doubled only while escaping in thief mode; a base speed of 3
                // becomes 6.
                m_Speed *= 2;
            } else {
                base.UpdateSpeed();
            }

        } else {
            base.UpdateSpeed();
        }
    }

    protected override bool Goto_internal(ObjectBase target, Field field, float sendDelay = 0f) {
        if (GameWorld.Instance.ThiefMode) {
            // In thief mode the object being left is released before the new move. It is
            // unchained, its payment is recovered and its creature counters are reset.
            if (m_TargetObj != null) {
                m_TargetObj.Chained = false;
                m_TargetObj.RecoverPaymentForAction();
                m_TargetObj.resetCreatureCounters();
            }
        }

        return base.Goto_internal(target, field, sendDelay);
    }

    public override void OnArrival(Field target) {
        // Arrival ends the escape and restores normal speed before the base arrival handling runs.
        if (GameWorld.Instance.ThiefMode && ThiefModeEscaping) {
            ThiefModeEscaping = false;
            UpdateSpeed();
        }
        base.OnArrival(target);
    }

    public override void StartExpertWork() {
        // Only resource and workbench experts search for work. An action is started only when a
        // target is found, and ActionCount drops by one for each started action.
        if (m_ExpertType == ExpertType.Resource || m_ExpertType == ExpertType.Workbench) {
            List<ResourceType> resourceList = new List<ResourceType>();
            GetMinResource(ref resourceList);
            Obstacle obstacleToGo;
            FindShortestPath(out obstacleToGo, resourceList);
            if (obstacleToGo != null) {
                if (obstacleToGo is WorkBenchUniversal) {
                    WorkBenchUniversal bench = (obstacleToGo as WorkBenchUniversal);
                    // The first listed resource type that the universal bench offers sets its
                    // level. The level is the slot index plus one, with levels 2 and 3 swapped:
                    // slot 1 gives level 3 and slot 2 gives level 2. Matches past AvailableLevels
                    // leave the level unchanged.
                    foreach (ResourceType resType in resourceList) {
                        int resLevelToWorkOn = -1;
                        if (bench.AvailableResources.Contains((int)resType)) {
                            for (int i = 0; i < bench.AvailableLevels; i++) {
                                if (bench.AvailableResources[i] == (int)resType) {
                                    resLevelToWorkOn = i + 1;
                                    if (resLevelToWorkOn == 2) {
                                        resLevelToWorkOn = 3;
                                    } else if (resLevelToWorkOn == 3) {
                                        resLevelToWorkOn = 2;
                                    }
                                    break;
                                }
                            }
                        }
                        if (resLevelToWorkOn != -1) {
                            bench.ResourceLevel = resLevelToWorkOn;
                            break;
                        }
                    }
                }

                obstacleToGo.startAction(this);
                obstacleToGo.SwitchChainTick(true);
                ActionCount--;
            }

            // The action count text on the home is refreshed whether or not a target was found.
            TMPro.TextMeshPro ActionCountText = m_Home.GetComponentInChildren<TMPro.TextMeshPro>();
            if (ActionCountText != null) {
                ActionCountText.text = "Actions : " + ActionCount;
            }
        }
    }

    /// <summary>
    /// Candidates are gathered from the world lists for each listed resource type. If none is
    /// reachable, the list is widened with the next least-stocked types and the search runs again.
    /// A search that starts with all four types does not retry. For example, [1] fails, becomes [1,
    /// 3] and is searched again, and so on until four types have been tried.
    /// </summary>
    private void FindShortestPath(out Obstacle obstacleToGo, List<ResourceType> resTypeList, bool firstsearch = true) {
        List<Obstacle> resourcesToSearch = new List<Obstacle>();
        obstacleToGo = null;

        if (m_ExpertType == ExpertType.Resource) {
            foreach (ResourceType resType in resTypeList) {
                switch (resType) {
                    case ResourceType.Rock:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_RockResources);
                        break;
                    case ResourceType.Tool:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_ToolResources);
                        break;
                    case ResourceType.Seed:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_SeedResources);
                        break;
                    case ResourceType.Wood:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_WoodResources);
                        break;
                }
            }
        } else if (m_ExpertType == ExpertType.Workbench) {
            foreach (ResourceType resType in resTypeList) {
                switch (resType) {
                    case ResourceType.Rock:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_RockWorkbenches.ToArray());
                        break;
                    case ResourceType.Tool:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_ToolWorkbenches.ToArray());
                        break;
                    case ResourceType.Seed:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_SeedWorkbenches.ToArray());
                        break;
                    case ResourceType.Wood:
                        resourcesToSearch.AddRange(GameWorld.Instance.m_WoodWorkbenches.ToArray());
                        break;
                }
            }
        }
        float minDist = float.MaxValue;
        foreach (Obstacle obstacle in resourcesToSearch) {
            // Workbenches at level 0 are skipped.
            if (m_ExpertType == ExpertType.Workbench && obstacle is WorkBench && (obstacle as WorkBench).Level == 0) {
                continue;
            }
            // A candidate is kept only if isDead() returns true, no creature has been sent to it,
            // it is not being stolen and it is active in the hierarchy.
            if (!obstacle.isDead() || obstacle.areAnyCreaturesSent() || obstacle.IsBeingStolen || !obstacle.gameObject.activeInHierarchy) {
                continue;
            }
            // findPath sets m_cachedDistanceToTarget, so the distance is read only after a path
            // has been found.
            if (findPath(obstacle as ObjectBase, true, false) && minDist > m_cachedDistanceToTarget) {
                minDist = m_cachedDistanceToTarget;
                obstacleToGo = obstacle;
            }
        }

        if (obstacleToGo == null && firstsearch) {
            GetMinResource(ref resTypeList);
            FindShortestPath(out obstacleToGo, resTypeList, resTypeList.Count < 4 ? true : false);
        }
    }

    /// <summary>
    /// Scans resource types 0 to 3, skipping types already listed, and appends every type that
    /// shares the lowest stock. With stocks 5, 2, 2, 7 and an empty list, the result is [1, 2].
    /// Type 1 clears the earlier pick because 2 &lt; 5, and type 2 ties.
    /// </summary>
    private void GetMinResource(ref List<ResourceType> resTypeList) {
        List<ResourceType> minValueResTypeList = new List<ResourceType>();
        if (resTypeList == null) {
            resTypeList = new List<ResourceType>();
        }

        ResourceManager resManager = Singleton<ResourceManager>.Instance;
        int resourceCount;
        int minValue = -1;
        int minIndex = -1;

        for (int counter = 0; counter < 4; counter++) {
            resourceCount = resManager.GetResource((ResourceType)counter);
            if (resTypeList.Contains((ResourceType)counter)) {
                continue;
            }
            if (minIndex == -1 || resourceCount <= minValue) {
                if (resourceCount < minValue) {
                    minValueResTypeList.Clear();
                }
                minValueResTypeList.Add((ResourceType)counter);
                minIndex = counter;
                minValue = resourceCount;
            }
        }
        resTypeList.AddRange(minValueResTypeList);
    }

}
