// Stand-in for the Unity engine (UnityEngine.YieldInstruction, Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile,
// CustomYieldInstruction, AsyncOperation): plain objects that EngineHost reads while stepping
// coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal int m_WaitKind;
		internal float m_ResumeTime;
		internal object m_WaitObject;
		internal int m_LastFrame = -1;
		internal long m_LastFixedStep = -1;

		internal Coroutine() { }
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
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntilTime = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
				if (!wait) m_WaitUntilTime = -1f;
				return wait;
			}
		}
		public override void Reset() { m_WaitUntilTime = -1f; }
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

	// An operation that the stand-in finishes at once (loads read plain files) unless its owner
	// completes it later (scene loads finish at the next frame).
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal Action<AsyncOperation> m_Completed;

		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports values in between
		/// while an operation runs.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

		internal void Complete()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			if (m_Completed != null) m_Completed(this);
		}
	}
}
