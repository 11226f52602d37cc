using UnityEngine;
using System.Collections.Generic;
using Chaos.ListExtensions;

public class RelicWell : MonoBehaviour {	
	#region Members: Static

	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? ( prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/RelicWell.prefab" ) );
		}
	}

	#endregion
	#region Members: Current List

	private Dictionary<RelicInRange,ChaosQuickStopwatch> relicTimers;
	private Dictionary<RelicInRange,float> relicRangeDuration;

	private List<RelicInRange> itemsInRange,
							   itemsToRemove;

	private const float attractDelay = 1f, // The delay between an object entering and when we start attracting it to the well
						attractTime = 1f;  // The total time attracting the object to the well

	#endregion
	#region Members: Current, Other

	private Vector2 lootDropLocation;
	private int goldValue;
	public delegate void CollectRelicEventHandler ( int givenCost );
	public CollectRelicEventHandler collectRelicEventHandler;

	#endregion
	#region Methods: Unity

	void Start () {
		lootDropLocation = transform.position;
		itemsInRange 	    = new List<RelicInRange>(20);
		itemsToRemove 	    = new List<RelicInRange>(20);
		relicTimers 	    = new Dictionary<RelicInRange,ChaosQuickStopwatch>(20);
		relicRangeDuration = new Dictionary<RelicInRange,float>(20);
	}

	/// <summary>
	/// Nothing is tracked until an item enters the trigger; the Count check skips all work while
	/// the well is empty.
	/// </summary>
	public void Update () {
		// Return if we have not 'enabled' ourselves
		if ( itemsInRange.Count == 0 )
			return;

		// Items destroyed elsewhere are skipped in the loop and removed after it.
		itemsInRange.RemoveNullValues();

		// Go through each item in the range of the well and check their stopwatches
		for ( int i=0; i<itemsInRange.Count; i++ ) {
			RelicInRange nextRelicInRange = itemsInRange[i];
			if ( nextRelicInRange.item == null ) {
				itemsToRemove.Add( nextRelicInRange );
				continue;
			}
			// Add some time to see if the item is still in the area, otherwise don't start the attraction
			if ( relicRangeDuration[nextRelicInRange] < attractDelay ) {
				relicRangeDuration[nextRelicInRange] += Time.deltaTime;
				continue;
			}

			// Start attraction
			if ( !relicTimers[nextRelicInRange].IsRunning ) {
				relicTimers[nextRelicInRange].IsRunning = true;
				continue;
			}
			
			// Collect Relic
			else if ( Vector2.Distance( nextRelicInRange.item.transform.position, transform.position ) <= 1f ) {
				CollectRelic( nextRelicInRange.item );
				itemsToRemove.Add( nextRelicInRange );
			}
			// Attract
			else {
				// Attract and reset rigidbody velocity
				itemsInRange[i].item.rigidbody2D.MovePosition( Vector2.Lerp( itemsInRange[i].startPos, transform.position, Globals.GetSmoothLerpValue( relicTimers[nextRelicInRange].TimePercentage ) ) );
			}

			relicRangeDuration[nextRelicInRange] += Time.deltaTime;
		} // for End;
		
		// Remove relics from the list that have been picked up
		if ( itemsToRemove.Count > 0 ) {
			for ( int i=0; i<itemsToRemove.Count; i++ ) {
				itemsInRange.Remove( itemsToRemove[i] );
				relicRangeDuration.Remove( itemsToRemove[i] );
				relicTimers.Remove( itemsToRemove[i] );
			}
			itemsToRemove.Clear();
		}
	} // Update;

	/// <summary>
	/// Only child colliders named ItemHitBox whose parent carries an ItemDrop are accepted.
	/// </summary>
	public void OnTriggerEnter2D (Collider2D col) {
		// Return if we should be ignoring this collision
		if ( col.name != "ItemHitBox" || col.transform.parent == null )
			return;

		// Container script should contain a valid item id
		ItemDrop relicScript = col.transform.parent.GetComponent<ItemDrop>();
		if ( relicScript == null )
			return;

		// We've entered the well's radius
		var rirObject = new RelicInRange() { item = relicScript, startPos = relicScript.transform.position };
		itemsInRange.Add( rirObject );
		relicRangeDuration[rirObject] = 0f;
		relicTimers[rirObject] = new ChaosQuickStopwatch( attractTime );
	} // OnTriggerEnter2D;

	#endregion
	#region Methods: Private
	
	float costModifier = 0.4f;
	/// <summary>
	/// Gold is 40% of the item's price rounded up, tripled for the TokenCollector itself, or
	/// doubled if either player holds one: a price of 25 gives ceil(10) = 10, or 20 with the item
	/// held.
	/// </summary>
	private void CollectRelic ( ItemDrop givenID ) {
		if ( givenID == null || givenID.itemID == string.Empty )
			return;

		// Convert item into gold
		goldValue = Mathf.CeilToInt( LootManager.GetPrice(givenID.itemID) * costModifier );
		if ( givenID.itemID == "TokenCollector" )
			goldValue *= 3;
		else if ( Inventory.EitherPlayerHasItem("TokenCollector") )
			goldValue *= 2;

		LootManager.DropGold( lootDropLocation, goldValue );
		SoundManager.PlayAudio( "MenuBuy" );
		// The item is disabled after its gold drops so it cannot be collected twice.
		givenID.Disable();

		if ( collectRelicEventHandler != null )
			collectRelicEventHandler.Invoke( goldValue );
	} // CollectRelic;
	
	#endregion 

	#region Nested Classes

	public struct RelicInRange {
		public ItemDrop item;
		public Vector2 startPos;
	}

	#endregion
} // RelicWell;
