// Stand-in for the Unity engine (UnityEngine.Audio: AudioMixer, AudioMixerGroup, AudioMixerSnapshot):
// plain, nothing is heard. A mixer keeps its exposed parameters, its groups and the snapshot it
// moved to. A placeholder mixer (`new AudioMixer()`) has a "Master" group; a group path or snapshot
// name that the code asks for and that the mixer does not hold yet is added to it, so that the
// placeholder answers the way the game's mixer asset does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
		readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
		readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

		public AudioMixer() { AddGroup("Master"); }

		// The snapshot that the mixer moved to last.
		internal AudioMixerSnapshot currentSnapshot;

		AudioMixerGroup AddGroup(string path)
		{
			var group = new AudioMixerGroup(this, path);
			m_Groups.Add(group);
			return group;
		}

		// The groups whose path ("Master/BGM") contains the given sub-path.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			var found = new List<AudioMixerGroup>();
			foreach (var g in m_Groups)
				if (subPath == null || g.m_Path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0) found.Add(g);
			if (found.Count == 0 && !string.IsNullOrEmpty(subPath))
			{
				string path = subPath.StartsWith("Master", StringComparison.Ordinal) ? subPath : "Master/" + subPath;
				// The parents come first, as in the mixer's tree.
				int slash = path.IndexOf('/');
				while (slash >= 0)
				{
					string parent = path.Substring(0, slash);
					if (!m_Groups.Exists(g => g.m_Path == parent)) AddGroup(parent);
					slash = path.IndexOf('/', slash + 1);
				}
				found.Add(AddGroup(path));
			}
			return found.ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			if (name == null) return null;
			foreach (var s in m_Snapshots)
				if (s.name == name) return s;
			var snapshot = new AudioMixerSnapshot(this, name);
			m_Snapshots.Add(snapshot);
			return snapshot;
		}

		public bool SetFloat(string name, float value)
		{
			if (name == null) return false;
			m_Params[name] = value;
			return true;
		}
	}

	public class AudioMixerGroup : Object
	{
		internal readonly string m_Path;
		readonly AudioMixer m_Mixer;

		internal AudioMixerGroup(AudioMixer mixer, string path)
		{
			m_Mixer = mixer;
			m_Path = path;
			int slash = path.LastIndexOf('/');
			name = slash >= 0 ? path.Substring(slash + 1) : path;
		}

		public AudioMixer audioMixer { get { return m_Mixer; } }
	}

	public class AudioMixerSnapshot : Object
	{
		readonly AudioMixer m_Mixer;

		internal AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			m_Mixer = mixer;
			this.name = name;
		}

		// Nothing is heard, so the move is at once.
		public void TransitionTo(float timeToReach) { m_Mixer.currentSnapshot = this; }
	}
}
