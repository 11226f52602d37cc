/*
 * Holds the skill states that the Player's state machine runs. Each nested class sets its timing
 * and flags in its constructor, clears its per-use flags in OnEnter, and then spawns attack
 * objects such as projectiles, beams, clones, pillars or boulders while the skill runs. Each
 * spawned object is given the player's skill category, a skill ID and a level for its attack data.
 * isUltimate and IsEmpowered pick which numbers a variant uses, and several signature skills pin
 * their empowered stat to true while overriding SetEmpowered with an empty body. Timed sequences
 * are driven by ChaosQuickStopwatch instances or ChaosStopwatch IDs polled from Update,
 * FixedUpdate or repeated ExecuteSkill calls. Buff skills run a coroutine on the player that ticks
 * an effect until a duration stopwatch stops, and only then start the cooldown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
  #region Skill States

  #region Blazing Blitz
  public partial class UseBlazingBlitz : SkillState
  {
    public static string staticID = "UseBlazingBlitz";

    private static int baseParticleCount = 15;

    /// <summary>
    /// Ultimate is checked first, so an ultimate that is also empowered gets 5 hits 0.12 s apart.
    /// Empowered alone gives the densest combo: 10 hits 0.08 s apart. Otherwise the combo is 6 hits
    /// 0.1 s apart.
    /// </summary>
    private void SetComboValues()
    {
      if (isUltimate)
      {
        hitCount = 5;
        hitDelay = 0.12f;
        comboFinishDelay = 0.15f;
        exitDelay = 0.2f;
      }
      else if (IsEmpowered)
      {
        hitCount = 10;
        hitDelay = 0.08f;
        comboFinishDelay = 0.1f;
        exitDelay = 0.125f;
      }
      else
      {
        hitCount = 6;
        hitDelay = 0.1f;
        comboFinishDelay = 0.12f;
        exitDelay = 0.15f;
      }
    }

    /// <summary>
    /// The burst's knockback is overridden with the aim vector so hits push along the aim. An
    /// explosion and 10 pooled geyser particles are added at the same spot.
    /// </summary>
    private void CreateUltBurst(Vector2 givenPosition, AttackInfo givenInfo, float givenScale)
    {
      FlameBurst.CreateBurst(givenPosition, givenInfo, givenScale, true).attack.knockbackOverwriteVector = inputVector;
      FireExplosion.SpawnExplosion(givenPosition, givenScale, 1f, 50, 25);
      PoolManager.GetPoolItem<ParticleEffect>("FlameGeiser").Emit(10, givenPosition);
    }

    /// <summary>
    /// The pillar takes level 1 data from the "StandardFirePillar" entry rather than this skill's
    /// ID. The scale argument becomes its attack radius, and it fires after 1/32 s and lasts 1.75
    /// s.
    /// </summary>
    private void CreateFlamePillar(Vector2 givenPosition, float givenScale)
    {
      FirePillar firePillar = ChaosInst<FirePillar>(FirePillar.Prefab, givenPosition);
      firePillar.attack.SetAttackInfo(parent.skillCategory, "StandardFirePillar", 1, isUltimate);
      firePillar.delay = 0.03125f;
      firePillar.duration = 1.75f;
      firePillar.castingCircleColor = CastingCircle.defaultColor;
      firePillar.attackRadius = givenScale;
    }
  }
  #endregion

  #region Blazing Combo
  /// <summary>
  /// Movement skill: the player dashes with a grabbing projectile held in front, then throws it and
  /// a chain of further projectiles. The last throw is marked final.
  /// </summary>
  public class UseBlazingCombo : ProjectileAttackState
  {
    public static string staticID = "UseBlazingCombo";

    /// <summary>
    /// The projectile held in front of the player. CreateCombo sets it and ThrowCombo clears it to
    /// null once it is fired, so FixedUpdate and OnExit only touch an unthrown projectile.
    /// </summary>
    private BlazingComboProjectile currentBC;
    private bool delayStarted;
    /// <summary>
    /// Gates every step of the sequence; ExecuteSkill returns early while it runs.
    /// </summary>
    private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.08f);
    private bool delayCompleted;
    /// <summary>
    /// targetHit is set when the grab projectile touches a non-destructible entity. targetStop is
    /// set when that entity cannot be grabbed, and it shortens the throw argument in ThrowCombo.
    /// </summary>
    private bool targetHit;
    private bool targetStop;
    private int comboCounter;
    private int comboCountMax = 4;

    public UseBlazingCombo(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      isMovementSkill = true;
      SetAnimTimes(0.1f, 0.2f, 0.25f, 0.7f, 0.9f, 1f);
    }

    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
    {
      base.SetEmpowered(givenStatus, givenMod);
      comboCountMax = IsEmpowered ? 5 : 4;
    }

    public override string OnEnterAnimStr => parent.ForehandAnimStr;
    /// <summary>
    /// A quarter unit behind the attack origin along the aim. For example, an origin of (2,3) aimed
    /// along (1,0) gives (1.75,3).
    /// </summary>
    private Vector2 HoldPosition => (Vector2)parent.attackOriginTrans.position - inputVector * 0.25f;

    public override void OnEnter()
    {
      base.OnEnter();
      // The state object is reused between uses, so every sequence flag and the counter start
      // fresh here.
      delayStarted = false;
      delayCompleted = false;
      targetHit = false;
      targetStop = false;
      comboCounter = 0;
    }

    /// <summary>
    /// Built to be called repeatedly: each call either waits on delayStopwatch or advances one
    /// step. The first call starts a 0.08 s delay, turns off enemy floor collisions, dashes at
    /// speed 60 and creates the grabbing projectile.
    /// </summary>
    public override void ExecuteSkill()
    {
      if (!delayStarted)
      {
        delayStarted = true;
        delayStopwatch.SetDelay(0.08f, false, true);
        parent.ToggleEnemyFloorCollisions(false);
        parent.movement.moveVector = inputVector;
        parent.movement.MoveToMoveVector(60f);
        CreateCombo(true);
      }
      // While waiting before the first throw the forehand pose is held; waits after later steps
      // cancel into the dash animation.
      if (!delayCompleted && delayStopwatch.IsRunning)
      {
        //if first projectile, do normal anim, else cancel to dash
        if (comboCounter == 0) parent.anim.PlayDirectional(OnEnterAnimStr, normalizedTime: animExecTime);
        else CancelToDash();
        return;
      }
      // Trace with comboCountMax 4. Step 0 throws the primary and slows movement to speed 10, then
      // the counter becomes 1. Step 1 only animates and sets a 0.15 s pause (0.1 s when
      // empowered). Counters 2, 3 and 4 each create and throw a new projectile, and 4 is final.
      // That makes 4 throws in all, or 5 when empowered.
      if (comboCounter < comboCountMax)
      {
        if (comboCounter == 0)
        {
          ThrowCombo(false);
          parent.movement.EndMovement();
          parent.movement.MoveToMoveVector(10f);
        }
        comboCounter++;
        if (comboCounter == 1)
        {
          parent.anim.PlayDirectional(parent.LastHandAnimStr, normalizedTime: 0.3f);
          delayStopwatch.SetDelay(IsEmpowered ? 0.1f : 0.15f, false, false);
        }
        else
        {
          parent.anim.PlayDirectional(parent.NextHandAnimStr, normalizedTime: 0.3f);
          CreateCombo();
          ThrowCombo(comboCounter == comboCountMax);
        }
        if (comboCounter <= comboCountMax)
        {
          // Restarting the stopwatch makes the next call wait again. The completion block below
          // runs only on the call after the counter has reached comboCountMax.
          delayStopwatch.IsRunning = true;
          return;
        }
      }
      //Full sequence completed.
      delayCompleted = true;
      parent.anim.PlayDirectional(parent.LastHandAnimStr, normalizedTime: 0.3f);

      base.ExecuteSkill();
    }

    public override void FixedUpdate()
    {
      // Pins the held projectile to HoldPosition on each physics step until the sequence
      // completes, so it follows the player through the dash.
      if (!delayCompleted && currentBC != null) currentBC.transform.position = HoldPosition;
    }

    public override void OnExit()
    {
      // Undoes the dash and the collision change made on the first ExecuteSkill call, and resets a
      // projectile that was created but never thrown.
      base.OnExit();
      parent.movement.EndMovement();
      parent.ToggleEnemyFloorCollisions(true);
      if (currentBC != null) currentBC.ResetProjectile();
    }

    /// <summary>
    /// The primary projectile grabs targets and uses level 2 attack data. Removing OnTargetHit
    /// before adding it keeps the handler from being attached twice. Later projectiles use level 1
    /// and have their fire particles stopped.
    /// </summary>
    private void CreateCombo(bool isPrimary = false)
    {
      currentBC = (BlazingComboProjectile)CreateProjectile(BlazingComboProjectile.Prefab, HoldPosition, Globals.GetRotationQuaternion(inputVector), null, true);
      currentBC.targetVector = inputVector;
      currentBC.attackBox.knockbackOverwriteVector = inputVector;
      if (isPrimary)
      {
        currentBC.grabTargets = true;
        currentBC.attackBox.SetAttackInfo(parent.skillCategory, skillID, 2);
        currentBC.attackBox.entityCollisionEventHandlers -= OnTargetHit;
        currentBC.attackBox.entityCollisionEventHandlers += OnTargetHit;
      }
      else
      {
        currentBC.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
        currentBC.firePartSys.Stop();
      }
    }

    /// <summary>
    /// Lowers the attack level to 1, sets burst level 3 when final and 2 otherwise, stops wall
    /// pass-through and fires at speed 36 along the aim. The fifth argument is 0.01 after a
    /// targetStop, else 0.08 + 0.01 × comboCounter (0.11 at counter 3). The final throw also shakes
    /// the camera.
    /// </summary>
    private void ThrowCombo(bool isFinal)
    {
      if (currentBC == null) return;
      currentBC.attackBox.ChangeAttackInfoLevel(1);
      currentBC.SetBurstInfo(parent.skillCategory, skillID, isFinal ? 3 : 2);
      currentBC.transform.position = parent.attackOriginTrans.position;
      currentBC.goThroughWalls = false;
      currentBC.disableOnHit = true;
      currentBC.attackBox.entityCollisionEventHandlers -= OnTargetHit;
      currentBC.isFinal = isFinal;
      currentBC.grabTargets = false;
      FireProjectile(currentBC, inputVector, true, 36f, targetStop ? 0.01f : 0.08f + comboCounter * 0.01f, string.Empty);
      currentBC = null;
      if (isFinal) CameraController.ShakeCamera(0.25f);
    }

    /// <summary>
    /// Null entities and destructibles are ignored. An entity whose health ignores grabs ends the
    /// dash at once and sets targetStop.
    /// </summary>
    private void OnTargetHit(Entity givenEntity)
    {
      if (givenEntity == null || givenEntity is Destructible) return;
      targetHit = true;
      if (givenEntity.health.ignoreGrab)
      {
        parent.movement.EndMovement();
        targetStop = true;
      }
    }
  }
  #endregion

  #region Chaos Cluster
  /// <summary>
  /// Spawns a cluster a quarter unit ahead of the player, parented to playerObjTrans, and throws it
  /// toward a point 7 units along the aim. The ultimate sets cascadeCount to 3.
  /// </summary>
  public class UseChaosCluster : SkillState
  {
    public static string staticID = "UseChaosCluster";

    private Vector2 spawnPosition;
    private ChaosCluster currentCC;

    public UseChaosCluster(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      hasSignatureVariant = true;
      empoweredStat.SetInitialBaseValue(true);
      SetAnimTimes(0, 0.2f, 0.25f, 0.45f, odPauseValue, 1f);
    }
    /// <summary>
    /// Empowered status is fixed to true in the constructor, and this state ignores later changes
    /// to it.
    /// </summary>
    public override void SetEmpowered(bool gs, BoolVarStatMod gm)
    { }

    public override void ExecuteSkill()
    {
      base.ExecuteSkill();
      spawnPosition = (Vector2)parent.transform.position;
      currentCC = ChaosInst<ChaosCluster>(ChaosCluster.Prefab, spawnPosition + inputVector * 0.25f, parentTransform: parent.playerObjTrans);
      currentCC.SetSkillInfo(parent.skillCategory, this.skillID, 1, isUltimate);
      currentCC.ThrowToTargetVector(spawnPosition + inputVector * 7f);
      if (isUltimate) currentCC.cascadeCount = 3;
    }
  }
  #endregion

  #region Chaos Drop
  /// <summary>
  /// The player disappears and slides to a drop point over 0.125 s, stays hidden for 0.7 s, then
  /// reappears with the ground slam animation and exits. Drop clones do the attack.
  /// </summary>
  public class UseChaosDrop : BaseJumpState
  {
    public static string staticID = "UseChaosDrop";

    private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.125f);
    private float moveLerpValue;
    private bool moveCompleted;
    /// <summary>
    /// An ID from ChaosStopwatch.Begin, polled in Update with ChaosStopwatch.Check.
    /// </summary>
    private int delayStopwatchID;
    private bool delayCompleted;

    private Vector2 dropPos; // Drop target position
    private Vector2 ultPos; // Each pseudo copy target position
    private Vector2 ultVec; // Ult direction
    private bool ultDrop; // Wether or not ult clone will drop on target position
    private ChaosDropClone currentDC; // Current spawned ChaosDropClone

    public UseChaosDrop(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
    {
      hasSignatureVariant = true;
      empoweredStat.SetInitialBaseValue(true);
      isMeleeSkill = true;
      isProjectileSkill = true;
      SetAnimTimes(0, 0.2f, 0.35f, 0.6f, 0.8f, 1f);
    }
    public override void SetEmpowered(bool gs, BoolVarStatMod gm)
    { }

    public override void OnEnter()
    {
      // The base execute step runs on entry, and the player's objects and visuals are hidden for
      // the whole move.
      BaseOnEnter();
      base.ExecuteSkill();
      ToggleObjects(false);
      inputVector = GetInputVector(true, true, false);
      // With no aim, or a mouse aim whose squared distance is under 5, the direction is random and
      // the jump range is 0. Otherwise the range is 5 units.
      if (inputVector == Vector2.zero || (parent.inputDevice.IsMouseAim && parent.inputDevice.GetSqMouseDist < 5f))
      {
        inputVector = UnityEngine.Random.insideUnitCircle.normalized;
        jumpRange = 0f;
      }
      else jumpRange = 5f;
      startPosition = (Vector2)parent.transform.position;
      // The drop point is found by a safe linecast from the start along the aim, up to jumpRange,
      // against walls and obstacles.
      dropPos = Globals.GetSafeLinecastVector(startPosition, inputVector, jumpRange, ChaosCollisions.layerAllWallAndObst);
      CreateDropClone(startPosition, dropPos, inputVector, true, false);
      if (isUltimate)
      {
        // The ultimate adds 4 clones around the drop point on rotated circle directions. Each
        // starts at dropPos + 2·ultVec, lands at dropPos + ultVec and attacks along -ultVec,
        // toward the centre. forceDrop is set when a 0.25 radius circle at its start is not clear
        // of walls.
        for (int i = 0; i < 4; i++)
        {
          ultVec = Globals.GetRotatedCircleVector(4, i, inputVector) * 1.75f;
          ultPos = dropPos + ultVec * 2f;
          ultDrop = !Globals.IsCircleClear(ultPos, 0.25f, ChaosCollisions.layerAllWall);
          CreateDropClone(ultPos, dropPos + ultVec, -ultVec, ultDrop, true);
        }
      }
      // delayCompleted starts true and moveCompleted false, so Update returns until FixedUpdate
      // finishes the slide. FixedUpdate then clears delayCompleted and starts the 0.7 s stopwatch.
      moveStopwatch.IsRunning = true;
      moveCompleted = false;
      delayCompleted = true;
      SoundManager.PlayWithDistAndSPR("ChaosBeamStart", startPosition);
      CameraController.ShakeCamera(0.3f);
    }
    /// <summary>
    /// Three phases: wait for the slide, then wait for the delay stopwatch and reveal the player,
    /// then exit.
    /// </summary>
    public override void Update()
    {
      if (!moveCompleted) return;
      if (!delayCompleted)
      {
        if (ChaosStopwatch.Check(delayStopwatchID))
        {
          delayCompleted = true;
          parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: this.animExecTime);
          ToggleVisuals(true);
        }
        return;
      }
      ExitToSkillOrRunOrIdle();
    }

    public override void FixedUpdate()
    {
      if (!moveCompleted)
      {
        // The stopwatch's time percentage is the lerp factor; once it reaches 1 the player is
        // snapped exactly to dropPos.
        moveLerpValue = moveStopwatch.TimePercentage;
        parent.rigidbody2D.MovePosition(Vector2.Lerp(startPosition, dropPos, moveLerpValue));
        if (moveLerpValue >= 1f)
        {
          moveCompleted = true;
          parent.transform.position = dropPos;
          delayCompleted = false;
          delayStopwatchID = ChaosStopwatch.Begin(0.7f);
        }
      }
    }

    public override void ToggleObjects(bool givenStatus)
    {
      base.ToggleObjects(givenStatus);
      ToggleVisuals(givenStatus);
    }

    /// <summary>
    /// The sprite trail is turned on only when overdrive is ready.
    /// </summary>
    private void ToggleVisuals(bool givenStatus)
    {
      parent.spriteRenderer.gameObject.SetActive(givenStatus);
      parent.shadowSprite.gameObject.SetActive(givenStatus);
      parent.spriteTrail.Toggle(givenStatus && parent.overdriveReady);
    }

    /// <summary>
    /// Only the player's own drop (givenIsClone false) takes the player's outfit colour; ultimate
    /// clones do not.
    /// </summary>
    private void CreateDropClone(Vector2 givenStart, Vector2 givenEnd, Vector2 givenVec, bool givenIsDrop, bool givenIsClone)
    {
      currentDC = ChaosInst<ChaosDropClone>(ChaosDropClone.Prefab, givenStart);
      currentDC.Initialize(parent, skillID, givenVec, FacingDirection.Down);
      currentDC.isUltimate = isUltimate;
      currentDC.atkVector = givenVec;
      currentDC.dropPos = givenEnd;
      currentDC.forceDrop = givenIsDrop;
      if (!givenIsClone) currentDC.outfitIndex = parent.outfitColorIndex;
    }
  }
  #endregion

  #region Chaos Eraser
  public partial class UseChaosEraser : ProjectileAttackState
  {
    private Vector2 spawnPos;
    private Vector2 perpendVec;

    /// <summary>
    /// Signature variant whose empowered stat is fixed to true; SetEmpowered below ignores changes.
    /// </summary>
    public UseChaosEraser(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      hasSignatureVariant = true;
      empoweredStat.SetInitialBaseValue(true);
      SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
    }
    public override void SetEmpowered(bool gs, BoolVarStatMod gm)
    { }
  }

  #endregion

  #region Chaos Beam
  /// <summary>
  /// The player is pushed backward at speed 10 while a beam orb is spawned at the attack origin.
  /// The ultimate starts a 99 s cooldown timer and adds up to three pairs of angled orbs trailing
  /// behind.
  /// </summary>
  public class UseChaosBeam : SkillState
  {
    public static string staticID = "UseChaosBeam";

    private ChaosBeamOrb currentCB;
    private Vector2 spawnPosition;
    private Vector2 perpendVec;
    private Vector2 leftVector;
    private Vector2 rightVector;

    public UseChaosBeam(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
    {
      hasSignatureVariant = true;
      empoweredStat.SetInitialBaseValue(true);
      SetAnimTimes(0.15f, 0.2f, 0.3f, 0.7f, 0.8f, 1f);
      InitChargeSkillSettings(2, 0f, skillData, this);
    }
    public override void SetEmpowered(bool gs, BoolVarStatMod gm)
    { }

    /// <summary>
    /// A fresh random value in [0.0625, 0.125] on each read.
    /// </summary>
    private float AccuracyVal => UnityEngine.Random.Range(0.0625f, 0.125f);

    public override void OnEnter()
    {
      base.OnEnter();
      parent.movement.moveVector = -inputVector;
      parent.movement.MoveToMoveVector(10f);
      spawnPosition = parent.attackOriginTrans.position;
      CreateChaosBeamOrb(spawnPosition, inputVector);
      if (isUltimate)
      {
        StartCooldownTimer(99f);
        perpendVec = Globals.GetPerpendicular(inputVector, true);
        // Both vectors point backward and outward. With aim (1,0) and a perpendicular of (0,1),
        // left is -(0.375,1).normalized × 1.5 ≈ (-0.53,-1.40) and right ≈ (-0.53,1.40). Steps i =
        // 1..3 then form a V behind the player.
        leftVector = -(inputVector * 0.375f + perpendVec).normalized * 1.5f;
        rightVector = -(inputVector * 0.375f - perpendVec).normalized * 1.5f;
        for (int i = 1; i <= 3; i++)
        {
          CreateChaosBeamOrb(spawnPosition + leftVector * i, inputVector, false);
          CreateChaosBeamOrb(spawnPosition + rightVector * i, inputVector, false);
        }
      }
    }

    private void CreateChaosBeamOrb(Vector2 givenPos, Vector2 givenVec, bool ignoreAcc = true)
    {
      // An orb whose spot overlaps an upper wall within 0.125 is skipped, so the ultimate can
      // spawn fewer than six side orbs.
      if (!Globals.IsCircleClear(givenPos, 0.125f, ChaosCollisions.layerUpperWall)) return;
      currentCB = ChaosInst<ChaosBeamOrb>(ChaosBeamOrb.Prefab, givenPos);
      currentCB.hideTargetLine = true;
      currentCB.targetTime = 0.3125f;

      // The main ultimate orb lasts 2 s and is 2.5 wide, hitting up to 21 times 1/16 s apart. Side
      // orbs get a random duration, width and direction. Adding an offset of at most 0.125 to the
      // unit aim turns it by at most about 7 degrees.
      if (isUltimate)
      {
        currentCB.SetSkillInfo(parent.skillCategory, skillID, 1, true);
        currentCB.hitInterval = 0.0625f;
        if (ignoreAcc)
        {
          currentCB.attackDuration = 2f;
          currentCB.targetVector = givenVec;
          currentCB.beamWidth = 2.5f;
          currentCB.maxHitCount = 21;
        }
        else
        {
          currentCB.attackDuration = UnityEngine.Random.Range(1.5f, 2.5f);
          currentCB.maxHitCount = 11;
          currentCB.beamWidth = UnityEngine.Random.Range(1f, 1.5f);
          currentCB.targetVector = (givenVec + UnityEngine.Random.insideUnitCircle.normalized * (Globals.RandBool ? -AccuracyVal : AccuracyVal)).normalized;
        }
      }
      else
      {
        // A normal cast is a single 0.5 s beam hitting up to 6 times, 0.08 s apart.
        currentCB.SetSkillInfo(parent.skillCategory, skillID, 1, false);
        currentCB.attackDuration = 0.5f;
        currentCB.hitInterval = 0.08f;
        currentCB.maxHitCount = 6;
        currentCB.targetVector = givenVec;
      }
    }
  }
  #endregion

  #region Chaos Ball
  /// <summary>
  /// Charge skill. A normal cast grows a held ball from 5 sub-projectiles while charging, then
  /// fires it on release. The ultimate first fires a ball loaded with 20 at once, then after 0.25 s
  /// a second ball goes through the usual charge and release.
  /// </summary>
  public class UseChaosBall : ProjectileChargeAttackState
  {
    public static string staticID = "UseChaosBall";

    private ChaosBall currentCB;
    private ChaosBall subCB;
    /// <summary>
    /// Sub-projectile cap. Reaching it, or casting as ultimate, makes the fired ball spawn a chaos
    /// pillar.
    /// </summary>
    private static int maxSubProjCount = 20;

    private int ultStopwatchID;
    private bool ultFired;

    private ChaosQuickStopwatch audioStopwatch;
    private ChaosQuickStopwatch delayStopwatch;
    private bool delayStarted;
    private bool delayCompleted;
    private ChaosQuickStopwatch chargedStopwatch;
    private bool chargedStarted;

    public UseChaosBall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      hasSignatureVariant = true;
      empoweredStat.SetInitialBaseValue(true);
      SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);

      projectilePrefab = ChaosBall.Prefab;
      maxCharge = 5;
      minCharge = 0;
      chargeTime = 0.1f;
      recenterOnRelease = false;
      lowerChargeTimeOnEmpower = false;

      audioStopwatch = new ChaosQuickStopwatch(0.2f);
      delayStopwatch = new ChaosQuickStopwatch(0.5f);
      chargedStopwatch = new ChaosQuickStopwatch(odPauseValue);
    }
    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
    { }

    public override string OnEnterAnimStr => parent.PBAoEAnimStr;
    public override string OnHoldAnimStr => parent.PBAoEAnimStr;
    public override Vector2 HoldPosition => (Vector2)parent.attackOriginTrans.position + inputVector * 1.15f;

    /// <summary>
    /// A normal cast starts with ultFired true, so ExecuteSkill skips the immediate-fire branch.
    /// The ultimate skips the cast bar and starts fully charged.
    /// </summary>
    public override void OnEnter()
    {
      useCastBar = !isUltimate;
      ultFired = !isUltimate;
      base.OnEnter();
      chargedStarted = false;
      delayStarted = false;
      delayCompleted = false;
      if (isUltimate) fullyCharged = true;
    }

    public override void ExecuteSkill()
    {
      // Main skill, fire first projectile normally
      if (!ultFired)
      {
        ultFired = true;
        parent.anim.PlayDirectional(parent.ForehandAnimStr, normalizedTime: this.animExecTime);
        FireMainProj(true);
        CreateHoldProjectile();
        ultStopwatchID = ChaosStopwatch.Begin(0.25f);
        return;
      }
      // Waits for the 0.25 s stopwatch started by the immediate shot.
      if (!ChaosStopwatch.Check(ultStopwatchID)) return;

      // Main end, base charge lifecycle with release
      base.ExecuteSkill();
      FireMainProj();
      parent.anim.PlayDirectional(parent.BackhandAnimStr, normalizedTime: this.animExecTime);
    }

    public override Projectile CreateHoldProjectile()
    {
      currentCB = (ChaosBall)base.CreateHoldProjectile();
      // The ultimate's first held ball starts with 20 sub-projectiles, any other with 5.
      currentCB.subProjCount = isUltimate && !ultFired ? maxSubProjCount : 5;
      currentCB.orbitRadius = 1.75f;
      currentCB.orbitSpeed = 2.5f;
      currentCB.EnableColliders(false);
      currentCB.mainScale = 1f;
      return currentCB;
    }

    /// <summary>
    /// Adds 3 per call while under the cap, so five additions take a ball from 5 to 20.
    /// </summary>
    public override void AddProjectileCharge()
    {
      if (currentCB != null && currentCB.subProjCount < maxSubProjCount) currentCB.AddSubProjectile(3);
    }

    /// <summary>
    /// Once fully charged, a normal cast waits 0.5 s and ends the cast bar. It then runs a second
    /// cast bar of odPauseValue, and when that ends it forces the release. Each call while fully
    /// charged also fires three needles, one into each third of a 12-point circle.
    /// </summary>
    public override void PlayChargeEffects()
    {
      if (fullyCharged)
      {
        if (!isUltimate)
        {
          if (!delayCompleted)
          {
            if (!delayStarted)
            {
              delayStarted = true;
              delayStopwatch.IsRunning = true;
            }
            if (!delayStopwatch.IsRunning)
            {
              delayCompleted = true;
              parent.hud.castBar.ForceQuitCasting();
            }
          }
          else if (!chargedStarted)
          {
            chargedStarted = true;
            chargedStopwatch.IsRunning = true;
            parent.hud.castBar.StartCast(chargedStopwatch.ID, true);
          }
          else if (!chargedStopwatch.IsRunning) holdReleased = true;
        }
        FireSubProj(Globals.GetCirclePositionVector(12, UnityEngine.Random.Range(0, 4)));
        FireSubProj(Globals.GetCirclePositionVector(12, UnityEngine.Random.Range(4, 8)));
        FireSubProj(Globals.GetCirclePositionVector(12, UnityEngine.Random.Range(8, 12)));
      }
      if (!audioStopwatch.IsRunning)
      {
        audioStopwatch.IsRunning = true;
        // The warp sound repeats at most once per 0.2 s stopwatch run.
        SoundManager.PlayWithDistAndSPR("ChaosWarp", parent.attackOriginTrans.position);
      }
    }

    private void FireMainProj(bool isPrimary = false)
    {
      if (currentCB != null)
      {
        currentCB.moveSpeed = 20f;
        // The homing delay grows with the load: 20 sub-projectiles give 1 s and 5 give 0.25 s.
        currentCB.maxHomingDelay = currentCB.subProjCount * 0.05f;
        currentCB.EnableColliders(true);
        currentCB.SetSubProjOrbitVars(16f, 1f);
        if (isUltimate || currentCB.subProjCount >= maxSubProjCount) currentCB.spawnChaosPillar = true;
        // Only the immediate ultimate shot is fired here; otherwise firing is left to the base
        // release.
        if (isPrimary) FireProjectile(currentProjectile, inputVector, true, 0, 0f, fireAudioID);
      }
      // Every shot pushes the player backward at speed 10.
      parent.movement.moveVector = -inputVector;
      parent.movement.MoveToMoveVector(10f);
      SoundManager.PlayWithDistAndSPR("ChaosFormLong", parent.transform.position);
    }

    /// <summary>
    /// Needles use level 4 data and fly for 0.5 s at speed 20. Each starts offset from HoldPosition
    /// by its direction times odPauseValue and knocks back along that direction.
    /// </summary>
    private void FireSubProj(Vector2 givenVector)
    {
      subCB = (ChaosBall)CreateProjectile(ChaosBall.Prefab, null, null, null, false);
      subCB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 4, this.isUltimate);
      subCB.isMain = false;
      subCB.flyTime = 0.5f;
      subCB.moveVector = givenVector;
      subCB.transform.position = HoldPosition + givenVector * odPauseValue;
      subCB.pointTowardMoveVector = true;
      subCB.moveSpeed = 20f;
      subCB.attackBox.knockbackOverwriteVector = givenVector;
      subCB.anim.Play("Needle", -1, 0f);
      subCB.isNeedle = true;
    }
  }
  #endregion

  #region Bolt Rush
  /// <summary>
  /// Loads its prefab from a bundle path in the constructor. It spawns the effect once per entry,
  /// when the animation reaches animExecTime (0.3).
  /// </summary>
  public class UseBoltRush : SkillState
  {
    public static string staticID = "UseBoltRush";

    public GameObject prefab;
    private bool prefabCreated;

    public UseBoltRush(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      animExecTime = 0.3f;
      cancelThreshold = 0.5f;
      prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BoltRush.prefab");
    }

    public override void OnEnter()
    {
      base.OnEnter();
      prefabCreated = false;
    }

    public override void Update()
    {
      if (!prefabCreated && parent.anim.AnimPlayed(animExecTime))
      {
        prefabCreated = true;
        CreateBoltRush();
      }
      // Runs every frame, both before and after the effect is spawned.
      ExitToSkillOrRunOrIdle();
    }

    private void CreateBoltRush()
    {
      // The effect follows the hurt box transform rather than being parented to it.
      BoltRush boltRush = GameObject.Instantiate(prefab, parent.hurtBoxTransform.position, Quaternion.identity).GetComponent<BoltRush>();
      boltRush.parentTrans = parent.hurtBoxTransform;
      boltRush.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
    }
  }
  #endregion

  #region Chaos Basic
  /// <summary>
  /// Three-hit basic combo. Each hit spawns a projectile at a random point within 0.4 of a spot a
  /// quarter unit ahead of the attack origin. Spawned objects are not parented or destroyed on
  /// exit, so they outlive the state.
  /// </summary>
  public class UseChaosBasic : MeleeAttackState
  {
    public static string staticID = "UseChaosBasic";

    private ChaosBasic currentCB;

    public UseChaosBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      empoweredStat.SetInitialBaseValue(true);
      isBasic = true;
      isMeleeSkill = true;
      isProjectileSkill = true;
      setParent = false;
      destroyAttackObjectOnExit = false;
      maxComboCount = 3;
      animStartTime = 0.15f;
      animExecTime = 0.3f;
      baseCancelThreshold = 0.45f;
      finalCancelThreshold = 0.6f;
      baseRunThreshold = 0.7f;
      finalRunThreshold = 0.8f;
      baseExitThreshold = 1f;
      finalExitThreshold = 1f;
      flipObjectForBackhand = false;
      // Move speed is overridden to 10 during normal hits and 16 on the final hit.
      attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 10f, 10, VarStatModType.OverrideWithMods, false);
      finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 16f, 10, VarStatModType.OverrideWithMods, false);
      autoHoldStat.BaseValue = true;
    }
    public override void SetEmpowered(bool gs, BoolVarStatMod gm)
    { }

    public override void ExecuteAttack()
    {
      parent.movement.EndMovement();
      HandleComboCount(comboCounter);
      HandleSelfTransition(comboCounter);
      AnnounceSkillExecuteEvent();
      CreateChaosBasic();
    }

    private void CreateChaosBasic()
    {
      currentCB = ChaosInst<ChaosBasic>(ChaosBasic.Prefab, (Vector2)parent.attackOriginTrans.position + inputVector * 0.25f + UnityEngine.Random.insideUnitCircle * 0.4f);
      currentCB.parentObject = parent.gameObject;
      currentCB.parentEntity = parent;
      currentCB.moveVector = inputVector;
      currentCB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
      currentCB.attackBox.knockbackOverwriteVector = inputVector;
      // The projectile always wins collisions only when the inventory holds the
      // MeleeBasicNegatesProjectiles item.
      currentCB.alwaysWinCollision = parent.inventory.ContainsItem(MeleeBasicNegatesProjectiles.staticID);
    }
  }
  #endregion

  #region Transform Signature Abilities

  public class UseBoulderDrop : SkillState
  {
    public static string staticID = "UseBoulderDrop";
    private BoulderDrop currentBD;
    private float spawnRange = 4f;

    public UseBoulderDrop(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
    {
      SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
    }

    public override string OnEnterAnimStr => parent.ForehandAnimStr;
    public override void ExecuteSkill()
    {
      base.ExecuteSkill();
      // The spawn point is a linecast up to 4 units along the aim, clipped by walls and obstacles,
      // then pulled back toward the player by inputVector.
      currentBD = ChaosInst<BoulderDrop>(BoulderDrop.Prefab, Globals.GetLinecastVector(parent.transform.position, (Vector2)parent.transform.position + inputVector * spawnRange, ChaosCollisions.layerAllWallAndObst) - inputVector);
      currentBD.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
    }
  }

  #endregion

  #endregion

  #region Buffs

  /// <summary>
  /// Base for buff skills. IsReady is false while the buff runs, and disableStartCooldown holds the
  /// cooldown back until the buff ends. The duration comes from skill data in SetBuffDuration.
  /// </summary>
  public class UseBuffSkill : SkillState
  {
    public bool buffIsActive;
    public float buffDuration;
    public ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(1f);
    public ChaosQuickStopwatch whileStopwatch = new ChaosQuickStopwatch(0.25f);
    public Vector2 currentPosition;
    public Vector2 attackPosition;

    public UseBuffSkill(string newName, FSM newFSM, Player newEnt) : base(newName, newFSM, newEnt)
    {
      isBuffSkill = true;
      disableStartCooldown = true;
      SetAnimTimes(0.25f, 0.2f, 0.3f, 0.35f, 0.4f, 1);
    }

    public override string OnEnterAnimStr => parent.PBAoEAnimStr;

    public override bool IsReady() { return !buffIsActive && base.IsReady(); }

    public override void OnEnter()
    {
      base.OnEnter();
      SetBuffDuration();
      // The stopwatch is set but not started here; ActivateBuff starts it.
      durationStopwatch.SetDelay(buffDuration, false, false);
    }

    public override void ExecuteSkill()
    {
      base.ExecuteSkill();
      CameraController.ShakeCamera(0.2f);
      parent.StartCoroutine(ActivateBuff());
    }

    /// <summary>
    /// Runs as a coroutine on the player, so it outlives the state. WhileBuffActive fires
    /// immediately, then again each time the 0.25 s stopwatch lapses; a 3 s buff ticks about 12
    /// times. When it ends, the cast bar closes, the cooldown starts and the status clears.
    /// </summary>
    private IEnumerator ActivateBuff()
    {
      SetBuffStatus(true);
      durationStopwatch.IsRunning = true;
      parent.hud.castBar.StartCast(durationStopwatch.ID, false);
      while (durationStopwatch.IsRunning)
      {
        if (!whileStopwatch.IsRunning)
        {
          whileStopwatch.IsRunning = true;
          WhileBuffActive();
        }
        yield return null;
      }
      parent.hud.castBar.EndCast();
      StartCooldownTimer();
      SetBuffStatus(false);
      yield break;
    }

    public virtual void SetBuffDuration() { buffDuration = skillData.GetValue<float>(StatData.durStr); }

    /// <summary>
    /// Positions are captured both when the buff starts and when it ends.
    /// </summary>
    public virtual void SetBuffStatus(bool givenStatus)
    {
      currentPosition = parent.transform.position;
      attackPosition = parent.attackOriginTrans.position;
      buffIsActive = givenStatus;
    }

    /// <summary>
    /// Default tick applies the stop element; subclasses can override it.
    /// </summary>
    public virtual void WhileBuffActive()
    {
      ApplyStopElement();
    }
  }
 
  #endregion
}
