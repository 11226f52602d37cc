using System;
using UnityEngine;

//Number stat. ModifiedValue is the base with every mod layered on (e.g. max health); CurrentValue is kept apart and only moves when it is set
//(e.g. the health left), or when a mod flagged setCurrentToModified is added or removed.
[System.Serializable]
public class NumVarStat : VarStat<float>
{
    //Lowest value the modified value may take (e.g. 1 keeps max health from dropping to zero); no floor by default
    public float minMaxVal = float.MinValue;

    //--CONSTRUCTORS>
    public NumVarStat() : base(0f) { }
    public NumVarStat(float newBaseVal) : base(newBaseVal) { }

    public override float ModifiedValue { get { return base.ModifiedValue; } set { base.ModifiedValue = Mathf.Max(minMaxVal, value); } }

    //Adds the mod when no status is given
    public void Modify(VarStatMod<float> givenMod) { Modify(givenMod, true); }

    public override void AddMod(VarStatMod<float> newMod)
    {
        base.AddMod(newMod);
        SetCurrentIfFlagged(newMod);
    }

    public override void RemoveMod(string modID)
    {
        int modIndex = GetModIndex(modID);
        VarStatMod<float> removedMod = modIndex == -1 ? null : modifiers[modIndex];
        base.RemoveMod(modID);
        SetCurrentIfFlagged(removedMod);
    }

    private void SetCurrentIfFlagged(VarStatMod<float> givenMod)
    {
        NumVarStatMod numMod = givenMod as NumVarStatMod;
        if (numMod != null && numMod.setCurrentToModified) { CurrentValue = ModifiedValue; }
    }
}
