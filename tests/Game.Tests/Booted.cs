using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The game booted from its first scene with the shipped data/, once per process, then
/// brought back to the title screen for each test that needs it.</summary>
static class Booted
{
	public static TitleScreen Title()
	{
		TitleScreen old = null;
		bool boot = GameController.Instance == null;
		if (boot)
		{
			TestEnv.Fresh();
			System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
			SceneManager.LoadScene("TitleScreen"); // the first scene, as example/Start loads it
		}
		else
		{
			// A fresh title for each test: back through the game's own level loading.
			old = Object.FindObjectOfType<TitleScreen>();
			if (GameController.optionsMenu != null) GameController.optionsMenu.gameObject.SetActive(false);
			GameController.LoadLevel("TitleScreen");
		}
		Assert.True(RunUntilNewTitle(old), "title screen never shown");
		EngineHost.RunFrames(5);
		// Earlier tests ran the rebinding helper on a Rewired set-up that boot has replaced.
		if (boot) InputMapHelper.InitAllMaps();
		SoundManager.muteAudio = false;
		return Object.FindObjectOfType<TitleScreen>();
	}

	/// <summary>One key press on the keyboard (read through the Rewired maps): down for a frame, then up.</summary>
	public static void Press(KeyCode key, int framesAfter = 2)
	{
		Rewired.ReInput.controllers.Keyboard.SetKey(key, true);
		EngineHost.RunFrames(1);
		Rewired.ReInput.controllers.Keyboard.SetKey(key, false);
		EngineHost.RunFrames(framesAfter);
	}

	/// <summary>From the title's standby prompt into its menu (Return), then down (S) to the given entry.</summary>
	public static void OpenMenuAt(int index)
	{
		Press(KeyCode.Return);
		for (int i = 0; i < index; i++) Press(KeyCode.S, 1);
	}

	public static bool RunUntilScene(string name, int frames = 900)
	{
		return EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == name, frames);
	}

	/// <summary>Runs until a title screen other than the given one (null: any) is shown.</summary>
	public static bool RunUntilNewTitle(TitleScreen old)
	{
		return EngineHost.RunUntil(() => { TitleScreen t = Object.FindObjectOfType<TitleScreen>(); return t != null && t != old; }, 900);
	}

	/// <summary>Title -> single player -> player room, where player 1 joins with Confirm.</summary>
	public static Player JoinedPlayer()
	{
		Title();
		GameDataManager.gameData.tutorialCleared = true;
		OpenMenuAt(0);
		Press(KeyCode.Return);
		Assert.True(RunUntilScene("PlayerRoom"), "player room never loaded");
		Assert.True(EngineHost.RunUntil(() => !LoadingScreen.loading, 900));
		// The join panel opens on the frames after the loading screen lifts (GameController, then CharacterSelectUI).
		Assert.True(EngineHost.RunUntil(() => CharacterSelectUI.P1CharacterSelectUI != null && CharacterSelectUI.P1CharacterSelectUI.activated, 60), "join panel never opened");
		Press(KeyCode.Return, 5);
		Assert.True(EngineHost.RunUntil(() => GameController.activePlayers.Length == 1, 300), "player never joined");
		EngineHost.RunFrames(10);
		return GameController.activePlayers[0];
	}

	/// <summary>A Blob spawned the given distance to the player's right, once its card has summoned it.</summary>
	public static Enemy SpawnBlob(Player p, float distance, bool dropLoot = false)
	{
		Enemy blob = Enemy.Spawn("Blob", p.transform.position + Vector3.right * distance, null, dropLoot);
		Assert.True(EngineHost.RunUntil(() => blob.gameObject.activeInHierarchy, 300), "card never summoned the blob");
		EngineHost.RunFrames(5);
		return blob;
	}

	public static AttackInfo Hit(int damage, Entity from = null)
	{
		return new AttackInfo { damage = damage, entity = from, critHitChance = 0f };
	}
}
