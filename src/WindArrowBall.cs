/*
 * Wind ball that spins in place during a spawn delay, then flies until its flight stopwatch ends
 * and halts there. Start sets the rotation targets and holds velocity off; Update drives the spin
 * from the life stopwatch, enables motion and the attack collider once the spawn stopwatch stops,
 * and zeroes speed when flight ends. A halted ball touching another projectile with the same skill
 * ID and category detonates with it, firing a ring of arrows. Without that, ResetProjectile does
 * nothing until the life stopwatch is done.
 */
using UnityEngine;

public class WindArrowBall : Projectile {
    static GameObject _prefab = null;

    /// <summary>
    /// Gates the spawn phase: Update returns early while it runs; Start sets its delay from
    /// spawnDelay.
    /// </summary>
    private ChaosQuickStopwatch spawnStopwatch = new ChaosQuickStopwatch(0.5f);
    /// <summary>
    /// Number of arrows fired around the ball on detonation.
    /// </summary>
    int arrowCount = 12;

    Vector3 startRotation;
    Vector3 targetRotation;
    float spinLerpValue;

    bool isSpinning = true;
    bool isStopped = false;

    /// <summary>
    /// Set by a same-skill collision; lets ResetProjectile run before the life stopwatch finishes
    /// and makes it fire the arrow ring.
    /// </summary>
    bool queueDetonate = false;

    public Transform parentTransform;
    public ParticleSystem spinEffect;

    public SpriteRenderer[] arrowSprites;

    Projectile currentAS = null;
    public float spawnDelay = 1f;

    bool spawnCompleted = false;

    public static GameObject Prefab {
        get {
            if(_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindArrowBall.prefab");
            }
            return _prefab;
        }
    }

    public override void Start() {
        base.Start();

        updateVelocity = false;
        spawnStopwatch.SetDelay(spawnDelay, false, true);

        goThroughWalls = true;

        startRotation = projectileSprite.transform.localEulerAngles;
        targetRotation = startRotation;
        // 1800 degrees is five full turns, spread by Update over the whole life stopwatch.
        targetRotation.z += 1800f;

        SoundManager.PlayWithDistAndSPR("StandardSpin", transform.position);
        SoundManager.PlayWithDistAndSPR("WindThump", transform.position);
    }

    public override void Update() {
        if(isSpinning) {
            // Spin progress is the life stopwatch's fraction, e.g. 0.5 puts the sprite 900 degrees
            // along; once it reaches 1 the final angle is set and spinning stops for good.
            spinLerpValue = ChaosStopwatch.GetTimePercentage(lifeStopwatchID);
            isSpinning = spinLerpValue < 1f;
            projectileSprite.transform.localEulerAngles = Vector3.Lerp(startRotation, targetRotation, spinLerpValue);
        }

        if(!spawnCompleted) {
            // Until the spawn stopwatch stops, nothing below runs, base.Update included, so the
            // ball only spins; on the first frame after, flight time restarts and the attack
            // collider turns on.
            if(spawnStopwatch.IsRunning) return;
            spawnCompleted = true;

            updateVelocity = true;
            RefreshFlightTime(false);
            attackBox.collider.enabled = true;
            SoundManager.PlayWithDistAndSPR("WindBlastSharp", transform.position);
        }

        base.Update();

        if(!isStopped) {
            // When the flight stopwatch reports done the ball halts for the rest of its life; only
            // then can HandleProjectileCollision detonate it.
            if(ChaosStopwatch.Check(flyStopwatchID)) {
                isStopped = true;
                moveSpeed = 0f;         
            }
        }
    }

    public override void ResetProjectile() {
        
        // Without a queued detonation, reset requests are ignored until the life stopwatch is
        // done.
        if(!queueDetonate) {
            if(!ChaosStopwatch.Check(lifeStopwatchID)) {
                return;
            }
        } else {
            SoundManager.PlayAudioWithDistance("VacuumExplosion", transform.position, null, 24f, -1, 1.2f);
            for(int i = 0; i < arrowCount; i++) {
                // One arrow per index, aimed along directions that Globals.GetRotatedCircleVector
                // derives from arrowCount, the index and moveVector.
                CreateArrow(Globals.GetRotatedCircleVector(arrowCount, i, moveVector));
            }
        }

        base.ResetProjectile();
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, transform.position, ParticleEffectOverrides.FlipX);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.5f, -1f, -1f, transform.position);
    }

    public override void HandleProjectileCollision(Collider2D other) {
        // A moving ball ignores projectile collisions entirely.
        if(!isStopped) return;

        colProj = other.GetComponentInParent<Projectile>();
        
        if(colProj == null || ignoreProjectileCollisions || colProj.ignoreProjectileCollisions || collidedProjectiles.Contains(colProj) || attackBox.atkInfo == null || colProj.attackBox.atkInfo == null) return;

        // A projectile of the same skill makes both detonate: the other gets queueDetonate too
        // when it is a WindArrowBall, then both reset; other skills get the base handling.
        if(colProj.attackBox.atkInfo.skillID == attackBox.atkInfo.skillID &&
           colProj.attackBox.atkInfo.skillCategory == attackBox.atkInfo.skillCategory) {
            colProj.attackBox.atkInfo.skillCategory = string.Empty; //To make the arrow not double detonate
            queueDetonate = true;
            if(colProj is WindArrowBall) ((WindArrowBall)colProj).queueDetonate = true;
            ResetProjectile();
            colProj.ResetProjectile();
        } else {
            base.HandleProjectileCollision(other);
        }
    }

    /// <summary>
    /// Each arrow inherits the ball's owner and attack info at level 3, flies at 18 for 0.25
    /// seconds, keeps going after hits, and is parented to parentTransform when one is set.
    /// </summary>
    void CreateArrow(Vector2 givenVector) {
        currentAS = Globals.ChaosInst<Projectile>(Arrow.Prefab, null, transform.position, Globals.GetRotationQuaternion(givenVector));
        currentAS.parentEntity = parentEntity;
        currentAS.parentObject = parentObject;
        currentAS.attackBox.SetAttackInfo(attackBox.atkInfo, 3);
        currentAS.attackBox.knockbackOverwriteVector = givenVector;
        currentAS.moveVector = givenVector;
        currentAS.moveSpeed = 18f;
        currentAS.flyTime = 0.25f;
        currentAS.disableOnHit = false;
        if(parentTransform != null) {
            currentAS.transform.SetParent(parentTransform);
        }
    }

    public void StopBall() {
        // Stops the flight stopwatch that Update checks before halting the ball.
        ChaosStopwatch.Stop(flyStopwatchID);
    }

    public void MidSpawn() {
        PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p25, new Vector3(0, 0, Random.Range(-20, 20)));
        PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p25, new Vector3(0, 0, Random.Range(-170, -200)));
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1f, -1f, transform.position);
    }

    public void EndSpawn() {
        spinEffect.Play();
    }
}
