// Stand-in for the game engine: not the engine itself, only what the scripts call of it.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
		public bool IsInvoking() { return Host.HasInvoke(this, null); }
		public bool IsInvoking(string methodName) { return Host.HasInvoke(this, methodName); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Host.FindMethod(GetType(), methodName);
			if (method == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutine((IEnumerator)method.Invoke(this, args));
		}
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => Host.RoutineName(c.m_Routine) == methodName); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }
	}
}
