/*
 * A projectile that forms one half of a linked pair moves in a zigzag by switching between two
 * move vectors each time a flip stopwatch lapses. Every switch to the alternate vector counts as a
 * bounce and can spawn a LightningBurst midway between the pair. InitStrike must run before Start,
 * since it sets the vectors, flip time and flight time. Resets are deferred: the first call only
 * queues the reset and extends the flight, and the real reset happens on the next
 * alternate-direction flip or as soon as the partner is missing.
 */
using UnityEngine;

public class LightningXStrike : Projectile
{
    #region Static Properties

    private static GameObject prefab;

    public static GameObject Prefab => prefab
        ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningXStrikeObject.prefab"));

    #endregion

    #region Private Variables

    private bool useMainVec = true;
    private int burstLevel = 2;
    private float burstScale = 1f;
    private LightningXStrike otherXStrike;
    private Vector2 mainVec;
    private Vector2 altVec;
    private bool useBurst;
    /// <summary>
    /// Its 1 second default is replaced by InitStrike.
    /// </summary>
    private ChaosQuickStopwatch flipStopwatch = new ChaosQuickStopwatch(1f);
    private Vector2 kbVector;
    private Vector2 currentPosition;
    private int maxBounceCount = 4;
    private int bounceCounter;
    private bool resetQueued;
    private bool resetExec;
    #endregion

    #region Event Methods

    public void InitStrike(LightningXStrike givenOther, Vector2 givenMain, Vector2 givenAlt, float givenTime, Vector2 givenKB,
        bool givenBurst = false, int givenLevel = 2, float givenScale = 1f)
    {
        otherXStrike = givenOther;
        moveVector = givenMain;
        mainVec = givenMain;
        altVec = givenAlt;
        flipStopwatch.SetDelay(givenTime, false);
        // The flight time covers about four bounces; for example, a 0.25 second flip gives 0.25 ×
        // 4 × 1.95 = 1.95 seconds.
        flyTime = (givenTime * (maxBounceCount * 1.95f));
        useBurst = givenBurst;
        burstLevel = givenLevel;
        burstScale = givenScale;
        kbVector = givenKB;
    }

    #endregion

    #region Unity Methods

    public override void Start()
    {
        base.Start();
        PlayParticleEffect();
        flipStopwatch.IsRunning = true;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // Catch the duping bug. Reset the projectile if we cannot locate the other projectile.
        if (otherXStrike == null)
        {
            resetExec = true;
            ResetProjectile();
            return;
        }

        // A stopwatch that is no longer running marks the end of an interval; restarting it first
        // times the next flip.
        if (flipStopwatch.IsRunning == false)
        {
            flipStopwatch.IsRunning = true;

            useMainVec = !useMainVec;
            moveVector = useMainVec ? mainVec : altVec;
            SoundManager.PlayAudioWithDistance("ThunderKnock", transform.position, null, 24f, -1f, 1f);
            if (useMainVec)
            {
                PlayParticleEffect();
            }
            else
            {
                // Only switches to altVec count, so it takes two flips to make one bounce.
                bounceCounter++;

                if (useBurst)
                {
                    CreateBurst();
                }
                else
                {
                    PlayParticleEffect();
                }
                // Walls are passed from the second bounce on; the queued reset also waits for this
                // alternate flip.
                goThroughWalls = bounceCounter > 1;
                if (resetQueued)
                {
                    resetExec = true;
                    ResetProjectile();
                }
            }
        }
    }

    /// <summary>
    /// Without resetExec this only queues the reset and refreshes the flight time; the base reset
    /// runs when FixedUpdate calls again with resetExec set.
    /// </summary>
    public override void ResetProjectile()
    {
        // Delays the rest of the projectile's evaluation until the next direction adjust.
        resetQueued = true;
        if (!resetExec)
        {
            RefreshFlightTime(true);
            return;
        }
        
        base.ResetProjectile();
        PlayParticleEffect(true);
    }

    #endregion

    #region Utility Methods

    private void CreateBurst()
    {
        if (otherXStrike == null)
        {
            return;
        }

        // Midpoint of the pair: strikes at (0,0) and (4,2) give (2,1), and the burst is then
        // shifted by kbVector.
        currentPosition = (otherXStrike.transform.position + transform.position) * 0.5f;
        LightningBurst.CreateBurst(currentPosition + kbVector, attackBox.GetAtkInfoAtLevel(burstLevel),
            burstScale).attack.knockbackOverwriteVector = kbVector;
        PlayParticleEffect();
    }

    private void PlayParticleEffect(bool isReset = false)
    {
        // A reset emits 5 particles; every other effect emits 3.
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(isReset ? 5 : 3, transform.position);
    }

    #endregion
}
