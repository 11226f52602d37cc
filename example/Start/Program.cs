// The start: does the engine's part for the game's first scene, and no more. The engine stand-in
// finds the shipped data/ next to this program (Application.dataRoot) and keeps the saves in
// GAME_SAVE_DIR, else its default folder (Application.persistentDataPath). This loads the first
// scene, runs frames, and prints the log and what is in the world afterwards.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	// The scene the game starts in: it holds the GameController and the TitleScreen.
	const string FirstScene = "TitleScreen";
	const int Frames = 120;

	public static int Main()
	{
		Console.WriteLine("data folder: " + Application.dataRoot);
		Console.WriteLine("save folder: " + Application.persistentDataPath);

		SceneManager.LoadScene(FirstScene);
		SceneManager.ProcessPendingLoad();
		Console.WriteLine("scene loaded: " + SceneManager.GetActiveScene().name);

		EngineHost.RunFrames(Frames);
		Console.WriteLine("frames run: " + Frames + " (" + Time.time.ToString("0.00") + " s)");

		Console.WriteLine("skill tables loaded:");
		if (StatManager.data.ContainsKey("Skills"))
		{
			foreach (KeyValuePair<string, Dictionary<string, StatData>> category in StatManager.data["Skills"])
			{
				Console.WriteLine("  " + category.Key + ": " + category.Value.Count + " skills");
			}
		}
		Console.WriteLine("texts: " + TextManager.currentLanguage + ", title prompt \"" + TextManager.GetUIText("titleScreen-startPrompt") + "\"");

		Console.WriteLine("objects in the world:");
		foreach (GameObject root in EngineHost.GetRootObjects())
		{
			List<string> types = new List<string>();
			Dictionary<string, int> counts = new Dictionary<string, int>();
			foreach (Component c in root.GetComponents<Component>())
			{
				if (c is Transform) continue;
				string t = c.GetType().Name;
				if (!counts.ContainsKey(t)) { counts[t] = 0; types.Add(t); }
				counts[t]++;
			}
			types = types.ConvertAll(t => counts[t] > 1 ? t + " x" + counts[t] : t);
			Console.WriteLine("  " + root.name + (types.Count > 0 ? " [" + string.Join(", ", types) + "]" : string.Empty));
		}

		TitleScreen title = UnityEngine.Object.FindObjectOfType<TitleScreen>();
		Console.WriteLine("title screen: " + (title != null ? title.currentState.ToString() : "missing"));
		Console.WriteLine("exceptions: " + EngineHost.Exceptions.Count);
		return EngineHost.Exceptions.Count == 0 && title != null ? 0 : 1;
	}
}
