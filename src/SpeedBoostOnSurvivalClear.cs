/*
 * While held, this item applies a 15% multiplicative reduction to the cooldown stat of the parent
 * player's skills that pass IsMovementSkill; the same mod is removed on deactivation.
 */
using UnityEngine;

public class SpeedBoostOnSurvivalClear : Item
{
	public static string staticID = "SpeedBoostOnSurvivalClear";

	NumVarStatMod cdMod;

	public SpeedBoostOnSurvivalClear() : base()
	{
		ID = staticID;
		category = Category.Misc;
		cdMod = new NumVarStatMod(ID, -0.15f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(cdMod, "-"); } }

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	void SetModStatus(bool givenStatus)
	{
		// Set modifiers
		if (SetParentAsPlayer())
		{
			Player.ModifySkills(cdMod, parentPlayer, StatData.cdStr, IsMovementSkill, givenStatus);
		}
	}
}
