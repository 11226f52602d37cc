/*
 * Runs a teleport strike. Once the wind-up passes odPauseValue (or at once when empowered), the
 * player turns invisible and dashes from startPosition to endPosition behind a circle attack. The
 * first hit on a non-Destructible entity stops the dash, locks the player marker at the start and
 * queues TSHVars entries whose stopwatches pace clone slashes spawned by SpawnNewTeleStrike. If
 * the dash ends with no hit, the state moves to SlideState. OnExit shows the player again, draws
 * lines from each clone back to the player and empties the queue.
 */
using System;

using Rewired;
using UnityEngine;

using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;

public partial class Player : Entity {

  public partial class TeleStrikeState : SkillState {
    public static string staticID = "TeleStrike";
    static int ultCloneCount = 5;
    static float atkRange = 9;
    static float hitInterval = 0.1f;


    public override void FixedUpdate() {
      if (targetHit)
        return;

      // The attack starts once, on the first frame the animation has played past odPauseValue;
      // empowered casts skip the wait.
      if (!atkStarted) {
        if (parent.anim.AnimPlayed(odPauseValue) || IsEmpowered) {
          atkStarted = true;
          atkStartPos = parent.attackOriginTrans.position;

          base.ExecuteSkill();
          currentAtk = this.ChaosInst<Attack>(Attack.CirclePrefab, atkStartPos, Globals.GetRotationQuaternion(inputVector));
          currentAtk.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

          // Removing before adding keeps OnTargetHit from being registered twice.
          currentAtk.entityCollisionEventHandlers -= OnTargetHit;
          currentAtk.entityCollisionEventHandlers += OnTargetHit;

          dashStopwatch.IsRunning = true;

          ToggleObjects(false);
          parent.dustEmitter.EmitCircle(80, 0.5f);
          PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, atkStartPos);
          SoundManager.PlayAudioWithDistance("TeleStrike", atkStartPos, null, 24, -1, 0.85f);
          SoundManager.PlayAudioWithDistance("BallLightningEnd", atkStartPos);
          CameraController.ShakeCamera(0.25f);
        }
        return;
      }

      // The body is interpolated along the dash, so at 40% of the stopwatch it sits 40% of the way
      // from startPosition to endPosition, and the attack circle follows it.
      if (dashStopwatch.IsRunning) {
        parent.rigidbody2D.MovePosition(Vector2.Lerp(startPosition, endPosition, dashStopwatch.TimePercentage));
        if (currentAtk != null)
          currentAtk.transform.position = parent.attackOriginTrans.position;

        return;
      }


      // Reached only when the dash finished without a hit: a line links the start to where the
      // player stopped, and the dash direction carries into SlideState.
      PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(atkStartPos, parent.attackOriginTrans.position);
      parent.movement.dashVector = inputVector;
      fsm.ChangeState(SlideState.staticID);
    }

    public override void OnExit() {
      base.OnExit();

      // Releases the lock set in OnTargetHit, passing the inverse of the marker state saved there.
      parent.playerMarker.ReleasePositionLock(!playerMarkerStatus);
      ToggleObjects(true);

      // atkStartPos is reused as the player's final position, and every clone's last nextPos gets
      // a line back to it.
      atkStartPos = parent.attackOriginTrans.position;
      foreach (TSHVars tsh in tshList)
        PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(tsh.nextPos, atkStartPos);

      PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(7, atkStartPos);
      tshList.Clear();

      parent.playerSummonsList.RemoveNullValues();
      CleanUpAtkObj();
    }

    public void OnTargetHit(Entity givenEnt) {
      // Only the first valid hit counts; Destructible objects do not stop the dash.
      if (targetHit || givenEnt == null)
        return;

      if (givenEnt is Destructible)
        return;

      targetHit = true;
      CleanUpAtkObj();

      // The dash stops where the player stands at contact, and every queued clone starts from this
      // point.
      endPosition = parent.transform.position;
      PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(atkStartPos, givenEnt.hurtBoxTransform.position);
      tshList.Clear();

      playerMarkerStatus = parent.playerMarker.isActive;
      parent.playerMarker.SetLockPosition(startPosition, true);


      // The ultimate queues 5 entries of hitCount - 1 hits with start values drawn between 0 and
      // hitInterval, so the clones are staggered. Otherwise one entry gets hitCount hits and a
      // start value of exactly hitInterval.
      if (isUltimate) {
        SetSkillLevel(2);
        for (int i = 0; i < ultCloneCount; i++)
          tshList.Add(new TSHVars(endPosition, hitInterval, hitCount - 1, 0));
      } else {
        SetSkillLevel(1);
        tshList.Add(new TSHVars(endPosition, hitInterval, hitCount, hitInterval));
      }
    }

    /// <summary>
    /// Picks a random target in range; the int Random.Range excludes its upper bound, so the index
    /// is valid. Returns Vector3.zero if there is no target or it has no Entity or hurt box.
    /// </summary>
    Vector3 GetTargetPosition(Vector3 givenPosition, float givenRange) {
      targetsInArea = GetAllTargetsInRange(GameController.enemies, givenPosition, givenRange,
                                           false, parent.playerSummonsList, parent.gameObject, true,
                                           ChaosCollisions.layerUpperWall);

      if (targetsInArea.Count > 0) {
        targetObj = targetsInArea[UnityEngine.Random.Range(0, targetsInArea.Count)];
        targetEntity = targetObj.GetComponent<Entity>();
        if (targetEntity != null && targetEntity.hurtBoxTransform != null)
          return targetEntity.hurtBoxTransform.position;
      }
      return Vector3.zero;
    }

    public void SpawnNewTeleStrike(TSHVars givenVar, Vector3 givenPosition) {
      // A zero nextPos marks an entry that has not spawned yet, so the first spawn keeps lastPos
      // at the hit point.
      if (givenVar.nextPos != Vector2.zero)
        givenVar.lastPos = givenVar.nextPos;

      givenVar.atkObj = Instantiate(tsPrefab, parent.hurtBoxTransform.position, Quaternion.identity, parent.playerObjTrans);
      parent.playerSummonsList.Add(givenVar.atkObj);

      givenVar.atkAnim = givenVar.atkObj.GetComponent<Animator>();
      givenVar.atkObj.transform.Find("Sprite").GetComponent<SpriteRenderer>().material.SetFloat("_PaletteIndex", parent.outfitColorIndex);
      givenVar.atkObj.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

      givenVar.nextPos = givenPosition;
      givenVar.atkObj.transform.position = givenPosition;
      // Each slash puts the line's end past the target. For example, SlashUp moves nextPos 1 down
      // and the object 0.25 down; horizontal slashes use 1.5.
      switch (givenVar.animIndex) {
        case 0:
          givenVar.atkAnim.Play("SlashUp");
          givenVar.nextPos += new Vector2(0, -1);
          givenVar.atkObj.transform.position += new Vector3(0, -0.25f, 0);
          break;
        case 1:
          givenVar.atkAnim.Play("SlashDown");
          givenVar.nextPos += new Vector2(0, 1);
          givenVar.atkObj.transform.position += new Vector3(0, 0.25f, 0);
          break;
        case 2:
          givenVar.atkAnim.Play("SlashRight");
          givenVar.nextPos += new Vector2(-1.5f, 0);
          givenVar.atkObj.transform.position += new Vector3(-0.25f, 0, 0);
          break;
        case 3:
          givenVar.atkAnim.Play("SlashLeft");
          givenVar.nextPos += new Vector2(1.5f, 0);
          givenVar.atkObj.transform.position += new Vector3(0.25f, 0, 0);
          break;
      }

      // Adding 1 to 3 modulo 4 always picks a different slash; for example, 2 plus 3 gives 1.
      givenVar.animIndex = (givenVar.animIndex + UnityEngine.Random.Range(1, 4)) % 4;

      PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(givenVar.lastPos, givenVar.nextPos);
      SoundManager.PlayAudioWithDistance("BallLightningLoop", givenVar.lastPos);
    }

    /// <summary>
    /// false hides the sprites and disables the hurt box and floor contact and applies
    /// airborneStatMod; true reverses this. The trail returns only if overdrive is ready.
    /// </summary>
    void ToggleObjects(bool status) {
      parent.spriteRenderer.gameObject.SetActive(status); 
      parent.shadowSprite.gameObject.SetActive(status);
      parent.spriteTrail.Toggle(status && parent.overdriveReady);
      parent.hurtBoxObj.SetActive(status);
      parent.floorContact.SetActive(status);

      parent.TogglePreventFallCollider(status);
      parent.airborneStat.Modify(airborneStatMod, !status);
    }

    /// <summary>
    /// Nulling the field makes the call from OnExit a no-op after OnTargetHit has already run it.
    /// </summary>
    void CleanUpAtkObj() {
      if (currentAtk != null) {
        currentAtk.entityCollisionEventHandlers -= OnTargetHit;
        Destroy(currentAtk.gameObject);
        currentAtk = null;
      }
    }


    public class TSHVars {
      public GameObject atkObj;
      public Animator atkAnim;
      public Vector2 lastPos, nextPos;
      public int animIndex, stopwatchID;

      public TSHVars(Vector2 givenPos, float givenDelay, int givenCount, float givenTime) {
        lastPos = givenPos;
        nextPos = Vector3.zero;

        animIndex = UnityEngine.Random.Range(0, 4);
        stopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(givenTime, givenDelay), true, givenDelay, givenCount);
      }
    }
  }
}
