/*
 * A summoned chess piece appears, leaps to a landing point, waits, then crumbles into rock debris.
 * Start picks a debris colour from the sprite tint and builds a three-state machine. Spawn waits
 * one frame, then the spawn animation, then spawnDelay. Jump throws the piece through ThrownItem
 * toward landingPosition and reacts to its landing event. Idle adds the piece to the ally list and
 * counts down destroyDelay. With isEmpowered set, Idle toggles empoweredJump, so the first idle
 * period ends in a second jump in place whose landing creates an earth burst and destroys the
 * piece.
 */
using Chaos.AnimatorExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChessPiece : Entity
{
  #region Setup

  internal static GameObject _prefab;

  /// <summary>
  /// Loads the prefab from the bundle on first access and reuses the cached object after that.
  /// </summary>
  public static GameObject Prefab {
    get {
      if (_prefab == null)
        _prefab = ChaosBundle.Get("Assets/Prefabs/Allies/ChessPiece.prefab");
      return _prefab;
    }
  }

  public float spawnDelay;
  public float destroyDelay = 2f;
  public float jumpDelay = 0.15f;

  private RockDebrisType debrisType;

  public bool startRight;
  public bool endRight;

  public Vector2 landingPosition;
  ThrownItem thrownItem;

  public bool isEmpowered;
  protected bool empoweredJump;

  public override void Awake() {
    disablePreventFallCollider = true;

    thrownItem = GetComponent<ThrownItem>();
    // The sprite is found before base.Awake runs, and the same renderer is then handed to the
    // ThrownItem, so the throw arc moves the visible sprite.
    spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
    base.Awake();

    thrownItem.spriteRenderer = spriteRenderer;
    thrownItem.spriteTrans = spriteRenderer.transform;
    thrownItem.floorContact = floorContact;
  }

  public override void Start() {
    base.Start();

    facingDirection = startRight ? FacingDirection.Right : FacingDirection.Left;
    debrisType = RockDebrisType.Light;

    // Any tint other than pure white selects dark debris, so an untinted piece uses light debris.
    if (spriteRenderer.color != Color.white)
      debrisType = RockDebrisType.Dark;

    InitFSM();
  }

  #endregion

  #region State Machine

  public virtual void InitFSM() {
    fsm = new FSM();
    fsm.defaultStateName = "Spawn";

    fsm.AddState(new SpawnState("Spawn", fsm, this));
    fsm.AddState(new JumpState("Jump", fsm, this));
    fsm.AddState(new IdleState("Idle", fsm, this));

    fsm.ChangeState(fsm.defaultStateName);
  }

  public class SpawnState : State<ChessPiece>
  {
    #region Constructors
    public SpawnState(string newName, FSM newFSM, ChessPiece newEnt) : base(newName, newFSM, newEnt) { }
    #endregion

    #region Runtime Vars
    private int delayStopwatchID;
    private bool animPlayed;
    private bool firstFrame;
    #endregion

    #region State Functions
    public override void OnEnter() {
      parent.anim.Play("Spawn", -1, 0);

      animPlayed = false;
      firstFrame = true;

      PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
        parent.debrisType, 15, parent.transform.position, RockDebrisEmitter.SmallCircleExplosionOverride);

      CameraController.ShakeCamera(1f);
    }

    /// <summary>
    /// The sequence is one skipped frame, then the spawn clip finishing, then spawnDelay elapsing,
    /// and only then the switch to Jump.
    /// </summary>
    public override void Update() {
      //feels better to not transition from the spawn anim immediately
      if (firstFrame) {
        firstFrame = false;
        return;
      }

      if (animPlayed) {
        if (ChaosStopwatch.Check(delayStopwatchID))
          fsm.ChangeState("Jump");
        return;
      }

      // The timer for the jump starts only after the animator reports the spawn clip has played.
      if (parent.anim.AnimPlayed(1))
      {
        animPlayed = true;
        delayStopwatchID = ChaosStopwatch.Begin(parent.spawnDelay);
        parent.ToggleLayers(false);
      }
    }

    #endregion
  }

  public class JumpState : State<ChessPiece> 
  {
    #region Constructors
    public JumpState(string newName, FSM newFSM, ChessPiece newEnt) : base(newName, newFSM, newEnt) {
      // Subscribed once at construction, so HandleLandingEvent handles every landing of this
      // piece, including the empowered second jump.
      parent.thrownItem.onLandingEventHandlers += HandleLandingEvent;
    }
    #endregion

    #region Runtime Vars
    bool landed = false;
    bool landingIsSafe = false;

    int delayStopwatchID = -1;

    #endregion

    #region State Functions
    public override void OnEnter() {
      // Hurt box and attack objects stay off while airborne and come back in the landing handler.
      parent.ToggleColliders(false);
      parent.anim.Play("Idle", -1, 0);

      parent.attack.ChangeAttackInfoLevel(2);
      parent.thrownItem.ThrowToTargetVector(parent.landingPosition);
      SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
      // Safety is judged at takeoff: a 0.125-radius circle at the target must not overlap the pit
      // layer.
      landingIsSafe = Globals.IsCircleClear(parent.landingPosition, 0.125f, ChaosCollisions.layerPit);

      parent.facingDirection = parent.endRight ? FacingDirection.Right : FacingDirection.Left;
      landed = false;
    }

    public override void Update() {
      // The piece moves to Idle only after landing and once the jumpDelay timer started by the
      // landing handler has elapsed.
      if (landed && ChaosStopwatch.Check(delayStopwatchID))
        fsm.ChangeState("Idle");
    }

    public override void OnExit() {
      // Keeps the attack collider off outside the jump, so the piece deals damage only during this
      // state.
      parent.attack.collider.enabled = false;
    }

    #endregion

    #region Event Handler
    public void HandleLandingEvent() {
      landed = true;

      // Zeroes velocity and makes the body kinematic so the piece stays where it landed.
      parent.rigidbody2D.velocity = Vector3.zero;
      parent.rigidbody2D.isKinematic = true;
      parent.ToggleColliders(true);
      parent.ToggleLayers(true);

      // On an unsafe landing, destroyDelay drops to 0 so Idle destroys the piece as soon as it
      // checks its timer. The camera shake, effects and jumpDelay timer are skipped.
      if (!landingIsSafe) {
        parent.destroyDelay = 0f;
        return;
      }

      CameraController.ShakeCamera(1f);

      delayStopwatchID = ChaosStopwatch.Begin(parent.jumpDelay);

      PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.25f, -1, -1, parent.transform.position + Vector3.down * 0.25f);
      SoundManager.PlayAudioWithDistance("RockExplode", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);

      // The empowered second jump ends here: it bursts, scatters extra debris and destroys the
      // piece instead of returning to Idle.
      if(parent.empoweredJump) {
        EarthBurst.CreateBurst(parent.transform.position, parent.skillCategory, parent.attack.atkInfo.skillID).skipParticleEmit = true;
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
        parent.debrisType, 10, parent.transform.position, RockDebrisEmitter.FloorExplosionOverride);

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
        parent.debrisType, 5, parent.transform.position, RockDebrisEmitter.FloorExplosionOverride);

        if (parent.gameObject != null)
          GameObject.Destroy(parent.gameObject);
      }
    }
    #endregion
  }

  public class IdleState : State<ChessPiece>
  {
    #region Constructors
    public IdleState(string stateName, FSM parentFSM, ChessPiece parentEntity) : base(stateName, parentFSM, parentEntity) {
      parent = parentEntity;
    }
    #endregion

    #region Runtime Vars
    ChessPiece parent;

    int delayStopwatchID = -1;
    #endregion

    #region State Functions
    public override void OnEnter() {
      // The entry added here is removed in OnDestroy.
      GameController.allies.Add(parent.gameObject);
      if (parent.isEmpowered) {
        // Toggling means an empowered piece takes every second Idle entry as a cue to jump again.
        // The first entry sets empoweredJump to true.
        parent.empoweredJump = !parent.empoweredJump;

        if (parent.empoweredJump) {
          parent.landingPosition = parent.transform.position;
          parent.thrownItem.throwHeight *= 0.75f;
          // The empowered wait is half the delay, so the default 2 seconds becomes 1. The next
          // jump lands in place and uses 0.75 of the current throw height.
          delayStopwatchID = ChaosStopwatch.Begin(parent.destroyDelay * 0.5f);
        }
      }
      else
        delayStopwatchID = ChaosStopwatch.Begin(parent.destroyDelay);
    }

    public override void Update() {
      if (!ChaosStopwatch.Check(delayStopwatchID))
        return;

      // When the timer ends, an empowered piece jumps in place, and any other piece plays the
      // explosion sound and destroys itself.
      if (parent.empoweredJump)
        fsm.ChangeState("Jump");
      else if (parent.gameObject != null) {
        SoundManager.PlayAudioWithDistance("RockExplode", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
        GameObject.Destroy(parent.gameObject);
      }
    }

    #endregion
  }
  #endregion

  public void ToggleColliders(bool status) {
    hurtBoxTransform.gameObject.SetActive(status);
    floorContact.gameObject.SetActive(false);
    attack.gameObject.SetActive(status);
  }

  public void ToggleLayers(bool status) {
  }

  public void OnDestroy() {
    // Removes the piece from the ally list, then scatters debris at several heights up to 2.5
    // units above it and 0.33 units to each side.
    GameController.allies.Remove(gameObject);

    PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
        debrisType, 3, transform.position + Vector3.up * 1.125f, RockDebrisEmitter.SmallCircleSlowExplosionOverride);

    PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
        debrisType, 3, transform.position + Vector3.up * 2.5f, RockDebrisEmitter.SmallCircleSlowExplosionOverride);

    PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
        debrisType, 3, transform.position + Vector3.up * 1.125f);

    PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
        debrisType, 3, transform.position + Vector3.up * 1.75f);

    PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
        debrisType, 1, transform.position + Vector3.up * 2.5f);

    PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
        debrisType, 3, transform.position + Vector3.left * 0.33f);

    PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
        debrisType, 3, transform.position + Vector3.right * 0.33f);
  }
}
