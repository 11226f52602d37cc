// Stand-in for the Unity engine (UnityEngine.SceneManagement: SceneManager, Scene, LoadSceneMode).
// LoadScene is carried out at the start of the next frame that EngineHost runs (as the engine
// loads in the next frame): the objects not kept by DontDestroyOnLoad are destroyed, the scene is
// named, its objects are built from the view data/Scenes/<name>.json when there is one (else the
// scene is empty; see ViewLoader for the format), then sceneLoaded is raised and OnLevelWasLoaded
// is sent (as in the engine, not for the first scene that the application starts in). Build indices come from data/Scenes/BuildSettings.txt (one scene name a line) when present.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;
		internal bool m_Loaded;

		public string name { get { return m_Name ?? string.Empty; } }
		public int buildIndex { get { return m_BuildIndex; } }
		public bool isLoaded { get { return m_Loaded; } }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
		public bool IsValid() { return m_Name != null; }
		public GameObject[] GetRootGameObjects() { return EngineHost.GetRootObjects(); }

		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Name == m_Name; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}

	public static class SceneManager
	{
		static Scene s_Active = new Scene { m_Name = string.Empty, m_BuildIndex = -1, m_Loaded = false };
		static string s_PendingName;
		static AsyncOperation s_PendingOp;
		static bool s_StartSceneLoaded;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return s_Active; }

		/// <summary>Queues the scene; it loads at the start of the next frame that EngineHost runs.</summary>
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_PendingName = sceneName;
			s_PendingOp = null;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			s_PendingName = sceneName;
			s_PendingOp = new AsyncOperation();
			return s_PendingOp;
		}

		/// <summary>Loads the queued scene now, if any (EngineHost calls this at each frame start;
		/// the start may call it to load the first scene before running frames).</summary>
		public static void ProcessPendingLoad()
		{
			if (s_PendingName == null) return;
			string n = s_PendingName;
			AsyncOperation op = s_PendingOp;
			s_PendingName = null;
			s_PendingOp = null;
			LoadNow(n);
			if (op != null) op.Complete();
		}

		static void LoadNow(string sceneName)
		{
			EngineHost.UnloadScene();
			s_Active = new Scene { m_Name = sceneName, m_BuildIndex = BuildIndexOf(sceneName), m_Loaded = true };
			string view = Path.Combine(Application.dataRoot, "Scenes", sceneName + ".json");
			if (File.Exists(view))
			{
				try { ViewLoader.BuildScene(view); }
				catch (Exception e) { EngineHost.HandleException(e); }
			}
			if (sceneLoaded != null)
			{
				foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
				{
					try { h(s_Active, LoadSceneMode.Single); }
					catch (Exception e) { EngineHost.HandleException(e); }
				}
			}
			// The engine sends the message for levels loaded later on, not for the scene it starts in.
			if (s_StartSceneLoaded) EngineHost.BroadcastToAll("OnLevelWasLoaded", s_Active.m_BuildIndex);
			s_StartSceneLoaded = true;
		}

		static int BuildIndexOf(string sceneName)
		{
			string list = Path.Combine(Application.dataRoot, "Scenes", "BuildSettings.txt");
			if (!File.Exists(list)) return -1;
			string[] lines = File.ReadAllLines(list);
			int idx = 0;
			foreach (string line in lines)
			{
				string l = line.Trim();
				if (l.Length == 0 || l.StartsWith("#")) continue;
				if (l == sceneName) return idx;
				idx++;
			}
			return -1;
		}

		internal static void ResetState()
		{
			s_Active = new Scene { m_Name = string.Empty, m_BuildIndex = -1, m_Loaded = false };
			s_PendingName = null;
			s_PendingOp = null;
			s_StartSceneLoaded = false;
			sceneLoaded = null;
		}
	}
}
