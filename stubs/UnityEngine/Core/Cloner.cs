// Stand-in for the Unity engine's object copying (Object.Instantiate): copies a GameObject with its
// children and components. Project scripts get their serialized fields copied (public or
// [SerializeField], not [NonSerialized], of a type the engine serializes; [Serializable] classes,
// arrays and lists are copied by value; a null string, array, list or [Serializable] class comes out
// empty); the other fields of a copied [Serializable] object keep the values its constructor gives,
// and ISerializationCallbackReceiver is called on the original (before) and the copy (after), as
// the engine's serialization does. Engine components copy their whole state. References to
// objects inside the copied hierarchy are remapped to the copies, as the engine does. The copy then
// enters the scene and its active behaviours get Awake/OnEnable at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map;
			GameObject clone = CloneHierarchy(srcGo, out map);
			clone.name = srcGo.name + "(Clone)";
			Transform ct = clone.m_Transform, st = srcGo.m_Transform;

			if (parent != null)
			{
				ct.m_Parent = parent;
				parent.m_Children.Add(ct);
				if (pos.HasValue) { ct.position = pos.Value; ct.rotation = rot.Value; }
				else if (worldStays)
				{
					ct.position = st.position;
					ct.rotation = st.rotation;
				}
			}
			else
			{
				ct.m_LocalPosition = pos.HasValue ? pos.Value : st.position;
				ct.m_LocalRotation = rot.HasValue ? rot.Value : st.rotation;
				ct.m_LocalScale = st.lossyScale;
			}

			bool enter = parent != null ? parent.m_GameObject.m_InScene : !EngineHost.BuildingTemplate;
			if (enter) EngineHost.EnterScene(clone);

			if (original is GameObject) return clone;
			object mapped;
			return map.TryGetValue(original, out mapped) ? (Object)mapped : null;
		}

		/// <summary>Copies the hierarchy out of the scene (a template), with references remapped.</summary>
		internal static GameObject CloneHierarchy(GameObject src, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone;
			EngineHost.BeginTemplate();
			try { clone = CloneObject(src, null, map, pairs); }
			finally { EngineHost.EndTemplate(); }

			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				ISerializationCallbackReceiver r = p.Key as ISerializationCallbackReceiver;
				if (r != null) r.OnBeforeSerialize();
			}
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				ISerializationCallbackReceiver r = p.Value as ISerializationCallbackReceiver;
				if (r != null) r.OnAfterDeserialize();
			}
			return clone;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			Transform st = src.m_Transform;
			if (st.GetType() != typeof(Transform)) EngineHost.AddComponent(go, st.GetType());
			Transform t = go.m_Transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			map[st] = t;
			pairs.Add(new KeyValuePair<Component, Component>(st, t));
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }

			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed || ReferenceEquals(c, st)) continue;
				Component cc = EngineHost.CreateComponent(c.GetType(), go);
				go.m_Components.Add(cc);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in st.m_Children)
				if (!child.m_Destroyed) CloneObject(child.m_GameObject, t, map, pairs);
			return go;
		}

		// ---- field copying ----
		static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_SimpleStruct = new Dictionary<Type, bool>();

		static bool IsBaseType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
		}

		internal static bool IsEngineType(Type t) { return t.Assembly == EngineAssembly; }

		// Fields that a copy carries, from the type down to (not including) the stand-in's own base classes.
		internal static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] result;
			if (s_FieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsBaseType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					if (IsEngineType(t)) { list.Add(f); continue; }
					if (IsSerializedField(f)) list.Add(f);
				}
			}
			result = list.ToArray();
			s_FieldCache[type] = result;
			return result;
		}

		/// <summary>The engine's rule for a field of a project script or [Serializable] class.</summary>
		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, true);
		}

		internal static bool IsSerializableType(Type t, bool allowCollections)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray)
				return allowCollections && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollections && IsSerializableType(t.GetGenericArguments()[0], false);
			if (t.IsGenericTypeDefinition || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (IsEngineType(t)) return true;
			if (t.IsValueType) return t.IsSerializable;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsSerializable;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
			{
				bool engine = IsEngineType(f.DeclaringType);
				object value = CopyValue(f.GetValue(src), engine, map);
				f.SetValue(dst, value == null && !engine ? SerializedDefault(f.FieldType, 0) : value);
			}
		}

		static object CopyValue(object v, bool engine, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type || v is MemberInfo) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (!t.IsValueType && map.TryGetValue(v, out mapped)) return mapped;
			Delegate d = v as Delegate;
			if (d != null) return RemapDelegate(d, map);
			if (t.IsValueType)
			{
				if (IsSimpleStruct(t)) return v;
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, CopyValue(f.GetValue(v), engine || IsEngineType(t), map));
				return copy;
			}
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = c;
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), engine, map), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v;
				IList c = (IList)Activator.CreateInstance(t, l.Count);
				map[v] = c;
				foreach (object e in l) c.Add(CopyValue(e, engine, map));
				return c;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
			if (!engine && !IsEngineType(t) && !t.IsSerializable) return v;
			bool all = engine || IsEngineType(t);
			ISerializationCallbackReceiver receiver = all ? null : v as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnBeforeSerialize();
			object o = all ? RuntimeHelpers.GetUninitializedObject(t) : NewSerialized(t);
			map[v] = o;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					bool engineField = all || IsEngineType(bt);
					if (!engineField && !IsSerializedField(f)) continue;
					object value = CopyValue(f.GetValue(v), engineField, map);
					f.SetValue(o, value == null && !engineField ? SerializedDefault(f.FieldType, 0) : value);
				}
			}
			if (receiver != null) ((ISerializationCallbackReceiver)o).OnAfterDeserialize();
			return o;
		}

		// A [Serializable] object as the engine's deserializer makes it: by its parameterless constructor
		// where it has one, else blank.
		internal static object NewSerialized(Type t)
		{
			ConstructorInfo ctor = ParameterlessConstructor(t);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static ConstructorInfo ParameterlessConstructor(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		}

		/// <summary>What the engine puts in a serialized field of a project script that holds null: an
		/// empty string, array or list, or a new [Serializable] object (by its parameterless constructor,
		/// filled in the same way); null for object references and what the engine does not serialize.</summary>
		internal static object SerializedDefault(Type ft, int depth)
		{
			if (ft == typeof(string)) return string.Empty;
			if (!IsSerializableType(ft, true) || typeof(Object).IsAssignableFrom(ft) || IsEngineType(ft)) return null;
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType) return ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft) : null;
			ConstructorInfo ctor = ParameterlessConstructor(ft);
			if (ft.IsValueType || ctor == null || depth > 7) return null;
			object value = ctor.Invoke(null);
			ViewLoader.FillSerializedClasses(value, depth + 1);
			return value;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate[] list = d.GetInvocationList();
			Delegate result = null;
			foreach (Delegate one in list)
			{
				Delegate n = one;
				object mt;
				if (one.Target != null && map.TryGetValue(one.Target, out mt))
				{
					try { n = Delegate.CreateDelegate(one.GetType(), mt, one.Method); }
					catch (ArgumentException) { n = one; }
				}
				result = Delegate.Combine(result, n);
			}
			return result;
		}

		static bool IsSimpleStruct(Type t)
		{
			bool simple;
			if (s_SimpleStruct.TryGetValue(t, out simple)) return simple;
			s_SimpleStruct[t] = true;
			simple = true;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type ft = f.FieldType;
				if (ft.IsPrimitive || ft.IsEnum || ft == typeof(decimal)) continue;
				if (ft.IsValueType && IsSimpleStruct(ft)) continue;
				simple = false;
				break;
			}
			s_SimpleStruct[t] = simple;
			return simple;
		}
	}
}
