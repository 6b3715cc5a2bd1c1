/*
 * Checks that SaveManager, saved game state and EventManager hold across a simulated restart.
 * Tests start with DataFolder.NewRun and write through the singletons; the persistence tests then
 * call DataFolder.Restart and fetch Singleton<...>.Instance again. As the first test shows, that
 * is a new object, and it knows only what was written to disk. Keeper is a minimal StateBehaviour
 * keyed by its own UniqueID, so the game-state test can tell matched objects from unknown ones.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>The managers, saving and events that every scene leans on.</summary>
public class SharedClassesTests
{

	[Fact]
	public void ProfileIsSavedAndLoadedBackByAFreshSaveManager()
	{
		DataFolder.NewRun();
		SaveManager saves = Singleton<SaveManager>.Instance;
		saves.AddPlayer("Anna");
		saves.CurrentPlayer = "Anna";
		saves.ProfileData.GetLevelData("a01").BestLevelScore = 1234;
		saves.SetDifficultyMode((int)SaveManager.DifficultyModes.ExpertMode);
		saves.ToggleProgressBars(false);
		saves.SaveProfile();

		DataFolder.Restart();
		SaveManager again = Singleton<SaveManager>.Instance;
		Assert.NotSame(saves, again);
		Assert.Equal("Anna", again.CurrentPlayer);
		Assert.Equal(1, again.GeneralData.PlayerCount);
		// a01 is expected unlocked after the reload, though the test never unlocked it.
		Assert.True(again.ProfileData.GetLevelData("a01").LevelUnlocked);
		Assert.Equal(1234, again.ProfileData.GetLevelData("a01").BestLevelScore);
		Assert.Equal((int)SaveManager.DifficultyModes.ExpertMode, again.ProfileData.DifficultyMode);
		Assert.False(again.AreProgressBarsOn);
	}

	[Fact]
	public void DeletedProfileIsGoneAfterReload()
	{
		DataFolder.NewRun();
		SaveManager saves = Singleton<SaveManager>.Instance;
		saves.AddPlayer("Anna");
		saves.CurrentPlayer = "Anna";
		saves.AddPlayer("Ben");
		saves.CurrentPlayer = "Ben";
		// There is no SaveProfile here: the reload still seeing only Ben shows that adding and
		// removing players is written by those calls themselves.
		saves.RemovePlayer("Anna");

		DataFolder.Restart();
		SaveManager again = Singleton<SaveManager>.Instance;
		Assert.Equal(1, again.GeneralData.PlayerCount);
		Assert.Equal("Ben", again.GeneralData.PlayerName1);
		// Removing a player must also remove that player's .sav files, as SaveBackupUtils lists
		// them.
		Assert.Empty(SaveBackupUtils.GetSortedFileList("Anna", ".sav", false));
	}

	/// <summary>
	/// UniqueID is the key its state is filed under; Save and Load carry Value through the "value"
	/// entry, and StateContextNotFound records that loading found no entry for this id.
	/// </summary>
	public class Keeper : StateBehaviour
	{
		public string Id;
		public int Value;
		public bool NotFound;
		public override string UniqueID { get { return Id; } }
		public override void Save(StateContext ctx) { ctx["value"] = Value; }
		/// <summary>
		/// The unbox to int holds because Save stored an int under the same key.
		/// </summary>
		public override void Load(StateContext ctx) { Value = (int)ctx["value"]; }
		public override void StateContextNotFound() { NotFound = true; }
	}

	static Keeper MakeKeeper(string id, int value)
	{
		Keeper keeper = new GameObject(id).AddComponent<Keeper>();
		keeper.Id = id;
		keeper.Value = value;
		return keeper;
	}

	[Fact]
	public void SavedGameStateGivesEachObjectItsOwnValues()
	{
		DataFolder.NewRun();
		SaveManager saves = Singleton<SaveManager>.Instance;
		saves.AddPlayer("Anna");
		saves.CurrentPlayer = "Anna";
		GameState state = new GameState();
		foreach (Keeper k in new[] { MakeKeeper("first", 1), MakeKeeper("second", 2) })
		{
			StateContext ctx = new StateContext();
			k.Save(ctx);
			// Each context is filed under the object's UniqueID, the key the loader matches live
			// objects by.
			state[k.UniqueID] = ctx;
		}
		new GameStateSave(state).Save();

		DataFolder.Restart();
		// These are made after the restart with value 0 and must take 1 and 2 from disk; "fresh"
		// has no saved entry, so it keeps 7 and is flagged NotFound instead.
		Keeper first = MakeKeeper("first", 0), second = MakeKeeper("second", 0), fresh = MakeKeeper("fresh", 7);
		GameStateManager.Instance.LoadInternal();
		Assert.Equal(1, first.Value);
		Assert.Equal(2, second.Value);
		Assert.False(first.NotFound);
		Assert.True(fresh.NotFound);
		Assert.Equal(7, fresh.Value);

		GameStateManager.Instance.Delete();
		// The check uses the path the manager itself builds for Anna's state file.
		Assert.False(PortableIO.File.Exists(GameStateManager.Instance.PlayerFilePath("Anna")));
	}

	[Fact]
	public void EventsReachBoundListenersUntilUnbound()
	{
		DataFolder.NewRun();
		EventManager events = Singleton<EventManager>.Instance;
		object listener = new object();
		int heard = 0;
		// The handler adds the int parameter: GoalUpdated with 2 makes it 2, LevelStarted with 5
		// must not reach it, and after Unbind for this listener a further GoalUpdated adds
		// nothing.
		events.Bind(GameEvent.GoalUpdated, listener, param => heard += (int)param);
		events.Trigger(GameEvent.GoalUpdated, 2);
		events.Trigger(GameEvent.LevelStarted, 5);
		Assert.Equal(2, heard);
		events.Unbind(GameEvent.GoalUpdated, listener);
		events.Trigger(GameEvent.GoalUpdated, 2);
		Assert.Equal(2, heard);
	}
}
