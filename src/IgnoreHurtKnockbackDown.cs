/*
 * Cursed misc item that makes the player ignore hurt and multiplies knockbackMultiplier by -0.75
 * on stat data in the item's skill category that passes IgnoreStatusConditional.
 */
using UnityEngine;

public class IgnoreHurtKnockbackDown : Item
{
    public static string staticID = "IgnoreHurtKnockbackDown";
    BoolVarStatMod hurtMod;
    NumVarStatMod kbMod;
    string kbFieldStr = "knockbackMultiplier";

    public IgnoreHurtKnockbackDown()
    {
        isCursed = true;
        category = Category.Misc;
        ID = staticID;

        hurtMod = new BoolVarStatMod(ID, true);
        kbMod = new NumVarStatMod(ID, -0.75f, VarStatModType.Multiplicative);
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
        if (!SetParentAsPlayer())
        {
            return;
        }

        // The same field name and filter are used for adding and removing; removal passes an
        // explicit false. The player check above guards both this stat data change and the hurt
        // toggle.
        if (givenStatus)
        {
            StatManager.ModifyAllStatData(kbMod, parentSkillCategory, kbFieldStr, IgnoreStatusConditional);
        }
        else
        {
            StatManager.ModifyAllStatData(kbMod, parentSkillCategory, kbFieldStr, IgnoreStatusConditional, false);
        }
        parentPlayer.health.ToggleIgnoreHurt(hurtMod, givenStatus);

    }
}
