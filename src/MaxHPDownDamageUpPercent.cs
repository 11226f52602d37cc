/*
 * Cursed item that lowers max health with a -0.4 multiplicative modifier. It also adds a damage
 * modifier that grows as current health falls, and that modifier is recomputed whenever the health
 * stat changes.
 */
using UnityEngine;

public class MaxHPDownDamageUpPercent : Item
{
	public static string staticID = "MaxHPDownDamageUpPercent";

	static int hpMin = 50;
	float hpPercentage;

	NumVarStatMod healthMod;
	NumVarStatMod damageMod;

	public MaxHPDownDamageUpPercent()
	{
		ID = staticID;
		category = Item.Category.Offense;

		isCursed = true;

		healthMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
		damageMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo => PercentToStr(damageMod, "+");

	public override void Activate() => SetHandlers(true);

	public override void Deactivate() => SetHandlers(false);

	private void SetHandlers(bool givenStatus)
	{
		if (!SetParentAsPlayer())
		{
			return;
		}

		parentPlayer.health.healthStat.Modify(healthMod, givenStatus);

		StatManager.ModifyAllStatData(damageMod, parentPlayer.skillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);

		parentPlayer.health.healthStat.statChangedEventHandlers -= UpdateDamageMod;

		if (givenStatus)
		{
			parentPlayer.health.healthStat.statChangedEventHandlers += UpdateDamageMod;
			UpdateDamageMod();
		}
	}

	/// <summary>
	/// Mathf.Lerp clamps t to [0, 1], so at or below 50 health the bonus is 0.5 and at full health
	/// it is 0. For example, current 100 with max 150 gives t = 50/100 = 0.5, so the bonus is 0.25.
	/// </summary>
	private void UpdateDamageMod() => damageMod.modValue = Mathf.Lerp
	(
		0.5f,
		0f,
		(parentEntity.health.healthStat.CurrentValue - hpMin) /
		(parentEntity.health.healthStat.ModifiedValue - hpMin)
	);
}
