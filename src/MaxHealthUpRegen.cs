/*
 * Combines two effects, and can only be obtained by combining items. The first is a per-player
 * max-health bonus that grows by 3 with each damaging hit, up to 100, and lasts through the run in
 * a static dictionary. The second is healing while health is low. Health stat changes call
 * CheckActivatePowerup, which switches isActive on or off. Switching it on starts the Regen
 * coroutine on the player, and the item bar shows Active or Disabled to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MaxHealthUpRegen : OnTakeDamageItem{
	public static string staticID = "MaxHealthUpRegen";
	
	private static Dictionary<int, float> idHealthDict = new Dictionary<int, float>();
	private static int maxIncrease = 100;
	private static int healthIncrease = 3;
	
	private NumVarStatMod healthMod;
	/// <summary>
	/// Sets the pace of healing. Regen heals each time this stopwatch has stopped running, then
	/// starts it again.
	/// </summary>
	private ChaosQuickStopwatch regenStopwatch = new ChaosQuickStopwatch(0.75f);
	
	/// <summary>
	/// True while low-health healing is on. SetActiveStatus changes it only on a real switch, so a
	/// new Regen coroutine starts only when it goes from off to on.
	/// </summary>
	private bool isActive = false;
	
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
	
	public MaxHealthUpRegen(){
		ID = staticID;
		category = Category.Defense;
		combineOnly = true;
		activateOnActual = true;
		
		RunData.runResetEventHandlers -= OnRunReset;
		RunData.runResetEventHandlers += OnRunReset;
		
		healthMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}
	
	protected static void OnRunReset(){
		idHealthDict.Clear();
	}
	
	public override void Activate(){
		// The bar starts as Disabled, and SetModStatus switches it to Active if health is already
		// low.
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		base.Activate();
		SetModStatus(true);
	}
	public override void Deactivate(){
		base.Deactivate();
		SetModStatus(false);
		
		RemoveFromItemBar();
	}
	
	protected void SetModStatus(bool givenStatus){
		if(!SetParentAsPlayer()){
			return;
		}
		
		parentID = parentPlayer.playerID;
		ApplyHealthMod(givenStatus);
		
		// The unsubscribe always runs, so there is never more than one subscription. Subscribing
		// then checking at once catches health that is already below the threshold.
		parentPlayer.health.healthStat.statChangedEventHandlers -= CheckActivatePowerup;
		if(givenStatus){
			parentPlayer.health.healthStat.statChangedEventHandlers += CheckActivatePowerup;
			CheckActivatePowerup();
		}
		else{
			SetActiveStatus(false);
			RemoveFromItemBar();
		}
	}
	
	public override void OnTakeDamageActual(AttackInfo givenInfo, Entity givenEnt){
		if(parentPlayer == null || givenInfo == null || givenInfo.isStatusEffect || givenInfo.damage <= 0){
			return;
		}
		ApplyHealthMod(true, healthIncrease);
	}
	
	private void ApplyHealthMod(bool givenStatus, int givenValue = 0){
		if(givenStatus){
			HealthModValue = Mathf.Min(HealthModValue+givenValue, maxIncrease);
		}
		parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
	}
	
	private bool CheckHPThreshold(){
		// Needs a living player, with current health above 0, whose health percentage is at or
		// below the status bar's blink threshold.
		return parentPlayer != null && parentPlayer.health.CurrentHealthValue > 0 && parentPlayer.health.HealthPercentage <= PlayerStatusBar.healthBlinkThreshold;
	}
	
	private void CheckActivatePowerup(){
		if(isActive){
			if(!CheckHPThreshold()){
				SetActiveStatus(false);
			}
		}
		else if(CheckHPThreshold()){
			SetActiveStatus(true);
		}
	}
	
	private void SetActiveStatus(bool givenStatus){
		if(isActive == givenStatus){
			return;
		}
		
		isActive = givenStatus;
		
		if(isActive){
			parentPlayer.StartCoroutine(Regen());
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
		else{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
	}
	
	private IEnumerator Regen(){
		regenStopwatch.IsRunning = true;
		
		// The loop ends on its own once isActive goes false. It also stops, and clears isActive,
		// if the player is gone, dead, or at zero health.
		while(isActive){
			if(parentPlayer == null || parentPlayer.IsDead || parentPlayer.health == null || parentPlayer.health.healthStat.CurrentValue <= 0){
				SetActiveStatus(false);
				yield break;
			}
			
			if(!regenStopwatch.IsRunning){
				regenStopwatch.IsRunning = true;
				// Heals by the same amount, 3, that each hit adds to max health.
				parentPlayer.health.RestoreHealth(healthIncrease, true, true, false, true);
			}
			
			yield return null;
		}
	}
}
