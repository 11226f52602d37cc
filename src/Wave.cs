/*
 * Spawns a moving wave as a row of pooled prefab instances placed one step apart, on a timer.
 * Awake loads the prefab. Start builds the pool and calls InitStartCalculations. FixedUpdate polls
 * the spawn stopwatch, so each Ready tick activates the next slot and a Done result queues
 * destruction. Waves that clash through their collision detectors trade damage and may stop.
 * ResetWave clears the state and restarts the same pool without building it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wave : MonoBehaviour
{
	public string prefabFilePath = string.Empty;
	public GameObject prefab;
	public int maxWaveCount = 5;
	public int wavePoolSize = 5;

	public Vector2 origin;
	public Vector2 moveVector, lastWavePosition;
	[HideInInspector] public Vector2 activationPosition;

	/// <summary>
	/// Pool slot index, kept modulo wavePoolSize and advanced before use. With a pool of 5 the
	/// first wave takes slot 1, the fifth takes slot 0 and the sixth reuses slot 1.
	/// </summary>
	protected int waveCount;
	/// <summary>
	/// Counts every activation attempt, including one blocked by the stop layer, because
	/// ActivateWave increments it before the layer check.
	/// </summary>
	public int wavesElapsed;

	public bool lerpSpacing;
	public float lerpSpacingTime = 1f;
	protected int lerpStopwatchID = -1;
	public float initSpawnRate;
	public float initSpacing = 1f;
	public float spacing = 1f;
	protected float calculatedSpacing = 1f;
	public float spawnRate = 1f;
	public int spawnStopwatchID = -1;
	public bool spawnAtOrigin;

	public Transform spawnTransform;

	public string waveSkillCategory = string.Empty;
	public string waveSkillID = string.Empty;
	public int waveSkillLevel = -1;
	public bool waveIsUltimate;
	public AttackInfo waveAtkInfo;
	protected bool destroyQueued;
	public float destroyDelay = 1f;
	protected int destroyStopwatchID = -1;
	protected int destroySequenceStopwatchID = -1;
	public bool destroyWaveOnStop = true;
	public bool destroyInSequence;
	protected bool destroySequenceStarted;

	public bool playSoundOnce;
	protected bool soundPlayed;
	public string waveAnimName = string.Empty;
	public string waveSoundID = string.Empty;
	public bool ignoreSoundTimeRestriction = true;
	[HideInInspector] public int stopLayerMask;
	[HideInInspector] public bool hitStopLayerMask;
	protected bool layerMaskHit;
	protected float layerMaskRadius = 0.125f;

	protected Transform[] wavePoolTrans;
	protected Animator[] wavePoolAnims;
	protected Attack[] wavePoolAttacks;
	protected GameObject[] wavePoolColDetectors;
	protected bool setToDestroy; // track wave destroy status (preventing Destroy Crash)
	protected bool stopSpawning;
	public bool persistentWaves;

	public bool homing; // should this wave home into nearby targets
	public bool autoTarget;
	public float homingRange = 5;
	public int homingBias = 5;
	protected TargetInfo targetInfo;
	[HideInInspector] public Transform targetTrans;
	[HideInInspector] public List<GameObject> targetGroup;
	[HideInInspector] public List<GameObject> ignoreGroup;
	[HideInInspector] public GameObject parentObject;
	public float homingDelay;
	private int homingStopwatchID;
	protected Vector2 homingVector; // calculated direction

	public bool loseDamageOnCollisions = true;
	public bool stopWaveOnHit;
	protected bool collisionOccurred;
	public bool spawnWaveThroughStopLayermask;
	public bool ignoreWaveCollisions;
	public bool waveCollideOnlyAtHead = true;
	public float collisionDetectRadius = 0.5f;
	private GameObject waveColliderDetector;

	public int calculatedDamage;

	public delegate void WaveStartEventHandler( Wave wave );
	public static WaveStartEventHandler globalWaveStartEventHandlers;

	public delegate void StopWaveEventHandler( Wave wave );
	public StopWaveEventHandler stopWaveEventHandler;

	private Wave otherWave;

	[HideInInspector]
	public bool IsSpawning
	{
		get { return !stopSpawning; }
	}

	#region Initialization

	/// <summary>
	/// Returns false only when no prefab is assigned and the path is empty; otherwise it keeps the
	/// assigned prefab or loads one from the path.
	/// </summary>
	public virtual bool LoadPrefab()
	{
		if ( prefab == null )
		{
			if ( prefabFilePath == string.Empty ) return false;
			prefab = ChaosBundle.Get( prefabFilePath );
		}
		return true;
	}


	public virtual void Awake()
	{
		if ( !LoadPrefab() )
		{
			// The object is deactivated before any pool exists.
			gameObject.SetActive( false );
			return;
		}

		moveVector = Vector2.zero;
		stopLayerMask = ChaosCollisions.layerAll;
		hitStopLayerMask = false;

		// In head-only mode a single detector sits under the wave itself. Otherwise Start gives
		// each pooled instance its own detector.
		if ( waveCollideOnlyAtHead && !ignoreWaveCollisions ) waveColliderDetector = CreateWaveCollisionDetector( transform );
	}

	public virtual GameObject CreateWaveCollisionDetector( Transform parentTrans )
	{
		WaveCollisionDetector detector = Globals.ChaosInst<WaveCollisionDetector>( WaveCollisionDetector.Prefab, parentTrans, transform.position );
		// Removing before adding keeps OnWaveCollision subscribed once, even if this runs again
		// for the same detector.
		detector.waveCollisionEventHandler -= OnWaveCollision;
		detector.waveCollisionEventHandler += OnWaveCollision;
		detector.parentWave = this;
		detector.GetComponent<CircleCollider2D>().radius = collisionDetectRadius;
		return detector.gameObject;
	}


	public virtual void Start()
	{
		// Global listeners run before origin and the pools are set up.
		if ( globalWaveStartEventHandlers != null ) globalWaveStartEventHandlers( this );

		origin = transform.position;
		wavePoolTrans = new Transform[wavePoolSize];
		wavePoolAnims = new Animator[wavePoolSize];
		wavePoolAttacks = new Attack[wavePoolSize];
		wavePoolColDetectors = new GameObject[wavePoolSize];

		GameObject obj;
		// Every pooled Attack reports this wave's object as its attacker.
		int parentID = gameObject.GetInstanceID();
		for ( int i = 0; i < wavePoolSize; i++ )
		{
			obj = Instantiate( prefab, transform.position, Quaternion.identity, transform );
			wavePoolTrans[i] = obj.transform;
			wavePoolAnims[i] = obj.GetComponent<Animator>();
			wavePoolAttacks[i] = obj.GetComponentInChildren<Attack>();
			if ( wavePoolAttacks[i] != null )
			{
				wavePoolAttacks[i].attackCollisionEventHandlers -= HandleCollision;
				wavePoolAttacks[i].attackCollisionEventHandlers += HandleCollision;
				wavePoolAttacks[i].AttackerObjID = parentID;
			}

			// Instances start inactive; ActivateWave enables them one at a time.
			obj.SetActive( false );

			if ( !waveCollideOnlyAtHead && !ignoreWaveCollisions ) wavePoolColDetectors[i] = CreateWaveCollisionDetector( obj.transform );
		}

		InitStartCalculations();
	}


	public virtual void InitStartCalculations()
	{
		calculatedSpacing = lerpSpacing ? initSpacing : spacing;
		// The lerp duration includes initSpawnRate, so interpolation time starts counting during
		// the first spawn delay.
		if ( lerpSpacing ) lerpStopwatchID = ChaosStopwatch.Begin( lerpSpacingTime + initSpawnRate );
		// Sets up the first step. With spawnAtOrigin the first wave lands exactly on the
		// transform. With spacing 1, initSpacing 1 and no lerp, it lands one moveVector from the
		// transform.
		lastWavePosition = (Vector2)transform.position + ( spawnAtOrigin ? -moveVector * calculatedSpacing : initSpacing > 0 ? -moveVector * ( spacing - initSpacing ) : Vector2.zero );

		SetSkillData( waveSkillCategory, waveSkillID, waveSkillLevel, waveIsUltimate, true );

		// The stopwatch takes initSpawnRate as the first delay, spawnRate as the interval and
		// maxWaveCount as the count; FixedUpdate polls it.
		spawnStopwatchID = ChaosStopwatch.Begin( initSpawnRate, true, spawnRate, maxWaveCount );

		// A zero bias is excluded because GetHomingVector divides by homingBias.
		if ( homing && homingBias != 0 ) InitHomingVars();
	}


	public virtual void InitHomingVars()
	{
		homingVector = moveVector;
		homingStopwatchID = ChaosStopwatch.Begin( homingDelay );
	}


	public virtual void SetSkillData( string skillCategory, string skillID, int skillLevel = -1, bool isUltimate = false, bool apply = false )
	{
		waveSkillCategory = skillCategory;
		waveSkillID = skillID;
		waveSkillLevel = skillLevel;
		waveIsUltimate = isUltimate;

		// When no skill data is found, calculatedDamage keeps its previous value; a missing
		// "damage" key yields -1.
		StatData skillData = StatManager.GetSkillData( waveSkillCategory, waveSkillID );
		if ( skillData != null )
		{
			calculatedDamage = skillData.GetValue<int>( "damage", -1 );
		}

		// ApplySkillData walks wavePoolAttacks, so apply needs Start to have built the pool.
		if ( apply ) ApplySkillData();
	}


	public virtual void ApplySkillData()
	{
		for ( int i = 0; i < wavePoolAttacks.Length; i++ )
		{
			if ( wavePoolAttacks[i] == null ) continue;

			wavePoolAttacks[i].SetAttackInfo( waveSkillCategory, waveSkillID, waveSkillLevel, waveIsUltimate );

			// Only the first non-null attack's info is copied.
			if ( waveAtkInfo == null ) waveAtkInfo = new AttackInfo( wavePoolAttacks[i].atkInfo );
		}
	}


	public virtual void ApplyDamageOverride( int damageOverride )
	{
		// Waves that don't lose damage ignore every override.
		if ( !loseDamageOnCollisions )
		{
			return;
		}

		calculatedDamage = damageOverride;

		// kill wave if it will end up at <= 0
		if ( calculatedDamage <= 0 )
		{
			calculatedDamage = 0;
			StopWave();
			// Setting destroyQueued halts FixedUpdate's spawning and lets Update keep calling
			// DestroyWave.
			destroyQueued = true;
			DestroyWave();
		}

		// The pool is null when this runs before Start.
		if ( wavePoolAttacks != null )
		{
			for ( int i = 0; i < wavePoolAttacks.Length; i++ )
			{
				if ( wavePoolAttacks[i] == null ) continue;

				wavePoolAttacks[i].damageOverride = calculatedDamage;
			}
		}
	}


	public virtual void ChangeInterval( float newInterval, int newMax = -1, float newInit = -1.0f )
	{
		spawnRate = newInterval;
		// The remaining count defaults to what is left of maxWaveCount. With a max of 5 and 2
		// elapsed, 3 more remain. A newInit of zero or less starts the first tick with no delay.
		spawnStopwatchID = ChaosStopwatch.Begin( newInit > 0 ? newInit : 0, true, spawnRate, newMax > 0 ? newMax : maxWaveCount - wavesElapsed );
	}

	#endregion

	#region Update

	public virtual void Update()
	{
		// This repeats every frame once the delay passes, so a sequenced destroy can advance one
		// column per tick.
		if ( destroyQueued && ChaosStopwatch.Check( destroyStopwatchID ) )
		{
			DestroyWave();
		}
	}


	public virtual void FixedUpdate()
	{
		if ( destroyQueued ) return;
		if ( lerpSpacing ) HandleLerpSpacing();

		switch ( ChaosStopwatch.CheckInterval( spawnStopwatchID, true ) )
		{
		case StopwatchState.Running:
			return;
		case StopwatchState.Ready:
			// While stopped, Ready ticks are still consumed. The count therefore still reaches
			// Done, which then queues destruction.
			if ( stopSpawning ) return;
			ActivateWave();
			break;
		case StopwatchState.Done:
			destroyQueued = true;
			destroyStopwatchID = ChaosStopwatch.Begin( destroyDelay );
			StopWave();
			break;
		}
	}

	#endregion

	#region Behavior

	public virtual void DestroyWave()
	{
		ChaosStopwatch.Stop( destroyStopwatchID );

		if ( destroyInSequence && !destroySequenceStarted )
		{
			// The sequence has no delay, one tick per spawnRate and one tick per pool slot.
			destroySequenceStopwatchID = ChaosStopwatch.Begin( 0, true, spawnRate, wavePoolSize );
			destroySequenceStarted = true;
		}

		switch ( ChaosStopwatch.CheckInterval( destroySequenceStopwatchID, true ) )
		{
		case StopwatchState.Running:
			break;
		case StopwatchState.Ready:
			// Columns are removed starting one past the last used slot, in the order the pool was
			// filled. If the last spawn used slot 3 of 5, the order is 4, 0, 1, 2, 3.
			waveCount++;
			waveCount %= wavePoolSize;
			DestroyColumn( waveCount );
			break;
		case StopwatchState.Done:
			if ( !setToDestroy && gameObject != null )
			{
				// The flag keeps repeated calls from destroying or disabling the object twice.
				setToDestroy = true;

				if ( destroyWaveOnStop ) Destroy( gameObject );
				else gameObject.SetActive( false );
			}
			break;
		}

		// Unsubscribes on every call, so pooled attacks no longer stop the wave after destruction
		// begins.
		for ( int i = 0; i < wavePoolSize; i++ ) if ( wavePoolAttacks[i] != null ) wavePoolAttacks[i].attackCollisionEventHandlers -= HandleCollision;
	}


	public virtual void DestroyColumn( int waveCount )
	{
		// Destroy if it's not already
		if ( wavePoolTrans[waveCount] != null )
		{
			if ( destroyWaveOnStop ) Destroy( wavePoolTrans[waveCount].gameObject );
			else wavePoolTrans[waveCount].gameObject.SetActive( false );
		}
	}


	public virtual void HandleLerpSpacing()
	{
		// Clears lerpSpacing once the timer finishes, which stops FixedUpdate calling this method.
		lerpSpacing = !ChaosStopwatch.Check( lerpStopwatchID );
		// The squared remaining fraction eases spacing from initSpacing toward spacing. Mathf.Lerp
		// clamps t, so spacing holds at initSpacing while the remaining time exceeds
		// lerpSpacingTime. With initSpacing 0.5, spacing 1 and half the time left, t is 0.25 and
		// spacing is 0.875.
		calculatedSpacing = Mathf.Lerp( spacing, initSpacing, Mathf.Pow( ChaosStopwatch.GetRemainingTime( lerpStopwatchID ) / lerpSpacingTime, 2 ) );
	}


	public virtual void ActivateWave()
	{
		wavesElapsed++;
		waveCount++;
		waveCount %= wavePoolSize;

		// After homingDelay, homing replaces moveVector, so later steps and knockback follow the
		// new heading.
		if ( homing && ChaosStopwatch.Check( homingStopwatchID ) ) moveVector = GetHomingVector( lastWavePosition );

		// Spawn next wave
		if ( spawnTransform == null )
		{
			activationPosition = lastWavePosition + moveVector * calculatedSpacing;
		}
		else // spawn wave at assigned transform
		{
			activationPosition = spawnTransform.position;
			// A fixed spawn point overrides spacing, and the direction is derived from the
			// previous position.
			moveVector = ( activationPosition - lastWavePosition ).normalized;
		}
		lastWavePosition = activationPosition;

		// check for stop layer hit
		layerMaskHit = !Globals.IsCircleClear( activationPosition, layerMaskRadius, stopLayerMask );
		hitStopLayerMask = false;

		if ( layerMaskHit )
		{
			hitStopLayerMask = !spawnWaveThroughStopLayermask;
			// With spawnWaveThroughStopLayermask, spawning continues, but this position is
			// skipped. lastWavePosition and the slot index have already moved, so the next wave
			// lands beyond the blocked spot.
			StopWave( !spawnWaveThroughStopLayermask );
			return;
		}

		// The head detector follows the newest column.
		if ( waveCollideOnlyAtHead && waveColliderDetector != null ) waveColliderDetector.transform.position = activationPosition;

		// => Spawn next wave
		wavePoolTrans[waveCount].position = activationPosition;
		wavePoolTrans[waveCount].gameObject.SetActive( true );

		if ( wavePoolAttacks[waveCount] != null )
		{
			wavePoolAttacks[waveCount].knockbackOverwriteVector = moveVector;
		}
		if ( wavePoolAnims[waveCount] != null && waveAnimName != string.Empty )
		{
			// Restarting at normalized time 0 replays the animation on reused instances.
			wavePoolAnims[waveCount].Play( waveAnimName, -1, 0 );
		}
		if ( waveSoundID != string.Empty )
		{
			// With playSoundOnce, only the first successful activation plays the sound.
			if ( !playSoundOnce || !soundPlayed )
			{
				soundPlayed = true;
				SoundManager.PlayAudioWithDistance( waveSoundID, activationPosition, null, 24, -1.0f, SoundManager.StandardPitchRange, ignoreSoundTimeRestriction );
			}
		}
	}

	#endregion

	#region Compute/Handle

	public virtual Vector2 GetHomingVector( Vector2 wavePosition )
	{
		if ( autoTarget )
		{
			targetInfo = Entity.GetClosestTarget( targetGroup, wavePosition, homingRange, false, ignoreGroup, parentObject );
			if ( targetInfo != null ) targetTrans = targetInfo.transform;
		}

		// Blends the old heading with the direction to the target, or with moveVector when no
		// target is set. With bias 5 the new heading is four fifths old and one fifth new.
		homingVector = ( ( ( homingVector * ( homingBias - 1 ) ) + ( ( targetTrans != null ) ? (Vector2)targetTrans.position - wavePosition : moveVector ).normalized ) / homingBias );
		return homingVector;
	}


	public virtual void HandleCollision( Collider2D other )
	{
		// Only the first hit stops the wave.
		if ( !collisionOccurred && stopWaveOnHit )
		{
			collisionOccurred = true;
			StopWave();
		}
	}


	public virtual void OnWaveCollision( Collider2D other )
	{
		// The other wave is read two levels above the collider, which matches a detector under a
		// pooled instance. Colliders directly under this wave are skipped.
		if ( ( ignoreWaveCollisions || !loseDamageOnCollisions || ( stopSpawning && !persistentWaves ) ) || other.transform == null || other.transform.parent == null || other.transform.parent.parent == null || other.transform.parent.parent == transform ) return;

		otherWave = other.transform.parent.parent.GetComponent<Wave>();
		// Waves of the same category never clash, and two player waves clash only with pvp on.
		if ( otherWave == null || otherWave.waveSkillCategory == waveSkillCategory || otherWave.ignoreWaveCollisions || ( !GameController.pvpOn && waveSkillCategory.Contains( "Player" ) && otherWave.waveSkillCategory.Contains( "Player" ) ) || otherWave.stopSpawning && !otherWave.persistentWaves ) return;

		// Damages are traded. Ten against six leaves this wave with 4, and the other gets -4 and
		// is stopped and destroyed. Equal damage destroys both.
		int newDamage = calculatedDamage - otherWave.calculatedDamage;
		ApplyDamageOverride( newDamage );
		otherWave.ApplyDamageOverride( -newDamage );

		// play various effects on clash
		PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(
			HitSparkType.Large,
			lastWavePosition,
			lastWavePosition );

		HandleCollision( other );
	}


	public virtual void StopWave( bool stop = true )
	{
		// Passing false resumes spawning and fires no event.
		stopSpawning = stop;

		if ( stop && stopWaveEventHandler != null ) stopWaveEventHandler( this );
	}


	public virtual void OnNegate()
	{
		StopWave();

		// destroy this wave if this is the first wave (there's nothing behind this wave)
		if ( wavesElapsed == 1 )
		{
			// A wave with only one column has nothing behind it, so it is destroyed at once.
			destroyQueued = true;
			DestroyWave();
		}
	}

	#endregion

	#region Reset

	public virtual void ResetWave()
	{
		// Cleared before DestroyWave, and destroySequenceStarted is reset afterwards, so a later
		// sequenced destroy starts a new timer.
		destroySequenceStopwatchID = (-1);

		DestroyWave();

		destroyQueued = false;
		destroySequenceStarted = false;
		soundPlayed = false;
		hitStopLayerMask = false;
		layerMaskHit = false;

		setToDestroy = false;
		stopSpawning = false;
		collisionOccurred = false;

		waveCount = 0;
		wavesElapsed = 0;

		// The existing pool is reused; only the timers and positions are recomputed.
		InitStartCalculations();
		gameObject.SetActive( true );
	}

	#endregion
}
