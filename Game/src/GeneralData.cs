/*
 * Holds the game's general settings (volumes, mute flags, up to five player names, gameplay
 * toggles and screen size) and moves them between three places: defaults set in the parameterless
 * constructor, a SerializationInfo round trip through GetObjectData and the matching constructor,
 * and Unity PlayerPrefs. The private flag decides whether CheckWithPlayerPrefs does anything. Only
 * an instance built fresh imports the PlayerPrefs keys, recounts the named players and then calls
 * the SaveManager singleton. An instance rebuilt from serialized data skips all of that.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;

[Serializable]
public class GeneralData : ISerializable
{
    /// <summary>
    /// True only for instances made by the parameterless constructor; the deserializing constructor
    /// clears it after chaining, so CheckWithPlayerPrefs imports from PlayerPrefs only when no
    /// serialized data was loaded.
    /// </summary>
    bool m_CheckPlayerPrefs;
    /// <summary>
    /// Sets the values a fresh profile starts with: master volume at full, the other four channels
    /// at 0.7, nothing muted, no players, empty names so the recount in CheckWithPlayerPrefs treats
    /// every slot as unused, and both screen sizes at -1.
    /// </summary>
    public GeneralData()
    {
        AmbientVolume = 0.7f;
        MasterVolume = 1.0f;
        MusicVolume = 0.7f;
        SoundVolume = 0.7f;        
        VOVolume = 0.7f;
        MuteAmbient = false;
        MuteMusic = false;
        MuteSound = false;
        MuteVO = false;
        PlayerCount = 0;

        CurrentPlayer = string.Empty;
        PlayerName1 = string.Empty;
        PlayerName2 = string.Empty;
        PlayerName3 = string.Empty;
        PlayerName4 = string.Empty;
        PlayerName5 = string.Empty;
        

        ProgressBars = true;
        Tutorials = true;
        FullScreen = true;
        ScreenHeight = -1;
        ScreenWidth = -1;

        m_CheckPlayerPrefs = true;
    }

    /// <summary>
    /// Chains to the parameterless constructor first, then overwrites every property from the same
    /// keys GetObjectData writes. SerializationInfo.GetValue throws when a key is absent, so the
    /// defaults do not fill in for missing entries; a property added on one side needs its key on
    /// the other side too.
    /// </summary>
    public GeneralData(SerializationInfo info, StreamingContext ctxt) : this()
    {

        AmbientVolume = (float)info.GetValue("AmbientVolume", typeof(float));
        MasterVolume = (float)info.GetValue("MasterVolume", typeof(float));
        MusicVolume = (float)info.GetValue("MusicVolume", typeof(float));
        SoundVolume = (float)info.GetValue("SoundVolume", typeof(float));
        VOVolume = (float)info.GetValue("VOVolume", typeof(float));
        MuteAmbient = (bool)info.GetValue("MuteAmbient", typeof(bool));
        MuteMusic = (bool)info.GetValue("MuteMusic", typeof(bool));
        MuteSound = (bool)info.GetValue("MuteSound", typeof(bool));
        MuteVO = (bool)info.GetValue("MuteVO", typeof(bool));
        PlayerCount = (int)info.GetValue("PlayerCount", typeof(int));
        CurrentPlayer = (string)info.GetValue("CurrentPlayer", typeof(string));
        PlayerName1 = (string)info.GetValue("PlayerName1", typeof(string));
        PlayerName2 = (string)info.GetValue("PlayerName2", typeof(string));
        PlayerName3 = (string)info.GetValue("PlayerName3", typeof(string));
        PlayerName4 = (string)info.GetValue("PlayerName4", typeof(string));
        PlayerName5 = (string)info.GetValue("PlayerName5", typeof(string));
        ProgressBars = (bool)info.GetValue("ProgressBars", typeof(bool));
        Tutorials = (bool)info.GetValue("Tutorials", typeof(bool));
        FullScreen = (bool)info.GetValue("FullScreen", typeof(bool));
        ScreenHeight = (int)info.GetValue("ScreenHeight", typeof(int));
        ScreenWidth = (int)info.GetValue("ScreenWidth", typeof(int));        

        // Set after this() has turned it on, so values loaded here are not replaced by PlayerPrefs
        // entries when CheckWithPlayerPrefs is called.
        m_CheckPlayerPrefs = false;
    }

    #region Volume settings
    public float AmbientVolume { get; set; }
    public float MasterVolume { get; set; }
    public float MusicVolume { get; set; }
    public float SoundVolume { get; set; }
    public float VOVolume { get; set; }          
    public bool MuteAmbient { get; set; }
    public bool MuteMusic { get; set; }
    public bool MuteSound { get; set; }
    public bool MuteVO { get; set; }
    #endregion

    /// <summary>
    /// On a fresh instance, CheckWithPlayerPrefs replaces this with a count of the non-empty name
    /// slots.
    /// </summary>
    public int PlayerCount { get; set; }
    // Player Name Data
    public string CurrentPlayer { get; set; }
    public string PlayerName1 { get; set; }
    public string PlayerName2 { get; set; }
    public string PlayerName3 { get; set; }
    public string PlayerName4 { get; set; }
    public string PlayerName5 { get; set; }

    // Gameplay Data
    public bool ProgressBars { get; set; }
    public bool Tutorials { get; set; }
    // Resolution Settings
    public bool FullScreen { get; set; }
    public int ScreenHeight { get; set; }
    public int ScreenWidth { get; set; }


    #region ISerializable
    /// <summary>
    /// Writes every property under a key equal to its property name; the deserializing constructor
    /// reads the same 21 keys, so renaming a key on one side only makes deserialization fail.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("AmbientVolume", AmbientVolume);
        info.AddValue("MasterVolume", MasterVolume);
        info.AddValue("MusicVolume", MusicVolume);
        info.AddValue("SoundVolume", SoundVolume);
        info.AddValue("VOVolume", VOVolume);
        info.AddValue("MuteAmbient", MuteAmbient);
        info.AddValue("MuteMusic", MuteMusic);
        info.AddValue("MuteSound", MuteSound);
        info.AddValue("MuteVO", MuteVO);
        info.AddValue("PlayerCount", PlayerCount);
        info.AddValue("CurrentPlayer", CurrentPlayer);
        info.AddValue("PlayerName1", PlayerName1);
        info.AddValue("PlayerName2", PlayerName2);
        info.AddValue("PlayerName3", PlayerName3);
        info.AddValue("PlayerName4", PlayerName4);
        info.AddValue("PlayerName5", PlayerName5);
        info.AddValue("ProgressBars", ProgressBars);
        info.AddValue("Tutorials", Tutorials);
        info.AddValue("FullScreen", FullScreen);
        info.AddValue("ScreenHeight", ScreenHeight);
        info.AddValue("ScreenWidth", ScreenWidth);
    }
    #endregion

    /// <summary>
    /// Returns at once on an instance restored from serialized data. Otherwise each PlayerPrefs key
    /// that exists replaces the matching property, and a missing key leaves the constructor default
    /// in place; the keys are spelled differently from the serialization keys, e.g. "voVolume"
    /// against "VOVolume". The flag is not cleared here, so a second call on the same instance
    /// repeats the import, the recount and the save call.
    /// </summary>
    public void CheckWithPlayerPrefs()
    {
        if (m_CheckPlayerPrefs == false)
            return;

        Debug.Log("Loading from PlayerPrefs to local folder");

        #region load from playerprefs
        if (PlayerPrefs.HasKey("playerName1"))
            PlayerName1 = PlayerPrefs.GetString("playerName1");

        if (PlayerPrefs.HasKey("playerName2"))
            PlayerName2 = PlayerPrefs.GetString("playerName2");

        if (PlayerPrefs.HasKey("playerName3"))
            PlayerName3 = PlayerPrefs.GetString("playerName3");

        if (PlayerPrefs.HasKey("playerName4"))
            PlayerName4 = PlayerPrefs.GetString("playerName4");

        if (PlayerPrefs.HasKey("playerName5"))
            PlayerName5 = PlayerPrefs.GetString("playerName5");

        if (PlayerPrefs.HasKey("currentPlayer"))
            CurrentPlayer = PlayerPrefs.GetString("currentPlayer");

        if (PlayerPrefs.HasKey("playerCount"))
            PlayerCount = PlayerPrefs.GetInt("playerCount");

        // Booleans are stored as ints: only 1 reads as true, so a stored 0 or 2 both give false.
        if (PlayerPrefs.HasKey("muteSound"))
            MuteSound = PlayerPrefs.GetInt("muteSound") == 1;

        if (PlayerPrefs.HasKey("muteMusic"))
            MuteMusic = PlayerPrefs.GetInt("muteMusic") == 1;

        if (PlayerPrefs.HasKey("muteAmbient"))
            MuteAmbient = PlayerPrefs.GetInt("muteAmbient") == 1;

        if (PlayerPrefs.HasKey("masterVolume"))
            MasterVolume = PlayerPrefs.GetFloat("masterVolume");

        if (PlayerPrefs.HasKey("soundVolume"))
            SoundVolume = PlayerPrefs.GetFloat("soundVolume");

        if (PlayerPrefs.HasKey("musicVolume"))
            MusicVolume = PlayerPrefs.GetFloat("musicVolume");

        if (PlayerPrefs.HasKey("ambientVolume"))
            AmbientVolume = PlayerPrefs.GetFloat("ambientVolume");

        if (PlayerPrefs.HasKey("muteVO"))
            MuteVO = PlayerPrefs.GetInt("muteVO") == 1;

        if (PlayerPrefs.HasKey("voVolume"))
            VOVolume = PlayerPrefs.GetFloat("voVolume");

        if (PlayerPrefs.HasKey("tutorials"))
            Tutorials = PlayerPrefs.GetInt("tutorials") == 1;

        if (PlayerPrefs.HasKey("progressbars"))
            ProgressBars = PlayerPrefs.GetInt("progressbars") == 1;

        if (PlayerPrefs.HasKey("fullscreen"))
            FullScreen = PlayerPrefs.GetInt("fullscreen") == 1;

        if (PlayerPrefs.HasKey("screenWidth"))
            ScreenWidth = PlayerPrefs.GetInt("screenWidth");

        if (PlayerPrefs.HasKey("screenHeight"))
            ScreenHeight = PlayerPrefs.GetInt("screenHeight");
        #endregion

        #region Recount saved players
        // Runs after the playerCount key was read, so that stored value never survives. Each slot
        // is counted on its own and the names need not be contiguous: names "A", "", "B", "", ""
        // give PlayerCount 2.
        PlayerCount = 0;

        if (PlayerName1 != string.Empty)
            ++PlayerCount;

        if (PlayerName2 != string.Empty)
            ++PlayerCount;

        if (PlayerName3 != string.Empty)
            ++PlayerCount;

        if (PlayerName4 != string.Empty)
            ++PlayerCount;

        if (PlayerName5 != string.Empty)
            ++PlayerCount;
        #endregion

        // Reached on every import that was not skipped, so a fresh profile is handed to
        // SaveManager.SaveGeneralData right after its PlayerPrefs values are merged in.
        Singleton<SaveManager>.Instance.SaveGeneralData();
    }
}
