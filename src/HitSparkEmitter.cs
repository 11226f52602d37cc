/*
 * Emits one hit spark. It takes its texture row from the spark type and places the spark 0.2 units
 * from the victim toward the attacker.
 */
using UnityEngine;

public class HitSparkEmitter : ParticleEffect
{
  public void EmitSingle(HitSparkType hitSparkType = HitSparkType.Small, Vector3 attackerPos = default (Vector3), Vector3 victimPos = default (Vector3), ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f)
  {
    ParticleSystem.TextureSheetAnimationModule textureSheetAnimation = this.effectEmitter.textureSheetAnimation;
    // The enum's numeric value is used directly as the row of the sprite sheet.
    textureSheetAnimation.rowIndex = (int) hitSparkType;
    // For example, an attacker at (3,0,0) and a victim at the origin place the spark at (0.2,0,0).
    // If the two positions are equal, the zero direction puts the spark on the victim.
    this.Emit(new int?(1), new Vector3?(victimPos + (attackerPos - victimPos).normalized * 0.2f), overrides, localEulerAngles, delayTime);
  }
}
