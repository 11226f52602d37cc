/*
 * Gives a player a one-time guard against a lethal hit in each level. On a qualifying hit, a
 * coroutine sets the health's deathProof flag while a stopwatch runs, then clears it and heals the
 * player. Whether the crown is ready is stored in a static dictionary keyed by player ID. It
 * starts as ready when there is no entry, is set to spent when it triggers, and is reset for all
 * players when a level loads. The item bar shows Active while the stopwatch runs, Ready when
 * unspent, and Disabled when spent.
 */
using UnityEngine;

public class DeathProofCrown : OnTakeDamageItem {
  public static string staticID = "DeathProofCrown";
  /// <summary>
  /// Shared by every crown instance. A missing key reads as ready, so clearing the dictionary
  /// re-arms all players at once.
  /// </summary>
  private static System.Collections.Generic.Dictionary<int, bool> idReadyDict =
      new System.Collections.Generic.Dictionary<int, bool>();

  private BoolVarStatMod deathProofMod;
  private bool itemHeld;
  private ChaosQuickStopwatch activeStopwatch = new ChaosQuickStopwatch(
      /* givenMaxTime = */ 3.5f);
  private float finalHealPercentage = 0.05f;

  // Used for static dictionary search
  private int parentID = -1;

  public DeathProofCrown() {
    ID = DeathProofCrown.staticID;
    category = Item.Category.Defense;
    activateOnEvent = true;

    deathProofMod = new BoolVarStatMod(
        /* givenID = */ ID, true,  /* givenPriority = */ 10);
  }

  /// <summary>
  /// Reads and writes the dictionary entry for parentID. It only means something after Activate has
  /// set parentID from the owning player.
  /// </summary>
  private bool ItemReady {
    get {
      return DeathProofCrown.idReadyDict.ContainsKey(parentID) ?
             DeathProofCrown.idReadyDict[parentID] : true;
    }

    set {
      DeathProofCrown.idReadyDict[parentID] = value;
    }
  }

  public override void Activate() {
    // If the holder is not a player, this returns before base.Activate, so no damage event is
    // hooked up.
    if (SetParentAsPlayer() == false)
      return;

    parentID = parentPlayer.playerID;
    itemHeld = true;
    // The bar is first created as Disabled, then corrected by SetItemBarStatus to Active, Ready or
    // Disabled from the current state.
    UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    SetItemBarStatus();
    // The handler is removed before it is added so that repeated activations never subscribe
    // OnLevelLoad twice.
    GameController.levelLoadEventHandlers -= OnLevelLoad;
    GameController.levelLoadEventHandlers += OnLevelLoad;

    base.Activate();
  }

  public override void Deactivate() {
    // This must run while itemHeld is still true, because SetDeathProofStatus ignores calls once
    // the item is no longer held.
    SetDeathProofStatus(parentPlayer, false);
    RemoveFromItemBar();
    itemHeld = false;
    GameController.levelLoadEventHandlers -= OnLevelLoad;

    base.Deactivate();
  }

  public override void OnTakeDamageEvent(AttackInfo givenAtkInfo,
                                         Entity givenEnt) {
    // The crown triggers only outside PvP, while it is ready and not already active, and only when
    // the hit would be lethal: damage must be at least current health and more than the shield,
    // and no guard is pending. For example, 40 damage against 40 health and 10 shield passes this
    // check.
    if (GameController.pvpOn == true ||
        ItemReady == false ||
        parentPlayer == null ||
        parentPlayer.health == null ||
        parentPlayer.health.deathProof.CurrentValue == true ||
        parentPlayer.health.CurrentHealthValue > givenAtkInfo.damage ||
        parentPlayer.health.CurrentShieldValue >= givenAtkInfo.damage ||
        parentPlayer.health.GuardNextAtk == true)
      return;

    parentPlayer.StartCoroutine(StartDeathProof(parentPlayer));
    parentPlayer.OverdriveProgress += 999f;
  }

  private void OnLevelLoad(string a, string b) {
    // Clears the readiness of every player, not just this holder.
    DeathProofCrown.idReadyDict.Clear();
    SetItemBarStatus();
  }

  private void SetItemBarStatus() {
    if (itemHeld == false)
      return;

    if (activeStopwatch.IsRunning == true)
      UpdateItemBar(ItemStatusBar.ItemState.Active);
    else if (ItemReady == true)
      UpdateItemBar(ItemStatusBar.ItemState.Ready);
    else
      UpdateItemBar(ItemStatusBar.ItemState.Disabled);
  }

  private void SetDeathProofStatus(Player givenPlayer, bool givenStatus) {
    if (itemHeld == true && givenPlayer != null && givenPlayer.health != null)
      givenPlayer.health.deathProof.Modify(deathProofMod, givenStatus);
  }

  private System.Collections.IEnumerator StartDeathProof(
        Player givenPlayer) {
    if (givenPlayer == null)
      yield break;

    // The item is marked spent before the bar refresh, so the later refresh shows Disabled and not
    // Ready.
    activeStopwatch.IsRunning = true;
    ItemReady = false;
    SetItemBarStatus();
    SetDeathProofStatus(givenPlayer, true);

    // Waits one frame at a time until the stopwatch stops running, which keeps the deathProof flag
    // set for that whole span.
    while (activeStopwatch.IsRunning == true)
      yield return null;

    if (givenPlayer == null)
      yield break;

    SetItemBarStatus();
    SetDeathProofStatus(givenPlayer, false);

    if (givenPlayer != null) {
      // Heals 5% of modified max health, rounded up. For example, 250 max health gives 12.5, which
      // rounds up to 13.
      givenPlayer.health.RestoreHealth(
          Mathf.CeilToInt(givenPlayer.health.healthStat.ModifiedValue *
                          finalHealPercentage),
          /* showVisual = */ true, /* showSound = */ true,
          /* showNumber = */ false, /* isFinalAmount = */ true);
    }
  }
}
