/*
 * Drives a fire wave one step at a time: each ActivateWave call extends the inherited Wave state
 * (lastWavePosition, moveVector, wavesElapsed, maxWaveCount, wavePoolAttacks, waveCount) and
 * decorates the step. A small circle is probed at the next position first, and a wall or obstacle
 * there cuts the wave short. Ordinary steps get a small explosion, a burn mark and a sound. The
 * final step enlarges its attack and ends in a bigger blast, plus a fire pillar when empowered.
 * Every step past the stopSpawning check then re-arms its collider and emits fire and smoke.
 */
using UnityEngine;
using Chaos;

public class CombustionWave : Wave
{
    private static GameObject prefab;
    public bool isEmpowered;
    /// <summary>
    /// Lets a caller mute the per-step and end-of-wave sounds while keeping every visual.
    /// </summary>
    [HideInInspector] public bool playAudio = true;
    public static GameObject Prefab
    {
        get
        {
            return prefab
                ?? (prefab = ChaosBundle.Get(
                    "Assets/Prefabs/AreaEffects/CombustionWave.prefab"));
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Only walls and obstacles count as blocking in the probe in ActivateWave.
        stopLayerMask = ChaosCollisions.layerAllWallAndObst;
    }

    public override void ActivateWave()
    {
        if (stopSpawning== true)
        {
            return;
        }

        // Probes a 0.25-radius circle one spacing ahead. When it is blocked, the step vector is
        // zeroed and the count is marked as used up, so this step takes the final-burst branch
        // below if base.ActivateWave leaves wavesElapsed as it is.
        if (!Globals.IsCircleClear(
            lastWavePosition + moveVector * calculatedSpacing,
            0.25f,
            stopLayerMask))
        {
            moveVector = Vector2.zero;
            wavesElapsed = maxWaveCount;
        }

        base.ActivateWave();

        if (wavesElapsed < maxWaveCount)
        {
            FireExplosion.SpawnExplosion(
                activationPosition,
                0.5f,
                0.5f);

            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(
                1,
                activationPosition,
                ParticleEffectOverrides.StartLifeTimeOne);

            if (playAudio== true)
            {
                SoundManager.PlayAudioWithDistance(
                    "CombustionWave",
                    activationPosition,
                    null,
                    24f,
                    -1f,
                    1f,
                    true);
            }
        }
        else
        {
            StopWave(true);

            // On the final step the pooled attack is raised to level 2 and scaled up; a scale of 1
            // becomes 1.75 when empowered and 1.5 otherwise.
            wavePoolAttacks[waveCount].SetAttackInfo(
                waveSkillCategory,
                waveSkillID,
                2);
            wavePoolAttacks[waveCount].transform.localScale *=
                isEmpowered
                    ? 1.75f
                    : 1.5f;

            CameraController.ShakeCamera(0.5f);

            FireExplosion.SpawnExplosion(
                activationPosition,
                1.75f,
                1f,
                50,
                30);

            if (playAudio== true)
            {
                SoundManager.PlayWithDistAndSPR(
                    "CombustionWaveEnd",
                    activationPosition);
            }

            if (isEmpowered== true)
            {
                // The empowered pillar uses level 3 and an attackRadius of 1.75, the same factor
                // as the empowered final scale.
                FirePillar cap = Globals.ChaosInst<FirePillar>(
                    FirePillar.Prefab,
                    transform.parent,
                    activationPosition);
                cap.attack.SetAttackInfo(
                    waveSkillCategory,
                    waveSkillID,
                    3);
                cap.delay = 0.125f;
                cap.duration = 1.25f;
                cap.castingCircleColor = CastingCircle.defaultColor;
                cap.attackRadius = 1.75f;
            }
            else
            {
                PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(
                    1,
                    activationPosition,
                    ParticleEffectOverrides.StartLifeTimeOne);
            }
        }

        // Switching the collider off and on makes 2D physics report overlaps afresh, so targets
        // already inside a reused pooled attack can register again.
        if (wavePoolAttacks[waveCount] != null
            && wavePoolAttacks[waveCount].collider != null)
        {
            wavePoolAttacks[waveCount].collider.enabled = false;
            wavePoolAttacks[waveCount].collider.enabled = true;
        }

        PoolManager.GetPoolItem<FireBurst>().EmitSingle(
            10,
            activationPosition);

        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(
                4,
                activationPosition + Vector2.up,
                SmokeEmitter.SmokeSmallOverride,
                randomRadius: 0.15f);
    }
}
