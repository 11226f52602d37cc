/*
 * Fire projectile. On start it plays a cast sound, turns on its light and, if autoEmitSmoke is
 * set, takes a pooled smoke emitter that follows it. Update starts that smoke once, after the
 * smoke timer has stopped and both the fly and life stopwatch checks return false. ResetProjectile
 * works in two stages: the first call plays the impact and returns, and later calls run the base
 * reset only after the impact animation has played.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class Fireball : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			// Loads from the bundle on first use and caches the result in the static field shared
			// by every instance.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Fireball.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		SoundManager.PlayAudioWithDistance("FireballCast", base.transform.position, null, 24f, -1f, 1f, false);
		this.projectileLight.SetActive(true);
		if (this.autoEmitSmoke)
		{
			this.smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
			this.smokeEmitter.followTransform = base.transform;
			this.smokeEmitter.transform.position = base.transform.position;
			// The timer is built with smokeDelay (0.07) and started; Update waits for IsRunning to
			// turn false before it plays the smoke.
			this.smokeTimer = new ChaosQuickStopwatch(smokeDelay);
			this.smokeTimer.IsRunning = true;
		}
	}

	public override void Update()
	{
		base.Update();
		if (this.autoEmitSmoke && !this.smokeEmitStarted && !this.flagForReset && !this.smokeTimer.IsRunning && !ChaosStopwatch.Check(this.flyStopwatchID) && !ChaosStopwatch.Check(this.lifeStopwatchID))
		{
			this.smokeEmitter.Play(new float?(120f), default(Vector3?), null, default(float?), null, default(Vector3?), 0f, true);
			// Set after the Play call so that call happens at most once per projectile.
			this.smokeEmitStarted = true;
		}
	}

	public override void ResetProjectile()
	{
		// On the first call the impact plays and the method returns without resetting, so the
		// object stays in place for the Impact animation.
		if (!this.impactPlayed)
		{
			this.PlayImpact();
			return;
		}
		// Later calls complete the reset only once anim.AnimPlayed(1f) reports that the impact
		// animation has played.
		if (this.anim.AnimPlayed(1f))
		{
			this.BaseResetOnly();
		}
	}

	public void BaseResetOnly()
	{
		this.StopSmoke();
		base.ResetProjectile();
	}

	private void PlayImpact()
	{
		if (!this.impactPlayed)
		{
			this.impactPlayed = true;
			this.anim.Play("Impact", -1, 0f);
			this.StopSmoke();
			this.moveVector = Vector2.zero;
			SoundManager.PlayWithDistAndSPR("BlazingBlitzEnd", base.transform.position, 1f);
			FireExplosion.SpawnExplosion(base.transform.position, 1f, 1f, 50, 50);
			if (this.isEmpowered)
			{
				// When empowered, the object and its knockback are scaled by 1.5, and a second,
				// larger explosion is added to the normal one.
				base.transform.localScale *= 1.5f;
				this.attackBox.atkInfo.knockbackMultiplier *= 1.5f;
				FireExplosion.SpawnExplosion(base.transform.position, 2.5f, 1.5f, 50, 75);
			}
		}
	}

	private void StopSmoke()
	{
		if (this.smokeEmitter != null)
		{
			this.smokeEmitter.Stop();
			this.smokeEmitter.followTransform = null;
		}
	}

	private static UnityEngine.GameObject prefab;

	public ParticleEffect smokeEmitter;

	public bool autoEmitSmoke;

	private ChaosQuickStopwatch smokeTimer;

	private const float smokeDelay = 0.07f;

	private bool smokeEmitStarted;

	[HideInInspector]
	public bool impactPlayed;

	[HideInInspector]
	public bool isEmpowered;
}
