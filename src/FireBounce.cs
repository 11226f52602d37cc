/*
 * A fire projectile that hops along its heading as a thrown item. Each landing leaves a burn mark
 * and smoke and launches the next hop bounceRange ahead, until the bounces run out, it lands on a
 * pit, hits a wall or strikes a target. Its circular attack box lives beside it, follows a child
 * transform, and is pulled back under it on reset. Empowered versions keep bouncing through
 * targets and explode on each one.
 */
using UnityEngine;

public class FireBounce : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireBounce.prefab"));

    public int bounceCount = 4;
    public float bounceRange = 4f;

    public ParticleSystem bouncePartSys;

    public bool isEmpowered;

    private Fall fall;
    private ThrownItem throwScript;

    private Transform attackTrans;
    private CircleCollider2D attackCol;

    private bool attackStarted;

    public override void Awake()
    {
        base.Awake();

        throwScript = GetComponent<ThrownItem>();
        throwScript.spriteRenderer = projectileSpriteRenderer;
        projectileSpriteRenderer.transform.Find("WallDetector").GetComponent<ProjectileWallDetector>().parentProjectile = this;

        attackTrans = transform.Find("AttackTrans");
        // The attack box is created under the parent rather than this object and kept in place by
        // FollowTransform; the fall check uses its collider.
        attackBox = Globals.ChaosInst<Attack>(Attack.CirclePrefab, transform.parent, attackTrans.position);
        attackCol = attackBox.gameObject.GetComponent<CircleCollider2D>();

        attackCol.radius = 0.8f;
        attackBox.gameObject.AddComponent<FollowTransform>().followTransform = attackTrans;
        attackBox.attackCollisionEventHandlers += OnTargetHit;

        fall = GetComponent<Fall>();
        fall.fallCol = attackCol;
    }

    public override void Start()
    {
        SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, null, 24f, 0.2f, SoundManager.StandardPitchRange, false);

        // Spin is reversed when heading right.
        if (moveVector.x > 0f)
            rotationsPerSecond *= -1f;

        base.Start();
        ThrowToNextPosition();
        throwScript.onLandingEventHandlers += ThrowToNextPosition;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // This also starts the next hop if the landing event did not.
        if (throwScript.throwComplete)
            ThrowToNextPosition();
    }

    public override void ResetProjectile()
    {
        CreateFireEffect();
        // A burn mark is left only when the current hop was more than 85% done.
        if (throwScript.PercentComplete > 0.85f)
            CreateBurnEffect();

        SoundManager.PlayAudioWithDistance("ImpactFire", transform.position, null, 24f, -1f, 1f, false);
        // The attack box lives outside this object, so it is re-parented here and switched off.
        attackBox.transform.SetParent(transform);
        attackBox.gameObject.SetActive(false);

        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, transform.position + Vector3.up, SmokeEmitter.SmokeSmallOverride, null, 0.15f);

        base.ResetProjectile();
        throwScript.onLandingEventHandlers -= ThrowToNextPosition;
        if (bouncePartSys != null && bouncePartSys.gameObject != null)
        {
            // The bounce particles are detached and destroyed after their start lifetime, so they
            // can finish while this object resets.
            bouncePartSys.transform.SetParent(null);
            Destroy(bouncePartSys.gameObject, bouncePartSys.main.startLifetimeMultiplier);
        }
    }

    public override void HandleWallCollision(Collider2D other)
    {
        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, projectileSpriteRenderer.transform.position, projectileSpriteRenderer.transform.position);
        ResetProjectile();
        HandleCollision(other);
    }

    private void ThrowToNextPosition()
    {
        // The first call only launches; later calls run on landing. With bounceCount 4 the fourth
        // landing ends the projectile, giving four hops.
        if(attackStarted)
        {
            if(fall.CheckOnPit())
            {
                ResetProjectile();
                return;
            }

            CreateBurnEffect();
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, transform.position, SmokeEmitter.SmokeSmallOverride, null, 0.15f);
            bouncePartSys.Play();
            bounceCount--;
            if (bounceCount <= 0)
            {
                ResetProjectile();
                return;
            }
            else
                SoundManager.PlayAudioWithDistance("FireArrowStart", transform.position, null, 24f, -1f, UnityEngine.Random.Range(0.85f, 0.9f));
        }

        // The first hop starts one unit up; later hops start from the ground.
        throwScript.spriteStartPosition = attackStarted ? Vector2.zero : Vector2.up;

        throwScript.ThrowToTargetVector(GetNextBouncePosition());
        throwScript.landedHeight = 0.35f;
        attackStarted = true;
    }

    private Vector2 GetNextBouncePosition()
    {
        // With a unit heading and range 4, the next target is 4 units ahead.
        return (Vector2)transform.position + moveVector * bounceRange;
    }

    private void OnTargetHit(Collider2D other)
    {
        if (isEmpowered)
            CreateFireEffect();
        else
            ResetProjectile();
    }

    private void CreateFireEffect()
    {
        FireExplosion.SpawnExplosion(projectileSpriteRenderer.transform.position, 1f, 1f, 0, 0);
    }

    private void CreateBurnEffect()
    {
        PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTimeOne);
    }
}
