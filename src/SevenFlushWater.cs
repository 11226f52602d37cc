/// <summary>
/// Water version of the element set bonus. While active it applies a multiplicative 0.5 mod to the
/// heal modifier and a multiplicative -0.3 mod to the cooldown field of water stat data that passes
/// the status filter. ExtraInfo shows the cooldown figure with a minus sign.
/// </summary>
public class SevenFlushWater : SevenFlush {

	public static string staticID = "SevenFlushWater";

	private NumVarStatMod cdMod;
	private NumVarStatMod healMod;

	public SevenFlushWater() : base(staticID, ElementType.Water)
	{
		category = Category.Misc;
		cdMod = new NumVarStatMod(ID, -0.3f, modPriority, VarStatModType.Multiplicative);
		healMod = new NumVarStatMod(ID, 0.5f, modPriority, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(cdMod, "-") + " | " + PercentToStr(healMod); } }

	public override void ApplyMods(bool givenStatus)
	{
		parentPlayer.health.healModifierStat.Modify(healMod, givenStatus);
		StatManager.ModifyAllStatData(cdMod, parentSkillCategory, StatData.cdStr, ElementAndStatusConditional, givenStatus);
	}
}
