/*
 * Holds an electric field around a point, optionally following followTrans, that captures
 * enemy-side projectiles passing through its trigger and bends them into an orbit. Start begins
 * the duration stopwatch, so a duration set between instantiation and Start decides the lifetime.
 * When the stopwatch expires, Update sets destroyQueued, plays the Release animation and swaps the
 * looping field sound for a one-shot. On each physics step a projectile overlaps the trigger,
 * HandleBiasMoveVector rewrites its owner, targets, damage modifier and skill category to this
 * sphere's, then steers it. Fields such as otherScript and otherAttackInfo are scratch values
 * overwritten on every trigger call.
 */
using System;
using UnityEngine;

public class MagSphere : MonoBehaviour
{
	private ChaosQuickStopwatch sparkTimer;

	public bool isEmpowered;

	[HideInInspector]
	public float duration = 5f;

	public string skillCategory = string.Empty;

	public float damageModifier = 1f;

	private static GameObject prefab;

	private float invertedRadius = 0.2f;

	private Projectile otherScript;

	private AttackInfo otherAttackInfo;

	private Vector2 otherPosition;

	private float otherDistance;

	private Vector2 currentPosition;

	private float balanceBias;

	private float calcBiasValue;

	private int durationStopwatchID;

	private Vector2 directVector;

	private Animator anim;

	[HideInInspector]
	public GameObject parentObject;

	[HideInInspector]
	public Player parentPlayer;

	[HideInInspector]
	public Transform followTrans;

	private ParticleSystem.EmissionModule lightningEmit;

	private ParticleSystem.EmissionModule sparkEmit;

	private ParticleSystem.MainModule sparkMain;

	private ParticleSystem sparkSystem;

	private float durationLerpValue;

	private Collider2D mainCollider;

	private bool colliderDisabled;

	private bool destroyQueued;

	private static ParticleSystemOverride pSysOverride = null;

	private AudioSource magAudio;

	public static GameObject Prefab
	{
		get
		{
			return MagSphere.prefab ?? (MagSphere.prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MagSphere.prefab"));
		}
	}

	private void Awake()
	{
		lightningEmit = base.transform.Find("LightningEmitter").GetComponent<ParticleSystem>().emission;
		sparkSystem = base.transform.Find("SparkEmitter").GetComponent<ParticleSystem>();
		sparkEmit = sparkSystem.emission;
		sparkMain = sparkSystem.main;
		sparkEmit.rateOverTime = 0f;
		mainCollider = base.GetComponent<Collider2D>();
		anim = base.GetComponent<Animator>();
		// The break-effect override is static: the first sphere creates it, and every later sphere
		// and BreakEffect reuse it.
		if (MagSphere.pSysOverride == null)
		{
			MagSphere.pSysOverride = new ParticleSystemOverride
			{
				startColor = new Color(0.86f, 0.79f, 0.62f, 0.5f),
				startLifetime = 0.66f,
				radius = 4f
			};
		}
	}

	private void Start()
	{
		durationStopwatchID = ChaosStopwatch.Begin(duration, false, 0f, 0, 0);
		CameraController.ShakeCamera(0.8f, false);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(120, 4f, -1f, -1f, new Vector3?(base.transform.position), new Vector3?(new Vector3(-30f, 0f, 0f)));
		sparkTimer = new ChaosQuickStopwatch(1f);
	}

	private void Update()
	{
		if (destroyQueued)
		{
			return;
		}
		if (ChaosStopwatch.Check(durationStopwatchID))
		{
			destroyQueued = true;
			anim.Play("Release", -1, 0f);
			// magAudio is the loop handed back by PlayIfNotPlaying in the else branch; stopping it
			// here keeps the field sound from outliving the release.
			if (magAudio != null && magAudio.isPlaying)
			{
				magAudio.Stop();
			}
			SoundManager.PlayAudioWithDistance("BoltClaymore", new Vector2?(base.transform.position), null, 24f, -1f, 1f, false);
		}
		else
		{
			magAudio = SoundManager.PlayIfNotPlaying("ElectricField", magAudio, base.transform, false, -1f, -1f);
		}
	}

	private void LateUpdate()
	{
		if (destroyQueued)
		{
			return;
		}
		// This runs in LateUpdate, so the sphere moves to the followed transform after that
		// transform has moved this frame.
		if (!(followTrans == null))
		{
			base.transform.position = followTrans.position;
		}
	}

	/// <summary>
	/// Projectile scripts sit on the collider's parent, so a collider with no parent transform is
	/// treated the same as a missing one.
	/// </summary>
	private bool OtherColIsNull(Collider2D other)
	{
		return other == null || other.transform == null || other.transform.parent == null;
	}

	/// <summary>
	/// Steering is not gated by destroyQueued, so projectiles keep being bent during the release
	/// animation.
	/// </summary>
	private void OnTriggerStay2D(Collider2D other)
	{
		HandleBiasMoveVector(other);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (OtherColIsNull(other))
		{
			return;
		}
		otherScript = other.transform.parent.GetComponent<Projectile>();
		// Entry effects use the same filter as steering, but fire once per entry, while steering
		// runs on every overlapping physics step.
		if (otherScript == null || otherScript.ignoreNegate || otherScript.forcedReturn || otherScript.parentObject == parentObject || otherScript.attackBox == null || otherScript.attackBox.atkInfo == null)
		{
			return;
		}
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(new int?(3), new Vector3?(otherScript.transform.position), null, default(Vector3?), 0f, default(float?), null);
		SoundManager.PlayAudioWithDistance("ImpactLightning", new Vector2?(otherScript.transform.position), null, 24f, -1f, SoundManager.StandardPitchRange, false);
	}

	private void HandleBiasMoveVector(Collider2D other)
	{
		if (OtherColIsNull(other))
		{
			return;
		}
		otherScript = other.transform.parent.GetComponent<Projectile>();
		if (otherScript == null || otherScript.ignoreNegate || otherScript.forcedReturn || otherScript.parentObject == parentObject || otherScript.attackBox == null || otherScript.attackBox.atkInfo == null)
		{
			return;
		}
		otherAttackInfo = otherScript.attackBox.atkInfo;
		// Ultimates are never captured. Outside PvP, a projectile whose category contains "Player"
		// is left alone unless it already carries this sphere's category, which the capture below
		// assigns, so a captured projectile keeps passing this check.
		if (otherAttackInfo.isUltimate || (!GameController.pvpOn && otherAttackInfo.skillCategory.Contains("Player") && otherAttackInfo.skillCategory != skillCategory))
		{
			return;
		}
		currentPosition = base.transform.position;
		otherPosition = other.transform.position;
		// invertedRadius 0.2 turns distance into a 0 to 1 fraction of a 5-unit radius: 2.5 units
		// gives 0.5. Beyond 5 units the Lerps below clamp at their end values.
		otherDistance = Vector2.Distance(currentPosition, otherPosition) * invertedRadius;
		// Projectiles flagged ignoreReflect are not steered; they get a large hit spark and go
		// through ForceProjectileToReturn instead.
		if (otherScript.ignoreReflect)
		{
			PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, otherPosition, otherPosition, null, default(Vector3?), 0f);
			otherScript.ForceProjectileToReturn();
			return;
		}
		// sparkTimer throttles visuals: after each 0.05 to 0.15 s window there is a 50% chance of
		// two lightning particles, however many projectiles overlap.
		if (!sparkTimer.IsRunning)
		{
			sparkTimer.SetDelay(UnityEngine.Random.Range(0.05f, 0.15f), false, false);
			sparkTimer.IsRunning = true;
			if (UnityEngine.Random.value > 0.5f)
			{
				PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(new int?(2), new Vector3?(otherScript.transform.position), null, default(Vector3?), 0f, default(float?), null);
			}
		}
		otherScript.attackBox.damageModifier = damageModifier;
		// Enemy hitboxes are always added, and ally hitboxes only in PvP (they are removed
		// otherwise), so a captured projectile can hit allies only in PvP.
		if (GameController.pvpOn)
		{
			if (!otherAttackInfo.targetNames.Contains(Globals.allyHBStr))
			{
				otherAttackInfo.targetNames.Add(Globals.allyHBStr);
			}
		}
		else if (otherAttackInfo.targetNames.Contains(Globals.allyHBStr))
		{
			otherAttackInfo.targetNames.Remove(Globals.allyHBStr);
		}
		if (!otherAttackInfo.targetNames.Contains(Globals.enemyHBStr))
		{
			otherAttackInfo.targetNames.Add(Globals.enemyHBStr);
		}
		// Example at otherDistance 0.5: bias 0.125, inward weight 0.375, speed 14. Near the centre
		// the new direction is almost purely tangential; near the edge up to 0.75 inward is added,
		// so projectiles circle and are pulled back as they drift out.
		calcBiasValue = Mathf.Lerp(0.15f, 0.1f, otherDistance);
		directVector = (currentPosition - otherPosition).normalized;
		directVector = (Globals.GetPerpendicular(directVector, true) + directVector * Mathf.Lerp(0f, 0.75f, otherDistance)).normalized;
		otherScript.moveSpeed = Mathf.Lerp(16f, 12f, otherDistance);
		// At that example the result is 87.5% old heading and 12.5% new, so the projectile turns
		// gradually over several steps instead of snapping.
		otherScript.moveVector = (otherScript.moveVector * (1f - calcBiasValue) + directVector * calcBiasValue).normalized;
		if (otherScript.pointTowardMoveVector)
		{
			otherScript.isPointedAtMoveVector = false;
		}
		otherScript.flyTime = 1f;
		otherScript.RefreshFlightTime(false);
		// Clearing the owner and taking this sphere's category makes the projectile count as the
		// sphere's own; an empowered sphere also gives every captured projectile a shock chance of
		// 1.
		otherScript.parentObject = null;
		otherScript.parentEntity = null;
		otherAttackInfo.skillCategory = skillCategory;
		if (isEmpowered)
		{
			otherAttackInfo.shockChance = 1f;
		}
	}

	public void BreakEffect()
	{
		// Public hook that shatters the sphere visually with 45 glass particles 1.25 units above
		// its centre, using the shared override.
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(new int?(45), new Vector3?(base.transform.position + new Vector3(0f, 1.25f, 0f)), MagSphere.pSysOverride, default(Vector3?), 0f, default(float?), null);
	}
}
