using System;
using UnityEngine;

/// <summary>
/// Gives each purchase with a positive cost a 25% chance of becoming free, but only in tier scenes.
/// The handler sits on the static pre-buy event and receives the final cost by ref, so setting it
/// to 0 changes what the store uses. A free roll also plays an emote, confetti and sounds at the
/// buyer.
/// </summary>
public class FreePurchaseChance : Item {
    public static string staticID = "FreePurchaseChance";

    private static float activateChance = 0.25f;

    public FreePurchaseChance() {
        ID = FreePurchaseChance.staticID;
        category = Category.Misc;
        parentGroupID = DiscountGroupItem.staticID;
    }

    // extra info -------------------------------------------------------------

    protected override string ExtraInfo { get { return(PercentToStr(activateChance, String.Empty)); } }

    // methods ----------------------------------------------------------------

    public override void Activate() {        
        // When GroupItemCreated reports true, this instance never subscribes.
        if(GroupItemCreated(parentGroupID) == true) { return; }

        // Removing first keeps a single subscription across repeated Activate calls.
        StoreItem.globalPreBuyEventHandlers -= OnBuyEvent;
        StoreItem.globalPreBuyEventHandlers += OnBuyEvent;
    }

    public override void Deactivate() {
        StoreItem.globalPreBuyEventHandlers -= OnBuyEvent;
    }

    private void OnBuyEvent(Player player, StoreItem storeItem, ref int finalCost) {
        if(NextLevelLoader.InTierScene(String.Empty) == false) { return; }
        // Purchases that are already free are skipped, so no effects play for them.
        if(finalCost <= 0) { return; }

        // A roll of 0.1 makes the purchase free and 0.3 does not.
        if (UnityEngine.Random.value >= activateChance) { return; }

        finalCost = 0;
        // The cost is already zeroed at this point; a missing player or transform only skips the
        // effects.
        if (player != null && player.transform != null) {
            PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Alert,1,
                                                         player.transform.position + Vector3.up * 2.5f);

            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(75, player.attackOriginTrans.position);
            SoundManager.PlayAudio("PopSnap");
            SoundManager.PlayAudio("PartyHorn");
        }
    }
}
