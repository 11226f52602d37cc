using UnityEngine;

public class ProjectileNegateShield : MonoBehaviour {
	#region Members: Static

	private static UnityEngine.GameObject prefab;
	public static UnityEngine.GameObject Prefab {
		get { 
			return prefab ?? ( prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/ProjectileNegateShield.prefab" ) );
		}
	}

	#endregion
	#region Members: Components, Properties

	// Components
	public NegateProjectiles negateScript;

	// Properties
	private Transform followTrans;

	#endregion
	#region Members: Other

	private bool destroyQueued;

	#endregion
	#region Methods: Unity

	void Start () {
		// Assign the event handler for when projectiles get negated
		negateScript.negateEventHandlers -= OnNegate;
		negateScript.negateEventHandlers += OnNegate;
	} // Start;

	void LateUpdate () {
		if ( destroyQueued )
			return;

		// Follow the given transform that spawned this effect
		if ( followTrans == null )
			Destroy();
		else transform.position = followTrans.position;
	} // LateUpdate;

	#endregion
	#region Methods: Public 

	public void Initialize( string givenCat, Transform givenTrans ) {
		negateScript.skillCategory = givenCat;
		followTrans = givenTrans;
	} // Initialize;
	
	/// <summary>
	/// Guarded so the handler is unsubscribed and Destroy called only once.
	/// </summary>
	public void Destroy () {
		if ( destroyQueued )
			return;
		destroyQueued = true;
		negateScript.negateEventHandlers -= OnNegate;

		// Destroy the gameobject
		Destroy( gameObject );
	} // Destroy;

	#endregion
	#region Methods: Private

	/// <summary>
	/// Fires once per negated projectile, emitting 15 particles each time.
	/// </summary>
	public void OnNegate ( Collider2D other, Projectile otherProjectile ) {
		// Emit a particle beneath the shield to signify the negation
		PoolManager.GetPoolItem<ParticleEffect>( "IcicleBreakEffect" ).Emit( 15, transform.position, FrozenOverlay.pEffectOverrides );
	} // OnNegate;

	#endregion
} // ProjectileNegateShield;
