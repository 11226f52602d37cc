/*
 * Cursed item that covers a store item's gold shortfall with platinum. When the holding player's
 * gold falls short and platinum can cover the difference, all gold is withdrawn, the difference is
 * taken from platinum, and an override mod with value 0 stays on the item's cost until the buy
 * event removes it. A cursed count of 12 or more in the player's inventory turns the effect off.
 */
using UnityEngine;

public class BuyWithPlat : Item
{
	public static string staticID = "BuyWithPlat";
	
	private NumVarStatMod costMod;
	
	//Runtime.
	private StoreItem boughtItem;
	private int costDiff;

	public BuyWithPlat()
	{
		ID = staticID;
		category = Item.Category.Misc;	
		isCursed = true;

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
		if( givenPlayer != parentPlayer || givenItem == boughtItem || givenPlayer.inventory.CursedCount >= 12 || Player.goldWallet.balance >= givenItem.Cost )
			return;

		costDiff = givenItem.Cost - Player.goldWallet.balance;

		// With too little platinum the handler returns before touching either wallet; for example,
		// 30 platinum against a shortfall of 50.
		if( Player.platWallet.balance < costDiff )
			return;

		Player.goldWallet.Withdraw( Player.goldWallet.balance );
		givenItem.costStat.AddMod( costMod );
		boughtItem = givenItem;
		
		Player.platWallet.Withdraw( costDiff );

		PoolManager.GetPoolItem<ParticleEffect>( "CursedAuraBurstEffect" ).Play( position:parentEntity.transform.position );
		SoundManager.PlayAudio( "Gem" );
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
