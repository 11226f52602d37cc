/*
 * A projectile whose strike circle grows for half a second after spawning and then detonates in a
 * timed lightning burst. Start hooks collision handlers onto the attack box and starts the growth
 * timer and an aura effect. FixedUpdate scales the circle sprite and the attack radius together
 * until the timer finishes. Detonate can be reached from an entity impact, from ResetProjectile or
 * from a direct call, and the detonated flag lets the Detonation coroutine start only once. That
 * coroutine sizes the collider to the radius grown so far, enables it for 0.1 seconds, spawns a
 * second strike and burst, waits another 0.1 seconds and then calls ResetProjectile, which now
 * takes the detonated branch.
 */
using System.Collections;
using UnityEngine;

public class BoltClaymore : Projectile
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab from the bundle on first access and caches it in the static field
            // for later calls.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BoltClaymore.prefab"));
        }
    }

    private CircleCollider2D atkCollider;

    private Light strikeLight;

    private LightningStrike lightningStrike;

    private Vector2 strikePosition;

    private Vector2 lastPosition;

    private Vector2 nextPosition;

    public SpriteRenderer circleSprite;

    public bool detonated;

    public bool isEmpowered;

    private float atkRadius;

    private float lerpValue;

    protected ParticleEffect lightningAuraEffect;

    private static Color32 circleEffectColor = new Color32(255, 255, 255, 80);

    private bool isExpanding = true;

    private ChaosQuickStopwatch expandStopwatch = new ChaosQuickStopwatch(0.5f);

    private Vector3 startScale = new Vector3(0.25f, 0.25f, 1f);

    private Vector3 endScale = new Vector3(0.75f, 0.75f, 1f);

    private float maxRadius = 4f;

    private int idleAudioStopwatchID = -1;

    private WaitForSeconds waitForStrikeDelay = new WaitForSeconds(0.1f);

    public override void Start()
    {
        if (isEmpowered)
        {
            maxRadius = 5f;
            // For an empowered claymore, the circle sprite's end scale becomes 5 * 0.25 = 1.25 on
            // every axis, including z.
            endScale = Vector3.one * (maxRadius * 0.25f);
        }

        base.Start();
        // Removing each handler before adding it keeps a projectile whose Start runs again from
        // registering the same handler twice.
        attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
        attackBox.attackCollisionEventHandlers += this.OnTargetHit;
        attackBox.entityCollisionEventHandlers -= this.OnInitialImpact;
        attackBox.entityCollisionEventHandlers += this.OnInitialImpact;
        atkCollider = attackBox.GetComponent<CircleCollider2D>();

        if (projectileLight != null)
        {
            strikeLight = projectileLight.GetComponent<Light>();
        }

        // Starts the 0.5-second growth timer that FixedUpdate reads.
        expandStopwatch.IsRunning = true;

        lightningAuraEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightningAuraEffect.reqFollowTrans = true;
        // The aura follows the sprite's transform until Detonate or OnDestroy stops it.
        lightningAuraEffect.Play(8f, projectileSprite.transform.position, LightningAuraEffect.SmallAuraOverride, null, projectileSprite.transform, null, 0f, true);
    }

    public override void Update()
    {
        // Once detonated, both the base update and the idle loop sound are skipped while the
        // coroutine finishes.
        if (detonated)
        {
            return;
        }

        base.Update();

        // Each time the stopwatch expires, a new one begins with a fresh random interval of 0.25
        // to 0.5 seconds.
        if (ChaosStopwatch.Check(idleAudioStopwatchID))
        {
            idleAudioStopwatchID = ChaosStopwatch.Begin(Random.Range(0.25f, 0.5f));

            SoundManager.PlayWithDistAndSPR("BallLightningLoop", transform.position);
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (detonated || !isExpanding)
        {
            return;
        }

        // One percentage drives both scale and radius, for example at 0.5 the radius is 1 + (4 -
        // 1) * 0.5 = 2.5. Both Lerp calls clamp the percentage to the range 0 to 1.
        lerpValue = expandStopwatch.TimePercentage;
        circleSprite.transform.localScale = Vector3.Lerp(startScale, endScale, lerpValue);
        atkRadius = Mathf.Lerp(1f, maxRadius, lerpValue);

        // Growth stops once the percentage reaches 1, and atkRadius then holds maxRadius.
        isExpanding = lerpValue < 1f;
    }

    public override void ResetProjectile()
    {
        // A reset before detonation turns into a detonation. The coroutine later calls this method
        // again, and that second call unhooks the handlers and runs the base reset.
        if (!detonated)
        {
            Detonate();

            return;
        }

        attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
        attackBox.entityCollisionEventHandlers -= this.OnInitialImpact;

        base.ResetProjectile();
    }

    private void OnDestroy()
    {
        if (attackBox != null)
        {
            attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
            attackBox.entityCollisionEventHandlers -= this.OnInitialImpact;
        }

        if (lightningAuraEffect != null)
        {
            lightningAuraEffect.Stop();
        }
    }

    public void OnInitialImpact(Entity givenEntity)
    {
        // Null and Destructible entities do not set the claymore off.
        if (givenEntity == null || givenEntity is Destructible)
        {
            return;
        }

        Detonate();
    }

    public void OnTargetHit(Collider2D col)
    {
        if (col == null)
        {
            return;
        }

        // Draws two lightning lines from the claymore to the struck collider, the second one
        // delayed by 0.1 seconds.
        PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(transform.position, col.transform.position);
        PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(transform.position, col.transform.position, delayTime: 0.1f);
    }

    public void Detonate(bool triggered = false)
    {
        if (!detonated)
        {
            detonated = true;

            StartCoroutine(this.Detonation(triggered));

            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, projectileSprite.transform.position);

            lightningAuraEffect.Stop();
        }
    }

    private IEnumerator Detonation(bool triggered)
    {
        // The collider takes the radius reached at the moment of detonation, so a detonation
        // halfway through growth covers a radius of 2.5 rather than 4.
        atkCollider.radius = atkRadius;

        RefreshFlightTime(false);

        moveVector = Vector2.zero;

        strikePosition = transform.position;

        SpawnLightningStrike(strikePosition);
        LightningBurst.CreateBurst(strikePosition, string.Empty, string.Empty, 1, givenScale: atkRadius);

        circleSprite.gameObject.SetActive(false);

        // The ring is drawn as 12 segments. Each segment joins a point to the previous one,
        // starting from the point at index -1, and each segment is emitted twice with the second
        // copy delayed by 0.1 seconds.
        lastPosition = strikePosition + Globals.GetCirclePositionVector(12, -1) * atkRadius;

        for (var i = 0; i < 12; i++)
        {
            nextPosition = strikePosition + Globals.GetCirclePositionVector(12, i) * atkRadius;
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(lastPosition, nextPosition, startColor: circleEffectColor);
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(lastPosition, nextPosition, delayTime: 0.1f, startColor: circleEffectColor);
            lastPosition = nextPosition;
        }

        SoundManager.PlayAudioWithDistance("ThunderClap", strikePosition);
        SoundManager.PlayAudioWithDistance("BoltClaymore", strikePosition);

        // Gives a half chance to mirror the first strike horizontally.
        if (Random.value < 0.5f)
        {
            lightningStrike.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        strikeLight.intensity = 8f;

        CameraController.ShakeCamera(0.25f);

        // The collider is enabled only for the 0.1-second window between the first and second
        // strikes.
        atkCollider.enabled = true;

        yield return waitForStrikeDelay;

        atkCollider.enabled = false;

        SpawnLightningStrike(strikePosition);

        SoundManager.PlayAudioWithDistance("ThunderClap", strikePosition);

        if (Globals.RandBool)
        {
            lightningStrike.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        CameraController.ShakeCamera(0.25f);

        // Unlike the earlier burst, this one carries the attack's skill category and ID. It passes
        // 4 when the detonation was triggered and 2 otherwise.
        LightningBurst currentLB = LightningBurst.CreateBurst(strikePosition, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, triggered ? 4 : 2, givenScale: atkRadius);

        yield return waitForStrikeDelay;

        strikeLight.intensity = 0f;

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(25, projectileSprite.transform.position);

        projectileSpriteRenderer.enabled = false;

        // Because detonated is already true, this call unhooks the handlers and runs the base
        // reset instead of detonating again.
        ResetProjectile();

        yield break;
    }

    private void SpawnLightningStrike(Vector2 givenPosition)
    {
        // The field is overwritten on each spawn, so the flip at the second strike applies to the
        // newest strike only.
        lightningStrike = Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, givenPosition);
        lightningStrike.playAudio = false;
        lightningStrike.spawnBurnMark = false;
    }
}
