using System;

//Bool mod: applying it sets the stat's running ModifiedValue to modValue, so of several mods the one sorted last (highest priority value) decides.
//As an Override, only the first override in sorted order is applied and every other mod is ignored.
[System.Serializable]
public class BoolVarStatMod : VarStatMod<bool>
{
    //--CONSTRUCTORS>
    public BoolVarStatMod(string givenID, bool givenValue = true, int priority = 10, VarStatModType statReason = VarStatModType.OverrideWithMods)
        : base(givenID, givenValue, priority, statReason) { }
    //Copy of another mod (value, priority and type) under a new ID
    public BoolVarStatMod(string givenID, BoolVarStatMod givenMod) : base(givenID, givenMod.modValue, givenMod.priority, givenMod.modType) { }

    public override void Apply(VarStat<bool> givenStat) { givenStat.ModifiedValue = modValue; }
}
