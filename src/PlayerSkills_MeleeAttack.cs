/*
 * Runs one hit of a player melee combo as a state of the player's FSM. OnEnter resets or keeps
 * comboCounter, sets the repeat lock, a move speed modifier and the cancel threshold, then reads
 * aim and movement, faces the aim and plays a forehand or backhand animation. Update waits until
 * the animation passes animExecTime, then ExecuteAttack spawns, orients and scales the attack
 * object for this hit's place in the combo and picks the run and exit thresholds. Later frames
 * hand off to skill, run or idle. OnExit removes the modifier, advances comboCounter and destroys
 * or detaches the attack object, so comboCounter carries across self-transitions.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public partial class Player
{
  #region Melee Attack State

  public class MeleeAttackState : SkillState
  {
    // ░▒▓ | Value Declaration | ▓▒░ \\
    protected bool skipAttackEvent;
    public GameObject attackPrefab;
    public MeleeAttackObject currentAttackObject;
    /// <summary>
    /// When true, ExecuteAttack spawns and configures no attack object but still runs combo
    /// counting, self-transition and the execute event.
    /// </summary>
    protected bool skipAtkObjSpawn;

    /// <summary>
    /// setParent spawns the attack object under attackOriginTrans instead of the player's parent,
    /// and also drives the x mirroring of rotationVector and the re-parenting in OnExit.
    /// updateSkillLevel makes OnEnter call SetSkillLevel with comboCounter.
    /// </summary>
    public bool setParent, destroyAttackObjectOnExit, updateSkillLevel, attackExecuted;

    /// <summary>
    /// calcComboCounter counts hits left after the current one: maxComboCount - attackCount, minus
    /// one more with repeatFinalHit, floored at 0. With max 3, hit 1 gives 2 and hit 3 gives 0.
    /// Zero marks the final hit and 1 the penultimate.
    /// </summary>
    public int maxComboCount, calcComboCounter;
    public bool repeatFinalHit;

    /// <summary>
    /// Cancel thresholds switch to final when calcComboCounter is 0. Run and exit thresholds switch
    /// once attackCount reaches maxComboCount. With repeatFinalHit the two switches fall on
    /// different hits.
    /// </summary>
    public float baseCancelThreshold, finalCancelThreshold;
    public float baseRunThreshold, finalRunThreshold;
    public float baseExitThreshold, finalExitThreshold;

    /// <summary>
    /// scaleValue is chosen per hit from these three and multiplied onto calcScaleVector for the
    /// attack object's localScale.
    /// </summary>
    public float finalAttackScale, penultimateAttackScale, baseAttackScale, scaleValue;
    public Vector3 scaleVector, calcScaleVector;
    /// <summary>
    /// alwaysStartForehand plays forehand on odd hits. alwaysStartBackhand plays forehand on even
    /// hits, so hit 1 is backhand. With neither, the player's current playForehandAnim is kept.
    /// </summary>
    public bool flipObjectForBackhand, alwaysStartForehand, alwaysStartBackhand;

    /// <summary>
    /// Both modifiers share the atkMoveModStr key, which OnExit uses to remove whichever one was
    /// added. The final one is used when calcComboCounter is 0.
    /// </summary>
    public NumVarStatMod attackMoveSpeedMod, finalAttackMoveSpeedMod;
    /// <summary>
    /// With allowDirectionChange false, hits after the first keep the previous vectors.
    /// continueMovement then keeps moving if the last check applied movement. forceMovement makes
    /// MovementCheck move along inputVector even without input.
    /// </summary>
    public bool allowDirectionChange, continueMovement, forceMovement;

    public Vector2 rotationVector, movementVector;
    public bool movementApplied;

    /// <summary>
    /// Both arrays are indexed by calcComboCounter, so index 0 belongs to the final hit. Arrays too
    /// short for an index are skipped for that hit.
    /// </summary>
    public string[] sfxNames, animNames;
    /// <summary>
    /// On the last hit of the combo, its value decides whether the state may re-enter itself.
    /// </summary>
    public BoolVarStat fullAutoStat;

    private Vector2 checkAimVec;
    private bool checkAimUpdated;

    /// <summary>
    /// One-based position in the combo, kept within 1..maxComboCount by OnExit.
    /// </summary>
    public int comboCounter = 1;
    public string atkMoveModStr = "MeleeAttackMoveSpeed";
    /// <summary>
    /// With mouse aim, a cursor nearer than this makes MovementCheck return false, so the hit does
    /// not lunge.
    /// </summary>
    public float minDistForMove = 2.25f;
    public Vector3 spawnOffset = Vector3.zero;
    /// <summary>
    /// OnEnter passes its negation to HandleRepeatLock.
    /// </summary>
    public BoolVarStat autoHoldStat = new BoolVarStat(false);

    // ░▒▓ | Constructors | ▓▒░ \\
    public MeleeAttackState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
    {
      allowSelfTransition = true;
      setParent = true;
      destroyAttackObjectOnExit = true;
      updateSkillLevel = true;

      maxComboCount = 3;
      repeatFinalHit = false;

      // Every threshold starts at 1, and the base and final copies below start equal, so a hit
      // differs only where a subclass changes them.
      animStartTime = 0;
      animExecTime = 0;
      cancelThreshold = 1;
      runThreshold = 1;
      exitThreshold = 1;

      baseCancelThreshold = cancelThreshold;
      finalCancelThreshold = cancelThreshold;
      baseRunThreshold = runThreshold;
      finalRunThreshold = runThreshold;
      baseExitThreshold = exitThreshold;
      finalExitThreshold = exitThreshold;

      baseAttackScale = 1;
      penultimateAttackScale = 1;
      finalAttackScale = 1;
      scaleValue = 1;
      scaleVector = Vector3.one;
      calcScaleVector = scaleVector;

      flipObjectForBackhand = true;
      alwaysStartForehand = false;
      alwaysStartBackhand = false;

      attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 4, 10, VarStatModType.OverrideWithMods, false);
      finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 8, 10, VarStatModType.OverrideWithMods, false);

      allowDirectionChange = true;
      continueMovement = true;
      forceMovement = false;

      fullAutoStat = new BoolVarStat(false);
    }

    // ░▒▓ | Properties | ▓▒░ \\
    public int HitsRemaining
    {
      // Uses the same formula as calcComboCounter, applied to the current comboCounter. With max 3
      // and comboCounter 1 it returns 2, or 1 with repeatFinalHit.
      get { return Mathf.Max(0, maxComboCount - comboCounter - (repeatFinalHit ? 1 : 0)); }
    }

    // ░▒▓ | Combo Methods | ▓▒░ \\
    public virtual void PlayAnimation(int attackCount)
    {
      // Starts from the unflipped vector each hit, so a backhand flip from the previous hit does
      // not carry over.
      calcScaleVector = scaleVector;

      parent.playForehandAnim = alwaysStartForehand ? attackCount % 2 == 1 : (alwaysStartBackhand ? attackCount % 2 == 0 : parent.playForehandAnim);
      parent.anim.PlayDirectional(parent.NextHandAnimStr, normalizedTime: animStartTime);

      // Mirrors the object's x scale when the hit did not play forehand, so the swing visual
      // follows the backhand.
      if (!parent.forehandAnimPlayed && flipObjectForBackhand)
      {
        calcScaleVector.x *= -1;
      }
    }

    public virtual void HandleComboCount(int attackCount)
    {
      allowSelfTransition = true;
      // Hits other than the final and penultimate keep baseAttackScale.
      scaleValue = baseAttackScale;

      calcComboCounter = maxComboCount - attackCount;

      if (repeatFinalHit)
      {
        calcComboCounter = Mathf.Max(0, calcComboCounter - 1);
      }

      switch (calcComboCounter)
      {
        case 0:
          scaleValue = finalAttackScale;
          break;

        case 1:
          scaleValue = penultimateAttackScale;
          break;
      }

      if (sfxNames != null && sfxNames.Length > calcComboCounter)
      {
        // Sound entries are picked by hits remaining, so sfxNames[0] plays on the final hit.
        SoundManager.PlayAudioWithDistance(sfxNames[calcComboCounter], (Vector2)parent.transform.position, null, 24, -1, SoundManager.StandardPitchRange, false);
      }

      if (animNames != null && animNames.Length > calcComboCounter)
      {
        // currentAttackObject must already exist here, which is why ExecuteAttack spawns it before
        // calling this.
        currentAttackObject.anim.Play(animNames[calcComboCounter], -1, 0);
      }
    }

    /// <summary>
    /// A hit with follow-ups always allows self-transition and uses the base thresholds. The last
    /// hit allows it only under full auto and uses the final thresholds. repeatFinalHit is not
    /// considered here.
    /// </summary>
    public virtual void HandleSelfTransition(int attackCount)
    {
      if (maxComboCount > attackCount)
      {
        allowSelfTransition = true;
        runThreshold = baseRunThreshold;
        exitThreshold = baseExitThreshold;
      }
      else
      {
        allowSelfTransition = fullAutoStat.CurrentValue;
        runThreshold = finalRunThreshold;
        exitThreshold = finalExitThreshold;
      }
    }

    /// <summary>
    /// Called in OnEnter before the attack executes, so the slowdown covers the wind-up. A modifier
    /// is added on each entry and removed by name in OnExit.
    /// </summary>
    public virtual void SetMoveSpeedAndCancelThreshold(int attackCount)
    {
      calcComboCounter = maxComboCount - attackCount;

      if (repeatFinalHit)
      {
        calcComboCounter = Mathf.Max(0, calcComboCounter - 1);
      }

      switch (calcComboCounter)
      {
        case 0:
          cancelThreshold = finalCancelThreshold;
          parent.movement.moveSpeedStat.AddMod(finalAttackMoveSpeedMod);
          break;

        default:
          cancelThreshold = baseCancelThreshold;
          parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);
          break;
      }
    }

    // ░▒▓ | Movement Methods | ▓▒░ \\
    public virtual bool MovementCheck()
    {
      // With a controller whose aim is locked, aim and movement come from separate sticks.
      // movementApplied holds if the player is moving or this entry follows a different state.
      if (ChaosInputDevice.lockControllerAim && !parent.inputDevice.IsMouseAim)
      {
        inputVector = parent.inputDevice.GetAimVector();
        movementVector = parent.inputDevice.GetMoveVector();
        movementApplied = movementVector != Vector2.zero || fsm.previousStateName != name;
      }
      else
      {
        // Otherwise the aim vector also serves as the move vector. inputVector is only replaced by
        // a non-zero aim or on a fresh entry, so a released stick keeps the last direction within
        // a combo.
        checkAimVec = parent.inputDevice.GetAimVector();
        checkAimUpdated = checkAimVec != Vector2.zero;

        if (checkAimUpdated || fsm.previousStateName != name)
        {
          inputVector = checkAimVec;
        }

        movementVector = checkAimVec;
        movementApplied = checkAimUpdated;
      }

      // On a fresh entry without movement, the attack points where the player already faces.
      if (!movementApplied && fsm.previousStateName != name)
      {
        inputVector = Entity.GetFacingDirectionVector(parent.facingDirection);
      }

      // forceMovement skips the mouse distance check below.
      if (forceMovement)
      {
        movementApplied = true;
        movementVector = inputVector;
      }
      else if (parent.inputDevice.IsMouseAim && parent.inputDevice.GetMouseDist < minDistForMove)
      {
        return false;
      }

      return movementApplied;
    }

    /// <summary>
    /// Returns early for hits after the first when direction changes are locked, so inputVector and
    /// moveVector stay as the previous hit left them.
    /// </summary>
    public virtual void GetAttackAndMoveVectors(int attackCount)
    {
      if (!allowDirectionChange && attackCount > 1)
      {
        if (continueMovement && movementApplied)
        {
          parent.movement.MoveToMoveVector(0, false);
        }

        return;
      }

      if (MovementCheck())
      {
        parent.movement.moveVector = movementVector;
        parent.movement.MoveToMoveVector(0, false);
      }
    }

    // ░▒▓ | Attack Methods | ▓▒░ \\
    public virtual void ExecuteAttack()
    {
      if (!skipAtkObjSpawn)
      {
        // Spawns at attackOriginTrans plus spawnOffset. The parent choice follows setParent.
        currentAttackObject = Globals.ChaosInst<MeleeAttackObject>(attackPrefab, setParent ? parent.attackOriginTrans : parent.transform.parent, parent.attackOriginTrans.position + spawnOffset);
      }

      // Runs after spawning because HandleComboCount plays animNames on the new object.
      HandleComboCount(comboCounter);
      HandleSelfTransition(comboCounter);

      if (!skipAtkObjSpawn)
      {
        currentAttackObject.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
        currentAttackObject.attack.knockbackOverwriteVector = inputVector;
        currentAttackObject.attackVec = inputVector;
      }

      rotationVector = inputVector;

      // When parented under a player facing left, x is mirrored before converting to local angles.
      if (!parent.isFacingRight && setParent)
      {
        rotationVector.x *= -1;
      }

      if (!skipAtkObjSpawn)
      {
        currentAttackObject.transform.localEulerAngles = Globals.GetRotationVector(rotationVector);
        // Applies the per-hit scale and any backhand flip chosen in PlayAnimation and
        // HandleComboCount.
        currentAttackObject.transform.localScale = calcScaleVector * scaleValue;
      }

      AnnounceSkillExecuteEvent();
    }

    public override void AnnounceSkillExecuteEvent()
    {
      if (!skipAttackEvent)
      {
        base.AnnounceSkillExecuteEvent();
      }
    }

    public virtual void HandleRepeatLock(bool status, int attackCount)
    {
      SetRepeatLock(status);
    }

    // ░▒▓ | Core Methods | ▓▒░ \\
    public override void OnEnter()
    {
      BaseOnEnter();
      // Stops movement from the previous state before this hit's vectors are read.
      parent.movement.EndMovement();

      // Any entry from another state starts a new combo. Self-transitions keep the counter that
      // OnExit advanced.
      if (fsm.previousStateName != fsm.currentStateName)
      {
        comboCounter = 1;
      }

      if (updateSkillLevel)
      {
        SetSkillLevel(comboCounter);
      }

      // Order matters: lock and speed are set first, then vectors, which give inputVector for
      // FaceTarget and for PlayAnimation's directional choice.
      HandleRepeatLock(!autoHoldStat.CurrentValue, comboCounter);
      SetMoveSpeedAndCancelThreshold(comboCounter);
      GetAttackAndMoveVectors(comboCounter);

      // The target is the player position offset by inputVector.
      parent.FaceTarget((Vector2)parent.transform.position + inputVector, 4, false);
      PlayAnimation(comboCounter);

      attackExecuted = false;
      skipAttackEvent = false;
    }

    public override void Update()
    {
      // The repeat lock is updated every frame, including after the hit.
      UpdateRepeatLock(string.Empty);

      if (!attackExecuted)
      {
        // ExecuteAttack runs once per entry, when the animation passes animExecTime. Exit checks
        // start on the following frame.
        if (parent.anim.AnimPlayed(animExecTime))
        {
          attackExecuted = true;
          ExecuteAttack();
        }

        return;
      }

      ExitToSkillOrRunOrIdle();
    }

    public override void OnExit()
    {
      base.OnExit();

      UpdateRepeatLock(string.Empty);
      parent.movement.moveSpeedStat.RemoveMod(atkMoveModStr);

      // Advances for a possible self-transition and wraps after the last hit: with max 3, the
      // counter runs 1, 2, 3, 1.
      comboCounter++;

      if (comboCounter > maxComboCount)
      {
        comboCounter = 1;
      }

      if (currentAttackObject != null)
      {
        if (destroyAttackObjectOnExit)
        {
          Object.Destroy(currentAttackObject.gameObject);
        }
        else if (setParent)
        {
          currentAttackObject.transform.SetParent(parent.transform.parent);
          currentAttackObject.transform.localEulerAngles = Globals.GetRotationVector(inputVector);

          if (!parent.isFacingRight)
          {
            calcScaleVector.x *= -1;
          }

          currentAttackObject.transform.localScale = scaleValue * calcScaleVector;
        }
      }
    }
  }
  #endregion
}
