/*
 * A chargeable boulder sits hidden and still while currentCharge is raised, then flies once
 * released, with damage scaled by the charge. The first entity or wall it meets starts a stopwatch
 * that opens the attack box once per tick, spending one charge per tick. When the ticks run out,
 * the reset bursts earth and, at full charge, scatters a ring of caltrops. Clashes with other
 * projectiles trade damage and recompute the charge that is left.
 */
using System;
using Chaos;
using UnityEngine;

public class ExplodingBoulder : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ExplodingBoulder.prefab"));

    public int maxCharge = 20;
    private float LerpValue => currentCharge / (float)maxCharge;

    private float hitDelay = 62f / 1000f;

    private CircleCollider2D[] circCols;

    public bool released;
    private bool releaseVarsSet;

    private Vector2 releaseVector;

    private int baseDamage;
    public int currentCharge;

    private float chargeProgress;
    private bool chargeCompleted;

    private float animSpeed = 1f;

    private bool targetHit;
    private int hitStopwatchID;

    private bool hitWall;

    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.2f);

    private Vector2 currentPosition;

    private bool showSpark;

    private ThrownCaltrop currentTC;

    private AttackInfo caltropInfo;

    public override void Awake()
    {
        base.Awake();
        circCols = GetComponentsInChildren<CircleCollider2D>();
        // The colliders stay off until release, so a charging boulder hits nothing.
        EnableColliders(false);
        Hide();
    }

    public override void Start()
    {
        base.Start();
        baseDamage = calculatedDamage;
        // Removing the handler before adding it keeps a single subscription if Start runs again.
        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;
    }

    public override void Update()
    {
        // The drill loop restarts every 0.2 s until a target is hit.
        if(!targetHit && !audioStopwatch.IsRunning)
        {
            audioStopwatch.IsRunning = true;
            SoundManager.PlayWithDistAndSPR("DrillLoop", transform.position, 0.85f);
        }

        if(!releaseVarsSet)
        {
            if(!chargeCompleted)
            {
                // At half charge the animation speed is 1.55 and the move speed 15; once progress
                // reaches 1, both stop updating.
                chargeProgress = LerpValue;
                chargeCompleted = chargeProgress >= 1f;
                animSpeed = Mathf.Lerp(0.1f, 3f, chargeProgress);
                anim.speed = animSpeed;

                moveSpeed = Mathf.Lerp(10f, 20f, chargeProgress);

                if (!projectileSpriteRenderer.enabled)
                    Show();
            }

            // Returning here skips base.Update, so the boulder does not move before release.
            if(!released)
                return;

            // This runs once: the heading at release is kept for the caltrop ring, and damage
            // becomes base times charge, e.g. 5 × 20 = 100.
            releaseVarsSet = true;
            releaseVector = moveVector;
            EnableColliders();
            calculatedDamage = baseDamage * currentCharge;
        }

        base.Update();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if(targetHit)
        {
            // Ready spends a charge and opens the attack box for one hit, Running closes it
            // between ticks, and Done ends the projectile.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true))
            {
                case StopwatchState.Ready:

                    currentCharge--;
                    attackBox.gameObject.SetActive(true);

                    if(hitWall)
                    {
                        // Toggling shows a wall spark on every second tick.
                        showSpark = !showSpark;
                        if(showSpark)
                        {
                            currentPosition = transform.position;
                            PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, currentPosition, currentPosition + UnityEngine.Random.insideUnitCircle, null, null);
                        }
                    }

                    SoundManager.PlayWithDistAndSPR("PopSnap", transform.position);

                    break;
                case StopwatchState.Running:
                    attackBox.gameObject.SetActive(false);
                    break;
                case StopwatchState.Done:
                    ResetProjectile();
                    break;
            }
        }
    }

    public override void ResetProjectile()
    {
        currentPosition = transform.position;

        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.gameObject.SetActive(false);

        PoolManager.GetPoolItem<LeafEmitter>("FallingLeafEmitter").EmitSingle(4,
            currentPosition + Vector2.up,
            ParticleEffectOverrides.RadiusTwo, null, 0f, null, LeafEmitter.LeafColor.Green);

        PoolManager.GetPoolItem<ParticleEffect>("ThornEmitter").Emit(30, currentPosition);
        PoolManager.GetPoolItem<ParticleEffect>("ThornEmitter").Emit(10, currentPosition, ParticleEffectOverrides.Radius0p25);

        base.ResetProjectile();

        SoundManager.PlayWithDistAndSPR("ExplosionPop", currentPosition);

        // An unreleased boulder only shows the effects. A released one bursts at level 2, or at
        // level 3 plus caltrops when fully charged.
        if(released)
        {
            if(chargeCompleted)
            {
                CreateCaltropRing();
                EarthBurst.CreateBurst(currentPosition, attackBox.GetAtkInfoAtLevel(3), 2.5f).skipParticleEmit = true;
            }
            else
                EarthBurst.CreateBurst(currentPosition, attackBox.GetAtkInfoAtLevel(2), 2.5f).skipParticleEmit = true;
        }
    }

    public void OnTargetHit(Entity givenEnt)
    {
        if(!hitWall)
        {
            // Null or destructible hits are ignored until a wall has been hit, which is what lets
            // HandleWallCollision pass null.
            if ((givenEnt == null) || (givenEnt is Destructible))
                return;
        }

        if(!targetHit)
        {
            targetHit = true;
            moveSpeed = 3f;

            // One charge is spent on impact and the stopwatch ticks off the rest; flight time
            // covers every tick plus a second, so 19 charges give 0.062 × 19 + 1 ≈ 2.18 s.
            currentCharge--;

            hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, currentCharge);

            flyTime = hitDelay * currentCharge + 1f;
            RefreshFlightTime();

            SoundManager.PlayWithDistAndSPR("PopSnap", transform.position);
        }
    }

    private void CreateCaltropRing()
    {
        caltropInfo = attackBox.GetAtkInfoAtLevel(4);
        AttackInfo.SetFloorTargets(caltropInfo.targetNames);
        // The ring centre sits 0.9 below the boulder, and after a wall hit it moves back 1.5 times
        // the release heading.
        currentPosition = transform.position + Vector3.down * 0.9f;
        if (hitWall)
            currentPosition -= releaseVector * 1.5f;

        // One caltrop goes at the centre, six at radius 1.5 on the odd steps of a 12-step circle,
        // and six at radius 2.75 on a 6-step circle, all turned by the release heading.
        CreateCaltrop(currentPosition);

        for(int i = 1; i < 12; i+=2)
            CreateCaltrop(currentPosition + Globals.GetRotatedCircleVector(12, i, releaseVector) * 1.5f);

        for (int i = 0; i < 6; i++)
            CreateCaltrop(currentPosition + Globals.GetRotatedCircleVector(6, i, releaseVector) * 2.75f);
    }

    private void CreateCaltrop(Vector2 givenPosition)
    {
        // Blocked targets are skipped. Each caltrop spawns at the ring centre and flies to its
        // target, using the caltropInfo that CreateCaltropRing set beforehand.
        if (!Globals.IsCircleClear(givenPosition, 0.125f, ChaosCollisions.layerAllWallAndObst))
            return;

        currentTC = Globals.ChaosInst<ThrownCaltrop>(ThrownCaltrop.Prefab, null, currentPosition);
        currentTC.attack.SetAttackInfo(caltropInfo);
        currentTC.targetPosition = givenPosition;
        currentTC.lifeTime = 3.5f;
        currentTC.layerMask = ChaosCollisions.layerAllWallAndObst;
        currentTC.useLineCastPosition = true;
    }

    public void EnableColliders(bool status = true)
    {
        for (int i = 0; i < circCols.Length; i++)
            circCols[i].enabled = status;
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
    {
        if (doCalculations)
        {
            // Damage is traded both ways: 60 against 25 leaves this boulder at 35 and the other at
            // -35. The other is told with doCalculations false, so the exchange happens only once.
            int tempCalculatedDamage = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = tempCalculatedDamage;
            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Above 10 damage the boulder keeps going with its charge recomputed (35 / 5 rounds up to
        // 7), and the other projectile loses all its damage. Otherwise charge and damage drop to
        // zero and base collision handling runs.
        if(calculatedDamage > 10)
        {
            currentCharge = Mathf.CeilToInt(calculatedDamage / (float)baseDamage);
            otherProjectile.calculatedDamage = 0;
        }
        else
        {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add(otherProjectile);
    }

    public override void HandleWallCollision(Collider2D hitCol)
    {
        if (hitWall)
            return;

        // This runs once: the boulder stops dead and its knockback multiplier is set to -5 before
        // the grind starts.
        hitWall = true;

        updateVelocity = false;
        moveVector = Vector2.zero;
        rigidbody2D.velocity = Vector2.zero;

        attackBox.knockbackMultiplierOverride = -1f;
        attackBox.atkInfo.knockbackMultiplier = -5f;
        attackBox.atkInfo.knockbackOverwrite = false;

        // hitWall is already true, so the null entity gets past the guard in OnTargetHit.
        OnTargetHit(null);

        if (Projectile.globalProjectileWallCollisionEvents != null)
            Projectile.globalProjectileWallCollisionEvents(this);

        SoundManager.PlayWithDistAndSPR("PopSnap", transform.position);
    }
}
