// Stand-in for the game engine: not the engine itself. An animator keeps the state it was told to
// play and the parameters set on it; no clips run, so it reports none.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Records the state and parameters it is given; unlike Unity's Animator, nothing plays, so
	/// normalized time stays where Play set it and no clip info is returned.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		string m_State;
		float m_NormalizedTime;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			m_NormalizedTime = normalizedTime;
		}

		public float GetFloat(string name)
		{
			float value;
			return m_Floats.TryGetValue(name, out value) ? value : 0f;
		}
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = m_NormalizedTime };
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public sealed class AnimationClip : Object
	{
		public float frameRate { get; internal set; } = 60f;
		public float length { get; internal set; }
	}

	public class RuntimeAnimatorController : Object
	{
	}
}
