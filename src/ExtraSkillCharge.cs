/// <summary>
/// Raises the maximum charges of the owning player's charge skills by a multiplicative modifier of
/// 0.2 while the item is held. Player.ModifySkills applies AppliedResult to each skill that matches
/// AppliedCondition. After changing the stat, the result zeroes the current charge count and
/// restarts the cooldown timer, so charges rebuild under the new maximum. The virtual members let
/// subclasses change the filter or the effect.
/// </summary>
public class ExtraSkillCharge : Item
{
    public static string staticID = "ExtraSkillCharge";
    protected NumVarStatMod chargeMod;

    public ExtraSkillCharge()
    {
        ID = staticID;
        category = Item.Category.Misc;
        chargeMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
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
        if(SetParentAsPlayer())
        {
            Player.ModifySkills(parentPlayer, AppliedCondition, AppliedResult, givenStatus);
        }
    }

    public virtual bool AppliedCondition(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isChargeSkill;
    }

    public virtual void AppliedResult(Player.SkillState givenSkill, bool givenStatus)
    {
        if(givenSkill == null)
        {
            return;
        }

        givenSkill.cooldownRef.maxChargeStat.Modify(chargeMod, givenStatus);
        givenSkill.cooldownRef.chargeCount = 0;
        givenSkill.StartCooldownTimer(-1, false);
    }
}
