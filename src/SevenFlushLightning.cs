/*
 * Lightning version of the element set bonus. For lightning stat data that passes the status
 * filter and deals positive damage, it adds 0.2 to crit chance, overrides shock chance to 1.0 and
 * adds 2 to shock level while active.
 */
using System.Collections.Generic;

public class SevenFlushLightning : SevenFlush {

	public static string staticID = "SevenFlushLightning";

	private Dictionary<string, NumVarStatMod> fieldModDict;

	public SevenFlushLightning() : base(staticID, ElementType.Lightning)
	{
		category = Category.Offense;
		fieldModDict = new Dictionary<string, NumVarStatMod>()
		{
			{ StatData.critChStr, new NumVarStatMod(staticID, 0.2f, modPriority, VarStatModType.Additive) },
			{ StatData.shockChStr, new NumVarStatMod(staticID, 1.0f, modPriority, VarStatModType.Override) },
			{ StatData.shockLvStr, new NumVarStatMod(staticID, 2.0f, modPriority, VarStatModType.Additive) },
		};
	}

	protected override string ExtraInfo { get { return PercentToStr(0.2f); } }

	public override void ApplyMods(bool givenStatus)
	{
		StatManager.ModifyAllStatData(fieldModDict, parentSkillCategory, ApplyConditional, givenStatus);
	}

	/// <summary>
	/// Same filter as the fire item: the element and status check runs first, then damage read as
	/// an int must exceed zero.
	/// </summary>
	private bool ApplyConditional(StatData givenSD)
	{
		return (ElementAndStatusConditional(givenSD) && givenSD.GetValue<int>(StatData.damageStr) > 0);
	}
}
