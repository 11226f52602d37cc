using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's statics are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The booted game keeps its world and caches for the rest of the process, so its tests run last.
[assembly: TestCollectionOrderer("BootLastOrderer", "Game.Tests")]

public class BootLastOrderer : ITestCollectionOrderer
{
	public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
	{
		// Title tests first among them, so a broken boot shows under the boot tests' class.
		return System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.OrderBy(collections,
			c => c.DisplayName.Contains("Boot")), c => !c.DisplayName.EndsWith("BootTests")), c => c.DisplayName);
	}
}

/// <summary>Fresh world for each test: engine reset, failures rethrown, Steam off, saves in a temp folder.</summary>
static class TestEnv
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "game_tests_" + Environment.ProcessId);

	public static void Fresh()
	{
		AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(Root, "save"));
		// Once the game has booted its world stays, as in the game's one process (its statics expect that).
		if (GameController.Instance == null) EngineHost.Reset();
		EngineHost.RethrowExceptions = true;
		SteamManager.SetInitialized(false);
		// No SoundManager in a bare world; the sound test and booted tests switch it back on.
		SoundManager.muteAudio = true;
		Steamworks.SteamUserStats.ResetAllStats(true);
		// GameDataManager keeps its base folder for the process; a fresh sub folder per test keeps saves apart.
		GameDataManager.steamIDStr = Guid.NewGuid().ToString("N") + "/";
	}

	public static string SaveFolder { get { return Application.persistentDataPath + "/" + GameDataManager.steamIDStr; } }

	/// <summary>A data folder of the test's own (for rules that need exact texts), used until Dispose.</summary>
	public sealed class OwnData : IDisposable
	{
		readonly string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		public readonly string Dir = Path.Combine(Root, "data_" + Guid.NewGuid().ToString("N"));

		public OwnData()
		{
			Directory.CreateDirectory(Path.Combine(Dir, "StreamingAssets"));
			File.WriteAllText(Path.Combine(Dir, "StreamingAssets", "core"), "");
			File.WriteAllText(Path.Combine(Dir, "StreamingAssets", "sfx"), "");
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Dir);
			ChaosBundle._bundlePath = null;
			ChaosBundle.bundleLoaded = false;
			ChaosBundle.LoadBundle();
		}

		public OwnData Add(string assetPath, string text)
		{
			string f = Path.Combine(Dir, assetPath);
			Directory.CreateDirectory(Path.GetDirectoryName(f));
			File.WriteAllText(f, text);
			return this;
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", old);
			ChaosBundle._bundlePath = null;
			ChaosBundle.bundleLoaded = false;
		}
	}

	/// <summary>An object built inactive so fields can be set before Awake, then switched on.</summary>
	public static T Build<T>(string name, Action<T> setup) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		setup(c);
		go.SetActive(true);
		return c;
	}
}
