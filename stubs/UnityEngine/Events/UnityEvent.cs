// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent, UnityEvent<T0>): plain, the listeners added in code are really called.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Keeps the listeners added in code, in order.</summary>
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		internal void AddDelegate(Delegate d)
		{
			if (d != null)
				m_Listeners.Add(d);
		}

		internal void RemoveDelegate(Delegate d)
		{
			int index = m_Listeners.FindIndex(l => l.Equals(d));
			if (index >= 0)
				m_Listeners.RemoveAt(index);
		}

		// A listener added or removed while the event runs takes effect from the next call, as in the engine.
		internal Delegate[] Snapshot()
		{
			return m_Listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
