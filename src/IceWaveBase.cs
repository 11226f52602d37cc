/*
 * An ice wave built on Wave. Start gives each pooled segment a light and makes every wall stop it.
 * Setting playFormAnim plays a one-off form activation in the next Update. Each activation adds
 * sound, effects and an optional callback. When the wave stops with spawnReturnWave set, a
 * coroutine starts a second wave heading back to the origin; that wave cannot spawn another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceWaveBase : Wave
{
    // Variables - Prefab
    private static GameObject prefab = null;
    private static string formAnimName = "Form";
    public static new GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceWaveBase.prefab")); }
    }

    // Variables - Delegates
    public delegate void ActivateEventHandler();

    [HideInInspector]
    public bool playFormAnim = false;
    public bool spawnReturnWave = true;
    private string originalAnimName;

    [HideInInspector]
    public bool disableLights = false;

    // Variables - Components
    protected Light[] wavePoolLights;

    // Variables - Private
    private IceWaveBase returnWave;
    private Vector2 returnCheck;

    // Variables - Event-Handlers
    public ActivateEventHandler activateEventHandler;

    public override void Start()
    {
        base.Start();

        // One light per pooled segment, found by the child name "ProjectileLight". disableLights
        // must be set before Start, because it is read only here.
        wavePoolLights = new Light[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            wavePoolLights[i] = wavePoolTrans[i].Find("ProjectileLight").GetComponent<Light>();
            wavePoolLights[i].gameObject.SetActive(!disableLights);
        }

        // Set after base.Start, so this mask replaces whatever the base class set.
        stopLayerMask   = ChaosCollisions.layerAllWall;
        originalAnimName = waveAnimName;
    }
    public override void Update()
    {
        // The flag works once: it is cleared at once, the animation name changes to "Form" only
        // for this single ActivateWave call, then the original name comes back for later segments.
        if (playFormAnim)
        {
            playFormAnim        = false;
            waveAnimName        = formAnimName;

            ActivateWave();
            ChangeInterval(spawnRate, maxWaveCount, initSpawnRate);

            waveAnimName = originalAnimName;

            if (lerpSpacing)
                lerpStopwatchID = ChaosStopwatch.Begin(lerpSpacingTime + initSpawnRate, false);
        }

        base.Update();
    }
    /// <summary>
    /// Movement is skipped while a form activation is waiting; Update clears the flag before
    /// base.Update.
    /// </summary>
    public override void FixedUpdate()             { if (!playFormAnim) base.FixedUpdate(); }

    public override void ActivateWave()
    {
        base.ActivateWave();

        // When the last permitted segment activates, its knockback multiplier goes back to 1.0.
        if (wavePoolAttacks[waveCount] != null && wavesElapsed == maxWaveCount)
            wavePoolAttacks[waveCount].atkInfo.knockbackMultiplier = 1.0f;

        // Sound plays on even waveCount indices only, halving the number of clips played.
        if (waveCount % 2 == 0)
            SoundManager.PlayWithDistAndSPR(waveSoundID, activationPosition);

        // Snow and shard effects appear only when the activation did not hit the stop mask.
        if (!layerMaskHit)
        {
            PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(3, wavePoolTrans[waveCount].position + Vector3.up, ParticleEffectOverrides.Radius1p5);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(8, wavePoolTrans[waveCount].position);
        }

        // Runs after the base activation and effects. Example: with maxWaveCount 6 and no wall
        // hit, it fires six times.
        if (activateEventHandler != null)
            activateEventHandler();
    }
    public override Vector2 GetHomingVector(Vector2 wavePosition)
    {
        if (waveIsUltimate && targetTrans != null)
        {
            // Weighted average of the current heading and the direction to the target. Example:
            // homingBias 4 keeps three quarters of the old vector and blends in one quarter of the
            // new one.
            homingVector = ((homingVector * (homingBias - 1) + ((Vector2)targetTrans.position - wavePosition).normalized) / homingBias);
        } else
        {
            base.GetHomingVector(wavePosition);
        }
        return homingVector;
    }
    public override void StopWave(bool stop = true)
    {
        base.StopWave(stop);

        if (stop && spawnReturnWave)
            StartCoroutine(CreateReturnWave());
    }
    /// <summary>
    /// The flag is cleared before base.OnNegate, so any StopWave reached from it spawns no return
    /// wave.
    /// </summary>
    public override void OnNegate()
    {
        spawnReturnWave = false;
        base.OnNegate();
    }

    /// <summary>
    /// Waits one spawn interval, then picks the start. After a wall hit, it steps one spacing back
    /// from the last position. Otherwise it tries one spacing further and uses that point only if a
    /// circle of radius 0.125 there is clear of the stop mask.
    /// </summary>
    private IEnumerator CreateReturnWave()
    {
        yield return new WaitForSeconds(spawnRate);
        returnCheck = Vector2.zero;

        if (hitStopLayerMask)
        {
            lastWavePosition += -moveVector * spacing;
        }
        else
        {
            returnCheck = lastWavePosition + (moveVector * spacing);

            if (Globals.IsCircleClear(returnCheck, 0.125f, stopLayerMask))
                lastWavePosition = returnCheck;
        }

        returnWave                  = Globals.ChaosInst<IceWaveBase>(Prefab, transform.parent, lastWavePosition);
        returnWave.moveVector       = (origin - lastWavePosition).normalized;
        // Length matches the outgoing wave: one fewer after a wall step-back, one more when the
        // extra point was taken. Example: wavesElapsed 6 with the extra point clear gives 7; after
        // a wall hit it gives 5.
        returnWave.maxWaveCount     = wavesElapsed + (hitStopLayerMask ? -1 : lastWavePosition == returnCheck ? 1 : 0);
        returnWave.SetSkillData(waveSkillCategory, waveSkillID, waveSkillLevel, waveIsUltimate);
        returnWave.spawnAtOrigin    = spawnAtOrigin;
        returnWave.spacing          = spacing;
        returnWave.spawnRate        = spawnRate;
        // Cleared so the return wave does not spawn a return of its own.
        returnWave.spawnReturnWave  = false;
    }
}
