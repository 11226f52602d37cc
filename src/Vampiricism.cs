/// <summary>
/// Cursed item that reduces max health with a -0.4 multiplicative mod and heals 3 per kill through
/// ModWithKills. Enabled alongside HealOnCrit, it merges with it into VampireSet.
/// </summary>
public class Vampiricism : ModWithKills
{
    public static string staticID = "Vampiricism";
    private NumVarStatMod healthMod;

    public Vampiricism()
    {
        ID = staticID;
        category = Item.Category.Defense;
        isCursed = true;
        parentCombineID = VampireSet.staticID;
        healthMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
    }

    public override void SetModStatus(bool givenStatus)
    {
        // When enabled with HealOnCrit held, both are swapped for VampireSet and the method
        // returns, so base.SetModStatus is not called.
        if (givenStatus && SetParentAsPlayer() && parentPlayer.inventory.ContainsItem(HealOnCrit.staticID))
        {
            parentPlayer.inventory.AddItem(VampireSet.staticID, false, true);
            parentPlayer.inventory.RemoveItem(HealOnCrit.staticID, true, false);
            parentPlayer.inventory.RemoveItem(staticID, true, false);
            return;
        }
        base.SetModStatus(givenStatus);
    }

    public override void SetExtraMods(bool givenStatus)
    {
        parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        parentPlayer.health.RestoreHealth(3, true, true, false, true);
    }
}
