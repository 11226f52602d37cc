/*
 * A projectile that flies inert until Detonate stops it, switches on its attack and gravity
 * colliders and particles, and extends its flight stopwatch to vortexDuration. Awake finds the
 * named child objects, caches their components and disables them. While detonated, Update restarts
 * the vortex sound whenever it stops playing.
 */
using UnityEngine;

public class GravityVortex : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/GravityVortex.prefab");
            }
            return prefab;
        }
    }
    [HideInInspector]
    public float vortexDuration;
    [HideInInspector]
    public bool detonated;
    Collider2D attackCollider;
    public GravityEffector gravityEffector;
    Collider2D gravityCollider;
    ParticleSystem lightDebrisEmitter;
    ParticleSystem lightStreakEmitter;
    AudioSource audioSource;

    public override void Awake()
    {
        base.Awake();
        detonated = false;

        // Damage and pull parts all start disabled, so nothing is hit or pulled while the
        // projectile is in flight.
        attackBox.enabled = false;

        attackCollider = transform.Find("AttackBox").GetComponent<Collider2D>();
        attackCollider.enabled = false;

        Transform gravityTrans = transform.Find("GravityEffector");

        gravityEffector = gravityTrans.GetComponent<GravityEffector>();
        gravityEffector.enabled = false;
        gravityCollider = gravityTrans.GetComponent<Collider2D>();
        gravityCollider.enabled = false;

        gravityTrans = transform.Find("GravityVortexEffect");
        lightDebrisEmitter = gravityTrans.Find("DebrisSuctionEmitter").GetComponent<ParticleSystem>();
        lightStreakEmitter = gravityTrans.Find("LightStreakEmitter").GetComponent<ParticleSystem>();
    }

    public void Detonate()
    {
        // The guard makes repeat calls do nothing, so the sound and the duration refresh happen
        // only once.
        if (detonated == true)
        {
            return;
        }

        anim.Play("Activated");

        attackCollider.enabled = true;
        gravityCollider.enabled = true;
        attackBox.enabled = true;
        gravityEffector.enabled = true;

        moveVector = Vector2.zero;
        lightStreakEmitter.enableEmission = true;
        lightDebrisEmitter.enableEmission = true;
        // Resetting the fly stopwatch to vortexDuration keeps the stopped projectile alive while
        // the vortex runs.
        ChaosStopwatch.Refresh(flyStopwatchID, vortexDuration);

        audioSource = SoundManager.PlayAudioWithDistance("GravityVortex", transform.position);
        detonated = true;
    }

    public override void Update()
    {
        base.Update();
        // Keeps the clip looping for as long as its AudioSource reference exists.
        if (detonated == true && audioSource != null && audioSource.isPlaying == false)
        {
            audioSource.Play();
        }
    }
}
