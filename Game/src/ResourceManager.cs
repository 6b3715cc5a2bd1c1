/*
 * Tracks the player's stock of five ordinary resources and six special ones, along with per-type
 * lists of creatures, and applies costs and rewards to them. Ordinary counts live in Resource
 * objects, and each change is pushed to an on-screen frame. Special amounts sit in a plain array
 * and also drive time, score and the TNT and oxygen stands. Cost arrays use negative entries for
 * spending and positive entries for gains: the check and lacking methods test only negative
 * entries, the Add methods apply only positive ones, and SubtractAllResources applies negative
 * ones or, with reverse, refunds them. Initialize must run before any other call, and
 * InitializeResource then fills each ordinary slot for the current level.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ResourceManager : Singleton<ResourceManager> {
	/// <summary>
	/// Pairs one ordinary resource's count with the ResFrame that displays it. The frame is fixed
	/// at construction, and every Count assignment rewrites its label.
	/// </summary>
	public class Resource {
		public Resource(ResFrame resFrame){
			m_ResFrame = resFrame;
		} 
		public ResFrame m_ResFrame{get; private set;}

		public int Count {
			get {
				return count;
			}
			// Any assignment to Count, including += from callers, refreshes the frame's label
			// text, so counts should change through this property and not the field.
			set {
				count = value;
				m_ResFrame.LabelCount = count.ToString();
			}
		}
		
		/// <summary>
		/// Subtitle kind returned by GetMissingResourceSubtitleType when this resource is the one
		/// in short supply; InitializeResource sets it.
		/// </summary>
		public IngameSubtitles.SubtitleType ProblemType {
			get {
				return m_ProblemType;
			} set {
				m_ProblemType = value;
			}
		}
		
		/// <summary>
		/// Running total of amounts added through AddResources, including the AddOneRes bonus;
		/// nothing in this class lowers it when resources are spent.
		/// </summary>
		public int Gathered;
		private int count ;
		private IngameSubtitles.SubtitleType m_ProblemType;
		
		/// <summary>
		/// Blink runs as a coroutine on the frame's MonoBehaviour; CheckResources calls StopBlink
		/// on every slot before starting new blinks.
		/// </summary>
		public void Blink(){
			m_ResFrame.StartCoroutine(m_ResFrame.Blink());
		}
		
		public void StopBlink(){
			m_ResFrame.StopBlink();
		}
	}
	
	/// <summary>
	/// Ordinary resources indexed by (int)ResourceType, five slots. A slot stays null until
	/// InitializeResource fills it, and the loops over this array skip null slots.
	/// </summary>
	private Resource[] Res;
    /// <summary>
    /// Special-resource amounts indexed by (int)SpecialResourceType, six slots, starting at zero.
    /// </summary>
    private int[] SpecRes;

    /// <summary>
    /// One creature list per HumanResourceType index, ten slots. AddHumanResource creates each list
    /// on first use, so a null slot means no creature of that type was ever registered.
    /// </summary>
    private List<CreatureBase>[] m_HumanResourceBase;
    private sortCreaturesByDistanceToTarget m_HumanResourceComparer;
    private SaveData m_ProfileData;
	public static int[] Free = new int[5];
	
    private ResourceManager() 
    {
    }

    public List<CreatureBase>[] GetCreatureList()
    {
        return m_HumanResourceBase;
    }

	/// <summary>
	/// Allocates all storage and caches the current profile; calling it again discards every
	/// registered creature and resource.
	/// </summary>
	public void Initialize() {
		 Res = new Resource[5];
        SpecRes = new int[6];
        m_HumanResourceBase = new List<CreatureBase>[10];
        m_HumanResourceComparer = new sortCreaturesByDistanceToTarget();
        // The profile is cached here, so AddResources updates trophy progress on whichever profile
        // was loaded when Initialize ran.
        m_ProfileData = Singleton<SaveManager>.Instance.ProfileData;
    }

    /// <summary>
    /// Builds the Resource for one type from the level's starting amount. When no level is loaded
    /// it does nothing and leaves that slot null.
    /// </summary>
    public void InitializeResource(ResourceType type, ResFrame resFrame)
    {
        LevelManager.LevelData levelData = Singleton<LevelManager>.Instance.CurrentLevel;
        if (levelData == null)
        {
            return;
        }
        Resource resource = new Resource(resFrame);
        // A type not listed here is still stored, with Count 0 and the default ProblemType.
        switch (type)
        {
            case ResourceType.Tool:
                resource.Count = levelData.ToolMana;
                resource.ProblemType = IngameSubtitles.SubtitleType.NoTool;
                break;
            case ResourceType.Seed:
                resource.Count = levelData.SeedMana;
                resource.ProblemType = IngameSubtitles.SubtitleType.NoSeed;
                break;
            case ResourceType.Wood:
                resource.Count = levelData.WoodMana;
                resource.ProblemType = IngameSubtitles.SubtitleType.NoWood;
                break;
            case ResourceType.Rock:
                resource.Count = levelData.RockMana;
                resource.ProblemType = IngameSubtitles.SubtitleType.NoRock;
                break;
            case ResourceType.Cash:
                resource.Count = levelData.CashMana;
                resource.ProblemType = IngameSubtitles.SubtitleType.NoCash;
                break;
        }
        // Replaces any earlier Resource for this type, so calling twice rebinds the slot to the
        // new frame.
        Res[(int)type] = resource;
    }

    public override string UniqueID
    {
        get
        {
            return "resourceManager";
        }
    }

    /// <summary>
    /// Writes each existing resource under its ResourceType name. It then records what workers are
    /// carrying so that amount can be credited back on load.
    /// </summary>
    public override void Save(StateContext ctx)
    {
        for (int i = 0; i < Res.Length; i++)
        {
            if (Res[i] == null)
            {
                continue;
            }
            // The enum member name is the key, so Load must look up by the same names; renaming a
            // member changes the key.
            ctx[System.Enum.GetName(typeof(ResourceType), (ResourceType)i)] = Res[i].Count;
        }

        int[] costs = new int[5];
        int[] specialCosts = new int[6];

        // Costs carried by every Worker in the scene are summed per index, and a worker with a
        // null array adds nothing. For example, two workers carrying 2 and 3 at index 1 store 5
        // there.
        Worker[] workers = GameObject.FindObjectsOfType<Worker>();

        foreach(Worker worker in workers)
        {
            int[] carriedCost = worker.CarriedObjectCosts;
            int[] carriedSpecialCost = worker.CarriedObjectSpecialCosts;
            if (carriedCost != null)
            {
                for (int i = 0; i < costs.Length; ++i)
                {
                    costs[i] += carriedCost[i];
                }
            }
            if (carriedSpecialCost != null)
            {
                for (int i = 0; i < specialCosts.Length; ++i)
                {
                    specialCosts[i] += carriedSpecialCost[i];
                }
            }
        }
        ctx["costs"] = costs;
        ctx["specialCosts"] = specialCosts;
    }

    /// <summary>
    /// Restores counts by name, then passes the saved carried costs to AddResources and
    /// AddSpecialResources so what workers were carrying is added to stock. Only positive entries
    /// count, and those calls also play gain sounds and update trophy progress.
    /// </summary>
    public override void Load(StateContext ctx)
    {
        for (int i = 0; i < Res.Length; i++)
        {
            if (Res[i] == null)
            {
                continue;
            }
            // Convert.ToInt32 accepts whatever numeric type the context stored the count as.
            Res[i].Count = System.Convert.ToInt32(ctx[System.Enum.GetName(typeof(ResourceType), (ResourceType)i)]);
        }
        
        Singleton<ResourceManager>.Instance.AddResources((int[])ctx["costs"]);
        Singleton<ResourceManager>.Instance.AddSpecialResources((int[])ctx["specialCosts"]);
        OnResourceChanged();
    }
    
    public void OnResourceChanged()
    {
        Singleton<EventManager>.Instance.Trigger(GameEvent.ResourceChanged, null);
    }

    /// <summary>
    /// Registers a creature under its type and stamps it with its 1-based position at the time it
    /// was added: the third creature added of a type gets CreatureId 3.
    /// </summary>
    public void AddHumanResource(HumanResourceType type, CreatureBase creature)
    {
        int idx = (int)type;
        if (m_HumanResourceBase[idx] == null)
        {
            m_HumanResourceBase[idx] = new List<CreatureBase>();
        }
        m_HumanResourceBase[idx].Add(creature);
        creature.CreatureId = m_HumanResourceBase[idx].Count;
    }

    /// <summary>
    /// A type with no list yet reports false, even when amount is 0.
    /// </summary>
    public bool CheckHumanResource(HumanResourceType type, int amount)
    {
        if (m_HumanResourceBase[(int)type] == null)
        {
            return false;
        }
        return m_HumanResourceBase[(int)type].Count >= amount;
    }

    /// <summary>
    /// The list is picked by the creature's own CreatureType; removing a creature that is not in
    /// the list leaves it unchanged.
    /// </summary>
    public void SubtractHumanResources(CreatureBase creature)
    {
        HumanResourceType type = creature.CreatureType;
        if (m_HumanResourceBase[(int)type] == null)
            return;
        m_HumanResourceBase[(int)type].Remove(creature);
    }

    /// <summary>
    /// Returns false if any negative cost exceeds its stock; positive and zero entries pass. With
    /// blink, every slot's blinking is stopped first and each short slot then blinks. For example,
    /// Count 3 and cost -5 give 5 &gt; 3, so that slot blinks and the result is false.
    /// </summary>
    public bool CheckResources(int[] costs, bool blink = true)
    {
        bool result = true;
        for (int i = 0; i < Res.Length; i++)
        {
            if (Res[i] == null)
            {
                continue;
            }
            if (blink)
            {
                Res[i].StopBlink();
            }
            // The loop does not stop at the first shortage, so every short resource gets its
            // blink.
            if (costs[i] <= 0)
            {
                if (-costs[i] > Res[i].Count)
                {
                    if(blink)
                    {
                        Res[i].Blink();
                    }
                    result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns, per index, how much is missing, never negative. With Count 3 and cost -5 the result
    /// is -3 - (-5) = 2; with cost -2 or any positive cost it is 0. The result has the length of
    /// costs, and entries beyond Res.Length stay 0.
    /// </summary>
    public int[] GetLackingResources(int[] costs) {
        int[] lacking = new int[costs.Count()];
        for (int i = 0; i < Res.Length; i++) {
            if (Res[i] == null) {
                lacking[i] = 0;
                continue;
            }
            if (costs[i] > 0) {
                lacking[i] = 0;
            } else {
                if (-costs[i] > Res[i].Count) {
                    lacking[i] = -Res[i].Count - costs[i];
                } else {
                    lacking[i] = 0;
                }
            }
        }
        return lacking;
    }

    /// <summary>
    /// Returns the ProblemType of the first short resource in ResourceType index order, using the
    /// same shortage test as CheckResources, or None when nothing is short.
    /// </summary>
    public IngameSubtitles.SubtitleType GetMissingResourceSubtitleType(int[] costs) {
        for (int i = 0; i < Res.Length; i++) {
            if (Res[i] == null) {
                continue;
            }
            if (costs[i] > 0) {
                continue;
            }
            if (-costs[i] > Res[i].Count) {
                return Res[i].ProblemType;
            }
        }
        return IngameSubtitles.SubtitleType.None;
    }

    public int GetHumanResourceCount(HumanResourceType type)
    {
        int idx = (int)type;
        if (m_HumanResourceBase[idx] == null)
        {
            return 0;
        }
        return m_HumanResourceBase[idx].Count;
    }
	
	/// <summary>
	/// Total gathered through AddResources for this type; the slot must already be initialized.
	/// </summary>
	public int GetHumanGatheredResource(ResourceType type){
		return Res[(int)type].Gathered;
	}
	
	/// <summary>
	/// Sets the absolute count instead of adding to it, then raises the change event.
	/// </summary>
	public void ChangeResource(ResourceType type, int amount){
		Res[(int)type].Count = amount;
        OnResourceChanged();
	}

	/// <summary>
	/// An index outside the array or an uninitialized slot counts as enough and returns true.
	/// </summary>
	public bool CheckResource(ResourceType type, int amount){
		int index = (int)type;
        if (index < Res.Length && Res[index] != null)
        {
            return Res[index].Count >= amount;
        }
        return true;
	}

    /// <summary>
    /// With no Demostand in the world the check passes; otherwise the stand decides, given the
    /// IsClicked flag.
    /// </summary>
    public bool CheckTntCount(int amount, bool IsClicked)
    {
        if (GameWorld.Instance.Demostand == null)
            return true;
        return GameWorld.Instance.Demostand.CheckStandTNTCount(amount, IsClicked);
    }

    /// <summary>
    /// With no DiverStand the check passes; otherwise the stand decides.
    /// </summary>
    public bool CheckOxygenCount(int amount, bool IsClicked)
    {
        if (GameWorld.Instance.DiverStand == null)
            return true;
        return GameWorld.Instance.DiverStand.CheckStandOxygenCount(amount, IsClicked);
    }
	
	/// <summary>
	/// An uninitialized slot reads as 0.
	/// </summary>
	public int GetResource(ResourceType type){
        if (Res[(int)type] == null)
        {
            return 0;
        }
		return Res[(int)type].Count;
	}
	
	public int GetSpecialResource(SpecialResourceType type){
        return SpecRes[(int)type];
	}

    /// <summary>
    /// Adds each positive amount to its initialized slot and to the gathered total, counts it
    /// toward the resource trophy and plays a gain sound. Afterwards it updates achievement
    /// progress and trophy tiers, shows indicators at the source and raises the change event.
    /// Negative and zero entries are ignored, so a mixed cost array can be passed.
    /// </summary>
    public void AddResources(int[] amounts, GameObject source = null)
    {
        // Trophy total before this call. The tier checks below compare it with the new total, so
        // each tier unlocks only on the call that crosses it. For example, 95 plus 10 gives 105,
        // which crosses 100 and unlocks tier 1; a later call starting from 105 does not repeat it.
        int current = m_ProfileData.TrophyData.TrophyResourceCount;
        SocialManager social = Singleton<SocialManager>.Instance; 

		for (int i = 0; i < amounts.Length; i++) 
		{
			if(amounts[i] <= 0 || Res[i] == null)
            {
				continue;
            }
            // With the AddOneRes bonus, each positive entry gets one extra unit in stock and in
            // Gathered, but the trophy total below gets only the base amount.
            if (BonusMenu.AddOneRes)
            {
                Res[i].Count += amounts[i] + 1;
                Res[i].Gathered += amounts[i] + 1;
            }
            else
            {
                Res[i].Count += amounts[i];
                Res[i].Gathered += amounts[i];
            }

            m_ProfileData.TrophyData.TrophyResourceCount += amounts[i];

            // A gain sound that is already playing is not restarted, so several resources added in
            // one call produce one sound; cash has its own sound. The sound plays at the source's
            // position, or at the origin when there is no source.
            AudioManager am = Singleton<AudioManager>.Instance;
            if (i == (int)ResourceType.Cash)
            {
                if (!am.IsPlayingFX("g_resource_cash_gain"))
                    am.PlayFX("g_resource_cash_gain", (source == null ? Vector3.zero : source.transform.position));
            }
            else
            {
                if (!am.IsPlayingFX("g_resource_gain"))
                    am.PlayFX("g_resource_gain", (source == null ? Vector3.zero : source.transform.position));
            }
            
		}

        // Progress is the total divided by the trophy's TrophyForGold goal, times 100, clamped to
        // 0–100: 250 toward a goal of 1000 reports 25.
        if (Singleton<SocialManager>.Instance.IsProgressive)
        {
            float current_progress = m_ProfileData.TrophyData.TrophyResourceCount;
            float goal_progress = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealResources").TrophyForGold;
            float trophy_progress = Mathf.Clamp(((current_progress / goal_progress) * 100), 0.0f, 100.0f);
            social.ReportAchievement("trophyRealResources", trophy_progress, true);

        }

        // Indicators appear only when a source object is given, so the refunds in Load show none.
        if (source != null)
        {
            IngameMenu.Instance.SpawnResourceIndicators(source, amounts, null);
        }

        if (current < 100 && m_ProfileData.TrophyData.TrophyResourceCount >= 100)
        {
            m_ProfileData.UnlockTrophy("trophyRealResources", 1);
        }

        if (current < 1000 && m_ProfileData.TrophyData.TrophyResourceCount >= 1000)
        {
            m_ProfileData.UnlockTrophy("trophyRealResources", 2);
        }

        if (current < 10000 && m_ProfileData.TrophyData.TrophyResourceCount >= 10000)
        {
            m_ProfileData.UnlockTrophy("trophyRealResources", 3);
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealResources", 100, true);
        }

        // Once Rock, Seed, Tool and Wood together reach 15, TrophyAllowZeroTrophy is set; nothing
        // here clears it.
        if (GetResource(ResourceType.Rock) + GetResource(ResourceType.Seed) + GetResource(ResourceType.Tool) + GetResource(ResourceType.Wood) >= 15)
        {
            if( !GameWorld.Instance.TrophyAllowZeroTrophy )
            {
                GameWorld.Instance.TrophyAllowZeroTrophy = true;
            }

        }


        OnResourceChanged();
    }

    /// <summary>
    /// Adds positive amounts to the special stock, then routes specific kinds. Tool also goes into
    /// ordinary stock, Time changes the clock, Score adds points, and TNT and Oxygen go to their
    /// stands. The amounts array must reach every SpecialResourceType index read below.
    /// </summary>
    public void AddSpecialResources(int[] amounts, GameObject source = null)
    {
		for (int i = 0; i < amounts.Length; i++) 
		{
			if(amounts[i] <= 0)
            {
				continue;
            }
            SpecRes[i] += amounts[i];
		}

        int amounttool = amounts[(int)SpecialResourceType.Tool];
        if (amounttool > 0)
        {
            // The amount goes at index 4 of an ordinary cost array, so it lands in whichever
            // ResourceType has value 4. AddResources then applies its bonus, trophy and sound
            // handling and also raises the change event.
            int[] res = new int[]{0,0,0,0,amounttool};
			AddResources(res, source);
		}

        int amountTime = amounts[(int)SpecialResourceType.Time];
		if (amountTime > 0) 
		{
			GameWorld.Instance.ModifyTime(amountTime);
            if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_gain"))
                Singleton<AudioManager>.Instance.PlayFX("g_resource_time_gain", (source == null ? Vector3.zero : source.transform.position));
            IngameMenu.Instance.SpawnResourceIndicators(source, null, amounts);
		}

        int amountScore = amounts[(int)SpecialResourceType.Score];
		if (amountScore > 0) 
		{
            // DoubleCoins doubles only the score added to the world, not the SpecRes total updated
            // above.
            if (BonusMenu.DoubleCoins)
            {
                GameWorld.Instance.addToScore(amountScore * 2);
                 
            }
            else
            {
              	GameWorld.Instance.addToScore(amountScore);
				
            }
            IngameMenu.Instance.SpawnResourceIndicators(source, null, amounts);
        }

        // Both amounts are read before either is applied. Each positive one spawns its own
        // indicators and is passed to its stand with reverse set to false.
        int AmountTNT = amounts[(int)SpecialResourceType.TNT];
        int AmountOxygen = amounts[(int)SpecialResourceType.Oxygen];

        if (AmountTNT > 0)
        {
            IngameMenu.Instance.SpawnResourceIndicators(source, null, amounts);
            GameWorld.Instance.Demostand.CollectTNT(AmountTNT, false);
        }
        if (AmountOxygen > 0)
        {
            IngameMenu.Instance.SpawnResourceIndicators(source, null, amounts);
            GameWorld.Instance.DiverStand.CollectOxygen(AmountOxygen, false);
        }
        
        OnResourceChanged();
    }

    /// <summary>
    /// Applies the negative entries of both arrays as spending, or with reverse as a refund.
    /// Indicators and the change event follow only when at least one entry was applied, and
    /// indicators also need a source.
    /// </summary>
    public void SubtractAllResources(int[] amounts ,int[] amountsSpecial,bool reverse, GameObject source = null)
    {
        bool resourcesSubtracted = SubtractResources(amounts, reverse, source);        
        bool specialSubtracted = SubtractSpecialResources(amountsSpecial, reverse, source);
        if (resourcesSubtracted||specialSubtracted)
        {
			if(source != null){
            	IngameMenu.Instance.SpawnResourceIndicators(source, amounts, amountsSpecial, reverse, false);
			}
            OnResourceChanged();
        }
    }

    /// <summary>
    /// Adds each negative entry to its initialized slot, so a cost of -3 lowers Count by 3, or with
    /// reverse raises it by 3. Positive and zero entries are skipped, and Count is not clamped
    /// here. Returns whether any entry was applied.
    /// </summary>
    private bool SubtractResources(int[] amounts, bool reverse, GameObject source = null)
    {
        bool hasAmount = false;
        for (int i = 0; i < amounts.Length; i++)
        {
            if (amounts[i] >= 0 || Res[i] == null)
            { 
                continue; 
            }
            hasAmount = true;
            Res[i].Count += reverse ? -amounts[i] : amounts[i];
            
            // Cash changes play no sound. The other resources play the gain sound on a refund and
            // the spend sound otherwise, without restarting a sound already playing.
            if (reverse)
            {
                if (i != (int)ResourceType.Cash)
                {
                    if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_gain"))
                        Singleton<AudioManager>.Instance.PlayFX("g_resource_gain", (source == null ? Vector3.zero : source.transform.position));
                }
            }
            else
            {
				if(i != (int)ResourceType.Cash){
					if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_spend"))
                        Singleton<AudioManager>.Instance.PlayFX("g_resource_spend", (source == null ? Vector3.zero : source.transform.position));
				}
            }
        }
        return hasAmount;
    }

    /// <summary>
    /// Adds negative entries to the special stock, or their negation with reverse, then handles
    /// Time, TNT and Oxygen separately. It returns true only when one of those three is negative,
    /// so a negative entry of another kind changes SpecRes but reports nothing.
    /// </summary>
    private bool SubtractSpecialResources(int[] amounts, bool reverse, GameObject source = null)
    {
        int i;
        for (i = 0; i < amounts.Length; i++)
        {
            if (amounts[i] < 0)
            {
                SpecRes[i] += reverse ? -amounts[i] : amounts[i];
            }
        }
        bool subtracted = false;
        // i is reused here to hold the Time amount, not as a loop index.
        i = amounts[(int)SpecialResourceType.Time];
        if (i < 0)
        {
            // Time is passed already signed: a cost of -5 passes -5, or with reverse passes 5.
            GameWorld.Instance.ModifyTime(reverse ? -i : i);
            subtracted = true;
            if (reverse)
            {
                if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_gain"))
                    Singleton<AudioManager>.Instance.PlayFX("g_resource_time_gain", (source == null ? Vector3.zero : source.transform.position));
            }
            else
            {
                if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_lose"))
                    Singleton<AudioManager>.Instance.PlayFX("g_resource_time_lose", (source == null ? Vector3.zero : source.transform.position));
            }
        }

        int amountTnt = amounts[(int)SpecialResourceType.TNT];
        if (amountTnt < 0)
        {
            // Unlike Time, TNT and Oxygen are passed still negative together with the reverse
            // flag, so the stands interpret both.
            GameWorld.Instance.Demostand.CollectTNT(amountTnt, reverse);
            subtracted = true;
        }

        int amountOxigen = amounts[(int)SpecialResourceType.Oxygen];
        if (amountOxigen < 0)
        {
            GameWorld.Instance.DiverStand.CollectOxygen(amountOxigen,reverse);
            subtracted = true;
        }
        return subtracted;
    }
	
	/// <summary>
	/// Case-insensitive; "tool" and any unknown name both give Tool.
	/// </summary>
	public ResourceType ConvertToResource(string resourceName){
		resourceName = resourceName.ToLower();
		switch(resourceName){
			case "seed":
				return ResourceType.Seed;
			case "wood":
				return ResourceType.Wood;
			case "rock":
				return ResourceType.Rock;
			case "cash":
				return ResourceType.Cash;
		}
		
		return ResourceType.Tool;
	}

    /// <summary>
    /// Case-insensitive mapping of creature names; unknown names give None.
    /// </summary>
    public HumanResourceType ConvertToHumanResource(string humanResourceName)
    {
        humanResourceName = humanResourceName.ToLower();
        switch (humanResourceName)
        {
            case "worker":
                // During AnimalFrenzy, a "worker" request resolves to the level's DefaultCreature
                // when that is animalhunter or securityguard, and to Worker otherwise.
                if(GameWorld.Instance.AnimalFrenzy)
                {
                    string base_resource = Singleton<LevelManager>.Instance.CurrentLevel.DefaultCreature.ToLower();
                    if(base_resource == "animalhunter")
                    {
                        return HumanResourceType.Animalhunter;
                    }

                    if (base_resource == "securityguard") { 
                            return HumanResourceType.Securityguard; 
                    }
                    return HumanResourceType.Worker;
                }
                return HumanResourceType.Worker;
            case "waterguy":
                return HumanResourceType.Waterguy;
            case "ghosthunter": 
                return HumanResourceType.Ghosthunter;
            case "securityguard": 
                return HumanResourceType.Securityguard;
            case "animalhunter":
                return HumanResourceType.Animalhunter;
            case "demoguy": 
                return HumanResourceType.Demoguy;
            case "burglar":
                return HumanResourceType.Burglar;
            case "insectguy":
                return HumanResourceType.InsectGuy;
            case "diver": 
                return HumanResourceType.Diver;
        }

        return HumanResourceType.None;
    }

    /// <summary>
    /// Picks up to creatureCount free creatures of one type that can reach target, ordered by
    /// m_HumanResourceComparer, and reserves their paths. out_creatureList is always a new list,
    /// and it is empty when the type has no creatures or none qualify.
    /// </summary>
    public void findBestCreatures(HumanResourceType creatureType, int creatureCount, ObjectBase target, out List<CreatureBase> out_creatureList)
    {
        out_creatureList = new List<CreatureBase>();

        int creatureTypeIdx = (int)creatureType;
        if (m_HumanResourceBase[creatureTypeIdx] == null)
        {
            return;
        }
        foreach (CreatureBase creature in m_HumanResourceBase[creatureTypeIdx])
        {
            // Skips creatures that are busy, dazed, blocked or of an ExpertType other than Misc.
            if (creature.Busy
               || creature.Dazed
               || creature.BlockActions
               || (creature.m_ExpertType != CreatureBase.ExpertType.Misc))
            {
                continue;
            }

			// Under either frenzy, creatures on an unreachable field are skipped before any path
			// search.
			if ( (GameWorld.Instance.CoinFrenzy == true ) || ( GameWorld.Instance.AnimalFrenzy == true ) ) 
			{
				if( creature.ParentField.IsReachable == false )
				{
				        continue;
				}
			}

            // A Waterguy needs at least one unit of water when the target still has a water cost,
            // and it must not be stuck at home.
            if (creatureType == HumanResourceType.Waterguy)
            {
                Waterguy waterguy = creature as Waterguy;
                if (target.getRemainingWaterCost() > 0)
                {
                    if (waterguy.GetWater() < 1)
                    {
                        continue;
                    }
                }
                if (waterguy.IsStuckHome())
                {
                    continue;
                }
            }

            creature.clearCachedPath();
            // A creature already on the target's field is taken without a path search, with
            // CachedDistanceToTarget set to 0 for the sort.
            if (creature.ParentField == target.ParentField)
            {
                out_creatureList.Add(creature);
                creature.CachedDistanceToTarget = 0;
            }
            else
            {
                if (creature.findPath(target, true, true))
                {
                    out_creatureList.Add(creature);
                }
            }
        }

        // The list is sorted before it is trimmed, so the creatures kept are the first
        // creatureCount by the comparer; with 5 candidates and creatureCount 3, the last 2 are
        // removed.
        out_creatureList.Sort(m_HumanResourceComparer);

        if (out_creatureList.Count > creatureCount)
        {
            out_creatureList.RemoveRange(creatureCount, out_creatureList.Count - creatureCount);
        }

        // The first creature keeps the path found above. Each later one searches again with
        // different findPath flags after the ones before it have reserved their paths, and it is
        // dropped if that search fails.
        bool first = false;
        CreatureBase creatureBase = null;
        for (int i = 0; i < out_creatureList.Count; ++i)
        {
            creatureBase = out_creatureList[i];
            if (first)
            {
                creatureBase.clearCachedPath();
                if (!creatureBase.findPath(target, false, true))
                {
                    out_creatureList.Remove(creatureBase);
                    // Stepping i back after Remove stops the next creature, which has shifted into
                    // this index, from being skipped; the final list can therefore be shorter than
                    // creatureCount.
                    --i;
                    continue;
                }
            }
            else
            {
                first = true;
            }
            creatureBase.performMultijobReserveOnCachedPath();
        }
    }

    /// <summary>
    /// Returns the first registered creature under the first of target's creature types that has a
    /// list, without checking whether it is busy; returns null when none exist.
    /// </summary>
    public CreatureBase FindFirstCreature(ObjectBase target)
    {
        foreach (HumanResourceType type in target.getCreatureTypesList().Keys)
        {
            if (m_HumanResourceBase[(int)type] == null)
            {
                continue;
            }
            foreach (CreatureBase creature in m_HumanResourceBase[(int)type])
            {
                return creature;
            }
        }
        return null;
    }
}
