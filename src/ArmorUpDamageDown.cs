/*
 * Cursed item that trades damage for armor. While active it adds 0.2 additive armor to the owner
 * and applies a -0.2 multiplicative damage mod to the stat data of the parent's skill category
 * through StatManager. Both mods are applied and removed together.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ArmorUpDamageDown : Item
{
	public ArmorUpDamageDown()
	{
		ID = staticID;
		category = Category.Defense;
		isCursed = true;
		armorMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Additive);
		damageMod = new NumVarStatMod(ID, -0.2f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+") + " | " + Globals.PercentToStr(damageMod, "-");}}
	
	public static string staticID = "ArmorUpDamageDown";

	private NumVarStatMod armorMod;
	private NumVarStatMod damageMod;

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
		if(parentEntity == null){return;}
		parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}
