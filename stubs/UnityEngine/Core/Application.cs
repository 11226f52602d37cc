// Stand-in for the Unity engine (UnityEngine.Application): paths, the loaded level and Quit.
// The data root is the folder `data`: env var GAME_DATA_DIR, else <AppContext.BaseDirectory>/data,
// else the first data/ found walking up from the current directory. persistentDataPath is env var
// GAME_SAVE_DIR, else <LocalApplicationData>/ChaosGame (created on first use).
using System;
using UnityEngine.SceneManagement;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The folder `data` that holds the shipped data, views and StreamingAssets.</summary>
		public static string dataRoot
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
				string b = Path.Combine(AppContext.BaseDirectory, "data");
				if (Directory.Exists(b)) return b;
				for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				{
					string c = Path.Combine(d.FullName, "data");
					if (Directory.Exists(c)) return c;
				}
				return b;
			}
		}

		public static string dataPath { get { return dataRoot.Replace('\\', '/'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataRoot, "StreamingAssets").Replace('\\', '/'); } }

		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
				string p = !string.IsNullOrEmpty(env) ? Path.GetFullPath(env)
					: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ChaosGame");
				Directory.CreateDirectory(p);
				return p.Replace('\\', '/');
			}
		}

		[Obsolete] public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
		[Obsolete] public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

		/// <summary>Sends OnApplicationQuit to the live behaviours and records the request
		/// (EngineHost.QuitRequested); the start stops running frames then.</summary>
		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true;
			EngineHost.BroadcastToAll("OnApplicationQuit");
		}
	}
}
