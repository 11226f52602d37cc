/*
 * Drops a barrage of rocks on an area. Start scales the attack to atkRadius, scatters cubes that
 * rise and then fall one after another, and starts an interval stopwatch. FixedUpdate uses that
 * stopwatch to switch the attack collider on and off. The object destroys itself when the interval
 * stopwatch reports Done or when the lifetime stopwatch stops. The cubes go with it, since they
 * are parented here.
 */
using UnityEngine;

public class RockBarrage : MonoBehaviour {
	#region Members: Static 

	private static GameObject prefab;
	public static GameObject Prefab{
		get {
			if ( prefab == null )
				prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/RockBarrage.prefab" );
			return prefab;
		}
	}

	#endregion
	#region Members: Settings

	// Size of the explosion location
	public float atkRadius = 2f;
	public int maxCubeCount = 8;

	// Duration of the instantiation
	private float lifeTime = 4f;
	// Number of 'waves' to strike the area
	public int maxHitCount = 8;
	// Time to wait in between strike
	public float hitInterval = 0.15f;

	#endregion
	#region Members: Other

	// Components
	public Attack attack;

	// Cache
	private EarthBossCube currentCube;
	private ChaosQuickStopwatch lifeStopwatch;
	private int hitStopwatchID;

	#endregion
	#region Methods: Unity

	void Start () {
		// Set Attack Size
		attack.transform.localScale = new Vector3( atkRadius, atkRadius, 1f );

		// Calculate Lifetime
		lifeTime = maxHitCount * hitInterval;

		// Create Lifetime Stopwatch
		lifeStopwatch = new ChaosQuickStopwatch( lifeTime * 1.2f );
		// lifeTime is the full strike run, 8 hits × 0.15 s = 1.2 s. The lifetime stopwatch gets
		// 20% more (1.44 s) as a backstop in case the hit stopwatch has not finished first.
		lifeStopwatch.IsRunning = true;

		// Create Hit Stopwatch
		hitStopwatchID = ChaosStopwatch.Begin( hitInterval, true, hitInterval, maxHitCount, 0 );

		// Set Cube Settings
		for ( int i=0; i<maxCubeCount; i++ ) {
			currentCube = Globals.ChaosInst<EarthBossCube>( EarthBossCube.Prefab, null, transform.position + (Vector3) (Random.insideUnitCircle * Random.Range( atkRadius * 0.7f, atkRadius * 0.8f ) ) );
			currentCube.riseTimeMin = 0.05f;
			currentCube.riseTimeMax = 0.1f;
			currentCube.endHeightMin = 2f;
			currentCube.endHeightMax = 3.5f;
			currentCube.autoDrop = true;
			// Drops are staggered over the first 70% of the lifetime. With the defaults, cube i
			// waits 1.2 × 0.7 × i / 8, so cube 0 drops at once and cube 7 after 0.735 s.
			currentCube.dropDelay = lifeTime * 0.7f * i / maxCubeCount;
			currentCube.transform.SetParent(this.transform);
			currentCube.useSmallCrack = true;
		

			// Emit explosion dirt
			var dir = Globals.GetRotationVector( Vector3.up ).z;
			PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst( 10, dir, 0.75f, -1f, 1.5f, currentCube.transform.position );
		}
	}

	void FixedUpdate () {
		if ( lifeStopwatch.IsRunning == false ) {
			Disable();
			return;
		}

		// Update Hit Stopwatch
		switch ( ChaosStopwatch.CheckInterval(hitStopwatchID, true) ) {
		case StopwatchState.Running:
			attack.collider.enabled = true;
			break;
		case StopwatchState.Ready:
			attack.collider.enabled = false;
			break;
		case StopwatchState.Done:
			Disable();
			break;
		}
	}

	#endregion
	#region Methods: Private

	private void Disable () {
		Destroy( gameObject );
	}

	#endregion
}
