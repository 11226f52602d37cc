/*
 * Missile that first orbits its parent entity's hurt box, or the parent object, through Movement,
 * with its attack collider off. Each time the homing stopwatch stops, it enables the collider,
 * restarts the stopwatch and looks for the closest enemy within homingRadius. If that enemy is in
 * line of sight, it leaves orbit and flies at it, re-aiming each frame. Hits stop the homing and
 * add an explosion and smoke, and reset spawns another explosion and sound.
 */
using UnityEngine;

public class HomingMissile : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/HomingMissile.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.movement = base.gameObject.GetComponent<Movement>();
	}

	public void InitOrbitVars(Vector2 givenVector, float givenDuration, float givenRadius)
	{
		this.movement.InitOrbitAngle(givenVector, true);
		this.homingRadius = givenRadius;
		// flyTime holds the orbit duration here; StartHoming later overwrites it with 0.5.
		this.flyTime = givenDuration;
	}

	public override void Start()
	{
		base.Start();
		this.anim.Play("Spawn", -1, 0f);
		this.attackBox.collider.enabled = false;
		this.attackBox.entityCollisionEventHandlers -= this.OnTargetHit;
		this.attackBox.entityCollisionEventHandlers += this.OnTargetHit;
		this.parentPlayer = (this.parentEntity as Player);
		this.homingStopwatch.IsRunning = true;
	}

	public override void Update()
	{
		// Aim is updated only while homing and while the target has a hurt box and its state name
		// contains neither Dead nor Fall; otherwise the last direction is kept.
		if (this.isHoming && this.closestTargetInfo != null && this.closestTargetInfo.hurtBoxTransform != null && this.closestTargetInfo.entity != null && !this.closestTargetInfo.entity.currentStateName.Contains("Dead") && !this.closestTargetInfo.entity.currentStateName.Contains("Fall"))
		{
			this.moveVector = (this.closestTargetInfo.hurtBoxTransform.position - base.transform.position).normalized;
		}
		base.Update();
		if (this.orbitMode)
		{
			if (this.parentEntity != null && this.parentEntity.hurtBoxTransform != null)
			{
				this.movement.OrbitTarget(this.parentEntity.hurtBoxTransform.position, false);
			}
			else if (this.parentObject != null)
			{
				this.movement.OrbitTarget(this.parentObject.transform.position, false);
			}
			// The stopwatch, built with 0.25, is restarted on each expiry, so the search repeats
			// until a visible target is found.
			if (!this.homingStopwatch.IsRunning)
			{
				this.homingStopwatch.IsRunning = true;
				this.attackBox.collider.enabled = true;
				if (this.parentObject != null)
				{
					this.closestTargetInfo = Entity.GetClosestTarget(GameController.enemies, base.transform.position, this.homingRadius, false, (this.parentPlayer == null) ? null : this.parentPlayer.playerSummonsList, this.parentObject, false, 0);
					// Line of sight is tested from the parent object's position, with homingRadius
					// * 2 and the upper-wall layer.
					if (this.closestTargetInfo != null && Entity.HasLineOfSight(this.parentObject.transform.position, this.closestTargetInfo.hurtBoxPosition, this.homingRadius * 2f, ChaosCollisions.layerUpperWall, false))
					{
						this.orbitMode = false;
						this.StartHoming();
					}
				}
			}
		}
	}

	public override void FixedUpdate()
	{
		// While orbiting, base physics movement is skipped, so only Movement.OrbitTarget places
		// the missile.
		if (!this.orbitMode)
		{
			base.FixedUpdate();
		}
	}

	public override void ResetProjectile()
	{
		this.attackBox.entityCollisionEventHandlers -= this.OnTargetHit;
		FireExplosion.SpawnExplosion(base.transform.position, 0.5f, 0.4f, 0, 0);
		SoundManager.PlayWithDistAndSPR("FireArcEnd", base.transform.position, 1f);
		base.ResetProjectile();
	}

	private void OnTargetHit(Entity hitEnt)
	{
		// After a hit, the missile stops re-aiming and no longer goes through walls.
		this.isHoming = false;
		this.goThroughWalls = false;
		FireExplosion.SpawnExplosion(base.transform.position, 0.5f, 0.4f, 0, 0);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(3), new Vector3?(base.transform.position + (Vector3)(this.moveVector * 0.5f)), null, default(Vector3?), 0f, default(float?), null);
	}

	private void StartHoming()
	{
		// Homing gives a fresh lifeTime of 4 and flyTime of 0.5 at speed 24, pointed straight at
		// the target.
		this.lifeTime = 4f;
		this.flyTime = 0.5f;
		base.RefreshFlightTime(false);
		this.moveSpeed = 24f;
		this.moveVector = (this.closestTargetInfo.hurtBoxTransform.position - base.transform.position).normalized;
		this.pointTowardMoveVector = true;
		this.isHoming = true;
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(2), new Vector3?(base.transform.position), null, default(Vector3?), 0f, default(float?), null);
		SoundManager.PlayWithDistAndSPR("HomingMissile", base.transform.position, 1f);
	}

	private ChaosQuickStopwatch homingStopwatch = new ChaosQuickStopwatch(0.25f);

	private TargetInfo closestTargetInfo;

	private Player parentPlayer;

	private Movement movement;

	private bool isHoming;

	private bool targetHit;

	[HideInInspector]
	public float homingRadius = 5f;

	[HideInInspector]
	public bool orbitMode = true;

	private static UnityEngine.GameObject prefab;
}
