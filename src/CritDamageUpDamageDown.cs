/*
 * Cursed relic that trades damage for critical damage. One static dictionary pairs damage with a
 * late multiplicative -0.75 mod and critical damage with an additive +8 mod. StatManager applies
 * or removes both together, and only when the item has a parent entity.
 */
using System.Collections.Generic;

public class CritDamageUpDamageDown : Item {
	public static string staticID = "CritDamageUpDamageDown";

	private static Dictionary<string, NumVarStatMod> modDict = new Dictionary<string, NumVarStatMod>{
		{StatData.damageStr, new NumVarStatMod(staticID, -0.75f, 10, VarStatModType.LateMultiplicative)},
		{StatData.critDmgStr, new NumVarStatMod(staticID, 8, 10, VarStatModType.Additive)}
	};

	public CritDamageUpDamageDown () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
	}

	protected override string ExtraInfo {
		get {
			// The figures here are literals, so they must be changed together with the values in
			// modDict.
			return PercentToStr(0.75f, "-") + " | " + PercentToStr(8, "+");
		}
	}

	public override void Activate () {
		SetModStatus(true);
	}
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		if (parentEntity == null) {
			return;
		}
		
		StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
	}
}
