/*
 * Negates projectiles with its own circle and box colliders, either on its own or shadowing
 * another attack. Enable turns on the negate script and, when given an attack, keeps that attack's
 * circle or box collider. Update then calls MimicAttack each frame to copy the collider's radius
 * or size, position, offset and enabled state. When the tracked attack becomes null, MimicAttack
 * calls Disable, which switches the colliders and scripts off and destroys the object while
 * destroyOnDisable is set.
 */
using UnityEngine;

public class ProjectileNegator : MonoBehaviour {
	#region Members: Static

	private static UnityEngine.GameObject _prefab = null;
	public static UnityEngine.GameObject Prefab {
		get {
			if ( _prefab == null )
			_prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/ProjectileNegator.prefab" );
			return _prefab;
		}
	}

	#endregion
	#region Fields: Components, Prefabs

	// Components
	public CircleCollider2D negateCircleCollider2D;
	public BoxCollider2D negateBoxCollider2D;
	public NegateProjectiles negateScript;

	#endregion
	#region Fields: Other

	// Settings
	public bool trackingAttack = false;
	public Attack mimicAttack;

	// Components
	private CircleCollider2D atkCircleCollider;
	private BoxCollider2D atkBoxCollider;
	private bool destroyOnDisable = true;

	#endregion
	#region Methods: Unity

	public void Disable() {
		negateCircleCollider2D.enabled = false;
		negateBoxCollider2D.enabled = false;
		negateScript.enabled = false;
		this.enabled = false;
		trackingAttack = false;
		if (destroyOnDisable) {
			Destroy( this.gameObject );
		}
	} // Disable;

	public void Update () {
		if ( trackingAttack ) 
			MimicAttack();
	} // Update;

	#endregion
	
	public void MimicAttack () {
		if ( mimicAttack == null ) {
			// If tracking an attack that was just destroyed, shutdown this system
			if ( trackingAttack )
				Disable();
			return;
		}

		// Set relevant values
		if ( atkCircleCollider != null ) {
			negateCircleCollider2D.radius = atkCircleCollider.radius;
			negateCircleCollider2D.transform.position = atkCircleCollider.transform.position;
			negateCircleCollider2D.offset = atkCircleCollider.offset;
			// Copying the enabled flag makes the negation collider follow the attack collider's on
			// and off state, not just its shape.
			negateCircleCollider2D.enabled = atkCircleCollider.enabled;
		} if ( atkBoxCollider != null ) {
			negateBoxCollider2D.size = atkBoxCollider.size;
			negateBoxCollider2D.transform.position = atkBoxCollider.transform.position;
			negateBoxCollider2D.offset = atkBoxCollider.offset;
			negateBoxCollider2D.enabled = atkBoxCollider.enabled;
		}
	}

	public void Enable ( Attack attack = null ) {
		this.negateScript.enabled = true;

		if ( attack == null ) 
			return;

		// Attack was given
		mimicAttack = attack;
		this.trackingAttack = true;

		// Get components from the other attack
		if ( mimicAttack.collider is CircleCollider2D )
			atkCircleCollider = (CircleCollider2D) mimicAttack.collider;
		if ( mimicAttack.collider is BoxCollider2D )
			atkBoxCollider = (BoxCollider2D) mimicAttack.collider;
	}
}
