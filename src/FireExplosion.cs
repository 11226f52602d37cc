/*
 * Plays a pooled fire explosion. SpawnExplosion takes an instance from PoolManager, positions and
 * scales it, and sets its size modifier and emit counts. It then calls Explode, which reactivates
 * the object, restarts its animation, resets both particle systems, scales them and emits bursts.
 * Disable deactivates the object again.
 */
using UnityEngine;

public class FireExplosion : MonoBehaviour
{
    private static int defaultPriEmitCount = 15;
    private static int defaultSecEmitCount = 15;
    private Animator anim;
    private ParticleSystem primaryEmitter;
    private ParticleSystem secondaryEmitter;

    private static FireExplosion currentExplosion;

    [HideInInspector]
    public float particleSizeModifier = 1f;
    [HideInInspector]
    public int primaryEmitCount = 15;
    [HideInInspector]
    public int secondaryEmitCount = 25;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        primaryEmitter = transform.Find("FirePrimaryBlast").GetComponent<ParticleSystem>();
        secondaryEmitter = transform.Find("FireSecondaryBlast").GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        primaryEmitter.Play();
        secondaryEmitter.Play();
    }

    private void Explode()
    {
        gameObject.SetActive(true);
        // A normalized time of 0 on layer -1 restarts the clip from its start, even on a reused
        // instance whose clip was still playing.
        anim.Play("Explode", -1, 0);

        // The reset must come before scaling so the modifier applies to the base values; otherwise
        // a modifier of 2 applied on two spawns would give a size of 4.
        ResetEmitters();

        //Size mods
        if (particleSizeModifier != 1)
        {
            primaryEmitter.startSize *= particleSizeModifier;
            primaryEmitter.startSpeed *= particleSizeModifier;

            secondaryEmitter.startSize *= particleSizeModifier;
            secondaryEmitter.startSpeed *= particleSizeModifier;
        }

        //Emit
        primaryEmitter.Emit(primaryEmitCount);
        secondaryEmitter.Emit(secondaryEmitCount);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    private void ResetEmitters()
    {
        primaryEmitter.startSize = 1f;
        primaryEmitter.startSpeed = 2f;

        secondaryEmitter.startSize = 1f;
        secondaryEmitter.startSpeed = 30f;
    }

    #region Static

    public static void SpawnExplosion(Vector3 spawnPosition, float newScale = 1f,
        float particleSizeMod = 1f, int firstEmitCount = 0, int secondEmitCount = 0)
    {
        currentExplosion = PoolManager.GetPoolItem<FireExplosion>();
        currentExplosion.transform.position = spawnPosition;
        currentExplosion.transform.localScale = Vector3.one * newScale;

        currentExplosion.particleSizeModifier = particleSizeMod;
        // Counts of zero or below fall back to the static default of 15, so the field initializers
        // are replaced on every spawn.
        currentExplosion.primaryEmitCount = firstEmitCount > 0 ? firstEmitCount : defaultPriEmitCount;
        currentExplosion.secondaryEmitCount = secondEmitCount > 0 ? secondEmitCount : defaultSecEmitCount;

        currentExplosion.Explode();
    }

    #endregion
}
