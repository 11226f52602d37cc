/// <summary>
/// Cursed relic that adds 0.2 multiplicative damage and attaches a true BoolVarStatMod to the
/// player's ignoreODValMod. Both effects are applied and removed together, and the relic does
/// nothing when its parent is not a player.
/// </summary>
public class DamageUpNoOverdrive : Item {
	public static string staticID = "DamageUpNoOverdrive";

	private NumVarStatMod dmgMod;
	private BoolVarStatMod odMod;

	public DamageUpNoOverdrive () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		
		dmgMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
		odMod = new BoolVarStatMod(ID, true, 10);
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(dmgMod, "+");
		}
	}

	public override void Activate () {
		SetModStatus(true);
	}
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		
		parentPlayer.ignoreODValMod.Modify(odMod, givenStatus);
		StatManager.ModifyAllStatData(dmgMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}
