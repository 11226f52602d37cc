/*
 * Defines a jumping enemy that leaps at its target and, on death, can split into smaller blobs.
 * Start picks the variant. Minis get their own skill ID and an animation-speed modifier. Full
 * blobs split when the divide flag is set or the difficulty is above 0, and otherwise get a 0.5
 * multiplicative health modifier. BlobAttackState uses the attack animation's time to decide when
 * to dash and when the hitbox is live, bounces back on the first hit, and exits after a delay.
 * BlobDeadState spawns the children around a circle and throws them, copying the parent's radii,
 * loot settings and factory list.
 */
using System;
using Chaos.AnimatorExtensions;

using UnityEngine;
using Rewired;

public class Blob : Enemy
{
  public bool isMini;
  [HideInInspector]
  public bool divide;
  protected ParticleSystem auraEmitter;
  [HideInInspector]
  public bool childrenDropLoot = true;
  protected Transform spriteTrans;

  public override void Awake()
  {
    // Set before base.Awake so the base setup sees it.
    disablePreventFallCollider = true;
    base.Awake();
    spriteTrans = transform.Find("EnemySprite/SpriteRenderer");

    // Falls back to the nested renderer only when spriteRenderer is still unset.
    if (spriteTrans != null && spriteRenderer == null)
    {
      spriteRenderer = spriteTrans.GetComponent<SpriteRenderer>();
    }
  }

  public override void InitComponents()
  {
    base.InitComponents();
    auraEmitter = transform.Find(
      "EnemySprite/SpriteRenderer/AuraEmitter").GetComponent<ParticleSystem>();
  }

  public override void InitFSM()
  {
    fsm = new FSM();
    fsm.defaultStateName = "Idle";
    fsm.AddState(new BlobIdleState("Idle", fsm, this));
    fsm.AddState(new BlobAttackState("Attack", fsm, this));
    fsm.AddState(new BlobDeadState("Dead", fsm, this));
    fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
    fsm.AddState(new EnemyFallState("Fall", fsm, this));
    fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
    fsm.ChangeState(fsm.defaultStateName);
  }

  public override void InitAudio()
  {
    // base.InitAudio is not called here, unlike in Archer.
    attackAnimAudioPlayTime = 0.35f;
    attackAudioID = "BlobAttack";
    hurtAudioIDs = new string[]
    {
      "BlobHurt"
    };
    deadAudioIDs = new string[]
    {
      "BlobDead"
    };
  }

  public override void Start()
  {
    base.Start();

    if (isMini)
    {
      attackSkillID = "NeutralMiniBlobAttack";
      // Minis get a multiplicative 0.5 animation-speed modifier and palette 0.
      animSpeedHandler.Modify(new NumVarStatMod("MiniBlob",
          0.5f, 10, VarStatModType.Multiplicative), true);
      spriteRenderer.material.SetFloat("_PaletteIndex", 0);
    }
    else
    {
      attackSkillID = "NeutralBlobAttack";
      // divide can be preset on a blob; otherwise any difficulty above 0 turns it on. Nothing here
      // turns it back off.
      if (!divide)
      {
        divide = CurrentDifficulty > 0;
      }

      if (divide)
      {
        // A splitting blob drops no loot itself; its children's loot follows childrenDropLoot.
        dropLoot = false;
        spriteRenderer.material.SetFloat("_PaletteIndex", 1);
      }
      else
      {
        health.healthStat.AddMod(new NumVarStatMod("NoDivide",
          0.5f, 10, VarStatModType.Multiplicative, true));
      }
    }

    // The hitbox stays off until the attack jump turns it on.
    attack.gameObject.SetActive(false);
  }

  public class BlobIdleState : IdleState
  {
    public Blob parent;

    public BlobIdleState(
       string newName,
       FSM newFSM,
       Blob newEnt) : base(newName, newFSM, newEnt)
    {
      parent = newEnt;
      multiAnimIdle = true;
    }

    public override void OnEnter()
    {
      // Ends movement before idling, so a dash left over from the attack stops.
      parent.movement.EndMovement();
      base.OnEnter();
    }
  }

  public class BlobAttackState : AttackStateRotational
  {
    /// <summary>
    /// Read only when randomAttackDelay is false. That flag stays true here, so each read of
    /// AttackDelay returns a fresh random value from 0 to 0.5 s.
    /// </summary>
    public float _attackDelay;
    public float collisionWaitTime = 1f;
    protected int collisionStopwatchID = -1;
    protected Vector2 jumpVector;
    protected bool collisionOccurred;
    public Blob parent;
    protected bool randomAttackDelay = true;
    protected float curAnimTime;
    protected bool idleAnimPlayed;
    /// <summary>
    /// Animation-time bounds of the airborne window: at 0.5 the blob dashes, and at 0.95 the jump
    /// is over.
    /// </summary>
    protected float beginJumpAnimTime = 0.45f;
    protected float endJumpAnimTime = 0.9f;
    protected bool attackEnabled;
    protected int attackDelayStopwatchID;
    protected bool isJumping;
    protected bool jumpInitiated;
    protected bool firstFrame;

    public float AttackDelay
    {
      get
      {
        return randomAttackDelay ? UnityEngine.Random.Range(0f, 0.5f)
          : _attackDelay;
      }
      set
      {
        _attackDelay = value;
      }
    }

    public BlobAttackState(
        string newName,
        FSM newFSM,
        Blob newEnt) : base(newName, newFSM, newEnt)
    {
      parent = newEnt;
      ignoreRotation = true;
      ignoreEndMovement = true;
    }

    public override void OnEnter()
    {
      // Removing before adding keeps exactly one CheckCollision subscription, however many times
      // the state is entered.
      parent.attack.attackCollisionEventHandlers
        -= CheckCollision;
      parent.attack.attackCollisionEventHandlers
        += CheckCollision;
      base.OnEnter();
      idleAnimPlayed = false;
      collisionOccurred = false;

      jumpInitiated = false;
      firstFrame = true;

      // Requires closestTargetInfo to be set on entry. The direction is fixed for the whole jump.
      jumpVector = (parent.closestTargetInfo.position - parent.transform.position)
        .normalized;

      parent.movement.dashVector = jumpVector;
      parent.attack.gameObject.SetActive(false);
    }

    public override void Update()
    {
      // The entry frame is skipped, so animation time is first read on the next frame.
      if (firstFrame)
      {
        firstFrame = false;
        return;
      }

      PlayAttackAudio();

      if (!idleAnimPlayed)
      {
        curAnimTime = parent.anim.GetAnimTime();
        // The comparisons are strict: exactly 0.45 or 0.9 counts as not jumping.
        isJumping = curAnimTime > beginJumpAnimTime
          && curAnimTime < endJumpAnimTime;

        if (isJumping)
        {
          // Dashes along movement.dashVector on each frame of the window. That vector is
          // jumpVector, or its reverse after a hit.
          parent.movement.DashToTarget(null, false, false, true);

          if (!jumpInitiated)
          {
            jumpInitiated = true;
            parent.attack.gameObject.SetActive(true);
          }
        }
        else
        {
          // Before the window (time at or below 0.45) nothing happens. Once the window ends after
          // a jump, the blob lands: idle animation, hitbox off, and the post-attack delay starts.
          // idleAnimPlayed then sends later frames to the exit check.
          if (jumpInitiated)
          {
            idleAnimPlayed = true;
            parent.anim.Play("IdleDown", -1, 0f);
            parent.attack.gameObject.SetActive(false);
            attackDelayStopwatchID = ChaosStopwatch.Begin(AttackDelay);
          }
        }
        return;
      }

      // Exit needs both the post-collision wait and the attack delay to have passed.
      if (ChaosStopwatch.Check(collisionStopwatchID)
        && ChaosStopwatch.Check(attackDelayStopwatchID))
      {
        parent.HandleExitTransitions();
      }
    }

    public override void OnExit()
    {
      // Only switches the hitbox off; base.OnExit is not called.
      parent.attack.gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts on the first hit per jump only. It turns the hitbox off, reverses the dash so the blob
    /// bounces back for the rest of the window, and starts the 1 s collision wait.
    /// </summary>
    public void CheckCollision(Collider2D col)
    {
      if (collisionOccurred)
      {
        return;
      }

      collisionOccurred = true;
      parent.attack.gameObject.SetActive(false);
      parent.movement.dashVector = -jumpVector;
      collisionStopwatchID = ChaosStopwatch.Begin(collisionWaitTime);
    }
  }

  public class BlobDeadState : EnemyDeadState
  {
    /// <summary>
    /// True by default, so children are minis. When false, full-size blobs spawn, offset by the
    /// normalized throw direction, at a randomized nearby spot.
    /// </summary>
    public bool divideMini = true;
    public int blobSpawnCount;
    public GameObject blobMiniPrefab;
    public GameObject blobPrefab;
    protected Vector2 throwVector;
    public Blob parent;

    public BlobDeadState(
        string newName,
        FSM newFSM,
        Blob newEnt) : base(newName, newFSM, newEnt)
    {
      parent = newEnt;
      blobMiniPrefab = ChaosBundle.Get("Assets/Prefabs/Enemies/BlobMini.prefab");
      blobPrefab = ChaosBundle.Get("Assets/Prefabs/Enemies/Blob.prefab");
    }

    public override void OnEnter()
    {
      PoolManager.GetPoolItem<ParticleEffect>("BlobEffect").Emit(6,
        parent.transform.position);
      parent.auraEmitter.enableEmission = false;
      parent.auraEmitter.Clear();

      // A blob that died from a fall neither splits nor withholds loot. This is set before
      // base.OnEnter runs.
      if (parent.fsm.previousStateName.Contains("Fall"))
      {
        parent.divide = false;
        parent.dropLoot = true;
      }

      base.OnEnter();

      if (parent.divide)
      {
        parent.movement.EndMovement();
        // A difficulty above 1 gives 3 children, otherwise 2. Each child gets a direction from
        // GetCirclePositionVector(count, i), scaled by a random 0.5 to 1.35.
        blobSpawnCount = GameController.CurrentDifficulty > 1 ? 3 : 2;

        for (int i = 0; i < blobSpawnCount; i++)
        {
          throwVector = UnityEngine.Random.Range(0.5f, 1.35f)
            * Globals.GetCirclePositionVector(blobSpawnCount, i);
          SpawnBlob(parent.transform.position, true, throwVector,
            10f);
        }
      }
    }

    public virtual Blob SpawnBlob(
        Vector2 spawnLocation,
        bool spawnAsThrown = false,
        Vector2? unNormalizedThrowVector = null,
        float range = 10f)
    {
      if (unNormalizedThrowVector.HasValue
        && !divideMini)
      {
        spawnLocation += unNormalizedThrowVector.Value.normalized;
      }

      Vector2 spawnLocationTemp = GetAvailableNearbyLocation(spawnLocation,
        randomize: !divideMini);
      // A zero result counts as no spot found and falls back to the parent's position.
      spawnLocation = spawnLocationTemp == Vector2.zero
        ? (Vector2)parent.transform.position : spawnLocationTemp;

      Blob s = UnityEngine.Object.Instantiate(divideMini
        ? blobMiniPrefab : blobPrefab, spawnLocation,
        Quaternion.identity).GetComponent<Blob>();

      if (!divideMini)
      {
        s.transform.SetParent(parent.transform.parent);
      }

      // Children join the parent's factory list and share that same list.
      if (parent.parentFactoryList != null)
      {
        parent.parentFactoryList.Add(s);
        s.parentFactoryList = parent.parentFactoryList;
      }

      PoolManager.GetPoolItem<ParticleEffect>("BlobEffect").Emit(4,
        parent.transform.position);
      // Children never split again, aren't counted in death stats, inherit the loot settings and
      // radii, can't alert others, and start with 0.25 s of invulnerability.
      s.divide = false;
      s.countDeathInStats = false;
      s.dropLoot = parent.childrenDropLoot;
      s.childrenDropLoot = parent.childrenDropLoot;
      s.transform.SetParent(parent.transform.parent);
      s.attackRadius = parent.attackRadius;
      s.escapeRadius = parent.escapeRadius;
      s.alertRadius = parent.alertRadius;
      s.canAlertOthers = false;
      s.health.SetInvulnerabilityDuration(0.25f, false);

      // When the parent has a recorded last attack, each child starts in Hurt with its own
      // lastAttack cleared.
      if (parent != null
        && parent.health != null
        && parent.health.lastAttack != null)
      {
        s.health.lastAttack = null;
        s.fsm.ChangeState("Hurt");
      }

      if (spawnAsThrown
        && unNormalizedThrowVector != null)
      {
        // ThrownItem arcs the child to the parent's position plus the unnormalized throw vector.
        // Minis fly lower (height 1 to 1.25) than full blobs (1.5 to 2.75).
        ThrownItem ti = s.gameObject.AddComponent<ThrownItem>();
        ti.targetPosition = (Vector2)parent.transform.position
          + unNormalizedThrowVector.Value;
        ti.spriteTrans = s.spriteTrans;
        ti.useCalculatedValues = false;
        ti.updateFloorContact = true;
        ti.useLineCastPosition = true;

        if (divideMini)
        {
          ti.throwHeight = UnityEngine.Random.Range(1f, 1.25f);
        }
        else
        {
          ti.throwHeight = UnityEngine.Random.Range(1.5f, 2.75f);
        }
      }

      return s;
    }
  }
}
