/// <summary>
/// Item that increases a player's armor stat based on the number of summon skills they have assigned.
/// </summary>
public class SummonArmorItem : Item
{
    private Player.SkillState currentSS;
    private NumVarStatMod armorMod;
    private int summonSkillCount;
    /// <summary>
    /// The armor added for each summon skill counted.
    /// </summary>
    private float armorPerSkill = 0.04f;

    public static string staticID = "SummonArmorItem";

    public SummonArmorItem()
    {
        ID = staticID;
        category = Category.Misc;
        // Starts at 0. SetModStatus recomputes the value from the current skill loadout.
        armorMod = new NumVarStatMod(ID, 0f, statReason: VarStatModType.Additive);
    }

    protected override string ExtraInfo => PercentToStr(armorMod, "+");

    public override void Activate()
    {
        SetEventHandlers(true);
    }
    public override void Deactivate()
    {
        SetEventHandlers(false);
    }
    /// <summary>
    /// Unsubscribes both handlers first, then subscribes again only when enabling, so repeated
    /// activation never doubles them.
    /// </summary>
    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        SetModStatus(givenStatus);

        parentPlayer.skillPickUpEventHandlers -= OnSkillPickUp;
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;

        if (givenStatus)
        {
            parentPlayer.skillPickUpEventHandlers += OnSkillPickUp;
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
        }
    }

    /// <summary>
    /// Both skill handlers recount the summon skills whenever the loadout changes.
    /// </summary>
    private void OnSkillPickUp(Player.SkillState newSkill)
    {
        SetModStatus(true);
    }

    private void OnSkillAssign(Player.SkillState newSkill, int skillSlotNum)
    {
        SetModStatus(true);
    }

    private void SetModStatus(bool givenStatus)
    {
        if (parentPlayer == null)
            return;

        // Counts summon skills across the assigned slots plus the stock skill. For example, two
        // summon skills assigned and a summon stock skill give 3 × 0.04 = 0.12.
        if (givenStatus)
        {
            summonSkillCount = 0;
            for (int i = parentPlayer.assignedSkills.Length - 1; i >= 0; i--)
            {
                if (IsSummonSkill(parentPlayer.assignedSkills[i]))
                    summonSkillCount++;
            }
            if (IsSummonSkill(parentPlayer.stockSkill))
                summonSkillCount++;

            armorMod.modValue = summonSkillCount * armorPerSkill;
            parentPlayer.health.armorStat.Modify(armorMod);
        }
        else
        {
            // Removes the same mod instance, so whatever value was last applied is taken back.
            parentPlayer.health.armorStat.Modify(armorMod, false);
        }
    }
}
