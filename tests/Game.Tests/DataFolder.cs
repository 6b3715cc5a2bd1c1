using System.Reflection;
using System.Runtime.CompilerServices;

// The engine stand-in and the scripts keep static state, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>Points GAME_DATA_PATH at a fresh temporary folder; NewRun starts the game afresh in another.</summary>
static class DataFolder
{
	public static string Path { get; private set; }

	[ModuleInitializer]
	internal static void Init()
	{
		Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path);
	}

	/// <summary>A new data folder and an empty engine: as a first start of the program.</summary>
	public static void NewRun()
	{
		Init();
		Restart();
	}

	/// <summary>The engine emptied but the data folder kept: as the program started again.</summary>
	public static void Restart()
	{
		UnityEngine.Host.Reset();
		// A quit ended the process, and with it the managers' note that the application was quitting.
		foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
			if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>))
				type.BaseType.GetField("m_IsQuitting", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
	}
}
