/*
 * Adds an additive 25 mod to the parent's shield stat and adds 25 to the current shield on
 * activation. Deactivation removes the mod by its ID but leaves the current shield value as it is.
 */
using UnityEngine;

public class ShieldUp : Item {

	public static string staticID = "ShieldUp";
	protected NumVarStatMod shieldMod;
	protected float shieldIncrease = 25;

	public ShieldUp()
	{
		category = Category.Defense;
		ID = staticID;
		shieldMod = new NumVarStatMod(ID, shieldIncrease, 10, VarStatModType.Additive);
	}

	public override void Activate()
	{
		ApplyMod();
		// Unlike Deactivate, this step has no undo, so each activation grants another 25 current
		// shield.
		parentEntity.health.CurrentShieldValue += (int)shieldIncrease;
	}

	public override void Deactivate()
	{
		RemoveMod();
	}

	public virtual void ApplyMod()
	{
		parentEntity.health.shieldStat.AddMod(shieldMod);
	}

	public virtual void RemoveMod()
	{
		parentEntity.health.shieldStat.RemoveMod(shieldMod.ID);
	}
}
