/*
 * A level goal that counts toward a required amount and reports completion to the in-game menu.
 * Initialize must be called first, because it picks the counting mode, binds events and creates
 * the menu tile that UpdateText and completion use. Gather goals read their amount from the
 * resource stock. All other types count matching objects that finish an action and subtract
 * matching objects that are destroyed. UpdateInternal clamps the amount, completes or reopens the
 * goal and raises GoalUpdated.
 */
using UnityEngine;

public class Goal : StateBehaviour
{
    public enum GoalType
    {
        Heal,
        Gather,
    }

    protected string m_Text;
    public string m_Type;
    public string m_Subtype;
    protected int m_Amount;
    protected int m_AmountRequired;
    protected bool m_Completed;
    protected GoalType m_GoalType;

    public bool Completed { get { return this.m_Completed; } }
    public string Text { get { return this.m_Text; } }

    public GameObject m_GoalMenuTilePrefab;
    protected GoalMenuTile m_GoalMenuTile;

    /// <summary>
    /// UpdateText writes to the tile that Initialize creates, so Initialize has to run before this.
    /// </summary>
    private void Start()
    {
        this.m_Completed = false;
        this.UpdateText();
    }

    public virtual void Initialize(string type, string subtype, int amountRequired, int indx = 0)
    {
        // Only "gather", in any letter case, selects Gather; every other type string is treated as
        // Heal.
        if (string.Equals(type, "gather", System.StringComparison.OrdinalIgnoreCase))
        {
            this.m_GoalType = GoalType.Gather;

            Singleton<EventManager>.Instance.Bind(GameEvent.ResourceChanged, this, delegate(object param)
            {
                this.UpdateInternal();
            });
        }
        else
        {
            EventManager eventManager = Singleton<EventManager>.Instance;
            eventManager.Bind(GameEvent.ObjectActionFinish, this, delegate(object param)
            {
                this.Increment(param as ObjectBase);
            });
            eventManager.Bind(GameEvent.ObjectDestroyed, this, delegate (object param)
            {
                this.Decrement(param as ObjectBase);
            });
            this.m_GoalType = GoalType.Heal;
        }
        this.m_Type = type;
        this.m_Subtype = subtype;
        this.m_AmountRequired = amountRequired;
        this.m_Amount = 0;
        this.m_Completed = false;

        if (this.m_GoalMenuTilePrefab != null)
        {
            this.m_GoalMenuTile = (GameObject.Instantiate(this.m_GoalMenuTilePrefab) as GameObject).GetComponent<GoalMenuTile>();
            this.m_GoalMenuTile.SetCounter(this.m_Amount, amountRequired);
            this.m_GoalMenuTile.SetIcon(this.m_Subtype);
            this.m_GoalMenuTile.SetIndex(indx);
            this.m_GoalMenuTile.transform.SetParent(this.transform);
        }
        else
            Debug.LogError("Goal:Initialize(): GoalMenuTile prefab not attached");
    }

    public override string UniqueID
    {
        get
        {
            return string.Format("{0}_{1}_{2}", this.m_Type, this.m_Subtype, this.m_AmountRequired);
        }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["completed"] = this.m_Completed;
        ctx["amount"] = this.m_Amount;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        // Completed is not read back here; UpdateInternal recomputes it from the restored amount
        // and can run OnComplete again.
        this.m_Amount = System.Convert.ToInt32(ctx["amount"]);
        this.UpdateInternal();
    }

    private void OnDestroy()
    {
        if ((bool)Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);
    }

    private void OnComplete()
    {
        AudioManager audioMan = AudioManager.Instance;

        // Stops every playing instance so that only one completion sound starts.
        while (audioMan.IsPlayingFX("g_goal_complete"))
        {
            audioMan.StopFX("g_goal_complete");
        }

        audioMan.PlayFX("g_goal_complete");

        IngameMenu menu = IngameMenu.Instance;
        // The level ends only when every goal reports complete; in thief mode the outro dialogue
        // is shown instead.
        if (menu.AreGoalsCompleted())
        {
            if (GameWorld.Instance.ThiefMode)
            {
                menu.ShowOutroDialogue();
            }
            else
            {
                GameWorld.Instance.OnLevelFinished();
            }
        }

        this.m_GoalMenuTile.SetComplete(true);
    }

    public virtual void UpdateInternal()
    {
        if (this.m_GoalType == GoalType.Gather)
        {
            ResourceManager resourceMan = ResourceManager.Instance;
            // The gather amount is the current stock, so spending resources can drop it below the
            // target and reopen the goal.
            this.m_Amount = resourceMan.GetResource(resourceMan.ConvertToResource(this.m_Subtype));
        }

        if (this.m_Amount >= this.m_AmountRequired)
        {
            // Example for Heal: with 5 required, a sixth match stays at 5, and one destruction
            // then gives 4 and reopens the goal.
            this.m_Amount = this.m_AmountRequired;

            // Completion fires once per transition; Reopen clears the flag so it can fire again.
            if (!this.m_Completed)
            {
                this.m_Completed = true;

                this.OnComplete();
            }
        }
        else if (this.m_Completed)
        {
            this.Reopen();
        }

        this.UpdateText();
        Singleton<EventManager>.Instance.Trigger(GameEvent.GoalUpdated, this);
    }

    private void Reopen()
	{
		this.m_Completed = false;
		this.m_GoalMenuTile.SetComplete(false);

        // Reopening plays the menu's goal effect.
        GameObject fx = GameObject.Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
        PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());
    }

    public void UpdateText()
    {
        this.m_Text = Singleton<LangManager>.Instance.GetGoalText(this.m_Type, this.m_Subtype, this.m_Amount, this.m_AmountRequired);
        this.m_GoalMenuTile.SetCounter(this.m_Amount, this.m_AmountRequired);
    }

    public void Increment(ObjectBase obj)
    {
        LevelObject level = obj.gameObject.GetComponent<LevelObject>();
        BalanceManager.ObjectData balance = level.Balance;

        bool add = false;
        // Objects that still owe water, and objects flagged to ignore goals, never count.
        if (obj.getRemainingWaterCost() != 0)
            return;
        if (obj.IgnoreGoal())
            return;
        // An empty subtype matches every object; otherwise the balance ID, base ID or whole goal
        // type must match.
        if (this.m_Subtype == string.Empty || this.m_Subtype == level.BalanceID || this.m_Subtype == balance.BaseId || balance.GoalType == this.m_Subtype)
            add = true;

        // A goal type can list several words, so "tree bush" also matches the subtype "bush".
        string[] level2 = balance.GoalType.Split(' ');
        foreach (string s in level2)
        {
            if (s == m_Subtype)
                add = true;
        }

        if (add)
        {
            this.m_Amount++;
            this.UpdateInternal();
        }
    }

    public void Decrement(ObjectBase obj)
    {
        LevelObject level = obj.gameObject.GetComponent<LevelObject>();
        BalanceManager.ObjectData balance = level.Balance;

        bool remove = false;
        // Uses the same matching as Increment, but without the IgnoreGoal check.
        if (obj.getRemainingWaterCost() != 0)
            return;
        if (this.m_Subtype == string.Empty || this.m_Subtype == level.BalanceID || this.m_Subtype == balance.BaseId || balance.GoalType == this.m_Subtype)
            remove = true;

        string[] level2 = balance.GoalType.Split(' ');
        foreach (string s in level2)
        {
            if (s == m_Subtype)
                remove = true;
        }

        if (remove)
        {
			// Seedstands are destroyed (Decremented) when transforming from Lv2 to Lv3, these events below are to prevent seedstands from twice incrementing 
			// the goalamount when they are level up
			if (level.BalanceID == "SeedStand3")
			{
				Stand stand = level.GetComponent<Stand>();
				if (stand != null && stand.Level < 3)
				{
					return;
				}
			}

            this.m_Amount--;
            this.UpdateInternal();
        }
    }

    public void PlayGoalEffect(ParticleSystem fx)
    {
        // Runs the effect as a coroutine on this goal, so it stops if the goal's object is
        // destroyed.
        StartCoroutine(Utils.PlayEffect(fx, true));
    }
}
