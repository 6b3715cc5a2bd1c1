// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
namespace UnityEngine
{
	/// <summary>Game time advances by a fixed step each frame that the host steps, scaled by timeScale.</summary>
	public static class Time
	{
		public const float FrameStep = 1f / 30f;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		public static float fixedDeltaTime { get { return FrameStep; } }
		public static int frameCount { get; internal set; }

		internal static float s_LevelLoadTime;

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameStep;
			unscaledTime += FrameStep;
			deltaTime = FrameStep * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = s_LevelLoadTime = 0f;
			frameCount = 0;
		}
	}
}
