/*
 * Holds one ice lance, or five in the ultimate, in front of the player while the skill button is
 * down, then throws them. A plain cast throws lanceArray[0] at once. The ultimate pulls each lance
 * in on a stopwatch tick and fires it with spread. It then creates a large lance, throws it after
 * a short delay and ties every lance to that lance's flight timer. If the skill never finished,
 * OnExit resets lances that were not thrown.
 */
using System;
using UnityEngine;

using Chaos.AnimatorExtensions;

public partial class Player : Entity {

  public class ThrowIceLance : ProjectileHoldAttackState {
    public static new string staticID = "ThrowIceLance";

    NumVarStatMod damageMod;
    IceLance currentIL;

    NumVarStatMod ultDmgMod;
    int spawnCount, halfCount;
    int ultStopwatchID, ultCounter;
    bool ultStarted, ultCompleted;

    float spearScale = 1;
    float spearSpeed = 40;
    IceLance[] lanceArray = new IceLance[5];

    Vector2 shootVector,   readyPosition,  lanceHoldPosition;
    /// <summary>
    /// Ultimate firing order: centre lance (index 2) first, then alternating outward, -1, +1, -2,
    /// +2 from the centre.
    /// </summary>
    static int[] shootArr = new int[]{ 2, 1, 3, 0, 4 };
    Vector2 perpendVec;
    Vector3 rotationVec;
    int ultSpawnCount = 5;

    bool forceResetOnExit;


    public ThrowIceLance(FSM fsm, Player ent) : base(staticID, fsm, ent) {
      hasSignatureVariant = true;
      SetAnimTimes(0, 0.2f, 0.25f, 0.6f, 0.8f, 1);

      projectilePrefab = IceLance.Prefab;
      holdRange = odPauseValue;
      updateRotation = true;
      recenterOnRelease = false;
      fireAudioID = "IceSwordSwing";

      // Empowered casts gain 20% damage; the ultimate's small lances lose 60%.
      damageMod = new NumVarStatMod("emp", 0.2f, 10, VarStatModType.Multiplicative);
      ultDmgMod = new NumVarStatMod("ult", -0.6f, 10, VarStatModType.Multiplicative);
    }

    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      if (IsEmpowered) {
        skillData.AddMod(StatData.damageStr, damageMod);
        spearScale = 1.25f;
        spearSpeed = 55;
      } else {
        skillData.RemoveMod(StatData.damageStr, damageMod.ID);
        spearScale = 1;
        spearSpeed = 40;
      }
    }

    public override void OnEnter() {
      ultStarted = false;
      ultCompleted = false;

      if (isUltimate) {
        skillData.AddMod(StatData.damageStr, ultDmgMod);
        spawnCount = ultSpawnCount;
      } else {
        spawnCount = 1;
      }
      // The int cast floors the half, so 5 lances give 2 and a single lance gives 0. This centres
      // the formation built in HandleHoldButton.
      halfCount = (int)(spawnCount * 0.5f);

      base.OnEnter();
    }

    public override void ExecuteSkill() {
      parent.ToggleEnemyFloorCollisions(false);
      if (isUltimate) {
        if (!ultStarted) {
          ultStarted = true;
          // Ultimate setup runs once: a stopwatch with 0.125 intervals for spawnCount ticks, plus
          // fresh timers for the held lances.
          ultStopwatchID = ChaosStopwatch.Begin(0, true, 0.125f, spawnCount);
          ultCounter = 0;
          InitLanceTimers(10);
        }

        if (!ultCompleted) {
          switch (ChaosStopwatch.CheckInterval(ultStopwatchID)) {
            case StopwatchState.Running:
              // Between ticks, the next lance in shootArr slides toward the attack origin by the
              // interval's time percentage.
              if (ultCounter < spawnCount)
                lanceArray[shootArr[ultCounter]].transform.position = Vector2.Lerp(lanceArray[shootArr[ultCounter]].transform.position, parent.attackOriginTrans.position, ChaosStopwatch.GetTimePercentage(ultStopwatchID));
              break;

            case StopwatchState.Ready:
              parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
              // The first lance flies straight; each later one gets a random spread between 0.03
              // and 0.15.
              ShootIceLance(lanceArray[shootArr[ultCounter]], ultCounter > 0 ? UnityEngine.Random.Range(0.03f, 0.15f) : 0);
              ultCounter++;
              // After the last small lance, the damage penalty is removed. The large lance is then
              // made with the base method, which creates a single projectile.
              if (ultCounter >= spawnCount) {
                skillData.RemoveMod(StatData.damageStr, ultDmgMod.ID);
                currentIL = (IceLance)base.CreateHoldProjectile();
                currentIL.isLarge = true;
              }
              break;

            case StopwatchState.Done:
              ultCompleted = true;
              ultStopwatchID = ChaosStopwatch.Begin(0.2f);
              break;
          }
          CancelToDash(true);

        } else {
          // Holds the forehand pose at its start until the 0.2 delay set in the Done case has
          // passed.
          parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, 0);

          if (ChaosStopwatch.Check(ultStopwatchID)) {
            parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);

            currentIL.shortWallHitDelay = true;
            ShootIceLance(currentIL);
            // Every lance takes the large lance's flight stopwatch, so they all share its timing.
            SyncLances(currentIL.GetFlyStopwatchID());

            base.ExecuteSkill();
            StartCooldownTimer();
          }
        }

      } else {
        base.ExecuteSkill();
        ShootIceLance(lanceArray[0]);
        parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
        StartCooldownTimer();
      }
    }

    public override void OnExit() {
      base.OnExit();
      parent.ToggleEnemyFloorCollisions(true);
      skillData.RemoveMod(StatData.damageStr, ultDmgMod.ID);
      forceResetOnExit = fsm.nextStateName.Contains("Hurt") || fsm.nextStateName.Contains("Dead");
      // If the skill never finished, unthrown lances are reset and thrown ones get a 0.25 timer;
      // Hurt or Dead as the next state resets all of them. For example, an ultimate cut off by a
      // dash after three throws keeps those three flying briefly and resets the other two.
      if (!skillExecuted) {
        for (int i = 0; i < spawnCount; i++) {
          currentIL = lanceArray[i];
          if (currentIL == null)
            continue;

          if (forceResetOnExit || !currentIL.thrown) {
            currentIL.ResetProjectile();
          } else {
            currentIL.SetNewTimerIDs(ChaosStopwatch.Begin(0.25f));
          }
        }
      }
    }

    /// <summary>
    /// Fills lanceArray with spawnCount lances and scales empowered plain lances by spearScale.
    /// Returns null, so the lances are reached only through lanceArray.
    /// </summary>
    public override Projectile CreateHoldProjectile() {
      for (int i = 0; i < spawnCount; i++) {
        lanceArray[i] = (IceLance)base.CreateHoldProjectile();
        if (IsEmpowered && !isUltimate)
          lanceArray[i].transform.localScale *= spearScale;
      }
      return null;
    }

    public override void HandleHoldButton() {
      inputVector = GetInputVector(true);
      parent.anim.PlayDirectional(OnHoldAnimStr, -1, 1);
      holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);

      lanceHoldPosition = isUltimate ? parent.attackOriginTrans.position : HoldPosition;
      perpendVec = Globals.GetPerpendicular(inputVector);
      rotationVec = Globals.GetRotationVector(inputVector);

      for (int i = 0; i < spawnCount; i++) {
        currentIL = lanceArray[i];
        if (currentIL == null)
          continue;

        currentIL.RefreshFlightTime();
        // Index 2 sits at HoldPosition and the rest form a V. With halfCount 2, index 0 is offset
        // by perpendVec × -2, index 1 by perpendVec × -1 plus inputVector, and indexes 3 and 4
        // mirror them. A single lance gets no offset, so it sits at HoldPosition.
        currentIL.transform.position = i == 2
                                     ? HoldPosition
                                     : lanceHoldPosition + perpendVec * (i - halfCount)
                                                         + inputVector * (halfCount - Mathf.Abs(i - halfCount));
        currentIL.transform.localEulerAngles = rotationVec;
      }
    }

    void InitLanceTimers(float givenTime) {
      for (int i = 0; i < spawnCount; i++)
        if (lanceArray[i] != null)
          lanceArray[i].SetNewTimerIDs(ChaosStopwatch.Begin(givenTime, false));
    }

    void SyncLances(int givenID) {
      for (int i = 0; i < spawnCount; i++)
        if (lanceArray[i] != null)
          lanceArray[i].SetNewTimerIDs(givenID);
    }

    void ShootIceLance(IceLance givenLance, float givenAcc = 0) {
      // A lance is thrown at most once; null or already thrown lances are skipped.
      if (givenLance == null || givenLance.thrown)
        return;

      givenLance.moveSpeed = spearSpeed;
      givenLance.flyTime = 0.4f;
      if (!givenLance.isLarge)
        givenLance.anim.Play("Idle");
      else
        givenLance.anim.Play("IdleLarge");

      givenLance.thrown = true;
      givenLance.isPointedAtMoveVector = false;
      givenLance.transform.position = parent.attackOriginTrans.position;

      shootVector = inputVector;
      // Adds a random offset up to givenAcc long and renormalises, so for a unit input, 0.15 bends
      // the throw by at most about 8.6 degrees.
      if (givenAcc > 0)
        shootVector = (shootVector + UnityEngine.Random.insideUnitCircle * givenAcc).normalized;

      FireProjectile(givenLance, shootVector, true, 0, 0, string.Empty);
      SoundManager.PlayAudioWithDistance(IsEmpowered ? "StandardHeavySwing" : "StandardThrow", givenLance.transform.position);
      CameraController.ShakeCamera(0.25f);
    }
  }
}
