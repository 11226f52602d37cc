/*
 * Applies a -0.75 multiplicative mod to the holder's hit stun stat while active. The ID and value
 * come from SetMod, which the constructor calls with this item's defaults.
 */
using UnityEngine;

public class ReduceHitStun : Item
{
    public static string staticID = "ReduceHitStun";

	protected NumVarStatMod hitStunMod;
	protected float hitStunDecrease = -0.75f;

	public ReduceHitStun()
	{
		category = Item.Category.Defense;
		SetMod(staticID, hitStunDecrease);
	}

    public override void Activate()
    {
		if (parentEntity != null && parentEntity.health != null)
			parentEntity.health.hitStunModifierStat.AddMod(hitStunMod);
	}

    public override void Deactivate()
    {
		if (parentEntity != null && parentEntity.health != null)
			parentEntity.health.hitStunModifierStat.RemoveMod(hitStunMod);
	}

	/// <summary>
	/// Replaces the ID and mod with a new instance. Call it only while inactive: Deactivate removes
	/// whatever instance hitStunMod holds at that moment.
	/// </summary>
	public void SetMod(string givenID, float givenValue)
	{
		ID = givenID;
		hitStunDecrease = givenValue;
		hitStunMod = new NumVarStatMod(ID, hitStunDecrease, 10, VarStatModType.Multiplicative, false);
	}
}
