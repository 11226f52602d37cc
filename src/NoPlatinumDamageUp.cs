using UnityEngine;

/// <summary>
/// Cursed item that turns platinum pickups into damage instead of currency. Each deposit is
/// cancelled and adds 0.001 per platinum to a multiplicative damage mod. That mod is applied to all
/// stat data in the item's skill category and is capped at 0.2.
/// </summary>
public class NoPlatinumDamageUp : Item{
	public static string staticID = "NoPlatinumDamageUp";
	
	private NumVarStatMod damageMod;
	
	protected override string ExtraInfo{
		get{
			return PercentToStr(damageMod, "+");
		}
	}
	
	public NoPlatinumDamageUp(){
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
		damageMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
	}
	
	public override void Activate(){
		SetEventHandlers(true);
	}
	
	public override void Deactivate(){
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers(bool givenStatus){
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
		
		Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
		if(givenStatus){
			Player.platWallet.preDepositEventHandlers += OnPlatDeposit;
		}
	}
	
	private void OnPlatDeposit(ref int givenAmount){
		if(givenAmount <= 0){
			return;
		}
		
		// For example, 50 platinum adds 0.05, and at 0.18 a deposit of 50 stops at 0.2. The
		// deposit is still zeroed once the cap is reached.
		damageMod.modValue = Mathf.Min(0.2f, damageMod.modValue+(givenAmount*0.001f));
		givenAmount = 0;
	}
}
