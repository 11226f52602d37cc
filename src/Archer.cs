/*
 * Defines a ranged enemy that draws, aims and fires an arrow, and can follow a normal shot
 * straight into a quicker second shot. Archer finds its bow arm, arrow spawn point and aiming
 * line, then registers its states. ArcherAttackSkillState runs one shot as three timed phases,
 * using stopwatches that are all started on entry: aim while charging, hold with a fixed aim, then
 * release and wait out the exit delay. NeutralArcherAttackState decides on entry whether the
 * double shot is ready. At exit it hands over to NeutralArcherDoubleState if a target is still
 * found, and that state skips the charge phase and flashes the line while holding.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public class Archer : Enemy
{
  /// <summary>
  /// Pivot that AimTowardsTarget rotates to point the bow. ArrowSpawn and two of the tinted
  /// renderers are looked up under it, so it must be assigned before InitElement runs.
  /// </summary>
  protected Transform bowArm;
  protected Transform arrowSpawn;
  protected TargetLine targetLine;
  protected NeutralArcherDoubleState doubleState;
  /// <summary>
  /// Skill ID put on arrows fired by the double state, in place of attackSkillID.
  /// </summary>
  protected string doubleSkillID = "NeutralArcherDouble";

  public override void InitComponents()
  {
    base.InitComponents();
    bowArm = transform.Find("BowArm");
    arrowSpawn = bowArm.Find("ArrowSpawn");
    targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
  }

  public override void InitElement()
  {
    base.InitElement();
    // Collects the arm and bow sprites, which sit on separate child transforms, and passes them to
    // the list overload of InitElement.
    List<SpriteRenderer> renderers = new List<SpriteRenderer>();
    renderers.Add(transform.Find("LeftArm").GetComponent<SpriteRenderer>());
    renderers.Add(bowArm.Find("Arm").GetComponent<SpriteRenderer>());
    renderers.Add(bowArm.Find("Bow").GetComponent<SpriteRenderer>());
    InitElement(renderers);
  }

  public override void InitAudio()
  {
    // Set before base.InitAudio so the base setup sees this pitch range.
    minPitch = 1f;
    maxPitch = 1.1f;
    base.InitAudio();
  }

  public override void InitFSM()
  {
    fsm = new FSM();
    fsm.defaultStateName = "Idle";
    fsm.AddState(new IdleState("Idle", fsm, this));
    fsm.AddState(new GoBackState("GoBack", fsm, this));
    fsm.AddState(new ChaseState("Chase", fsm, this));
    fsm.AddState(new EnemyDeadState("Dead", fsm, this));
    fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
    fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
    fsm.AddState(new EnemyFallState("Fall", fsm, this));

    attackSkillID = "NeutralArcherAttack";
    fsm.AddState(new NeutralArcherAttackState("Attack", fsm, this));
    // Retreat dash that moves away from the target and may cross pits.
    fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0f, 5f, 4f, true)
    {
      dashAway = true,
      dashOverPits = true,
      randomOffSet = 1f,
      castingAnimName = "Dash"
    });

    // Kept in doubleState so the normal attack can call IsReady and switch to it by name. Its
    // maximum range is 1.5 times attackRadius.
    fsm.AddState(doubleState = new NeutralArcherDoubleState("Double",
      fsm, this, 2, 10, 0f, attackRadius * 1.5f, 0f));
    fsm.ChangeState(fsm.defaultStateName);
  }

  public override void Start()
  {
    base.Start();
    // Set after base.Start, so this walls-and-obstacles mask is the one left in place.
    lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
  }

  /// <summary>
  /// Second, quicker shot, entered from NeutralArcherAttackState.ExitTransition. Its charge phase
  /// has zero length, so the arrow goes straight to the hold phase, and the line flashes throughout
  /// the hold.
  /// </summary>
  public class NeutralArcherDoubleState : ArcherAttackSkillState
  {

    public NeutralArcherDoubleState(
        string newName,
        FSM newFSM,
        Archer newEnt,
        int newReq,
        int newPriority,
        float newMin,
        float newMax,
        float newCD) : base(newName,
        newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
    {

    }

    public override void OnEnter()
    {
      base.OnEnter();
      // base.OnEnter clears this flag and starts stopwatches with the base timings. The lines
      // below set the flag again and restart all three stopwatches with this state's timings,
      // replacing the IDs from the base call.
      parent.enemySkillUseInProgress = true;
      // A threshold of 0 sends every FlashTargetLine call into the flashing branch, so the line
      // blinks red and white instead of fading in.
      flashThreshold = 0f;

      // With chargeTime 0 the charge stopwatch finishes at once and Update skips aiming, so the
      // arrow flies along the aim set on entry. Release comes 1.25·StdWindupTime after entry,
      // compared with 1 + 0.5·StdWindupTime for the normal shot.
      chargeTime = 0f;
      chargeDelay = StdWindupTime * 1.25f;
      attackDelay = StdExitTime * 1.5f;
      chargeStopwatchID = ChaosStopwatch.Begin(chargeTime);
      chargeDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay);
      attackDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay + attackDelay);

      // Re-aims after the timers are reset, so the line reads the new charge stopwatch.
      AimTowardsTarget();
    }

    public override void HoldProjectile()
    {
      if (currentProjectile == null)
      {
        return;
      }

      base.HoldProjectile();
      // Flashes the line by progress through the hold phase. Because flashThreshold is 0, this is
      // always the flash branch.
      FlashTargetLine(ChaosStopwatch.GetTimePercentage(chargeDelayStopwatchID));
    }

    public override Projectile CreateProjectile()
    {
      base.CreateProjectile();
      // Replaces the attack info set in the base call, so hits count under doubleSkillID, with an
      // extra argument of 1.
      currentProjectile.attackBox.SetAttackInfo(parent.skillCategory, parent.doubleSkillID, 1);
      return currentProjectile;
    }

    /// <summary>
    /// Runs from the base constructor, before this class's constructor body.
    /// </summary>
    public override void SetVars()
    {
      projectilePrefab = ChaosBundle.Get(
        "Assets/Prefabs/Projectiles/BaseArrow.prefab");
      shootAudioID = "ArcherArrow";
    }

    public override void SetReleaseVars()
    {
      // Same flight settings as the normal shot. With goThroughWalls false, walls can stop the
      // arrow.
      currentProjectile.moveSpeed = 28f;
      currentProjectile.flyTime = 0.5f;
      currentProjectile.RefreshFlightTime();
      currentProjectile.goThroughWalls = false;
    }
  }

  public class NeutralArcherAttackState : ArcherAttackSkillState
  {
    private bool useDouble;

    public NeutralArcherAttackState(
        string newName,
        FSM newFSM,
        Archer newEnt) : base(newName, newFSM, newEnt)
    {

    }

    public override void OnEnter()
    {
      base.OnEnter();

      // Checked once per entry, so a double shot that becomes ready mid-shot is not used this
      // time.
      useDouble = parent.CanUseSkills && parent.doubleState.IsReady();
      if (useDouble)
      {
        // Stops the exit-delay stopwatch started by base.OnEnter, which is the one
        // HandleAttackExit waits on before calling ExitTransition.
        ChaosStopwatch.Stop(attackDelayStopwatchID);
      }
    }

    public override void ExitTransition()
    {
      // Re-queries targets with a radius of -1 and moves to the double shot only when one is
      // found; otherwise the normal exit runs. This also runs when Update exits because no target
      // was found.
      if (useDouble
        && parent.UpdateTargetInfo(-1f, true) != null)
      {
        fsm.ChangeState(parent.doubleState.name);
      }
      else
      {
        base.ExitTransition();
      }
    }

    public override void SetVars()
    {
      projectilePrefab = ChaosBundle.Get(
        "Assets/Prefabs/Projectiles/BaseArrow.prefab");
      shootAudioID = "ArcherArrow";
    }

    public override void SetReleaseVars()
    {
      currentProjectile.moveSpeed = 28f;
      currentProjectile.flyTime = 0.5f;
      currentProjectile.RefreshFlightTime();
      currentProjectile.goThroughWalls = false;
    }
  }

  /// <summary>
  /// Shared shot logic. Subclasses supply SetVars (prefab and sound) and SetReleaseVars (arrow
  /// flight), and may override the create, hold and flash steps.
  /// </summary>
  public class ArcherAttackSkillState : SkillState
  {
    public GameObject projectilePrefab;
    public Projectile currentProjectile;

    public bool projectileCreated;
    public bool projectileReleased;
    public Vector3 aimVector;
    public Vector3 armVector;
    /// <summary>
    /// Created on the first call at or above flashThreshold, and then kept on this state object.
    /// </summary>
    private ChaosQuickStopwatch flashTimer;
    private AudioSource windupAudio;
    private TargetInfo lockedTargetInfo;
    public int chargeStopwatchID;
    public float chargeDelay;
    public int chargeDelayStopwatchID;
    public float attackDelay;
    public int attackDelayStopwatchID;

    /// <summary>
    /// Multiplies attackRadius for the search Update makes when the current target is gone: a
    /// radius of 5 searches 10.
    /// </summary>
    public float attackRangeModifier = 2f;
    /// <summary>
    /// Length of the aiming phase in seconds. chargeDelay and attackDelay are added after it.
    /// </summary>
    public float chargeTime = 1f;
    public float targetLineMaxWidth = 7f;
    public Color lineColor;
    public Color lineColorRed;
    public Color lineColorFlash;
    public float lineWidth;
    /// <summary>
    /// Cap on line alpha while fading in: at 50% charge the alpha is 0.3.
    /// </summary>
    public float targetLineMaxOpacity = 0.6f;
    public bool lineLocked;
    public float targetLineRange = -1f;
    public bool drawSoundPlayed;
    public bool shootAnimComplete;
    public string shootAudioID = string.Empty;

    /// <summary>
    /// Charge fraction at which the line stops fading and starts flashing: 0.8 of a one-second
    /// charge is 0.8 s.
    /// </summary>
    public float flashThreshold = 0.8f;
    public float flashTime = 0.025f;
    private bool flashRed = true;
    public Archer parent;

    public ArcherAttackSkillState(
        string newName,
        FSM newFSM,
        Archer newParent,
        int newReq = 0,
        int newPriority = 0,
        float newMin = 0f,
        float newMax = 0f,
        float newCD = 0f,
        bool autoUse = false) : base(newName,
        newFSM, newParent, newReq, newPriority, newMin, newMax, newCD, autoUse)
    {
      // Assigned before SetVars and before the line range is read. Building the state requires
      // parent.targetLine to be set already.
      parent = newParent;
      // Red with alpha 0, so the line starts invisible.
      lineColorRed = new Color(0.8f, 0f, 0f, 0f);
      lineColorFlash = new Color(1f, 1f, 1f, 0.75f);
      lineColor = lineColorRed;
      // Range captured at construction; OnEnter writes it back on each entry.
      targetLineRange = parent.targetLine.maxRange;
      // Virtual call from the constructor: overrides run before the subclass constructor bodies,
      // so they should only set fields.
      SetVars();
      usePowerUpEffect = false;
    }

    public virtual void SetVars()
    {

    }

    public virtual Vector3 AimTowardsTarget(
      bool updateAimVector = true,
      bool updateTargetLine = true,
      bool updateTargetLineWidth = true)
    {
      // When the target or either of its transforms is missing, aimVector and the arm keep their
      // previous values.
      if (updateAimVector
        && parent.closestTargetInfo != null
        && parent.closestTargetInfo.transform != null
        && parent.closestTargetInfo.hurtBoxTransform != null)
      {

        parent.FaceTarget(parent.closestTargetInfo.transform.position, parent.animFacingDirections, false);
        aimVector = (parent.closestTargetInfo.hurtBoxTransform.position
          - parent.bowArm.transform.position).normalized;

        // aimVector stays in world terms. Only the arm's local angle is mirrored for left facing
        // and then offset by 90 degrees.
        armVector = Globals.GetRotationVector(aimVector);
        if (!parent.isFacingRight)
        {
          armVector.z *= -1;
        }
        armVector.z += 90;

        parent.bowArm.localEulerAngles = armVector;
      }

      if (updateTargetLine)
      {
        parent.targetLine.aimVector = aimVector;
        // Line opacity follows charge progress.
        FlashTargetLine(ChaosStopwatch.GetTimePercentage(chargeStopwatchID));
      }

      // Keeps a held arrow on the spawn point. Before CreateProjectile has run, this returns
      // early.
      HoldProjectile();
      return aimVector;
    }

    /// <summary>
    /// Below flashThreshold, alpha scales with givenValue (0.5 gives 0.3 at the 0.6 cap). From the
    /// threshold on, each call that finds flashTimer not running swaps between opaque red and white
    /// at 0.75 alpha and restarts the 0.025 s timer. flashRed picks the next color. The color is
    /// pushed to the line, and the line made visible, on every call.
    /// </summary>
    public virtual void FlashTargetLine(float givenValue)
    {
      if (givenValue >= flashThreshold)
      {
        // initialize flash
        if (flashTimer == null)
        {
          flashTimer = new ChaosQuickStopwatch(flashTime);
          flashTimer.IsRunning = true;
          lineColor.a = 1f;
        }
        // actually flash
        else if (!flashTimer.IsRunning)
        {
          if (flashRed)
          {
            lineColor = lineColorRed;
            lineColor.a = 1f;
            flashRed = false;
          }
          else
          {
            flashRed = true;
            lineColor = lineColorFlash;
          }

          flashTimer.IsRunning = true;
        }
      }
      else
      {
        lineColor.a = targetLineMaxOpacity * givenValue;
      }

      parent.targetLine.line.SetColors(lineColor, lineColor);
      parent.targetLine.IsVisible(true);
    }

    public virtual Projectile CreateProjectile()
    {
      currentProjectile = this.ChaosInst<Projectile>(projectilePrefab,
          parent.arrowSpawn.position, Globals.GetRotationQuaternion(aimVector));
      currentProjectile.parentObject = parent.gameObject;
      currentProjectile.parentEntity = parent;
      currentProjectile.attackBox.SetAttackInfo(parent.skillCategory,
        parent.attackSkillID);
      currentProjectile.Show();
      // Hitbox and wall collider stay off while the arrow is held, so it can neither hit nor be
      // stopped before release. ReleaseProjectile switches them on.
      currentProjectile.attackBox.gameObject.SetActive(false);
      currentProjectile.wallCollider.gameObject.SetActive(false);
      return currentProjectile;
    }

    public virtual void HoldProjectile()
    {
      if (currentProjectile == null)
      {
        return;
      }

      currentProjectile.RefreshFlightTime();
      currentProjectile.transform.position = parent.arrowSpawn.position;
      currentProjectile.transform.localEulerAngles
        = Globals.GetRotationVector(aimVector);
    }

    public virtual void ReleaseProjectile()
    {
      if (currentProjectile == null)
      {
        return;
      }
      currentProjectile.moveVector = aimVector;
      // Knockback uses the flight direction.
      currentProjectile.attackBox.knockbackOverwriteVector = aimVector;
      currentProjectile.attackBox.gameObject.SetActive(true);
      currentProjectile.wallCollider.gameObject.SetActive(true);
      SoundManager.PlayAudioWithDistance("ArcherAttackRelease",
        parent.transform.position);
      // Subclass flight settings are applied after the colliders are on and before the shot sound.
      SetReleaseVars();

      if (shootAudioID != string.Empty)
      {
        SoundManager.PlayAudioWithDistance(shootAudioID, parent.transform.position);
      }
      // Moves Update from the three phases to HandleAttackExit.
      projectileReleased = true;
    }

    public virtual void SetReleaseVars()
    {
    }

    /// <summary>
    /// Works over later frames. First it waits until the current animation has fully played
    /// (AnimPlayed(1f)) and then plays Idle. On the following frames it exits once the attack-delay
    /// stopwatch has passed.
    /// </summary>
    public virtual void HandleAttackExit()
    {
      if (!shootAnimComplete)
      {
        if (!parent.anim.AnimPlayed(1f))
        {
          return;
        }

        shootAnimComplete = true;
        parent.anim.Play("Idle");
      }
      else
      {
        if (ChaosStopwatch.Check(attackDelayStopwatchID))
        {
          ExitTransition();
          return;
        }
      }
    }

    public override void OnEnter()
    {
      base.OnEnter();
      // NeutralArcherDoubleState sets this flag again after calling here.
      parent.enemySkillUseInProgress = false;

      currentProjectile = null;
      parent.targetLine.maxRange = targetLineRange;
      parent.targetLine.line.SetWidth(0.0625f, 0.0625f);
      flashRed = true;

      // All three stopwatches start now with cumulative lengths. With chargeTime 1, charging ends
      // at 1 s, release comes at 1 + 0.5·StdWindupTime, and exit is allowed 1.5·StdExitTime after
      // that.
      chargeDelay = StdWindupTime * 0.5f;
      attackDelay = StdExitTime * 1.5f;
      chargeStopwatchID = ChaosStopwatch.Begin(chargeTime);
      chargeDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay);
      attackDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay + attackDelay);

      // Aims before the arrow exists, so HoldProjectile returns early here.
      AimTowardsTarget();
      parent.anim.Play("AttackWindup");
      // Resets the line to transparent red after the FlashTargetLine call inside AimTowardsTarget,
      // so the fade starts from zero.
      lineColor = lineColorRed;
      lineColor.a = 0f;

      projectileCreated = false;
      projectileReleased = false;
      shootAnimComplete = false;
      drawSoundPlayed = false;
      lineLocked = false;
    }

    public override void Update()
    {
      // The arrow is created on the first Update, not in OnEnter. After that, each frame runs one
      // phase, chosen by which stopwatch has passed.
      if (!projectileCreated)
      {
        projectileCreated = true;
        CreateProjectile();
      }

      if (!projectileReleased)
      {
        // Searches at attackRadius·attackRangeModifier when the target or its transforms are gone.
        // If nothing is found the shot is abandoned, and OnExit destroys the unfired arrow.
        if (parent.closestTargetInfo == null
          || parent.closestTargetInfo.transform == null
          || parent.closestTargetInfo.hurtBoxTransform == null)
        {
          parent.UpdateTargetInfo(parent.attackRadius * attackRangeModifier, false);
        }

        if (parent.closestTargetInfo == null)
        {
          ExitTransition();
          return;
        }

        if (currentProjectile != null)
        {
          // The line follows the held arrow.
          parent.targetLine.transform.position =
            currentProjectile.transform.position;
        }

        // Charging projectile
        if (!ChaosStopwatch.Check(chargeStopwatchID))
        {
          // Other skills may take over while charging. When HandleExtraSkills returns true, this
          // frame stops here.
          if (parent.HandleExtraSkills())
          {
            return;
          }

          AimTowardsTarget();

          // play sound before full-charged
          if (!drawSoundPlayed
            && ChaosStopwatch.GetTimePercentage(chargeStopwatchID) > 0.25f)
          {
            drawSoundPlayed = true;
            windupAudio = SoundManager.PlayAudioWithDistance(
              "ArcherAttackWindup", parent.transform.position);
          }
        }
        // Charge delay before releasing projectile.
        else if (!ChaosStopwatch.Check(chargeDelayStopwatchID))
        {
          // Hold phase: the aim is no longer updated, and the line is turned opaque red once.
          if (!lineLocked)
          {
            lineLocked = true;
            lineColor = lineColorRed;
            lineColor.a = 1f;
            parent.targetLine.line.SetColors(lineColor, lineColor);
            parent.targetLine.IsVisible(true);
          }

          HoldProjectile();
        }
        // Releasing charged projectile
        else
        {
          // Runs once, because ReleaseProjectile sets projectileReleased. AttackRelease restarts
          // from its beginning.
          parent.targetLine.IsVisible(false);
          ReleaseProjectile();
          parent.anim.Play("AttackRelease", -1, 0f);
        }
      }
      else
      {
        HandleAttackExit();
      }
    }

    public override void OnExit()
    {
      base.OnExit();

      // An arrow that was never fired is destroyed when the state is left early.
      if (!projectileReleased
        && currentProjectile != null
        && currentProjectile.gameObject != null)
      {
        GameObject.Destroy(currentProjectile.gameObject);
      }

      parent.targetLine.IsVisible(false);

      if (windupAudio != null)
      {
        windupAudio.Stop();
      }

      windupAudio = null;
    }
  }
}
