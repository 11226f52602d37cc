/*
 * A homing falcon projectile that flies straight until its attack box touches an entity, then
 * locks on and alternates between short repositioning legs and long dives through the target.
 * Update drives the loop: Reposition aims back at the target and sets a dive goal beyond it, and
 * Dive picks a new offset point once the falcon overshoots or arrives, then switches back to
 * repositioning. Each finished dive counts toward maxHits, and reaching it ends the projectile. An
 * ultimate falcon instead splits into five falcons on its first contact or wall hit, and each of
 * them locks on to the same entity.
 */
using UnityEngine;

public class WindFalcon : Projectile {
	private static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindFalcon.prefab")); }
	}

	private static GameObject lockOnPrefab;
	public static GameObject LockOnPrefab {
		get { return lockOnPrefab ?? (lockOnPrefab = ChaosBundle.Get("Assets/Prefabs/UI/LockOnMarker.prefab")); }
	}

	public Entity targetEntity;

	private float diveSpeed = 36f;
	private float diveRadius = 6f;
	/// <summary>
	/// All three thresholds are compared against squared distances, so 150 is about 12.2 units, 0.5
	/// about 0.71 and 5 about 2.24.
	/// </summary>
	private float diveMaxDistSq = 150f;
	private float diveMinDistSq = 0.5f;
	private float diveReposDistSq = 5f;

	private float distToTarget;
	private float distToInit;

    private int distIndex;
    public int maxHits = 7;
    /// <summary>
    /// Counts finished dives; it is raised only in Dive.
    /// </summary>
    private int hitCount;

	/// <summary>
	/// While true, Update runs Reposition instead of Dive.
	/// </summary>
	private bool repositioning;

	private bool targetHit;

	private Vector2 currentPosition;
	private Vector2 diveTargetPos = Vector2.zero;
	private Vector2 diveInitPos = Vector2.zero;
	private Vector2 targetPosition;

    private GameObject lockOnMarker;

    /// <summary>
    /// Set for split children so that diveSpeed is applied only when their first reposition ends,
    /// keeping the speed of 20 set in OnTargetHit until then.
    /// </summary>
    private bool useDelayedSpeedUp;

    [HideInInspector]
    public bool isUltimate, skipInitialAirBurst;


    public override void Start() {
		base.Start();

        // Every entity contact goes through OnTargetHit; OnDestroy removes the handler again.
        attackBox.entityCollisionEventHandlers += OnTargetHit;

        attackBox.knockbackOverwriteVector = moveVector;

        PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position, moveVector, true);
        anim.Play(isUltimate ? "IdleLarge" : "Idle");

        SoundManager.PlayAudioWithDistance("WindChirp", null, transform);

        if(isUltimate)
            SoundManager.PlayAudioWithDistance("WindBlastDeep", transform.position);
        else
            SoundManager.PlayAudioWithDistance("WindBlastSharp", transform.position);
    }

    public override void Update() {
		base.Update();

		// Neither branch runs before lock-on, so the falcon flies straight under base movement
		// until SetLockOnParams sets targetHit.
		if(repositioning)
			Reposition();
		else if(targetHit)
			Dive();
    }

    public override void UpdateCalculatedDamage(bool initDamageOverride = false) {
        base.UpdateCalculatedDamage(initDamageOverride);

        // Damage is scaled up front for the whole series of hits: a base of 10 with maxHits 7
        // gives 70, and an ultimate attack info raises it to 350. The check reads the attack
        // info's flag, not the isUltimate field that OnTargetHit clears.
        calculatedDamage *= maxHits;

        if(attackBox.atkInfo.isUltimate)
            calculatedDamage *= 5;
    }

	private void UpdatePositionVars() {
		currentPosition = transform.position;
        distToInit = Vector2.SqrMagnitude(currentPosition - diveInitPos);
        distToTarget = Vector2.SqrMagnitude(currentPosition - diveTargetPos);
    }

    private void Dive() {
		UpdatePositionVars();

        // The first dive starts 6 units behind the lock-on point, so it ends after about 6.2 units
        // of travel, once the squared distance from its start passes 150.
        if(distToInit > diveMaxDistSq || distToTarget < diveMinDistSq) {
            // Without a target entity, the last known position is reused.
            if(targetEntity != null)
				targetPosition = targetEntity.hurtBoxTransform.position;

			// Integer Random.Range excludes its upper bound, so the index is 1 to 3 or 5 to 7,
			// never 0 or 4.
			distIndex = Globals.RandBool ? UnityEngine.Random.Range(1, 4) : UnityEngine.Random.Range(5, 8);

			diveTargetPos = targetPosition + 
                Globals.GetRotatedCircleVector(8, distIndex, currentPosition - targetPosition);
            diveInitPos = currentPosition;

			moveVector = (diveTargetPos - currentPosition).normalized;
			attackBox.knockbackOverwriteVector = moveVector;
			repositioning = true;
            isPointedAtMoveVector = false;

			RefreshFlightTime(false);
			anim.Play("Idle");

            // With the default maxHits of 7, the seventh finished dive resets the projectile.
            hitCount++;

            if(hitCount >= maxHits)
                ResetProjectile();
		}
	}

	private void Reposition() {
		UpdatePositionVars();
            
        // A repositioning leg is short: it ends after about 2.24 units (squared 5) or on reaching
        // the chosen point.
        if(distToInit > diveReposDistSq || distToTarget < diveMinDistSq) {
            if(targetEntity != null)
				targetPosition = targetEntity.hurtBoxTransform.position;

            moveVector = (targetPosition - currentPosition).normalized;

            attackBox.knockbackOverwriteVector = moveVector;

            // The next dive aims 6 units past the target along the approach line, so the falcon
            // passes through it rather than stopping on it.
            diveTargetPos = targetPosition + moveVector * diveRadius;
            diveInitPos = currentPosition;
		    
            repositioning = false;
            isPointedAtMoveVector = false;

            RefreshFlightTime(false);
            anim.Play("Attack");

            PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position, moveVector, true);
            
            // Split children switch to diveSpeed here, at the start of their first dive.
            if(useDelayedSpeedUp) {
                useDelayedSpeedUp = false;
                moveSpeed = diveSpeed;
            }
        }
    }

    public override void HandleWallCollision(Collider2D other) {
        PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, 
				transform.position, null, Globals.GetRotationVector(moveVector));
        
        // Reversing before OnTargetHit makes an ultimate split fan out away from the wall.
        moveVector = -moveVector;

        // Passing null can trigger the ultimate split but never a lock-on, because SetLockOnParams
        // rejects null; the children then fly without a target.
        OnTargetHit(null);

        base.HandleWallCollision(other);
    }

    public override void ResetProjectile() {
        PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, 
                transform.position + (Vector3) moveVector, null, Globals.GetRotationVector(moveVector));

        base.ResetProjectile();
    }

    public void SetLockOnParams(Entity givenEntity, bool delaySpeed = false) {
        // Lock-on happens once; later calls and null entities are ignored.
        if(targetHit || givenEntity == null)
            return;

        targetHit = true;
        targetEntity = givenEntity;
        goThroughWalls = true;

        RefreshFlightTime(false);
        anim.Play("Idle");

        if(delaySpeed)
            useDelayedSpeedUp = true;
        else
            moveSpeed = diveSpeed;

        currentPosition = transform.position;
        // Start and goal sit 6 units behind and ahead on the current heading, so both squared
        // distances begin at 36 and the first dive continues straight on.
        diveTargetPos = currentPosition + moveVector * diveRadius;
        diveInitPos = currentPosition - moveVector * diveRadius;

        // The marker is parented to the target's hurt box so it follows the target; OnDestroy
        // removes it.
        lockOnMarker = Instantiate(LockOnPrefab, targetEntity.hurtBoxTransform.position, Quaternion.identity, targetEntity.hurtBoxTransform);
    }

    void OnDestroy() {
        attackBox.entityCollisionEventHandlers -= OnTargetHit;

        if(lockOnMarker != null)
            Destroy(lockOnMarker);
    }

    void OnTargetHit(Entity givenEntity) {
        // The flag is cleared first so the split runs once, and this falcon's next contact takes
        // the lock-on branch.
        if(isUltimate) { 
			isUltimate = false;

			var burstPos = (Vector2) transform.position;
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(3, 
                burstPos + moveVector * 0.25f);

            // There are five children, one for each x from -2 to 2, and each gets its direction
            // from Globals.GetRotatedCircleVector applied to the current heading.
            for(int x = -2; x <= 2; x++) {
				var moveVec = Globals.GetRotatedCircleVector(12, x, moveVector);
                var birdProj = (WindFalcon) Projectile.CreateProjectile(parentEntity, Prefab, burstPos + moveVec, Globals.GetRotationQuaternion(moveVec));

                birdProj.attackBox.SetAttackInfo(attackBox.atkInfo);
				birdProj.moveVector = moveVec;
                birdProj.maxHits = maxHits;
                birdProj.moveSpeed = 20f;
				birdProj.SetLockOnParams(givenEntity, true);
                birdProj.skipInitialAirBurst = true;
            }
        }
        else if(!targetHit)
            SetLockOnParams(givenEntity);
        else if(givenEntity != null && givenEntity == targetEntity && hitCount >= (maxHits - 1))
            ResetProjectile();
    }
}
