/*
 * Runs a blizzard area effect that stays in place, moves or orbits. Start scales the particles to
 * the object's scale, optionally attaches a casting circle, and starts a hit stopwatch that
 * spreads maxHitCount hits over duration. Update scatters icicles across the attack circle in
 * timed batches. FixedUpdate applies movement or orbit and toggles the circle collider for each
 * hit interval. When the hit stopwatch reports Done, Disable stops the light, collider, circle and
 * particles and sets queuedForDestroy so both update loops go idle; the object is then destroyed
 * two seconds later.
 */
using UnityEngine;

public class Blizzard : MonoBehaviour
{
    // Variables
    private static GameObject prefab;
    private float currentScale;
    private float currentAtkRadius;
    private ChaosQuickStopwatch icicleStopwatch;
    /// <summary>
    /// While true, Update and FixedUpdate return immediately, so no icicles, movement or hit timing
    /// happen.
    /// </summary>
    public bool ignoreDestroy;
    private bool queuedForDestroy;
    private int hitCDStopwatchID;
    private float hitDelay;

    [HideInInspector]
    public float duration = 2.5f;
    [HideInInspector]
    public int maxHitCount = 10;
    [HideInInspector]
    public Attack attackBox;
    private CircleCollider2D attackCollider;
    private ParticleSystem[] particleSystems;
    private Light blizLight;
    [HideInInspector]
    public CastingCircle castingCircle;
    [HideInInspector]
    public bool showCastCircle = true;
    [HideInInspector]
    public bool spinCastingCircle;
    [HideInInspector]
    public Color? castingCircleColor;
    [HideInInspector]
    public bool playSound = true;

    // Movement and orbit
    [HideInInspector]
    public Movement movement;
    [HideInInspector]
    public bool useMovement; // Default is that Blizzard doesn't move at all.
    [HideInInspector]
    public bool useOrbit;
    private ChaosQuickStopwatch orbitStopwatch;
    private Vector2 orbitPosition = Vector2.zero;
    private float orbitLerpVal;
    private bool orbitLerpCompleted;

    private Vector2 animSpeedRange = new Vector2(2f, 5f);
    private Vector3 icicleSpawnOffset;
    [HideInInspector]
    public bool disableHitStun = true;

    // Icicle Spawning
    private float icicleSpawnInterval = 0.0825f;
    private int icicleSpawnCount = 1;
    private bool initialSpawnInterval = true;

    public static GameObject Prefab {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Blizzard.prefab")); }
    }

    private void Awake()
    {
        attackBox = transform.Find("BlizzardAttack").GetComponent<Attack>();
        attackCollider = attackBox.GetComponent<CircleCollider2D>();
        attackCollider.enabled = false;
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        blizLight = GetComponentInChildren<Light>();
        movement = GetComponent<Movement>();
    }

    private void Start()
    {
        currentScale = transform.localScale.x;
        currentAtkRadius = attackCollider.radius;

        if (showCastCircle) {
            if (castingCircle == null) {
                // spinCastingCircle picks the draw style, so SetOrbitVars, which turns it on, only
                // changes the style when called before Start. A circle already assigned is reused
                // rather than a new one being spawned.
                castingCircle = CastingCirclePool.Spawn(spinCastingCircle ? "Draw" : "DrawInsideOut", transform.position, overrideColor: true, scaleX: transform.localScale.x * currentAtkRadius, areaResizeSpeed: 0.05f, enemyColor: castingCircleColor);
            }
            castingCircle.SetParent(this.gameObject);
            castingCircle.disableWithParent = true;
            // The circle follows the blizzard only when useMovement or useOrbit is already set at
            // Start.
            castingCircle.trackParent = useMovement || useOrbit;
        }
        

        maxHitCount = Mathf.Max(0, maxHitCount);
        // Hits are spread evenly: a duration of 2.5 and maxHitCount of 10 give one hit window
        // every 0.25 s.
        hitDelay = duration / maxHitCount;
        hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);

        if (playSound) {
            SoundManager.PlayAudioWithDistance("Blizzard", null, transform, 24f, -1f, 1f, false);
        }

        icicleStopwatch = new ChaosQuickStopwatch(icicleSpawnInterval);

        // Each later icicle batch spawns ceil(scale) icicles, e.g. 2 for a scale of 1.5; the
        // particle systems are scaled by the same factor.
        icicleSpawnCount = Mathf.CeilToInt(currentScale);
        for (int i = particleSystems.Length - 1; i >= 0; --i) {
            particleSystems[i].transform.localScale *= currentScale;
        }
    }

    private void SpawnIcicle(bool flash = false)
    {
        // The offset is a random point inside the attack circle in world units: the collider
        // radius times the object's scale.
        icicleSpawnOffset = (Vector3)UnityEngine.Random.insideUnitCircle * currentAtkRadius * currentScale;
        PoolManager.GetPoolItem<BlizzardIcicle>().Emit(transform.position + icicleSpawnOffset, 4f - icicleSpawnOffset.y, flash);
    }

    private void Update()
    {
        if (ignoreDestroy || queuedForDestroy) {
            return;
        }
        if (!icicleStopwatch.IsRunning) {
            icicleStopwatch.IsRunning = true;
            // The first batch is a burst of 10 flashing icicles, and later batches use
            // icicleSpawnCount. Restarting the stopwatch only once it has stopped gives one batch
            // per icicleSpawnInterval.
            if (initialSpawnInterval) {
                initialSpawnInterval = false;
                for (int i = 0; i < 10; ++i) {
                    SpawnIcicle(true);
                }
            } else {
                for (int i = 0; i < icicleSpawnCount; ++i) {
                    SpawnIcicle();
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (ignoreDestroy || queuedForDestroy) {
            return;
        }
        // Move
        if (useMovement) {
            movement.MoveToMoveVector(0f, false);
        }

        // Orbit
        if (useOrbit) {
            // Orbiting waits for the 0.25 s stopwatch set in SetOrbitVars. useOrbit relies on that
            // call, because orbitStopwatch is only created there.
            if (!orbitStopwatch.IsRunning) {
                movement.OrbitTarget(orbitPosition, false);
            }
        }

        switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID, true))
        {
            case StopwatchState.Running:
                attackCollider.enabled = true;
                break;
            case StopwatchState.Ready:
                // Turning the collider off at Ready and on at Running lets targets that stay
                // inside be hit again each interval. When disableHitStun is set, canHitStun is
                // cleared on the attack info at each Ready.
                attackCollider.enabled = false;
                if (disableHitStun) {
                    attackBox.atkInfo.canHitStun = false;
                }
                SoundManager.PlayAudioWithDistance("BlizzardLoop", transform.position);
                break;
            case StopwatchState.Done:
                Disable();
                // Stopped particle systems keep showing the particles they already emitted, so
                // destruction is delayed by 2 s instead of happening at once.
                Destroy(gameObject, 2f);
                break;
            default:
                break;
        }
    }

    private void Disable()
    {
        queuedForDestroy = true;
        attackCollider.enabled = false;
        blizLight.enabled = false;

        if (castingCircle != null) {
            castingCircle.Reset(false);
            castingCircle = null;
        }
        
        for (int i = 0; i < particleSystems.Length; ++i) {
            particleSystems[i].Stop();
        }
    }

    public void Stop()
    {
        // Only ends the hit stopwatch; it does not itself disable the effects or destroy the
        // object.
        ChaosStopwatch.Stop(hitCDStopwatchID);
    }

    public void SetOrbitVars(Vector2 givenPosition, float givenSpeed, float givenRadius)
    {
        // Sets the orbit flags on both this object and its Movement component, starts the orbit
        // angle from the direction from the center to the blizzard, and overrides move speed with
        // a mod named BlizOrb. Call it before Start so the casting circle spins and tracks the
        // orbit.
        useOrbit = true;
        movement.orbit = true;
        orbitPosition = givenPosition;
        movement.InitOrbitAngle(((Vector2)transform.position - orbitPosition).normalized, true);
        movement.orbitSpeed = givenSpeed;
        movement.orbitRadius = givenRadius;
        orbitStopwatch = new ChaosQuickStopwatch(0.25f);
        orbitStopwatch.IsRunning = true;
        movement.moveSpeedStat.AddMod(new NumVarStatMod("BlizOrb", 10f, 10, VarStatModType.Override));
        spinCastingCircle = true;
    }
}
