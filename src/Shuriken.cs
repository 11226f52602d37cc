/*
 * Runs a thrown shuriken that curves toward targetTrans for homingDuration seconds, when a target
 * is given at Start. Each fixed step mixes the target direction into the heading with a weight
 * that rises, then falls. Sharper turns cut the speed, and HandleSpeedUp then recovers it toward
 * the launch speed. Once the homing timer completes, homing stops for good.
 */
using UnityEngine;

public class Shuriken : Projectile
{
	private static GameObject prefab;
	private static GameObject lightningPrefab;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Shuriken.prefab"));
		}
	}
	public static GameObject LightningPrefab
	{
		get
		{
			return lightningPrefab ?? (lightningPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/LightningShuriken.prefab"));
		}
	}
	public float homingBias = 5f;
	public float homingDuration = 0.75f;
	[HideInInspector]
	public Transform targetTrans;

	protected ChaosQuickStopwatch durationStopwatch;
	protected Vector2 targetVector;
	protected Vector2 prevVector;
	protected float baseMoveSpeed = 0;
	protected float moveSpeedLerpValue;
	protected float calcBias;
	protected float timePercentage;
	protected bool homingCompleted;
	protected bool TargetExists
	{
		get
		{
			// Homing ends permanently once the timer completes, even if the target is still
			// present.
			return !this.homingCompleted && this.targetTrans != null;
		}
	}
	public override void Start()
	{
		base.Start();
		baseMoveSpeed = moveSpeed;
		SoundManager.PlayWithDistAndSPR("StandardThrow", (Vector2)this.transform.position, 1f);
		SoundManager.PlayAudioWithDistance("StandardSpin", null, this.transform);
		if (this.targetTrans != null)
		{
			// The homing timer is created only when a target exists at Start.
			this.durationStopwatch = new ChaosQuickStopwatch(this.homingDuration);
			this.durationStopwatch.IsRunning = true;
			return;
		}
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		this.HandleSpeedUp();
		if (this.TargetExists)
		{
			this.HandleHomingMovement();
		}
	}

	public virtual void HandleSpeedUp()
	{
		if (this.moveSpeed < this.baseMoveSpeed)
		{
			// Speed recovers by fixedDeltaTime per step, which is 1 unit per second each second,
			// until it reaches the launch speed.
			this.moveSpeed += Time.fixedDeltaTime;
		}
	}

	public virtual void HandleHomingMovement()
	{
		this.timePercentage = this.durationStopwatch.TimePercentage;
		this.homingCompleted = (this.timePercentage >= 1f);
		// The weight peaks at the middle of the homing time and is 1 at each end. With the default
		// bias of 5, it is 3 at 25% of the time and 5 at 50%.
		this.calcBias = Mathf.Lerp(1f, this.homingBias, 2f * ((this.timePercentage < 0.5f) ? this.timePercentage : (1f - this.timePercentage)));
		this.targetVector = (this.targetTrans.position - this.transform.position).normalized;
		this.prevVector = this.moveVector;
		this.moveVector = (this.moveVector + this.targetVector * this.calcBias * Time.fixedDeltaTime).normalized;
		this.attackBox.knockbackOverwriteVector = this.moveVector;
		// 0.00555 is about 1/180, so the turn angle of this step maps to a slowdown: 90 degrees
		// gives 0.5, which halves the speed.
		this.moveSpeedLerpValue = Vector2.Angle(this.prevVector, this.moveVector) * 0.00555f;
		this.moveSpeed = Mathf.Lerp(this.baseMoveSpeed, 0f, moveSpeedLerpValue);
	}

}
