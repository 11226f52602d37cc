/*
 * Fires air ripples. A plain cast spawns rippleCount ripples flyRange ahead, aimed back along the
 * cast direction. The ultimate runs a stopwatch sequence: an inward ring at radius 4, then two
 * outward rings. Enemy floor collisions stay off from OnEnter to OnExit.
 */
using UnityEngine;

public partial class Player : Entity {

  public partial class UseAeroRipple : ProjectileAttackState {
    private static float[] timeArr;

    int rippleCount = 3;
    Vector2 spawnPosition;

    AeroRipple currentAR;

    // Ult related
    Vector2 ultVector;
    int ultStopwatchID;
    bool ultStarted;
    bool ultBlasted;


    public UseAeroRipple(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
      hasSignatureVariant = true;
      allowSelfTransition = true;
      allowRepeating = true;

      SetAnimTimes(0.15f, 0.2f, 0.25f, 0.5f, 0.7f, 1);
      InitChargeSkillSettings(2, 0, skillData, this);

      // Filled once and shared by all instances: the time each speed in speedArr needs to cover
      // flyRange. For example, a range of 6 at speed 12 gives 0.5.
      if (timeArr == null) {
        timeArr = new float[speedArr.Length];
        for (int i = 0; i < speedArr.Length; i++)
          timeArr[i] = flyRange / speedArr[i];
      }
    }

    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      rippleCount = IsEmpowered ? 4 : 3;
    }

    public override void OnEnter() {
      base.OnEnter();
      
      parent.ToggleEnemyFloorCollisions(false);
      parent.movement.EndMovement();
      CameraController.ShakeCamera(0.125f);

      if (isUltimate) {
        // The ultimate blocks repeats and self transitions and starts a cooldown of 99; the plain
        // branch restores both flags because the ultimate leaves them off.
        StartCooldownTimer(99);
        allowSelfTransition = false;
        allowRepeating = false;

        ultStarted = false;
        ultBlasted = false;
      } else {
        allowSelfTransition = true;
        allowRepeating = true;
        SetSkillLevel(1);
      }
    }

    public override void ExecuteSkill() {
      if (isUltimate) {
        if (!ultStarted) {
          ultStarted = true;
          // Two ticks 0.25 apart follow the inward ring. The first tick fires an offset outward
          // ring at level 3 from radius 0; the second fires an outward ring at radius 1.5, level
          // 2. Done finishes the skill.
          ultStopwatchID = ChaosStopwatch.Begin(0.25f, true, 0.25f, 2);
          CreateRippleCircle(2, 4f, false, false);

        } else {
          switch (ChaosStopwatch.CheckInterval(ultStopwatchID)) {
            case StopwatchState.Running:
              break;

            case StopwatchState.Ready:
              if (!ultBlasted) {
                ultBlasted = true;
                CreateRippleCircle(3, 0, true, true);
                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
                CameraController.ShakeCamera(0.2f);
              } else {
                CreateRippleCircle(2, 1.5f, false, true);
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animExecTime);
                CameraController.ShakeCamera(0.3f);
              }
              break;

            case StopwatchState.Done:
              base.ExecuteSkill();
              break;
          }
          CancelToDash(false);
        }

      } else {
        base.ExecuteSkill();
        spawnPosition = parent.attackOriginTrans.position;
        CreateRipples(spawnPosition + inputVector * flyRange, -inputVector, rippleCount);
        PlayAudio(spawnPosition);
      }
    }

    public override void OnExit() {
      base.OnExit();
      parent.ToggleEnemyFloorCollisions(true);
    }

    void CreateRippleCircle(int givenLevel, float givenRange, bool givenOffset, bool givenOut) {
      SetSkillLevel(givenLevel);
      spawnPosition = parent.attackOriginTrans.position;
      // Steps by 2 through 12 indices for 6 directions; givenOffset starts at 1 to use the other
      // six. givenOut aims ripples away from the centre, otherwise toward it.
      for (int i = givenOffset ? 1 : 0; i < 12; i += 2) {
        ultVector = Globals.GetRotatedCircleVector(12, i, inputVector);
        CreateRipples(spawnPosition + ultVector * givenRange, givenOut ? ultVector : -ultVector, 3);
      }
      PlayAudio(spawnPosition, true);
    }

    void CreateRipples(Vector2 givenPosition, Vector2 givenVector, int givenCount) { 
      PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(2, givenPosition);
      // One vortex marks the group, and each ripple is created with its index i.
      for (int i = 0; i < givenCount; i++)
        CreateAeroRipple(givenPosition, givenVector, i);
    }
  }
}
