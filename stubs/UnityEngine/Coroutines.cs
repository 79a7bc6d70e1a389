// Stands in for the Unity engine's coroutine types (Coroutine and the yield instructions); EngineLoop runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal Func<bool> m_Ready;
		internal bool m_Done, m_EndOfFrame;
		internal int m_Frame;
		/// <summary>The coroutines that yielded this one and wait for it to finish.</summary>
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;
		Action<AsyncOperation> m_Completed;
		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Jumps from 0 straight to 1 on completion, where Unity's progress climbs through
		/// fractions while the work runs.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }
		public int priority { get; set; }
		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}
		internal void Complete() { m_IsDone = true; if (m_Completed != null) m_Completed(this); }
	}
}
