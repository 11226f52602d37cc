/*
 * Cursed relic applying three multiplicative mods as one set under the item's own ID: +0.33
 * damage, -0.7 hit-stun duration and -0.7 knockback.
 */
using System.Collections.Generic;

public class DamageUpHitstunDown : Item {
	public static string staticID = "DamageUpHitstunDown";

	private Dictionary<string, NumVarStatMod> modDict;
	
	public DamageUpHitstunDown () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;

		// These keys are literal stat names rather than StatData constants, so they must match the
		// stat names exactly.
		modDict = new Dictionary<string, NumVarStatMod>{
			{"damage", new NumVarStatMod(ID, 0.33f, 10, VarStatModType.Multiplicative)},
			{"hitStunDurationModifier", new NumVarStatMod(ID, -0.7f, 10, VarStatModType.Multiplicative)},
			{"knockbackMultiplier", new NumVarStatMod(ID, -0.7f, 10, VarStatModType.Multiplicative)}
		};
	}
	
	public override void Activate () {
		SetModStatus(true);
	}
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
	}
}
