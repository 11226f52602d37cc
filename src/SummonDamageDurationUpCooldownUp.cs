/// <summary>
/// Item that increases the damage and duration of summon skills while increasing their cooldown.
/// </summary>
public class SummonDamageDurationUpCooldownUp : Item
{
    public static string staticID = "SummonDamageDurationUpCooldownUp";
    private NumVarStatMod damageMod;
    private NumVarStatMod durationMod;
    private NumVarStatMod cdMod;

    public SummonDamageDurationUpCooldownUp()
    {
        ID = staticID;
        category = Category.Misc;
        // Marked cursed because the cooldown increase comes with the damage and duration bonuses.
        isCursed = true;
        // Values: damage +0.2, duration +0.5, cooldown +0.5.
        damageMod = new NumVarStatMod(ID, 0.2f);
        durationMod = new NumVarStatMod(ID, 0.5f);
        cdMod = new NumVarStatMod(ID, 0.5f);
    }

    /// <summary>
    /// Shows the three values in the order damage, duration, cooldown, separated by " | ".
    /// </summary>
    protected override string ExtraInfo => PercentToStr(damageMod, "+") + " | " + PercentToStr(durationMod, "+") + " | " + PercentToStr(cdMod, "+");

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
        if (!SetParentAsPlayer())
            return;

        // Each of the three calls uses the same summon filter and status, so activation and
        // deactivation stay symmetric across all three stats.
        Player.ModifySkills(damageMod, parentPlayer, StatData.damageStr, IsSummonSkill, givenStatus);
        Player.ModifySkills(durationMod, parentPlayer, StatData.durStr, IsSummonSkill, givenStatus);
        Player.ModifySkills(cdMod, parentPlayer, StatData.cdStr, IsSummonSkill, givenStatus);
    }
}
