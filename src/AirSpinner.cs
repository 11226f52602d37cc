/*
 * An air projectile with two modes chosen by isFinal before Start. A non-final spinner orbits
 * parentTrans at orbitRange, starting from initVector, and keeps a spin sound going each physics
 * step. A final one hides its sprite, cuts flight time to 40%, widens its hit circle to 2.75 and
 * hits for one frame with a burst effect. ResetProjectile acts only once: it detaches from the
 * parent, stops movement and effects, then destroys the object.
 */
using UnityEngine;

public class AirSpinner : Projectile {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AirSpinner.prefab"));
        }
    }
    
    [HideInInspector]
    public float orbitRange = 2f;
    [HideInInspector]
    public bool isFinal;
    [HideInInspector]
    public Vector2 initVector;

    public Transform parentTrans;
    private Movement movement;
    private ParticleSystem windEmitter;
    private ParticleSystem blastEmitter;
    private bool resetCalled = false;

    /// <summary>
    /// Static, so every spinner passes in and stores back the same AudioSource handle.
    /// </summary>
    private static AudioSource spinAudio;

    public override void Awake() {
        base.Awake();
        movement = GetComponent<Movement>();
        windEmitter = transform.Find("WindEmitter").GetComponent<ParticleSystem>();
        blastEmitter = transform.Find("BlastEmitter").GetComponent<ParticleSystem>();
    }

    public override void Start() {
        if(isFinal == true) {
            projectileSpriteRenderer.enabled = false;
            flyTime *= 0.4f;
            attackBox.GetComponent<CircleCollider2D>().radius = 2.75f;
            attackBox.EnableForOneFrame();
            ignoreProjectileCollisions = true;
            ignoreNegate = true;
            
            PoolManager.GetPoolItem<ParticleEffect>("AirSpinnerBurst").Emit(2, transform.position);
            SoundManager.PlayAudioWithDistance("StandardHeavySwing", transform.position, null, 24f, -1f, 1.4f);
        } else {
            windEmitter.Play();
            movement.orbitRadius = orbitRange;
            movement.InitOrbitAngle(initVector, true);
        }
        base.Start();
        if (projectileShootEvent != null) {
            projectileShootEvent(this);
        }
    }

    public override void FixedUpdate() {
        // This override never calls base.FixedUpdate, so the base physics step runs for neither
        // mode; final spinners skip orbiting and sound too.
        if(isFinal == true) { return; }
        
        if(movement != null && parentTrans != null) {
            movement.OrbitTarget(parentTrans.position, false);
        }
        spinAudio = SoundManager.PlayIfNotPlaying("StandardSpin", spinAudio, transform, true);
    }

    public override void ResetProjectile() {
        if (resetCalled == true) { return; }
        resetCalled = true;

        parentTrans = null;
        movement.EndMovement();
        attackBox.gameObject.SetActive(false);
        windEmitter.Stop();
        
        // Only an orbiting spinner leaves a wind twirl and a ring of ten dust particles; a final
        // spinner emitted its burst in Start.
        if(isFinal == false) {
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, transform.position, ParticleEffectOverrides.StartColorAlpha0p33, new Vector3(0, 0, Random.Range(-30f, 30f)));
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(
                particleCount: 10, scale: 0.1f, emitPosition: transform.position
            );
        }

        if (gameObject != null) {
            Destroy(gameObject);
        }
    }
}
