using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Boot, menu sound, versus and credits (and the title menu's options branch): from the booted title screen (first scene and data/ as shipped).
public class BootTests
{
	[Fact]
	public void BootLoadsDataAndShowsTitleMenu()
	{
		TitleScreen title = Booted.Title();

		Assert.NotNull(GameDataManager.gameData);
		Assert.NotNull(GameDataManager.gameSettings);
		Assert.True(StatManager.data.ContainsKey("Skills"));
		Assert.NotNull(GameController.soundManager);
		string[] keys = { "titleScreen-onePlayer", "titleScreen-twoPlayers", "titleScreen-versus", "titleScreen-options", "titleScreen-credits", "titleScreen-exit" };
		string[] paths = { "SinglePlayer", "TwoPlayers", "Versus", "Options", "Credits", "Exit" };
		for (int i = 0; i < keys.Length; i++)
		{
			Text opt = title.transform.Find("TitleMenu/" + paths[i]).GetComponent<Text>();
			Assert.Equal(TextManager.GetUIText(keys[i]), opt.text);
			Assert.DoesNotContain("ID Not Found", opt.text);
		}
	}

	[Fact]
	public void Title_OptionsEntryOpensOptionsMenu()
	{
		TitleScreen title = Booted.Title();
		Booted.OpenMenuAt(3);
		Booted.Press(KeyCode.Return);
		Assert.True(GameController.optionsMenu.gameObject.activeSelf);
		Assert.False(title.transform.Find("TitleMenu").gameObject.activeSelf);
	}

	[Fact]
	public void MenuSoundPlaysOnceWithinReplayWindow()
	{
		Booted.Title();
		AudioSource first = SoundManager.PlayAudio("MenuMove");
		Assert.NotNull(first);
		Assert.True(first.isPlaying);
		Assert.Null(SoundManager.PlayAudio("MenuMove")); // same sound again at once: dropped
		Assert.NotNull(SoundManager.PlayAudio("MenuMove", 1f, true));
		Assert.Null(SoundManager.PlayAudio("NoSuchSound"));
	}

	[Fact]
	public void VersusNeedsSecondControllerThenLoadsPvp()
	{
		Booted.Title();
		Booted.OpenMenuAt(2);
		Booted.Press(KeyCode.Return);
		Assert.NotEqual("PvP", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		Rewired.Joystick pad = Rewired.ReInput.controllers.ConnectJoystick("Pad");
		try
		{
			Booted.Press(KeyCode.Return);
			Assert.True(Booted.RunUntilScene("PvP"));
			Assert.True(GameController.coopOn);

			// The lobby's portal to the arena stays shut until both players have joined.
			EngineHost.RunFrames(5);
			PvpStageLoader portal = Object.FindObjectOfType<PvpStageLoader>();
			Assert.NotNull(portal);
			Assert.False(GameController.p1Joined && GameController.p2Joined);
			EngineHost.RunFrames(60);
			Assert.Equal("PvP", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
		finally
		{
			// Later tests start, as the first one, with the keyboard alone.
			Rewired.ReInput.controllers.DisconnectJoystick(pad);
			EngineHost.RunFrames(2);
		}
	}

	[Fact]
	public void CreditsFromTitle()
	{
		Booted.Title();
		Booted.OpenMenuAt(4);
		Booted.Press(KeyCode.Return);
		Assert.True(Credits.transitionToTitle);
		Assert.True(Booted.RunUntilScene("Credits"));
		EngineHost.RunFrames(5);
		Assert.NotNull(Object.FindObjectOfType<Credits>());

		// Confirm skips the credits: fade to black, then back to the title screen.
		EngineHost.RunFrames(130);
		Assert.Equal("Credits", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Booted.Press(KeyCode.Return);
		Assert.True(Booted.RunUntilScene("TitleScreen"));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TitleScreen>() != null, 900));

		// Left alone, the credits roll to their end and go back to the title by themselves.
		Booted.Title();
		Booted.OpenMenuAt(4);
		Booted.Press(KeyCode.Return);
		Assert.True(Booted.RunUntilScene("Credits"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen", 60 * 20), "the credits never ended by themselves");
	}
}
