/*
 * Grows a sand blast's box hitbox upward over a quarter second, then turns it off and destroys the
 * object half a second later. Awake caches the Attack on the AttackBox child and its box collider,
 * and the box keeps the prefab's width throughout.
 */
using UnityEngine;

public class SandBlast : MonoBehaviour {
	#region Members: Static

	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? ( prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/SandBlast.prefab" ) );
		}
	}

	#endregion
	#region Members: Components, Properties

	[HideInInspector]
	public Attack attack;
	private BoxCollider2D attackBox;

	#endregion
	#region Members: Other

	// Private
	private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch( 0.25f );
	private float sizeLerpValue;
	private Vector2 attackBoxSize;
	private Vector2 attackBoxOffset;
	private bool attackEnded;

	#endregion
	#region Methods: Unity

	void Awake () {
		// Grab Components
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		attackBox = attack.gameObject.GetComponent<BoxCollider2D>();

		// Grab Start Size
		attackBoxSize = attackBox.size;
		attackBoxOffset = Vector2.zero;
	}

	void Start () {
		attackStopwatch.IsRunning = true;
	}

	void FixedUpdate () {
		if ( attackEnded ) 
			return;

		// Update Size
		if ( attackStopwatch.IsRunning ) {
			sizeLerpValue = attackStopwatch.TimePercentage;
			attackBoxSize.y = Mathf.Lerp( 0.1f, 3f, sizeLerpValue );
			attackBox.size = attackBoxSize;
			// The offset rises with the height so the box extends upward from about a fixed base:
			// at 50% the height is 1.55 and the offset 0.75.
			attackBoxOffset.y = Mathf.Lerp( 0f, 1.5f, sizeLerpValue );
			attackBox.offset = attackBoxOffset;
		} 

		// Disable Attack
		else {
			// attackEnded stops later FixedUpdates from calling Destroy again.
			attackEnded = true;
			attackBox.enabled = false;
			Destroy( gameObject, 0.5f );
		}
	}

	#endregion
}
