/*
 * A cursed defence item. It starts at -50% max health and gains 1% per kill, up to +50%. The mod
 * value is recalculated from the kill count on each kill and applied again. Enabling or disabling
 * resets the count, so re-enabling restarts at -50%.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class HalfGlass : ModWithKills
{
    public static string staticID = "HalfGlass";

    private static float healthMin = -0.5f;
    private static float healthMax = 0.5f;
    private static float healthInc = 0.01f;

    private NumVarStatMod healthMod;
    
    private int currentCount;

    public HalfGlass()
    {
        ID = staticID;
        category = Category.Defense;
        isCursed = true;

        healthMod = new NumVarStatMod(ID, healthMin, 10, VarStatModType.Multiplicative, false);
    }
    
    protected override string ExtraInfo
    {
        get 
        {
            // Picks the sign for display from the current value.
            return PercentToStr(healthMod, healthMod.modValue < 0 ? "-" : "+");
        }
    }
    
    public override void SetExtraMods(bool givenStatus)
    {
        currentCount = 0;
        ApplyHealthMod(givenStatus);
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        // Once the cap is reached, kills no longer count.
        if(healthMod.modValue >= healthMax)
        {
            return;
        }
        
        currentCount++;
        ApplyHealthMod(true);
    }

    private void ApplyHealthMod(bool givenStatus)
    {
        if (givenStatus)
        {
            // After 30 kills the value is -0.5 + 0.30 = -0.20. From 100 kills on it is clamped to
            // 0.5.
            healthMod.modValue = Mathf.Min(healthMax, healthMin + (currentCount * healthInc));
        }

        if (parentEntity != null)
        {
            parentEntity.health.healthStat.Modify(healthMod, givenStatus);
        }
    }
}
