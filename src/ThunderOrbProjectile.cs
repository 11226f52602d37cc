/*
 * A lightning orb that drags a sectioned lightning trail. On wall hits, ricochets and reset it
 * releases a lightning burst using the attack info at burstLevel. HandleCollision picks the
 * nearest reachable target within ricochetRadius, turns toward it and refreshes flight time, and
 * each ricochet sets the speed to 32. Reset does not return the orb to a pool: it stops it, plays
 * the explode animation and destroys the object after 0.25s.
 */
using UnityEngine;


public class ThunderOrbProjectile : Projectile
{
    #region Properties and Variables
    static GameObject prefab;

    /// <summary>
    /// Selects both the burst attack info and the damage stat level.
    /// </summary>
    public int burstLevel = 2;
    private float ricochetMoveSpeed = 32;

    ParticleEffect lstEmitter;
    AttackInfo burstInfo;
    /// <summary>
    /// Blocks a second burst until OnRicochet clears it. A wall hit bursts first, so the burst call
    /// inside OnRicochet returns early, and the flag is then cleared for the next impact.
    /// </summary>
    bool burstCreated;
    bool destroyQueued;

    public static GameObject Prefab
    {
        get { return prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/Projectiles/ThunderOrbProjectile.prefab"); }
    }
    #endregion

    #region MonoBehaviour
    public override void Start()
    {
        base.Start();

        lstEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail");
        lstEmitter.followTransform = transform;
        lstEmitter.reqFollowTrans = true;
        // The trail's particle rotation follows the launch direction minus 90°, with a short 0.12s
        // lifetime.
        lstEmitter.Play(10, null,
                        new ParticleSystemOverride()
                        {
                            startRotation = Globals.GetRotationVector(moveVector).z + -90,
                            startLifetime = 0.12f
                        });

        burstInfo = attackBox.GetAtkInfoAtLevel(burstLevel);

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, transform.position, LightningAuraEffect.SmallMedAuraOverride);
        SoundManager.PlayWithDistAndSPR("ThunderBounce", transform.position, 1);
    }


    public override void ResetProjectile()
    {
        // Later calls do nothing, so the burst and the destroy are scheduled only once.
        if (destroyQueued) { return; }
        destroyQueued = true;
        // The 0.25s delay leaves time for the explode animation before the object goes.
        Destroy(gameObject, 0.25f);
        CreateBurst(transform.position);
        moveSpeed = 0;
        moveVector = Vector2.zero;
        rotation = false;
        anim.Play("Explode", -1, 0);
        StopEmitter();
    }


    void OnDestroy()
    {
        // Also stops the trail when the object is destroyed by any other route.
        StopEmitter();
    }


    public override void UpdateCalculatedDamage(bool initDamageOverride = false)
    {
        base.UpdateCalculatedDamage(initDamageOverride);
        // Overwrites the base result with the damage stat at burstLevel.
        calculatedDamage = projectileStatData.GetValue<int>(StatData.damageStr, burstLevel);
    }


    public override void OnRicochet()
    {
        CreateBurst(transform.position);
        burstCreated = false;
        moveSpeed = ricochetMoveSpeed;
    }


    public override void HandleWallCollision(Collider2D other)
    {
        CreateBurst(transform.position);
        if (globalProjectileWallCollisionEvents != null) globalProjectileWallCollisionEvents(this);
        // Stopping the fly stopwatch once the ricochets are used up ends the flight before the
        // shared collision logic runs.
        if(ricochetCounter >= ricochetAmount)
            ChaosStopwatch.Stop(flyStopwatchID);
        HandleCollision(other);
    }


    public override void HandleCollision(Collider2D other)
    {
        // Only colliders that have a parent and do not belong to the shooter count.
        if (other.transform.parent != null && !IsParentObject(other.gameObject))
        {
            // Zero damage is handled the same way as disableOnHit.
            if (disableOnHit || calculatedDamage == 0)
            {
                flagForReset = true;
            }
            else if (ricochet && ricochetAmount > 0)
            {
                ricochetCounter++;

                //Update next ricochet target
                nextTargetInfo = Entity.GetClosestTarget(targetGroup, transform.position, ricochetRadius, false, null,
                                                         other.transform.parent.gameObject, true, ChaosCollisions.layerUpperWallAndObst);

                // With no next target, or with ricochets used up, the flight stops and the counter
                // resets.
                if (nextTargetInfo == null || ricochetCounter >= ricochetAmount)
                {
                    ChaosStopwatch.Stop(flyStopwatchID);
                    ricochetCounter = 0;
                }
                else
                {
                    OnRicochet();
                    ChaosStopwatch.Refresh(flyStopwatchID, flyTime);
                    // Aims at the target's hurt box, and clears isPointedAtMoveVector so the
                    // sprite turns to the new direction.
                    moveVector = (nextTargetInfo.hurtBoxPosition - transform.position).normalized;
                    isPointedAtMoveVector = false;
                }
            }
        }
    }

    private void CreateBurst(Vector2 givenPos)
    {
        if (burstCreated)
        { return; }
        burstCreated = true;
        // The burst's knockback uses the orb's current travel direction.
        LightningBurst.CreateBurst(givenPos, burstInfo).attack.knockbackOverwriteVector = moveVector;
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, givenPos, LightningAuraEffect.SmallMedAuraOverride);
        SoundManager.PlayWithDistAndSPR("BoltRailBasic", givenPos);
    }

    // Delete emitter here as a failsafe for any edge cases where the bolt disappears before the trail
    private void StopEmitter()
    {
        if (lstEmitter != null)
        {
            lstEmitter.Stop();
            // Clearing the reference makes repeat calls from reset and OnDestroy harmless.
            lstEmitter = null;
        }
    }
    #endregion
}
