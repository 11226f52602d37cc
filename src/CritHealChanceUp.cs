/// <summary>
/// Adds an additive 0.25 mod to the holder's critical heal stat on activation and removes that same
/// mod object on deactivation; it does nothing while the item has no parent entity. The mod field
/// is protected so a subclass can replace it in its constructor.
/// </summary>
public class CritHealChanceUp : Item {
	public static string staticID = "CritHealChanceUp";
	
	protected NumVarStatMod critHealMod;

	public CritHealChanceUp () {
		ID = staticID;
		category = Category.Defense;
		combineOnly = true;
		
		critHealMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo {
		get {
			return PercentToStr(critHealMod, "+");
		}
	}

	public override void Activate () {
		SetModStatus(true);
	}
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		if (parentEntity != null) {
			parentEntity.health.critHealModStat.Modify(critHealMod, givenStatus);
		}
	}
}
