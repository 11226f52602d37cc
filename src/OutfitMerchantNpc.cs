/*
 * Runs a merchant that, once the "Ward" NPC status is set, lays out locked outfits for sale at
 * fixed offsets from a child spawn point, and through its hub dialog sells the Savile outfit for
 * platinum. Start loads the stock and hooks two static Player events. A purchase sets a per-player
 * flag in a static array shared by every merchant instance. The equip and destroy handlers clear
 * that flag, and the equip handler also unequips Savile from a flagged player.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos;

public class OutfitMerchantNpc : Npc
{
  private bool wardrobeUnlocked;
  public bool noOutfitsAvailable;
  /// <summary>
  /// LoadOutfitItems indexes spawnPositions by slot up to this count, so it must not exceed that
  /// array's length of 3.
  /// </summary>
  public int outfitsOnSaleCount = 3;

  public int availableOutfitCount;

  private List<string> lockedOutfitIDList;

  /// <summary>
  /// Stays zero when no child named OutfitSpawnLocation exists, so the slot offsets are then used
  /// as world positions.
  /// </summary>
  private Vector2 spawnOrigin = Vector2.zero;
  private Vector2[] spawnPositions = new Vector2[]
  {
    new Vector2(-2f, 0f),
    new Vector2(0f, 0f),
    new Vector2(2f, 0f),
  };


  private int cost = 5;
  private int endDialogIndex = 4;

  List<string> bossNameList = new List<string>() { "EarthBoss", "FireBoss", "IceBoss", "AirBoss", "LightningBoss" };

  /// <summary>
  /// Indexed by playerID, so every ID must be below GameController.maxPlayerCount.
  /// </summary>
  private static bool[] playerBuffed = new bool[GameController.maxPlayerCount];


  public OutfitMerchantNpc() { lockedOutfitIDList = new List<string>(); }

  public override void Awake()
  {
    base.Awake();

    Transform posObj = transform.Find("OutfitSpawnLocation");

    if (posObj != null)
      spawnOrigin = posObj.position;
  }

  public override void Start()
  {
    base.Start();

    wardrobeUnlocked = GameDataManager.gameData.CheckNPCStatus("Ward");

    overheadPromptHeight = 3f;

    if (wardrobeUnlocked)
      LoadOutfitItems();


    // Removing before adding keeps one subscription of each static handler, even when several
    // merchants start.
    Player.playerDestroyEventHandlers -= PlayerDestroyEvent;
    Player.playerDestroyEventHandlers += PlayerDestroyEvent;

    Player.outfitEquipEventHandlers -= PlayerOutfitEquipEvent;
    Player.outfitEquipEventHandlers += PlayerOutfitEquipEvent;
  }
  public static void PlayerDestroyEvent(Player player)
  {
    playerBuffed[player.playerID] = false;
  }

  public static void PlayerOutfitEquipEvent(Player player, string outfitID)
  {
    if (playerBuffed[player.playerID])
    {
      playerBuffed[player.playerID] = false;
      Outfit.SavileOutfit.SetEquipStatus(player, false);
    }
  }

  // Conditional overrides ------------------------------------------------------
  // Note: Always return "false" when using Conditional since that will just stop the pattern's continuation.
  public override bool HandleConditionalInteraction()
  {
    if (myDialogID != "OutfitMerchant-Hub")
      return false;

    // A player who already holds the buff jumps to index 4 from any earlier index, skipping the
    // enhance and balance checks.
    if (playerBuffed[player.playerID] && CurrentDialogIndex < endDialogIndex)
    {
      CurrentDialogIndex = endDialogIndex;
      return false;
    }

    switch (CurrentDialogIndex)
    {
      // Players whose outfitEnhanceAllowStat is false are sent to index 6, which ends the dialog.
      case 0: if (!player.outfitEnhanceAllowStat.CurrentValue) { CurrentDialogIndex = 6; return false; } break;
      // With cost 5, a balance of 5 moves index 2 to 3, while a balance of 4 leaves it at 2.
      case 2: if (Player.platWallet.balance >= cost) { CurrentDialogIndex = 3; } break;
      case 3: { playerLeavingDialog = true; return true; }
      case 4:
        {
          playerBuffed[player.playerID] = true;
          Player.platWallet.Withdraw(cost);
          SoundManager.PlayAudio("MenuBuy");
          SoundManager.PlayAudio("Tailor0");


          // Copies the current colour index onto Savile, unequips the outfit found by the player's
          // outfitID, equips Savile in its place, and saves.
          Outfit.SavileOutfit.outfitColorIndex = player.outfitColorIndex;
          Outfit.GetAvailableOutfit(player.outfitID).SetEquipStatus(player, false);
          Outfit.SavileOutfit.SetEquipStatus(player, true);
          player.equippedOutfit = Outfit.SavileOutfit;
          PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(13, player.transform.position + Vector3.up * 0.25f);


          GameDataManager.Save();

          break;
        }
      case 6: { playerLeavingDialog = true; return true; }
    }

    return false;
  }

  // -----------------------------------------------------------------------------------------

  private void LoadOutfitItems()
  {
    // Clearing first lets repeated loads rebuild the list without duplicates.
    lockedOutfitIDList.Clear();
    Outfit.UpdateOutfitDictData();

    foreach (Outfit outfit in Outfit.OutfitList)
      if (outfit != null && !outfit.unlocked)
        lockedOutfitIDList.Add(outfit.outfitID);

    availableOutfitCount = lockedOutfitIDList.Count;
    noOutfitsAvailable = availableOutfitCount == 0;


    // Slots are filled in list order by outfits that pass their condition; for example, locked [A,
    // Venture, B, C] with Venture failing fills the three slots with A, B and C.
    int itemsCreated = 0;
    for (int i = 0; i < availableOutfitCount; i++)
      if (itemsCreated < outfitsOnSaleCount)
      {
        if (ConditionalRequirementMet(lockedOutfitIDList[i]))
        {
          CreateOutfitStoreItem(spawnPositions[itemsCreated] + spawnOrigin, lockedOutfitIDList[i]);
          itemsCreated++;
        }
      }
    // Leftover slots get store items with an empty ID, so each position holds an item even when
    // fewer outfits qualify.
    for (int i = itemsCreated; i < outfitsOnSaleCount; i++)
      CreateOutfitStoreItem(spawnPositions[i] + spawnOrigin, string.Empty);
  }


  private void CreateOutfitStoreItem(Vector2 givenPosition, string givenID)
  {
    OutfitStoreItem ssi = Globals.ChaosInst<OutfitStoreItem>(OutfitStoreItem.Prefab, transform, givenPosition);
    ssi.outfitID = givenID;
    ssi.outfitMerchant = this;
    ssi.parentNpc = this;
    ssi.usePlatinumCost = true;
  }

  private bool ConditionalRequirementMet(string givenName)
  {
    // Without game data or stats, every outfit counts as eligible.
    if (GameDataManager.gameData == null || GameDataManager.gameData.gameStats == null)
      return true; ;

    switch (givenName)
    {
      // Venture needs at least one boss from bossNameList defeated once, while Fall, Pride and
      // Level need the game cleared; any other ID has no condition.
      case "Venture": foreach (string bossName in bossNameList) if (GameDataManager.gameData.gameStats.GetEnemyDefeatedCount(bossName) > 0) return true; return false;
      case "Fall": return GameDataManager.GameCleared;
      case "Pride": return GameDataManager.GameCleared;
      case "Level": return GameDataManager.GameCleared;
    }


    return true;
  }

}
