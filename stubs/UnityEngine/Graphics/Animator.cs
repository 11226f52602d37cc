// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo, AnimationClip,
// RuntimeAnimatorController): plain, no animation is applied to anything.
// The animator knows the state it was told to play: its name, when it started and the length of
// the clip of the same name in its controller (1 second, as for an empty state, when there is
// none). The normalized time runs with Time.time and the animator's speed. A controller that ships
// as data carries its default state and its clips' lengths and events; an animator in the scene
// with no state yet enters the default state by itself, and an event is sent to the object once
// the state's clip time passes it.
// Placeholder assets: `new AnimationClip()` and `new RuntimeAnimatorController()`.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip() { }

		public float length { get; internal set; } = 1f;
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

		// A controller that ships as data (data/<asset path>.json): { "defaultState": "Shown" (optional),
		// "clips": [ { "name": "FadeOut", "length": 0.5, "events": [ { "time": 0.5, "functionName": "Disable" } ] } ] }.
		[Serializable]
		internal class ClipData
		{
			public string name;
			public float length = 1f;
			public ClipEvent[] events;
		}

		[Serializable]
		internal class ClipEvent
		{
			public float time;
			public string functionName;
			public string stringParameter;
		}

		[SerializeField] ClipData[] clips;
		[SerializeField] string defaultState;

		public RuntimeAnimatorController() { }

		internal ClipData[] ClipsData { get { return clips; } }
		internal string DefaultState { get { return string.IsNullOrEmpty(defaultState) ? null : defaultState; } }

		public AnimationClip[] animationClips
		{
			get
			{
				if (m_Clips.Count == 0 && clips != null)
					foreach (ClipData c in clips) m_Clips.Add(new AnimationClip { name = c.name, length = c.length });
				return m_Clips.ToArray();
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_Name;          // short name hash
		internal int m_FullPath;
		internal float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }

		// Either the state's own name or its full path ("Base Layer.Name").
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_Name || hash == m_FullPath;
		}
	}

	public class Animator : Behaviour
	{
		const string k_BaseLayer = "Base Layer";

		sealed class LayerState
		{
			public string stateName;
			public int shortHash;
			public int fullHash;
			public float startNormalized;
			public float startClock;     // Time.time when the normalized time was last worked out
			public float length = 1f;
			public RuntimeAnimatorController.ClipEvent[] events;
			public float firedUpTo = float.NegativeInfinity; // clip time (s) up to which events have fired
		}

		// The states belong to this component. The engine's copying (Instantiate) shares plain
		// collections and does not remap a weak reference, so a copied animator sees that the
		// states are not its own and copies them on first use.
		Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
		WeakReference m_Owner;
		float m_Speed = 1f;
		bool m_Watched;

		public Animator()
		{
			Watch(this);
		}

		// An animator in the scene whose controller has a default state and that plays nothing yet
		// enters that state, as the engine's animator does once it runs.
		void EnterDefaultState()
		{
			RuntimeAnimatorController c = runtimeAnimatorController;
			if (c == null || c.DefaultState == null || ReferenceEquals(m_GameObject, null) || !m_GameObject.m_InScene || !isActiveAndEnabled) return;
			if (!Layers.ContainsKey(0)) Play(c.DefaultState, 0);
		}

		Dictionary<int, LayerState> Layers { get { Own(); return m_Layers; } }

		void Own()
		{
			if (m_Owner != null && ReferenceEquals(m_Owner.Target, this)) return;
			var layers = new Dictionary<int, LayerState>();
			foreach (var kv in m_Layers)
			{
				var l = kv.Value;
				layers[kv.Key] = new LayerState { stateName = l.stateName, shortHash = l.shortHash, fullHash = l.fullHash, startNormalized = l.startNormalized, startClock = l.startClock, length = l.length, events = l.events, firedUpTo = l.firedUpTo };
			}
			m_Layers = layers;
			m_Owner = new WeakReference(this);
		}

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set
			{
				// The time run so far counts at the old speed.
				Rebase();
				m_Speed = value;
			}
		}

		internal static int StringToHash(string name)
		{
			if (name == null) name = "";
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		// ---- states ------------------------------------------------------------------------------
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName == null) return;
			int l = layer < 0 ? 0 : layer;
			string shortName = stateName;
			int dot = stateName.LastIndexOf('.');
			if (dot >= 0 && stateName.StartsWith(k_BaseLayer + ".", StringComparison.Ordinal)) shortName = stateName.Substring(dot + 1);
			LayerState cur;
			Layers.TryGetValue(l, out cur);
			// Playing the state that runs already, without a time, leaves it running.
			if (float.IsNegativeInfinity(normalizedTime) && cur != null && cur.stateName == shortName) return;

			var st = new LayerState();
			st.stateName = shortName;
			st.shortHash = StringToHash(shortName);
			st.fullHash = StringToHash(k_BaseLayer + "." + shortName);
			st.startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			st.startClock = Time.time;
			AnimationClip clip = FindClip(shortName);
			if (clip != null) st.length = clip.length;
			st.events = FindEvents(shortName);
			if (st.events != null) { st.firedUpTo = st.startNormalized * st.length - 1e-4f; Watch(this); }
			Layers[l] = st;
		}

		// By hash: 0 (or the hash of the running state) plays the running state again from the given
		// time, from its start when none is given; another hash starts that state, whose name is
		// unknown here.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int l = layer < 0 ? 0 : layer;
			LayerState cur;
			Layers.TryGetValue(l, out cur);
			var st = new LayerState();
			if (cur != null && (stateNameHash == 0 || stateNameHash == cur.shortHash || stateNameHash == cur.fullHash))
			{
				st.stateName = cur.stateName;
				st.shortHash = cur.shortHash;
				st.fullHash = cur.fullHash;
				st.length = cur.length;
				st.events = cur.events;
			}
			else
			{
				st.shortHash = stateNameHash;
				st.fullHash = stateNameHash;
			}
			st.startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			st.startClock = Time.time;
			st.firedUpTo = st.startNormalized * st.length - 1e-4f;
			Layers[l] = st;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var info = new AnimatorStateInfo();
			EnterDefaultState();
			LayerState st;
			if (!Layers.TryGetValue(layerIndex, out st)) return info;
			info.m_Name = st.shortHash;
			info.m_FullPath = st.fullHash;
			info.m_NormalizedTime = NormalizedTime(st);
			return info;
		}

		// Ends the recorder's playback mode; the animator is never put into it here, so its states run on.
		public void StopPlayback() { }

		float NormalizedTime(LayerState st)
		{
			if (!enabled) return st.startNormalized;
			float len = st.length > 0f ? st.length : 1f;
			return st.startNormalized + (Time.time - st.startClock) * m_Speed / len;
		}

		void Rebase()
		{
			float now = Time.time;
			foreach (var st in Layers.Values)
			{
				st.startNormalized = NormalizedTime(st);
				st.startClock = now;
			}
		}

		AnimationClip FindClip(string stateName)
		{
			if (runtimeAnimatorController == null) return null;
			foreach (var clip in runtimeAnimatorController.animationClips)
				if (clip != null && clip.name == stateName) return clip;
			return null;
		}

		RuntimeAnimatorController.ClipEvent[] FindEvents(string stateName)
		{
			if (runtimeAnimatorController == null || runtimeAnimatorController.ClipsData == null) return null;
			foreach (var c in runtimeAnimatorController.ClipsData)
				if (c != null && c.name == stateName && c.events != null && c.events.Length > 0) return c.events;
			return null;
		}

		// ---- clip events: once a frame, each event whose time the state's clip has passed since the
		// last frame is sent to the animator's object, as the engine does (a looping clip is not assumed).
		static readonly List<WeakReference> s_Watched = new List<WeakReference>();

		static Animator()
		{
			EngineHost.AnimationStep += FireEvents;
		}

		static void Watch(Animator a)
		{
			if (a.m_Watched) return;
			a.m_Watched = true;
			s_Watched.Add(new WeakReference(a));
		}

		static void FireEvents()
		{
			foreach (WeakReference w in s_Watched.ToArray())
			{
				Animator a = w.Target as Animator;
				if (a == null || a.m_Destroyed) { s_Watched.Remove(w); continue; }
				if (!a.isActiveAndEnabled || !a.m_GameObject.m_InScene) continue;
				a.EnterDefaultState();
				foreach (LayerState st in new List<LayerState>(a.Layers.Values))
				{
					if (st.events == null) continue;
					float now = a.NormalizedTime(st) * st.length;
					foreach (var e in st.events)
					{
						if (e.time > st.firedUpTo && e.time <= now)
						{
							if (e.stringParameter != null) a.gameObject.SendMessage(e.functionName, e.stringParameter);
							else a.gameObject.SendMessage(e.functionName);
						}
					}
					st.firedUpTo = Math.Max(st.firedUpTo, now);
				}
			}
		}
	}
}
