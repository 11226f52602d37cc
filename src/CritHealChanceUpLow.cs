/// <summary>
/// The base constructor runs first; this one then replaces ID and critHealMod with a 0.1 mod and
/// clears combineOnly.
/// </summary>
public class CritHealChanceUpLow : CritHealChanceUp {
	public static string staticID = "CritHealChanceUpLow";
	
	public CritHealChanceUpLow () {
		ID = staticID;
		category = Category.Defense;
		combineOnly = false;
		
		critHealMod = new NumVarStatMod(ID, 0.1f, 10, VarStatModType.Additive);
	}
}
