/*
 * Fires a wind shot that slows to a stop over its flight, grabs dynamic entities it touches and
 * drags them along with it. FixedUpdate eases the speed down, overwrites each held entity's
 * velocity with the projectile's own and emits swirl and trail effects on a burst stopwatch.
 * Hitting a wall stops the drag and damages every held entity at once. The empowered variant
 * bursts faster and ignores projectile collisions.
 */
using UnityEngine;
using System.Collections.Generic;

public class VacuumShot : Projectile {
    #region Members
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/VacuumShot.prefab");
            }
            return prefab;
        }
    }

    private float inRangeDist = 2f;
    private float burstInterval = 0.03f;
    private float trailLifeTime = 0.35f;
    private Color trailColor = new Color(1, 1, 1, 0.2f);
    private int wallHitAtkLevel = 2;

    /// <summary>
    /// Entities currently being dragged; GrabTargetOnContact fills it, FixedUpdate prunes it and a
    /// wall hit empties it.
    /// </summary>
    private List<Entity> hitList = new List<Entity>();
    private Entity tempEnt;
    private float moveSpeedUpperBound;
    private int burstStopwatchID;
    private bool hitWall;
    private Entity hitEnt;
    private ParticleSystemOverride WindSwirlMedOverride {
        get {
            if (isEmpowered) {
                return ParticleEffectOverrides.StartLifeTime0p12;
            }
            // Non-empowered swirls pick one of two lifetimes at random on each burst.
            return Random.value > 0.5 ? ParticleEffectOverrides.StartLifeTime0p15 : ParticleEffectOverrides.StartLifeTime0p2;
        }
    }

    private float lerpValue;
    private Vector2 dragVector;
    private bool attackDistabled;

    private int intervalCount;


    public bool isEmpowered;
    #endregion
    public override void Start() {
        base.Start();
        attackBox.entityCollisionEventHandlers -= this.GrabTargetOnContact;
        attackBox.entityCollisionEventHandlers += this.GrabTargetOnContact;

        if (isEmpowered) {
            alwaysWinCollision = true;
            burstInterval = 0.022f;
        } else {
            PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p5, Globals.GetRotationVector(moveVector));
        }
        // Bursts start after a random delay of up to burstInterval; the count is flyTime /
        // burstInterval truncated, so an empowered flyTime of 0.5 gives 0.5 / 0.022 = 22.7, which
        // becomes 22.
        burstStopwatchID = ChaosStopwatch.Begin(Random.Range(0, burstInterval), true, burstInterval, (int)(flyTime / burstInterval));
        PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position, moveVector, false);
        // Launch speed is kept as the starting point of the slowdown.
        moveSpeedUpperBound = moveSpeed;
    }
    public override void FixedUpdate() {
        if (!hitWall) {
            lerpValue = ChaosStopwatch.GetTimePercentage(flyStopwatchID);
            // Quadratic ease-out: halfway through the flight the speed is 1 - 0.25 = 75% of launch
            // speed, and it reaches 0 at the end.
            moveSpeed = Mathf.Lerp(moveSpeedUpperBound, 0, lerpValue * lerpValue);

            // After 70% of the flight the attack box and sprite are hidden once, so no new
            // entities are grabbed.
            if (!attackDistabled && lerpValue > 0.7f) {
                attackDistabled = true;
                attackBox.gameObject.SetActive(false);
                projectileSprite.SetActive(false);
            }

            dragVector = moveVector * moveSpeed;
            // Iterates backwards so RemoveAt does not skip entries. Entities that are gone or more
            // than inRangeDist (2) away are released, and the rest are given the projectile's
            // velocity.
            for (int i = hitList.Count - 1; i >= 0; i--) {
                tempEnt = hitList[i];
                if (tempEnt == null || Vector2.Distance(tempEnt.hurtBoxTransform.position, transform.position) > inRangeDist) {
                    hitList.RemoveAt(i);
                    continue;
                }
                tempEnt.rigidbody2D.velocity = dragVector;
            }
            StopwatchState burstCounter = ChaosStopwatch.CheckInterval(burstStopwatchID, true);
            switch (burstCounter) {
                case StopwatchState.Ready:
                    if (moveVector != Vector2.zero) {
                        intervalCount++;
                        PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, transform.position, WindSwirlMedOverride, Globals.GetRotationVector(moveVector));

                        // From the third burst on, non-empowered shots add a trail segment running
                        // from two to one moveVector lengths behind.
                        if (intervalCount > 2 && !isEmpowered) {
                            SectionedTrailEmitter emitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail");

                            emitter.Emit(transform.position - ((Vector3)moveVector * 2), transform.position - (Vector3)moveVector,
                                -1, true, -1, true, trailLifeTime, 0f, trailColor, true, Vector3.right);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        base.FixedUpdate();
    }

    public override void ResetProjectile() {
        // After a wall hit, the wall effects have already played and moveVector is zero, so the
        // burst is skipped.
        if (!hitWall) {
            PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position, moveVector, false);
        }

        base.ResetProjectile();
        attackBox.entityCollisionEventHandlers -= this.GrabTargetOnContact;
    }

    public override void HandleWallCollision(Collider2D other) {
        if (hitWall) {
            return;
        }
        hitWall = true;
        projectileSpriteRenderer.enabled = false;

        //if it holds targets, play a burst and shoot dust out in a circle
        if (hitList.Count > 0) {
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(8, transform.position, null);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, -1, -1f, transform.position);
        } else {
            PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector));
        }
        AttackInfo curInfo = attackBox.GenerateAttackInfo(attackBox.statData, wallHitAtkLevel, attackBox.atkInfo.isUltimate);
        // Knockback is taken along the travel direction before moveVector is cleared on the next
        // line; in the other order the knockback would be zero.
        curInfo.knockbackVector = moveVector * curInfo.knockbackMultiplier;
        moveVector = Vector2.zero;
        for (int i = hitList.Count - 1; i >= 0; i--) {
            if (hitList[i] != null) {
                hitList[i].health.TakeDamage(curInfo);
            }
        }
        hitList.Clear();

        base.HandleWallCollision(other);
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true) {
        if (isEmpowered) {
            return;
        }
        base.OnProjectileCollision(other, otherProjectile, doCalculations);
    }

    private void GrabTargetOnContact(Entity hitEnt) {
        // Only dynamic bodies with health are taken, and only if they are not already held,
        // grab-immune, invulnerable or knockback-immune; nothing is grabbed after a wall hit.
        if (hitWall || hitEnt == null
            || hitList.Contains(hitEnt) || hitEnt.rigidbody2D == null || hitEnt.rigidbody2D.bodyType != RigidbodyType2D.Dynamic ||
            hitEnt.health == null ||
            hitEnt.health.ignoreGrab || hitEnt.health.invulnerable || hitEnt.health.IgnoreKnockback) {
            return;
        }
        hitList.Add(hitEnt);
    }
}
