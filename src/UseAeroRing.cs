/*
 * Spawns an aero ring on the attack origin and grants a timed speed buff of 25%, or 35% when
 * empowered. Enemy floor collisions stay off while the buff lasts.
 */
using UnityEngine;

public partial class Player : Entity {
  public class UseAeroRing : SkillState {
    public static string staticID = "UseAeroRing";

    AeroRing currentAR;
    NumVarStatMod speedMod;
    ChaosQuickStopwatch durationStopwatch;

    public UseAeroRing(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      isMeleeSkill = true;
      SetAnimTimes(0.2f, 0.2f, 0.3f, 0.4f, 0.5f, 1);
      speedMod = new NumVarStatMod(staticID, 0.25f, 10, VarStatModType.Multiplicative);
      durationStopwatch = new ChaosQuickStopwatch(2);
    }

    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      speedMod.modValue = IsEmpowered ? 0.35f : 0.25f;
    }

    public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }

    public override void ExecuteSkill() {
      base.ExecuteSkill();

      // Only one ring exists at a time; the previous ring is reset before a new one is made.
      if (currentAR != null)
        currentAR.Reset();

      currentAR = this.ChaosInst<AeroRing>(AeroRing.Prefab);
      currentAR.Init(parent.attackOriginTrans, parent.skillCategory, skillID, IsEmpowered);

      // If the buff is already active, only the stopwatch is set running again and no second
      // coroutine starts, so speedMod is applied once.
      if (durationStopwatch.IsRunning)
        durationStopwatch.IsRunning = true;
      else
        parent.StartCoroutine(ActivateBuff());
    }

    System.Collections.IEnumerator ActivateBuff() {
      if (parent != null) {
        durationStopwatch.IsRunning = true;
        parent.movement.moveSpeedStat.Modify(speedMod, true);
        parent.ToggleEnemyFloorCollisions(false);
      }

      // Polled once per frame until the stopwatch stops, then the modifier and collisions are
      // reverted; the null checks skip this if the player is gone.
      while (durationStopwatch.IsRunning)
        yield return null;

      if (parent != null) {
        parent.movement.moveSpeedStat.Modify(speedMod, false);
        parent.ToggleEnemyFloorCollisions(true);
      }
    }
  }
}
