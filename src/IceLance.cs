/*
 * Ice lance that grabs dynamic, vulnerable entities it touches and drags them along at its own
 * velocity. When it hits a wall, it stops, damages the caught entities with a level 2 attack and
 * shortens its remaining flight. On reset after a wall hit, they take a further level 3 attack.
 * Entities that ignore grabs or knockback end the lance at once. A form effect plays until the
 * form animation reaches 0.8, and a snow trail starts once thrown is set. SetNewTimerIDs lets the
 * lance run off an external stopwatch.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceLance : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceLance.prefab")); }
    }

    public bool thrown;
    /// <summary>
    /// Entities currently caught. Each is added at most once.
    /// </summary>
    List<Entity> hitList = new List<Entity>();
    Entity tempEnt;

    bool hitWall;
    Vector2 dragVector;
    /// <summary>
    /// A caught entity is released once its hurt box is more than 3 units from the lance.
    /// </summary>
    float inRangeDist = 3;

    [HideInInspector]
    public bool isLarge;
    ParticleEffect snowEffect;
    IcicleFormEffect formEffect;

    AttackInfo wallAtkInfo;
    AttackInfo resetAtkInfo;

    [HideInInspector]
    public bool shortWallHitDelay;

    [HideInInspector]
    public bool ignoreWallRefresh;

    public override void Start()
    {
        base.Start();

        attackBox.entityCollisionEventHandlers -= GrabTargetOnContact;
        attackBox.entityCollisionEventHandlers += GrabTargetOnContact;

        SoundManager.PlayWithDistAndSPR("IceFormQuick", transform.position);

        formEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
        formEffect.Play(40, -20, 0.2f, 3f, transform);

        wallAtkInfo = attackBox.GenerateAttackInfo(attackBox.statData, 2, attackBox.atkInfo.isUltimate);
        resetAtkInfo = attackBox.GenerateAttackInfo(attackBox.statData, 3, attackBox.atkInfo.isUltimate);
    }

    public override void Update()
    {
        if (formEffect != null && anim.AnimPlayed(0.8f))
        {
            StopEffect();
        }

        // The snowEffect null check makes the trail and the burst start only once after throwing.
        if (thrown && snowEffect == null)
        {
            snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
            snowEffect.reqFollowTrans = true;
            snowEffect.followTransform = transform;
            snowEffect.Play(40, default(Vector3?), null, lifeTime);

            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
                .Emit(5, transform.position);
        }

        if (!hitWall)
        {
            // Caught entities get the lance's velocity; a direction of (1,0) at speed 12 drags
            // them at (12,0).
            dragVector = moveVector * moveSpeed;

            // The loop walks backwards so RemoveAt does not skip the following entry.
            for (int i = hitList.Count - 1; i >= 0; i--)
            {
                tempEnt = hitList[i];

                if (!tempEnt || !tempEnt.hurtBoxTransform
                    || Vector2.Distance(tempEnt.hurtBoxTransform.position,
                    transform.position) > inRangeDist)
                {
                    hitList.RemoveAt(i);
                }
                else
                {
                    tempEnt.rigidbody2D.velocity = dragVector;
                }
            }
        }

        base.Update();
    }

    public override void HandleWallCollision(Collider2D other)
    {
        if (hitWall)
        {
            return;
        }

        hitWall = true;
        projectileLight.SetActive(false);

        attackBox.knockbackOverwriteVector = moveVector;
        // The lance is nudged 0.25 units further along its path before stopping.
        transform.position += (Vector3)moveVector * 0.25f;
        moveVector = Vector2.zero;

        foreach (Entity tempEnt in hitList)
        {
            if (tempEnt)
            {
                tempEnt.rigidbody2D.velocity = Vector2.zero;
                tempEnt.health.TakeDamage(wallAtkInfo, null, false);
            }
        }

        // With the attack box inactive, no more entities can be grabbed.
        attackBox.gameObject.SetActive(false);

        if (!ignoreWallRefresh)
        {
            // Unless ignoreWallRefresh is set, the remaining flight becomes 0.125 or 0.35 seconds.
            flyTime = shortWallHitDelay ? 0.125f : 0.35f;

            RefreshFlightTime(false);
        }

        base.HandleWallCollision(other);
    }

    public override void ResetProjectile()
    {
        // The second damage applies only to entities pinned by a wall impact.
        if (hitWall)
        {
            foreach (Entity tempEnt in hitList)
            {
                if (tempEnt)
                {
                    tempEnt.rigidbody2D.velocity = Vector2.zero;
                    tempEnt.health.TakeDamage(resetAtkInfo, null, false);
                }
            }
        }

        StopEffect();

        attackBox.entityCollisionEventHandlers -= GrabTargetOnContact;

        base.ResetProjectile();

        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
            .Emit(30, transform.position);

        SoundManager.PlayWithDistAndSPR("IceExplode", transform.position);

        hitList.Clear();
    }

    void GrabTargetOnContact(Entity hitEntity)
    {
        if (hitWall || !hitEntity || hitList.Contains(hitEntity) || !hitEntity.rigidbody2D
            || hitEntity.rigidbody2D.bodyType != RigidbodyType2D.Dynamic
            || !hitEntity.health || hitEntity.health.invulnerable)
        {
            return;
        }

        hitList.Add(hitEntity);

        // hitWall is set before ResetProjectile so that this entity, already in the list, takes
        // the reset damage.
        if (hitEntity.health.ignoreGrab || hitEntity.health.IgnoreKnockback)
        {
            hitWall = true;
            ResetProjectile();
        }
    }

    void StopEffect()
    {
        if (formEffect != null)
        {
            formEffect.Stop();
            formEffect = null;
        }

        if (snowEffect != null)
        {
            snowEffect.Stop();
            snowEffect = null;
        }
    }

    /// <summary>
    /// Flight and life both follow the given stopwatch, so they end together.
    /// </summary>
    public void SetNewTimerIDs(int givenID, bool givenIgnore = false)
    {
        flyStopwatchID = givenID;
        lifeStopwatchID = givenID;
        ignoreWallRefresh = givenIgnore;
    }

    public int GetFlyStopwatchID()
    {
        return flyStopwatchID;
    }
}
