/*
 * Boomerang fire projectile. On the way out, each physics step bends its heading toward a point
 * sliding between two side bounds, while speed eases from 1.5 times moveSpeed down to moveSpeed.
 * When the arc stopwatch ends, it reverses its base direction, rises one attack level and goes
 * through walls for a second arc whose speed climbs back up. After the fly stopwatch check passes,
 * it steers toward parentTrans. It resets within returningSnapDistance, or at once if parentTrans
 * is null. Every target hit spawns a small explosion, and reset detaches the fire particles to
 * fade out.
 */
using UnityEngine;

public class FlameReturner : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FlameReturner.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.firePartSys = this.transform.Find("FirePartSys").GetComponent<UnityEngine.ParticleSystem>();
		// MainModule is a struct handle onto the particle system, so later writes through it
		// change the system itself.
		this.firePartSysMain = this.firePartSys.main;
	}

	public override void Start()
	{
		base.Start();
		this.InitArcVars();
		// Removing before adding keeps a single subscription if Start runs more than once on this
		// object.
		this.attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
		this.attackBox.attackCollisionEventHandlers += this.OnTargetHit;
		if (this.isEmpowered)
		{
			this.firePartSysMain.startSize = 1.1f;
			this.attackBox.GetComponent<CircleCollider2D>().radius *= 1.25f;
			this.projectileSpriteRenderer.sprite = this.largeSprite;
		}
		SoundManager.PlayAudioWithDistance("FireArcStart", base.transform.position, null, 24f, -1f, 1f, false);
	}

	public override void Update()
	{
		if (base.CheckMaxLifeTime())
		{
			return;
		}
		// Once the fly stopwatch check passes, the projectile stays in returning mode and
		// FixedUpdate steers it home.
		if (ChaosStopwatch.Check(this.flyStopwatchID))
		{
			if (!this.boomerangReturning)
			{
				this.boomerangReturning = true;
			}
			// A null parentTrans ends the projectile at once instead of steering toward nothing.
			if (this.parentTrans == null || Vector2.Distance(base.transform.position, this.parentTrans.position) < this.returningSnapDistance)
			{
				this.ResetProjectile();
				return;
			}
		}
		if (this.attackBox != null)
		{
			this.attackBox.knockbackOverwriteVector = this.moveVector;
		}
		base.transform.localEulerAngles = Globals.GetRotationVector(this.moveVector);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (!this.boomerangReturning)
		{
			this.arcLerpValue = this.arcStopwatch.TimePercentage;
			// On the outbound arc, speed falls from initMoveSpeed to finalMoveSpeed; after the
			// turn, arcSign reverses the fraction so speed climbs back. E.g. with moveSpeed 10,
			// init is 15, and at 0.5 the speed is 12.5 either way.
			this.moveSpeed = Mathf.Lerp(this.initMoveSpeed, this.finalMoveSpeed, this.arcSign ? (1f - this.arcLerpValue) : this.arcLerpValue);
			if (!this.ignoreArc)
			{
				// A forward part (moveBias times the starting direction) is added to a sideways
				// part sweeping from leftBound to rightBound. That sum is added to the current
				// heading and normalized, so the path curves gradually rather than snapping.
				this.calcVector = this.initMoveVector * this.moveBias + Vector2.Lerp(this.leftBound, this.rightBound, this.arcLerpValue) * this.arcBias;
				this.moveVector = (this.moveVector + this.calcVector).normalized;
			}
			// The turn happens once, since arcSign blocks this branch afterward. The restarted arc
			// stopwatch then drives the return arc against the reversed direction and swapped
			// bounds.
			if (!this.arcSign && this.arcLerpValue >= 1f)
			{
				this.arcSign = true;
				this.arcStopwatch.IsRunning = true;
				this.initMoveVector *= -1f;
				this.SetBounds(this.initMoveVector);
				this.attackBox.ChangeAttackInfoLevel(this.attackBox.atkInfo.skillLevel + 1);
				this.goThroughWalls = true;
				this.ignoreArc = false;
				return;
			}
		}
		else if (this.parentTrans != null)
		{
			this.calcVector = (this.parentTrans.position - base.transform.position).normalized * this.returnBias;
			this.prevVector = this.moveVector;
			this.moveVector = (this.moveVector + this.calcVector).normalized;
			// Each degree turned this step adds 0.25 to the fraction. Straight flight keeps
			// initMoveSpeed, and a turn of 4 degrees or more gives finalMoveSpeed.
			this.moveSpeed = Mathf.Lerp(this.initMoveSpeed, this.finalMoveSpeed, Mathf.Clamp01(Vector2.Angle(this.prevVector, this.moveVector) * 0.25f));
		}
	}

	public override void HandleWallCollision(Collider2D other)
	{
		base.HandleWallCollision(other);
		if (this.quickArc)
		{
			this.quickArc = false;
			// returnBias is multiplied by ten only on the first wall hit while quickArc is set.
			this.returnBias *= 10f;
		}
	}

	public override void ResetProjectile()
	{
		// Five faster particles are emitted, then the system is detached and destroyed after 0.5
		// seconds, so the flame briefly outlives the projectile.
		if (this.firePartSys != null && this.firePartSys.gameObject != null)
		{
			this.firePartSysMain.startSpeed = 5f;
			this.firePartSys.Emit(5);
			this.firePartSys.Stop();
			this.firePartSys.transform.SetParent(null);
			UnityEngine.Object.Destroy(this.firePartSys.gameObject, 0.5f);
		}
		SoundManager.PlayAudioWithDistance("FireBlastODEnd", base.transform.position, null, 24f, -1f, 1f, false);
		this.attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
		base.ResetProjectile();
	}

	private void InitArcVars()
	{
		// The arc stopwatch delay is 60% of flyTime; e.g. flyTime 1 gives 0.6.
		this.arcStopwatch.SetDelay(this.flyTime * 0.6f, false, true);
		this.initMoveSpeed = this.moveSpeed * 1.5f;
		this.finalMoveSpeed = this.moveSpeed;
		this.initMoveVector = this.moveVector;
		this.SetBounds(this.initMoveVector);
	}

	private void SetBounds(Vector2 givenVector)
	{
		// roteAngle is the angle from up to the direction in radians, made negative when the
		// direction points right. The bounds are that angle and its opposite, swapped by
		// positiveArc. E.g. pointing up gives angle 0 and bounds (1,0) and (-1,0).
		this.roteAngle = Vector3.Angle(Vector3.up, givenVector) * Mathf.Deg2Rad * ((givenVector.x > 0f) ? -1f : 1f);
		if (this.positiveArc)
		{
			this.rightBound = new Vector2(Mathf.Cos(this.roteAngle), Mathf.Sin(this.roteAngle)).normalized;
			this.roteAngle += Mathf.PI;
			this.leftBound = new Vector2(Mathf.Cos(this.roteAngle), Mathf.Sin(this.roteAngle)).normalized;
			return;
		}
		this.leftBound = new Vector2(Mathf.Cos(this.roteAngle), Mathf.Sin(this.roteAngle)).normalized;
		this.roteAngle += Mathf.PI;
		this.rightBound = new Vector2(Mathf.Cos(this.roteAngle), Mathf.Sin(this.roteAngle)).normalized;
	}

	private void OnTargetHit(Collider2D col = null)
	{
		FireExplosion.SpawnExplosion(base.transform.position, 0.5f, 0.5f, 5, 5);
	}

	public bool isEmpowered;

	public Transform parentTrans;

	public bool positiveArc;

	public float arcBias = 0.5f;

	public float moveBias = 0.75f;

	public float returnBias = 0.25f;

	private float initMoveSpeed;

	private float finalMoveSpeed;

	private bool arcSign;

	private float arcLerpValue;

	private Vector2 calcVector;

	private Vector2 prevVector;

	private Vector2 initMoveVector;

	private Vector2 rightBound;

	private Vector2 leftBound;

	private float roteAngle;

	public bool ignoreArc;

	public bool quickArc;

	private UnityEngine.ParticleSystem firePartSys;

	private UnityEngine.ParticleSystem.MainModule firePartSysMain;

	public Sprite largeSprite;

	private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(0f);

	private static UnityEngine.GameObject prefab;
}
