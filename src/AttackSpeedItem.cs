/*
 * Cursed item that makes basic attacks fully automatic and faster at the cost of movement. For a
 * player owner it toggles a full-auto mod on each basic skill and adds 0.35 to the animation speed
 * handler when one exists. It also applies a -0.45 multiplicative move speed mod.
 */
using System.Runtime.CompilerServices;

public class AttackSpeedItem : Item
{
	public AttackSpeedItem()
	{
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		fullAutoMod = new BoolVarStatMod(ID, true, 10);
		animSpeedMod = new NumVarStatMod(ID, 0.35f, 10, VarStatModType.Additive);
		moveSpeedMod = new NumVarStatMod(ID, -0.45f, 10, VarStatModType.Multiplicative);
	}

	public static string staticID = "AttackSpeedItem";

	private BoolVarStatMod fullAutoMod;
	private NumVarStatMod animSpeedMod;
	private NumVarStatMod moveSpeedMod;

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		if(SetParentAsPlayer() == false){return;}
		Player.ModifySkills(parentPlayer, Item.IsBasicSkill, SetFullAutoStatus, givenStatus);
		if(parentPlayer.animSpeedHandler != null){parentPlayer.animSpeedHandler.Modify(animSpeedMod, givenStatus);}
		parentPlayer.movement.moveSpeedStat.Modify(moveSpeedMod, givenStatus);
	}

	/// <summary>
	/// Uses the result of the MeleeAttackState cast directly, so it relies on the basic-skill
	/// filter passing only melee attack states.
	/// </summary>
	private void SetFullAutoStatus(Player.SkillState givenSS, bool givenStatus)
	{
		(givenSS as Player.MeleeAttackState).fullAutoStat.Modify(fullAutoMod, givenStatus);
	}
}
