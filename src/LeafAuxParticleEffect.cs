/*
 * Stores a named auxiliary particle effect along with the leaf color it should use.
 */
using System;
using UnityEngine;

[Serializable]
public class LeafAuxParticleEffect : AuxParticleEffect
{
  public LeafEmitter.LeafColor leafColor;

  public LeafAuxParticleEffect(string effectName, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, float? sortYOffset = null, Vector3? positionOffset = null, Transform followTransform = null, LeafEmitter.LeafColor leafColor = LeafEmitter.LeafColor.Green)
    : base(effectName, particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, positionOffset, followTransform)
  {
    // The base constructor receives all the emit arguments, and only the color is stored here.
    this.leafColor = leafColor;
  }
}
