// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo, AnimationClip,
// RuntimeAnimatorController): plain, no animation is applied to anything.
// The animator knows the state it was told to play: its name, when it started and the length of
// the clip of the same name in its controller (1 second, as for an empty state, when there is
// none). The normalized time runs with Time.time and the animator's speed.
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

		public RuntimeAnimatorController() { }

		public AnimationClip[] animationClips { get { return m_Clips.ToArray(); } }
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
		}

		// The states belong to this component. The engine's copying (Instantiate) shares plain
		// collections and does not remap a weak reference, so a copied animator sees that the
		// states are not its own and copies them on first use.
		Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
		WeakReference m_Owner;
		float m_Speed = 1f;

		Dictionary<int, LayerState> Layers { get { Own(); return m_Layers; } }

		void Own()
		{
			if (m_Owner != null && ReferenceEquals(m_Owner.Target, this)) return;
			var layers = new Dictionary<int, LayerState>();
			foreach (var kv in m_Layers)
			{
				var l = kv.Value;
				layers[kv.Key] = new LayerState { stateName = l.stateName, shortHash = l.shortHash, fullHash = l.fullHash, startNormalized = l.startNormalized, startClock = l.startClock, length = l.length };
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
			}
			else
			{
				st.shortHash = stateNameHash;
				st.fullHash = stateNameHash;
			}
			st.startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			st.startClock = Time.time;
			Layers[l] = st;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var info = new AnimatorStateInfo();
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
			foreach (var clip in runtimeAnimatorController.m_Clips)
				if (clip != null && clip.name == stateName) return clip;
			return null;
		}
	}
}
