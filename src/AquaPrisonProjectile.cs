/*
 * Implements a water projectile that flies until its attack box touches a non-destructible entity,
 * then stops, turns off its own contacts and locks onto that entity. While it holds the target,
 * Update moves it onto the target's hurt box every frame. A repeating ChaosStopwatch started in
 * OnTargetHit drives the damage ticks, and the last tick is stronger. A static knockback-ignore
 * mod stays on the target between ticks. When the ticks end or the target dies or disappears, a
 * release animation plays once and the object is destroyed after it finishes.
 */
using UnityEngine;

public class AquaPrisonProjectile : Projectile
{
    private const int baseHitCount = 6;
    /// <summary>
    /// OnTargetHit halves this and takes 2 from hitCount for a Player, so the prison stopwatch gets
    /// a delay of 0.5 and an interval count of 3 instead of 1 and 5.
    /// </summary>
    private float hitDelay = 1f;
    private int hitCount = baseHitCount;

    private int waterDropEffectTimer = -1;
    private float waterDropInterval = 0.2f;


    private static GameObject     prefab;
    public static GameObject Prefab
    {
        get { 
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AquaPrison.prefab");

            return prefab; }
    }

    
    private bool            targetHit;
    private Entity          targetEntity;
    private AttackInfo      initAtkInfo;
    private AttackInfo      baseAtkInfo;
    private AttackInfo      finalAtkInfo;
    private int             prisonStopwatchID;
    private bool            prisonDone;
    private bool            releaseAnimPlayed;

    /// <summary>
    /// Shared by every instance and created only once, in the first Awake. The same mod object is
    /// added to and removed from each held target's ignoreKnockbackVarStat.
    /// </summary>
    private static BoolVarStatMod ignoreKnockbackMod;

    public override void Awake()
    {
        base.Awake();

        targetEntity = null;
        targetHit = false;
        prisonDone = false;
        releaseAnimPlayed = false;

        if (ignoreKnockbackMod == null)
            ignoreKnockbackMod = new BoolVarStatMod("AquaPrisonSkill", Health.skillIgnoreMod);
    }

    public override void Start()
    {
        base.Start();

        attackBox.entityCollisionEventHandlers += OnTargetHit;
        // Builds the level-3 AttackInfo for the last tick and the level-2 one for the other ticks,
        // then returns the attack box to level 1 for the first contact hit. Reordering these calls
        // would leave the box at the wrong level.
        attackBox.ChangeAttackInfoLevel(3);
        finalAtkInfo = new AttackInfo(attackBox.atkInfo);
        attackBox.ChangeAttackInfoLevel(2);
        baseAtkInfo = new AttackInfo(attackBox.atkInfo);
        attackBox.ChangeAttackInfoLevel(1);

        waterDropEffectTimer = ChaosStopwatch.Begin(waterDropInterval, false);

        currentPosition = transform.position;
        SoundManager.PlayAudioWithDistance("WaterArcBasic", currentPosition, null, 24, -1, 0.8f);

        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
            5,
            currentPosition + moveVector * 0.25f, WaterDropEmitter.MedWaterExplosionOverride);

        PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(
            (int)WaterHitEffect.ChosenExplosion.ExplosionB, currentPosition + moveVector * 0.66f,
            null, Globals.GetRotationVector(moveVector));
    }

    private Vector2 currentPosition;

    public override void Update()
    { 
        if (targetHit)
        {
            // Holding continues only while the tick sequence is unfinished and the target still
            // exists with health above zero. Otherwise control falls to the release branch below.
            if (!prisonDone && targetEntity != null && targetEntity.gameObject != null && targetEntity.health.CurrentHealthValue > 0)
            {
                rigidbody2D.MovePosition(targetEntity.hurtBoxTransform.position);
                
                targetEntity.health.ignoreKnockbackVarStat.AddMod(ignoreKnockbackMod);

                switch (ChaosStopwatch.CheckInterval(prisonStopwatchID))
                {
                    case StopwatchState.Ready:
                    {
                        targetEntity.ignorePrevHitStunDuration = true;

                        // The knockback-ignore mod is lifted only around TakeDamage, so each tick
                        // lands without it, and it is added back right after.
                        targetEntity.health.ignoreKnockbackVarStat.RemoveMod(ignoreKnockbackMod);

                        // The tick whose remaining interval count is 0 deals finalAtkInfo. Every
                        // earlier tick deals baseAtkInfo and plays the loop sound.
                        if (ChaosStopwatch.GetRemainingIntervals(prisonStopwatchID) == 0)
                            targetEntity.health.TakeDamage(finalAtkInfo);

                        else
                        {
                            targetEntity.health.TakeDamage(baseAtkInfo);

                            SoundManager.PlayAudioWithDistance("AquaPrisonLoop", default, transform);
                        }

                        anim.Play("Attack", -1, 0);

                        targetEntity.health.ignoreKnockbackVarStat.AddMod(ignoreKnockbackMod);
                    } break;

                    case StopwatchState.Done:
                    {
                        // Ending the prison removes the mod for good, and the next frame takes the
                        // release branch.
                        prisonDone = true;

                        targetEntity.health.ignoreKnockbackVarStat.RemoveMod(ignoreKnockbackMod);
                    } break;
                }
            }
            else
            {
                // On the first release frame, this plays the animation and a ring of drops. Later
                // frames wait until the animation has played, then destroy the object rather than
                // returning it through ResetProjectile.
                if (!releaseAnimPlayed)
                {
                    releaseAnimPlayed = true;

                    anim.Play("Release", -1, 0);

                    WaterDropEmitter.EmitCircle(transform.position, 2, 18, 1.5f);
                }
                else if (anim.AnimPlayed())
                    Destroy(gameObject);
            }
        }
        else
        {
            // Before a hit, a timer restarted every 0.2 s emits two drops behind the projectile.
            if (ChaosStopwatch.Check(waterDropEffectTimer))
            {
                waterDropEffectTimer = ChaosStopwatch.Begin(waterDropInterval, false);

                PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
                    2, transform.position - (Vector3)moveVector * 0.25f);
            }

            base.Update();
        }
    }

    public override void HandleCollision(Collider2D other)
    {

        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
            5, transform.position - (Vector3)moveVector);

        base.HandleCollision(other);
    }

    public override void ResetProjectile()
    {

        // The burst effect is skipped once a target has been grabbed. The explode sound plays
        // either way.
        if (!targetHit)
        {
            PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(
                1, transform.position);
        }

        SoundManager.PlayAudioWithDistance("WaterExplode", transform.position, null, 24, -1, SoundManager.StandardPitchRange);

        base.ResetProjectile();
    }

    private void OnTargetHit(Entity hitEntity)
    {
        // Only the first valid entity is taken. Later hits, Destructible objects and null are
        // ignored.
        if (targetHit || hitEntity is Destructible || hitEntity == null) return;

        targetHit = true;
        targetEntity = hitEntity;
        rigidbody2D.velocity = Vector2.zero;

        // Turning off the attack box and the wall collider stops further contacts while the
        // projectile sits on the target.
        attackBox.gameObject.SetActive(false);

        wallCollider.gameObject.SetActive(false);

        if (hitEntity is Player)
        {
            hitDelay *= 0.5f;
            hitCount -= 2;
        }
        
        // Example: a non-player gets Begin(1, true, 1, 5), and a player gets Begin(0.5, true, 0.5,
        // 3).
        prisonStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, hitCount - 1);
        
        // Targets that ignore the hurt state get a sure slow, but only on the regular ticks,
        // because only baseAtkInfo changes.
        if (targetEntity.health.IgnoreHurtState)
            baseAtkInfo.slowChance = 1f;

        updateVelocity = false;

        anim.Play("Grab", -1, 0);

        PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(
            (int)WaterHitEffect.ChosenExplosion.ExplosionB, transform.position + (Vector3)moveVector.normalized * 0.5f,
            null, Globals.GetRotationVector(-moveVector));

        SoundManager.PlayAudioWithDistance("AquaPrisonImpact", default, transform);
    }

    public void SetRotationZero()
    {
        transform.localEulerAngles = Vector3.zero;
    }
}
