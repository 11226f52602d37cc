/*
 * A wave attack that, on each segment activation, moves a dragon head one spacing step ahead,
 * plays a chomp animation, and spawns crack, dust, shake and particle effects at the current pool
 * segment. Start caches each segment's sprite rotator and hooks OnTargetHit onto each segment's
 * attack. Hits on entities that ignore knockback or grab slow the wave, and a blocked next
 * position halts it. Once moveVector is zero the head is hidden and ExplodeHead emits its debris a
 * single time, guarded by headExploded.
 */
using UnityEngine;

public class DragonStomp : Wave
{
	private static GameObject wavePrefab;

	private Animator anim;
	private Transform dragonHeadTrans;
	private Transform[] spriteRotatorTrans;

	private Vector2 nextWavePosition;
	private bool headExploded;
	private float angleModifier = 0.5f;
	private bool isFlipped;
	private Vector3 flipVector;
	private bool moveStopped;

	[HideInInspector]
	public bool forceSlow;

	public static GameObject Prefab { get { return wavePrefab ?? (wavePrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/DragonStomp.prefab")); } }

	public override void Start()
	{
		base.Start();
		anim = GetComponent<Animator>();
		dragonHeadTrans = transform.Find("DragonHead");
		lastWavePosition = transform.position;

		spriteRotatorTrans = new Transform[wavePoolSize];
		for (int i = 0; i < wavePoolSize; i++)
		{
			spriteRotatorTrans[i] = wavePoolTrans[i].Find("SpriteRotator");
		}

		// Decided once from the starting direction; later changes to moveVector never re-evaluate
		// it.
		isFlipped = moveVector.x < 0;

		for (int i = 0; i < wavePoolSize; i++)
		{
			if (wavePoolAttacks[i] != null)
			{
				// Removing before adding keeps a repeated Start from registering the handler twice
				// on the same attack.
				wavePoolAttacks[i].entityCollisionEventHandlers -= OnTargetHit;
				wavePoolAttacks[i].entityCollisionEventHandlers += OnTargetHit;

				if (forceSlow)
				{
					wavePoolAttacks[i].knockbackMultiplierOverride = 5f;
				}
			}
		}
	}

	public override void StopWave(bool stop = true)
	{
		if (stop)
		{
			anim.Play("Hidden", -1, 0.0f);
			ExplodeHead();
		}
	}

	public override void DestroyWave()
	{
		for (int i = 0; i < wavePoolSize; i++)
		{
			if (wavePoolAttacks[i] != null)
			{
				wavePoolAttacks[i].entityCollisionEventHandlers -= OnTargetHit;
			}
		}

		base.DestroyWave();
	}

	public void ExplodeHead()
	{
		// The flag makes the debris burst happen once, even though StopWave and the zero-vector
		// branch of ActivateWave can both call this.
		if (headExploded) { return; }

		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(1, wavePoolTrans[waveCount].transform.position, RockMedDebrisEmitter.SmallCircleExplosionOverride);
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, wavePoolTrans[waveCount].transform.position, RockDebrisEmitter.CircleExplosionOverride);
		headExploded = true;
	}

	public override void ActivateWave()
	{
		if (stopSpawning) { return; }

		// Computed from the previous segment before base.ActivateWave runs, so the head lands
		// where the next segment is expected.
		nextWavePosition = lastWavePosition + (moveVector * calculatedSpacing);
		// Zeroing moveVector here sends this activation into the hidden-head branch below; the
		// moveStopped check avoids repeating the probe once halted.
		if (!moveStopped && !Globals.IsCircleClear(nextWavePosition, 0.125f, stopLayerMask)) { StopMovement(); }
		base.ActivateWave();

		if (moveVector != Vector2.zero)
		{
			dragonHeadTrans.position = nextWavePosition;
			dragonHeadTrans.localEulerAngles = Globals.GetRotationVector(moveVector);

			FacingDirection direction = Globals.GetPrimaryDirection(moveVector);
			if (direction == FacingDirection.Up || direction == FacingDirection.Down)
			{
				anim.Play("ChompUp", -1, 0.0f);
			}
			else
			{
				anim.Play("Chomp", -1, 0.0f);
			}
		}
		else
		{
			anim.Play("Hidden", -1, 0.0f);
			ExplodeHead();
		}

		if (isFlipped)
		{
			// Mirrors the segment horizontally for leftward waves and copies the same scale onto
			// the head.
			flipVector = wavePoolTrans[waveCount].localScale;
			flipVector.x *= -1;
			wavePoolTrans[waveCount].localScale = flipVector;
			dragonHeadTrans.localScale = flipVector;
		}

		FloorCrackEmitter floorCrackEffect = PoolManager.GetPoolItem<FloorCrackEmitter>();
		floorCrackEffect.Emit(1, wavePoolTrans[waveCount].position);

		// Tilts the sprite between up and right by half the horizontal component: x = 0 keeps it
		// upright, and x = 1 gives a lerp factor of 0.5, halfway toward right.
		spriteRotatorTrans[waveCount].localEulerAngles = Globals.GetRotationVector(Vector2.Lerp(Vector2.up, Vector2.right, Mathf.Abs(moveVector.x) * angleModifier));
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.5f, 5f, -1f, wavePoolTrans[waveCount].position);
		CameraController.ShakeCamera(0.25f);
		PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(1, wavePoolTrans[waveCount].position);
	}

	private void OnTargetHit(Entity givenEnt)
	{
		// After stopping, further hits are ignored, as are entities with no health.
		if (moveStopped || givenEnt == null || givenEnt.health == null) { return; }
		if (givenEnt.health.IgnoreKnockback || givenEnt.health.ignoreGrab)
		{
			// A unit-length vector becomes 0.35 (squared 0.1225, still moving), then 0.1225
			// (squared about 0.015, below 0.05), so the second such hit stops it.
			moveVector *= 0.35f;
			if (moveVector.sqrMagnitude < 0.05f) { StopMovement(); }
		}
	}

	private void StopMovement()
	{
		moveStopped = true;
		moveVector = Vector2.zero;
	}
}
