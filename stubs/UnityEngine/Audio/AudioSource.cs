// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, AudioDataLoadState, AudioType):
// plain, nothing is heard.
// A source knows whether it plays: from Play until its clip's length has run (at its pitch, in
// unscaled time), for ever when it loops. Placeholder clips: `new AudioClip()` (length 0, loaded);
// the stand-in's asset loader can give one a length with the internal `AudioClip.Create`.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Frequency = 44100;
		int m_Channels = 1;

		public AudioClip() { }

		internal static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels <= 0) throw new ArgumentException("AudioClip.Create: channels must be greater than zero.");
			if (frequency <= 0) throw new ArgumentException("AudioClip.Create: frequency must be greater than zero.");
			var clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = Math.Max(0, lengthSamples);
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}

		internal float length { get { return m_Frequency == 0 ? 0f : (float)m_Samples / m_Frequency; } }

		// Placeholder clips come loaded, as preloaded clips do.
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Started;        // Play was called and Stop was not
		bool m_Paused;
		float m_StartPos;      // clip seconds played before m_StartClock
		float m_StartClock;
		float m_Pitch = 1f;
		AudioClip m_Clip;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { if (!ReferenceEquals(value, m_Clip)) { m_Clip = value; m_Started = false; m_Paused = false; } }
		}
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public float pitch
		{
			get { return m_Pitch; }
			set { m_StartPos = Position(); m_StartClock = Time.unscaledTime; m_Pitch = value; }
		}

		float Position()
		{
			if (!m_Started) return 0f;
			if (m_Paused) return m_StartPos;
			return m_StartPos + (Time.unscaledTime - m_StartClock) * Math.Abs(m_Pitch);
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Started || m_Paused || m_Clip == null) return false;
				return loop || Position() <= m_Clip.length;
			}
		}

		public void Play()
		{
			if (m_Clip == null) return;
			m_Started = true;
			m_Paused = false;
			m_StartPos = 0f;
			m_StartClock = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Started = false;
			m_Paused = false;
			m_StartPos = 0f;
		}

		public void Pause()
		{
			if (!m_Started || m_Paused) return;
			m_StartPos = Position();
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_StartClock = Time.unscaledTime;
		}
	}
}
