/// <summary>
/// Item that increases the stun duration of spells.
/// </summary>
public class StunDurationUp : Item
{
    public static string staticID = "StunDurationUp";
    private NumVarStatMod stunMod;

    public StunDurationUp()
    {
        ID = staticID;
        // A single instance with value 0.25, so Deactivate removes exactly the modifier that
        // Activate added.
        stunMod = new NumVarStatMod(ID, 0.25f);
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
        // givenStatus selects apply or remove on the stun-duration stat for the item's skill
        // category, filtered by IgnoreStatusConditional.
        StatManager.ModifyAllStatData(stunMod, parentSkillCategory, StatData.stunDurStr, IgnoreStatusConditional, givenStatus);
    }
}
