/*
 * Enhances a player's equipped outfit once, paid for with a "TokenTailor" item or with gold plus
 * health. The dialog index drives a small state machine in HandleConditionalInteraction.
 * Per-player static flags in playerBuffed block a second enhancement and are cleared when that
 * player is destroyed or equips an outfit. UpgradePlayerOutfit either adds a multiplicative mod to
 * leveling outfits or rebuilds the outfit with scaled modifiers.
 */
using UnityEngine;

public class TailorNpc : Npc
{
    private static GameObject sparklePrefab;
    private Outfit currentOutfit;
    private OutfitModStat currentMod;
    private int currentHealth;

    /// <summary>
    /// Static and indexed by playerID, so the flag is shared by every tailor instance.
    /// </summary>
    private static bool[] playerBuffed = new bool[GameController.maxPlayerCount];

    private static int goldCost = 100;
    private static int healthCost = 100;
    private static float upgradeValue = 1.5f;

    public static GameObject SparklePrefab
    {
        get
        {
            return sparklePrefab ?? (sparklePrefab = ChaosBundle.Get("Assets/Prefabs/Effects/OutfitSparkle.prefab"));
        }
    }

    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 3f;

        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.TailorRoom, transform.position, transform);

        // Removing before adding keeps these static handlers subscribed once, however many times
        // Start runs.
        Player.playerDestroyEventHandlers -= PlayerDestroyEvent;
        Player.playerDestroyEventHandlers += PlayerDestroyEvent;

        Player.outfitEquipEventHandlers -= PlayerOutfitEquipEvent;
        Player.outfitEquipEventHandlers += PlayerOutfitEquipEvent;
    }


    public static void PlayerDestroyEvent(Player player)
    {
        playerBuffed[player.playerID] = false;
    }

    /// <summary>
    /// Equipping an outfit clears the flag, so a newly equipped outfit can be enhanced again.
    /// </summary>
    public static void PlayerOutfitEquipEvent(Player player, string outfitID)
    {
        playerBuffed[player.playerID] = false;
    }


    public override bool HandleConditionalInteraction()
    {
        switch (CurrentDialogIndex)
        {
            // initial response
            case 0:
                // Already-buffed players jump to index 4 and players not allowed to enhance jump
                // to 6.
                if (playerBuffed[player.playerID])
                {
                    CurrentDialogIndex = 4;
                }
                else if (!player.outfitEnhanceAllowStat.CurrentValue)
                {
                    CurrentDialogIndex = 6;
                }
                break;
            // check inventory
            case 1:
                if (!player.inventory.ContainsItem("TokenTailor"))
                {
                    CurrentDialogIndex = 2;
                }
                break;
            // token check
            case 2:
                // The token path enhances immediately; HandleUpgradeOutfit sets the flag, so the
                // later index 4 call only re-routes.
                if (player.inventory.ContainsItem("TokenTailor"))
                {
                    HandleUpgradeOutfit(true);
                    CurrentDialogIndex = 4;
                }
                else
                {
                    CurrentDialogIndex = 3;
                }
                break;
            // gold check
            case 3:
                // Below 100 gold the dialog moves to index 5, which leaves.
                if (Player.goldWallet.balance < goldCost)
                {
                    CurrentDialogIndex = 5;
                }
                break;

            // successful upgrade
            case 4:
                // The gold path: without a token this charges gold and health. A player already
                // buffed is not charged again.
                HandleUpgradeOutfit();
                break;

            // leaving
            case 5:
                playerLeavingDialog = true;
                // Both leaving cases return true; every other case returns false.
                return true;

            // enhancement not allowed
            case 6:
                playerLeavingDialog = true;
                return true;
        }
        return false;
    }

    private void HandleUpgradeOutfit(bool useToken = false)
    {
        if (playerBuffed[player.playerID])
        {
            CurrentDialogIndex = 4;
        }
        else
        {
            playerBuffed[player.playerID] = true;
            // Example: 250 health becomes 150 when paying with gold and stays 250 with a token.
            currentHealth = player.health.CurrentHealthValue + (useToken ? 0 : -healthCost);
            PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(15, player.transform.position + Vector3.up * 0.25f);

            SoundManager.PlayAudio("MenuBuy");
            SoundManager.PlayAudio("Tailor0");
            UpgradePlayerOutfit();
            if (useToken)
            {
                player.inventory.RemoveItem("TokenTailor");
            }
            else
            {
                Player.goldWallet.Withdraw(goldCost);
            }
            // Clamped so payment cannot drop health below 1; for example, 60 minus 100 gives -40,
            // which becomes 1.
            player.health.CurrentHealthValue = Mathf.Max(1, currentHealth);
            RunData.miscTailorRoomFound = true;
        }
    }

    private void UpgradePlayerOutfit()
    {
        // Returns without changing the outfit when no available outfit matches the ID.
        if (Outfit.GetAvailableOutfit(player.outfitID) == null)
        {
            return;
        }
        if (player.equippedOutfit.useLeveling)
        {
            // Leveling outfits get a multiplicative mod of 0.5 (1.5 − 1) instead of having their
            // modifiers rebuilt.
            player.equippedOutfit.levelModStat.AddMod(new NumVarStatMod("TailorNPC", upgradeValue - 1f, 10, VarStatModType.Multiplicative, false));
            RunData.prdDict[player.playerID].outFitEnhanced = true;
            player.outfitEnhanced = true;
            Globals.ChaosInst<Transform>(SparklePrefab, player.attackOriginTrans, player.attackOriginTrans.position);
            return;
        }
        // Builds a new Outfit from the available one, then unequips the available one before the
        // modifiers are changed.
        currentOutfit = new Outfit(Outfit.GetAvailableOutfit(player.outfitID));
        Outfit.GetAvailableOutfit(player.outfitID).SetEquipStatus(player, false);
        // Hope and Patience with at most one mod are replaced by preset enhanced outfits instead
        // of being scaled.
        if (currentOutfit.outfitID == "Hope" && currentOutfit.modList.Count <= 1)
        {
            currentOutfit = Outfit.enhancedHope;
        }
        else if (currentOutfit.outfitID == "Patience" && currentOutfit.modList.Count <= 1)
        {
            currentOutfit = Outfit.enhancedPatience;
        }
        else
        {
            foreach (OutfitModStat modStat in currentOutfit.modList)
            {
                currentMod = modStat;
                if (currentMod == null)
                {
                    continue;
                }
                // Health mods scale only when positive: an add of 20 becomes 30, while -10 stays
                // -10.
                if (currentMod.modType == OutfitModStat.OutfitModType.Health)
                {
                    if (currentMod.addModifier.modValue > 0)
                    {
                        currentMod.addModifier.modValue *= upgradeValue;
                    }
                    if (currentMod.multiModifier.modValue > 0)
                    {
                        currentMod.multiModifier.modValue *= upgradeValue;
                    }
                }
                else
                {
                    // Other types scale all three modifiers unconditionally, so -10 becomes -15.
                    currentMod.addModifier.modValue *= upgradeValue;
                    currentMod.multiModifier.modValue *= upgradeValue;
                    currentMod.overrideModifier.modValue *= upgradeValue;
                }
            }
        }
        currentOutfit.SetEquipStatus(player, true);
        player.equippedOutfit = currentOutfit;
        player.outfitEnhanced = true;
        // The run record is flagged only when an entry exists for this player and is not null.
        if (RunData.prdDict.ContainsKey(player.playerID) && RunData.prdDict[player.playerID] != null)
            RunData.prdDict[player.playerID].outFitEnhanced = true;
        Globals.ChaosInst<Transform>(SparklePrefab, player.attackOriginTrans, player.attackOriginTrans.position);
    }
}
