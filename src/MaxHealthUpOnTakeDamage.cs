/*
 * Gives a player a flat max-health bonus that grows by 2 with each damaging hit and stops at 75.
 * The bonus lives in a static dictionary keyed by player ID, not in the item instance, so it lasts
 * for the whole run and is cleared when the run resets. Activation can instead merge this item
 * into its combined form.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaxHealthUpOnTakeDamage : OnTakeDamageItem{
	public static string staticID = "MaxHealthUpOnTakeDamage";
	
	/// <summary>
	/// Maps player ID to bonus. It is shared by every instance of this item, so a new instance for
	/// the same player reads the total already earned.
	/// </summary>
	private static Dictionary<int, float> idHealthDict = new Dictionary<int, float>();
	private static int maxIncrease = 75;
	private static int healthIncrease = 2;
	
	private NumVarStatMod healthMod;
	
	private int parentID = -1;
	
	private float HealthModValue{
		get{
			return idHealthDict.ContainsKey(parentID) ? idHealthDict[parentID] : 0;
		}
		set{
			idHealthDict[parentID] = value;
			healthMod.modValue = value;
		}
	}
	protected override string ExtraInfo{
		get{
			return "+ "+((int)HealthModValue);
		}
	}
	
	public MaxHealthUpOnTakeDamage(){
		ID = staticID;
		category = Category.Defense;
		parentCombineID = MaxHealthUpRegen.staticID;
		activateOnActual = true;
		
		// Removing before adding keeps the static handler subscribed once, however many instances
		// are built.
		RunData.runResetEventHandlers -= OnRunReset;
		RunData.runResetEventHandlers += OnRunReset;
		
		healthMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}
	
	private static void OnRunReset(){
		idHealthDict.Clear();
	}
	
	public override void Activate(){
		// When the player also holds MaxHPDownRegenAtLowHP, both items are removed and the
		// combined item is added, so this item's own bonus is not applied.
		if(parentEntity.inventory.ContainsItem(MaxHPDownRegenAtLowHP.staticID)){
			parentEntity.inventory.AddItem(parentCombineID, false, true);
			parentEntity.inventory.RemoveItem(MaxHPDownRegenAtLowHP.staticID);
			parentEntity.inventory.RemoveItem(staticID);
		}
		else{
			base.Activate();
			SetModStatus(true);
		}
	}
	public override void Deactivate(){
		base.Deactivate();
		SetModStatus(false);
	}
	
	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt){
		// Hits with no player parent, no attack info, zero or negative damage, or damage from a
		// status effect earn nothing.
		if(parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 0 || givenAtkInfo.isStatusEffect){
			return;
		}
		ApplyHealthMod(true, healthIncrease);
	}
	
	protected void SetModStatus(bool givenStatus){
		if(!SetParentAsPlayer()){
			return;
		}
		
		parentID = parentPlayer.playerID;
		ApplyHealthMod(givenStatus);
	}
	
	protected void ApplyHealthMod(bool givenStatus, int givenValue = 0){
		if(givenStatus){
			// The sum is clamped, so at 74 a hit gives 74 + 2 = 76, which is clamped to 75.
			HealthModValue = Mathf.Min(HealthModValue+givenValue, maxIncrease);
		}
		parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
	}
}
