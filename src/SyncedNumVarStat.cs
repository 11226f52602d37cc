using System;

//Number stat whose current value always follows its modified value (multipliers, costs, rates, ...): reading CurrentValue gives the base with every mod layered on.
[System.Serializable]
public class SyncedNumVarStat : NumVarStat
{
    //--CONSTRUCTORS>
    public SyncedNumVarStat() : base(0f) { }
    public SyncedNumVarStat(float newBaseVal) : base(newBaseVal) { }

    //Setting it only re-syncs to the modified value and announces the change
    public override float CurrentValue { get { return ModifiedValue; } set { base.CurrentValue = ModifiedValue; } }
}
