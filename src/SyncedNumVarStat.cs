using System;

//Number stat whose current value always follows its modified value (multipliers, costs, rates, ...): reading CurrentValue gives the base with every mod layered on.
[System.Serializable]
public class SyncedNumVarStat : NumVarStat
{
    //--CONSTRUCTORS>
    public SyncedNumVarStat() : base(0f) { }
    public SyncedNumVarStat(float newBaseVal) : base(newBaseVal) { }

    //While true the current value follows the modified value; false lets the current value be set on its own
    public bool syncCurrentToModMax = true;

    //Setting it (while synced) only re-syncs to the modified value and announces the change
    public override float CurrentValue { get { return syncCurrentToModMax ? ModifiedValue : base.CurrentValue; } set { base.CurrentValue = syncCurrentToModMax ? ModifiedValue : value; } }
}
