// Stand-in for the Unity engine (UnityEngine.TextAsset, AssetBundle, AssetBundleCreateRequest):
// assets are plain files under the data folder (Application.dataRoot), found by the asset path the
// code names (e.g. "Assets/Data/Player/Skills.json" -> data/Assets/Data/Player/Skills.json), with
// the engine's case-insensitive lookup.
//  - TextAsset: the file itself (missing file -> null, as a missing asset).
//  - GameObject (prefab): the view file data/<asset path>.json (see ViewLoader), built once as a
//    template out of the scene; without a view, an empty template GameObject named after the file
//    (so that code which only places or copies it can run).
//  - a Component type: the prefab's component of that type.
//  - any other asset (Sprite, AudioClip, Material, Font, PhysicsMaterial2D, ...): art is not shipped,
//    so a blank placeholder object of the asked type named after the file (AssetStore.RegisterFactory
//    lets a stand-in supply its own).
// A bundle exists where a file or folder data/StreamingAssets/<bundle name> exists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		string m_Text;

		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text)
		{
			m_Text = text ?? string.Empty;
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}
		internal TextAsset(byte[] bytes, string name)
		{
			m_Bytes = bytes;
			this.name = name;
		}

		public string text
		{
			get
			{
				if (m_Text == null)
				{
					using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
						m_Text = r.ReadToEnd();
				}
				return m_Text;
			}
		}
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public class AssetBundle : Object
	{
		internal string m_Path;

		public static AssetBundle LoadFromFile(string path)
		{
			if (path == null || (!File.Exists(path) && !Directory.Exists(path)))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			AssetBundle b = new AssetBundle();
			b.m_Path = path;
			b.name = Path.GetFileName(path);
			return b;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			r.m_Bundle = LoadFromFile(path);
			r.Complete();
			return r;
		}

		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public Object LoadAsset(string name, Type type)
		{
			CheckLoaded();
			return AssetStore.Load(name, type);
		}

		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
		{
			CheckLoaded();
			T main = (T)AssetStore.Load(name, typeof(T));
			return main == null ? new T[0] : new T[] { main };
		}

		public Object[] LoadAllAssets()
		{
			CheckLoaded();
			return AssetStore.LoadAll().ToArray();
		}
		public T[] LoadAllAssets<T>() where T : Object
		{
			CheckLoaded();
			List<T> list = new List<T>();
			foreach (Object o in AssetStore.LoadAll()) if (o is T) list.Add((T)o);
			return list.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}

		void CheckLoaded()
		{
			if (m_Destroyed) throw new NullReferenceException("The AssetBundle has been unloaded.");
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	/// <summary>The stand-in's asset lookup under the data folder (shared by bundles and views).</summary>
	public static class AssetStore
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<Type, Func<string, Object>> s_Factories = new Dictionary<Type, Func<string, Object>>();
		static readonly HashSet<string> s_TextExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".json", ".txt", ".bytes", ".xml", ".csv", ".tmx", ".tsx", ".yaml", ".html", ".htm" };

		/// <summary>Lets a stand-in supply the placeholder for missing art of a type (argument: the asset name).</summary>
		public static void RegisterFactory(Type type, Func<string, Object> factory) { s_Factories[type] = factory; }

		/// <summary>Full path of an asset path under the data folder, matched case-insensitively; null if absent.</summary>
		public static string ResolvePath(string assetPath)
		{
			if (string.IsNullOrEmpty(assetPath)) return null;
			string root = Application.dataRoot;
			string direct = Path.Combine(root, assetPath);
			if (File.Exists(direct)) return direct;
			string cur = root;
			foreach (string part in assetPath.Replace('\\', '/').Split('/'))
			{
				if (part.Length == 0) continue;
				if (!Directory.Exists(cur)) return null;
				string next = null;
				foreach (string entry in Directory.EnumerateFileSystemEntries(cur))
					if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase)) { next = entry; break; }
				if (next == null) return null;
				cur = next;
			}
			return File.Exists(cur) ? cur : null;
		}

		public static Object Load(string assetPath, Type type)
		{
			if (type == null) type = typeof(Object);
			string key = type.FullName + "|" + assetPath;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object o = LoadUncached(assetPath, type);
			if (o != null) s_Cache[key] = o;
			return o;
		}

		static Object LoadUncached(string assetPath, Type type)
		{
			string assetName = Path.GetFileNameWithoutExtension(assetPath ?? string.Empty);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = ResolvePath(assetPath);
				if (file != null && (type == typeof(TextAsset) || s_TextExtensions.Contains(Path.GetExtension(file))))
					return new TextAsset(File.ReadAllBytes(file), assetName);
				if (type == typeof(TextAsset)) return null;
				if (ResolvePath(assetPath + ".json") != null) return Load(assetPath, typeof(GameObject));
				return null;
			}
			if (type == typeof(GameObject))
			{
				string view = ResolvePath(assetPath + ".json");
				if (view != null) return ViewLoader.BuildTemplate(view, assetName);
				EngineHost.BeginTemplate();
				try { return new GameObject(assetName); }
				finally { EngineHost.EndTemplate(); }
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = (GameObject)Load(assetPath, typeof(GameObject));
				return go == null ? null : go.GetComponent(type);
			}
			// An asset that ships as data (data/<asset path>.json, e.g. an animator controller with its
			// clips) is its serialized fields, filled as the engine's deserializer would.
			string serialized = ResolvePath(assetPath + ".json");
			if (serialized != null && !type.IsAbstract)
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = assetName;
				JsonUtility.FromJsonOverwrite(File.ReadAllText(serialized), asset);
				return asset;
			}
			return CreatePlaceholder(type, assetName);
		}

		/// <summary>A blank object of the type (missing art), named; uses a registered factory when there is one.</summary>
		public static Object CreatePlaceholder(Type type, string assetName)
		{
			Func<string, Object> f;
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (!s_Factories.TryGetValue(t, out f)) continue;
				Object r = f(assetName);
				if (r != null && type.IsInstanceOfType(r)) return r;
			}
			if (type.IsAbstract) return null;
			Object o = null;
			try { o = (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { }
			catch (TargetInvocationException) { }
			if (o == null)
			{
				foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = c.GetParameters();
					object[] args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
					try { o = (Object)c.Invoke(args); break; }
					catch (TargetInvocationException) { }
				}
			}
			if (o == null) o = (Object)RuntimeHelpers.GetUninitializedObject(type);
			o.name = assetName;
			return o;
		}

		/// <summary>Every asset under data/Assets: text files as TextAssets and prefab views as GameObjects.</summary>
		internal static List<Object> LoadAll()
		{
			List<Object> list = new List<Object>();
			string root = Application.dataRoot;
			string assets = Path.Combine(root, "Assets");
			if (!Directory.Exists(assets)) return list;
			foreach (string file in Directory.EnumerateFiles(assets, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
				Object o = null;
				if (rel.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase))
					o = Load(rel.Substring(0, rel.Length - 5), typeof(GameObject));
				else if (s_TextExtensions.Contains(Path.GetExtension(file)))
					o = Load(rel, typeof(TextAsset));
				if (o != null) list.Add(o);
			}
			return list;
		}

		internal static void ResetState()
		{
			s_Cache.Clear();
		}
	}
}
