/*
 * Adds a fixed 0.05 additive armor mod to the owning entity while active and removes the same mod
 * on deactivation; nothing happens without a parent entity.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ArmorUp : Item
{
	public ArmorUp()
	{
		ID = staticID;
		category = Category.Defense;
		armorMod = new NumVarStatMod(ID, 0.05f, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+");}}
	
	public static string staticID = "ArmorUp";

	private NumVarStatMod armorMod;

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
		if(parentEntity != null){parentEntity.health.armorStat.Modify(armorMod, givenStatus);}
	}
}
