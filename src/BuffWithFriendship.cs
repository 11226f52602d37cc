using UnityEngine;

public class BuffWithFriendship : Item
{
	private NumVarStatMod damageMod;
	private NumVarStatMod speedMod;

	private int activeState;
	private int prevState;
	
	public static string staticID = "BuffWithFriendship";
	
	public BuffWithFriendship()
	{
		ID = staticID;
		category = Item.Category.Offense;

		damageMod = new NumVarStatMod( ID, 0.0f, 10, VarStatModType.Multiplicative );
		speedMod = new NumVarStatMod( ID, 0.0f, 10, VarStatModType.Multiplicative );
	}

	protected override string ExtraInfo { get { return PercentToStr( damageMod, "+" ) + " | " + PercentToStr( speedMod, "+" ); } }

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
		if( parentEntity == null )
			return;

		// Reset so the first OnInventoryChange call always reaches ApplyMods even if the state
		// matches the previous run.
		prevState = -1;
		
		//Buff damage based on who is holding item. Affects parent only.
		StatManager.ModifyAllStatData( damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus );
		
		//Buff movespeed based on who is holding item.
		parentEntity.movement.moveSpeedStat.Modify( speedMod, givenStatus );

		//Invoke ourselves on equip to handle this little boy.
		OnInventoryChange( this, givenStatus );

		// Unsubscribe before resubscribe prevents duplicate handlers across repeated equips.
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;

		if( givenStatus )
			parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;

		// Notifies other holders so their copies recompute their tier when this copy is equipped
		// or removed.
		foreach( Player player in GameController.activePlayers )
		{
			if( player == null || player == parentEntity || !player.inventory.ContainsItem( ID ) )
				continue;
			
			//Call this event handler if other players have this item (equipped).
			if( player.inventory.inventoryChangeEventHandler != null )
				player.inventory.inventoryChangeEventHandler( this, givenStatus );
		}
	}
	
	//Action based on what players have the item (and not the item being equipped? Going to say it is).
	private void OnInventoryChange( Item givenItem, bool givenStatus )
	{
		if( givenItem == null || givenItem.ID != ID )
			return;
		
		if( givenStatus )
		{
			//givenStatus is true - Meaning the item was equipped on one of the players.
			// - If it was equipped on both players, apply buff.
			// - If it is in only one player's inventory (single play), change the item to the "disabled" state.
			// - If it is in only one player inventory (co-op), change the item to the "ready" state.

			if( Inventory.BothPlayersHaveItem( ID ) )
			{
				activeState = 3;
				UpdateItemBar( ItemStatusBar.ItemState.Active );
			}
			else if( GameController.coopOn )
			{
				activeState = 2;
				UpdateItemBar( ItemStatusBar.ItemState.Ready );
			}
			else
			{
				activeState = 1;
				UpdateItemBar( ItemStatusBar.ItemState.Disabled );
			}
		}
		else
		{
			//givenStatus is false - Meaning the item was removed on one of the players.
			// - If this item is the one removed, remove it from the item bar.
			// - If co-op is on, change the item to the "ready" state.
			// - If they are in single player mode, just change the item to the "disabled" state.

			if( givenItem == this )
			{
				RemoveFromItemBar();
				return;
			}
			else if( GameController.coopOn )
			{
				activeState = 2;
				UpdateItemBar( ItemStatusBar.ItemState.Ready );
			}
			else
			{
				activeState = 1;
				UpdateItemBar( ItemStatusBar.ItemState.Disabled );
			}
		}

		// Skips reapplying when the tier is unchanged, so the speed mod is not modified twice for
		// one tier.
		if( activeState == prevState )
			return;
		else
			prevState = activeState;

		ApplyMods( activeState );
	}

	/// <summary>
	/// The damage mod is registered once in SetEventHandlers, so only modValue changes here; the
	/// speed mod is re-applied with its new value.
	/// </summary>
	private void ApplyMods( int givenState )
	{
		if( parentEntity == null )
			return;

		switch( givenState )
		{
			case 3:
				damageMod.modValue = 0.15f;
				speedMod.modValue = 0.15f;

				parentEntity.movement.moveSpeedStat.Modify( speedMod );
				break;
			
			case 2:
				damageMod.modValue = 0.125f;
				speedMod.modValue = 0.125f;

				parentEntity.movement.moveSpeedStat.Modify( speedMod );
				break;
			
			case 1:
				damageMod.modValue = 0.05f;
				speedMod.modValue = 0.05f;
				
				parentEntity.movement.moveSpeedStat.Modify( speedMod );
				break;
			
			default:
				damageMod.modValue = 0.0f;
				speedMod.modValue = 0.0f;

				parentEntity.movement.moveSpeedStat.Modify( speedMod, false );
				break;
		}
	}
}
