/*
 * Handles a water area effect that ends in one of two ways. An outside call to Blast raises the
 * attack's level, resets its collider and spawns a large splash. Otherwise Dissipate runs quietly
 * once the three-second life stopwatch stops running. Both paths set destroyQueued first, so
 * whichever runs first wins and the other returns at once. Either way the GameObject is destroyed
 * one second later, leaving time for its animation.
 */
using UnityEngine;

public class WaterBlast : MonoBehaviour
{
    private static GameObject prefab;
    /// <summary>
    /// Loads the prefab from the bundle on first access and reuses the cached static reference
    /// afterwards.
    /// </summary>
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaterBlast.prefab"));

    private Animator anim;
    private SpriteRenderer spriteRenderer;
    public Attack attack;
    public bool destroyQueued;
    public int blastSkillLevel = 2;
    ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(3f);

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        lifeStopwatch.IsRunning = true;
        SoundManager.PlayAudioWithDistance("AquaPrisonImpact", transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    private void Update()
    {
        if (!destroyQueued && !lifeStopwatch.IsRunning)
        {
            Dissipate();
        }
    }

    public void Blast()
    {
        if (destroyQueued) { return; }
        destroyQueued = true;

        // Play Blast Animation
        anim.Play("Blast", -1, 0f);

        // Reset the Attack's Collider and raise its level
        if (attack.collider != null)
        {
            attack.collider.gameObject.SetActive(false); // Reset for Concentrated
            attack.collider.gameObject.SetActive(true); // Reset for Concentrated
        }
        attack.ChangeAttackInfoLevel(blastSkillLevel);

        // Extra Effects
        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(8, transform.position,
                WaterDropEmitter.LargeWaterExplosionOverride);
        SoundManager.PlayAudioWithDistance("DelugeBomb", transform.position, overridePitch: SoundManager.StandardPitchRange);

        // Destroy after the animation
        Destroy(gameObject, 1f);
    }

    public void Dissipate()
    {
        if (destroyQueued) { return; }
        destroyQueued = true;
        Destroy(gameObject, 1f);
        anim.Play("Dissipate", -1, 0f);
        WaterDropEmitter.EmitCircle(transform.position, 2, 18);

    }
}
