/*
 * Base for items that act on the owning player's dashes. Activation binds OnSkillExec to the
 * player's skill-exec event. Each executed skill that is flagged as a dash and is a BaseDashState
 * goes to OnDashUse, which subclasses override.
 */
using UnityEngine;

public class OnDashUseItem : Item
{
	#region Constructor
	public OnDashUseItem()
	{
	}
	#endregion

	#region Activation Methods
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
		// Without a player parent, nothing is bound or unbound.
		if (!SetParentAsPlayer())
		{
			return;
		}

		// Removing before adding keeps repeated activation to one subscription.
		parentPlayer.skillExecEventHandlers -= new Player.SkillEventHandler(OnSkillExec);
		if (givenStatus)
		{
			parentPlayer.skillExecEventHandlers += new Player.SkillEventHandler(OnSkillExec);
		}
	}

	private void OnSkillExec(Player.SkillState givenSkill)
	{
		if (givenSkill != null && givenSkill.isDash && givenSkill is Player.BaseDashState)
		{
			OnDashUse(givenSkill as Player.BaseDashState);
		}
	}
	#endregion

	#region Proc Methods
	public virtual void OnDashUse(Player.BaseDashState givenDash)
	{
	}
	#endregion
}
