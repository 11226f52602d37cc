/*
 * Defines player skill states. NegMeleeState adds a hold-to-charge phase to the melee combo:
 * unless useBaseMAS is set, OnEnter starts a charge stopwatch and cast bar, and Update waits for
 * the hold button's release before executing the hit. NegDashState, after dashing, holds a slam
 * animation while charging on a stopwatch, replays charge effects until release, then plays the
 * execute part. MultiShotState fires fans of arrows, as several alternating waves when ultimate,
 * and cancels them if the next state is hurt or dead. The three remaining dashes each spawn a
 * shock line, shadow or bomb on an entry with cooldown ready.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public partial class Player
{
  #region Melee Skills

  public partial class NegMeleeState : MeleeAttackState
  {
    // ░▒▓ | Value Declaration | ▓▒░ \\
    public static ChargeEventHandler chargeEventHandlers;

    /// <summary>
    /// Set by OnEnter only on charging hits, and read through ChargePercentage.
    /// </summary>
    public int chargeStopwatchID;
    public bool isCharged;
    /// <summary>
    /// Recomputed by NegPreCheck on each entry. When true, the state behaves as a plain melee hit
    /// with no charge.
    /// </summary>
    public bool useBaseMAS = false;

    public bool useCastBar = true;

    /// <summary>
    /// Length given to the charge stopwatch on each charging entry.
    /// </summary>
    public SyncedNumVarStat chargeTimeStat = new SyncedNumVarStat(0.3f);

    public bool allowCharge = true;
    public float chargeAtkMoveSpeed = 1;

    // ░▒▓ | Constructors | ▓▒░ \\
    public NegMeleeState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) {}
    // ░▒▓ | Core Methods | ▓▒░ \\
    public float ChargePercentage
    {
      // Progress of the charge stopwatch, meaningful only after OnEnter started a charge.
      get { return ChaosStopwatch.GetTimePercentage(chargeStopwatchID); }
    }

    /// <summary>
    /// Runs before base.OnEnter so the combo reset has already happened when useBaseMAS is
    /// computed, and both OnEnter and Update know which path to take.
    /// </summary>
    public void NegPreCheck()
    {
      if (fsm.previousStateName != fsm.currentStateName)
      {
        comboCounter = 1;
      }

      // With allowCharge and autoHold, non-final hits skip charging. With max 3 and no
      // repeatFinalHit, hits 1 and 2 are plain and hit 3 charges. With repeatFinalHit, only hit 1
      // is plain. With allowCharge false, no hit charges.
      useBaseMAS = !allowCharge || (autoHoldStat.CurrentValue && ((!repeatFinalHit && comboCounter < maxComboCount) || (repeatFinalHit && comboCounter < maxComboCount - 1)));

      holdReleased = false;
      attackExecuted = false;
      isCharged = false;
    }

    public override void OnEnter()
    {
      NegPreCheck();

      base.OnEnter();

      if (useBaseMAS) { return; }

      chargeStopwatchID = ChaosStopwatch.Begin(chargeTimeStat.CurrentValue);
      
      if (useCastBar)
      {
        parent.hud.castBar.StartCast(chargeStopwatchID, true);
      }
    }

    /// <summary>
    /// While charging, it stores the direction in moveVector but returns false, so the base
    /// GetAttackAndMoveVectors never calls MoveToMoveVector and the player stands still.
    /// </summary>
    public override bool MovementCheck()
    {
      if (useBaseMAS) { return base.MovementCheck(); }

      else
      {
        movementVector = base.MovementCheck() ? inputVector : Vector2.zero;
        parent.movement.moveVector = movementVector;

        return false;
      }
    }

    public override void Update()
    {
      if (useBaseMAS) { base.Update(); return; }

      // Every frame until release, the inherited HandleHoldButton updates holdReleased. On
      // release, the cast bar ends and the same frame goes on to the attack checks.
      if (!holdReleased)
      {
        HandleHoldButton();

        if (holdReleased)
        {
          parent.hud.castBar.EndCast();
        }

        else
        {
          return;
        }
      }

      // If attack has not been executed, yet.
      if (!attackExecuted)
      {
        // This path replaces base.Update, so UpdateRepeatLock is not called. The repeat lock is
        // instead cleared right after the hit.
        if (parent.anim.AnimPlayed(animExecTime))
        {
          attackExecuted = true;

          ExecuteAttack();
          SetRepeatLock(false);
        }
      }
      else
      {
        ExitToSkillOrRunOrIdle();
      }
    }
  }

  public class NegDashState : BaseDashState
  {
    public int chargeStopwatchID;
    public bool chargeStarted, isCharged;
    public int postStopwatchID;

    public bool useCastBar = true;
    /// <summary>
    /// Copied into holdReleased when the charge completes, so true would release the hold
    /// automatically.
    /// </summary>
    private bool autoReleaseHold;
    /// <summary>
    /// Serves both as the charge duration and as the interval between repeated charge effects
    /// afterwards.
    /// </summary>
    public float chargeTime = 0.25f;
    bool dashExecuted;

    public NegDashState(string skillID, FSM fsm, Player player) : base(skillID, fsm, player)
    {
      isHoldSkill = true;
      startCooldownOnEnter = false;
      playSFX = false;
      showEffects = false;

      SetAnimTimes(0, 0, 0.3f, 0.55f, odPauseValue);
    }
    
    public override string OnHoldAnimStr
    {
      get { return parent.GSlamAnimStr; }
    }

    /// <summary>
    /// Clears the charge flags on each entry so a new dash starts uncharged.
    /// </summary>
    public override void OnEnter()
    {
      base.OnEnter();

      holdReleased = false;
      chargeStarted = false;
      isCharged = false;
      dashExecuted = false;
    }

    /// <summary>
    /// While the cooldown is ready and the button is held, base.Update is skipped, which freezes
    /// the dash flow in the hold. Once released, the base flow resumes in the same frame.
    /// </summary>
    public override void Update()
    {
      if (cooldownReady && !holdReleased)
      {
        HandleHoldButton();

        if (!holdReleased) { return; }
      }

      base.Update();
    }

    public override void HandleHoldButton()
    {
      if (!holdReleased)
      {
        // Release is read from the button named "Skill" plus the slot, and is latched once true.
        holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);
      }

      // Charging waits until the dash movement has finished, though release is still tracked.
      if (!finishedDashing) { return; }

      if (!chargeStarted)
      {
        chargeStarted = true;
        chargeStopwatchID = ChaosStopwatch.Begin(chargeTime);

        if (useCastBar)
        {
          parent.hud.castBar.StartCast(chargeStopwatchID, true);
        }

        PlayChargeEffects();
      }

      inputVector = GetInputVector(true, (ChaosInputDevice.lockControllerAim) ? true : false, true);
      // Replays the hold animation at animHoldTime every frame, pinning it to that frame while the
      // button is held.
      parent.anim.PlayDirectional(OnHoldAnimStr, normalizedTime: animHoldTime);
      
      if (!isCharged)
      {
        // On completion, the effects play again and a second stopwatch starts. Afterwards,
        // HandlePostStopwatch replays the effects every chargeTime seconds while held.
        isCharged = ChaosStopwatch.Check(chargeStopwatchID);

        if (isCharged)
        {
          PlayChargeEffects();
          postStopwatchID = ChaosStopwatch.Begin(chargeTime);
          holdReleased = autoReleaseHold;
        }
      }
      else
      {
        HandlePostStopwatch();
      }
    }

    /// <summary>
    /// After a charge, the first call plays the execute part and later calls exit. Uncharged dashes
    /// keep the base exit.
    /// </summary>
    public override void ExitTransition()
    {
      if (chargeStarted)
      {
        if (!dashExecuted)
        {
          ExecuteDash();
        }
        else
        {
          ExitToSkillOrRunOrIdle();
        }
      }
      else
      {
        base.ExitTransition();
      }
    }

    public override void OnExit()
    {
      base.OnExit();

      if (chargeStarted && useCastBar)
      {
        parent.hud.castBar.EndCast();
      }
    }

    public virtual void PlayChargeEffects() { }

    /// <summary>
    /// Restarts its own stopwatch each time it fires, giving a repeating pulse of effects.
    /// </summary>
    public virtual void HandlePostStopwatch()
    {
      if (ChaosStopwatch.Check(postStopwatchID))
      {
        postStopwatchID = ChaosStopwatch.Begin(chargeTime);
        PlayChargeEffects();
      }
    }

    public virtual void ExecuteDash()
    {
      dashExecuted = true;
      parent.hud.castBar.EndCast();
      parent.anim.PlayDirectional(OnHoldAnimStr, normalizedTime: animExecTime);
    }
  }
  #endregion

  #region Ranged Skills

  public class MultiShotState : ProjectileAttackState
  {
    /// <summary>
    /// calcCount is the number of arrows per wave, and halfCount is its truncated half, used to
    /// center the fan on inputVector.
    /// </summary>
    private int calcSpread, calcCount, halfCount;
    private MultiShotArrow currentMS;
    private int ultStopwatchID;
    private bool ultFlip;
    private List<Projectile> arrowList = new List<Projectile>();

    // ░▒▓ | Static ID | ▓▒░ \\
    public static string staticID = "MultiShot";

    // ░▒▓ | Constructors | ▓▒░ \\
    public MultiShotState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      hasSignatureVariant = true;
      SetAnimTimes(0, 0.2f, 0, 0.55f, odPauseValue);
    }

    // ░▒▓ | Core Methods | ▓▒░ \\
    public override string OnEnterAnimStr
    {
      get { return parent.PBAoEAnimStr; }
    }

    public override void OnEnter()
    {
      arrowList.Clear();
      base.OnEnter();
      // With 7 arrows, halfCount is 3 and calcSpread is 29. Empowered, 9 arrows give 4 and 37.
      calcCount = !IsEmpowered ? 7 : 9;
      halfCount = (int)(calcCount * 0.5f);
      calcSpread = calcCount * 4 + 1;

      if (isUltimate)
      {
        // Starts an interval stopwatch that ExecuteSkill polls and resets the wave alternation.
        ultStopwatchID = ChaosStopwatch.Begin(0, true, 0.125f, 3);
        ultFlip = false;
      }
    }

    public override void ExecuteSkill()
    {
      if (isUltimate)
      {
        // Running waits, Ready fires one wave and returns, and Done finishes through the base
        // skill.
        switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
        {
          case StopwatchState.Running:
            return;

          case StopwatchState.Ready:

            // Alternate waves are offset by half the spread and fired along a reversed direction.
            // After a 7-arrow first wave with offset -3, the values become count 6, half 3 and
            // spread 43, since 43.5 truncates to 43 and 43 is odd; the next offset is ceil(21.5) -
            // 3 = 19.
            CreateMultiShotWave(parent.attackOriginTrans.position, (ultFlip ? Mathf.CeilToInt(calcSpread * 0.5f) : 0) - halfCount);
            ultFlip = !ultFlip;
            inputVector = -inputVector;

            calcCount--;
            halfCount = (int)(calcCount * 0.5f);
            calcSpread = (int)(calcSpread * 1.5f);
            // Keeps the spread odd after scaling.
            if (calcSpread % 2 == 0) { calcSpread++; }

            return;

          case StopwatchState.Done:
            base.ExecuteSkill();
            break;
        }
      }
      else
      {
        base.ExecuteSkill();
        // Offsets the indices by -halfCount, so 7 arrows use indices -3 to 3 around inputVector.
        CreateMultiShotWave(parent.attackOriginTrans.position, -halfCount);
      }
    }

    public override void OnExit()
    {
      base.OnExit();

      // Arrows keep flying on normal exits and are cancelled only when the next state's name
      // contains Hurt or Dead. Null entries are skipped.
      if (parent.fsm.nextState.name.Contains("Hurt") || parent.fsm.nextState.name.Contains("Dead"))
      {
        for (int i = arrowList.Count - 1; i >= 0; i--)
        {
          if (arrowList[i] != null)
          {
            (arrowList[i] as MultiShotArrow).CancelProjectile();
          }
        }
      }
      
      arrowList.Clear();
    }

    // ░▒▓ | Create Multi-Shot Methods | ▓▒░ \\
    private void CreateMultiShotWave(Vector2 givenPosition, int givenOffset = 0)
    {
      for (int i = 0; i < calcCount; i++)
      {
        // Each arrow's direction is taken from calcSpread, its shifted index and inputVector.
        CreateMultiShotArrow(givenPosition, Globals.GetRotatedCircleVector(calcSpread, i + givenOffset, inputVector));
      }

      // The camera shake and the sound play once per wave, not per arrow.
      CameraController.ShakeCamera(0.25f);
      SoundManager.PlayAudioWithDistance("WindArrowEnd", givenPosition);
    }

    private void CreateMultiShotArrow(Vector2 givenPosition, Vector2 givenVector)
    {
      // Each arrow spawns half a unit out along its own direction.
      currentMS = CreateProjectile(MultiShotArrow.Prefab, givenPosition + givenVector * 0.5f, Globals.GetRotationQuaternion(givenVector), null, true) as MultiShotArrow;
      currentMS.spawnTrail = true;
      arrowList.Add(currentMS);
      FireProjectile(currentMS, givenVector);
    }
  }
  #endregion

  #region Player WorldTour 10
  public class LightningDashState : BaseDashState
  {
    public static string staticID = "LightningDash";
    
    public LightningDashState(FSM fsm, Player parentPlayer) : base (staticID, fsm, parentPlayer)
    {
      InitChargeSkillSettings(1, 0, skillData, this);
    }

    #region OnEnter
    public override void OnEnter()
    {
      base.OnEnter();
      // Nothing spawns on an entry without cooldown ready. Empowered, a second, faster and wider
      // line spawns as well.
      if (!cooldownReady) { return; }

      ApplyStopElement();
      SpawnShockLine(false);
      if( IsEmpowered ){
        SpawnShockLine(true);
      }
    }
    #endregion

    #region OnExit
    /// <summary>
    /// The early return mirrors OnEnter, and the held line's lerp is stopped before the reference
    /// is dropped.
    /// </summary>
    public override void OnExit()
    {
      base.OnExit();
      
       if (!cooldownReady) { return; }
      
      if(currentSL != null)
        currentSL.StopLerp();
      currentSL = null;

    }
    #endregion

    ShockLine currentSL;

    /// <summary>
    /// Both variants fly for one unit of flyTime and expand over odPauseValue. Only speed and end
    /// width differ: 64 and 3 empowered, 32 and 2.5 otherwise.
    /// </summary>
    void SpawnShockLine(bool givenEmp = false){
      currentSL = Projectile.CreateProjectile(parent, ShockLine.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector)) as ShockLine;
      currentSL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
      currentSL.moveVector = inputVector;
      currentSL.flyTime = 1;
      currentSL.expandTime = odPauseValue;
      currentSL.startWidth = 0.5f;
      
      if(givenEmp){
        currentSL.moveSpeed = 64;
        currentSL.endWidth = 3;
      }
      else{
        currentSL.moveSpeed = 32;
        currentSL.endWidth = 2.5f;
      }
    }
  }

  public class LightningShadowDash : BaseDashState
  {
    // ░▒▓ | Static ID | ▓▒░ \\
    public static string staticID = "LightningShadowDash";

    // ░▒▓ | Constructors | ▓▒░ \\
    public LightningShadowDash(FSM fsm, Player parentPlayer) : base (staticID, fsm, parentPlayer)
    {
      InitChargeSkillSettings(2, 0, skillData, this);
    }

    public override void OnEnter()
    {
      base.OnEnter();

      if (!cooldownReady) { return; }

      ApplyStopElement();

      // The shadow receives the dash duration modifier's value along with the origin transform and
      // the aim.
      this.ChaosInst<LightningShadow>(LightningShadow.Prefab).Initialize(IsEmpowered, parent.skillCategory, skillID, parent.attackOriginTrans, inputVector, dashDurationMod.modValue);
    }
  }

  public class MagmaBombDash : BaseDashState
  {
    // ░▒▓ | Static ID | ▓▒░ \\
    public static string staticID = "MagmaBombDash";

    // ░▒▓ | Constructors | ▓▒░ \\
    public MagmaBombDash(FSM fsm, Player parentPlayer) : base (staticID, fsm, parentPlayer)
    {
      InitChargeSkillSettings(1, 0, skillData, this);
    }

    public override void OnEnter()
    {
      base.OnEnter();

      if (!cooldownReady) { return; }

      // The bomb spawns at the player's position at the start of the dash.
      this.ChaosInst<MagmaBomb>(MagmaBomb.Prefab, parent.transform.position).Initialize(parent.skillCategory, skillID, IsEmpowered);
    }
  }
  #endregion
}
