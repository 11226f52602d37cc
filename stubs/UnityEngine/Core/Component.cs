// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): plain, no rendering.
// The lifecycle messages (Awake, OnEnable, Start, Update, ...) are called by EngineHost by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		/// <summary>
		/// Takes whatever owner EngineHost has pending, which is null outside its component
		/// creation, so a component made with new gets no GameObject and no log line, unlike Unity,
		/// which logs a warning when a MonoBehaviour is created with new.
		/// </summary>
		public Component()
		{
			// The host sets the owner before constructing, so constructors of engine components can use it.
			m_GameObject = EngineHost.s_PendingOwner;
		}

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public override string name
		{
			get { return ReferenceEquals(m_GameObject, null) ? base.name : m_GameObject.name; }
			set { if (ReferenceEquals(m_GameObject, null)) base.name = value; else m_GameObject.name = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				EngineHost.OnEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Lifecycle state kept by the host.
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableCalled;

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			return EngineHost.StartCoroutine(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = EngineHost.CallRoutineByName(this, methodName, value);
			if (routine == null) return null;
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutine(this, routine); }
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutine(this, methodName); }
		public void StopAllCoroutines() { EngineHost.StopAllCoroutines(this); }

		// ---- Invoke ----
		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return EngineHost.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }
	}
}
