/// <summary>
/// Cursed: the holder deals double damage and takes double damage.
/// </summary>
public class DoubleTrouble : Item
{
	public static string staticID = "DoubleTrouble";

	private NumVarStatMod damageMod;
	private NumVarStatMod hurtMod;

	public DoubleTrouble()
	{
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		// A multiplicative mod of 1 adds +100%, the doubling; ExtraInfo shows both mods as
		// plus-signed percentages joined by " | ".
		damageMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Multiplicative);
		hurtMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(damageMod, "+") + " | " + PercentToStr(hurtMod, "+"); } }

	public override void Activate() { SetModStatus(true); }
	public override void Deactivate() { SetModStatus(false); }

	private void SetModStatus(bool givenStatus)
	{
		// The damage-taken stat lives on the holder's health, so without a holder neither mod is
		// touched.
		if (parentEntity == null) { return; }
		// Adds or removes the damage mod on every stat data of the holder's skill category that
		// IgnoreStatusConditional lets through.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
		parentEntity.health.damageTakenStat.Modify(hurtMod, givenStatus);
	}
}

/// <summary>
/// Cursed: the holder deals double damage, but every arcana's cooldown is doubled.
/// </summary>
public class DoubleToil : Item
{
	public static string staticID = "DoubleToil";

	private NumVarStatMod damageMod;
	private NumVarStatMod cooldownMod;

	public DoubleToil()
	{
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		damageMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Multiplicative);
		// Same +100% scale as the damage mod, so every cooldown doubles.
		cooldownMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(damageMod, "+") + " | " + PercentToStr(cooldownMod, "+"); } }

	public override void Activate() { SetModStatus(true); }
	public override void Deactivate() { SetModStatus(false); }

	private void SetModStatus(bool givenStatus)
	{
		// Both mods go through StatManager on the skill category alone, so no holder check is made
		// here.
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
		StatManager.ModifyAllStatData(cooldownMod, parentSkillCategory, StatData.cdStr, IgnoreStatusConditional, givenStatus);
	}
}
