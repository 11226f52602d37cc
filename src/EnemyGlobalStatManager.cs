/*
 * Holds global enemy stat modifiers that scale with the current difficulty. CalculateScaling sets
 * their values. In difficulty-scaling mode it fills every modifier and switches them on; otherwise
 * it only sets the health modifier. ResetScaling zeroes health and switches the damage, cooldown,
 * windup, exit and boss-hurt modifiers off.
 */
using UnityEngine;

public static class EnemyGlobalStatManager
{
    private static readonly string GlobalModID = "EnemyGlobalModID";

    public static bool useDiffScaling = false;
    public static NumVarStatMod healthMod = new NumVarStatMod(GlobalModID,
                                                                0f, 0,
                                                                VarStatModType.Additive,
                                                                true);
    private static NumVarStatMod damageMod = new NumVarStatMod(GlobalModID,
                                                                0f, 0,
                                                                VarStatModType.LateMultiplicative);
    private static NumVarStatMod cdrMod = new NumVarStatMod(GlobalModID,
                                                                0f, 0,
                                                                VarStatModType.LateMultiplicative);
    private static NumVarStatMod windupMod = new NumVarStatMod(GlobalModID,
                                                                0f, 0,
                                                                VarStatModType.LateMultiplicative);
    private static NumVarStatMod exitMod = new NumVarStatMod(GlobalModID,
                                                                0f, 0,
                                                                VarStatModType.LateMultiplicative);
    private static NumVarStatMod bossHurtMod = new NumVarStatMod(GlobalModID,
                                                                0f, 0,
                                                                VarStatModType.LateMultiplicative);

    private static StatManager.ModApplyConditional it;

    public static void CalculateScaling()
    {
        if (useDiffScaling)
        {
            int currentDifficulty = GameController.CurrentDifficulty;

            // Example at difficulty 3: health +15 (additive); damage 0.09; cooldown, windup and
            // exit -0.09; boss hurt duration -0.06. All values except health are
            // late-multiplicative.
            healthMod.modValue = 5f * currentDifficulty;

            damageMod.modValue = 0.03f * currentDifficulty;
            cdrMod.modValue = -0.03f * currentDifficulty;
            windupMod.modValue = -0.03f * currentDifficulty;
            exitMod.modValue = -0.03f * currentDifficulty;

            bossHurtMod.modValue = -0.02f * currentDifficulty;

            SetModStatus(true);
        }
        else
        {
            // Without scaling only health changes: difficulty 1 gives 10, difficulty 3 gives 50,
            // and from difficulty 4 on the value is capped at 70, while difficulty 0 gives -10.
            // The other modifiers are not toggled here.
            healthMod.modValue = Mathf.Min(GameController.CurrentDifficulty * 20 - 10, 70);
        }
    }

    public static void ResetScaling()
    {
        useDiffScaling = false;
        healthMod.modValue = 0f;
        SetModStatus(false);
    }

    private static void SetModStatus(bool givenStatus)
    {
        // Applies the damage modifier to the "damage" stat of every stat data in the global enemy
        // skill category that passes the filter.
        StatManager.ModifyAllStatData(damageMod, Enemy.globalEnemySkillCategory,
                                        "damage", IgnoreStatusAndHazard,
                                        givenStatus);

        Enemy.SkillState.ApplyGlobalMods(cdrMod, windupMod,
                                            exitMod, givenStatus);

        Boss.BaseHurtDurationMultiplier.Modify(bossHurtMod, givenStatus);
    }

    /// <summary>
    /// Rejects stat data flagged isStatusEffect, so status-effect damage is left unmodified.
    /// </summary>
    private static bool IgnoreStatusAndHazard(StatData givenSD)
    {
        return !givenSD.GetValue<bool>("isStatusEffect");
    }
}
