/// <summary>
/// Cursed relic that clears the holder's inventory on activation and turns the cleared items into
/// damage at 0.05 per item, plus a base count of one. Non-cursed items count once each; group items
/// add their Count and are dropped first. Example: three plain items and a group of 2 give
/// itemCount 6 and a 0.30 mod. Deactivation removes the mod with its last value.
/// </summary>
public class DamageUpClearInventory : Item {
	public static string staticID = "DamageUpClearInventory";

	private NumVarStatMod damageMod;
	public int itemCount;
	
	public DamageUpClearInventory () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		
		damageMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(damageMod, "+");
		}
	}
	
	public override void Activate () {
		SetModStatus(true);
	}
	
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		
		if (givenStatus) {
			itemCount = 1;
			
			foreach (Item item in parentPlayer.inventory.itemDict.Values) {
				if (item == null || item.isCursed) {
					continue;
				}
				
				if (item.isGroupItem) {
					itemCount += ((GroupItem)item).Count;
					((GroupItem)item).HandleDrop(true);
				}
				else {
					itemCount += 1;
				}
			}
			
			damageMod.modValue = itemCount * 0.05f;
			
			parentPlayer.inventory.ClearInventory(false, true, false, false);
		}
		
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}
