/*
 * Cursed item that adds 0.4 multiplicative damage to basic skills and -0.4 to the others.
 * ModifySkills is called without a skill filter, so ApplySkillMods chooses the mod for each skill
 * from its isBasic flag.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class BasicDamageUpOtherDamageDown : Item
{
	public BasicDamageUpOtherDamageDown()
	{
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		damageUpMod = new NumVarStatMod(ID, 0.4f, 10, VarStatModType.Multiplicative);
		damageDownMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(damageUpMod, "+") + " | " + Globals.PercentToStr(damageDownMod, "-");}}

	public static string staticID = "BasicDamageUpOtherDamageDown";
	
	private NumVarStatMod damageUpMod;
	private NumVarStatMod damageDownMod;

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
		if(SetParentAsPlayer())
		{
			Player.ModifySkills(parentPlayer, null, ApplySkillMods, givenStatus);
		}
	}

	private void ApplySkillMods(Player.SkillState givenSkill, bool givenStatus) 
	{
		if(givenSkill == null){return;}
		if(givenStatus)
		{
			givenSkill.skillData.AddMod(StatData.damageStr, givenSkill.isBasic ? damageUpMod : damageDownMod);
		}
		else
		{
			// Removal goes by the item ID, which both mods share, so whichever one was added is
			// taken off without checking isBasic again.
			givenSkill.skillData.RemoveMod(StatData.damageStr, ID);
		}
	}
}
