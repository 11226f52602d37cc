/*
 * Runs a horizontal lightning bar that slows to a stop while it widens from startWidth to
 * endWidth. Both effects are driven each FixedUpdate from one expand stopwatch. The same step
 * resizes the end sprites, both box colliders and the particle emitter radius. It also toggles the
 * attack collider on a repeating interval stopwatch. Hitting a wall halts movement but lets the
 * widening continue. StopLerp freezes both, and ResetProjectile closes the two aura effects that
 * Start attached to the bar's ends.
 */
using UnityEngine;

public class ShockLine : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ShockLine.prefab"));
		}
	}
	private Transform spriteTransLeft;
	private Transform spriteTransRight;
	private BoxCollider2D wallCol;
	private BoxCollider2D atkCol;
	private ParticleSystem partSys;
	private ParticleSystem.ShapeModule partSysShapeMod;
	private ParticleSystem.EmissionModule partSysEmitMod;

	/// <summary>
	/// The child objects are found by name, so the prefab must contain all four. The shape and
	/// emission modules are Unity handles, so writing to them later changes the live particle
	/// system.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		spriteTransLeft = transform.Find("LightningCoreLeft");
		spriteTransRight = transform.Find("LightningCoreRight");
		wallCol = transform.Find("WallCollider").GetComponent<BoxCollider2D>();
		atkCol = transform.Find("AttackBox").GetComponent<BoxCollider2D>();
		partSys = transform.Find("Emitter").GetComponent<ParticleSystem>();
		partSysShapeMod = partSys.shape;
		partSysEmitMod = partSys.emission;
	}

	private bool isMoving = true;
	private float originalMoveSpeed = 10f;
	public float expandTime = 0.5f;
	private int expandStopwatchID;
	private float expandPercentage = 1f;
	private bool isExpanding = true;
	public float startWidth = 1f;
	public float endWidth = 4f;
	private float currentWidth;
	private float halfWidth = 1f;
	private float lerpValue;
	private Vector2 calcVector = Vector2.zero;
	public float attackInterval = 0.5f;
	private int attackStopwatchID;
	public int finalAtkLevel = 2;
	protected ParticleEffect lightningAuraEffect0;
	protected ParticleEffect lightningAuraEffect1;
	public bool playAudio = true;
	private AudioSource lineAudio;

	public override void Start()
	{
		base.Start();
		originalMoveSpeed = moveSpeed;
		expandStopwatchID = ChaosStopwatch.Begin(expandTime, false, 0, 0, 0);
		// The repeat count covers the whole flight. For example, flyTime 1.2 with interval 0.5
		// gives CeilToInt(2.4) = 3 attack pulses.
		attackStopwatchID = ChaosStopwatch.Begin(0, true, attackInterval, Mathf.CeilToInt(flyTime / attackInterval), 0);
		lightningAuraEffect0 = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningAuraEffect0.reqFollowTrans = true;
		lightningAuraEffect0.Play(8f, null, LightningAuraEffect.SmallAuraOverride, null, spriteTransLeft, null, 0f, true);
		lightningAuraEffect1 = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningAuraEffect1.reqFollowTrans = true;
		lightningAuraEffect1.Play(8f, null, LightningAuraEffect.SmallAuraOverride, null, spriteTransRight, null, 0f, true);
		// The emission rate is fixed to the final width: 80 per second for the default endWidth of
		// 4.
		partSysEmitMod.rateOverTime = endWidth * 20f;
		SoundManager.PlayAudioWithDistance("BallLightningEnd", (Vector2)transform.position, null, 24f, -1f, 0.85f);
	}

	public override void Update()
	{
		base.Update();
		if (this.playAudio)
		{
			this.lineAudio = SoundManager.PlayIfNotPlaying("BallLightningLoop", this.lineAudio, this.transform, true, 0.8f, -1f);
		}
	}
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		StopwatchState attackStopwatchStatus = ChaosStopwatch.CheckInterval(attackStopwatchID);
		// The attack collider is off only on the fixed step where an interval fires, and back on
		// the next step.
		if (attackStopwatchStatus == StopwatchState.Ready)
		{
			atkCol.enabled = false;
		}
		else
		{
			atkCol.enabled = true;
		}
		if (isMoving || isExpanding)
		{
			expandPercentage = 1f - ChaosStopwatch.GetTimePercentage(expandStopwatchID);
			// Here lerpValue = 2(1 - (1 - t)^2), where t is the elapsed fraction. It reaches 1 at
			// t ≈ 0.29, about 0.15 s of the default 0.5 s expandTime, and Mathf.Lerp clamps any
			// higher value. At t = 0.5 it is 1.5, so stopping and widening are both finished.
			lerpValue = (1f - expandPercentage * expandPercentage) * 2f;
			if (isMoving)
			{
				moveSpeed = Mathf.Lerp(originalMoveSpeed, 0, lerpValue);
				// The bar only moves during the first part of the expansion.
				isMoving = lerpValue < 1f;
			}
			if (isExpanding)
			{
				currentWidth = Mathf.Lerp(startWidth, endWidth, lerpValue);
				halfWidth = currentWidth * 0.5f;
				calcVector = Vector2.zero;
				// The end sprites sit 0.125 outside each collider edge. With a width of 4 they are
				// at -2.125 and +2.125.
				calcVector.x = -(halfWidth + 0.125f);
				spriteTransLeft.localPosition = calcVector;
				calcVector.x = (halfWidth + 0.125f);
				spriteTransRight.localPosition = calcVector;
				calcVector.x = currentWidth;
				calcVector.y = 0.5f;
				// The wall and attack colliders share one size: the current width by a fixed
				// height of 0.5.
				wallCol.size = calcVector;
				atkCol.size = calcVector;
				partSysShapeMod.radius = halfWidth;
				isExpanding = lerpValue < 1f;
			}
			if (lerpValue >= 1f)
			{
				// This is reached only while one of the flags is still set. If StopLerp ran before
				// full width, the final attack level is never applied.
				attackBox.ChangeAttackInfoLevel(finalAtkLevel);
			}
		}
	}

	public override bool CheckMaxLifeTime()
	{
		// Running out of lifetime resets the bar here, and true reports that it ended.
		if (ChaosStopwatch.Check(this.lifeStopwatchID))
		{
			this.ResetProjectile();
			return true;
		}
		return false;
	}

	public override void HandleWallCollision(Collider2D other)
	{
		// After a wall hit the bar stays put and ignores walls; widening goes on under its own
		// flag.
		isMoving = false;
		moveSpeed = 0;
		goThroughWalls = true;
		base.HandleCollision(other);
	}

	public void StopLerp()
	{
		isMoving = false;
		moveSpeed = 0;
		isExpanding = false;
	}

	public override void ResetProjectile()
	{
		lightningAuraEffect0.Stop();
		lightningAuraEffect1.Stop();
		// Each end of the bar gets its own burst, at the sprites' current world positions.
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, spriteTransLeft.position, LightningAuraEffect.SmallAuraOverride, null, 0f, null);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, spriteTransRight.position, LightningAuraEffect.SmallAuraOverride, null, 0f, null);
		base.ResetProjectile();
	}
}
