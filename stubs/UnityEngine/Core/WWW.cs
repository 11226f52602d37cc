// Stand-in for the Unity engine (UnityEngine.WWW): reads local "file://" URLs (no network). The
// download finishes at once; error is null when the file exists. GetAudioClip gives a blank clip
// named after the file (no audio decoding).
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		readonly byte[] m_Bytes;
		readonly string m_Error;

		public WWW(string url)
		{
			m_Url = url;
			string path = url;
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				path = Uri.UnescapeDataString(path.Substring(7));
			if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				m_Error = "Cannot connect to destination host";
			else if (!File.Exists(path))
				m_Error = "Cannot read file " + path;
			else
				m_Bytes = File.ReadAllBytes(path);
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return true; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
		public override bool keepWaiting { get { return !isDone; } }

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			if (m_Error != null) return null;
			string n = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(new Uri(m_Url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(m_Url).LocalPath : m_Url));
			return (AudioClip)AssetStore.CreatePlaceholder(typeof(AudioClip), n);
		}

		public void Dispose() { }
	}
}
