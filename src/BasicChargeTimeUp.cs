/// <summary>
/// Cursed item for player owners that adds 0.4 multiplicative damage to each basic skill. It halves
/// charge time on basic skills that are NegMeleeState and raises cooldowns with a 0.5
/// multiplicative mod across the parent's skill category. Activate and Deactivate apply and remove
/// all three mods along the same path, and ExtraInfo shows the damage and cooldown changes.
/// </summary>
public class BasicChargeTimeUp : Item
{
	public BasicChargeTimeUp()
	{
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		chargeMod = new NumVarStatMod(ID, -0.5f, 10, VarStatModType.Multiplicative);
		dmgMod = new NumVarStatMod(ID, 0.4f, 10, VarStatModType.Multiplicative);
		cdMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(dmgMod, "+") + " | " + Globals.PercentToStr(cdMod, "+");}}
	
	public static string staticID = "BasicChargeTimeUp";

	private NumVarStatMod chargeMod;
	private NumVarStatMod dmgMod;
	private NumVarStatMod cdMod;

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
		Player.ModifySkills(parentPlayer, Item.IsBasicSkill, ApplyMods, givenStatus);
		StatManager.ModifyAllStatData(cdMod, parentSkillCategory, StatData.cdStr, IgnoreStatusConditional, givenStatus);
	}

	private void ApplyMods(Player.SkillState givenSkill, bool givenStatus)
	{
		givenSkill.skillData.ModifyMod(StatData.damageStr, dmgMod, givenStatus);
		if(IsNegBasicSkill(givenSkill)){(givenSkill as Player.NegMeleeState).chargeTimeStat.Modify(chargeMod, givenStatus);}
	}
}
