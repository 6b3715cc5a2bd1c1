/*
 * Holds a player's saved progress and settings and converts them to and from a SerializationInfo
 * by hand through ISerializable. SaveData owns per-level ProfileLevelData records and trophy
 * levels in private dictionaries. When saving it flattens each dictionary into a count plus
 * numbered keys, and its deserialization constructor rebuilds them. Both deserialization
 * constructors first run the parameterless one, so a key absent from a save leaves that default in
 * place. Gameplay code reaches the data through lookups that create missing entries, unlock
 * helpers that ignore repeats, and trophy and memorial updates that ask SaveManager to write the
 * profile at once.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

/// <summary>
/// Progress for one level, kept by SaveData under the level's name. Values are written and read
/// under keys equal to the property names, so renaming a key loses that value in existing saves.
/// </summary>
[Serializable()]
public class ProfileLevelData : ISerializable
{
    public bool LevelUnlocked { get; set; }
    public bool LevelCompleted { get; set; }
    public bool BonusRewardEarned { get; set; }
    public bool GoldRewardEarned { get; set; }
    public bool SilverRewardEarned { get; set; }
    public int BestLevelScore { get; set; }
    public float BestCompletionTime { get; set; }
    public bool DevScoreBeaten { get; set; }

    public bool CoinsOnLevelCleared { get; set; }
    public bool CoinsBuoysOnLevelCleared { get; set; }
    public bool CoinsBalloonsOnLevelCleared { get; set; }
    public bool ChestFound { get; set; }

    public bool TrophyCoinFrenzyFriendsOnLevel { get; set; }
    public bool TrophyAnimalFrenzyFriendsOnLevel { get; set; }
    public bool TrophyAnimalFrenzySuccesOnLevel { get; set; }
    public bool ThiefModeCaughtOnLevel { get; set; }
    
    public bool LevelJustUnlocked { get; set; }

    //DIFFICULT
    public int DifficultyMode { get; set; }

    public bool IsGoldEarnedOnExpert { get; set; }
    public bool IsSilverEarnedOnExpert { get; set; }

    public bool IsGoldEarnedOnTimed { get; set; }
    public bool IsSilverEarnedOnTimed { get; set; }
    public bool IsBronzeEarnedOnTimed { get; set; }

    public bool IsGoldEarnedOnRelaxed { get; set; }

    public float ExpertBestTime { get; set; }
    public float TimedBestTime { get; set; }
    public float RelaxedBestTime { get; set; }
    

    public bool HasCompletedMole { get; set; }
    public bool HasCompletedChest { get; set; }
    public bool HasCompletedCoins { get; set; }



    public bool debug { get;set; }

    public ProfileLevelData()
        : base()
    {
        LevelUnlocked = false;
        LevelCompleted = false;
        BonusRewardEarned = false;
        GoldRewardEarned = false;
        SilverRewardEarned = false;
        BestLevelScore = 0;
        // Starts at float.MaxValue, so any first recorded time is lower than it; the per-mode best
        // times below start at 0 instead.
        BestCompletionTime = float.MaxValue;
        DevScoreBeaten = false;

        CoinsOnLevelCleared = false;
        CoinsBuoysOnLevelCleared = false;
        CoinsBalloonsOnLevelCleared = false;
        ChestFound = false;

        TrophyCoinFrenzyFriendsOnLevel = false;
        TrophyAnimalFrenzyFriendsOnLevel = false;
        TrophyAnimalFrenzySuccesOnLevel = false;        
        ThiefModeCaughtOnLevel = false;

        IsGoldEarnedOnExpert = false;
        IsSilverEarnedOnExpert = false;

        IsGoldEarnedOnTimed = false;
        IsSilverEarnedOnTimed = false;
        IsBronzeEarnedOnTimed = false;

        IsGoldEarnedOnRelaxed = false;

        ExpertBestTime = 0;
        TimedBestTime = 0;
        RelaxedBestTime = 0;


        HasCompletedMole = false;
        HasCompletedChest = false;
        HasCompletedCoins = false;

        // A new record starts with debug true; a loaded one keeps true only if its read never
        // reaches the debug key.
        debug = true;
    }

    /// <summary>
    /// Chaining to this() applies the defaults first. All reads share one try block, so the first
    /// missing key throws SerializationException, which is logged, and every field read after it
    /// keeps its default. Example: a save without HasCompletedMole leaves HasCompletedMole,
    /// HasCompletedChest, HasCompletedCoins and LevelJustUnlocked false and debug true.
    /// </summary>
    public ProfileLevelData(SerializationInfo info, StreamingContext ctxt)
        : this()
    {
        try
        {
            LevelUnlocked = (bool)info.GetValue("LevelUnlocked", typeof(bool));
            LevelCompleted = (bool)info.GetValue("LevelCompleted", typeof(bool));
            BonusRewardEarned = (bool)info.GetValue("BonusRewardEarned", typeof(bool));
            GoldRewardEarned = (bool)info.GetValue("GoldRewardEarned", typeof(bool));
            SilverRewardEarned = (bool)info.GetValue("SilverRewardEarned", typeof(bool));
            BestLevelScore = (int)info.GetValue("BestLevelScore", typeof(int));
            BestCompletionTime =(float)info.GetValue("BestCompletionTime", typeof(float));
            DevScoreBeaten = (bool)info.GetValue("DevScoreBeaten", typeof(bool));

            CoinsOnLevelCleared = (bool)info.GetValue("CoinsOnLevelCleared", typeof(bool));
            CoinsBuoysOnLevelCleared = (bool)info.GetValue("CoinsBuoysOnLevelCleared", typeof(bool));
            CoinsBalloonsOnLevelCleared = (bool)info.GetValue("CoinsBalloonsOnLevelCleared", typeof(bool));
            ChestFound = (bool)info.GetValue("ChestFound", typeof(bool));

            TrophyCoinFrenzyFriendsOnLevel = (bool)info.GetValue("TrophyCoinFrenzyFriendsOnLevel", typeof(bool));
            TrophyAnimalFrenzyFriendsOnLevel = (bool)info.GetValue("TrophyAnimalFrenzyFriendsOnLevel", typeof(bool));
            TrophyAnimalFrenzySuccesOnLevel = (bool)info.GetValue("TrophyAnimalFrenzySuccesOnLevel", typeof(bool));
            ThiefModeCaughtOnLevel = (bool)info.GetValue("ThiefModeCaughtOnLevel", typeof(bool));

            IsGoldEarnedOnExpert = (bool)info.GetValue("IsGoldEarnedOnExpert", typeof(bool));
            IsSilverEarnedOnExpert = (bool)info.GetValue("IsSilverEarnedOnExpert", typeof(bool));

            IsGoldEarnedOnTimed = (bool)info.GetValue("IsGoldEarnedOnTimed", typeof(bool));
            IsSilverEarnedOnTimed = (bool)info.GetValue("IsSilverEarnedOnTimed", typeof(bool));
            IsBronzeEarnedOnTimed = (bool)info.GetValue("IsBronzeEarnedOnTimed", typeof(bool));

            IsGoldEarnedOnRelaxed = (bool)info.GetValue("IsGoldEarnedOnRelaxed", typeof(bool));

            ExpertBestTime = (float)info.GetValue("ExpertBestTime", typeof(float));
            TimedBestTime = (float)info.GetValue("TimedBestTime", typeof(float));
            RelaxedBestTime = (float)info.GetValue("RelaxedBestTime", typeof(float));

            HasCompletedMole = (bool)info.GetValue("HasCompletedMole", typeof(bool));
            HasCompletedChest = (bool)info.GetValue("HasCompletedChest", typeof(bool));
            HasCompletedCoins = (bool)info.GetValue("HasCompletedCoins", typeof(bool));
            LevelJustUnlocked = (bool)info.GetValue("LevelJustUnlocked", typeof(bool));

            debug = (bool)info.GetValue("debug", typeof(bool));

        }
        catch (SerializationException exc)
        {
            UnityEngine.Debug.LogException(exc);
        }
    }

    #region ISerializable implementation

    /// <summary>
    /// The order of AddValue calls does not matter because the reader looks each key up by name,
    /// but every key string must match the one the deserialization constructor asks for.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("LevelUnlocked", LevelUnlocked);
        info.AddValue("LevelCompleted", LevelCompleted);
        info.AddValue("BonusRewardEarned", BonusRewardEarned);
        info.AddValue("GoldRewardEarned", GoldRewardEarned);
        info.AddValue("SilverRewardEarned", SilverRewardEarned);
        info.AddValue("BestLevelScore", BestLevelScore);
        info.AddValue("BestCompletionTime", BestCompletionTime);
        info.AddValue("DevScoreBeaten", DevScoreBeaten);

        info.AddValue("CoinsOnLevelCleared", CoinsOnLevelCleared);
        info.AddValue("CoinsBuoysOnLevelCleared", CoinsBuoysOnLevelCleared);
        info.AddValue("CoinsBalloonsOnLevelCleared", CoinsBalloonsOnLevelCleared);
        info.AddValue("ChestFound", ChestFound);

        info.AddValue("TrophyCoinFrenzyFriendsOnLevel", TrophyCoinFrenzyFriendsOnLevel);
        info.AddValue("TrophyAnimalFrenzyFriendsOnLevel", TrophyAnimalFrenzyFriendsOnLevel);
        info.AddValue("TrophyAnimalFrenzySuccesOnLevel", TrophyAnimalFrenzySuccesOnLevel);
        info.AddValue("ThiefModeCaughtOnLevel", ThiefModeCaughtOnLevel);
        info.AddValue("LevelJustUnlocked", LevelJustUnlocked);

        info.AddValue("IsGoldEarnedOnExpert", IsGoldEarnedOnExpert);
        info.AddValue("IsSilverEarnedOnExpert", IsSilverEarnedOnExpert);

        info.AddValue("IsGoldEarnedOnTimed", IsGoldEarnedOnTimed);
        info.AddValue("IsSilverEarnedOnTimed", IsSilverEarnedOnTimed);
        info.AddValue("IsBronzeEarnedOnTimed", IsBronzeEarnedOnTimed);

        info.AddValue("IsGoldEarnedOnRelaxed", IsGoldEarnedOnRelaxed);

        info.AddValue("ExpertBestTime", ExpertBestTime);
        info.AddValue("TimedBestTime", TimedBestTime);
        info.AddValue("RelaxedBestTime", RelaxedBestTime);

        info.AddValue("HasCompletedMole", HasCompletedMole);
        info.AddValue("HasCompletedChest", HasCompletedChest);
        info.AddValue("HasCompletedCoins", HasCompletedCoins);
        info.AddValue("debug", debug);
    }

    #endregion
}

/// <summary>
/// Root of a player profile: settings, villa state, unlocked regions and memorials, per-level
/// records and trophy levels.
/// </summary>
[Serializable()]
public class SaveData : ISerializable
{
    public int VillaMoneyAmount { get; set; }

    public bool VillaUnlocked { get; set; }

    public bool VillaTutorialSeen { get; set; }
    public bool VillaFirstTime { get; set; }

    public bool MapTutorialSeen { get; set; }

    public string SelectedLevel { get; set; }
    public bool DialogueVillaOneSeen { get; set; }
    public bool DialogueVillaTwoSeen { get; set; }
    
    /// <summary>
    /// Trophy name to the highest level reached; GetTrophyLevel treats a missing name as level 0.
    /// </summary>
    private Dictionary<string, int> TrophyBase = new Dictionary<string, int>();

    /// <summary>
    /// Hands out the same dictionary instance, so changes made through it reach the trophy methods
    /// and saves; the setter replaces the whole map.
    /// </summary>
    public Dictionary<string,int> TrophyBaseBIN
    {
        get
        {
            return TrophyBase;
        }
        set
        {
            TrophyBase = value;
        }
    }
    


    /// <summary>
    /// Level name to its record, filled lazily by GetLevelData and rebuilt from numbered keys on
    /// load.
    /// </summary>
    private Dictionary<string,ProfileLevelData> ProfileLevelsData = new Dictionary<string, ProfileLevelData>();

    public XMLSerializableDictionary<string,int> TrophyBaseXML = new XMLSerializableDictionary<string,int>();
    public XMLSerializableDictionary<string,ProfileLevelData> ProfileLevelsDataXML = new XMLSerializableDictionary<string,ProfileLevelData>();


    // Controls
    public float AmbientVolume { get; set; }
    public float MasterVolume { get; set; }
    public float MusicVolume { get; set; }
    public float SoundVolume { get; set; }
    public float VOVolume { get; set; }

    public bool IntroViewed { get; set; }
    public bool CEIntroViewed { get; set; }

    // General Game
    public bool MuteAmbient { get; set; }
    public bool MuteMusic { get; set; }
    public bool MuteSound { get; set; }
    public bool MuteVO { get; set; }
    public bool ProgressBars { get; set; }
    public bool Tutorials { get; set; }
    public int DifficultyMode { get; set; }


    // Villa Upgrades

    /*
     * Contains the IDs of all the upgrades the player has bought
     */ 
    public List<string> VillaUpgrades = new List<string>();

// List of region (Area Containers) that the player has completed (unlocked)
    public List<string> RegionsUnlocked = new List<string>();
	/// <summary>
	/// Stored under the key MemorialsViewed rather than its own name, by both the writer and the
	/// reader.
	/// </summary>
	private List<string> MemorialsUnlocked = new List<string>();
	
    public TrophyData TrophyData  = new TrophyData();


    public bool FullAcess { get; set; }

    /// <summary>
    /// Defaults for a new profile, which the deserialization constructor runs first so they stay
    /// wherever a key is absent.
    /// </summary>
    public SaveData()
    {
        AmbientVolume = SaveManager.DEFAULT_AMBIENT_VOLUME;
        MasterVolume = SaveManager.DEFAULT_MASTER_VOLUME;
        MusicVolume = SaveManager.DEFAULT_MUSIC_VOLUME;
        SoundVolume = SaveManager.DEFAULT_SOUND_VOLUME;
        VOVolume = SaveManager.DEFAULT_VO_VOLUME;
        MuteAmbient = false;
        MuteMusic = false;
        MuteSound = false;
        MuteVO = false;
        DifficultyMode = (int)SaveManager.DEFAULT_DIFFICULTY_MODE;
        ProgressBars = true;
        Tutorials = true;
        
        VillaMoneyAmount = 0;
        VillaUnlocked = true; 
        VillaTutorialSeen = false; 
        VillaFirstTime = false;

        MapTutorialSeen = false; 
        RegionsUnlocked = new List<string>();

        SelectedLevel = "a01";
        FullAcess = false;
        IntroViewed = false;
        CEIntroViewed = false;

        MemorialsUnlocked = new List<string>();

        DialogueVillaOneSeen = false;
        DialogueVillaTwoSeen = false;
    }

    /// <summary>
    /// These five reads sit outside any try, so if one key is missing the SerializationException
    /// leaves the constructor and the load fails. Reads in the next block are guarded: a missing
    /// key there keeps the default for it and for everything after it in that block.
    /// </summary>
    public SaveData(SerializationInfo info, StreamingContext ctxt)
        : this()
    {

        VillaMoneyAmount = (int)info.GetValue("VillaMoneyAmount", typeof(int));
        VillaUnlocked = (bool)info.GetValue("VillaUnlocked", typeof(bool));
        VillaTutorialSeen = (bool)info.GetValue("VillaTutorialSeen", typeof(bool));
        SelectedLevel = (string)info.GetValue("SelectedLevel", typeof(string));
        FullAcess = (bool)info.GetValue("FullAcess", typeof(bool));

        try
        {
            // Each dictionary is stored as a count plus numbered pairs; a count of 2 reads
            // ProfileLevelName0 with ProfileLevelData0, then ProfileLevelName1 with
            // ProfileLevelData1. Add throws ArgumentException on a repeated name, and this block
            // catches only SerializationException.
            int nbProfileLvlDataEntries = (int)info.GetValue("ProfileLevelsCount", typeof(int));
            for (int dictionaryEntryIndex = 0; dictionaryEntryIndex < nbProfileLvlDataEntries; ++dictionaryEntryIndex)
            {
                string entryName = (string)info.GetValue("ProfileLevelName" + dictionaryEntryIndex, typeof(string));
                ProfileLevelData entryValue = (ProfileLevelData)info.GetValue("ProfileLevelData" + dictionaryEntryIndex, typeof(ProfileLevelData));

                ProfileLevelsData.Add(entryName, entryValue);
            }

            IntroViewed = (bool)info.GetValue("IntroViewed", typeof(bool));

            int nbTrophyEntries = (int)info.GetValue("TrophyCount", typeof(int));
            for (int dictionaryEntryIndex = 0; dictionaryEntryIndex < nbTrophyEntries; ++dictionaryEntryIndex)
            {
                string entryName = (string)info.GetValue("TrophyName" + dictionaryEntryIndex, typeof(string));
                int entryValue = (int)info.GetValue("TrophyValue" + dictionaryEntryIndex, typeof(int));

                TrophyBase.Add(entryName, entryValue); 
            }
        
            // Replaces the constructor's empty list with the stored one.
            VillaUpgrades = (List<string>)info.GetValue("VillaUpgrades", typeof(List<string>));
            VillaFirstTime = (bool)info.GetValue("VillaFirstTime", typeof(bool));
            RegionsUnlocked = (List<string>)info.GetValue("RegionsUnlocked", typeof(List<string>));
			MemorialsUnlocked = (List<string>)info.GetValue("MemorialsViewed", typeof(List<string>));
            MapTutorialSeen = (bool)info.GetValue("MapTutorialSeen", typeof(bool));
            CEIntroViewed = (bool)info.GetValue("CEIntroViewed", typeof(bool));

            AmbientVolume = (float)info.GetValue("AmbientVolume", typeof(float));
            MasterVolume = (float)info.GetValue("MasterVolume", typeof(float));
            MusicVolume = (float)info.GetValue("MusicVolume", typeof(float));
            SoundVolume = (float)info.GetValue("SoundVolume", typeof(float));
            VOVolume = (float)info.GetValue("VOVolume", typeof(float));

            MuteAmbient = (bool)info.GetValue("MuteAmbient", typeof(bool));
            MuteMusic = (bool)info.GetValue("MuteMusic", typeof(bool));
            MuteSound = (bool)info.GetValue("MuteSound", typeof(bool));
            MuteVO = (bool)info.GetValue("MuteVO", typeof(bool));
            DifficultyMode = (int)info.GetValue("DifficultyMode", typeof(int));
            ProgressBars = (bool)info.GetValue("ProgressBars", typeof(bool));
            Tutorials = (bool)info.GetValue("Tutorials", typeof(bool));

            TrophyData = (TrophyData)info.GetValue("TrophyData", typeof(TrophyData));
        }
        catch (SerializationException exc)
        {
            UnityEngine.Debug.LogException(exc);
        }

        // The dialogue flags have their own try, which catches any exception, so a save without
        // them loads with both false whatever happened in the block above.
        try
        {
            DialogueVillaOneSeen = (bool)info.GetValue("DialogueVillaOneSeen", typeof(bool));
            DialogueVillaTwoSeen = (bool)info.GetValue("DialogueVillaTwoSeen", typeof(bool));
        }
        catch (Exception err)
        {
            UnityEngine.Debug.LogError("SaveData try catch error " + err);
        }
    }

    #region ISerializable implementation

    /// <summary>
    /// Writes the scalar settings by name, then flattens the two dictionaries. Example:
    /// ProfileLevelsData holding a01 and a02 gives ProfileLevelsCount 2, ProfileLevelName0 a01 with
    /// its record at ProfileLevelData0, and a02 at index 1. Names and values are paired by sharing
    /// one index, not by any particular enumeration order.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("VillaMoneyAmount", VillaMoneyAmount);
        info.AddValue("VillaUnlocked", VillaUnlocked);
        info.AddValue("VillaTutorialSeen", VillaTutorialSeen);
        info.AddValue("MapTutorialSeen", MapTutorialSeen);
        info.AddValue("SelectedLevel", SelectedLevel);
        info.AddValue("FullAcess", FullAcess);
        info.AddValue("IntroViewed", IntroViewed);
        info.AddValue("CEIntroViewed", CEIntroViewed);

        info.AddValue("VillaUpgrades", VillaUpgrades);
        info.AddValue("VillaFirstTime", VillaFirstTime);
        info.AddValue("RegionsUnlocked", RegionsUnlocked);
        info.AddValue("DifficultyMode", DifficultyMode);

        info.AddValue("AmbientVolume", AmbientVolume);
        info.AddValue("MasterVolume", MasterVolume);
        info.AddValue("MusicVolume", MusicVolume);
        info.AddValue("SoundVolume", SoundVolume);
        info.AddValue("VOVolume", VOVolume);

        info.AddValue("MuteAmbient", MuteAmbient);
        info.AddValue("MuteMusic", MuteMusic);
        info.AddValue("MuteSound", MuteSound);
        info.AddValue("MuteVO", MuteVO);
        info.AddValue("ProgressBars", ProgressBars);
        info.AddValue("Tutorials", Tutorials);

        info.AddValue("ProfileLevelsCount", ProfileLevelsData.Count);
        int index = 0;
        foreach (KeyValuePair<string, ProfileLevelData> kvp in ProfileLevelsData)
        {
            info.AddValue("ProfileLevelName" + index, kvp.Key);
            info.AddValue("ProfileLevelData" + index, kvp.Value);
            index++;
        }

        info.AddValue("TrophyCount", TrophyBase.Count);
        // Restarts at 0 so trophy keys are numbered independently of level keys.
        index = 0;
        foreach (KeyValuePair<string, int> kvp in TrophyBase)
        {
            info.AddValue("TrophyName" + index, kvp.Key);
            info.AddValue("TrophyValue" + index, kvp.Value);
            index++;
        }

        info.AddValue("MemorialsViewed", MemorialsUnlocked);

        info.AddValue("TrophyData", TrophyData);

        try
        { 
            info.AddValue("DialogueVillaOneSeen", DialogueVillaOneSeen);
            info.AddValue("DialogueVillaTwoSeen", DialogueVillaTwoSeen);
        }
        catch (Exception err)
        {
            UnityEngine.Debug.LogError("GetObjectData try catch error " + err);
        }
    }


    #endregion



    /// <summary>
    /// Never returns null for an unknown name. It stores a default record and returns that stored
    /// instance, so the caller's changes are saved with the profile, and a lookup on its own adds
    /// an entry that the next save writes out.
    /// </summary>
    public ProfileLevelData GetLevelData(string levelName)
    {
        if (!ProfileLevelsData.ContainsKey(levelName))
        {
            ProfileLevelsData[levelName] = new ProfileLevelData();
        }

        return ProfileLevelsData[levelName];
    }

    /// <summary>
    /// Unknown names are inserted at level 0 before returning, so a lookup also adds a key that
    /// GetObjectData will write.
    /// </summary>
    public int GetTrophyLevel(string trophyRealName)
    {
        if (!TrophyBase.ContainsKey(trophyRealName))
        {
            TrophyBase[trophyRealName] = 0;
        }

        return TrophyBase[trophyRealName];
    }

    /// <summary>
    /// Only raises a trophy. Nothing changes when trophies are disabled in BuildConfig or the
    /// stored level is already at or above level. Example: with 2 stored, UnlockTrophy(name, 1)
    /// does nothing and UnlockTrophy(name, 3) stores 3.
    /// </summary>
    public void UnlockTrophy(string trophyRealName, int level)
    {
        if(!BuildConfig.ENABLE_TROPHIES)
        {
            return;
        } 

        if (!TrophyBase.ContainsKey(trophyRealName) || TrophyBase[trophyRealName] < level)
        {
            TrophyBase[trophyRealName] = level;
            // The on-screen notice is skipped when there is no IngameTrophy instance or the loaded
            // scene is QATestScene; the level is stored either way.
            if (IngameTrophy.Instance != null && UnityEngine.Application.loadedLevelName != "QATestScene")
            {
               IngameTrophy.Instance.showTrophy(trophyRealName, level);
            }
            // Reaching level 3 adds one to TrophyEarnedCount, except for the all-trophies entry
            // itself and for names containing trophyCE.
            if (level == 3 && trophyRealName != "trophyRealAllTrophies" && !trophyRealName.Contains("trophyCE"))
            {
                TrophyData.TrophyEarnedCount ++;
            }
            // Runs after every raise, not only after an increment. At 59, the nested call stores
            // trophyRealAllTrophies at 3 without counting it and reaches this check again. Its own
            // nested call then returns early because the stored level is already 3. Both outer
            // levels then report the achievement and save.
            if (TrophyData.TrophyEarnedCount == 59)
            {
                UnlockTrophy("trophyRealAllTrophies", 3);
                Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAllTrophies", (double) 100f, true);
            }
            // Each raise writes the profile immediately through SaveManager.
            Singleton<SaveManager>.Instance.SaveProfile();
        }
    }

    /// <summary>
    /// Reads a public TrophyData property by name through reflection. If the property is missing,
    /// GetProperty returns null and the call throws NullReferenceException; the value must also be
    /// a boxed int for the cast to succeed.
    /// </summary>
    public int GetTrophyValue(string variableName)
    {
        return (int)TrophyData.GetType().GetProperty(variableName).GetValue(TrophyData, null);
    }


    /*
     * Upgrades related functions
     */

    public void AddUpgrade(string upgradeName)
    {
        // Stored lowercased so HasUpgrade compares without case; adding the same ID twice keeps
        // both copies.
        VillaUpgrades.Add(upgradeName.ToLower());
    }

    public void RemoveUpgrade(string upgradeName)
    {
        // Lowercases to match the stored form; List.Remove drops only the first equal entry, so
        // one copy remains if the ID was added twice.
        VillaUpgrades.Remove(upgradeName.ToLower());
    }

    public void ClearUpgrade()
    {
        VillaUpgrades.Clear();
    }

    public bool HasUpgrade(string upgradeName)
    {
        upgradeName = upgradeName.ToLower();

        // Matches by substring, not equality: HasUpgrade("Pool") is true when pool_large is
        // stored. FirstOrDefault yields null when nothing matches, which the check below treats as
        // absent.
        string key = VillaUpgrades.FirstOrDefault(x =>
    {
        return x.Contains(upgradeName);
    });

        return !string.IsNullOrEmpty(key);
    }

    public void UnlockRegion(string region)
    {
        // Trimming makes " r1 " and "r1" the same region, and a repeat returns early; unlike
        // memorials, nothing is saved here.
        region = region.Trim();
        if (RegionsUnlocked.Contains(region))
        { 
            return; 
        }

            RegionsUnlocked.Add(region);
    }

    public bool IsRegionUnlocked(string region)
    { 
        // Trims the query the same way UnlockRegion trims what it stores.
        return RegionsUnlocked.Contains(region.Trim());
    }

	public void UnlockMemorial(string memorial)
	{
        // Trims and checks for duplicates like UnlockRegion, but a newly added memorial triggers
        // an immediate profile save, while a repeat returns before the save.
        memorial = memorial.Trim();
		if (MemorialsUnlocked.Contains(memorial))
		{
            return;
		}

		MemorialsUnlocked.Add(memorial);

        Singleton<SaveManager>.Instance.SaveProfile();
	}

	public bool IsMemorialUnlocked(string memorial)
	{
		// Trims the query to match the trimmed stored names.
		return MemorialsUnlocked.Contains(memorial.Trim());
	}
}
