/*
 * Adds 0.14 through an additive mod to the static boss hurt-duration multiplier, which all bosses
 * share. Because the multiplier is global, Deactivate leaves the mod in place while both players
 * still hold the item.
 */
using UnityEngine;

public class BossStunDurationUp : Item
{
	private NumVarStatMod durationMod;
	private BossStunDurationUp activeItem;
	
	public static string staticID = "BossStunDurationUp";


	public BossStunDurationUp()
	{
		ID = staticID;
		category = Item.Category.Misc;
		
		durationMod = new NumVarStatMod( ID, 0.14f, 10, VarStatModType.Additive );
	}
	
	public override void Activate()
	{
		SetModStatus( true );
	}
	
	public override void Deactivate()
	{
		//Only remove if no other players have the item.
		if( !Inventory.BothPlayersHaveItem( "BossStunDurationUp" ) )
			SetModStatus( false );
	}

	private void SetModStatus( bool givenStatus )
	{
		Boss.BaseHurtDurationMultiplier.Modify( durationMod, givenStatus );
	}
}
