// Stand-in of Unity's MonoBehaviour and its coroutines: StartCoroutine (an IEnumerator or a method
// name) runs to the first yield at once and resumes on a later frame after null, WaitForSeconds,
// a nested Coroutine, a WWW or an AsyncOperation; Invoke, InvokeRepeating and CancelInvoke call
// methods by name.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_OnEnableCalled;
		[NonSerialized] internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator Routine)
		{
			return Engine.StartCoroutine(this, Routine);
		}

		public Coroutine StartCoroutine(string MethodName)
		{
			return StartCoroutine(MethodName, null);
		}

		public Coroutine StartCoroutine(string MethodName, object Value)
		{
			object Routine = Engine.CallAndReturn(this, MethodName, Value);
			return StartCoroutine((IEnumerator)Routine);
		}

		public void Invoke(string MethodName, float Time)
		{
			Engine.AddInvoke(this, MethodName, Time, -1.0f);
		}

		public void InvokeRepeating(string MethodName, float Time, float RepeatRate)
		{
			Engine.AddInvoke(this, MethodName, Time, RepeatRate);
		}

		public void CancelInvoke(string MethodName)
		{
			Engine.CancelInvokes(this, MethodName);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvokes(this, null);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float Seconds)
		{
			m_Seconds = Seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Waiting;
		internal float m_ResumeTime;
		internal int m_StepFrame;
		internal bool m_IsDone;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}
	}
}
