/*
 * Dash skill that, when its cooldown is ready on entry, drops a lightning field where the dash
 * began and then a lightning strike whose burst widens when empowered.
 */
using UnityEngine;

public partial class Player : Entity {
  public class ThunderDash : BaseDashState {
    public static string staticID = "ThunderDash";

    LightningStrike currentLS;
    ParticleSystemOverride lfOverride;
    float burstRadius = 2.5f;

    public ThunderDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
      InitChargeSkillSettings(2, 0, skillData, this);
      lfOverride = new ParticleSystemOverride() {
        radius = 2.25f,
        startLifetime = odPauseValue
      };
    }

    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      // Empowering sets skill level 2 and widens the burst from 2.5 to 3.25 and the field from
      // 2.25 to 3.
      if (IsEmpowered) {
        SetSkillLevel(2);
        burstRadius = 3.25f;
        lfOverride.radius = 3;
      } else {
        SetSkillLevel(1);
        burstRadius = 2.5f;
        lfOverride.radius = 2.25f;
      }
    }

    public override void OnEnter() {
      base.OnEnter();
      // The position is captured on entry, so the strike lands where the dash began even after the
      // player has moved.
      if (cooldownReady)
        parent.StartCoroutine(CreateLightningStrike(parent.transform.position));
    }

    System.Collections.IEnumerator CreateLightningStrike(Vector2 givenPosition) {
      PoolManager.GetPoolItem<ParticleEffect>("LightningField").Emit(10, givenPosition, lfOverride);
      SoundManager.PlayWithDistAndSPR("BallLightningLoop", givenPosition);
      // The field plays during this wait, before the strike is created.
      yield return Globals.waitForQuarter;

      currentLS = this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition);
      currentLS.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
      currentLS.spawnLightningBurst = true;
      currentLS.lightningBurstScale = burstRadius;
    }
  }
}
