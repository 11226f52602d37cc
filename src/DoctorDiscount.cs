/// <summary>
/// Overrides the cost of every heal store item to 25 while held. Existing items are changed
/// immediately, and items spawned later are changed through the spawn event.
/// </summary>
public class DoctorDiscount : Item {
  public static string staticID = "DoctorDiscount";

  private NumVarStatMod costMod;

  public DoctorDiscount() {
    ID = DoctorDiscount.staticID;

    category = Item.Category.Misc;
    combineOnly = true;
    parentGroupID = DiscountGroupItem.staticID;
    costMod = new NumVarStatMod(/* givenID = */ ID, 25f,
        /* givenPriority = */ 10, VarStatModType.Override);
  }

  public override void Activate() {
    SetEventHandlers(true);
  }

  public override void Deactivate() {
    SetEventHandlers(false);
  }

  private void SetEventHandlers(bool givenStatus) {
    // Activation does nothing when GroupItemCreated reports the parent discount group.
    // Deactivation always runs.
    if (givenStatus == true && GroupItemCreated(parentGroupID) == true)
      return;

    foreach (HealStoreItem element in HealStoreItem.healItemList) {
      ApplyCostMod(element, givenStatus);
    }

    // The handler is always removed first, so it is re-added only when activating and never
    // subscribed twice.
    HealStoreItem.spawnEventHandlers -= OnHealSpawn;

    if (givenStatus == true)
      HealStoreItem.spawnEventHandlers += OnHealSpawn;
  }

  private void OnHealSpawn(HealStoreItem givenItem) {
    ApplyCostMod(givenItem, true);
  }

  private void ApplyCostMod(HealStoreItem givenItem, bool givenStatus) {
    if (givenItem == null)
      return;

    givenItem.costStat.Modify(costMod, givenStatus);
    // The price is refreshed after each modification, so the new cost shows up right away.
    givenItem.UpdatePrice();
  }
}
