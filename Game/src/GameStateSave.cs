using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using UnityEngine;

public class GameStateSave
{
    private GameState gameState;
    private string CurrentPlayer;
    private string PlayerFilePath;
    private string PlayerPrefsKey;
    private bool XmlFileExists;
    private Stream stream;
    private BinaryFormatter bformatter;

    /// <summary>
    /// The constructor leaves any old file in place; it is replaced only once Save has serialized
    /// the state.
    /// </summary>
    public GameStateSave(GameState Gamestate)
    {
        CurrentPlayer = GameStateManager.Instance.CurrentPlayer;
        PlayerFilePath = GameStateManager.Instance.PlayerFilePath(CurrentPlayer);
        PlayerPrefsKey = GameStateManager.Instance.PlayerPrefsKey(CurrentPlayer);
        gameState = Gamestate;

        PortableIO.Directory.Create(Path.GetDirectoryName(PlayerFilePath));

        bformatter = new BinaryFormatter();
        // The binder handles type lookup when this data is read back.
        bformatter.Binder = new VersionDeserializationBinder();

        // The level name is stored under the player's key so that level can be opened again on
        // load.
        UnityEngine.PlayerPrefs.SetString(PlayerPrefsKey, Application.loadedLevelName);
        UnityEngine.PlayerPrefs.Save(); // apparently this is the only way to assure the data is correctly written every time

    }

    /// <summary>
    /// Save serializes the state first, then replaces the player's file and closes the stream.
    /// </summary>
    public void Save()
    {
        MemoryStream buffer = new MemoryStream();
        bformatter.Serialize(buffer, gameState);

        if (PortableIO.File.Exists(PlayerFilePath))
        {
            PortableIO.File.Delete(PlayerFilePath);
        }
        PortableIO.File.CreateEmpty(PlayerFilePath);

        stream = PortableIO.File.GetWriteStream(PlayerFilePath);
        buffer.WriteTo(stream);
        stream.Close();
    }

}
