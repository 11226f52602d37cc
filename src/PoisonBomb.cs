/*
 * Drives a poison bomb that lands, shows a casting circle, and then releases a gas cloud after
 * explosionDelay. OnLanding starts two ChaosStopwatch timers, one for the delay and one for the
 * whole life, and Update polls them. Update does nothing until the throw completes. When 0.15 s or
 * less of the delay remains, it plays the opening animation. When the delay ends, it calls
 * StartPoison, and it calls StopPoison once the second timer ends. While the poison runs,
 * FixedUpdate pulses the attack collider. OnDestroy calls StopPoison again, so that method must
 * cope with running after StartPoison or without it.
 */
using UnityEngine;

public class PoisonBomb : ThrownItem {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/ThrownItems/PoisonBomb.prefab");
        }
    }

    [HideInInspector] public Attack attackBox;
    [HideInInspector] public PoisonType poisonType;

    //Exposed Fields
    [HideInInspector] public bool useCastingCircle = true;
    public float explosionDelay = 1;
    public float poisonDuration = 3;
    public float attackRadius = 2;

    //Variables
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(5);
    private CastingCircle castingCircle;
    private bool castingCircleReset;

    //Reference
    private int delayStopwatchID;
    private int durationStopwatchID;

    //Support
    private CircleCollider2D atkCollider;

    //Reference - Shared Effect
    private PoisonCircle poisonCircle;

    //Reference - Unique Effect
    private bool poisonStarted;
    private bool poisonComplete;
    private bool openAnimPlayed;
    private PoisonEffect poisonEffect;
    private Transform shadowTrans;
    private AudioSource gasAudioSource;

    //--UNITY METHODS--//
    public override void Awake() {
        base.Awake();

        //Get Components
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
        atkCollider = attackBox.GetComponent<CircleCollider2D>();

        spriteTrans = transform.Find("ItemSprite");
        spriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
        shadowTrans = transform.Find("ShadowSprite");

        // The sprite's starting local height is kept as the height it returns to on landing.
        landedHeight = spriteTrans.localPosition.y;
    }

    public override void Start() {
        base.Start();

        // The collider radius is copied only here, while StartPoison and the casting circle read
        // attackRadius later, so a change made after Start affects only the visuals.
        atkCollider.radius = attackRadius;
    }

    public override void Update() {
        //Handle Throw
        if (!throwComplete)
            return;

        if (!poisonStarted) {
            //Animation
            if (!openAnimPlayed && ChaosStopwatch.GetRemainingTime(delayStopwatchID) <= 0.15f) {
                openAnimPlayed = true;
                anim.Play("Open", -1, 0);

                //Sprout Burst
                PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(3, transform.position + Vector3.up, leafColor: LeafEmitter.LeafColor.Green);

                //Espawn Effect
                poisonEffect = Instantiate(PoisonEffect.Prefab, transform.position, Quaternion.identity).GetComponent<PoisonEffect>();
                poisonEffect.prewarm = false;
            }

            //Start Poison Timer
            if (ChaosStopwatch.Check(delayStopwatchID)) {
                poisonStarted = true;

                CameraController.ShakeCamera(0.25f);
                Destroy(poisonEffect.gameObject);

                StartPoison();
                // Returning here means the duration check waits for the next frame.
                return;
            }
        }

        //Stop Poison Timer
        if (!poisonComplete && ChaosStopwatch.Check(durationStopwatchID)) {
            poisonComplete = true;
            StopPoison();
        }
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        if (!poisonStarted)
            return;

        //Handle Single Tick
        if (atkStopwatch.IsRunning) {
            atkCollider.enabled = true;
        }
        else {
            atkStopwatch.IsRunning = true;
            atkCollider.enabled = false;
        }
    }

    public override void OnLanding() {
        //Set Destroy Time
        destroyTime = poisonDuration + explosionDelay;

        base.OnLanding();

        //ChaosStopwatch Instancing
        delayStopwatchID = ChaosStopwatch.Begin(explosionDelay);
        durationStopwatchID = ChaosStopwatch.Begin(destroyTime);

        //Add CastingCircle
        if (useCastingCircle)
            castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, attackRadius, attackRadius, CastingCircle.enemyColor, explosionDelay);

        //Handle Animation
        anim.Play("Idle", -1, 0);
    }
    private void StartPoison() {
        //Enable Collider
        atkCollider.enabled = true;

        //Play Sound and Create Circle
        poisonCircle = PoolManager.GetPoolItem<PoisonCircle>();
        poisonCircle.Play(transform.position, attackRadius, poisonType);

        SoundManager.PlayAudioWithDistance("ExplosionPop", transform.position);
        gasAudioSource = SoundManager.PlayAudioWithDistance("GasEscape", transform.position);

        // castingCircleReset stops StopPoison from resetting the same circle a second time.
        if (castingCircle != null) {
            castingCircle.Reset(false);
            castingCircleReset = true;
        }
    }

    /// <summary>
    /// StopPoison uses atkCollider and shadowTrans, so this depends on Awake having found them.
    /// </summary>
    private void OnDestroy() {
        StopPoison();
    }
    private void StopPoison() {
        //Stop Casting Circle
        if (castingCircle != null && !castingCircleReset) {
            castingCircle.Reset(false);
        }

        if (gasAudioSource != null) {
            gasAudioSource.Stop();
        }

        //Disable Collider and Particle Emitters
        atkCollider.enabled = false;
        if (poisonCircle != null)
            poisonCircle.Stop();

        //Disable Shadow
        shadowTrans.gameObject.SetActive(false);
    }

    //--REFERENCE METHODS--//
    public override void HandleRotateSprite() {
        if (rotateSprite)
            spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation, endRotation, percentComplete + 0.25f);
    }
}
