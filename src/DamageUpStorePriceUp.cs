/// <summary>
/// Cursed relic adding 0.2 damage while raising store prices with a 0.5 multiplicative cost mod.
/// Toggling applies or removes the cost mod on every current skill and item store entry. While the
/// relic is active, newly spawned store entries get the mod through the static spawn events.
/// </summary>
public class DamageUpStorePriceUp : Item {
	public static string staticID = "DamageUpStorePriceUp";

	private NumVarStatMod damageMod, costMod;
	
	public DamageUpStorePriceUp () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		
		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
		costMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Multiplicative);
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(damageMod, "+");
		}
	}

	public override void Activate () {
		SetEventHandlers(true);
	}
	public override void Deactivate () {
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers (bool givenStatus) {
		ApplyDamageMod(givenStatus);
		ApplyPriceModToCurrentItems(givenStatus);
		
		// Unsubscribing first keeps repeated activation from registering twice.
		SkillStoreItem.spawnEventHandlers -= OnItemSpawn;
		ItemStoreItem.spawnEventHandlers -= OnItemSpawn;
		
		if (givenStatus) {
			SkillStoreItem.spawnEventHandlers += OnItemSpawn;
			ItemStoreItem.spawnEventHandlers += OnItemSpawn;
		}
	}
	
	private void ApplyDamageMod (bool givenStatus) {
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
	}
	
	private void ApplyPriceModToCurrentItems (bool givenStatus) {
		for (int x = 0; x < SkillStoreItem.currentSkills.Count; x++) {
			ApplyPriceModToItem(SkillStoreItem.currentSkills[x], givenStatus);
		}
		
		for (int x = 0; x < ItemStoreItem.currentItems.Count; x++) {
			ApplyPriceModToItem(ItemStoreItem.currentItems[x], givenStatus);
		}
	}
	
	private void ApplyPriceModToItem (StoreItem givenItem, bool givenStatus) {
		// Platinum-priced entries are left untouched, both when adding and when removing the mod.
		if (givenItem.usePlatinumCost) {
			return;
		}
		
		givenItem.costStat.Modify(costMod, givenStatus);
		
		// Refreshes the entry's displayed price after its cost stat changed.
		givenItem.UpdatePrice();
	}
	
	private void OnItemSpawn (StoreItem givenItem) {
		ApplyPriceModToItem(givenItem, true);
	}
}
