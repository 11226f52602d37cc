/*
 * Runs an ice sword that orbits trackTrans, pointing outward, until it has hit seven times or is
 * reset. Awake hooks IncrementHitCounter onto attack collisions, and Start attaches a snow effect
 * that follows the sword. Resetting an empowered sword the first time doesn't end it. Instead it
 * launches outward at 32 speed for 0.25 s with wall and projectile collisions restored. The next
 * reset ends it with a shatter effect. One static audio source is shared by all swords, so only
 * one orbit loop plays at a time.
 */
using UnityEngine;

public class SwordStorm : Projectile
{
	private static GameObject prefab;
	private ParticleEffect snowEffect;
	/// <summary>
	/// This limit is static, so every sword ends at the same hit count.
	/// </summary>
	private static int maxHitCount = 7;
	[HideInInspector]
	public Movement movement;
	[HideInInspector]
	public Transform trackTrans;
	private int hitCount;
	private Vector3 pointingVector;
	public bool isEmpowered;
	private bool isReleased;
	private static AudioSource swordAudioSource;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/SwordStorm.prefab"));
		}
	}
	public override void Awake()
	{
		base.Awake();
		movement = GetComponent<Movement>();
		// Removing the handler before adding it keeps it registered only once.
		attackBox.attackCollisionEventHandlers -= IncrementHitCounter;
		attackBox.attackCollisionEventHandlers += IncrementHitCounter;
	}

	public override void Start()
	{
		base.Start();
		snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
		snowEffect.reqFollowTrans = true;
		snowEffect.followTransform = transform;
		snowEffect.followOffset = base.transform.position - transform.TransformPoint(transform.localPosition + Vector3.up * 1.5f);
		// Only the direction of the computed offset is kept, scaled to length 1.
		snowEffect.followOffset = snowEffect.followOffset.normalized;
		snowEffect.Play(2f, null, null, lifeTime, null, null, 0f, true);
	}

	public override void Update()
	{
		base.Update();
		if ((trackTrans == null) || isReleased)
		{
			// After release the sword stops orbiting and flies along its stored heading.
			return;
		}
		movement.OrbitTarget(trackTrans.position);
		// The heading points from the orbit centre to the sword, so both the rotation and the
		// knockback face outward.
		pointingVector = (base.transform.position - trackTrans.position).normalized;
		transform.localEulerAngles = Globals.GetRotationVector(pointingVector);
		attackBox.knockbackOverwriteVector = pointingVector;
		if (swordAudioSource == null || !swordAudioSource.isPlaying)
		{
			// The shared source is restarted whenever it is missing or has finished.
			swordAudioSource = SoundManager.PlayAudioWithDistance("SwordStorm", null, this.transform);
		}
	}

	private void IncrementHitCounter(Collider2D col)
	{
		// The seventh hit triggers ResetProjectile, which for an empowered sword means the outward
		// launch.
		if (++hitCount >= maxHitCount)
		{
			ResetProjectile();
		}
	}

	public override void ResetProjectile()
	{
		// Hit counting stops on the first reset call, so a launched sword doesn't reset again from
		// hits.
		attackBox.attackCollisionEventHandlers -= IncrementHitCounter;
		if (isEmpowered && !isReleased)
		{
			isReleased = true;
			flyTime = 0.25f;
			RefreshFlightTime();
			moveSpeed = 32f;
			// The launch reuses the last outward heading from orbiting.
			moveVector = pointingVector;
			goThroughWalls = false;
			wallCollider.enabled = true;
			ignoreReflect = false;
			ignoreNegate = false;
			ignoreProjectileCollisions = false;
			snowEffect.Play(25f, null, ParticleEffectOverrides.RadiusOne, flyTime, null, null, 0f, true);
		}
		else
		{
			if (snowEffect != null)
			{
				snowEffect.Stop();
			}
			base.ResetProjectile();
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, base.transform.position, null, null, 0f, null);
			SoundManager.PlayAudioWithDistance("Shatter", (Vector2)base.transform.position);
			// Stopping the shared loop here also silences it for any other sword still orbiting;
			// the next Update of such a sword restarts it.
			if (swordAudioSource != null && swordAudioSource.isPlaying)
			{
				swordAudioSource.Stop();
				swordAudioSource = null;
			}
		}
	}
}
