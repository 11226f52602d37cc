/*
 * Each element-specific item spawns a familiar tied to the holding player's hurt box transform,
 * adds it to the player's summons list so it is excluded from targeting, and gives it the item's
 * element. All five subclasses share ChargeFamiliarGroupItem as their parent group, and Activate
 * returns without spawning when GroupItemCreated reports that group. Deactivate removes only the
 * familiar this instance spawned, sending it to its Dead state when its state machine has one and
 * destroying it otherwise.
 */
using UnityEngine;

public class ChargeFamiliarItem : Item
{
	private ChargeFamiliar currentFamiliar;
	private ElementType currentElement;

	public ChargeFamiliarItem( string givenID, ElementType givenElement )
	{
		ID = givenID;
		category = Item.Category.Misc;

		currentElement = givenElement;

		// parentGroupID ties every element variant to the one group item checked in Activate.
		parentGroupID = ChargeFamiliarGroupItem.staticID;
	}
	
	public override void Activate()
	{
		//Create familiar. If others are equipped already, replace them.
		if( GroupItemCreated( ChargeFamiliarGroupItem.staticID ) )
			return;

		if( !SetParentAsPlayer() )
			return;

		currentFamiliar = Globals.ChaosInst<ChargeFamiliar>( ChargeFamiliar.Prefab, null, parentPlayer.transform.position, Quaternion.identity );
		// Prefixing the player's object name keeps each player's familiar distinguishable in the
		// scene.
		currentFamiliar.gameObject.name = parentPlayer.gameObject.name + currentFamiliar.gameObject.name;
		currentFamiliar.parentEntity = parentPlayer;
		currentFamiliar.parentTransform = parentPlayer.hurtBoxTransform;
		
		//Add this to the player's summons list and let it so we don't target it.
		parentPlayer.playerSummonsList.Add( currentFamiliar.gameObject );
		currentFamiliar.doNotTargetList = parentPlayer.playerSummonsList;

		currentFamiliar.HandleElement( currentElement );
	}
	
	public override void Deactivate()
	{
		//All of these fairies can currently stack (multiple entries in case). Just removes the one.
		if( currentFamiliar == null || !SetParentAsPlayer() )
			return;

		parentPlayer.playerSummonsList.Remove( currentFamiliar.gameObject );

		// Queuing the Dead state hands the familiar's end to its state machine; Object.Destroy is
		// the fallback.
		if( currentFamiliar.fsm != null && currentFamiliar.fsm.HasState( "Dead" ) )
			currentFamiliar.fsm.QueueChangeState( "Dead", false );
		else
			Object.Destroy( currentFamiliar.gameObject );
	}
}

public class FireChargeFamiliarItem : ChargeFamiliarItem
{
	public static string staticID = "FireChargeFamiliarItem";
	
	public FireChargeFamiliarItem() : base( staticID, ElementType.Fire ) {}
}

public class AirChargeFamiliarItem : ChargeFamiliarItem
{
	public static string staticID = "AirChargeFamiliarItem";
	
	public AirChargeFamiliarItem() : base( staticID, ElementType.Air ) {}
}

public class EarthChargeFamiliarItem : ChargeFamiliarItem
{
	public static string staticID = "EarthChargeFamiliarItem";
	
	public EarthChargeFamiliarItem() : base( staticID, ElementType.Earth ) {}
}

public class LightningChargeFamiliarItem : ChargeFamiliarItem
{
	public static string staticID = "LightningChargeFamiliarItem";
	
	public LightningChargeFamiliarItem() : base( staticID, ElementType.Lightning ) {}
}

public class WaterChargeFamiliarItem : ChargeFamiliarItem
{
	public static string staticID = "WaterChargeFamiliarItem";
	
	public WaterChargeFamiliarItem() : base( staticID, ElementType.Water ) {}
}

/// <summary>
/// Group item shared by the five familiar items; it carries only its ID and category.
/// </summary>
public class ChargeFamiliarGroupItem : GroupItem
{
	public static string staticID = "ChargeFamiliarGroupItem";
	
	public ChargeFamiliarGroupItem()
	{
		ID = staticID;
		category = Item.Category.Misc;
	}
}
