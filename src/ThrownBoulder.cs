/*
 * Drives a boulder that rises out of the floor, is then thrown, and smashes on landing. Start
 * leaves a crack and begins the rise timer; Start and Update do not call their base methods.
 * Update lerps the sprite up by riseHeight over riseTime and then calls InitThrow once. OnLanding
 * enables the attack collider for attackActiveTime, hides the sprite and spawns the impact
 * effects, and Update disables the collider again once attackStopwatch has stopped. Break destroys
 * the boulder on request.
 */
using UnityEngine;

public class ThrownBoulder : ThrownItem {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownBoulder.prefab");
        }
    }

    private int riseStopwatchID;
    public bool riseComplete = false;
    private Vector3 riseStartPosition;
    private Vector3 riseEndPosition;

    [HideInInspector] public float riseHeight = 1;
    [HideInInspector] public float riseTime = 1;

    [HideInInspector] public Attack attackBox;
    private ParticleSystem debrisEmitter;

    //Attack Stopwatch
    private ChaosQuickStopwatch attackStopwatch;
    private float attackActiveTime = 0.1f;

    private Vector2 landPosition;

    /// <summary>
    /// This reports the rise timer's progress, which Update also uses to lerp the sprite.
    /// </summary>
    public float RisePercentage {
        get {
            return ChaosStopwatch.GetTimePercentage(riseStopwatchID);
        }
    }

    public override void Awake() {
        base.Awake();

        //Get Objects
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
        spriteTrans = transform.Find("ItemSprite");
        landedHeight = spriteTrans.localPosition.y;
        debrisEmitter = spriteTrans.Find("DebrisEmitter").GetComponent<ParticleSystem>();

        //Attack Stopwatch
        attackStopwatch = new ChaosQuickStopwatch(attackActiveTime);

        riseComplete = false;
    }
    public override void Start() {
        //Leave Crack on Floor
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position);

        //Set Up Rise Stopwatch
        riseStartPosition = spriteTrans.localPosition;
        // The rise is measured in the sprite's local space, from its starting height up by
        // riseHeight.
        riseEndPosition = riseStartPosition + (Vector3.up * riseHeight);
        riseStopwatchID = ChaosStopwatch.Begin(riseTime);
    }
    public override void Update() {
        if (spriteRenderer != null)
            spriteRenderer.sortingLayerName = spriteTrans.localPosition.y > 2f ? "OverlayDoodad" : "Actor";

        //Rise Up
        if (!riseComplete) {
            spriteTrans.localPosition = Vector3.Lerp(riseStartPosition, riseEndPosition, ChaosStopwatch.GetTimePercentage(riseStopwatchID));

            //Check Complete
            if (!ChaosStopwatch.Check(riseStopwatchID))
                return;

            riseComplete = true;
            InitThrow();
        }

        //Disable after attack complete
        if (throwComplete && !attackStopwatch.IsRunning) {
            attackBox.collider.enabled = false;
        }
    }

    public override void OnLanding() {
        base.OnLanding();

        //Handle Attack Active Time
        attackBox.collider.enabled = true;
        attackStopwatch.IsRunning = true;

        //Disable Render
        spriteRenderer.enabled = false;
        debrisEmitter.Stop();
        landPosition = transform.position;

        //Debris Related
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, landPosition, RockMedDebrisEmitter.FloorExplosionOverrideR1);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1.5f, emitPosition: landPosition);
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(landPosition, 0, 0.75f, 0.5f, FloorCrackEffectType.Default);

        //Larger Crater
        PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, landPosition);

        //Sound
        SoundManager.PlayAudioWithDistance("EarthExplosion", landPosition, overridePitch: SoundManager.StandardPitchRange);

        //Shake Camera
        CameraController.ShakeCamera(1);
    }

    public void Break() {
        // Unity's overloaded null check makes this skip an object that has already been destroyed.
        if (gameObject != null)
            Destroy(gameObject);
    }
}
