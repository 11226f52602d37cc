/*
 * Base for items that react when the parent player cancels into or out of a basic skill. Activate
 * and Deactivate both go through one method, which attaches or detaches a single overridable hook
 * on the matching player event; cancelToBasic chooses which event.
 */
using UnityEngine;

public class BasicCancelItem : Item {
	protected bool cancelToBasic = true;

	public BasicCancelItem() : base()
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
		// cancelToBasic must not change while the item is active, since Deactivate detaches only
		// from the event it selects at that moment.
		if(cancelToBasic)
		{
			// Removing before adding keeps at most one subscription from this item, even if
			// Activate runs twice.
			parentPlayer.cancelToBasicEventHandlers -= OnCancelToBasic;
			if(givenStatus) { parentPlayer.cancelToBasicEventHandlers += OnCancelToBasic; }
		}
		else
		{
			parentPlayer.cancelFromBasicEventHandlers -= OnCancelFromBasic;
			if(givenStatus) { parentPlayer.cancelFromBasicEventHandlers += OnCancelFromBasic; }
		}
	}

	public virtual void OnCancelToBasic(Player.SkillState basicSkill, Player.SkillState givenSkill) { }
	public virtual void OnCancelFromBasic(Player.SkillState givenSkill, Player.SkillState basicSkill) { }
}
