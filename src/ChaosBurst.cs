using UnityEngine;

/// <summary>
/// The burst of chaos sparks shown where a chaos attack lands, a chaos enemy dies or a chaos
/// portal opens: a pooled ChaosLightningBurst effect emitting the given number of particles.
/// </summary>
public static class ChaosBurst
{
    public const string effectName = "ChaosLightningBurst";

    public static void Spawn(Vector3 position, int particleCount = 1)
    {
        PoolManager.GetPoolItem<ParticleEffect>(effectName).Emit(particleCount, position);
    }
}
