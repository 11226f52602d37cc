/*
 * Cursed item that keeps the inherited movement-skill damage bonus, set here to +15%. It also
 * multiplies move speed by -0.35 and turns on ignoreDashSlide for the player.
 */
using UnityEngine;

public class IgnoreDashSlide : MovementSkillDamageUp
{
    public static string staticID = "IgnoreDashSlide";
    NumVarStatMod speedMod;
    BoolVarStatMod ignoreDashMod;

    public IgnoreDashSlide()
    {
        ID = staticID;
        category = Category.Defense;
        isCursed = true;
        damageMod = new NumVarStatMod(ID, 0.15f, VarStatModType.Multiplicative);
        speedMod = new NumVarStatMod(ID, -0.35f, VarStatModType.Multiplicative);
        ignoreDashMod = new BoolVarStatMod(ID, true);
    }

    public override void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // The player check comes first, so a non-player parent gets none of the three mods. The
        // base call toggles damageMod.
        base.SetModStatus(givenStatus);
        parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
        parentPlayer.ignoreDashSlide.Modify(ignoreDashMod, givenStatus);
    }
}
