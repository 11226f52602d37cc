/*
 * Lets the holding player buy a store item they cannot afford by paying the gold shortfall as
 * health damage. On the balance check the wallet is emptied, an override mod with value 0 goes on
 * the item's cost, and the player takes damage equal to the shortfall; the buy event then removes
 * the mod. boughtItem links the two handlers.
 */
using UnityEngine;

public class BuyWithHP : Item
{
	public static string staticID = "BuyWithHP";
	
	private NumVarStatMod costMod;
	
	//Runtime.
	private StoreItem boughtItem;
	private int goldDiff;

	public BuyWithHP()
	{
		ID = staticID;
		category = Item.Category.Misc;	
		costMod = new NumVarStatMod( ID, 0.0f, 10, VarStatModType.Override );
	}

	public override void Activate()
	{
		SetEventHandlers( true );
	}
	
	public override void Deactivate()
	{
		SetEventHandlers( false );
	}
	
	private void SetEventHandlers( bool givenStatus )
	{
		if( !SetParentAsPlayer() )
			return;
		
		StoreItem.globalBuyEventHandlers -= OnBuyEvent;
		StoreItem.globalBalanceCheckEventHandlers -= OnBalanceCheck;
		
		if( givenStatus )
		{
			StoreItem.globalBuyEventHandlers += OnBuyEvent;
			StoreItem.globalBalanceCheckEventHandlers += OnBalanceCheck;
		}
	}

	public void OnBalanceCheck( Player givenPlayer, StoreItem givenItem )
	{
		if( givenPlayer != parentPlayer || givenItem == boughtItem || Player.goldWallet.balance >= givenItem.Cost )
			return;

		// Example: a cost of 150 with 100 gold gives goldDiff 50, so all 100 gold is withdrawn and
		// the player takes 50 damage.
		goldDiff = givenItem.Cost - Player.goldWallet.balance;
		Player.goldWallet.Withdraw( Player.goldWallet.balance );
		givenItem.costStat.AddMod( costMod );
		boughtItem = givenItem;

		AttackInfo atkInfo = new AttackInfo();
		atkInfo.skillID = staticID;
		atkInfo.damage = goldDiff;

		parentPlayer.health.TakeDamage( atkInfo, null, true );
	}

	public void OnBuyEvent( Player givenPlayer, StoreItem givenItem )
	{
		if( givenPlayer == parentPlayer && givenItem == boughtItem )
		{
			givenItem.costStat.RemoveMod( costMod );
			boughtItem = null;
		}
	}
}
