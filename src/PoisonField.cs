/*
 * Spawns poison strikes on nearby enemies for an owning entity. Initialize must supply the entity
 * and the attack category and ID first, since Update does nothing while the parent is null. Each
 * Update that gets past the stopwatch gate, with the parent neither dead nor paused, rolls a 7.5%
 * chance. On success it gathers enemies within the radius measured in Awake and places one circle
 * attack on a randomly chosen one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoisonField : MonoBehaviour {
	#region Members: Components, Properties

	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? ( prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/PoisonField.prefab" ) );
		}
	}

	#endregion
	#region Members: Categories, IDs

	private Entity parentEntity;

	#endregion
	#region Members: Other

	private Vector2 atkPosition;
	private float atkRadius,
				  atkChance = 0.075f;
	private string atkCategory,
				   atkID;
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
	private List<GameObject> targetList = new List<GameObject>();

	#endregion
	#region Methods: Unity

	void Awake () {
		// Get Radius
		atkRadius = transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite.bounds.max.x;
		// The radius is the sprite's right bound times the object's x scale. A flipped scale makes
		// the product negative, so the sign is dropped: a bound of 0.5 at scale -3 gives 1.5.
		atkRadius *= transform.localScale.x;
		if ( atkRadius < 0 ) 
			atkRadius *= -1;
	}

	void Update () {
		if ( atkStopwatch.IsRunning || parentEntity == null || 
			 parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.fsm.currentStateName.Contains("Paused") ) 
			return;
		atkStopwatch.IsRunning = true;

		// Only spawn attack at random chance
		if ( Random.value > atkChance ) 
			return;

		// Get potential targets
		targetList = Entity.GetAllTargetsInRange( GameController.enemies, transform.position, atkRadius, false, null, null, false, 0 );
		if ( targetList.Count == 0 )
			return;

		// Spawn Attack
		atkPosition = targetList[Random.Range(0,targetList.Count)].transform.position;
		PoolManager.GetPoolItem<AttackGeneric>().CircleAttack( atkPosition, atkCategory, atkID, 1, false );

		// Clear List
		targetList.Clear();
	} // Update;

	#endregion
	#region Methods: Public

	public void Initialize ( Entity givenEnt, string givenCat, string givenID ) {
		parentEntity = givenEnt;
		atkCategory = givenCat;
		atkID = givenID;
	} // Initialize;

	#endregion
} // PoisonField;
