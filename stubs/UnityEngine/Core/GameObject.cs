// Stand-in for the Unity engine (UnityEngine.GameObject): plain, no rendering.
// Holds its components (the Transform first), tag, layer and active flag; activation runs
// Awake/OnEnable/OnDisable through EngineHost as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the object's components in a list that is searched front to back, skipping any marked
	/// destroyed. The constructor builds the Transform before the other requested components.
	/// Registration, component creation and activation changes go to EngineHost. The child, parent,
	/// message and find searches walk the Transform tree or EngineHost.LiveObjects().
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_InScene;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			base.name = name;
			m_InScene = !EngineHost.BuildingTemplate;
			Type tType = typeof(Transform);
			if (components != null)
				foreach (Type t in components)
					if (t != null && typeof(Transform).IsAssignableFrom(t)) tType = t;
			m_Transform = (Transform)EngineHost.CreateComponent(tType, this);
			m_Components.Add(m_Transform);
			if (m_InScene) EngineHost.RegisterObject(this);
			if (components != null)
				foreach (Type t in components)
					if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf) return false;
				Transform p = m_Transform == null ? null : m_Transform.m_Parent;
				return p == null || ReferenceEquals(p.m_GameObject, null) || p.m_GameObject.activeInHierarchy;
			}
		}
		/// <summary>
		/// Any string is stored here, and null becomes "Untagged", whereas Unity throws when the
		/// tag is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored here, whereas Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// A plain string compare, so an undefined tag just gives false here, where Unity also logs
		/// an error.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			EngineHost.ChangeActivation(this, () => m_ActiveSelf = value);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			return EngineHost.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) results.Add((T)(object)c);
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (Transform child in m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				T r = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
				if (r != null) return r;
			}
			return default(T);
		}
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				Component r = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInChildren(includeInactive, results);
		}
		void CollectInChildren<T>(bool includeInactive, List<T> results)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) results.Add((T)(object)c);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed) child.m_GameObject.CollectInChildren(includeInactive, results);
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
				if (type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				foreach (Component c in t.m_GameObject.m_Components)
					if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (EngineHost.SendMessageTo(mb, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		/// <summary>
		/// The options argument is ignored and no receiver is ever required, so a message nobody
		/// handles passes silently here, whereas Unity logs an error under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed) child.m_GameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			if (slash >= 0)
			{
				string rootName = path.Substring(0, slash);
				string rest = path.Substring(slash + 1);
				foreach (GameObject go in EngineHost.LiveObjects())
				{
					if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					Transform t = go.m_Transform.Find(rest);
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		internal override void DestroyInternal()
		{
			base.DestroyInternal();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
