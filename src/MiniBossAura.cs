using UnityEngine;

/// <summary>
/// The pooled aura that surrounds a miniboss: it plays at the given rate and follows the boss.
/// </summary>
public class MiniBossAura : ParticleEffect
{
    public void Play(float emissionRate, Vector3 position, Transform followTransform)
    {
        Play(emissionRate, position, null, null, followTransform);
        reqFollowTrans = true;
    }
}
