/// <summary>
/// Keeps a hook in step with the player's signature skill: while active it listens for skill-slot
/// assignments and moves its mods to whichever signature skill it sees, tracking it in currentSig.
/// </summary>
public class SignatureModItem : Item
{
    protected Player.SkillState currentSig;

    public SignatureModItem()
    {
    }

    public override void Activate()
    {
        SetItemStatus(true);
    }

    public override void Deactivate()
    {
        SetItemStatus(false);
    }

    public virtual void SetItemStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // Unsubscribing first keeps a repeated activation from registering the handler twice.
        parentPlayer.assignSkillSlotEventHandlers -= new Player.AssignSkillSlotEventHandler(OnSkillAssign);
        if (givenStatus)
        {
            parentPlayer.assignSkillSlotEventHandlers += new Player.AssignSkillSlotEventHandler(OnSkillAssign);
            ApplyMods(parentPlayer.GetSignatureSkill());
            return;
        }
        SetModStatus(false);
        currentSig = null;
    }

    private void OnSkillAssign(Player.SkillState givenSkill, int givenSlot)
    {
        ApplyMods(givenSkill);
    }

    private void ApplyMods(Player.SkillState givenSkill)
    {
        if (givenSkill == null || !givenSkill.isSignature)
        {
            return;
        }
        // A matching skill ID means the mods are already in place; a different one has its old
        // mods removed before switching.
        if (this.currentSig != null)
        {
            if (this.currentSig.skillID == givenSkill.skillID)
            {
                return;
            }
            SetModStatus(false);
        }
        currentSig = givenSkill;
        SetModStatus(true);
    }

    /// <summary>
    /// Empty hook; subclasses apply or remove their effect on currentSig here.
    /// </summary>
    public virtual void SetModStatus(bool givenStatus)
    {
    }
}
