/*
 * A boulder projectile that forms at its wall collider and, once thrown, hits in pulses before
 * bursting. Start attaches a rock-forming particle effect and a debris effect, both following the
 * wall collider. InitThrow begins an interval stopwatch of atkCount repeats spaced atkInterval
 * apart. FixedUpdate enables the attack collider while the stopwatch is Running and disables it on
 * Ready. On Done it marks the attack complete and stops the flight stopwatch. ResetProjectile
 * spawns an earth burst at burstAtkLevel, stops the debris effect and hands off to the base.
 */
using UnityEngine;
using UnityEngine.UI;

public class EarthHammer : Projectile
{
	private static GameObject _prefab;
	private int atkCount = 3, atkStopwatchID;
	private float atkInterval = .125f;
	private bool atkCompleted;
	private bool atkStarted;
	private int burstAtkLevel = 4;

	public Collider2D attackCollider;
	public SpriteRenderer trailSprite;
	[HideInInspector] public bool trailEnabled;
	private ParticleEffect rockFormEmitter;
	private RockDebrisEmitter rockDebrisEffect;

	private static ParticleSystemOverride _formEffectSettings;
	private static ParticleSystemOverride _debrisEffectSettings;

	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthHammer.prefab");
			}

			return _prefab;
		}
	}

	public static ParticleSystemOverride FormEffectSettings
	{
		get
		{
			// Built once and stored in a static field, so every hammer shares this object and any
			// change to it affects all later uses.
			if(_formEffectSettings == null)
			{
				_formEffectSettings = new ParticleSystemOverride();
				_formEffectSettings.radius = 3f;
				_formEffectSettings.startLifetime = 0.12f;
				_formEffectSettings.startSpeed = -15f;
			}

			return _formEffectSettings;
		}
	}

	public static ParticleSystemOverride DebrisEffectSettings
	{
		get
		{
			if (_debrisEffectSettings == null)
			{
				_debrisEffectSettings = new ParticleSystemOverride();
				_debrisEffectSettings.radius = 0.1f;
				_debrisEffectSettings.startLifetime = 0.25f;
				_debrisEffectSettings.startSpeed = 14f;
				_debrisEffectSettings.emissionRate = 10;
			}

			return _debrisEffectSettings;
		}
	}

	public void Start()
	{
		base.Start();
		rockFormEmitter = PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect");
		rockFormEmitter.followTransform = wallCollider.transform;
		rockFormEmitter.reqFollowTrans = true;
		rockFormEmitter.Play(140, wallCollider.transform.position, FormEffectSettings, 0.1f);

		rockDebrisEffect = PoolManager.GetPoolItem<RockDebrisEmitter>();
		rockDebrisEffect.PlaySingle(1, wallCollider.transform.position, DebrisEffectSettings, 2f, wallCollider.transform);

		SoundManager.PlayAudioWithDistance("RockForm", transform.position);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if (atkStarted && !atkCompleted)
		{
			switch(ChaosStopwatch.CheckInterval(atkStopwatchID))
			{
				case StopwatchState.Running:
					ToggleAttack(true);
					break;
				case StopwatchState.Ready:
					ToggleAttack(false);
					break;
				case StopwatchState.Done:
					atkCompleted = true;
					ChaosStopwatch.Stop(flyStopwatchID);
					break;
				default: break;
			}
		}
	}

	public override void ResetProjectile()
	{
		// Set first so FixedUpdate stops toggling the attack collider once the burst happens.
		atkCompleted = true;
		// Without a wall collider, the burst is placed one moveVector ahead of the projectile.
		EarthBurst.CreateBurst(wallCollider != null ? wallCollider.transform.position : transform.position + (Vector3)moveVector, attackBox.GetAtkInfoAtLevel(burstAtkLevel), 2.5f);

		if (rockDebrisEffect != null)
		{
			rockDebrisEffect.Stop();
		}

		base.ResetProjectile();

		SoundManager.PlayAudioWithDistance("EarthExplosion", transform.position, null, 24f, 0.35f);
	}

	public void InitThrow(int givenLevel = 4)
	{
		atkStarted = true;
		updateVelocity = true;
		atkStopwatchID = ChaosStopwatch.Begin(0f, true, atkInterval, atkCount, 0);
		
		if (wallCollider != null)
		{
			wallCollider.enabled = true;
		}

		// With no argument this stays 4, so the final burst uses level 4 attack info.
		burstAtkLevel = givenLevel;

		SoundManager.PlayWithDistAndSPR("ThrowBoulder", transform.position);
	}

	public void ToggleAttack(bool givenStatus)
	{
		// The null check turns the toggle into a no-op when no attack collider is assigned.
		if (attackCollider != null)
		{
			attackCollider.enabled = givenStatus;
		}
	}

	public void ToggleTrail(bool enableTrail = true)
	{
		trailEnabled = enableTrail;
		trailSprite.enabled = enableTrail;
	}
}
