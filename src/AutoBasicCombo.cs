/*
 * For a player owner, adds 0.2 to attack animation speed and switches on auto-hold for every basic
 * skill. Deactivation reverses both changes; ExtraInfo shows the speed bonus.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class AutoBasicCombo : Item
{
	public AutoBasicCombo()
	{
		ID = staticID;
		category = Category.Misc;
		animSpeedMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Additive);
		holdMod = new BoolVarStatMod(ID, true, 10);
	}

	public static string staticID = "AutoBasicCombo";
	
	private NumVarStatMod animSpeedMod;
	private BoolVarStatMod holdMod;

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(animSpeedMod, "+");}}
	
	private void SetModStatus(bool givenStatus)
	{
		if(SetParentAsPlayer() == false){return;}
		if(parentPlayer.animSpeedHandler != null){parentPlayer.animSpeedHandler.Modify(animSpeedMod, givenStatus);}
		Player.ModifySkills(parentPlayer, Item.IsBasicSkill, SetAutoCombo, givenStatus);
	}

	/// <summary>
	/// Each basic skill passed in is cast to MeleeAttackState, and the true mod is added to or
	/// removed from its autoHoldStat.
	/// </summary>
	private void SetAutoCombo(Player.SkillState givenSkill, bool givenStatus)
	{
		(givenSkill as Player.MeleeAttackState).autoHoldStat.Modify(holdMod, givenStatus);
	}
}
