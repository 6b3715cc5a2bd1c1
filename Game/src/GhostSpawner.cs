/*
 * Keeps a fixed pool of pre-created ghosts at its position and releases them on a random timer
 * once a ghost hunter is active and the path is clear. Start builds the pool. SpawnGhost takes
 * ghosts from the end of the list and reschedules itself while it is below both the spawn limit
 * and the world ghost limit. GhostKilled puts killed ghosts back and restarts the timer if it had
 * stopped at the limit. Only the two activation flags are saved, and Load replays them through the
 * same handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostSpawner : StateBehaviour
{
    public GameObject m_SpawnPrefab;
    private bool m_SpawnerActive;
    private bool m_HunterActive;
    private bool m_PathClear;
    private int m_SpawnChance;
    private int m_SpawnLimit;
    private float m_SpawnTimeMin, m_SpawnTimeMax;
    private List<Ghost> m_Ghosts;
    private int m_GhostsSpawned;
    private Field ParentField;

    protected void Start()
    {
        Utils.SetVisible(gameObject, false);
        
        m_Ghosts = new List<Ghost>();
        m_SpawnerActive = false;
        m_HunterActive = false;
        m_PathClear = false;

        // All three values come from level data; a missing one is logged and stays at zero.
        DynamicFields dynamicFields = GetComponent<DynamicFields>();
        if (dynamicFields != null)
        {
            if (dynamicFields.HasField("spawnchance"))
                m_SpawnChance = Utils.ToInt(dynamicFields.GetValue("spawnchance"));
            else
                Debug.LogError("Ghost spawner error: no spawnChance value set");

            if (dynamicFields.HasField("spawnlimit"))
                m_SpawnLimit = Utils.ToInt(dynamicFields.GetValue("spawnlimit"));
            else
                Debug.LogError("Ghost spawner error: no spawnLimit value set");

            if (dynamicFields.HasField("spawntime"))
            {
                Vector2 vec = Utils.ToVector2(dynamicFields.GetValue("spawntime"));
                m_SpawnTimeMin = vec.x;
                m_SpawnTimeMax = vec.y;
            }
            else
                Debug.LogError("Ghost spawner error: no spawnTime values set");
        }

        m_GhostsSpawned = 0;
        // Needs a spawn limit of at least one, since ParentField is read from the first pooled
        // ghost.
        for (int i = 0; i < m_SpawnLimit; i++)
        {
            this.m_Ghosts.Add(this.SpawnCreature());
        }
        ParentField = m_Ghosts[0].ParentField;

        // Both handlers stay bound until OnDestroy unbinds them.
        Singleton<EventManager>.Instance.Bind(GameEvent.GhostHunterActive, this, delegate(object param)
        {
            this.OnGhostHunterActive();
        });
        Singleton<EventManager>.Instance.Bind(GameEvent.GhostCanRestartSpawn, this, delegate (object param)
        {
            this.OnGhostCanRestartSpawn();
        });
    }

    public override string UniqueID
    {
        get
        {
            return string.Format("{0}_{1}_{2}", base.name, base.transform.position.x, base.transform.position.y);
        }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["hunterActive"] = m_HunterActive;
        ctx["pathClear"] = m_PathClear;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);

        // Calling the handlers, rather than setting the fields, also starts spawning when both
        // restored flags are true.
        if (System.Convert.ToBoolean(ctx["hunterActive"]))
            this.OnGhostHunterActive();

        if (System.Convert.ToBoolean(ctx["pathClear"]))
            this.onPathClear();
    }

    private Ghost SpawnCreature()
    {
        GameObject newObject = Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;
        Ghost ghost = newObject.GetComponent<Ghost>();
        // Setting the home routes this ghost's death back to GhostKilled and gives it a null
        // UniqueID.
        ghost.setHome(this.GetComponent<HomeObject>());
        ghost.SwitchToAttackMode();
        // Pooled ghosts start hidden, fully faded out and not alive until SpawnGhost releases
        // them.
        ghost.IsAlive = false;
        Utils.SetVisible(ghost.gameObject, false);
        Utils.LeanFadeTo(ghost.gameObject, 0.0f, 0.0f, true, true);
        return ghost;
    }

    public void onPathClear()
    {
        this.m_PathClear = true;
        this.CheckIfAbleToSpawn();
    }

    private void OnGhostHunterActive()
    {
        this.m_HunterActive = true;
        this.CheckIfAbleToSpawn();
    }

    public void CheckIfAbleToSpawn()
    {
        // Spawning needs both conditions, so whichever arrives second activates the spawner.
        if (this.m_HunterActive && m_PathClear)
            this.ActivateSpawner();
    }

    public void ActivateSpawner()
    {
        // This guard stops a second activation from starting a parallel timer chain.
        if (this.m_SpawnerActive)
            return;

        this.m_SpawnerActive = true;
        this.BeginGhostSpawnEvent();
    }

    private void OnGhostCanRestartSpawn()
    {
        // Restarts only when no spawn is pending, so this event never doubles the timer.
        if (!this.IsInvoking("SpawnGhost"))
            this.BeginGhostSpawnEvent();
    }

    private void BeginGhostSpawnEvent()
    {
        // Example: a spawn time of (5, 10) waits a random 5 to 10 seconds.
        float time = Random.Range(this.m_SpawnTimeMin, this.m_SpawnTimeMax);
        this.Invoke("SpawnGhost", time);
    }

    private void SpawnGhost()
    {
        if (this.m_GhostsSpawned < m_SpawnLimit && !GameWorld.Instance.IsGhostLimitReached())
        {
            // The integer overload returns 0 to 98, so a spawn chance of 30 succeeds on 30 of 99
            // rolls, and a chance of 99 or more always succeeds.
            float chance = Random.Range(0, 99);
            if (m_SpawnChance > chance)
            {
                // Takes the last ghost in the pool; GhostKilled appends, so the list works as a
                // stack.
                Ghost ghost = this.m_Ghosts[this.m_Ghosts.Count-1];
                this.m_Ghosts.RemoveAt(this.m_Ghosts.Count-1);
                ghost.transform.position = transform.position;
                ghost.ParentField = ParentField;
                Utils.SetVisible(ghost.gameObject, true);
                Utils.LeanFadeTo(ghost.gameObject, 1.0f, 0.5f, true, true);
                GameWorld.Instance.OnGhostSpawn();
                this.m_GhostsSpawned++;
                // The reset comes after positioning and showing, so random movement starts from
                // the spawner's field.
                ghost.ResetAttackGhost();
            }
        }

        // A failed roll still reschedules. Once either limit is hit, the chain stops until
        // GhostKilled or GhostCanRestartSpawn restarts it.
        if (this.m_GhostsSpawned < m_SpawnLimit && !GameWorld.Instance.IsGhostLimitReached())
            this.BeginGhostSpawnEvent();
    }

    public void GhostKilled(Ghost ghost)
    {
        // Checked before the decrement: the count sits at the limit only when SpawnGhost stopped
        // rescheduling, so the timer restarts exactly then.
        if (this.m_GhostsSpawned == this.m_SpawnLimit)
            this.BeginGhostSpawnEvent();

        this.m_GhostsSpawned--;
        Utils.SetVisible(ghost.gameObject, false);
        Utils.LeanFadeTo(ghost.gameObject, 0.0f, 0.0f, true, true);
        this.m_Ghosts.Add(ghost);
        GameWorld.Instance.OnGhostKilled();
    }

    protected void OnDestroy()
    {
        if (this.m_Ghosts != null)
        {
            // Only ghosts currently in the pool are in this list; released ghosts are not covered.
            foreach (Ghost ghost in this.m_Ghosts)
            {
                Destroy(ghost);
            }
        }

        if ((bool)Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);
    }
}
