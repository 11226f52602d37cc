/*
 * A defense item that, while held, puts a value-0 override mod on the shared
 * HealStoreItem.healDecreaseStat and removes it on deactivation.
 */
using UnityEngine;

public class PreventHealDecrease : Item
{
    public static string staticID = "PreventHealDecrease";

    NumVarStatMod healMod;
    
    public PreventHealDecrease()
    {
        ID = staticID;
        category = Category.Defense;

        // Because it is an override with value 0, the stat reads 0 while the mod is applied.
        healMod = new NumVarStatMod(ID, 0,
            10, VarStatModType.Override);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    public virtual void SetModStatus(bool givenStatus)
    {
        HealStoreItem.healDecreaseStat.Modify(healMod, givenStatus);
    }
}
