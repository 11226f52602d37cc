/*
 * Headgear relic granting damage and critical hit chance that grow by 0.03 per cursed item held;
 * for example, 4 cursed items give 0.12 to both. Both mods start at 0 and are attached through
 * StatManager on activation. Their values are rewritten on every inventory change. When the
 * cursed-relics group item already exists, activation attaches nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageCritUpWithCursedRelics : HeadgearItem {
	public static string staticID = "DamageCritUpWithCursedRelics";

	/// <summary>
	/// Shared by all instances and loaded from the bundle on the first read of Prefab.
	/// </summary>
	private static GameObject _prefab;

	private static float modValInc = 0.03f;

	private float calcVal;

	private NumVarStatMod critMod, damageMod;
	private Dictionary<string, NumVarStatMod> modDict;

	public DamageCritUpWithCursedRelics () {
		ID = staticID;
		category = Category.Offense;
		parentGroupID = WithCursedRelicsGroupItem.staticID;
		headgearPrefab = Prefab;

		damageMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
		critMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);

		modDict = new Dictionary<string, NumVarStatMod>{
			{"damage", damageMod},
			{"criticalHitChance", critMod}
		};
	}
	
	protected override string ExtraInfo {
		get {
			// calcVal feeds both mods, so the same figure is shown twice.
			return PercentToStr(calcVal, "+") + " | " + PercentToStr(calcVal, "+");
		}
	}

	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/RacoonMask.prefab");
			}
			return _prefab;
		}
	}
	
	public override void Activate () {
		base.Activate();
		
		SetModStatus(true);
	}
	public override void Deactivate () {
		base.Deactivate();
		
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		// Only activation is skipped when the group item exists; deactivation still runs the
		// removal.
		if (givenStatus && GroupItemCreated(WithCursedRelicsGroupItem.staticID)) {
			return;
		}
		
		if (parentEntity == null) {
			return;
		}
		
		StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
		
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		
		if (givenStatus) {
			parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
			
			OnInventoryChange(null, false);
		}
	}
	
	private void OnInventoryChange (Item givenItem, bool givenStatus) {
		if (parentEntity == null) {
			return;
		}
		
		calcVal = modValInc * parentEntity.inventory.CursedCount;
		
		critMod.modValue = calcVal;
		damageMod.modValue = calcVal;
	}
}
