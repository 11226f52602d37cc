// Stand-in for the Unity engine (UnityEngine.Object): plain, no rendering.
// A destroyed object compares equal to null, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId = 1;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;
		internal int m_InstanceId;
		string m_Name;

		public Object()
		{
			m_InstanceId = s_NextInstanceId++;
		}

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceId; }

		// A field-by-field copy with its own identity (Instantiate of an asset that is not a GameObject).
		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceId = s_NextInstanceId++;
			o.m_Destroyed = false;
			o.m_DestroyQueued = false;
			return o;
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return m_Destroyed;
			Object o = other as Object;
			if (ReferenceEquals(o, null)) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return (m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"); }

		// ---- destruction ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) { EngineHost.QueueDestroy(obj, t); return; }
			if (obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			EngineHost.QueueDestroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			// The allowDestroyingAssets argument is ignored, so any object is destroyed at once;
			// Unity refuses to destroy an asset and logs an error unless that argument is true.
			EngineHost.DestroyNow(obj);
		}

		// Called by the host when the object is really destroyed.
		internal virtual void DestroyInternal() { m_Destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			// The flag is set even on a child GameObject or a component of one; Unity only keeps
			// root GameObjects, or components on them, and logs a warning for any other object.
			if (go != null) go.m_DontDestroyOnLoad = true;
		}

		// ---- finding ----
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in EngineHost.FindObjectsOfType(typeof(T), false)) return (T)o;
			return null;
		}
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineHost.FindObjectsOfType(type, false)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineHost.FindObjectsOfType(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(EngineHost.FindObjectsOfType(type, false)).ToArray();
		}

		// ---- instantiation (deep copy of a GameObject hierarchy; see Cloner) ----
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, null, null);
		}
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, null, null);
		}
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, true, position, rotation);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, true, position, rotation);
		}
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, null, null);
		}
		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false, null, null);
		}
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, true, position, rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Instantiate(original, parent, true, position, rotation);
		}
	}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
