/*
 * Serializable pair of a particle count and the position to emit them at.
 */
using UnityEngine;

[System.Serializable]
public struct ParticleEmitPos
{
    public int emitCount;
    public Vector3 emitPos;
}
