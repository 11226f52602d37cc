using UnityEngine;

public partial class Player : Entity {
  /// <summary>
  /// Constructor half of the lightning basic: a three-hit melee combo whose attack object is the
  /// BoltRail; the first hit of each combo carries the lightning burst (see HandleComboCount).
  /// </summary>
  public partial class BoltRailBasic : MeleeAttackState {
    BoltRail currentRail;

    public BoltRailBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      isBasic = true;
      isMeleeSkill = true;

      attackPrefab = BoltRail.Prefab;

      maxComboCount = 3;
      animStartTime = 0.15f;
      animExecTime = 0.3f;

      baseCancelThreshold = 0.5f;
      finalCancelThreshold = 0.5f;
      baseRunThreshold = 0.8f;
      finalRunThreshold = 0.9f;
      baseExitThreshold = 1;
      finalExitThreshold = 1;

    }
  }
}
