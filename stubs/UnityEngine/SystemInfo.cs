// Stand-in for the game engine: not the engine itself. What the game asks of the machine and the
// language list it chooses from.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>The machine's memory in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)Math.Min(int.MaxValue, GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}

	// The engine's numbering.
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Polish = 27,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42,
	}

	public static class Profiler
	{
		/// <summary>The memory an asset takes: nothing, as no art or sound is loaded.</summary>
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}
}
