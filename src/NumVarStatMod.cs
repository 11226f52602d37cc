using System;

//Number mod. Its math per mod type, applied to the stat's running ModifiedValue in sorted order:
//Override           : value = modValue (only the first override in sorted order is applied, every other mod is ignored)
//OverrideWithMods   : value = modValue, and the mods sorted after it still apply on top
//Multiplicative     : value *= 1 + modValue  (0.5 -> +50%, -0.2 -> -20%)
//Additive           : value += modValue      (applied after the multiplicative mods)
//LateMultiplicative : value *= 1 + modValue  (applied last, after the additive mods)
//Custom             : leaves the value unchanged
[System.Serializable]
public class NumVarStatMod : VarStatMod<float>
{
    //When set, the stat's current value is set to its new modified value whenever this mod is added or removed (e.g. a health mod on a fresh enemy fills its health to the new maximum)
    public bool setCurrentToModified;

    //--CONSTRUCTORS>
    public NumVarStatMod(string givenID, float givenValue = 0f, int priority = 10, VarStatModType statReason = VarStatModType.Multiplicative, bool updateCurrentValue = false)
        : base(givenID, givenValue, priority, statReason) { setCurrentToModified = updateCurrentValue; }
    public NumVarStatMod(string givenID, float givenValue, VarStatModType statReason) : this(givenID, givenValue, 10, statReason, false) { }

    public override void Apply(VarStat<float> givenStat)
    {
        switch (modType)
        {
            case VarStatModType.Override:
            case VarStatModType.OverrideWithMods: givenStat.ModifiedValue = modValue; break;
            case VarStatModType.Multiplicative:
            case VarStatModType.LateMultiplicative: givenStat.ModifiedValue = givenStat.ModifiedValue * (1f + modValue); break;
            case VarStatModType.Additive: givenStat.ModifiedValue = givenStat.ModifiedValue + modValue; break;
            default: break;
        }
    }
}
