/*
 * Plays a boulder summon as a fixed sequence of phases on the sprite child: a 0.25 s smoothstepped
 * rise from its starting height to riseHeight, a pause of waitTime, and a 0.0625 s linear fall
 * back. Start fires a small level 1 hit with radius 1 unless skipFirstAttack is set. Landing fires
 * a level 2 hit with radius 2, hides the sprite, plays impact effects, shakes the camera and
 * destroys the object one second later. Each attack window lasts the 0.1 s of atkStopwatch.
 */
using UnityEngine;

public class BoulderDrop : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BoulderDrop.prefab")); }
    }
    private Vector2 currentPosition;
    private Transform spriteTrans;
    private SpriteRenderer sprite;
    [HideInInspector]
    public Attack attack;
    public Sprite altSprite;
    public bool useAltSprite;
    private CircleCollider2D atkCollider;
    private ParticleSystem explosionEmitter;

    // Stopwatches/Timers
    public float riseHeight = 4.0f;
    public float waitTime = 0.15f;
    private ChaosQuickStopwatch riseStopwatch = new ChaosQuickStopwatch(0.25f);
    private ChaosQuickStopwatch waitStopwatch;
    private ChaosQuickStopwatch fallStopwatch = new ChaosQuickStopwatch(0.0625f);
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.1f);
    private float startHeight;
    public bool skipFirstAttack;
    private bool riseComplete;
    private bool waitComplete;
    private bool fallComplete;
    private bool atkComplete;
    private float lerpValue;
    private Vector2 lerpedPosition = Vector2.zero;

    private void Awake()
    {
        attack = transform.Find("Attack").GetComponent<Attack>();
        atkCollider = attack.transform.GetComponent<CircleCollider2D>();
        spriteTrans = transform.Find("Sprite");
        sprite = spriteTrans.GetComponent<SpriteRenderer>();
        startHeight = spriteTrans.localPosition.y;
        explosionEmitter = transform.Find("ExplosionEmitter").GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        currentPosition = transform.position;
        riseStopwatch.IsRunning = true;
        waitStopwatch = new ChaosQuickStopwatch(waitTime);
        SoundManager.PlayAudioWithDistance("SummonRock", currentPosition);
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition);
        if (useAltSprite) {
            sprite.sprite = altSprite;
        }
        if (!skipFirstAttack) {
            ActivateAttack(1);
        }
    }

    private void FixedUpdate()
    {
        // This check runs before the phase logic on every step, so an attack window closes when
        // atkStopwatch stops, whichever phase is running.
        if (!atkComplete && !atkStopwatch.IsRunning) {
            atkComplete = true;
            atkCollider.enabled = false;
        }
        
        if (!riseComplete) {
            lerpValue = riseStopwatch.TimePercentage;
            // Smoothstep
            lerpValue = lerpValue * lerpValue * (3f - 2f * lerpValue);
            // Only y is written; lerpedPosition.x stays 0, so the sprite is held at local x zero
            // through the rise and the fall.
            lerpedPosition.y = Mathf.Lerp(startHeight, riseHeight, lerpValue);
            spriteTrans.localPosition = lerpedPosition;
            // Past 75% of the rise, the sprite moves to the UI sorting layer and stays there from
            // then on.
            if (lerpValue > 0.75f) {
                sprite.sortingLayerName = "UI";
            }
            if (lerpValue >= 1.0f) {
                riseComplete = true;
                // Each phase ends by starting the next phase's stopwatch and returns early, so
                // only one phase advances per physics step.
                waitStopwatch.IsRunning = true;
            }
            return;
        }

        if (!waitComplete) {
            lerpValue = waitStopwatch.TimePercentage;
            if (lerpValue >= 1.0f) {
                waitComplete = true;
                fallStopwatch.IsRunning = true;
            }
            return;
        }

        if (!fallComplete) {
            lerpValue = fallStopwatch.TimePercentage;
            lerpedPosition.y = Mathf.Lerp(riseHeight, startHeight, lerpValue);
            spriteTrans.localPosition = lerpedPosition;
            if (lerpValue >= 1.0f) {
                fallComplete = true;
                ActivateAttack(2);
                spriteTrans.gameObject.SetActive(false);
                explosionEmitter.Play();
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1f, emitPosition: currentPosition);
                SoundManager.PlayAudioWithDistance("GroundSlam", currentPosition);
                PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, currentPosition);
                CameraController.ShakeCamera(0.3f);
                if (gameObject != null) {
                    Destroy(gameObject, 1f);
                }
            }
            return;
        }
    }

    private void ActivateAttack(int givenLevel)
    {
        // Level 1 uses radius 1 and any other level uses radius 2. Restarting atkStopwatch gives
        // the new window its full 0.1 s.
        atkCollider.radius = givenLevel == 1 ? 1f : 2f;
        atkComplete = false;
        atkCollider.enabled = true;
        atkStopwatch.IsRunning = true;
        attack.ChangeAttackInfoLevel(givenLevel);
    }

}
