/*
 * Drives an earth-spike melee combo whose spike object is placed at entry and released at the
 * execute point. OnEnter creates the spike through the base attack, ties it to the hand that
 * matches the forehand or backhand swing and records the facing. ExecuteAttack detaches the spike
 * in front of the attack origin and picks its animation, mirroring, damage boost and effects.
 * OnExit ends the spike. SetEmpowered swaps the combo length and final-hit thresholds between a
 * short heavy set and the normal set.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
  public class EarthSpikeBasic : MeleeAttackState {
    public static string staticID = "EarthSpikeBasic";
    
    /// <summary>
    /// These are the normal final-hit thresholds, restored when empowerment is removed.
    /// </summary>
    static float normFinalCancel = 0.75f,
                 normFinalRun    = 1.05f,
                 normFinalExit   = 1.15f;
    
    EarthSpike curEarthSpike;
    SortSpriteLayer spriteSorter;
    FacingDirection curFacingDir;

    #region State Functions
    public EarthSpikeBasic(FSM parentFSM, Player parentEntity)
      : base(staticID, parentFSM, parentEntity) {
      isBasic = true;
      isMeleeSkill = true;
      attackPrefab = EarthSpike.Prefab;
      setParent = false;
      destroyAttackObjectOnExit = false;
      
      maxComboCount = 2;
      animStartTime = 0.15f;
      animExecTime = 0.25f;
      
      baseCancelThreshold  = 0.7f;
      finalCancelThreshold = normFinalCancel;
      
      baseRunThreshold  = 0.85f;
      finalRunThreshold = normFinalRun;
      
      baseExitThreshold  = 1f;
      finalExitThreshold = normFinalExit;

      attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 32, 10, VarStatModType.OverrideWithMods);
      finalAttackMoveSpeedMod = attackMoveSpeedMod;
    }
    
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      if (IsEmpowered) {
        // Empowered gives one hit (two with repeatFinalHit); normal gives two (three with
        // repeatFinalHit). The constructor's value of 2 matches the normal case without repeat.
        maxComboCount = repeatFinalHit ? 2 : 1;
        finalCancelThreshold = 0.7f;
        finalRunThreshold    = 0.9f;
        finalExitThreshold   = 1f;
      }
      else {
        maxComboCount = repeatFinalHit ? 3 : 2;
        finalCancelThreshold = normFinalCancel;
        finalRunThreshold    = normFinalRun;
        finalExitThreshold   = normFinalExit;
      }
    }
    
    public override void OnEnter() {
      base.OnEnter();
      
      // Reset on every entry because ExecuteAttack clears it for horizontal swings.
      flipObjectForBackhand = true;
      // Calls the base version explicitly, so this class's override, which needs curEarthSpike,
      // does not run here.
      base.ExecuteAttack();
      
      curEarthSpike = currentAttackObject as EarthSpike;
      if (IsEmpowered) {
        curEarthSpike.isEmpowered = true;
      }
      spriteSorter = curEarthSpike.transform.GetComponentInChildren<SortSpriteLayer>();
      curFacingDir = ((Vector3)inputVector).GetPrimaryDirection();
      
      if (parent.forehandAnimPlayed) {
        curEarthSpike.followScript.followTransform = parent.rightHandTransform;
        // Forehand spikes sort with no offset when facing up and with -1.5 otherwise. Backhand
        // spikes keep the sorter's value until ExecuteAttack.
        spriteSorter.yValueOffset = curFacingDir == FacingDirection.Up ? 0f : -1.5f;
      }
      else {
        curEarthSpike.followScript.followTransform = parent.leftHandTransform;
      }
    }
    #endregion
    
    public override void ExecuteAttack() {
      curEarthSpike.anim.Play("Idle");
      
      if (IsEmpowered) {
        curEarthSpike.anim.Play("IdleLarge");
        // Empowered damage is floored after scaling, so 10 becomes 17.
        curEarthSpike.attack.atkInfo.damage =
          Mathf.FloorToInt(curEarthSpike.attack.atkInfo.damage * 1.75f);
        curEarthSpike.attack.atkInfo.hitStunDurationModifier = 1.5f;
        curEarthSpike.attack.atkInfo.knockbackMultiplier = 20;
      }
      
      curEarthSpike.followScript.enabled = false;
      curEarthSpike.transform.position = parent.attackOriginTrans.position + (Vector3)(inputVector*0.3f);
      
      // Only left and right facings get the swing animation, mirroring, camera shake and debris.
      // Up and down keep the idle animation played above.
      if (curFacingDir == FacingDirection.Right || curFacingDir == FacingDirection.Left) {
        flipObjectForBackhand = false;
        
        curEarthSpike.anim.PlayDirectional("Attack" + 
          (parent.forehandAnimPlayed ? "RightRH" : "RightLH") + 
          (IsEmpowered ? "Large" : string.Empty));
        
        // Facing right flips the x scale, for example from 1 to -1.
        if (curFacingDir == FacingDirection.Right) {
          Vector3 ls = curEarthSpike.transform.localScale;
          ls.x *= -1;
          curEarthSpike.transform.localScale = ls;
        }
        
        if (IsEmpowered) {
          CameraController.ShakeCamera(0.30f);
          PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
            RockDebrisType.Default, 4,
            parent.attackOriginTrans.position + (Vector3)inputVector*2,
            RockDebrisEmitter.MedCircleExplosionOverride);
        }
        else {
          CameraController.ShakeCamera(0.17f);
          PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(
            RockDebrisType.Default, 5, parent.attackOriginTrans.position, null, 
            localEulerAngles: ((Vector3)inputVector).GetRotationVector());
        }
      }
      
      if (curFacingDir != FacingDirection.Up) {
        spriteSorter.yValueOffset = -1.5f;
      }
      
      parent.movement.EndMovement();
    }
    
    public override void OnExit() {
      base.OnExit();
      
      if (curEarthSpike != null) {
        curEarthSpike.EndAttack();
      }
      
      parent.movement.EndMovement();
    }
  }
}
