/*
 * Replaces a player's skill with a random one of the same kind after it has been used enough
 * times, and discounts non-platinum skill store prices by a -0.75 multiplicative mod. Activation
 * subscribes to store spawns and to each active player's skill exits. HandleSkillUse counts uses
 * per player and per skill ID, then swaps the slot, moves the signature and empowered flags to the
 * new skill, and resets the count.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.ListExtensions;

public class RandomSkillAfterUse : Item
{
    public static string staticID = "RandomSkillAfterUse";

    /// <summary>
    /// Uses before a swap. Basics need 15 and dashes 12; every other skill needs 5.
    /// </summary>
    private const int maxSkillUse = 5;
    private const int maxDashSkillUse = 12;
    private const int maxBasicSkillUse = 15;
    private string newSkillID = string.Empty;
    private string oldSkillID = string.Empty;
    private bool isEmpowered;
    private bool isSig;
    private int skillSlot;
    private int curPlayerID;
    private Player curPlayer;
    /// <summary>
    /// Maps player ID to a map of skill ID to use count. Activation creates an entry for each
    /// active player.
    /// </summary>
    public Dictionary<int, Dictionary<string, int>> playerSkillUseDict = new Dictionary<int, Dictionary<string, int>>();
    private Dictionary<string, int> curSkillUseDict;
    private NumVarStatMod discountMod;

    public RandomSkillAfterUse()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
        hubOnly = true;

        discountMod = new NumVarStatMod(ID, -0.75f, 10, VarStatModType.Multiplicative, false);
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        ApplyCostMods(givenStatus);

        // Removing the handler first means repeated activations never subscribe it twice.
        SkillStoreItem.spawnEventHandlers -= OnItemSpawn;

        if (givenStatus == true)
            SkillStoreItem.spawnEventHandlers += OnItemSpawn;

        foreach (Player player in GameController.activePlayers)
        {
            player.skillExitEventHandlers -= HandleSkillUse;

            if (givenStatus == true)
            {
                player.skillExitEventHandlers += HandleSkillUse;

				if (playerSkillUseDict.ContainsKey(player.playerID) == false)
                    playerSkillUseDict[player.playerID] = new Dictionary<string, int>();
            }
        }
    }

    private void OnItemSpawn(SkillStoreItem givenItem)
    {
        ApplyDiscountToItem(givenItem, true);
    }

    private void ApplyCostMods(bool givenStatus)
    {
        for (int i = 0; i < SkillStoreItem.currentSkills.Count; i++)
            ApplyDiscountToItem(SkillStoreItem.currentSkills[i], givenStatus);
    }

    private void ApplyDiscountToItem(StoreItem givenItem, bool givenStatus)
    {
        // Items priced in platinum are left alone.
        if (givenItem == null || givenItem.usePlatinumCost == true)
            return;

        givenItem.costStat.Modify(discountMod, givenStatus);
		givenItem.UpdatePrice();
    }

    private void HandleSkillUse(Player.SkillState givenSkill)
    {
        if (givenSkill == null)
            return;

        oldSkillID = givenSkill.skillID;
        curPlayer = givenSkill.parent;

        curPlayerID = curPlayer.playerID;

        // A skill that moves straight into itself again does not count as a new use.
        if (curPlayer.fsm.nextStateName == oldSkillID)
            return;

        curSkillUseDict = playerSkillUseDict[curPlayerID];

        if (playerSkillUseDict.ContainsKey(curPlayerID) == false)
            playerSkillUseDict[curPlayerID] = new Dictionary<string, int>();

        if (curSkillUseDict.ContainsKey(oldSkillID) == false)
            curSkillUseDict[oldSkillID] = 0;

        curSkillUseDict[oldSkillID]++;

        // Returns while under the limit for the skill's kind. A basic skill at count 14 returns on
        // the first clause; at 15 all clauses fail and the swap goes ahead, unless the slot number
        // is negative.
        if ((givenSkill.isBasic == true && curSkillUseDict[oldSkillID] < maxBasicSkillUse)
            || (givenSkill.isDash == true && curSkillUseDict[oldSkillID] < maxDashSkillUse)
            || curSkillUseDict[oldSkillID] < maxSkillUse || givenSkill.skillSlot < 0)
            return;

        curPlayer.UpdateRandSkillsDict();

        skillSlot = givenSkill.skillSlot;
        isEmpowered = givenSkill.IsEmpowered;
        isSig = givenSkill.isSignature;

        if (givenSkill.isBasic == true)
        {
            // Basic and dash replacements are picked without excluding skills the player already
            // has.
            if (curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Basic].Count == 0)
                return;

            newSkillID = curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Basic].GetRandomValue();
        }
        else if (givenSkill.isDash == true)
        {
            if (curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Dash].Count == 0)
                return;

            newSkillID = curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Dash].GetRandomValue();
        }
        else if (isSig == true)
        {
            // Skills already equipped are removed from the pool first, so a signature or optional
            // swap never duplicates an equipped skill.
            for (int i = 0; i < curPlayer.assignedSkills.Length; i++)
            {
                if (curPlayer.assignedSkills[i] == null)
                    continue;

                curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Signature].Remove(curPlayer.assignedSkills[i].skillID);
            }

            if (curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Signature].Count == 0)
                return;

            newSkillID = curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Signature].GetRandomValue();
        }
        else
        {
            for (int i = 0; i < curPlayer.assignedSkills.Length; i++)
            {
                if (curPlayer.assignedSkills[i] == null)
                    continue;

                curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Optional].Remove(curPlayer.assignedSkills[i].skillID);
            }

            if (curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Optional].Count == 0)
                return;

            newSkillID = curPlayer.randSkillsDict[SpellBookUI.SkillEquipType.Optional].GetRandomValue();
        }

        curPlayer.AssignSkillSlot(skillSlot, newSkillID, false, false);
		curPlayer.newItemNoticeUI.Display(TextManager.GetSkillName(newSkillID), IconManager.GetSkillIcon(newSkillID), CooldownUI.GetKeySpriteFromSkillSlot(skillSlot, curPlayer.inputDevice),
			true, isSig, isEmpowered);

        // The old skill loses its empowered and signature state, so it does not keep them while
        // unequipped.
        curPlayer.skillsDict[oldSkillID].SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
		curPlayer.skillsDict[oldSkillID].isSignature = false;

        if (isSig == true)
            curPlayer.skillsDict[newSkillID].isSignature = true;

        if (isEmpowered == true)
			curPlayer.skillsDict[newSkillID].SetEmpowered(true, EmpowerStatMods.DefaultEmpowerMod);

		// Only the old skill's count is reset. The new skill starts from whatever count it already
		// has.
		curSkillUseDict[oldSkillID] = 0;
        curPlayer.lowerHUD.cooldownUI.RefreshEntries();
    }
}
