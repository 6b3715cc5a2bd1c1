/*
 * Holds the game's persistent state as a singleton: a GeneralData record with up to five player
 * names, the selected player and screen settings, and a SaveData profile for that player with
 * audio, tutorial, progress-bar and difficulty preferences. Awake reads the gameconfig resource,
 * then Load creates the save folders, loads GeneralData and, when a player is selected, that
 * player's profile; the file work itself is passed to SaveBackupUtils. Settings setters write into
 * the loaded profile and push the same value to AudioManager, and the profile is written back on
 * pause, quit or SaveSettings. VersionDeserializationBinder maps serialized type names onto the
 * running assembly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class SaveManager : Singleton<SaveManager>
{
    // Difficulty modes enum
    public enum DifficultyModes
    {
        RelaxedMode,
        TimedMode,
        ExpertMode
    }

    //Default settings values (to use when resetting)
    public const float DEFAULT_MASTER_VOLUME = 1.0f;
    public const float DEFAULT_SOUND_VOLUME = 0.7f;
    public const float DEFAULT_MUSIC_VOLUME = 0.7f;
    public const float DEFAULT_AMBIENT_VOLUME = 0.7f;
    public const float DEFAULT_VO_VOLUME = 0.7f;
    /// <summary>
    /// Mute, tutorial, progress-bar and fullscreen defaults are ints where 1 means on; the
    /// preference getters compare them with 1 to get a bool.
    /// </summary>
    public const int DEFAULT_MUTE_SOUND = 0;
    public const int DEFAULT_MUTE_MUSIC = 0;
    public const int DEFAULT_MUTE_AMBIENT = 0;
    public const int DEFAULT_TUTORIALS = 1;
    public const int DEFAULT_PROGRESSBARS = 1;
    public const int DEFAULT_FULLSCREEN = 1;
    public const int DEFAULT_MUTE_VO = 0;
    public const DifficultyModes DEFAULT_DIFFICULTY_MODE = DifficultyModes.TimedMode;

    #region === VARIABLES ===
    /// <summary>
    /// Cleared at the start of Awake; if it is true once Load has run, Awake asks ResolutionManager
    /// for a 0 by 0 fullscreen resolution.
    /// </summary>
    public static bool IS_FIRST_TIME = false;
    private static bool IS_FULL_VERSION = true;
    public static bool IsFullVersion
    {
        get
        {
            // When the EvneNor build flag is on, full-version status comes from EvneNorManager's
            // purchase state and the local flag is ignored.
            if( BuildConfig.ENABLE_EVNENOR )
                return Singleton<EvneNorManager>.Instance.IsFullgamePurchased;
            return IS_FULL_VERSION; 
        }
    }

    public static readonly string MAIN_FILENAME = "Main";

    private string m_GameConfigFilepath;
    // == store unlock
    private WP8StoreUnlock m_WP8StoreUnlock;
    public bool WP8Unlocked
    {
        // Reads false while no store-unlock object exists, which is the case before Load runs.
        get { return m_WP8StoreUnlock != null ? m_WP8StoreUnlock.WP8IsPurchased : false; }
        set { m_WP8StoreUnlock.WP8IsPurchased = value; }
    }
    // == profiles & preferences
    private SaveData m_CurrentPlayerData;
    /// <summary>
    /// Current profile data
    /// </summary>
    public SaveData ProfileData
    {
        get { return m_CurrentPlayerData; }
        set { m_CurrentPlayerData = value; }
    }

    private GeneralData m_GeneralData;
    public GeneralData GeneralData
    {
        get { return m_GeneralData; }
        set { m_GeneralData = value; }
    }

    public string CurrentPlayer
    {
        // Null until GeneralData is loaded; an empty string means no player is selected.
        get { return GeneralData != null ? GeneralData.CurrentPlayer : null; }
        set
        {
            // The selection is saved at once, and the profile is loaded only for a non-empty name,
            // so assigning an empty string deselects without replacing the SaveData already in
            // memory.
            GeneralData.CurrentPlayer = value;
            SaveGeneralData();
            if (value.Length > 0)
            {
                LoadProfile();
            }
        }
    }

    public bool IsGoldProfile
    {
        get
        {
            if (CurrentPlayer == null || CurrentPlayer.Length <= 0)
            {
                return false;
            }
            else if (BuildConfig.ENABLE_GOLD == "@true@" || BuildConfig.ENABLE_GOLD == "true")
            {
                return (CurrentPlayer.ToLower().Contains("gold"));
            }
            else
			{
				return false;
			}
        }
    }

    public bool IsSilverProfile
    {
        get
        {
            // Same rule as IsGoldProfile, matching "silver" in the lower-cased player name
            // instead.
            if (CurrentPlayer == null || CurrentPlayer.Length <= 0)
            {
                return false;
            }
            else if (BuildConfig.ENABLE_GOLD == "@true@" || BuildConfig.ENABLE_GOLD == "true")
            {
                return (CurrentPlayer.ToLower().Contains("silver"));
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Screen size seen on the last frame; Update refreshes it after CheckResolutions has compared
    /// against it.
    /// </summary>
    private int m_screenWidth;
    private int m_screenHight; 

	#region PREFERENCES
    /// <summary>
    /// Each preference falls back to its DEFAULT_ constant while no profile is loaded, so audio and
    /// UI code can read them before a player is chosen.
    /// </summary>
    public float VoVolume { get { return (m_CurrentPlayerData == null) ? DEFAULT_VO_VOLUME : m_CurrentPlayerData.VOVolume; } }
    public float MusicVolume { get { return (m_CurrentPlayerData == null) ? DEFAULT_MUSIC_VOLUME : m_CurrentPlayerData.MusicVolume; } }
    public float FXVolume { get { return (m_CurrentPlayerData == null) ? DEFAULT_SOUND_VOLUME : m_CurrentPlayerData.SoundVolume; } }
    public float AmbientVolume { get { return (m_CurrentPlayerData == null) ? DEFAULT_AMBIENT_VOLUME : m_CurrentPlayerData.AmbientVolume; } }

    public bool IsMuteMusic { get { return (m_CurrentPlayerData == null) ? (DEFAULT_MUTE_MUSIC == 1) : m_CurrentPlayerData.MuteMusic; } }
    public bool IsMuteAmbient { get { return (m_CurrentPlayerData == null) ? (DEFAULT_MUTE_AMBIENT == 1) : m_CurrentPlayerData.MuteAmbient; } }
    public bool IsMuteFX { get { return (m_CurrentPlayerData == null) ? (DEFAULT_MUTE_SOUND == 1) : m_CurrentPlayerData.MuteSound; } }
    public bool IsMuteVO { get { return (m_CurrentPlayerData == null) ? (DEFAULT_MUTE_VO == 1) : m_CurrentPlayerData.MuteVO; } }
	public bool AreTutorialsOn { get { return (m_CurrentPlayerData == null) ? (DEFAULT_TUTORIALS == 1) : m_CurrentPlayerData.Tutorials; } }
    /// <summary>
    /// Progress bars always read as on when MobileUtils.UseMobileGoals is set, whatever the profile
    /// says.
    /// </summary>
    public bool AreProgressBarsOn { get { return MobileUtils.UseMobileGoals ? true : ((m_CurrentPlayerData == null) ? (DEFAULT_PROGRESSBARS == 1) : m_CurrentPlayerData.ProgressBars); } }
    /// <summary>
    /// Fullscreen and screen size come from GeneralData, not the profile, so they are shared by all
    /// players and need GeneralData loaded.
    /// </summary>
    public bool IsFullscreen { get { return GeneralData.FullScreen; } }

    public int ScreenHight { get { return GeneralData.ScreenHeight; } }
    public int ScreenWidht { get { return GeneralData.ScreenWidth; } }
    #endregion

    private static bool m_ShowProfileFixWarning;
    public static bool ShowProfileFixWarning
    {
        get { return m_ShowProfileFixWarning; }
        set { m_ShowProfileFixWarning = value; }
    }
    #endregion

    public override void Awake()
    {
        base.Awake();
        IS_FIRST_TIME = false;

        m_GameConfigFilepath = "gameconfig";

        // === READING GAME CONFIG ===
        TextAsset config = null;
        XDocument configXML = null;
        config = Resources.Load(m_GameConfigFilepath) as TextAsset;
        if (config != null)
        {
            configXML = XDocument.Parse(config.text);
        }
        // A SalesModel of FREE or FULL is applied only while IS_FULL_VERSION is false; any other
        // value leaves the flag as it is.
        if (configXML.Root.Element("SalesModel") != null)
        {
            string elem = configXML.Root.Element("SalesModel").Value;
            if(IS_FULL_VERSION == false)
            {
                if (elem == "FREE")
                {
                    IS_FULL_VERSION = false;
                }

                else if (elem == "FULL")
                {
                    IS_FULL_VERSION = true;
                }
            }
        }

        // Config is read before Load, so the sales model is settled before GeneralData or any
        // profile is loaded.
        Load();
        if (true == IS_FIRST_TIME)
        {
            Singleton<ResolutionManager>.Instance.SetNewResolution(0, 0, true);
        }
    }

    /// <summary>
    /// Waits one frame before clearing the developer console; Start launches it as a coroutine.
    /// </summary>
    IEnumerator ClearConsole()
    {
        yield return null;
        Debug.ClearDeveloperConsole();
    }

    // === FUNCTIONS ===
    private void Load()
    {
        // Set before any serialization runs; on Mono this makes XML serialization use reflection
        // rather than generated code.
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // The save folders are created before anything is loaded or written, so later file calls
        // find their directory.
        PortableIO.Directory.Create("Saves/DATA/");
        PortableIO.Directory.Create("Saves/SAVE/");

        // == store unlock
        m_WP8StoreUnlock = new WP8StoreUnlock();

        // == profile
        LoadGeneralData();
        // GeneralData must be loaded before CheckWithPlayerPrefs and the current-player check,
        // since both read it.
        GeneralData.CheckWithPlayerPrefs();

        // With no player selected the profile stays null and the preference getters return their
        // defaults.
        if (GeneralData.CurrentPlayer != null && GeneralData.CurrentPlayer != String.Empty)
        {
            LoadProfile();
        }
    }

    /// <summary>
    /// Reads the store cache at path when it exists; otherwise writes a new default one there with
    /// SerializeEncryptedToXML, so afterwards the file exists and m_WP8StoreUnlock is set.
    /// </summary>
    private void LoadOrCreateStoreUnlockCache(string path)
    {
        if (PortableIO.File.Exists(path))
        {
            // == load existing file
            m_WP8StoreUnlock = XMLSerializationUtils.DeserializeStoreCacheFromXML(path);
        }
        else
        {
            // == create new
            m_WP8StoreUnlock = new WP8StoreUnlock();
            PortableIO.File.CreateEmpty(path);
            XMLSerializationUtils.SerializeEncryptedToXML<WP8StoreUnlock>(path, m_WP8StoreUnlock);
        }
    }

    /// <summary>
    /// Both branches end the same way, writing the current unlock object into a freshly created
    /// empty file at a fixed path; an existing file is deleted first so none of its old content
    /// remains.
    /// </summary>
    public void SaveStoreCache()
    {
        string path = "Saves/DATA/str_cache_wp8.xml";

        // == save file
        if (PortableIO.File.Exists(path))
        {
            PortableIO.File.Delete(path);
            PortableIO.File.CreateEmpty(path);
            XMLSerializationUtils.SerializeEncryptedToXML<WP8StoreUnlock>(path, m_WP8StoreUnlock);
        }
        else
        {
            PortableIO.File.CreateEmpty(path);
            XMLSerializationUtils.SerializeEncryptedToXML<WP8StoreUnlock>(path, m_WP8StoreUnlock);
        }
    }

    /// <summary>
    /// Puts the name into the next slot after the current count and saves at once; for example with
    /// PlayerCount 2 the name goes to PlayerName3 and the count becomes 3.
    /// </summary>
    public void AddPlayer(string name)
    {
        int count = GeneralData.PlayerCount;
        count++;
        if (count == 1) GeneralData.PlayerName1 = name;
        else if (count == 2) GeneralData.PlayerName2 = name;
        else if (count == 3) GeneralData.PlayerName3 = name;
        else if (count == 4) GeneralData.PlayerName4 = name;
        else if (count == 5) GeneralData.PlayerName5 = name;
        GeneralData.PlayerCount = count;

        SaveGeneralData();
    }

    /// <summary>
    /// Clears the first slot that matches and shifts later names down one place, keeping names
    /// packed from slot 1; for example removing PlayerName2 of four moves 3 to 2 and 4 to 3 and
    /// empties slot 5. The profile files are deleted afterwards.
    /// </summary>
    public void RemovePlayer(string name)
    {
        int count = GeneralData.PlayerCount;

        if (name == GeneralData.PlayerName1)
        {
            GeneralData.PlayerName1 = GeneralData.PlayerName2;
            GeneralData.PlayerName2 = GeneralData.PlayerName3;
            GeneralData.PlayerName3 = GeneralData.PlayerName4;
            GeneralData.PlayerName4 = GeneralData.PlayerName5;
            GeneralData.PlayerName5 = string.Empty;
        }
        else if (name == GeneralData.PlayerName2)
        {
            GeneralData.PlayerName2 = GeneralData.PlayerName3;
            GeneralData.PlayerName3 = GeneralData.PlayerName4;
            GeneralData.PlayerName4 = GeneralData.PlayerName5;
            GeneralData.PlayerName5 = string.Empty;
        }
        else if (name == GeneralData.PlayerName3)
        {
            GeneralData.PlayerName3 = GeneralData.PlayerName4;
            GeneralData.PlayerName4 = GeneralData.PlayerName5;
            GeneralData.PlayerName5 = string.Empty;
        }
        else if (name == GeneralData.PlayerName4)
        {
            GeneralData.PlayerName4 = GeneralData.PlayerName5;
            GeneralData.PlayerName5 = string.Empty;
        }
        else if (name == GeneralData.PlayerName5)
        {
            GeneralData.PlayerName5 = string.Empty;
        }

        DeleteProfile(name);

        count--;
        // Clamps the count at zero and, with no players left, empties CurrentPlayer through
        // GeneralData directly rather than the property, so no profile load is triggered.
        if (count <= 0)
        {
            count = 0;
            GeneralData.CurrentPlayer = string.Empty;
        }
        GeneralData.PlayerCount = count;

        SaveGeneralData();
    }

	/// <summary>
	/// Returns a new profile with level a01 unlocked, without storing or saving it; gold is judged
	/// from CurrentPlayer, so the name must already be selected for the full-access and 999999
	/// money bonus to apply.
	/// </summary>
	public SaveData CreateNewProfile()
    {
        SaveData profile = new SaveData();
        ProfileLevelData levelData = profile.GetLevelData("a01");
        levelData.LevelUnlocked = true;
        if (true == IsGoldProfile)
        {
            profile.FullAcess = true;
            profile.VillaMoneyAmount = 999999;
        }
		return profile;
	}

    // == save the current profile to file
    public void SaveProfile()
    {
        SaveBackupUtils.SaveProfileWithBackup();
    }

    public void OnApplicationPause()
    {
        // Saves only when a profile is loaded, so pausing on a screen before a player is chosen
        // writes nothing.
        if (m_CurrentPlayerData != null)
        {
            SaveProfile();
        }
    }

    public void LoadProfile()
    {
        SaveBackupUtils.LoadProfileWithBackup();
        // ProfileChanged is raised after the load so listeners read the new profile.
        Singleton<EventManager>.Instance.Trigger(GameEvent.ProfileChanged, null);
    }

    private void DeleteProfile(string name)
    {
        SaveBackupUtils.DeleteProfileWithBackup(name);
    }

    // == save the general data info file (the one that tracks players, selected characters and so forth)
    public void LoadGeneralData()
    {
        SaveBackupUtils.LoadGeneralDataWithBackup();
    }

    public void SaveGeneralData()
    {
        SaveBackupUtils.SaveGeneralDataWithBackup();
    }

    /// <summary>
    /// These setters write m_CurrentPlayerData directly and need a loaded profile; they change
    /// memory only, and SaveSettings or SaveProfile writes the values to disk.
    /// </summary>
    public void MuteMusic(bool isTrue)
    {
        m_CurrentPlayerData.MuteMusic = isTrue;
        Singleton<AudioManager>.Instance.MuteMusic = isTrue;
    }

    /// <summary>
    /// One sound switch drives both FX and ambient mute, in the profile and in AudioManager alike.
    /// </summary>
    public void MuteSound(bool isTrue)
    {
        m_CurrentPlayerData.MuteSound = isTrue;
        m_CurrentPlayerData.MuteAmbient = isTrue;

        Singleton<AudioManager>.Instance.MuteFX = isTrue;
        Singleton<AudioManager>.Instance.MuteAmbient = isTrue;
    }

    public void MuteVO(bool isTrue)
    {
        m_CurrentPlayerData.MuteVO = isTrue;
        Singleton<AudioManager>.Instance.MuteVO = isTrue;
    }

    public void ToggleTutorials(bool isTrue)
    {
        m_CurrentPlayerData.Tutorials = isTrue;
		
		// Turning tutorials off also skips any running tutorial and sets Time.timeScale to 0,
		// which freezes scaled game time.
		if(isTrue==false) {
            if (Tutorial.Instance != null)
            {
                Tutorial.Instance.Skip();
                Time.timeScale = 0;
            }
		}
    }

    public void ToggleProgressBars(bool isTrue)
    {
        m_CurrentPlayerData.ProgressBars = isTrue;
    }

    /// <summary>
    /// Picks the smallest SettingsMenu preset whose width is at least the current screen width and
    /// applies it in the requested mode; for example a width above LowWidth but within
    /// LowWidescreen gets LowWidescreen by LowHeight. Wider screens use the monitor's current
    /// resolution and always go fullscreen, whatever isTrue says.
    /// </summary>
    public void ToggleFullscreen(bool isTrue)
    {
        GeneralData.FullScreen = isTrue;

        if (Screen.width <= SettingsMenu.LowWidth)
        {
            Singleton<ResolutionManager>.Instance.SetNewResolution(SettingsMenu.LowWidth, SettingsMenu.LowHeight, isTrue);
        }
        else if (Screen.width <= SettingsMenu.LowWidescreen)
        {
            Singleton<ResolutionManager>.Instance.SetNewResolution(SettingsMenu.LowWidescreen, SettingsMenu.LowHeight, isTrue);
        }
        else if (Screen.width <= SettingsMenu.HighWidth)
        {
            Singleton<ResolutionManager>.Instance.SetNewResolution(SettingsMenu.HighWidth, SettingsMenu.HighHeight, isTrue);
        }
        else
        {
            Singleton<ResolutionManager>.Instance.SetNewResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        }
    }

    // == changing the levels
    public void ChangeMusicVolume(float val)
    {
        m_CurrentPlayerData.MusicVolume = val;
        Singleton<AudioManager>.Instance.VolumeMusic = val;
    }

    public void ChangeVOVolume(float val)
    {
        m_CurrentPlayerData.VOVolume = val;
        Singleton<AudioManager>.Instance.VolumeVO = val;
    }

    /// <summary>
    /// One sound slider sets both FX and ambient volume, in the profile and in AudioManager.
    /// </summary>
    public void ChangeSoundVolume(float val)
    {
        m_CurrentPlayerData.SoundVolume = val;
        m_CurrentPlayerData.AmbientVolume = val;

        Singleton<AudioManager>.Instance.VolumeFX = val;
        Singleton<AudioManager>.Instance.VolumeAmbient = val;
    }

    // == difficulty slider
    public void SetDifficultyMode(int diffMode)
    {
        // Stored as a raw int with no range check.
        m_CurrentPlayerData.DifficultyMode = diffMode;
    }

    #region LIFE CYCLE

    /// <summary>
    /// Records the starting screen size as the baseline for CheckResolutions; a game that starts
    /// windowed is snapped to a preset size by ToggleFullscreen(false).
    /// </summary>
    private void Start()
    {
        StartCoroutine(ClearConsole());
        m_screenHight = Screen.height;
        m_screenWidth = Screen.width;

        if( !Screen.fullScreen )
            ToggleFullscreen(false);
    }

    private void Update()
    {
        // CheckResolutions runs before the size fields are refreshed, so it compares the current
        // screen against the previous frame's size.
        CheckResolutions();
        m_screenHight = Screen.height;
        m_screenWidth = Screen.width;
    }

    public IEnumerator ChangeToWindowed()
    {
        yield return null;
    }

    private void CheckResolutions()
    {
        // A size change counts only in windowed mode and only once SettingsMenu has a non-empty
        // resolution list.
        if (!Screen.fullScreen)
        {
            var resolutions = SettingsMenu.ResolutionList;
            if (resolutions == null || resolutions.Count == 0)
            {
                return;
            }
            if (m_screenHight != Screen.height || m_screenWidth != Screen.width)
            {
                ChangeToWindowed();
            }
        }
    }

    /// <summary>
    /// Completing level b04 sends the player to the paywall scene and returns true; otherwise it
    /// returns false. A profile must be loaded.
    /// </summary>
    public bool CheckForPaywall()
    {
        if (Singleton<SaveManager>.Instance.ProfileData.GetLevelData("b04").LevelCompleted)
        {
            LoadingMenu.LoadScene("paywall", string.Empty);
            return true;
        }
        return false;
    }

    #endregion

    public void SaveSettings()
    {
        // PlayerPrefs is flushed first, then GeneralData and the current profile are saved.
        PlayerPrefs.Save();
        SaveGeneralData();
        SaveProfile();
    }

    protected override void OnApplicationQuit()
    {
        // The profile is saved before the base quit handling runs.
        SaveProfile();
        base.OnApplicationQuit();
    }
}
/// <summary>
/// Custom serialization binder to resolve assembly version mismatches with deserializations.
/// </summary>
public sealed class VersionDeserializationBinder : System.Runtime.Serialization.SerializationBinder
{
    /// <summary>
    /// Ignores the recorded assembly and looks typeName up in the executing assembly, so data whose
    /// stored assembly name differs still binds; for example "SaveData" from any assembly becomes
    /// "SaveData, " plus the running assembly's full name. Returns null when either name is empty
    /// or the type is not found.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
        {
            System.Type resultType = null;
            assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            resultType = System.Type.GetType(string.Format("{0}, {1}",typeName,assemblyName));

            return resultType;
        }
        return null;
    }
}
