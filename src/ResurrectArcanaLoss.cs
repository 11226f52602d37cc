/*
 * Priority-10 resurrection that costs the player their removable skills. These are the stock skill
 * plus every assigned skill that is not basic, dash or signature. IsAvailable runs the same pass
 * as a dry run, and HandleReset removes the skills before the base consumes the item. Resurrection
 * health is 5% per counted skill plus one extra 5%.
 */
using UnityEngine;

public class ResurrectArcanaLoss : ResurrectItem
{
    private float healthPerSkill = 0.05f;
    private int calcSkillCount;
    private Player.SkillState currentSkill;

    public static string staticID = "ResurrectArcanaLoss";

    public ResurrectArcanaLoss()
    {
        ID = staticID;
        category = Item.Category.Defense;
        priority = 10;
    }

    public override bool IsAvailable
    {
        get
        {
            // The dry run also writes resHealthValue, so reading IsAvailable updates the health
            // this resurrection will grant.
            return RemoveSkillsAndReset(true);
        }
    }

    public override void HandleReset()
    {
        RemoveSkillsAndReset(false);
        base.HandleReset();
    }

    private bool RemoveSkillsAndReset(bool dryRun = false)
    {
        if (SetParentAsPlayer() == false) { return false; }

        calcSkillCount = parentPlayer.stockSkill == null ? 0 : 1;
        if (dryRun == false) { parentPlayer.RemoveSkill(parentPlayer.stockSkill); }

        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            currentSkill = parentPlayer.assignedSkills[i];
            if (currentSkill == null || currentSkill.isBasic == true || currentSkill.isDash == true || currentSkill.isSignature == true) { continue; }
            calcSkillCount++;
            if (dryRun == false) { parentPlayer.RemoveSkill(currentSkill); }
        }

        if (calcSkillCount > 0)
        {
            // A stock skill and two eligible assigned skills give a count of 3, so 0.05 * 4 = 0.2
            // of health.
            resHealthValue = healthPerSkill * (calcSkillCount + 1);
            return true;
        }
        else
        {
            // With nothing to remove, the item reports itself as unavailable.
            return false;
        }
    }
}
