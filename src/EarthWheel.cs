/*
 * Rolling earth wheel that picks a spawn animation, sprite orientation and floor cracks from
 * targetVector, then runs a 0.2 s spin-up before moving along targetVector with floor-rift trails
 * and a drill sound. Its speed comes from an override stat mod that FixedUpdate raises from 2.25
 * to 40 on a smoothed curve over one second. The first hit on a non-destructible entity stops it
 * at the minimum speed and starts a repeating hit stopwatch that toggles the attack collider. The
 * wheel ends through Disable when that stopwatch reports Done, or when the life timer ends with no
 * hit.
 */
using UnityEngine;

public class EarthWheel : MonoBehaviour 
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null) _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthWheel.prefab");
            return _prefab;
        }
    }

    /// <summary>
    /// False prefixes animation names with "Small", halves the crack spacing to 0.5 and shrinks
    /// both colliders to 75%.
    /// </summary>
    public bool largeVersion;

    /// <summary>
    /// Trail intervals in seconds: fast while rolling at speed, slow at the start, after a hit, or
    /// when the wheel barely moves.
    /// </summary>
    private static float trailIntervalFast = 0.025f;
    private static float trailIntervalSlow = 0.4f;

    public SpriteRenderer spriteRenderer;
    public Animator anim;
    public Attack attack;
    public BoxCollider2D atkCollider, preventFallCollider;
    public Movement movement;

    private string animStr = string.Empty;
    [HideInInspector]
    public Vector2 targetVector;

    /// <summary>
    /// Repeat count passed to the post-hit stopwatch, which uses hitDelay as its interval.
    /// </summary>
    public int maxHitCount = 14;

    private const float hitDelay = 0.1f;

    private bool entityHit;
    /// <summary>
    /// Started in Activate, so its 2.25 s includes the 0.2 s spin; it only ends the wheel while no
    /// entity has been hit.
    /// </summary>
    private ChaosQuickStopwatch lifeTimer = new ChaosQuickStopwatch(2.25f);
    private ChaosQuickStopwatch speedUpTimer = new ChaosQuickStopwatch(1.0f);
    private int hitCDStopwatchID = -1;

    private const float minMoveSpeed = 2.25f;
    private const float maxMoveSpeed = 40f;

    private float speedUpLerpVal;
    private bool speedUpCompleted;
    private NumVarStatMod moveSpeedMod;

    private ChaosQuickStopwatch spinTimer = new ChaosQuickStopwatch(0.2f);
    private const float maxAnimSpeed = 1.25f;

    private float spinLerpValue;
    private bool spinCompleted;

    private ChaosQuickStopwatch trailTimer = new ChaosQuickStopwatch(trailIntervalSlow);

    private Vector2 prevPos = Vector2.zero;
    /// <summary>
    /// Set once at the first fast-trail check after speed-up and never moved, so each later check
    /// compares against that same first sample.
    /// </summary>
    private bool usingSlowTrailInterval = true;

    private Vector2 floorCrackOffset = Vector2.zero;
    private Vector2 currentPosition;

    private AudioSource wheelAudio;
    private bool destroyQueued;

    private void Start()
    {
        PlayAnim();
        Activate();
    }

    /// <summary>
    /// Vector2.Angle gives 0 to 180 degrees from up on either side, and the sign of x picks the
    /// side. Example: targetVector (1,-1) gives 135 degrees, so it takes the SpawnUpRight branch
    /// with the sprite rotated -90 and a crack offset of (1,-1). That offset is later scaled to
    /// about (0.64,-0.64) on the large wheel.
    /// </summary>
    private void PlayAnim()
    {
        animStr = largeVersion ? string.Empty : "Small";

        float angle = Vector2.Angle(Vector2.up, targetVector);
        bool isInPositiveDir = targetVector.x >= 0;

        if (angle <= 30)
        {
            animStr += "SpawnUp";
            floorCrackOffset = Vector2.up;
        }
        else if (angle <= 60)
        {
            animStr += "SpawnUpRight";
            floorCrackOffset = Vector2.one;
        }
        else if (angle <= 120)
        {
            animStr += "SpawnRight";
            floorCrackOffset = Vector2.right;
        }
        else if (angle <= 150)
        {
            animStr += "SpawnUpRight";
            floorCrackOffset = new Vector2(1, -1);
            if (isInPositiveDir)
            {
                spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
        }
        else
        {
            animStr += "SpawnUp";
            floorCrackOffset = Vector2.up;
        }

        // Leftward targets mirror the sprite, and the crack offset's x flips to match, so (1,1)
        // becomes (-1,1).
        if (!isInPositiveDir)
        {
            spriteRenderer.transform.localScale = Globals.Vector3NegativeX;
            floorCrackOffset.x *= -1;
        }

        anim.Play(animStr, -1, 0);

        currentPosition = transform.position;
        // Three cracks are laid along the offset line: one at the centre and one 0.9 units (large)
        // or 0.5 units (small) to either side.
        floorCrackOffset = floorCrackOffset.normalized * (largeVersion ? 0.9f : 0.5f);
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition);
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition + floorCrackOffset);
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition - floorCrackOffset);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition, RockDebrisEmitter.CircleExplosionOverride);
    }

    private void Activate()
    {
        lifeTimer.IsRunning = true;
        speedUpTimer.IsRunning = true;
        spinTimer.IsRunning = true;
        trailTimer.IsRunning = true;


        // The base speed is zeroed and the override mod starts at 0, so the wheel has no speed
        // until FixedUpdate writes modValue.
        movement.moveSpeedStat.SetInitialBaseValue(0f);
        moveSpeedMod = new NumVarStatMod("EarthWheelSpeedMod", 0f, 10, VarStatModType.Override);
        movement.moveSpeedStat.AddMod(moveSpeedMod);

        movement.moveVector = targetVector;
        if (!largeVersion)
        {
            // Scales are multiplied, so the small wheel's colliders end up at 75% of their prefab
            // size.
            atkCollider.transform.localScale *= 0.75f;
            preventFallCollider.transform.localScale *= 0.75f;
        }
        preventFallCollider.transform.localEulerAngles = Globals.GetRotationVector(targetVector);
        atkCollider.transform.localEulerAngles = Globals.GetRotationVector(targetVector);

        // EntityHit stays subscribed only until the first valid hit, where it unsubscribes itself.
        attack.entityCollisionEventHandlers += EntityHit;
        atkCollider.enabled = true;

        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position, overridePitch: 1.1f);
    }

    private void Update()
    {
        if (destroyQueued) return;
        HandleEffects(transform.position);
    }

    private void FixedUpdate()
    {
        if (destroyQueued) return;

        // Do a cool "spin" at the beginning
        if (!spinCompleted)
        {
            // Animation speed ramps linearly from 0 to 1.25 over the spin timer; movement and
            // speed-up are skipped until the timer reaches 100%.
            spinLerpValue = spinTimer.TimePercentage;
            anim.speed = Mathf.Lerp(0f, maxAnimSpeed, spinLerpValue);
            spinCompleted = spinLerpValue >= 1f;
            return;
        }

        // Regular Behavior
        movement.MoveToMoveVector(0f, false);
        if (!entityHit)
        {
            if (!speedUpCompleted)
            {
                speedUpLerpVal = speedUpTimer.TimePercentage;
                moveSpeedMod.modValue = Mathf.Lerp(minMoveSpeed, maxMoveSpeed, Globals.GetSmoothLerpValue(speedUpLerpVal));
                // The mod is re-added after every change to modValue, the same pattern EntityHit
                // uses.
                movement.moveSpeedStat.AddMod(moveSpeedMod);
                speedUpCompleted = speedUpLerpVal >= 1f;

                // Once the speed-up passes 13%, trails switch once to the 0.025 s interval.
                if (usingSlowTrailInterval && speedUpLerpVal > 0.13f && trailTimer.Delay == trailIntervalSlow)
                {
                    usingSlowTrailInterval = false;
                    trailTimer.SetDelay(trailIntervalFast);
                }
            }

            if (!lifeTimer.IsRunning) Disable();
        }
        else
        {
            // After a hit, Running turns the attack collider on, Ready turns it off, and Done ends
            // the wheel, so the collider is toggled at hitDelay steps.
            switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID))
            {
                case StopwatchState.Running:
                    attack.collider.enabled = true;
                    break;
                case StopwatchState.Ready:
                    attack.collider.enabled = false;
                    break;
                case StopwatchState.Done:
                    Disable();
                    break;
            }
        }
    }

    private void Disable()
    {
        // Disable game objects first
        destroyQueued = true;
        attack.collider.enabled = false;

        // Spawn Particles
        currentPosition = transform.position;
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.2f, 5, -1, currentPosition);

        // Small debris bursts land half of targetVector behind and ahead of the centre, with
        // medium debris at the centre.
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition - (targetVector * 0.5f), RockDebrisEmitter.SmallCircleExplosionOverride);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(4, currentPosition + (targetVector * 0.5f), RockDebrisEmitter.SmallCircleExplosionOverride);
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, currentPosition, RockDebrisEmitter.SmallCircleExplosionOverride);

        if (wheelAudio != null && wheelAudio.isPlaying) wheelAudio.Stop();
        SoundManager.PlayAudioWithDistance("RockFormShort", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

        Destroy(gameObject);
    }

    // Upon collision with an entity
    private void EntityHit(Entity entity)
    {
        // Repeat calls, null entities and destructibles are ignored, so only the first real entity
        // starts the hit phase.
        if (entityHit || entity == null || entity is Destructible) return;
        entityHit = true;

        trailTimer.SetDelay(trailIntervalSlow);
        usingSlowTrailInterval = true;

        spinTimer.IsRunning = false;

        movement.EndMovement();
        moveSpeedMod.modValue = minMoveSpeed;
        movement.moveSpeedStat.AddMod(moveSpeedMod);

        attack.entityCollisionEventHandlers -= EntityHit;
        // For the hit phase the collider keeps its width and its height becomes 3 units.
        atkCollider.size = new Vector2(atkCollider.size.x, 3f);

        hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
    }

    /// <summary>
    /// Each time the trail timer expires, it restarts the timer and lays a rift from givenPosition
    /// plus targetVector to givenPosition minus targetVector. While on fast trails at full speed
    /// with no hit, a wheel still within 1 unit of its first sampled position drops back to slow
    /// trails.
    /// </summary>
    private void HandleEffects(Vector2 givenPosition)
    {
        if (!trailTimer.IsRunning)
        {
            if (!usingSlowTrailInterval && speedUpCompleted && !entityHit)
            {
                if (prevPos == Vector2.zero)
                {
                    prevPos = transform.position;
                }
                else
                {
                    if (Vector2.Distance(prevPos, transform.position) < 1)
                    {
                        usingSlowTrailInterval = true;
                        trailTimer.SetDelay(trailIntervalSlow);
                    }
                }
            }

            trailTimer.IsRunning = true;
            PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit(startPos: givenPosition + targetVector, endPos: givenPosition - targetVector);
            
        }

        // Runs every frame; keeping the returned source means the drill loop only starts when it
        // is not already playing, and Disable can stop it.
        wheelAudio = SoundManager.PlayIfNotPlaying("Drill", wheelAudio, transform, overridePitch:0.1f);
    }
}
