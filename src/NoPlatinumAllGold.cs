/*
 * Cursed item that turns platinum into gold. It hooks the shared platinum wallet's pre-deposit
 * event, drops three gold per platinum at the holder's position, and sets the deposit to zero. For
 * example, 5 platinum drops 15 gold and deposits nothing.
 */
using UnityEngine;

public class NoPlatinumAllGold : Item{
	public static string staticID = "NoPlatinumAllGold";
	
	public NoPlatinumAllGold(){
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
	}
	
	public override void Activate(){
		Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
		Player.platWallet.preDepositEventHandlers += OnPlatDeposit;
	}
	public override void Deactivate(){
		Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
	}
	
	private void OnPlatDeposit(ref int givenAmount){
		// With no parent entity there is no position to drop gold at, so the deposit goes through
		// unchanged.
		if(parentEntity == null || givenAmount <= 0){
			return;
		}
		
		LootManager.DropGold(parentEntity.transform.position, givenAmount*3);
		givenAmount = 0;
	}
}
