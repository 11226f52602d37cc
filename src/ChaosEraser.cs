/*
 * A slow-starting chaos projectile that latches onto the first entity it touches and damages it in
 * a rapid series. Before a hit, speed eases up from zero while the base movement runs. OnTargetHit
 * stops the eraser, disables its attack box and wall collider, starts a hit stopwatch and spawns a
 * fresh eraser ahead to carry on. Plain enemies are pulled onto the eraser and shrunk in
 * LateUpdate. Other entities take 10 hits, 0.08 s apart, while the eraser rides their hurt box.
 * ResetProjectile waits for the series to end, then closes and destroys the object.
 */
using UnityEngine;
using Chaos;
using Chaos.VectorExtensions;

public class ChaosEraser : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosEraser.prefab")); }
    }

    /// <summary>
    /// A 0.625 s speed ramp, delayed by 0.2 s on the alternate start, and a 0.5 s attach lerp after
    /// a hit.
    /// </summary>
    ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.625f);
    ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(0.5f);

    bool targetHit;
    bool eraseMode;
    
    /// <summary>
    /// Once set, Update, FixedUpdate and LateUpdate return at once while the close animation plays
    /// before destruction.
    /// </summary>
    bool resetQueued;

    int hitStopwatchID;
    public bool useAltStart;
    float hitInterval = 0.08f;
    /// <summary>
    /// 10 hits at 0.08 s span about 0.8 s; erase mode raises the count to 999.
    /// </summary>
    int hitCount = 10;
    bool hitComplete;

    int effectStopwatchID;

    float lerpValue;

    Entity hitEntity;
    AttackInfo hitAtkInfo;
    Vector2 hitPosition;
    Transform followTrans;
    Vector3 followOffset;
    Transform hitTrans;

    public ParticleSystem chaosEffect;
    public ParticleEffect chargeEffect;
    bool chargeEffectStarted;

    Entity ignoreEntity;
    /// <summary>
    /// Each read draws a new delay, so the repeating effects come at uneven intervals.
    /// </summary>
    float EffectDelay { get { return Random.Range(0.1f, 0.15f); } }

    float originalMoveSpeed;
    float moveLerpValue;
    bool moveSpeedReset;

    public bool useDmgOverride;

    public override void Start()
    {
        base.Start();

        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;

        SoundManager.PlayWithDistAndSPR("ChaosBeamStart", transform.position);

        if (useAltStart)
        {
            moveStopwatch.SetDelay(0.2f);
            transform.localScale *= 1.25f;
        }

        originalMoveSpeed = moveSpeed;
        moveSpeed = 0f;
        moveStopwatch.IsRunning = true;
    }
    public override void Update()
    {
        if (resetQueued)
            return;
        if (!targetHit)
            base.Update();
    }
    public override void FixedUpdate()
    {
        if (resetQueued)
            return;
        if (ChaosStopwatch.Check(effectStopwatchID))
            PlayEffects();

        if (targetHit)
        {
            chaosEffect.Stop();
            if (chargeEffect != null)
            {
                chargeEffect.Stop();
                chargeEffect.effectEmitter.Clear();
            }

            // A vanished or dead entity stops the hit stopwatch before the interval check below
            // reads it.
            if (hitEntity == null || hitEntity.currentStateName.Contains("Dead"))
                ChaosStopwatch.Stop(hitStopwatchID);

            // Each Ready tick deals one level-2 hit. Done sets hitComplete first, because
            // ResetProjectile ignores calls while a hit series is unfinished.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    hitEntity.health.TakeDamage(hitAtkInfo);
                    break;
                case StopwatchState.Done:
                    hitComplete = true;
                    ResetProjectile();
                    break;
                default:
                    break;
            }
        }
        else
        {
            base.FixedUpdate();

            if (!moveSpeedReset)
            {
                moveLerpValue = moveStopwatch.TimePercentage;
                moveSpeedReset = moveLerpValue >= 1f;
                moveSpeed = Mathf.Lerp(0f, originalMoveSpeed, Globals.GetSmoothLerpValue(moveLerpValue));
                // At 75 % of the ramp the charge effect starts once and follows this transform.
                if(moveLerpValue >= 0.75f && !chargeEffectStarted)
                {
                    chargeEffectStarted = true;
                    chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
                    chargeEffect.followTransform = transform;
                    chargeEffect.reqFollowTrans = true;
                    chargeEffect.Play(4f, transform.position);
                }
            }
        }
    }
    /// <summary>
    /// Runs after the frame's movement so the positions set here win. Scale lerps from the current
    /// scale each frame, so the shrink compounds and lands on 0.01 when the stopwatch completes.
    /// </summary>
    private void LateUpdate()
    {
        if (resetQueued || !targetHit)
            return;
        if (eraseMode)
        {
            lerpValue = lerpStopwatch.TimePercentage;
            if (hitEntity != null)
            {
                hitEntity.transform.position = Vector3.Lerp(hitPosition, transform.position, lerpValue);
                hitEntity.transform.localScale = Vector3.Lerp(hitEntity.transform.localScale, Vector3.one * 0.01f, lerpValue);
            }
        }
        else if (followTrans != null)
        {
            lerpValue = lerpStopwatch.TimePercentage;
            // The offset also lerps from its current value, so it closes faster than linearly and
            // reaches zero when the stopwatch ends, seating the eraser on the hurt box.
            followOffset = Vector3.Lerp(followOffset, Vector3.zero, lerpValue);
            transform.position = followTrans.position + followOffset;
        }
    }
    public override void ResetProjectile()
    {
        // Calls during the hit series are ignored; the Done case in FixedUpdate calls this again
        // after setting hitComplete.
        if (targetHit && !hitComplete)
            return;

        resetQueued = true;
        moveVector = Vector2.zero;
        rigidbody2D.velocity = Vector2.zero;

        anim.Play("Close");
        if (chargeEffect != null)
            chargeEffect.effectEmitter.Stop();
        chaosEffect.Stop();

        // The object is destroyed 1 s later, and the handler is dropped so a closing eraser cannot
        // latch onto anything.
        Destroy(gameObject, 1f);
        attackBox.entityCollisionEventHandlers -= OnTargetHit;
    }

    void OnTargetHit(Entity givenEntity)
    {
        if (targetHit || givenEntity == null || givenEntity == ignoreEntity || givenEntity is Destructible || resetQueued)
            return;

        targetHit = true;
        hitEntity = givenEntity;
        hitPosition = hitEntity.transform.position;
        // Only plain enemies are erased; mini-bosses, bosses, training dummies and pinatas take
        // the regular hit series instead.
        eraseMode = hitEntity is Enemy && !(hitEntity is MiniBoss || hitEntity is Boss || hitEntity is TrainingDummy || hitEntity is Pinata);

        if (eraseMode)
        {
            hitCount = 999;
            NullifyEnemy(hitEntity as Enemy);
        }
        else
        {
            attackBox.atkInfo.odProgMultiplier = 0.5f;
        }

        // Set before CreateContinuation, which copies its category and ID. moveVector is zeroed
        // only after that call, so the continuation inherits the flight direction.
        hitAtkInfo = attackBox.GetAtkInfoAtLevel(2);
        hitAtkInfo.isDamageOverride = useDmgOverride;

        attackBox.gameObject.SetActive(false);
        wallCollider.enabled = false;

        hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
        CreateContinuation();

        moveVector = Vector2.zero;
        rigidbody2D.velocity = Vector2.zero;

        anim.Play("Open");

        followTrans = hitEntity.hurtBoxTransform;
        // The eraser's current offset from the hurt box is kept and eased to zero in LateUpdate.
        followOffset = transform.position - followTrans.position;
        hitTrans = followTrans;

        lerpStopwatch.IsRunning = true;
        attackBox.entityCollisionEventHandlers -= OnTargetHit;
    }

    private void NullifyEnemy(Enemy givenEnemy)
    {
        if (givenEnemy == null)
            return;
        givenEnemy.myOrigin = transform.position;
        // A living enemy is forced back to its default state, and every alert, attack, escape and
        // surround range is zeroed, leaving it passive while it is erased.
        if (!givenEnemy.fsm.currentStateName.Contains("Dead"))
            givenEnemy.fsm.ChangeState(givenEnemy.fsm.defaultStateName, false);
        givenEnemy.alertRadius = 0f;
        givenEnemy.alertNearbyEnemiesRadius = 0f;
        givenEnemy.maxAlertDistance = 0f;
        givenEnemy.escapeRadius = 0f;
        givenEnemy.attackRadius = 0f;
        givenEnemy.surroundRadius = 0f;

        HandleEdgeCases(givenEnemy);
    }
    private void HandleEdgeCases(Enemy givenEnemy)
    {
        if (givenEnemy is Blob)
            (givenEnemy as Blob).divide = false;
    }

    public void PlayEffects(int givenValue = 0)
    {
        // Re-arms the effect stopwatch on each call, so FixedUpdate replays the effects every 0.1
        // to 0.15 s once the loop runs.
        effectStopwatchID = ChaosStopwatch.Begin(EffectDelay);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position);
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, overridePitch: Random.Range(0.8f, 1.2f));
        if (givenValue > 0)
        {
            SoundManager.PlayAudioWithDistance(eraseMode ? "ChaosBarrier" : "EnemyDead", transform.position, overridePitch: Random.Range(1.1f, 1.2f));
        }
    }

    void CreateContinuation()
    {
        // The continuation starts 0.75 units ahead at attack level 1 and ignores the entity this
        // eraser holds, so it cannot latch onto that entity again.
        ChaosEraser eraser = (ChaosEraser)CreateProjectile(parentEntity, Prefab, (Vector2)transform.position + moveVector * 0.75f);
        eraser.moveVector = moveVector;
        eraser.attackBox.SetAttackInfo(hitAtkInfo.skillCategory, hitAtkInfo.skillID, 1, false);
        eraser.attackBox.knockbackOverwriteVector = moveVector;
        eraser.ignoreEntity = hitEntity;
        eraser.useAltStart = useAltStart;
    }
}
