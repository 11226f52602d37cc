/// <summary>
/// Adds the base class's damage mod to every Fire or Ice skill of the owner's category, skipping
/// skills whose ID contains "Status". Non-basic Ice skills also get freeze chance and duration
/// mods, and non-basic Fire skills get a burn chance mod. CheckElement writes currentEleStr as a
/// side effect, and Activate reads it afterwards. Deactivate removes all four mods by ID from every
/// Fire or Ice entry.
/// </summary>
public class FrostFlameStanza : ElementalDamageUp {
    public static string staticID = "FrostFlameStanza";
    
    // string values to save garbage
    private string fireEleStr;
    private string iceEleStr;
    private string currentSkillID;
    private string currentEleStr;

    // mods added later, so need to save for deactivation
    private NumVarStatMod statusChanceMod;
    private NumVarStatMod freezeDurationMod;

    public FrostFlameStanza() : base(FrostFlameStanza.staticID, ElementType.Chaos, 0.2f) {
        ID = FrostFlameStanza.staticID;
        category = Category.Offense;
        combineOnly = true;
        fireEleStr = ElementType.Fire.ToString();
        iceEleStr = ElementType.Ice.ToString();

        // One status mod object (0.35 additive) is reused for both burnChance and freezeChance;
        // freezeDuration gets its own mod (0.5 additive).
        statusChanceMod = new NumVarStatMod(staticID, 0.35f, 10, VarStatModType.Additive, false);
        freezeDurationMod = new NumVarStatMod(staticID, 0.5f, 10, VarStatModType.Additive, false);
    }

    private bool CheckElement(StatData givenStatData) {
        // The element is read from the field named by subEleFieldStr and kept in currentEleStr for
        // the caller.
        currentEleStr = givenStatData.GetValue<string>(subEleFieldStr, -1);
        if (currentEleStr == fireEleStr || currentEleStr == iceEleStr) { return(true); }
        return(false);
    }

    public override void Activate() {
        foreach (StatData tempDataRef in StatManager.GetAllStatData("Skills", parentSkillCategory)) { 
            if (!CheckElement(tempDataRef)) { continue; }
            currentSkillID = tempDataRef.GetValue<string>("ID", -1);

            // Contains is a case-sensitive substring test, so any ID containing "Status" anywhere
            // is skipped.
            if (currentSkillID.Contains("Status")) { continue; }

            // damage mod is from parent class
            tempDataRef.AddMod("damage", damageMod);

            // Basic skills keep only the damage mod.
            if (currentSkillID.Contains("Basic")) { continue; } 
            if (currentEleStr == iceEleStr) {
                tempDataRef.AddMod("freezeChance", statusChanceMod);
                tempDataRef.AddMod("freezeDuration", freezeDurationMod);
            }
            else { tempDataRef.AddMod("burnChance", statusChanceMod); }
        }
    }

    public override void Deactivate() {
        foreach (StatData tempDataRef in StatManager.GetAllStatData("Skills", parentSkillCategory)) {
            if (!CheckElement(tempDataRef)) { continue; }

            // Removal does not repeat the Status or Basic filters, so entries that never got a mod
            // are asked to remove it too.
            tempDataRef.RemoveMod("damage", damageMod.ID);
            tempDataRef.RemoveMod("burnChance", statusChanceMod.ID);
            tempDataRef.RemoveMod("freezeChance", statusChanceMod.ID);
            tempDataRef.RemoveMod("freezeDuration", freezeDurationMod.ID);
        }
    }
}
