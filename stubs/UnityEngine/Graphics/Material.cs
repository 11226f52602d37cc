// Stand-in for the Unity engine (UnityEngine.Material): plain, no rendering.
// Keeps the properties that are set on it. A blank placeholder material is made with `new Material()`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object, ISerializationCallbackReceiver
	{
		// A material asset that ships as data (data/<asset path>.json, filled as the engine's
		// deserializer would) names its properties as the engine's material file does:
		//   { "m_TexEnvs": [ { "name": "_Palette", "width": 8, "height": 8 } ], "m_Floats": [ { "name": "_X", "value": 1 } ] }
		// Textures are blank sheets of the given size (art is not shipped).
		[Serializable] class SavedTexture { public string name; public int width; public int height; }
		[Serializable] class SavedFloat { public string name; public float value; }
		[SerializeField] List<SavedTexture> m_TexEnvs;
		[SerializeField] List<SavedFloat> m_Floats;

		void ISerializationCallbackReceiver.OnBeforeSerialize() { }
		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			if (m_TexEnvs != null)
				foreach (SavedTexture t in m_TexEnvs)
				{
					Texture2D sheet = new Texture2D(Math.Max(1, t.width), Math.Max(1, t.height));
					sheet.name = t.name;
					SetTexture(t.name, sheet);
				}
			if (m_Floats != null)
				foreach (SavedFloat f in m_Floats) SetFloat(f.name, f.value);
		}

		sealed class Properties
		{
			public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
			public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
			public readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
			public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

			public Properties Copy()
			{
				var p = new Properties();
				foreach (var kv in floats) p.floats[kv.Key] = kv.Value;
				foreach (var kv in colors) p.colors[kv.Key] = kv.Value;
				foreach (var kv in vectors) p.vectors[kv.Key] = kv.Value;
				foreach (var kv in textures) p.textures[kv.Key] = kv.Value;
				return p;
			}
		}

		// The engine's copying (Instantiate) copies the fields of a material one by one; the
		// weak reference to the owner then still points at the original, so the copy takes its
		// own properties on first use.
		Properties m_Props = new Properties();
		WeakReference m_Owner;

		Properties P
		{
			get
			{
				if (m_Owner == null || !ReferenceEquals(m_Owner.Target, this))
				{
					m_Props = m_Props.Copy();
					m_Owner = new WeakReference(this);
				}
				return m_Props;
			}
		}

		// Missing art: a material asset that the code loads (AssetStore) is a placeholder that
		// carries a blank main texture, as every material asset of the game has a texture sheet;
		// code that measures the sheet (tile sets: 16-px tiles, 32 to a row) then gets a size.
		const int PlaceholderSheetSize = 512;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterPlaceholder()
		{
			AssetStore.RegisterFactory(typeof(Material), assetName =>
			{
				Material m = new Material();
				m.name = assetName;
				Texture2D sheet = new Texture2D(PlaceholderSheetSize, PlaceholderSheetSize);
				sheet.name = assetName;
				m.mainTexture = sheet;
				return m;
			});
		}

		public Material() { name = "Default-Material"; }
		public Material(Shader shader) { name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			if (source == null) return;
			name = source.name;
			m_Props = source.m_Props.Copy();
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// A property is known once it has a value (from the asset or from the code).
		public bool HasProperty(string name)
		{
			if (name == null) return false;
			Properties p = P;
			return p.floats.ContainsKey(name) || p.colors.ContainsKey(name) || p.vectors.ContainsKey(name) || p.textures.ContainsKey(name);
		}

		public void SetFloat(string name, float value) { P.floats[name] = value; }
		public float GetFloat(string name) { float v; return P.floats.TryGetValue(name, out v) ? v : 0f; }

		// Colours and vectors share their values, as on a shader.
		public void SetColor(string name, Color value) { P.colors[name] = value; P.vectors.Remove(name); }
		public Color GetColor(string name)
		{
			Color c;
			if (P.colors.TryGetValue(name, out c)) return c;
			Vector4 v;
			if (P.vectors.TryGetValue(name, out v)) return new Color(v.x, v.y, v.z, v.w);
			return new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string name, Vector4 value) { P.vectors[name] = value; P.colors.Remove(name); }
		public Vector4 GetVector(string name)
		{
			Vector4 v;
			if (P.vectors.TryGetValue(name, out v)) return v;
			Color c;
			if (P.colors.TryGetValue(name, out c)) return new Vector4(c.r, c.g, c.b, c.a);
			return new Vector4(0f, 0f, 0f, 0f);
		}

		public void SetTexture(string name, Texture value) { P.textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return P.textures.TryGetValue(name, out t) ? t : null; }
	}
}
