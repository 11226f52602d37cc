/// <summary>
/// Adds one hit to each basic skill of the owning player and makes that skill repeat its final hit
/// while the item is held. Activate and Deactivate both go through Player.ModifySkills, using a
/// filter for basic skills. The result step adds one to maxComboCount or subtracts one from it, so
/// each deactivation undoes exactly one activation.
/// </summary>
public class ExtraBasicCombo : Item
{
    public static string staticID = "ExtraBasicCombo";

    public ExtraBasicCombo()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        if(SetParentAsPlayer())
        {
            Player.ModifySkills(parentPlayer, AppliedCondition, AppliedResult, givenStatus);
        }
    }

    private bool AppliedCondition(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isBasic;
    }

    private void AppliedResult(Player.SkillState givenSkill, bool givenStatus)
    {
        if(givenSkill == null)
        {
            return;
        }

        ((givenSkill as Player.MeleeAttackState).maxComboCount) += (givenStatus ? 1 : -1);
        (givenSkill as Player.MeleeAttackState).repeatFinalHit = givenStatus;
    }
}
