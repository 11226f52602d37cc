/*
 * Fire version of the element set bonus. While active, fire stat data that is not a status effect
 * and has positive damage gets a multiplicative 0.2 damage mod and its burn chance overridden to
 * 1.0.
 */
using System.Collections.Generic;

public class SevenFlushFire : SevenFlush {

	public static string staticID = "SevenFlushFire";

	private Dictionary<string, NumVarStatMod> fieldModDict;

	public SevenFlushFire() : base(staticID, ElementType.Fire)
	{
		category = Category.Offense;
		fieldModDict = new Dictionary<string, NumVarStatMod>()
		{
			{ StatData.damageStr, new NumVarStatMod(staticID, 0.2f, modPriority, VarStatModType.Multiplicative) },
			{ StatData.burnChStr, new NumVarStatMod(staticID, 1.0f, modPriority, VarStatModType.Override) },
		};
	}

	protected override string ExtraInfo { get { return PercentToStr(0.2f); } }

	public override void ApplyMods(bool givenStatus)
	{
		StatManager.ModifyAllStatData(fieldModDict, parentSkillCategory, ApplyConditional, givenStatus);
	}

	/// <summary>
	/// Requiring integer damage above zero keeps both mods off zero-damage fire entries.
	/// </summary>
	private bool ApplyConditional(StatData givenSD)
	{
		return (ElementAndStatusConditional(givenSD) && givenSD.GetValue<int>(StatData.damageStr) > 0);
	}
}
