/*
 * Shows an ice overlay that follows a target for lifeTime seconds. When the time runs out or the
 * target is gone, it shatters: it emits 15 icicle particles, plays the "IceBreak" sound 0.5 units
 * above the target, and then deactivates.
 */
using UnityEngine;

public class FrozenOverlay : MonoBehaviour
{
  public static ParticleSystemOverride pEffectOverrides = new ParticleSystemOverride()
  {
    startSpeed = new float?(15f),
    startLifetime = new float?(0.33f)
  };
  private static Vector3 frozenOffset = new Vector3(0.0f, 0.5f);
  private Transform targetTrans;
  private Vector2 targetPos;
  private int lifeStopwatchID = -1;
  public float lifeTime;

  private void Start()
  {
    this.LetItGo();
  }

  public void Freeze(Transform givenTrans)
  {
    this.gameObject.SetActive(true);
    this.lifeStopwatchID = ChaosStopwatch.Begin(this.lifeTime);
    this.targetTrans = givenTrans;
  }

  public void LateUpdate()
  {
    // A destroyed target also compares equal to null here, so losing the target breaks the ice
    // just as timing out does.
    if (targetTrans != null && !ChaosStopwatch.Check(this.lifeStopwatchID))
      this.transform.position = this.targetTrans.position;
    else
      this.LetItGo();
  }

  /// <summary>
  /// When refreeze is true, or when there is no target, the particles and sound are skipped. The
  /// overlay is still cleared and hidden.
  /// </summary>
  public void LetItGo(bool refreeze = false)
  {
    if (!refreeze && targetTrans != null)
    {
      this.targetPos = (Vector2) (this.targetTrans.position + FrozenOverlay.frozenOffset);
      PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(15), new Vector3?((Vector3) this.targetPos), FrozenOverlay.pEffectOverrides);
      SoundManager.PlayAudioWithDistance("IceBreak", new Vector2?(this.targetPos), null, 24f, -1f, 1f, false);
    }
    this.lifeStopwatchID = -1;
    this.targetTrans = null;
    this.gameObject.SetActive(false);
  }
}
