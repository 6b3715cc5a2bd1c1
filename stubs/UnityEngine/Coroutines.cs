// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal object m_Waiting;      // what the routine waits on: null (next frame), or one of the kinds below
		internal float m_WakeTime;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; }
	}

	/// <summary>A scene loading in the background; done after a few frames.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal string m_Scene;
		internal int m_Frames;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
