/*
 * Drives a vortex that pulses an attack circle and can use a gravity effector and particles, each
 * switched by its public settings. Awake caches the particle modules, and Start applies the
 * radius, attack info, gravity and emission settings and arms a first delay. FixedUpdate flips the
 * attack collider each time the stopwatch lapses: first after 0.625s, then every 0.125s.
 */
using UnityEngine;

public class AirBossVortex : MonoBehaviour
{
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/AirBossVortex.prefab");
            }
            return _prefab;
        }
    }

    private void Awake()
    {
        // Particle module structs write straight through to their ParticleSystem, so setting
        // enabled on these cached copies in Start changes the live emitters.
        this.dustEmitMod = this.dustEmitter.emission;
        this.debrisEmitMod = this.debrisEmitter.emission;
        this.lightStreakEmitMod = this.lightStreakEmitter.emission;
        this.dustShapeMod = this.dustEmitter.shape;
        this.debrisShapeMod = this.debrisEmitter.shape;
        this.lightStreakShapeMod = this.lightStreakEmitter.shape;
    }

    private void Start()
    {
        this.attackCollider.radius = this.atkRadius;
        this.attack.SetAttackInfo(this.skillCategory, this.skillID, this.skillLevel, false);
        // With the effector off, only its collider is disabled; pullForce is set only when the
        // effector is in use.
        this.gravityCollider.enabled = this.useGravityEffector;
        if (this.useGravityEffector)
        {
            this.gravityEffector.pullForce = this.initialGravityForce;
        }
        this.dustEmitMod.enabled = this.useParticleEffects;
        this.debrisEmitMod.enabled = this.useParticleEffects;
        this.lightStreakEmitMod.enabled = this.useParticleEffects;
        this.atkStopwatch.SetDelay(this.atkInitialDelay, false, true);
    }

    private void FixedUpdate()
    {
        if (!this.atkStopwatch.IsRunning)
        {
            // The switch to the shorter interval happens once, on the first lapse after the
            // initial delay.
            if (!this.initDelayCompleted)
            {
                this.initDelayCompleted = true;
                this.atkStopwatch.SetDelay(this.atkInterval, false, false);
            }
            this.atkStopwatch.IsRunning = true;
            // The collider is toggled rather than pulsed, so it spends one interval on and the
            // next off, and each re-enable reports overlapping targets as new contacts.
            this.attackCollider.enabled = !this.attackCollider.enabled;
        }
    }

    private static GameObject _prefab;

    public FollowTransform followTrans;

    public Attack attack;

    public GameObject attackObj;

    public CircleCollider2D attackCollider;

    private bool initDelayCompleted;

    public GravityEffector gravityEffector;

    public CircleCollider2D gravityCollider;

    public ParticleSystem dustEmitter;

    public ParticleSystem debrisEmitter;

    public ParticleSystem lightStreakEmitter;

    private ParticleSystem.EmissionModule dustEmitMod;

    private ParticleSystem.EmissionModule debrisEmitMod;

    private ParticleSystem.EmissionModule lightStreakEmitMod;

    public ParticleSystem.ShapeModule dustShapeMod;

    public ParticleSystem.ShapeModule debrisShapeMod;

    public ParticleSystem.ShapeModule lightStreakShapeMod;

    public bool useAttackBox = true;

    public float atkRadius = 2f;

    public string skillCategory = string.Empty;

    public string skillID = string.Empty;

    public int skillLevel = 1;

    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(1f);

    /// <summary>
    /// Private, so the inspector cannot change the attack timing.
    /// </summary>
    private float atkInterval = 0.125f;

    private float atkInitialDelay = 0.625f;

    public bool useGravityEffector = true;

    public float initialGravityForce = 1f;

    public bool useParticleEffects = true;
}
