// Stand-in for the Unity engine's scene and prefab files: builds GameObjects from plain JSON views
// under the data folder.
//
// View format (one object, its components and children):
//   { "name": "GameUI", "active": true, "tag": "Untagged", "layer": 0,
//     "position": [x, y, z], "rotation": [x, y, z] (local Euler angles), "scale": [x, y, z],
//     "rect": true                      (the object has a RectTransform; optional)
//     "prefab": "Assets/Prefabs/X.prefab" (optional: start from a copy of that prefab, then apply this node)
//     "components": [ { "type": "GameUI", "enabled": true, "fields": { "someInt": 3, "someRef": "@Child/Path" } } ],
//     "children": [ <view>, ... ] }
// Component "type": a class name (global namespace) or a full name, looked up in the loaded assemblies.
// A component type already on the object (e.g. from "prefab") gets its fields set instead of a second copy.
// "fields": field or property names (any access) with values: numbers, strings, booleans, enum names
// or numbers, [x, y(, z, w)] for vectors and colours, arrays for arrays/lists, objects for
// [Serializable] classes; references to GameObjects/components: "@" (the view's root), "@A/B" (path
// below the root), "@/Root/A" (in a scene: from a root object by name); a component field takes the
// component of its type on that object; "asset:Assets/.../X.prefab" loads an asset (see AssetStore).
// A prefab file is data/<asset path>.json with one view; a scene file data/Scenes/<name>.json is
// either one view, an array of views, or { "roots": [ <view>, ... ] }.
// Prefabs are built as templates (out of the scene, no Awake); Instantiate makes live copies. Scene
// objects enter the scene once all of them are built and their fields set, then get Awake/OnEnable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class ViewLoader
	{
		class Pending
		{
			public object target;
			public JsonElement fields;
			public GameObject root;
		}

		static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

		/// <summary>Builds a prefab view file as a template GameObject (out of the scene).</summary>
		public static GameObject BuildTemplate(string file, string defaultName)
		{
			using (JsonDocument doc = Parse(File.ReadAllText(file)))
			{
				List<Pending> pending = new List<Pending>();
				List<GameObject> roots = new List<GameObject>();
				GameObject root;
				EngineHost.BeginTemplate();
				try
				{
					root = BuildNode(doc.RootElement, null, null, pending, defaultName);
					roots.Add(root);
					ApplyAll(pending, roots);
				}
				finally { EngineHost.EndTemplate(); }
				return root;
			}
		}

		/// <summary>Builds a scene view file's objects into the scene (Awake/OnEnable once all are set up).</summary>
		public static GameObject[] BuildScene(string file)
		{
			using (JsonDocument doc = Parse(File.ReadAllText(file)))
			{
				JsonElement r = doc.RootElement;
				List<JsonElement> nodes = new List<JsonElement>();
				JsonElement list;
				if (r.ValueKind == JsonValueKind.Array) foreach (JsonElement n in r.EnumerateArray()) nodes.Add(n);
				else if (r.ValueKind == JsonValueKind.Object && r.TryGetProperty("roots", out list)) foreach (JsonElement n in list.EnumerateArray()) nodes.Add(n);
				else nodes.Add(r);

				List<Pending> pending = new List<Pending>();
				List<GameObject> roots = new List<GameObject>();
				EngineHost.BeginTemplate();
				try
				{
					foreach (JsonElement n in nodes)
					{
						GameObject go = BuildNode(n, null, null, pending, "GameObject");
						roots.Add(go);
					}
					ApplyAll(pending, roots);
				}
				finally { EngineHost.EndTemplate(); }
				foreach (GameObject go in roots) EngineHost.EnterScene(go);
				return roots.ToArray();
			}
		}

		static JsonDocument Parse(string json)
		{
			return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		}

		static GameObject BuildNode(JsonElement node, Transform parent, GameObject viewRoot, List<Pending> pending, string defaultName)
		{
			JsonElement v;
			GameObject go;
			string name = node.TryGetProperty("name", out v) ? v.GetString() : null;
			if (node.TryGetProperty("prefab", out v))
			{
				GameObject template = (GameObject)AssetStore.Load(v.GetString(), typeof(GameObject));
				Dictionary<object, object> map;
				go = Cloner.CloneHierarchy(template, out map);
				go.name = name ?? template.name;
			}
			else
			{
				go = new GameObject(name ?? defaultName);
				if (node.TryGetProperty("rect", out v) && v.ValueKind == JsonValueKind.True)
					EngineHost.AddComponent(go, FindType("UnityEngine.RectTransform"));
			}
			if (viewRoot == null) viewRoot = go;
			Transform t = go.transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			if (node.TryGetProperty("active", out v)) go.m_ActiveSelf = v.GetBoolean();
			if (node.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (node.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (node.TryGetProperty("position", out v)) t.m_LocalPosition = (Vector3)JsonValues.Convert(v, typeof(Vector3), null, null);
			if (node.TryGetProperty("rotation", out v)) t.m_LocalRotation = Quaternion.Euler((Vector3)JsonValues.Convert(v, typeof(Vector3), null, null));
			if (node.TryGetProperty("scale", out v)) t.m_LocalScale = (Vector3)JsonValues.Convert(v, typeof(Vector3), null, null);

			if (node.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type type = FindType(typeName);
					if (type == null) throw new InvalidDataException("View: unknown component type '" + typeName + "' on " + go.name);
					Component comp = go.GetComponent(type);
					if (comp == null || comp.GetType() != type) comp = EngineHost.AddComponent(go, type);
					if (comp == null) continue;
					JsonElement e;
					if (c.TryGetProperty("enabled", out e) && comp is Behaviour) ((Behaviour)comp).m_Enabled = e.GetBoolean();
					if (c.TryGetProperty("fields", out e)) pending.Add(new Pending { target = comp, fields = e, root = viewRoot });
				}
			}
			if (node.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) BuildNode(c, t, viewRoot, pending, "GameObject");
			return go;
		}

		// As the engine's deserializer does for every new component (EngineHost.AddComponent calls this),
		// a serialized field that the script leaves null gets an empty string, array or list, or a new
		// instance of its [Serializable] class, and so on inside it (depth-limited).
		internal static void FillSerializedClasses(object target, int depth)
		{
			if (depth > 7) return;
			for (Type t = target.GetType(); t != null && t != typeof(object) && !Cloner.IsEngineType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType || !Cloner.IsSerializedField(f) || f.GetValue(target) != null) continue;
					object value = Cloner.SerializedDefault(f.FieldType, depth);
					if (value != null) f.SetValue(target, value);
				}
			}
		}

		static void ApplyAll(List<Pending> pending, List<GameObject> roots)
		{
			foreach (Pending p in pending)
			{
				JsonValues.ObjectResolver resolver = (JsonElement value, Type type, out object result) => Resolve(value, type, p.root, roots, out result);
				foreach (JsonProperty prop in p.fields.EnumerateObject())
					SetMember(p.target, prop.Name, prop.Value, resolver);
			}
		}

		static void SetMember(object target, string member, JsonElement value, JsonValues.ObjectResolver resolver)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags);
				if (f != null && !f.IsLiteral)
				{
					f.SetValue(target, JsonValues.Convert(value, f.FieldType, f.GetValue(target), resolver));
					return;
				}
			}
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
				{
					object cur = p.CanRead && !p.PropertyType.IsValueType ? p.GetValue(target) : null;
					p.SetValue(target, JsonValues.Convert(value, p.PropertyType, cur, resolver));
					return;
				}
			}
			throw new InvalidDataException("View: " + target.GetType().Name + " has no field or property '" + member + "'");
		}

		static bool Resolve(JsonElement value, Type type, GameObject viewRoot, List<GameObject> roots, out object result)
		{
			result = null;
			if (value.ValueKind != JsonValueKind.String) return true;
			string s = value.GetString();
			if (s.StartsWith("asset:"))
			{
				result = AssetStore.Load(s.Substring(6), type);
				return true;
			}
			if (!s.StartsWith("@")) return true;
			string path = s.Substring(1);
			GameObject go = null;
			if (path.StartsWith("/"))
			{
				path = path.Substring(1);
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? string.Empty : path.Substring(slash + 1);
				foreach (GameObject r in roots)
				{
					if (r.name != rootName) continue;
					Transform tr = rest.Length == 0 ? r.transform : r.transform.Find(rest);
					if (tr != null) { go = tr.gameObject; break; }
				}
			}
			else
			{
				Transform tr = path.Length == 0 ? viewRoot.transform : viewRoot.transform.Find(path);
				if (tr != null) go = tr.gameObject;
			}
			if (go == null) throw new InvalidDataException("View: no object at '" + s + "'");
			if (type == typeof(GameObject) || type == typeof(Object)) result = go;
			else result = go.GetComponent(type);
			return true;
		}

		/// <summary>A type by name (global namespace or full name) across the program's assemblies: the
		/// engine knows every script of the game, so the assemblies the program references are loaded.</summary>
		public static Type FindType(string name)
		{
			Type t;
			if (s_TypeCache.TryGetValue(name, out t)) return t;
			LoadReferencedAssemblies();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name, false);
				if (t != null) break;
			}
			if (t == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = a.GetType("UnityEngine." + name, false) ?? a.GetType("UnityEngine.UI." + name, false);
					if (t != null) break;
				}
			}
			if (t != null) s_TypeCache[name] = t;
			return t;
		}

		static bool s_ReferencesLoaded;

		// Loads, once, every assembly that the loaded ones reference (the framework's aside).
		static void LoadReferencedAssemblies()
		{
			if (s_ReferencesLoaded) return;
			s_ReferencesLoaded = true;
			HashSet<string> seen = new HashSet<string>();
			Queue<Assembly> todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (todo.Count > 0)
			{
				foreach (AssemblyName an in todo.Dequeue().GetReferencedAssemblies())
				{
					if (an.Name.StartsWith("System") || an.Name.StartsWith("Microsoft") || an.Name == "netstandard" || an.Name == "mscorlib" || !seen.Add(an.Name)) continue;
					try { todo.Enqueue(Assembly.Load(an)); }
					catch (IOException) { }
					catch (BadImageFormatException) { }
				}
			}
		}
	}
}
