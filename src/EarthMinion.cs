/*
 * An earth minion attacks by leaping. After a short windup it is thrown toward a point beyond its
 * target. Once that throw starts falling it is thrown again, quickly, down onto the target point,
 * and its landing spawns an EarthExplosion. InitFSM pairs shared minion states with
 * EarthMinionAttackState. That state drives the ThrownItem, listens for its landing, and returns
 * to Idle after atkWinddownTime. Empowered minions repeat the leap once with a level-2 explosion.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class EarthMinion : BasicMinion
{
  #region Setup

  private static GameObject prefab;

  public static GameObject Prefab {
    get {
      // Loads the prefab from the bundle on first access and reuses the cached object after that.
      return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/EarthMinion.prefab"));
    }
  }

  public Transform bgSpriteTrans;
  public SpriteRenderer bgSpriteRenderer;
  public SpriteRenderer coreSpriteRenderer;
  public Collider2D attackCollider;
  public ThrownItem thrownItem;

  private float throwHeight = 5f;
  private float baseFlightTime = 0.75f;

  private float atkWindupTime = 0.125f;
  private float atkWinddownTime = 1f;

  #endregion

  #region State Machine

  public override void Awake() {
    base.Awake();
    // Replaces the renderer set by base.Awake with the rock sprite, which later effects and throws
    // use.
    spriteRenderer = transform.Find("AllySprite/RockSprite").GetComponent<SpriteRenderer>();
  }

  public override void Start() {
    base.Start();

    if (isEnemy)
      atkWinddownTime = 2f;
  }

  public override void InitFSM() {
    fsm = new FSM();
    fsm.defaultStateName = "Idle";

    fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
    fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
    fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run" });

    fsm.AddState(new EarthMinionAttackState("Attack", fsm, this));

    fsm.AddState(new FrozenState("Frozen", fsm, this));
    fsm.AddState(new MinionHurtState("Hurt", fsm, this));

    fsm.AddState(new MinionDeadState("Dead", fsm, this) { deadAudioID = "EarthExplosionShort" });

    fsm.ChangeState(fsm.defaultStateName);
  }

  public class EarthMinionAttackState : State<EarthMinion>
  {
    #region Constructors

    public EarthMinionAttackState(string newName, FSM newFSM,EarthMinion newEnt) : base(newName, newFSM, newEnt) { }

    #endregion

    #region Runtime Vars

    EarthExplosion currentEX;

    int windStopwatchID;
    int exitStopwatchID;

    float exitLerpValue;

    Vector2 targetPos;
    Transform targetTrans;

    bool windupComplete;
    bool fallStarted;

    bool formEffectPlayed;

    bool recoverAnimPlayed;

    bool empDoubleUp;

    bool toggleDuration;

    #endregion

    #region State Functions

    public override void OnEnter() {
      windStopwatchID = ChaosStopwatch.Begin(parent.atkWindupTime);
      windupComplete = false;
      fallStarted = false;

      formEffectPlayed = false;
      recoverAnimPlayed = false;

      empDoubleUp = false;

      ToggleObjects(true);

      // With no target the minion aims at its own position.
      targetTrans = parent.closestTargetInfo != null ? parent.closestTargetInfo.transform : parent.transform;
      // Remembers whether a summon duration was running, so it can be paused while airborne and
      // restored on landing or exit.
      toggleDuration = parent.useSummonDuration;

      // Removing before adding keeps a single subscription when the state is re-entered.
      parent.thrownItem.onLandingEventHandlers -= HandleLanding;
      parent.thrownItem.onLandingEventHandlers += HandleLanding;
    }

    private void SetThrowVars(bool isSecondThrow = false) {
      parent.thrownItem.throwHeight = parent.throwHeight;

      if (isSecondThrow) {
        // The second throw takes 0.15 of the base flight time, 0.1125 seconds with the defaults.
        // It starts from the sprite's current offset and uses a falling threshold of 0.
        parent.thrownItem.baseFlightTime = parent.baseFlightTime * 0.15f;
        parent.thrownItem.isFallingThreshold = 0f;
        parent.thrownItem.spriteStartPosition = parent.spriteRenderer.transform.localPosition;
      }
      else {
        parent.thrownItem.baseFlightTime = parent.baseFlightTime;
        parent.thrownItem.isFallingThreshold = 0.5f;
      }

      // Hurt box and floor collider stay off during every throw.
      ToggleObjects(false);
    }

    public override void Update() {
      if (!windupComplete) {
        if (ChaosStopwatch.Check(windStopwatchID)) {
          windupComplete = true;
          exitStopwatchID = ChaosStopwatch.Begin(parent.atkWinddownTime);

          SetThrowVars();

          // The target is randomised within a unit circle, and the first throw aims at 2 ×
          // targetPos − position. For example, from (0,0) toward (3,0) it aims at (6,0).
          targetPos = Random.insideUnitCircle + (targetTrans == null ? (Vector2)parent.transform.position : (Vector2)targetTrans.position);
          parent.thrownItem.ThrowToTargetVector(targetPos + (targetPos - (Vector2)parent.transform.position));

          // Sorts on the UI layer while airborne. HandleLanding restores the Actor layer.
          parent.SetSortingLayer("UI");

          if (toggleDuration)
            parent.useSummonDuration = false;
        }

        return;
      }

      // Progress runs from 0 to 1 over the winddown timer, which started when the windup ended.
      exitLerpValue = ChaosStopwatch.GetTimePercentage(exitStopwatchID);

      if (exitLerpValue >= 1f) {
        fsm.ChangeState(fsm.defaultStateName);
        return;
      }

      // The recover clip starts at 65% of the winddown, 0.65 seconds by default. In that frame the
      // fall check is skipped and runs on the next one.
      if(!recoverAnimPlayed && exitLerpValue >= 0.65f) {
        recoverAnimPlayed = true;
        parent.anim.Play("Recover", -1, 0f);
      }
      else if(!fallStarted && parent.thrownItem.isFalling) {
        fallStarted = true;
        SetThrowVars(isSecondThrow: true);
        // When the first throw begins to fall, the minion is thrown again straight down onto the
        // real target point.
        parent.thrownItem.ThrowToTargetVector(targetPos);
      }

      // The form animation and effect play once, at a third of the first throw and before any
      // fall.
      if (!fallStarted && !formEffectPlayed && parent.thrownItem.PercentComplete >= 0.33f) {
        formEffectPlayed = true;
        parent.anim.Play("Form", -1, 0f);

        if (parent.spriteRenderer == null) return; //dunno how this is happening but just being safe

        PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(5, parent.spriteRenderer.transform.position,
            RockDebrisEmitter.SmallFormEffect, followTransform: parent.spriteRenderer.transform);
      }

    }

    public override void OnExit() {
      if (toggleDuration)
        parent.useSummonDuration = true;

      parent.attackCollider.enabled = false;

      ToggleObjects(true);

      parent.thrownItem.onLandingEventHandlers -= HandleLanding;
    }

    #endregion

    private void HandleLanding() {
      if (toggleDuration)
        parent.useSummonDuration = true;

      parent.SetSortingLayer("Actor");
      parent.anim.Play("Land", -1, 0);

      Vector2 exPos = parent.transform.position;
      currentEX = Globals.ChaosInst<EarthExplosion>(EarthExplosion.Prefab, null, exPos);
      // The level passed here is 2 on the empowered repeat and 1 otherwise.
      currentEX.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID, empDoubleUp ? 2 : 1, false);
      currentEX.attackBox.collider.enabled = true;
      // The explosion is set up for an immediate single hit with no waves, no spikes and no
      // casting circle.
      currentEX.warmUpTime = 0;
      currentEX.waveCount = 0;
      currentEX.spikeCount = 0;
      currentEX.spawnRange = 1.75f;
      currentEX.attackRadius = 2.5f;
      currentEX.emitCountOverride = 4;
      currentEX.emitRadiusOverride = 1.75f;
      currentEX.showCastingCircle = false;

      SoundManager.PlayAudioWithDistance("EarthExplosion", exPos);
      PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, exPos);

      if (parent.isEmpowered && !empDoubleUp) {
        // Re-enters this same state to repeat the leap.
        fsm.ChangeState(name, true);
        // This flag is set after the re-entry because OnEnter resets it. The second landing then
        // uses level 2 and stops any further repeat.
        empDoubleUp = true;
			}

      ToggleObjects(true);
    }

    private void ToggleObjects(bool givenStatus) {
      parent.hurtBoxCollider.enabled = givenStatus;
      parent.floorCollider.enabled = givenStatus;
    }
  }
  #endregion

  #region Utility

  public override void PlaySpawnEffect(Vector2 givenPosition) {
    SoundManager.PlayAudioWithDistance("BoulderShield", givenPosition);
    // Plays the boulder sound at the given position, but the particles follow the sprite's
    // position.
    PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(10, spriteRenderer.transform.position, RockFormEffect.MedSettings);
  }

  private void SetSortingLayer(string newLayer = "Actor") {
    // Only the background and core renderers change layer.
    bgSpriteRenderer.sortingLayerName = newLayer;
    coreSpriteRenderer.sortingLayerName = newLayer;
  }

  public override void DestroyMinion() {
    // Debris is emitted at the sprite before base.DestroyMinion runs.
    PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(5, spriteRenderer.transform.position, RockDebrisEmitter.SmallCircleFastExplosionOverride);
    base.DestroyMinion();
  }

  #endregion
}
