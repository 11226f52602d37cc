using Rewired;
using UnityEngine;
using Xunit;

// Keyboard remapping and conflicts through InputMapHelper on the Rewired maps.
public class InputTests : System.IDisposable
{
	public InputTests()
	{
		TestEnv.Fresh();
		ReInput.Reset();
		InputMapHelper.InitAllMaps();
	}

	// The bindings are process-wide: later tests start from the defaults again.
	public void Dispose()
	{
		ReInput.Reset();
		InputMapHelper.InitAllMaps();
	}

	[Fact]
	public void Rebind_TakesKeyFromConflictingAction()
	{
		Assert.Equal(KeyCode.E, InputMapHelper.GetActionKeyCode("Skill4", false));

		InputMapHelper.CreateElementMapForAll("Skill3", KeyCode.E, Pole.Positive);

		Assert.Equal(KeyCode.E, InputMapHelper.GetActionKeyCode("Skill3", false));
		Assert.Equal(KeyCode.None, InputMapHelper.GetActionKeyCode("Skill4", false));
	}

	[Fact]
	public void Rebind_KeepsArrowsAndMenuKeys_ReplacesOnlyThePole()
	{
		// Up on W -> T: the old W goes, UpArrow and the negative S stay.
		InputMapHelper.CreateElementMapForAll("MoveVertical", KeyCode.T, Pole.Positive);
		Assert.Equal(KeyCode.T, InputMapHelper.GetActionKeyCode("MoveVertical", true, true));
		Assert.Equal(KeyCode.S, InputMapHelper.GetActionKeyCode("MoveVertical", true, false));

		// Taking a key that Confirm uses does not unbind Confirm.
		InputMapHelper.CreateElementMapForAll("Interact", KeyCode.Return, Pole.Positive);
		Assert.Equal(KeyCode.Return, InputMapHelper.GetActionKeyCode("Confirm", false));
		Assert.Equal(KeyCode.Return, InputMapHelper.GetActionKeyCode("Interact", false));

		// Deleting the up binding leaves the arrow key the menus fall back on.
		InputMapHelper.DeleteElementMapForAll("MoveVertical", Pole.Positive);
		Assert.Equal(KeyCode.UpArrow, InputMapHelper.GetActionKeyCode("MoveVertical", true, true));
		Assert.Equal("None", InputMapHelper.GetActionElementName("Debug"));
	}
}

// Remapping and pads from the booted title: a key given through the keyboard reaches the engine's Input as
// well (the config menu's any-key capture), and a pad drives the menus through its default maps.
public class BootInputTests
{
	[Fact]
	public void ConfigMenuTakesKeyPressedOnKeyboard()
	{
		Booted.Title();
		Booted.OpenMenuAt(3);
		Booted.Press(KeyCode.Return);
		for (int i = 0; i < 14; i++) Booted.Press(KeyCode.S, 1); // Options -> Button Config
		Booted.Press(KeyCode.Return, 3);
		for (int i = 0; i < 7; i++) Booted.Press(KeyCode.S, 1); // -> Skill3
		Booted.Press(KeyCode.Return, 3);
		GameObject prompt = GameController.optionsMenu.transform.Find("ConfigMenu/PressAnyKey").gameObject;
		Assert.True(prompt.activeSelf);
		try
		{
			Booted.Press(KeyCode.G, 3);
			Assert.False(prompt.activeSelf);
			Assert.Equal(KeyCode.G, InputMapHelper.GetActionKeyCode("Skill3", false));
		}
		finally
		{
			InputMapHelper.CreateElementMapForAll("Skill3", KeyCode.Q, Pole.Positive);
			Booted.Press(KeyCode.Escape, 3);
		}
	}

	[Fact]
	public void Pad_DrivesTitleMenu()
	{
		TitleScreen title = Booted.Title();
		Joystick pad = ReInput.controllers.ConnectJoystick("Pad");
		try
		{
			EngineHost.RunFrames(2);
			pad.SetButton(0, true); // Button 1: Confirm
			EngineHost.RunFrames(1);
			pad.SetButton(0, false);
			EngineHost.RunFrames(2);
			Assert.Equal(TitleScreen.TitleScreenState.Menu, title.currentState);

			pad.SetAxis(1, -1f); // left stick down: MoveVertical
			EngineHost.RunFrames(1);
			pad.SetAxis(1, 0f);
			EngineHost.RunFrames(2);
			Assert.Equal(1, title.currentMenuIndex);
		}
		finally
		{
			ReInput.controllers.DisconnectJoystick(pad);
			EngineHost.RunFrames(2);
		}
	}
}
