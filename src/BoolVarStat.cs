using System;

//Bool stat (flags such as ignoreHurt, empowered, airborne): its current value always follows the base with every mod layered on.
[System.Serializable]
public class BoolVarStat : VarStat<bool>
{
    //--CONSTRUCTORS>
    public BoolVarStat() : base(false) { }
    public BoolVarStat(bool newBaseVal) : base(newBaseVal) { }

    //Setting it only re-syncs to the modified value and announces the change
    public override bool CurrentValue { get { return ModifiedValue; } set { base.CurrentValue = ModifiedValue; } }

    //Adds the mod when no status is given
    public void Modify(VarStatMod<bool> givenMod) { Modify(givenMod, true); }
}
