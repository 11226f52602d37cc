/*
 * Four defense items that raise the holder's health stat through an additive NumVarStatMod built
 * with the item's ID. Activate and Deactivate each go through a private SetModStatus that adds or
 * removes the mod. The scaling variants also attach handlers to inventory or skill events, so the
 * mod value is recounted whenever the thing it depends on changes. HealthUp gives a flat bonus,
 * while the others multiply a per-unit increment by a count of defense items, empowered skills or
 * movement skills. Each handler is detached before it is attached, so one item instance never
 * holds two subscriptions to the same event.
 */
using UnityEngine;

public class HealthUp : Item
{
    public static string staticID = "HealthUp";
    NumVarStatMod healthMod;
    
    public HealthUp()
    {
        ID = staticID;
        category = Category.Defense;
        // Fixed additive bonus of 50 health. ExtraInfo truncates the value to an int for display,
        // so it shows "+ 50".
        healthMod = new NumVarStatMod(ID, 50f, VarStatModType.Additive);
    }

    protected override string ExtraInfo
    {
        get
        {
            return "+ " + (int)healthMod.modValue;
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

    void SetModStatus(bool givenStatus)
    {
        // Needs both a parent entity and a health component. Without either, activation and
        // deactivation do nothing.
        if (parentEntity != null && parentEntity.health != null)
        {
            parentEntity.health.healthStat.Modify(healthMod, givenStatus);
        }
    }
}

public class HealthUpWithDefRelics : Item
{
    public static string staticID = "HealthUpWithDefRelics";
    NumVarStatMod hpMod;
    // increase per item
    int hpInc = 10;
    int defCount;

    public HealthUpWithDefRelics()
    {
        ID = staticID;
        category = Category.Defense;
        // The mod starts at zero. ApplyMod sets its real value from the count before the mod is
        // first applied.
        hpMod = new NumVarStatMod(ID, 0, VarStatModType.Additive);
    }

    protected override string ExtraInfo
    {
        get
        {
            return "+ " + (int)hpMod.modValue;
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

    void SetModStatus(bool givenStatus)
    {
        if (parentEntity == null)
        {
            return;
        }

        // The mod is applied or removed first. The inventory handler is then always detached and
        // reattached only on activation, so activating twice never stacks two handlers.
        ApplyMod(givenStatus);
        parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
        if (givenStatus)
        {
            parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
        }
    }

    /// <summary>
    /// Runs on any inventory change. Both arguments are ignored and a full recount is done instead.
    /// </summary>
    void OnInventoryChange(Item givenItem, bool givenStatus)
    {
        if (parentEntity != null)
        {
            ApplyMod(true);
        }
    }

    void ApplyMod(bool givenStatus)
    {
        if (givenStatus)
        {
            // The count is rebuilt from zero each time. A group item contributes the defense items
            // inside it rather than itself. For example, two loose defense items plus a group
            // holding one more gives defCount 3 and modValue 30.
            defCount = 0;
            foreach (var item in parentEntity.inventory.itemDict.Values)
            {
                if (item == null) continue;
                if (item is GroupItem)
                {
                    foreach (var groudItem in (item as GroupItem).itemInven.itemDict.Values)
                    {
                        if (IsDefenseItem(groudItem))
                        {
                            defCount++;
                        }
                    }
                }
                else if (IsDefenseItem(item))
                {
                    defCount++;
                }
            }
            hpMod.modValue = hpInc * defCount;
        }
        // On removal the last computed value is passed as it is, without a recount.
        parentEntity.health.healthStat.Modify(hpMod, givenStatus);
    }

    bool IsDefenseItem(Item givenItem)
    {
        return givenItem != null && givenItem.category == Category.Defense;
    }
}

public class HealthUpWithEmpowered : Item
{
    public static string staticID = "HealthUpWithEmpowered";
    NumVarStatMod hpMod;
    int empCount;
    // increase per item
    int hpInc = 10;

    public HealthUpWithEmpowered()
    {
        ID = staticID;
        category = Category.Defense;
        // Starts at hpInc, which is 10, until CalculateModValue first sets the real count.
        hpMod = new NumVarStatMod(ID, hpInc, VarStatModType.Additive);
    }

    protected override string ExtraInfo
    {
        get
        {
            return "+ " + (int)hpMod.modValue;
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

    void SetModStatus(bool givenStatus)
    {
        // Only a player parent works here, because the count reads the player's assigned skills
        // and stock skill.
        if (!SetParentAsPlayer())
        {
            return;
        }

        parentPlayer.skillPickUpEventHandlers -= OnSkillPickup;
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;
        if (givenStatus)
        {
            parentPlayer.skillPickUpEventHandlers += OnSkillPickup;
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
            // The recount runs before ApplyMod, so the value applied reflects the skills currently
            // held.
            CalculateModValue();
        }
        ApplyMod(givenStatus);
    }

    void OnSkillPickup(Player.SkillState gs)
    {
        CalculateModValue();
    }

    /// <summary>
    /// The default parameters let this method match the slot-assignment event. Both arguments are
    /// ignored.
    /// </summary>
    void OnSkillAssign(Player.SkillState ns = null, int ssn = 0)
    {
        CalculateModValue();
    }

    void CalculateModValue()
    {
        if (parentPlayer == null)
        {
            return;
        }
        empCount = 0;
        // Null slots are skipped, and the stock skill counts too. For example, two empowered
        // assigned skills plus an empowered stock skill gives empCount 3 and modValue 30.
        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            if (parentPlayer.assignedSkills[i] != null && parentPlayer.assignedSkills[i].IsEmpowered)
            {
                empCount++;
            }
        }
        if (parentPlayer.stockSkill != null && parentPlayer.stockSkill.IsEmpowered)
        {
            empCount++;
        }
        hpMod.modValue = hpInc * empCount;
        // Pushes the new value to the health stat right away, so recounts triggered by events take
        // effect without going through ApplyMod.
        parentPlayer.health.healthStat.Modify(hpMod, true);
    }

    void ApplyMod(bool givenStatus)
    {
        if (parentPlayer != null)
        {
            parentPlayer.health.healthStat.Modify(hpMod, givenStatus);
        }
    }
}

public class HealthUpWithMoveArcana : Item
{
    public static string staticID = "HealthUpWithMoveArcana";
    /// <summary>
    /// Static, so every instance shares this 15 health per movement skill.
    /// </summary>
    static int healthInc = 15;
    NumVarStatMod healthMod;

    public HealthUpWithMoveArcana()
    {
        ID = staticID;
        category = Category.Defense;
        healthMod = new NumVarStatMod(ID, 0, VarStatModType.Additive);
    }

    protected override string ExtraInfo
    {
        get
        {
            return "+ " + (int)healthMod.modValue;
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

    void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // On activation the count is taken first and the handler is attached afterwards. On
        // deactivation the handler is detached and the mod is removed.
        parentPlayer.assignSkillSlotEventHandlers -= CalculateAndApplyMods;
        if (givenStatus)
        {
            CalculateAndApplyMods();
            parentPlayer.assignSkillSlotEventHandlers += CalculateAndApplyMods;
        }
        else
        {
            ApplyMods(false);
        }
    }

    /// <summary>
    /// Its signature matches the slot-assignment event so it can be subscribed directly; the
    /// arguments are unused. For example, two movement skills assigned gives 15 * 2 = 30 health.
    /// </summary>
    void CalculateAndApplyMods(Player.SkillState givenSkill = null, int givenSlot = 0)
    {
        if (parentPlayer == null)
        {
            return;
        }
        int count = 0;
        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            if (parentPlayer.assignedSkills[i] != null && parentPlayer.assignedSkills[i].isMovementSkill)
            {
                count++;
            }
        }
        healthMod.modValue = healthInc * count;
        ApplyMods(true);
    }

    void ApplyMods(bool givenStatus)
    {
        if (parentPlayer != null)
        {
            parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
        }
    }
}
