/*
 * Runs a burst of outward pressure waves on top of the Wave base, widening each new wave's spacing
 * as the burst goes on, and can cut the burst short after a set number of hits. Start stops the
 * base spawn stopwatch and, when useMaxHitCount is set, hooks OnTargetHit onto every pooled wave
 * attack. FixedUpdate starts a wave each time its own spawn stopwatch fires. Once wavesElapsed
 * reaches maxWaveCount, it queues destruction. OnTargetHit forces that state early, and
 * DestroyWave unhooks the handlers.
 */
using UnityEngine;

public class PressureWave : Wave {
	#region Members: Static

	private static GameObject prefab;
	public static GameObject Prefab {
		get { 
			return prefab ?? ( prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/PressureWave.prefab" ) );
		}
	}

	private static ParticleSystemOverride _effectOverride;
	public static ParticleSystemOverride EffectOverride {
		get {
			if ( _effectOverride == null ) {
				_effectOverride = new ParticleSystemOverride();
				_effectOverride.sortingLayer = "Shadow";
				_effectOverride.startColor = new Color( 1f, 1f, 1f, 0.25f );
			}
			return _effectOverride;
		}
	}

	#endregion
	#region Members: Other

	// Settings
	public bool useMaxHitCount = true;
	int maxHitCount = 2;
	public float minSpeed = 1.5f,
				 maxSpeed = 2.5f;
	
	private int hitCounter = 0;
	
	// References
	private ParticleSystem currentPartSys;

	#endregion
	#region Methods: Overrides - Wave

	public override void Start () {
		base.Start();
		stopLayerMask = 0;
		ChaosStopwatch.Stop( spawnStopwatchID );
		
		// Subscribe to attack events, per the user settings
		if ( useMaxHitCount ) {
			for ( int i=0; i<wavePoolSize; i++ ) {
				// Removing before adding keeps a single subscription per attack if Start runs
				// again on reused pool entries.
				wavePoolAttacks[i].attackCollisionEventHandlers -= OnTargetHit;
				wavePoolAttacks[i].attackCollisionEventHandlers += OnTargetHit;
			}
		}
	} // Start;

	public override void FixedUpdate () {
		if ( destroyQueued )
			return;

		// Stop sending out waves
		if ( wavesElapsed >= maxWaveCount ) {
			destroyQueued = true;
			// Setting destroyQueued first makes every later FixedUpdate return at the top, so the
			// stop and the destroy timer start only once.
			destroyStopwatchID = ChaosStopwatch.Begin( destroyDelay, false, 0f, 0, 0 );
			StopWave(true);
			return;
		}

		// Check the stopwatches - look to see if we should 'spawn' a new wave
		if ( ChaosStopwatch.Check(spawnStopwatchID) ) {
			spawnStopwatchID = ChaosStopwatch.Begin( spawnRate, false, 0f, 0, 0 );
			ActivateWave();
		}
	} // FixedUpdate;

	public override void ActivateWave () {
		base.ActivateWave();
		// Spacing grows linearly with progress: with min 1.5, max 2.5 and wavesElapsed at 2 of 4,
		// the fraction 0.5 gives 2.0.
		calculatedSpacing = Mathf.Lerp( minSpeed, maxSpeed, wavesElapsed / (float) maxWaveCount );

		// Start Particle Systems
		currentPartSys = wavePoolTrans[waveCount].Find("DispersePartSys").GetComponent<ParticleSystem>();
		currentPartSys.Play();
		currentPartSys = wavePoolTrans[waveCount].Find("DropPartSys").GetComponent<ParticleSystem>();
		currentPartSys.Play();

		// Emit an explosion particle pointing outwards from the activation point
		PoolManager.GetPoolItem<ParticleEffect>( "SpinningAirBurst" ).Emit( 1, wavePoolTrans[waveCount].position, EffectOverride );

		// Play activation sounds
		SoundManager.PlayAudioWithDistance( "AirJet", activationPosition, null, 24f, 0.2f, SoundManager.StandardPitchRange * 0.6f );
		if ( wavesElapsed % 2 == 0 )
			SoundManager.PlayAudioWithDistance( "StandardSpinSingle", activationPosition, null, 24f, 0.2f, SoundManager.StandardPitchRange * 0.6f );
	} // ActivateWave;

	public override void DestroyWave () {
		for ( int i=0; i<wavePoolSize; i++ ) {
			if ( wavePoolAttacks[i] != null )
				wavePoolAttacks[i].attackCollisionEventHandlers -= OnTargetHit;
		}
		base.DestroyWave();
	} // DestroyWave;

	#endregion
	#region Methods: Private

	/// <summary>
	/// Counts every collision reported by a hooked wave attack. At maxHitCount (2) it sets
	/// wavesElapsed to maxWaveCount, so the next FixedUpdate ends the burst.
	/// </summary>
	private void OnTargetHit ( Collider2D col ) {
		hitCounter++;

		// Stop waves if we have reached the max
		if ( hitCounter >= maxHitCount ) 
			wavesElapsed = maxWaveCount;
	} // OnTargetHit;

	#endregion
} // PressureWave;
