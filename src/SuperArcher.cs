/*
 * A mini-boss archer enemy that builds a finite state machine with a single heavy shot, a
 * five-arrow spread shot, a dash that looses arrows while moving, a minion summon, and its hurt
 * and dead handling. Every state holds a reference to the owning SuperArcher and drives the same
 * shared parts: the bow arm transform, the arrow spawn point, one main target line and a five-slot
 * targetLines array. Attack states run in phases. They aim the bow arm and fade in warning lines
 * while charging, then lock the lines, then release the arrows and wait out an exit delay.
 * InitComponents must run before InitFSM, because the attack state's constructor reads
 * mainTargetLine.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// The scene object needs these children: BowArm with ArrowSpawn, Bow and Arm under it; LeftArm;
/// and TargetLines with a MainTargetLine child. The loops below index targetLines from 0 to 4, so
/// the array needs at least five slots.
/// </summary>
public class SuperArcher : MiniBoss{
    protected Transform bowArm;
    protected Transform arrowSpawn;
    protected TargetLine mainTargetLine;
    public TargetLine[] targetLines;
    /// <summary>
    /// The number of arrows and warning lines per volley. The arrays shootPositions and projArr are
    /// sized from it, and every loop over targetLines runs to it.
    /// </summary>
    private const int shotCount = 5;
    private const int halfShotCount = 2;
    /// <summary>
    /// The spread value passed to Globals.GetRotatedCircleVector together with the step i - 2. The
    /// five lines and arrows therefore get steps -2, -1, 0, 1 and 2 around the aim vector, and
    /// index 2 is the middle one.
    /// </summary>
    private const int shotSpreadVal = 24;

    /// <summary>
    /// This holder is re-parented away from the archer in InitComponents, so OnDestroy has to
    /// destroy it explicitly.
    /// </summary>
    protected Transform targetLinesTrans;
    /// <summary>
    /// The range that every warning line is reset to whenever SetTargetLineVisibility hides the
    /// lines. This undoes the shorter ranges set by the strafe state.
    /// </summary>
    protected float maxTargetLineLength = 30;

    #region Entity

      public override void Awake(){
        // The display name is assigned before base.Awake runs, so it is already set when the base
        // class initialises.
        bossDisplayName = TextManager.GetUIText("enemyName-minibossArcher");
        base.Awake();
      }

      public override void InitComponents () {
        base.InitComponents();

        bowArm = transform.Find("BowArm");
        arrowSpawn = bowArm.Find("ArrowSpawn");

        targetLinesTrans = transform.Find("TargetLines");
        mainTargetLine = targetLinesTrans.Find("MainTargetLine").GetComponent<TargetLine>();
        // Detaching the line holder from the archer keeps the warning lines from being carried
        // along when the archer dashes or flips. The lines are positioned in world space by the
        // states instead.
        targetLinesTrans.SetParent(transform.parent);
      }

      public override void InitAudio(){
        // The pitch range is set before base.InitAudio, which runs after these values are in
        // place.
        minPitch = 1.0f;
        maxPitch = 1.1f;
        base.InitAudio();
      }

      public override void InitFSM() {
        // Constructor arguments for skill states follow the order (req, priority, min, max,
        // cooldown). For example, the strafe state has requirement 0, priority 7, range 0 to 8 and
        // cooldown 5.
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));

        attackSkillID = "SuperArcherAttack";
        fsm.AddState(new SuperArcherAttackState("Attack", fsm, this, 0, 5));
        fsm.AddState(new SuperArcherStrafeState("SuperArcherStrafeShot", fsm, this, 0, 7, 0, 8.0f, 5.0f));
        // The spread shot's maximum range scales with attackRadius. That value must already be set
        // when InitFSM runs.
        fsm.AddState(new SuperArcherSpreadShotState("SuperArcherSpreadShot", fsm, this, 1, 3, 0, attackRadius * 1.5f, 6.0f));
        // Each summon wave spawns two "Archer" enemies, capped at two minions alive, with
        // healthAdded -100. They are tracked in this boss's summonedEnemies list.
        fsm.AddState(new SuperArcherSummonState("Summon", fsm, this, 2, 9, 0.0f, 50.0f, 20.0f){
          castingAnimName = "GroundSlam", enemyPrefabKey = "Archer", maxMinionCount = 2, 
          spawnCountPerWave = 2, healthAdded = -100, parentSummonsList = summonedEnemies
        });
        // The laser summon state is registered only when isFinalRoom is set at the time InitFSM
        // runs.
        if (isFinalRoom){
          fsm.AddState(new MiniBossLaserSummonState(fsm, this, "GroundSlam"));
        }
        fsm.AddState(new MiniBossReadyState("Ready", fsm, this){
          animName = "Cast"
        });
        fsm.AddState(new SuperArcherHurtState("Hurt", fsm, this));
        fsm.AddState(new SuperArcherDeadState("Dead", fsm, this));
        // The state change happens after every AddState call, so the default "Idle" state is
        // registered before it is entered.
        fsm.ChangeState(fsm.defaultStateName);
      }

      public override void Start() {
        base.Start();
        // Line of sight is checked against all walls and obstacles, the same mask the strafe dash
        // uses for its path probes.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
        // The five warning lines get a starting spread pointing upward before any attack aims
        // them.
        SetTargetLineVector(Vector2.up);

        // The same palette index is pushed into the material of each of the three arm and bow
        // sprites so they match the body's palette.
        transform.Find("LeftArm").GetComponent<SpriteRenderer>().material.SetFloat("_PaletteIndex", paletteIndex);
        bowArm.Find("Bow").GetComponent<SpriteRenderer>().material.SetFloat("_PaletteIndex", paletteIndex);
        bowArm.Find("Arm").GetComponent<SpriteRenderer>().material.SetFloat("_PaletteIndex", paletteIndex);
      }

      void OnDestroy(){
        // The line holder is no longer a child (see InitComponents), so without this it would
        // outlive the archer.
        if (targetLinesTrans != null && targetLinesTrans.gameObject != null){
          Destroy(targetLinesTrans.gameObject);
        }
      }

    #endregion

    #region Custom

      public void SetTargetLinePosition(Vector2 givenPosition){
        // All five lines share one origin. The spread comes only from their aim vectors.
        for (int i = 0; i < shotCount; i++){
          if (targetLines[i] != null){
            targetLines[i].transform.position = givenPosition;
          }
        }
      }

      public void SetTargetLineVector(Vector2 givenVector){
        for (int i = 0; i < shotCount; i++){
          if (targetLines[i] != null){
            // For example, i = 0 gets step -2 and i = 4 gets step 2, both with spread value 24
            // around givenVector.
            targetLines[i].aimVector = Globals.GetRotatedCircleVector(shotSpreadVal, i - 2, givenVector);
          }
        }
      }

      /// <summary>
      /// Passing no colour leaves each line's current colours unchanged; only visibility and, when
      /// hiding, range are touched. Null slots in targetLines are skipped.
      /// </summary>
      public void SetTargetLineVisibility(bool givenStatus, Color? givenColor = null){
        for (int i = 0; i < shotCount; i++){
          if (targetLines[i] == null) continue;

          targetLines[i].IsVisible(givenStatus);
          if (givenColor != null){
            targetLines[i].line.SetColors(givenColor.Value, givenColor.Value);
          }

          if (givenStatus == false){
            // Hiding restores the full range, so a line shortened to 5 by the strafe state starts
            // its next use at 30.
            targetLines[i].maxRange = maxTargetLineLength;
          }
        }
      }

      public void PlaySummonEffect(){
        Debug.Break();
      }

    #endregion

    /// <summary>
    /// Hides the main line and all five spread lines before the base hurt handling, so no warning
    /// stays on screen if an attack is interrupted.
    /// </summary>
    public class SuperArcherHurtState : MiniBossHurtState{
      public SuperArcher parent;
      public SuperArcherHurtState (string newName, FSM newFSM, SuperArcher newEnt): base (newName, newFSM, newEnt){
        parent = newEnt;
      }
      public override void OnEnter () {
        parent.mainTargetLine.IsVisible(false);
        parent.SetTargetLineVisibility(false);
        base.OnEnter();
      }
    }

    /// <summary>
    /// Hides every warning line before the base death handling, for the same reason as the hurt
    /// state.
    /// </summary>
    public class SuperArcherDeadState : MiniBossDeadState{
      public SuperArcher parent;
      public SuperArcherDeadState (string newName, FSM newFSM, SuperArcher newEnt): base (newName, newFSM, newEnt){
        parent = newEnt;
      }

      public override void OnEnter () {
        parent.mainTargetLine.IsVisible(false);
        parent.SetTargetLineVisibility(false);
        base.OnEnter();
      }
    }

    /// <summary>
    /// A dash skill that picks either a sideways strafe past the target or a retreat away from it.
    /// While the dash runs, five arrows are fired from positions laid out along the dash path. It
    /// can repeat itself up to maxStrafeCount times before finishing.
    /// </summary>
    public class SuperArcherStrafeState : SkillState{
      public SuperArcher parent;
      /// <summary>
      /// The interval between the five arrows. All five are fired within about 0.3 seconds of the
      /// dash starting.
      /// </summary>
      private float shotDelay = 0.0625f;
      private GameObject projectilePrefab;
      private Projectile currentProjectile;
      private Vector2 currentPosition;
      private Vector2 perpendVec;
      private Vector2 calcVector;
      private Vector2 calcPosition;
      private float calcDist;
      private Vector2 shootVector;
      private bool useStrafe;
      private bool strafeRight;
      private bool targetLinesActive;
      /// <summary>
      /// Filled once per entry by SetTargetLines from the archer's position before the dash. Arrows
      /// fire from these fixed world points, not from where the archer is at the moment of each
      /// shot.
      /// </summary>
      private Vector2[] shootPositions = new Vector2[shotCount];
      private int shotStopwatchID;
      private int shotCounter;
      private bool shotCompleted;
      private Vector2 dashStartPosition;
      private float dashRange = 7f;
      private Vector2 dashVector;
      private bool dashStarted;
      private bool dashCompleted;
      public NumVarStatMod dashSpeedMod;
      public NumVarStatMod dashDurationMod;
      private Vector3 armVector;
      /// <summary>
      /// strafeCounter counts the dashes in the current chain. A value of 0 means a new chain
      /// starts on the next OnEnter.
      /// </summary>
      private int maxStrafeCount;
      private int strafeCounter;

      public SuperArcherStrafeState(string newName, FSM newFSM, SuperArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD ) : base (newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true ) {
        parent = newEnt;
        requireLineOfSight = false;
        castingAnimName = "Dash";
        usePowerUpEffect = false;

        projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BaseArrow.prefab");
        // These stat mods raise dash speed and duration only while this state is active. OnEnter
        // adds them and OnExit removes them by ID.
        dashSpeedMod = new NumVarStatMod(name, 22f, 10);
        dashDurationMod = new NumVarStatMod(name, 0.25f, 10);
      }
      public override void OnEnter () {
        base.OnEnter();
        SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
        SoundManager.PlayAudioWithDistance("StandardSlam", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

        // Only the first dash of a chain rolls the repeat count and uses the longer windup.
        // Repeats use a shorter 0.85x windup.
        if (strafeCounter == 0){
          strafeCounter = 1;
          // The cast to int truncates. A difficulty of 0 gives 1 dash, 0.5 gives 2, 0.99 still
          // gives 2, and only 1.0 gives 3.
          maxStrafeCount = (int)Mathf.Lerp(1, 3, currentDiffValue);
          windupTime = StdWindupTime * 1.25f;
        }
        else{
          windupTime = StdWindupTime * 0.85f;
        }
        // The stopwatch is started after windupTime is chosen, so a repeat dash waits the shorter
        // windup.
        windupStopwatchID = ChaosStopwatch.Begin(windupTime);

        exitTime = StdExitTime * 1.25f;


        // With no target the dash vector is zero. useStrafe then keeps whatever value the previous
        // entry left.
        dashVector = parent.closestTargetInfo == null ? Vector2.zero : GetStrafeVector(parent.closestTargetInfo.transform.position);
        dashStarted = false;
        dashCompleted = false;

        shotCounter = 0;
        shotCompleted = false;

        SetTargetLines();
        targetLinesActive = true;

        parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
        parent.movement.dashDurationStat.AddMod(dashDurationMod);

        // Floor contact and the fall-prevention collider are turned off so the dash can cross
        // gaps. OnExit turns both back on.
        parent.ToggleFloorContact(false);
        parent.TogglePreventFallCollider(false);

        // When strafing the archer faces along the dash. When retreating it faces opposite the
        // dash, which is back toward the target.
        parent.FaceTarget((Vector3)((Vector2)parent.transform.position + dashVector * (useStrafe ? 1 : -1)));
        parent.anim.Play("Slide", -1, 1);
      }

      public override void ExecuteSkill () {
        // targetLinesActive is true only from OnEnter until the first ExecuteSkill call, so this
        // setup block runs once per dash.
        if (targetLinesActive){
          targetLinesActive = false;

          if (!useStrafe){
            parent.FaceTarget((Vector3)((Vector2)parent.transform.position + shootVector));
            if (parent.isFacingRight) parent.anim.Play("JumpAttackFront", -1, 0);
            else parent.anim.Play("JumpAttackBack", -1, 0);

            armVector = Globals.GetRotationVector(shootVector);
            // The arm angle is mirrored when facing left and then offset by 90. For example, a
            // rotation z of 30 while facing left becomes -30 + 90 = 60.
            if (!parent.isFacingRight) armVector.z *= -1;
            armVector.z += 90;
            parent.bowArm.localEulerAngles = armVector;
          }
          else{
            parent.anim.Play("JumpAttackFront", -1, 0);
            parent.FaceTarget((Vector3)((Vector2)parent.transform.position + shootVector));
            // While strafing, the arm points along the same perpendicular that SetTargetLines used
            // for shootVector.
            armVector = Globals.GetRotationVector(Globals.GetPerpendicular(dashVector, !strafeRight));
            if (!parent.isFacingRight) armVector.z *= -1;
            armVector.z += 90;
            parent.bowArm.localEulerAngles = armVector;
          }

          SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

          parent.movement.dashVector = dashVector;
          dashStarted = true;

          // Lines are made transparent and hidden here, then switched off one by one as each arrow
          // fires below.
          parent.SetTargetLineVisibility(false, Color.clear);
          PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(30, Globals.GetRotationVector(-dashVector).z, -1, -1, -1, parent.transform.position);
          // An interval stopwatch. Each Ready result fires the next arrow, and Done marks the
          // volley finished.
          shotStopwatchID = ChaosStopwatch.Begin(shotDelay, true, shotDelay, shotCount, 0);
        }

        switch (ChaosStopwatch.CheckInterval(shotStopwatchID, true)){
          case StopwatchState.Running:{
            break;
          }

          case StopwatchState.Ready:{
            // shotCounter indexes both shootPositions and targetLines, so at most shotCount Ready
            // results can be handled per entry.
            ShootArrow(shootPositions[shotCounter], shootVector);
            parent.targetLines[shotCounter].IsVisible(false);
            shotCounter++;
            break;
          }

          case StopwatchState.Done:{
            shotCompleted = true;
            break;
          }
        }

        // The state waits for both the five shots and the physical dash to finish, in either
        // order.
        if (shotCompleted && dashCompleted){
          parent.anim.Play("GroundSlam", -1, 1);

          // Re-entering this same state through the FSM runs OnEnter again with strafeCounter
          // above zero, which picks a new dash direction and the shorter windup.
          if (strafeCounter < maxStrafeCount){
            strafeCounter++;
            fsm.ChangeState(name, true);
            return;
          }

          base.ExecuteSkill();
          parent.AllowHurtState();
          // The counter is reset only when the whole chain ends, so the next use of the skill
          // starts a new chain and rolls maxStrafeCount again.
          strafeCounter = 0;
        }
      }

      public override void FixedUpdate () {
        if (dashStarted && !dashCompleted){
          // The dash is advanced in the physics step until DashToTarget reports it finished. Then
          // the dash direction is handed to normal movement with a value of 0.
          dashCompleted = parent.movement.DashToTarget();
          if (dashCompleted){
            parent.movement.moveVector = dashVector;
            parent.movement.MoveToMoveVector(0);
          }
        }
      }

      public override void ExitTransition () {
        base.ExitTransition();
        // Hurt reactions are blocked from the exit transition onward. ExecuteSkill re-allowed them
        // only at the end of the final dash.
        parent.AllowHurtState(false);
      }

      public override void OnExit () {
        base.OnExit();
        // Hidden lines are given red again so the next user of the shared lines does not start
        // from Color.clear.
        parent.SetTargetLineVisibility(false, Color.red);

        parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod.ID);
        parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);

        parent.ToggleFloorContact(true);
        parent.TogglePreventFallCollider(true);
      }

      /// <summary>
      /// Sets useStrafe and strafeRight as side effects, and both are read later by SetTargetLines
      /// and ExecuteSkill. A returned vector is normalised unless the target sits exactly on the
      /// archer.
      /// </summary>
      private Vector2 GetStrafeVector(Vector2 givenTargetLoc){
        useStrafe = true;
        strafeRight = Globals.RandBool;

        currentPosition = parent.transform.position;
        calcDist = Vector2.Distance(currentPosition, givenTargetLoc);
        // At 2.5 units or closer the strafe is skipped entirely. For example, a target 2 units
        // away goes straight to the retreat branch.
        if (calcDist > 2.5f) {
          calcVector = givenTargetLoc - currentPosition;
          perpendVec = Globals.GetPerpendicular(calcVector.normalized, strafeRight);
          // The aim point sits beside the target, offset perpendicular by the full distance. For a
          // target 4 units away, that point is 4 units to the side of it.
          calcPosition = givenTargetLoc + (perpendVec * calcVector.magnitude);

          calcVector = (calcPosition - currentPosition).normalized;
          calcPosition = currentPosition + (calcVector * dashRange);
          // The code takes a true IsLineClear result as a clear dashRange (7) path and dashes that
          // way; otherwise it tries the other side.
          if (Globals.IsLineClear(currentPosition, calcPosition, ChaosCollisions.layerAllWallAndObst)) {
            return calcVector;
          }

          // The first side was blocked, so the other side of the target is tried and strafeRight
          // is flipped to match.
          strafeRight = !strafeRight;
          calcPosition = givenTargetLoc - (perpendVec * calcVector.magnitude);
          calcVector = (calcPosition - currentPosition).normalized;
          calcPosition = currentPosition + (calcVector * dashRange);
          if (Globals.IsLineClear(currentPosition, calcPosition, ChaosCollisions.layerAllWallAndObst)) {
            return calcVector;
          }
        }

        // Neither strafe path was clear, or the target is too close, so the archer backs straight
        // away from the target.
        useStrafe = false;
        calcVector = (currentPosition - givenTargetLoc).normalized;
        // The space 3 units behind is probed with a 0.25-radius circle. If it is blocked, the dash
        // goes toward the target instead.
        if (Globals.IsCircleClear(currentPosition + (calcVector * 3f), 0.25f, ChaosCollisions.layerAllWallAndObst)) {
          return calcVector;
        }
        return -calcVector;
      }

      private void SetTargetLines() {
        // A strafe shoots sideways off the dash line. A retreat shoots back along the dash, at the
        // target.
        shootVector = useStrafe ? Globals.GetPerpendicular(dashVector, !strafeRight) : -dashVector;

        // The shot points start 2 units into the dash and step one unit along it, raised by one
        // unit. For example, i = 0 is 2 units ahead and i = 4 is 6 units ahead.
        dashStartPosition = ((Vector2)parent.transform.position) + (dashVector * 2);
        for (int i = 0; i < shotCount; i++){
          shootPositions[i] = dashStartPosition + dashVector * i + Vector2.up;

          if (parent.targetLines[i] == null) continue;
          // On a retreat, the even-indexed lines point forward at full range from half a unit in
          // front. The odd-indexed lines point backward and are shortened to 5.
          if (!useStrafe){
            if (i % 2 == 0){
              parent.targetLines[i].transform.position = parent.transform.position + Vector3.up + ((Vector3)shootVector * 0.5f);
              parent.targetLines[i].aimVector = shootVector;
              parent.targetLines[i].maxRange = parent.maxTargetLineLength;
            }
            else{
              parent.targetLines[i].transform.position = parent.transform.position + Vector3.up - ((Vector3)shootVector * 0.5f);
              parent.targetLines[i].aimVector = -shootVector;
              parent.targetLines[i].maxRange = 5f;
            }
          }
          else{
            parent.targetLines[i].transform.position = shootPositions[i];
            parent.targetLines[i].aimVector = shootVector;
            parent.targetLines[i].maxRange = parent.maxTargetLineLength;
          }
        }
        // All lines are shown in red at once, including the shortened backward ones.
        parent.SetTargetLineVisibility(true, Color.red);
      }

      private void ShootArrow(Vector2 givenPosition, Vector2 givenVector) {
        // The arrow's knockback follows the dash direction while strafing, and its flight
        // direction when retreating. Its move speed is doubled from the prefab value.
        currentProjectile = ChaosInst<Projectile>(projectilePrefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
        currentProjectile.parentObject = parent.gameObject;
        currentProjectile.parentEntity = parent;
        currentProjectile.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
        currentProjectile.Show();
        currentProjectile.moveVector = givenVector;
        currentProjectile.moveSpeed *= 2;
        currentProjectile.attackBox.knockbackOverwriteVector = useStrafe ? dashVector : givenVector;
        SoundManager.PlayAudioWithDistance("WhipSwing", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
      }
    }

    /// <summary>
    /// A five-arrow fan shot. The arrows are created inert at the bow, held in a fan while the
    /// archer tracks the target, and released together after the aim locks.
    /// </summary>
    public class SuperArcherSpreadShotState : SkillState{
      public SuperArcher parent;
      public GameObject projectilePrefab;
      private Projectile currProj;
      private Projectile[] projArr = new Projectile[shotCount];
      private Vector2 currentPosition;
      private Vector2 currentVector;
      public bool projectileCreated;
      public bool projectileReleased;
      public Vector3 aimVector;
      public Vector3 armVector;
      public int chargeStopwatchID;
      public float chargeTimePercentage;
      public float chargeTime;
      public float chargeDelay;
      public int chargeDelayStopwatchID;
      public float attackDelay;
      public int attackDelayStopwatchID;
      public float attackRangeModifier = 2f;
      public Color lineColor;
      public Color lineColorRed;
      public Color lineColorFlash;
      public float lineWidth;
      public float targetLineMaxOpacity = 0.6f;
      public bool drawSoundPlayed;
      public bool shootAnimComplete;
      public string shootAudioID = string.Empty;
      public float flashThreshold = 0.8f;
      public float flashTime = 0.02f;
      private ChaosQuickStopwatch flashTimer;
      private bool flashRed = true;
      private AudioSource windupAudio;
      private TargetInfo lockedTargetInfo;
      private bool lineLocked;

      public SuperArcherSpreadShotState (string newName, FSM newFSM, SuperArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD ) : base (newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true ) {
        parent = newEnt;

        // The red line colour starts fully transparent and fades in with charge progress.
        lineColorRed = new Color(0.8f, 0f, 0f, 0f);
        lineColorFlash = new Color(1f, 1f, 1f, 0.75f);
        lineColor = lineColorRed;
        usePowerUpEffect = false;
        projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BaseArrow.prefab");
        shootAudioID = "WindArrowEnd";
      }

      #region Spear

        /// <summary>
        /// The arm and aim vector update only when the target and its hurt box still exist.
        /// Otherwise the previous aimVector is reused. The held arrows are re-placed on every call,
        /// even when neither update flag is set.
        /// </summary>
        private Vector3 AimTowardsTarget(bool updateAimVector = true, bool updateTargetLine = true){
          bool validTarget = parent.closestTargetInfo != null && parent.closestTargetInfo.transform != null && parent.closestTargetInfo.hurtBoxTransform != null;

          if (updateAimVector){
            if (validTarget){
              parent.FaceTarget(parent.closestTargetInfo.transform.position, parent.animFacingDirections);
              aimVector = (parent.closestTargetInfo.hurtBoxTransform.position - parent.bowArm.transform.position).normalized;

              armVector = Globals.GetRotationVector(aimVector);
              // This uses the same mirror-and-offset arm rotation as the strafe state.
              if (!parent.isFacingRight) armVector.z *= -1;

              armVector.z += 90;
              parent.bowArm.localEulerAngles = armVector;
            }
          }

          if (updateTargetLine){
            chargeTimePercentage = ChaosStopwatch.GetTimePercentage(chargeStopwatchID);
            parent.SetTargetLineVector(aimVector);

            // From 80% charge the line blinks. Each time the flash timer stops, the colour swaps
            // between solid red and translucent white, and the timer restarts.
            if (chargeTimePercentage >= flashThreshold){
              if (flashTimer == null){
                flashTimer = new ChaosQuickStopwatch(flashTime);
                flashTimer.IsRunning = true;
                lineColor.a = 1;
              }
              else{
                if (!flashTimer.IsRunning){
                  if (flashRed){
                    lineColor = lineColorRed;
                    lineColor.a = 1;
                    flashRed = false;
                  }
                  else{
                    flashRed = true;
                    lineColor = lineColorFlash;
                  }

                  flashTimer.IsRunning = true;
                }
              }
            }
            else {
              // Below the flash threshold, opacity grows linearly. At 50% charge, alpha is 0.6 ×
              // 0.5 = 0.3.
              lineColor.a = targetLineMaxOpacity * chargeTimePercentage;
            }

            parent.SetTargetLineVisibility(true, lineColor);
          }

          HoldProjectiles();
          return aimVector;
        }

        /// <summary>
        /// Called once per entry from Update. Each arrow is placed one aim-unit out along its fan
        /// direction from the arrow spawn.
        /// </summary>
        private void CreateProjectiles(){
          currentPosition = parent.arrowSpawn.position;
          for (int i = 0; i < shotCount; i++){
            currentVector = Globals.GetRotatedCircleVector(shotSpreadVal, i - 2, aimVector);
            currProj = ChaosInst<Projectile>(projectilePrefab, currentPosition + currentVector, Globals.GetRotationQuaternion(currentVector));
            currProj.parentObject = parent.gameObject;
            currProj.parentEntity = parent;
            currProj.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currProj.Show();

            // The hit box and wall collider are turned off so the held arrows neither damage nor
            // stop on walls before release.
            currProj.attackBox.gameObject.SetActive(false);
            currProj.wallCollider.gameObject.SetActive(false);

            projArr[i] = currProj;
          }
        }

        /// <summary>
        /// Null slots are skipped. RefreshFlightTime is called each frame so the held arrows do not
        /// use up their flight time before release.
        /// </summary>
        private void HoldProjectiles(){
          currentPosition = parent.arrowSpawn.position;
          for (int i = 0; i < shotCount; i++){
            if (projArr[i] == null) continue;
            currentVector = Globals.GetRotatedCircleVector(shotSpreadVal, i - 2, aimVector);
            currProj = projArr[i];
            currProj.transform.position = currentPosition + currentVector;
            currProj.RefreshFlightTime(false);
            currProj.transform.localEulerAngles = Globals.GetRotationVector(currentVector);
          }
        }

        /// <summary>
        /// Each arrow flies along its own fan direction at double speed and is set not to disable
        /// on hit.
        /// </summary>
        private void ReleaseProjectiles(){
          for (int i = 0; i < shotCount; i++){
            if (projArr[i] == null) continue;
            currentVector = Globals.GetRotatedCircleVector(shotSpreadVal, i - 2, aimVector);
            currProj = projArr[i];
            currProj.moveVector = currentVector;
            currProj.moveSpeed *= 2;
            currProj.attackBox.knockbackOverwriteVector = currentVector;
            currProj.attackBox.gameObject.SetActive(true);
            currProj.wallCollider.gameObject.SetActive(true);
            currProj.disableOnHit = false;
            PoolManager.GetPoolItem<DashAirBurst>().Burst((Vector2)currProj.transform.position + (currentVector * 0.25f), currentVector, true);
          }

          SoundManager.PlayAudioWithDistance("ArcherAttackRelease", parent.transform.position);
          // The extra release sound plays only when shootAudioID is non-empty. The constructor
          // sets it to "WindArrowEnd".
          if (shootAudioID != string.Empty){
            SoundManager.PlayAudioWithDistance(shootAudioID, parent.transform.position);
          }

          projectileReleased = true;
          PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(30, Globals.GetRotationVector(-aimVector).z, -1, -1, -1, parent.transform.position + (Vector3.up * 0.25f));
        }

        /// <summary>
        /// Used on exit when the arrows were never released, so held, inert arrows are reset rather
        /// than left in place.
        /// </summary>
        private void ResetProjectiles() {
          for (int i = 0; i < shotCount; i++){
            if (projArr[i] != null){
              projArr[i].ResetProjectile();
            }
          }
        }

      #endregion

      /// <summary>
      /// This runs in two stages. First it waits for the release animation to play once, then
      /// switches to Idle and re-allows hurt. After that it waits for the attack-delay stopwatch
      /// before leaving.
      /// </summary>
      private void HandleAttackExit(){
        if (!shootAnimComplete){
          if (!parent.anim.AnimPlayed(1)) return;

          shootAnimComplete = true;
          parent.anim.Play("Idle");
          parent.AllowHurtState();
        }
        else{
          if (ChaosStopwatch.Check(attackDelayStopwatchID)){
            ExitTransition();
            return;
          }
        }
      }

      /// <summary>
      /// flashRed is reset so every charge starts its blink on red.
      /// </summary>
      public override void OnEnter () {
        base.OnEnter();
        flashRed = true;

        windupTime = StdWindupTime;
        // With a windup of 1, charging ends at 1.25, the lock phase ends at 2.25, and exit is
        // allowed at 2.25 plus 1.5 × StdExitTime.
        chargeTime = windupTime * 1.25f;
        chargeDelay = windupTime;
        attackDelay = StdExitTime * 1.5f;

        // All three stopwatches start now with cumulative durations, so each one marks the end of
        // a phase measured from entry.
        chargeStopwatchID = ChaosStopwatch.Begin(chargeTime);
        chargeDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay);
        attackDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay + attackDelay);

        AimTowardsTarget();

        parent.anim.Play("AttackWindup");

        SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);

        lineColor = lineColorRed;
        lineColor.a = 0;
        projectileCreated = false;
        projectileReleased = false;
        shootAnimComplete = false;
        drawSoundPlayed = false;
        lineLocked = false;
      }

      /// <summary>
      /// Update runs three phases in order: charge (aim and fade the lines), lock (solid red lines
      /// and frozen aim), then release. After release it only handles the exit.
      /// </summary>
      public override void Update () {
        if (!projectileCreated){
          projectileCreated = true;
          CreateProjectiles();
        }

        if (!projectileReleased){
          // If the target was lost, a new one is searched for within twice the attack radius.
          if (parent.closestTargetInfo == null || parent.closestTargetInfo.transform == null || parent.closestTargetInfo.hurtBoxTransform == null){
            parent.UpdateTargetInfo(parent.attackRadius * attackRangeModifier);
          }

          // With no target even after the search, the state tries to leave. ExitTransition still
          // waits on the animation.
          if (parent.closestTargetInfo == null){
            ExitTransition();
            return;
          }

          // All five lines are moved to the arrow spawn every frame, so they follow the bow even
          // during the lock phase.
          parent.SetTargetLinePosition((Vector2)parent.arrowSpawn.position);
          if (!ChaosStopwatch.Check(chargeStopwatchID)){
            AimTowardsTarget();
            // The draw sound starts once, after a quarter of the charge. Its AudioSource is kept
            // so OnExit can cut it off.
            if (!drawSoundPlayed && ChaosStopwatch.GetTimePercentage(chargeStopwatchID) > 0.25f){
              drawSoundPlayed = true;
              windupAudio = SoundManager.PlayAudioWithDistance("ArcherAttackWindup", parent.transform.position);
            }
          }
          else if (!ChaosStopwatch.Check(chargeDelayStopwatchID)){
            // On the first lock frame the lines turn solid red. After that, only the arrows are
            // held and the aim stays frozen.
            if (!lineLocked){
              lineLocked = true;
              lineColor = lineColorRed;
              lineColor.a = 1;
              parent.SetTargetLineVisibility(true, lineColor);
            }
            HoldProjectiles();
          }
          else{
            // This branch runs on a single frame, because ReleaseProjectiles sets
            // projectileReleased and later frames go to HandleAttackExit.
            parent.SetTargetLineVisibility(false, Color.clear);
            ReleaseProjectiles();
            parent.anim.Play("AttackRelease", -1, 0);
          }
        }
        else{
          HandleAttackExit();
        }
      }

      public override void OnExit () {
        base.OnExit();

        // Arrows still held when the state ends are reset rather than left hanging at the bow.
        if (!projectileReleased) ResetProjectiles();
        parent.SetTargetLineVisibility(false, Color.clear);

        if (windupAudio != null){
          windupAudio.Stop();
          windupAudio = null;
        }
      }

      /// <summary>
      /// Leaving is deferred until the animation has played 2.5 times by AnimPlayed's measure.
      /// Until then this call does nothing and is retried on later frames.
      /// </summary>
      public override void ExitTransition () {
        if (parent.anim.AnimPlayed(2.5f)){
          parent.AllowHurtState(false);
          base.ExitTransition();
        }
      }
    }
    /// <summary>
    /// A single heavy arrow shot using only mainTargetLine. Its methods are virtual so subclasses
    /// can change the projectile prefab and the phase behaviour.
    /// </summary>
    public class SuperArcherAttackState : SkillState{
      public SuperArcher parent;
      public GameObject projectilePrefab;
      public Projectile currentProjectile;
      public bool projectileCreated;
      public bool projectileReleased;
      public Vector3 aimVector;
      public Vector3 armVector;

      public float attackRangeModifier = 2f;
      public int chargeStopwatchID;
      public float chargeTimePercentage;
      public float chargeTime = 1f;
      public float chargeDelay;
      public int chargeDelayStopwatchID;
      public float attackDelay;
      public int attackDelayStopwatchID;
      public Color lineColor;
      public Color lineColorRed;
      public Color lineColorFlash;
      public float lineWidth;
      public float targetLineMaxWidth = 7f;
      public float targetLineMaxOpacity = 0.6f;
      public float targetLineRange = -1;
      public bool lineLocked;
      public bool drawSoundPlayed;
      public bool shootAnimComplete;
      public string shootAudioID = string.Empty;
      public float flashThreshold = 0.8f;
      public float flashTime = 0.025f;
      private ChaosQuickStopwatch flashTimer;
      private bool flashRed = true;
      private AudioSource windupAudio;
      private TargetInfo lockedTargetInfo;

      public SuperArcherAttackState (string newName, FSM newFSM, SuperArcher newParent, int newReq = 0, int newPriority = 5, 
        float newMin = 0, float newMax = 0, float newCD = 0, bool autoUse = false ) : base (newName, newFSM, newParent, newReq, newPriority, newMin, newMax, newCD, autoUse ) {
        parent = newParent;

        lineColorRed = new Color(0.8f, 0f, 0f, 0f);
        lineColorFlash = new Color(1f, 1f, 1f, 0.75f);
        lineColor = lineColorRed;

        // This reads mainTargetLine at construction time, so InitComponents must have run before
        // InitFSM. The value is restored on every OnEnter.
        targetLineRange = parent.mainTargetLine.maxRange;

        SetVars();
        usePowerUpEffect = false;
      }

      /// <summary>
      /// Called from the constructor. An override therefore runs before the derived constructor
      /// body.
      /// </summary>
      public virtual void SetVars(){
        projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ArrowLarge.prefab");
      }

      #region Spear

        public virtual Vector3 AimTowardsTarget(bool updateAimVector = true, bool updateTargetLine = true, bool updateTargetLineWidth = true){
          bool validTarget = parent.closestTargetInfo != null && parent.closestTargetInfo.transform != null && parent.closestTargetInfo.hurtBoxTransform != null;

          if (updateAimVector){
            if (validTarget){
              parent.FaceTarget(parent.closestTargetInfo.transform.position, parent.animFacingDirections);
              aimVector = (parent.closestTargetInfo.hurtBoxTransform.position - parent.bowArm.transform.position).normalized;

              armVector = Globals.GetRotationVector(aimVector);
              if (!parent.isFacingRight) armVector.z *= -1;

              armVector.z += 90;
              parent.bowArm.localEulerAngles = armVector;
            }
          }

          if (updateTargetLine){
            chargeTimePercentage = ChaosStopwatch.GetTimePercentage(chargeStopwatchID);
            // Only the main line is aimed here. The five spread lines are not touched by this
            // state.
            parent.mainTargetLine.aimVector = aimVector;

            if (chargeTimePercentage >= flashThreshold){
              if (flashTimer == null){
                flashTimer = new ChaosQuickStopwatch(flashTime);
                flashTimer.IsRunning = true;
                lineColor.a = 1;
              }
              else{
                if (!flashTimer.IsRunning){
                  if (flashRed){
                    lineColor = lineColorRed;
                    lineColor.a = 1;
                    flashRed = false;
                  }
                  else{
                    flashRed = true;
                    lineColor = lineColorFlash;
                  }

                  flashTimer.IsRunning = true;
                }
              }
            }
            else {
              lineColor.a = targetLineMaxOpacity * chargeTimePercentage;
            }

            parent.mainTargetLine.line.SetColors(lineColor, lineColor);
            parent.mainTargetLine.IsVisible(true);
          }

          HoldProjectile();
          return aimVector;
        }

        public virtual Projectile CreateProjectile(){
          // The arrow is spawned 1.33 units out from the arrow spawn. From then on, HoldProjectile
          // keeps it 1.33 units along aimVector.
          currentProjectile = ChaosInst<Projectile>(projectilePrefab, (Vector2)parent.arrowSpawn.position + targetVector * 1.33f, 
            Globals.GetRotationQuaternion(aimVector));
          currentProjectile.parentObject = parent.gameObject;
          currentProjectile.parentEntity = parent;
          currentProjectile.attackBox.SetAttackInfo(parent.skillCategory, parent.attackSkillID, 1);
          currentProjectile.Show();

          currentProjectile.attackBox.gameObject.SetActive(false);
          currentProjectile.wallCollider.gameObject.SetActive(false);
          currentProjectile.disableOnHit = false;
          // The flight time is refreshed on every hold and again at release, so this 0.5 counts
          // from the moment of release.
          currentProjectile.flyTime = 0.5f;
          currentProjectile.moveSpeed *= 2;

          return currentProjectile;
        }

        public virtual void HoldProjectile(){
          if (currentProjectile == null) return;
          currentProjectile.transform.position = parent.arrowSpawn.position + aimVector * 1.33f;
          currentProjectile.RefreshFlightTime(false);
          currentProjectile.transform.localEulerAngles = Globals.GetRotationVector(aimVector);
        }

        /// <summary>
        /// Activates the hit box and wall collider and sends the arrow along the locked aimVector.
        /// goThroughWalls is cleared at release.
        /// </summary>
        public virtual void ReleaseProjectile(){
          if (currentProjectile == null) return;

          currentProjectile.moveVector = aimVector;
          currentProjectile.attackBox.knockbackOverwriteVector = aimVector;
          currentProjectile.attackBox.gameObject.SetActive(true);
          currentProjectile.wallCollider.gameObject.SetActive(true);

          SoundManager.PlayAudioWithDistance("ArcherAttackRelease", parent.transform.position);
          SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position, null, 24f, -1f, Random.Range(1.1f, 1.2f));

          currentProjectile.RefreshFlightTime(false);
          currentProjectile.goThroughWalls = false;
          projectileReleased = true;
          PoolManager.GetPoolItem<DashAirBurst>().Burst(currentProjectile.transform.position + (aimVector * 0.25f), aimVector);
          PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(30, Globals.GetRotationVector(-aimVector).z, -1, -1, -1, parent.transform.position + (Vector3.up * 0.25f));
        }
      #endregion
      public virtual void HandleAttackExit(){
        if (!shootAnimComplete){
          if (!parent.anim.AnimPlayed(1)) return;

          shootAnimComplete = true;
          parent.anim.Play("Idle");
          parent.AllowHurtState();
        }
        else{
          if (ChaosStopwatch.Check(attackDelayStopwatchID)){
            ExitTransition();
            return;
          }
        }
      }

      public override void OnEnter () {
        base.OnEnter();
        // enemySkillUseInProgress is cleared on entry, which HandleExtraSkills may read during the
        // charge.
        parent.enemySkillUseInProgress = false;
        currentProjectile = null;
        // The main line's range and width are reset each time because other code can change the
        // shared main line.
        parent.mainTargetLine.maxRange = targetLineRange;
        parent.mainTargetLine.line.SetWidth(0.125f, 0.125f);
        flashRed = true;

        windupTime = StdWindupTime;
        // With a windup of 1, charging ends at 1, the lock ends at 2, and exit is allowed at 2
        // plus 1.375 × StdExitTime.
        chargeTime = windupTime;
        chargeDelay = windupTime;
        attackDelay = StdExitTime * 1.375f;

        chargeStopwatchID = ChaosStopwatch.Begin(chargeTime);
        chargeDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay);
        attackDelayStopwatchID = ChaosStopwatch.Begin(chargeTime + chargeDelay + attackDelay);

        AimTowardsTarget();

        parent.anim.Play("AttackWindup");

        lineColor = lineColorRed;
        lineColor.a = 0;
        projectileCreated = false;
        projectileReleased = false;
        shootAnimComplete = false;
        drawSoundPlayed = false;
        lineLocked = false;
      }

      public override void Update () {
        if (!projectileCreated){
          projectileCreated = true;
          CreateProjectile();
        }

        if (!projectileReleased){
          if (parent.closestTargetInfo == null || parent.closestTargetInfo.transform == null || parent.closestTargetInfo.hurtBoxTransform == null){
            parent.UpdateTargetInfo(parent.attackRadius * attackRangeModifier);
          }

          if (parent.closestTargetInfo == null){
            ExitTransition();
            return;
          }

          // The main line starts at the held arrow so the warning tracks its tip.
          if (currentProjectile != null) parent.mainTargetLine.transform.position = currentProjectile.transform.position;
          if (!ChaosStopwatch.Check(chargeStopwatchID)){
            // During the charge, another skill can take over. When HandleExtraSkills returns true,
            // this frame ends without aiming.
            if (parent.HandleExtraSkills(true, false)) return;
            AimTowardsTarget();

            if (!drawSoundPlayed && ChaosStopwatch.GetTimePercentage(chargeStopwatchID) > 0.25f){
              drawSoundPlayed = true;
              windupAudio = SoundManager.PlayAudioWithDistance("ArcherAttackWindup", parent.transform.position);
            }
          }
          else if (!ChaosStopwatch.Check(chargeDelayStopwatchID)){
            if (!lineLocked){
              lineLocked = true;
              lineColor = lineColorRed;
              lineColor.a = 1;
              parent.mainTargetLine.line.SetColors(lineColor, lineColor);
              parent.mainTargetLine.IsVisible(true);
            }
            HoldProjectile();
          }
          else{
            parent.mainTargetLine.IsVisible(false);
            ReleaseProjectile();
            parent.anim.Play("AttackRelease", -1, 0);
          }
        }
        else{
          HandleAttackExit();
        }
      }

      public override void OnExit () {
        base.OnExit();

        // An arrow that was created but never fired is destroyed outright, not reset.
        if (!projectileReleased && currentProjectile != null && currentProjectile.gameObject != null){
          Object.Destroy(currentProjectile.gameObject);
        }

        parent.mainTargetLine.IsVisible(false);

        if (windupAudio != null){
          windupAudio.Stop();
        }
        windupAudio = null;
      }

      public override void ExitTransition () {
        // This state exits after one play of the animation, compared with 2.5 in the spread shot.
        if (parent.anim.AnimPlayed(1)){
          parent.AllowHurtState(false);
          base.ExitTransition();
        }
      }
    }
    /// <summary>
    /// Adds a one-time visual and sound hit, plus a camera shake, on top of the base summon
    /// behaviour.
    /// </summary>
    public class SuperArcherSummonState : MiniBossSummonState{
      public SuperArcher parent;
      private bool summonEffectPlayed;

      public SuperArcherSummonState (string newName, FSM newFSM, SuperArcher newEnt, int newReq, int newPriority, float newMin, 
      float newMax, float newCD, bool newAuto = true): base (newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto){
        parent = newEnt;
      }

      public override void OnEnter () {
        base.OnEnter();
        summonEffectPlayed = false;
        // The casting animation starts 30% of the way in, which shortens the lead-up to the slam.
        parent.anim.Play(castingAnimName, -1, 0.3f);
      }

      public override void Update () {
        base.Update();
        // The effect fires once per entry, on the first frame the animation passes 0.6.
        if (!summonEffectPlayed && parent.anim.AnimPlayed(0.6f)){
          PoolManager.GetPoolItem<DustEmitter>().EmitCircle(180, 0.05f, -1, -1, parent.transform.position);
          SoundManager.PlayAudioWithDistance("GroundSlam", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
          CameraController.ShakeCamera(0.7f);
          summonEffectPlayed = true;
        }
      }
    }
  }
