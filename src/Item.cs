/*
 * Defines the abstract base for all items: the ownership links, the flags read by Inventory and
 * loot code, and the hooks for activation and the item bar. Subclasses override Activate,
 * Deactivate and ExtraInfo. The static helpers look up prototypes in LootManager.completeItemDict
 * and record unlocks through GameDataManager. The skill and stat predicates are small filters that
 * subclasses pass as conditions.
 */
using UnityEngine;

public abstract class Item
{
    public enum Category
    {
        Offense,

        Defense,

        Misc
    }

    /// <summary>
    /// Filled in by SetParentAsPlayer as a side effect; Inventory clears it on removal.
    /// </summary>
    public Player parentPlayer;

    public Entity parentEntity;

    public string ID = "UnnamedItem";

    /// <summary>
    /// Copied from the parent entity by SetParentSkillCategory when the item is added, and reset to
    /// empty on removal.
    /// </summary>
    public string parentSkillCategory = string.Empty;

    public string parentCombineID = string.Empty;

    public string parentGroupID = string.Empty;

    public bool isCursed;

    public bool hubOnly;

    public bool notForSale;

    public bool combineOnly;

    public bool isGroupItem;

    public bool destroyOnDrop;

    public Category category = Category.Misc;

    public bool useSimpleInfo;

    protected virtual string ExtraInfo
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual string FormattedExtraInfo
    {
        get
        {
            // An empty ExtraInfo yields an empty string. Otherwise the text starts on a new line,
            // in rich-text colour tags, and is wrapped in parentheses unless useSimpleInfo is set.
            return (ExtraInfo == string.Empty) ? string.Empty : (useSimpleInfo ? ("\n<color=#00dddd>" + ExtraInfo + "</color>") : ("\n<color=#009999>( </color><color=#00dddd>" + ExtraInfo + "</color><color=#009999> )</color>"));
        }
    }

    protected string PercentToStr(float givenValue, string prefix = "")
    {
        return Globals.PercentToStr(givenValue, prefix);
    }

    protected string PercentToStr(NumVarStatMod givenMod, string prefix = "")
    {
        return Globals.PercentToStr(givenMod, prefix);
    }

    public virtual void Activate()
    {
    }

    public virtual void Deactivate()
    {
    }

    /// <summary>
    /// Adds the group item givenID, with no capacity limit, when the holding player lacks it, the
    /// group lists this item, and the player also holds another member of that group. It returns
    /// whether the add was attempted.
    /// </summary>
    public bool GroupItemCreated(string givenID)
    {
        if (SetParentAsPlayer() && !parentPlayer.inventory.ContainsItem(givenID) && GroupItemManager.groupsDict.ContainsKey(givenID) && GroupItemManager.groupsDict[givenID].Contains(ID))
        {
            foreach (string text in GroupItemManager.groupsDict[givenID])
            {
                if (text != ID && parentPlayer.inventory.ContainsItem(text))
                {
                    parentPlayer.inventory.AddItem(givenID, false, true);
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsCursedItem(string itemID)
    {
        return LootManager.completeItemDict.ContainsKey(itemID) && LootManager.completeItemDict[itemID].isCursed;
    }

    public void SetParentSkillCategory()
    {
        if (parentEntity != null)
        {
            parentSkillCategory = parentEntity.skillCategory;
        }
    }

    public virtual bool SetParentAsPlayer()
    {
        return (parentPlayer = (parentEntity as Player)) != null;
    }

    public virtual void UpdateItemBar(ItemStatusBar.ItemState givenState)
    {
        if (SetParentAsPlayer())
        {
            ItemStatusBar.UpdateItem(parentPlayer.playerID, ID, givenState);
        }
    }

    public virtual void RemoveFromItemBar()
    {
        if (SetParentAsPlayer())
        {
            ItemStatusBar.RemoveItem(parentPlayer.playerID, ID);
        }
    }

    /// <summary>
    /// Builds a fresh instance of the prototype's runtime type through its parameterless
    /// constructor. An ID missing from completeItemDict throws KeyNotFoundException, which is why
    /// the string AddItem overload checks the key first.
    /// </summary>
    public static Item CreateItem(string givenID)
    {
        return (Item)System.Activator.CreateInstance(LootManager.completeItemDict[givenID].GetType());
    }

    /// <summary>
    /// With setUnlocked set, the first unlock records the entry, saves and triggers both relic
    /// achievements, and any later call just returns true.
    /// </summary>
    public static bool IsUnlocked(string givenID, bool setUnlocked = false)
    {
        if (setUnlocked)
        {
            if (!GameDataManager.gameData.CheckItemDataEntry(givenID))
            {
                GameDataManager.gameData.UpdateItemDataEntry(givenID, true);
                GameDataManager.Save(true, false);
                AchievementManager.UnlockAchievement(Achievement.UnlockHalfRelics, false);
                AchievementManager.UnlockAchievement(Achievement.UnlockAllRelics, false);
            }
            return true;
        }
        return GameDataManager.gameData.CheckItemDataEntry(givenID);
    }

    /// <summary>
    /// The predicates below return true for stat entries that the item should act on, so status
    /// entries are excluded, and the later ones also exclude IDs containing "Basic" or "Dash".
    /// </summary>
    public bool IgnoreStatusConditional(StatData givenStatData)
    {
        return !givenStatData.GetValue<bool>(StatData.isStatStr, -1);
    }

    public bool BasicAndStatusConditional(StatData givenStatData)
    {
        return !givenStatData.GetValue<string>(StatData.idStr, -1).Contains("Basic") && !givenStatData.GetValue<bool>(StatData.isStatStr, -1);
    }

    public bool IgnoreBasicDashAndStatusCond(StatData givenStatData)
    {
        return this.BasicAndStatusConditional(givenStatData) && !givenStatData.GetValue<string>(StatData.idStr, -1).Contains("Dash");
    }

    public static bool IsEmpowered(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.IsEmpowered;
    }

    public static bool IsNotEmpowered(Player.SkillState givenSkill)
    {
        return givenSkill != null && !givenSkill.IsEmpowered;
    }

    public static bool IsBasicSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isBasic && givenSkill is Player.MeleeAttackState;
    }

    public static bool IsDashSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isDash;
    }

    public bool IsMovementSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isMovementSkill;
    }

    public bool IsJumpSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isJumpSkill;
    }

    public static bool IsMeleeSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isMeleeSkill;
    }

    public static bool IsProjectileSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isProjectileSkill;
    }

    public static bool IsSummonSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isSummonSkill;
    }

    /// <summary>
    /// Unlike its neighbours this needs no null test, since an "is" check on null is false.
    /// </summary>
    public bool IsNegBasicSkill(Player.SkillState givenSkill)
    {
        return givenSkill is Player.NegMeleeState;
    }

    public static bool IsMinionSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill is Player.UseBaseMinion;
    }
}
