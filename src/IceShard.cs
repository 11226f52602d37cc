/*
 * Ice shard that forms and spins in place, gets pointed in a direction, and is later launched.
 * PointIceShard runs a coroutine that optionally flashes, then stops the spin and sets the facing.
 * ReleaseIceShard sets the move vector and enables the attack box and wall collider. Until
 * release, reset or forced return, flight time is refreshed instead of running base.Update.
 * RecycleProjectile returns a used shard to its unreleased state without break effects and reruns
 * Start.
 */
using UnityEngine;
using System.Collections;

public class IceShard : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceShard.prefab")); }
    }

    private static GameObject arrowPrefab;
    public static GameObject ArrowPrefab
    {
        get { return arrowPrefab ?? (arrowPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceArrow.prefab")); }
    }

    bool released;

    [HideInInspector]
    public bool playFormSound = true;
    [HideInInspector]
    public bool attackWhileSpinning;
    [HideInInspector]
    public bool releaseWhileSpinning;
    [HideInInspector]
    public bool forming = true;
    [HideInInspector]
    public bool flashDone;
    [HideInInspector]
    public float flashDuration = 0.2f;

    [HideInInspector]
    public bool playFormEffect = true;
    IcicleFormEffect icicleFormEffect;

    bool destroyCalled;

    public override void Awake()
    {
        base.Awake();

        // Negation is ignored until release; RecycleProjectile restores this.
        ignoreNegate = true;

        flashDone = false;
        destroyCalled = false;
    }

    public override void Start()
    {
        base.Start();

        if (!released)
        {
            // Before release, the attack box is active only when attackWhileSpinning is set.
            attackBox.gameObject.SetActive(attackWhileSpinning);
        }

        if (playFormSound && !LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        if (playFormEffect)
        {
            icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
            icicleFormEffect.Play(10, -12, 0.3f, 3, transform);
        }

        forming = true;
    }

    public override void Update()
    {
        if (playFormEffect && forming && anim.AnimPlayed(0.75f))
        {
            playFormEffect = false;
            StopEffects();
        }

        if (!released && !flagForReset && !forcedReturn)
        {
            RefreshFlightTime(false);
        }
        else
        {
            base.Update();
        }
    }

    /// <summary>
    /// PointIceShard only starts the coroutine, so the pointing happens after any flash delay.
    /// </summary>
    public void PointIceShard(Vector3 rotationVector, bool playAnim = true)
    {
        StartCoroutine(FlashIceShard(rotationVector, playAnim));
    }

    public IEnumerator FlashIceShard(Vector3 rotationVector, bool playAnim)
    {
        // The flash is skipped once done or when flashDuration is zero or less. Recycled shards
        // have flashDone set, so later calls skip it.
        if (!flashDone && flashDuration > 0)
        {
            // Play flash animation.
            anim.Play("Flash");

            yield return new WaitForSeconds(flashDuration);
        }

        // If DestroyIceShard was called during the flash wait, pointing is abandoned so the Break
        // animation is not replaced by Idle.
        if (destroyCalled)
        {
            yield break;
        }

        flashDone = true;
        forming = false;

        // Spinning stops on pointing unless releaseWhileSpinning is set.
        if (!releaseWhileSpinning)
        {
            rotation = false;
        }

        projectileSprite.transform.localEulerAngles = Vector3.zero;

        // With playAnim false, neither the animation nor the attack box changes.
        if (playAnim)
        {
            anim.Play("Idle");
            attackBox.gameObject.SetActive(true);
        }

        transform.localEulerAngles = Globals.GetRotationVector(rotationVector);
    }

    public void ReleaseIceShard(Vector2 moveVec)
    {
        anim.Play("Idle");

        released = true;

        attackBox.gameObject.SetActive(true);
        wallCollider.gameObject.SetActive(true);

        moveVector = moveVec;

        ignoreNegate = false;

        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("IceDaggerBasic", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    public void DestroyIceShard()
    {
        destroyCalled = true;
        rotation = true;
        anim.Play("Break");
    }

    public void OnDestroy()
    {
        StopEffects();
    }

    public override void ResetProjectile()
    {
        StopEffects();

        if (!LoadingScreen.loading)
        {
            SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
            .Emit(10, transform.position);

        base.ResetProjectile();
    }

    public override void RecycleProjectile()
    {
        // This calls base.ResetProjectile directly, skipping this class's explosion sound and
        // break particles.
        base.ResetProjectile();

        ignoreNegate = true;

        // flashDone is set so later pointing skips the flash, and playFormEffect is cleared so
        // Start does not replay the form effect.
        flashDone = true;
        destroyCalled = false;

        released = false;

        playFormEffect = false;

        Start();

        gameObject.SetActive(true);
    }

    void StopEffects()
    {
        if (icicleFormEffect != null)
        {
            icicleFormEffect.Stop();
            icicleFormEffect = null;
        }
    }
}
