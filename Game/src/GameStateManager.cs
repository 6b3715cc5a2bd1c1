using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Saves a level's GameState through GameStateSave and restores it: a GameState file per player
/// under the data folder, and the saved level's name in PlayerPrefs under the player's key.
/// </summary>
public class GameStateManager : Singleton<GameStateManager>
{
	private const string STATE_PATH = "Saves/STATE/";
	private const string STATE_FILE_EXT = ".dat";

	public string CurrentPlayer
	{
		get { return Singleton<SaveManager>.Instance.CurrentPlayer; }
	}

	/// <summary>
	/// Relative to the persistent data folder, as PortableIO takes it; e.g. "Saves/STATE/anna.dat".
	/// </summary>
	public string PlayerFilePath(string player)
	{
		return STATE_PATH + player + STATE_FILE_EXT;
	}

	public string PlayerPrefsKey(string player)
	{
		return "gameState_" + player;
	}

	/// <summary>
	/// Stores the context of each StateBehaviour of the scene that has a LevelID under that id,
	/// together with the loaded level's name. The components of one object share its id, so they
	/// share one context, as LoadInternal hands that one context to each of them.
	/// </summary>
	public void Save()
	{
		GameState gameState = new GameState();
		foreach (StateBehaviour behaviour in FindObjectsOfType<StateBehaviour>())
		{
			string id = behaviour.LevelID;
			if (id == null)
			{
				continue;
			}
			StateContext ctx;
			if (!gameState.TryGetValue(id, out ctx))
			{
				ctx = gameState[id] = new StateContext();
			}
			behaviour.Save(ctx);
		}
		new GameStateSave(gameState).Save();
	}

	/// <summary>
	/// Takes the LevelID of each StateBehaviour of the scene as the level is made, then gives each
	/// the context saved under it, or calls its StateContextNotFound, then runs every Postload.
	/// Loads nothing when no state is saved, or when the saved state is of another level.
	/// </summary>
	public void LoadInternal()
	{
		// Taken before any Load, so objects that loading creates or destroys do not change the set.
		StateBehaviour[] behaviours = FindObjectsOfType<StateBehaviour>();
		foreach (StateBehaviour behaviour in behaviours)
		{
			_ = behaviour.LevelID;
		}
		string path = PlayerFilePath(CurrentPlayer);
		if (!PortableIO.File.Exists(path) || PlayerPrefs.GetString(PlayerPrefsKey(CurrentPlayer)) != Application.loadedLevelName)
		{
			return;
		}

		Stream stream = PortableIO.File.GetReadStream(path);
		BinaryFormatter bformatter = new BinaryFormatter();
		bformatter.Binder = new VersionDeserializationBinder();
		GameState gameState = (GameState)bformatter.Deserialize(stream);
		stream.Close();

		foreach (StateBehaviour behaviour in behaviours)
		{
			string id = behaviour.LevelID;
			StateContext ctx;
			if (id != null && gameState.TryGetValue(id, out ctx))
			{
				behaviour.Load(ctx);
			}
			else
			{
				behaviour.StateContextNotFound();
			}
		}

		foreach (StateBehaviour behaviour in behaviours)
		{
			if (behaviour != null)
			{
				behaviour.Postload();
			}
		}
	}

	/// <summary>
	/// Removes the current player's saved level: its file and its PlayerPrefs entry.
	/// </summary>
	public void Delete()
	{
		string player = CurrentPlayer;
		string path = PlayerFilePath(player);
		if (PortableIO.File.Exists(path))
		{
			PortableIO.File.Delete(path);
		}
		PlayerPrefs.DeleteKey(PlayerPrefsKey(player));
		PlayerPrefs.Save();
	}
}
