using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>Playing a level as Player's builders make it, through Player.Program's commands: the
/// helpers the level tests share.</summary>
static class LevelPlay
{
	public static string Run(string command) { return Player.Program.Run(command); }

	public static void Click(string path) { Assert.Equal("", Run("click " + path)); }

	public static T Get<T>(string path) { return GameObject.Find("/" + path).GetComponent<T>(); }

	public static string Text(string path) { return Get<TextMeshPro>(path).text; }

	public static int Res(ResourceType type) { return ResourceManager.Instance.GetResource(type); }

	public static IngameMenu Menu { get { return IngameMenu.Instance; } }

	public static ObjectBase Obj(string name) { return Get<ObjectBase>(name); }

	/// <summary>Finishes the object's work at once, as the debug menu's Fix All does.</summary>
	public static void Finish(string name) { ((Obstacle)Obj(name)).OnFixAllButtonPressed(); }

	/// <summary>Clicks where the object is now: for objects that are clones of one name, or that move.</summary>
	public static void ClickAt(Component target)
	{
		Vector3 point = Host.ScreenPointOf(target.gameObject).Value;
		Assert.Equal("", Run("clickat " + point.x + " " + point.y));
	}

	/// <summary>Picks the choice of the given number in the open choice menu.</summary>
	public static void Choose(int level)
	{
		Host.Step();   // a button's collider comes on with its zero-delay Invoke, on the frame after the menu opens
		foreach (ChoiceMenuBtn button in UnityEngine.Object.FindObjectsOfType<ChoiceMenuBtn>())
			if (button.ChoiceLevel == level && button.GetComponent<Collider2D>().enabled)
			{
				Vector3 point = (Vector3)Host.ScreenPointOf(button.gameObject);
				Assert.Equal("", Run("clickat " + point.x + " " + point.y));
				return;
			}
		Assert.Fail("no choice " + level);
	}

	/// <summary>A profile of the given difficulty with the tutorials off, saved; then a fresh start.</summary>
	public static void Profile(SaveManager.DifficultyModes difficulty)
	{
		DataFolder.NewRun();
		SaveManager saves = Singleton<SaveManager>.Instance;
		saves.AddPlayer("Anna");
		saves.CurrentPlayer = "Anna";
		saves.ToggleTutorials(false);
		saves.SetDifficultyMode((int)difficulty);
		saves.SaveProfile();
		DataFolder.Restart();
	}

	/// <summary>The level opened directly, its briefing closed and the level started with a click on the ground.</summary>
	public static void StartLevel(string id)
	{
		Player.Scenes.RegisterAll();
		Host.LoadScene(id);
		Host.Step();
		Run("frames 5");
		SkipDialogue();
		Assert.True(Menu.BriefingMenu.m_Visible);
		Click("briefingMenu(Clone)/button");
		Run("frames 10");
		Run("clickat 1000 600");
		Run("frames 2");
		Assert.True(GameWorld.Instance.IsLevelStarted);
	}

	/// <summary>A dialogue playing (as a level's intro or outro) is skipped with its button, once the
	/// button has come in, and has ended.</summary>
	public static void SkipDialogue()
	{
		if (!Menu.IsDialogueMenuActive) return;
		Collider2D skip = GameObject.Find("/dialogueMenu(Clone)/button").GetComponent<Collider2D>();
		StepUntil(() => skip.enabled, 120);
		Click("dialogueMenu(Clone)/button");
		StepUntil(() => !Menu.IsDialogueMenuActive, 120);
	}

	/// <summary>Steps frames until the condition holds; fails after the given number.</summary>
	public static void StepUntil(System.Func<bool> condition, int frames = 3000)
	{
		for (int i = 0; i < frames && !condition(); i++) Host.Step();
		Assert.True(condition());
	}

	/// <summary>An exception in a script fails the test, as the engine would only have logged it:
	/// held by a test class from its constructor and disposed with it.</summary>
	public sealed class ExceptionLog : IDisposable
	{
		readonly List<string> m_Exceptions = new List<string>();
		readonly Application.LogCallback m_Log;

		public ExceptionLog()
		{
			m_Log = (message, stack, type) => { if (type == LogType.Exception) m_Exceptions.Add(message + "\n" + stack); };
			Application.logMessageReceived += m_Log;
		}

		/// <summary>Forgets what was logged so far: for a test that logs an exception on purpose.</summary>
		public void Clear() { m_Exceptions.Clear(); }

		public void Dispose()
		{
			Application.logMessageReceived -= m_Log;
			Assert.True(m_Exceptions.Count == 0, string.Join("\n", m_Exceptions));
		}
	}
}
