/*
 * Air version of the element set bonus. While active it applies a multiplicative 0.2 mod to move
 * speed and an additive 0.2 mod to evade. For air stat data that passes the status filter, it
 * overrides slow chance to 1.0 and adds 2 to slow level.
 */
using System.Collections.Generic;

public class SevenFlushAir : SevenFlush {

	public static string staticID = "SevenFlushAir";

	private NumVarStatMod speedMod;
	private NumVarStatMod evadeMod;
	private Dictionary<string, NumVarStatMod> fieldModDict;

	public SevenFlushAir() : base(staticID, ElementType.Air)
	{
		category = Category.Defense;
		speedMod = new NumVarStatMod(staticID, 0.2f, modPriority, VarStatModType.Multiplicative);
		evadeMod = new NumVarStatMod(staticID, 0.2f, modPriority, VarStatModType.Additive);
		fieldModDict = new Dictionary<string, NumVarStatMod>()
		{
			{ StatData.slowChStr, new NumVarStatMod(staticID, 1.0f, modPriority, VarStatModType.Override) },
			{ StatData.slowLvStr, new NumVarStatMod(staticID, 2.0f, modPriority, VarStatModType.Additive) },
		};
	}

	/// <summary>
	/// The shown figure is a literal 0.2, independent of the mod objects.
	/// </summary>
	protected override string ExtraInfo { get { return PercentToStr(0.2f); } }

	public override void ApplyMods(bool givenStatus)
	{
		parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
		parentPlayer.health.evadeStat.Modify(evadeMod, givenStatus);
		StatManager.ModifyAllStatData(fieldModDict, parentSkillCategory, ElementAndStatusConditional, givenStatus);
	}
}
