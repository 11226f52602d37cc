/// <summary>
/// Turns on the player's overdrive multi flag and adds 0.25 to the overdrive raffle stat while
/// active; ExtraInfo shows the raffle value as a percentage with no sign.
/// </summary>
public class WaveDamageUp : Item
{
    public static string staticID = "WaveDamageUp";
    private NumVarStatMod odRaffleMod;
    private BoolVarStatMod odMultiMod;

    public WaveDamageUp()
    {
        ID = staticID;
        category = Item.Category.Offense;
        this.odMultiMod = new BoolVarStatMod(ID, true, 10);
        this.odRaffleMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Additive);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(this.odRaffleMod, "");
        }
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
        // Both stats belong to the player, so without one nothing changes in either direction.
        if (!SetParentAsPlayer())
        {
            return;
        }
        this.parentPlayer.overdriveMultiStat.Modify(this.odMultiMod, givenStatus);
        this.parentPlayer.overdriveRaffleStat.Modify(this.odRaffleMod, givenStatus);
    }
}
