/*
 * Base for items that react when the parent player cancels into a dash. Activating subscribes the
 * overridable OnCancelToDash hook to the player's event, deactivating removes it, and nothing
 * happens if the parent is not a player.
 */
using UnityEngine;

public class DashCancelItem : Item {

	public DashCancelItem() : base()
	{
	}

	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		if(!SetParentAsPlayer()) { return; }
		// Unsubscribing first prevents a double subscription when Activate runs again.
		parentPlayer.cancelToDashEventHandlers -= OnCancelToDash;
		if(givenStatus) { parentPlayer.cancelToDashEventHandlers += OnCancelToDash; }
	}

	public virtual void OnCancelToDash(Player.SkillState dashSkill, Player.SkillState givenSkill) { }
}
