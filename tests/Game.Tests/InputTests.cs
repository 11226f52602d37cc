using Rewired;
using UnityEngine;
using Xunit;

// Job 3: keyboard remapping and conflicts through InputMapHelper on the Rewired maps.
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
	public void Job3_RebindTakesKeyFromConflictingAction()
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
