/// <summary>
/// Earth version of the element set bonus. While every skill is earth, it applies a multiplicative
/// 0.2 mod to health and an additive 0.2 mod to armour, and toggles the ignore-hurt flag through a
/// boolean mod at priority 10. All of these are removed when the base class passes false.
/// </summary>
public class SevenFlushEarth : SevenFlush {

	public static string staticID = "SevenFlushEarth";

	private NumVarStatMod healthMod;
	private NumVarStatMod armorMod;
	private BoolVarStatMod hurtMod;

	public SevenFlushEarth() : base(staticID, ElementType.Earth)
	{
		category = Category.Defense;
		healthMod = new NumVarStatMod(staticID, 0.2f, modPriority, VarStatModType.Multiplicative);
		armorMod = new NumVarStatMod(staticID, 0.2f, modPriority, VarStatModType.Additive);
		hurtMod = new BoolVarStatMod(ID, true, 10);
	}

	protected override string ExtraInfo { get { return PercentToStr(0.2f); }
	}

	public override void ApplyMods(bool givenStatus)
	{
		parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
		parentPlayer.health.armorStat.Modify(armorMod, givenStatus);
		parentPlayer.health.ToggleIgnoreHurt(hurtMod, givenStatus);
	}
}
