/*
 * Building that houses one automatic hunter and measures its work in actions. Its state moves from
 * NotBuild to Ready once its level is above zero, then to Active when a finished action refills
 * the counter to m_MaxActions and sends the hunter to m_FieldToWatch. It drops back to Ready when
 * the counter reaches zero. The action count is kept in the counter child's frame, and the lamp
 * child's frame is 0 for off, 1 for red and 2 for green.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a creature with the field it reached; AutoAnimalHunter casts the WolfArrivedOnField
/// parameter to this type.
/// </summary>
public class CreatureOnField
{
    public Field Field;
    public CreatureBase Creature;
}

public class AutoShack : Creaturestand
{
    public enum AutoShackState
    {
        NotBuild,
        Ready,
        Active,
    };

    protected CreatureBase m_AutoWorker;
    [SerializeField] private int m_MaxActions = 5;

    private bool m_IsWorkerAtHome = false;

    /// <summary>
    /// The hunter waits on m_FieldToWatch, and a wolf on that field or on any field in
    /// m_FieldsToWatch can be claimed.
    /// </summary>
    public Field m_FieldToWatch;
    public List<Field> m_FieldsToWatch;

    private FrameAssist m_CounterAssist;
    private FrameAssist m_LampAssist;
    private AutoWorkerHireCost m_HireCostAssist;

    private AutoShackState m_State = AutoShackState.NotBuild;

    [SerializeField] private int m_ActionOnPreBuild;
    public int m_CustomAutoWorkerWorkTime;

    public HomeObject Home
    {
        get { return m_HomeObject; }
    }

    /// <summary>
    /// Counts as dead whenever any action of a full hire has been used; for example, 4 of 5 actions
    /// left.
    /// </summary>
    public override bool isDead()
    {
        return ActionsLeft < m_MaxActions;
    }

    public bool IsWorkerAtHome
    {
        get { return m_IsWorkerAtHome; }
        set { m_IsWorkerAtHome = value; }
    }

    public int ActionsLeft
    {
        get { return m_CounterAssist.Frame; }
        set { m_CounterAssist.Frame = value; }
    }

    public AutoShackState State
    {
        get { return m_State; }
        set { m_State = value; }
    }

    protected override void Awake()
    {
        State = AutoShackState.NotBuild;

        // Both children must exist under these names; they stay hidden until switchToWorking shows
        // them.
        m_CounterAssist = transform.FindChild("ActionCounter").GetComponent<FrameAssist>();
        m_LampAssist = transform.FindChild("Lamp").GetComponent<FrameAssist>();
        
        m_CounterAssist.gameObject.SetActive(false);
        m_LampAssist.gameObject.SetActive(false);

        m_HireCostAssist = GetComponent<AutoWorkerHireCost>();
        IsWorkerAtHome = true;
        
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        m_HomeObject = GetComponent<HomeObject>();
        m_HomeObject.ParentField = ParentField;

        setLevel(m_FrameAssist.Frame, true);

        if (m_level > 0)
        {
            SpawnCreature();

            if (m_ActionOnPreBuild > 0)
            {
                LightGreen();
                // The prebuilt count is clamped to the hire size, so 8 with a maximum of 5 gives
                // 5.
                ActionsLeft = Mathf.Clamp(m_ActionOnPreBuild, 0, m_MaxActions);
                State = AutoShackState.Active;
                m_AutoWorker.Goto(m_FieldToWatch);
            }
        }
    }

    protected override void setLevel(int level, bool init)
    {
        if (level > 0)
        {
            // Only the first level moves the state from NotBuild to Ready, and an Active shack
            // keeps its state when the level is applied again.
            if (State == AutoShackState.NotBuild)
            {
                State = AutoShackState.Ready;
            }

            switchToWorking();
        }
        base.setLevel(level, init);
    }

    public override void Load(StateContext ctx)
    {
        int level = Convert.ToInt32(ctx["level"]);

        // Calls SpawnCreature once per level gained, but its null guard still leaves at most one
        // hunter.
        for (int i = m_level; i < level; i++)
        {
            SpawnCreature();
        }    
        
        base.Load(ctx);
    }

    protected override void OnActionFinish()
    {
		// The state is checked before the base call, so only a finished build from NotBuild counts
		// toward the trophy and later hires skip it.
		if (State == AutoShackState.NotBuild)
        {
            SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
            profile.TrophyData.TrophyAutoHunterCount++;

            SocialManager socialManager = Singleton<SocialManager>.Instance;
            if(Singleton<SocialManager>.Instance.IsProgressive)
            {
                float progress = profile.TrophyData.TrophyAutoHunterCount;
                float target = Singleton<BalanceManager>.Instance.GetTrophyByRealId ("trophyRealExpertHunter").TrophyForGold;
                // Progress is a percentage of the balance target, capped at 100; with a target of
                // 25, a count of 10 reports 40.
                float clampedPercentage = Mathf.Clamp (progress / target * 100f, 0f, 100f);
                socialManager.ReportAchievement ("trophyRealExpertHunter", clampedPercentage, true);
            }

            // Tiers unlock only on the exact counts 1, 10 and 25; without progressive reporting,
            // the achievement is reported complete at 25.
            switch (profile.TrophyData.TrophyAutoHunterCount)
            {
                case 1:
                    profile.UnlockTrophy("trophyRealExpertHunter", 1);
                    break;
                case 10:
                    profile.UnlockTrophy("trophyRealExpertHunter", 2);
                    break;
                case 25:
                    profile.UnlockTrophy("trophyRealExpertHunter", 3);
                    if(!Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        socialManager.ReportAchievement ("trophyRealExpertHunter", 100, true);
                    }
                    break;
            }
        }

        base.OnActionFinish();
        // Every finished action refills the counter to the full amount, whatever was still left,
        // and sends the hunter out.
        ActivateAutoWorker();
    }

    protected override void SpawnCreature(bool init = false)
    {
        // The null guard keeps this to one hunter; it appears on the north neighbour field, but it
        // takes the shack's field as its parent and starts at home.
        if (m_AutoWorker == null)
        {
            GameObject autoWorker = Instantiate(m_spawnPrefab, ParentField.getNeighbor(D.NORTH).GetComponent<Transform>().position, Quaternion.identity) as GameObject;
            CreatureBase autoPawn = autoWorker.GetComponent<CreatureBase>();

            autoPawn.setHome(m_HomeObject);
            autoPawn.ParentField = ParentField;

            m_AutoWorker = autoPawn;
            autoPawn.IsAtHome = true;
        }
    }

    protected void ActivateAutoWorker()
    {
        LightGreen();
        ActionsLeft = m_MaxActions;
        State = AutoShackState.Active;
        m_AutoWorker.Goto(m_FieldToWatch);
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();

        // On a happy ending, a hunter still at home is made visible and set happy, while one out
        // in the fields is left as it is.
        if (Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd && m_AutoWorker != null)
        {
            Worker host = m_AutoWorker as Worker;
            if (host != null && host.IsAtHome)
            {
                host.ChangeVisibility(true);
                host.IsAtHome = false;
                host.setHappy();
            }
        }
    }

    protected override void OnOutroDialogue()
    {
        if (m_AutoWorker != null && !m_AutoWorker.IsAtHome)
        {
            m_AutoWorker.Dazed = true;
        }
    }

    public void OnWorkerActionStart()
    {
        Debug.Log("--");

        // Runs when the hunter claims a wolf; at zero the lamp turns red and the shack returns to
        // Ready, so it can be hired again.
        ActionsLeft--;
        if (ActionsLeft <= 0)
        {
            LightRed();
            m_State = AutoShackState.Ready;
        }
    }

    private void OnTimeoutEnd()
    {
        LightOff();
        State = AutoShackState.Ready;
    }

    public void LightRed()
    {
        Singleton<AudioManager>.Instance.PlayFX("shackClose", transform.position);
        m_LampAssist.Frame = 1;
    }

    public void LightGreen()
    {
        m_LampAssist.Frame = 2;
    }

    public void LightOff()
    {
        m_LampAssist.Frame = 0;
    }

    private void switchToWorking()
    {
        m_CounterAssist.gameObject.SetActive(true);
        m_LampAssist.gameObject.SetActive(true);

        switchSubType(m_originalBalanceID + "Build");
    }

    public override int[] getObjectCosts()
    {
       // The hire price applies once the shack is built and is either Ready or partly used; an
       // unbuilt shack and a full Active shack use the base costs.
       if( State == AutoShackState.Ready ||
           (State == AutoShackState.Active && ActionsLeft < m_MaxActions))
        {
            return m_HireCostAssist.getHireValues();
        }
        else
        {
            return base.getObjectCosts();
        }
    }

    public override int[] getObjectSpecialCosts()
    {
        return base.getObjectSpecialCosts();
    }

    protected override void scheduleAction()
    {
        // New actions are blocked only while the shack is Active with a full counter; in every
        // other state a build or hire can be scheduled.
        if (State == AutoShackState.NotBuild ||
            (State == AutoShackState.Ready) ||
            (State == AutoShackState.Active && ActionsLeft < m_MaxActions))
        {
            base.scheduleAction();
        }
    }
}
