/*
 * Drives a summoned helper entity through a state machine. It plays a forming animation, then
 * trails its owner. On a queued attack it moves to a given spot, spawns one projectile, waits for
 * that projectile's animation, and launches it as an IceBall toward a fixed point or a tracked
 * transform. InitParams supplies the owner, prefab and skill IDs. If the owner entity or transform
 * is missing at any Update, the familiar switches to Dead, and after that QueueAttack is ignored.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class ProjectileFamiliar : Entity
{
  [HideInInspector] public Entity parentEntity;
  [HideInInspector] public Transform parentTransform;
  [HideInInspector] public GameObject projectilePrefab;
  [HideInInspector] public string projSkillCategory;
  [HideInInspector] public string projSkillID;

  internal Vector2 attackPositionVector;
  internal Vector2 attackTargetVector;
  internal Transform attackTargetTrans;
  /// <summary>
  /// FollowState starts moving toward the owner only once the distance exceeds this radius.
  /// </summary>
  internal float followRadius = 2f;


  // FSM States ---------------------------------------------------------------------------------------------

  // Perform the summoning animation on spawn.
  public class FormState: State<ProjectileFamiliar>
  {
    private ParticleSystem partSys;
    public FormState(string stateName, FSM parentFSM, ProjectileFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

    public override void OnEnter()
    {
      parent.anim.Play("Form");
      // The emitter is found by the child name "ParticleEmitter"; its emission is turned off when
      // the Form animation finishes.
      partSys = parent.transform.Find("ParticleEmitter").GetComponent<ParticleSystem>();
    }

    public override void Update()
    {
      if (parent.anim.AnimPlayed())
      {
        partSys.enableEmission = false;
        fsm.ChangeState(fsm.defaultStateName);
      }
    }
  }



  public class FollowState : State<ProjectileFamiliar>
  {
    private bool following;

    public FollowState(string stateName, FSM parentFSM, ProjectileFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

    public override void OnEnter()
    {
      parent.anim.Play("Idle");
      parent.FaceTarget(parent.parentTransform.position);
    }

    public override void Update()
    {
      // With radius 2, a distance of 2.5 starts movement, and once inside the radius EndMovement
      // runs. Following is never reset, so after the first chase EndMovement repeats every frame
      // inside the radius.
      if (Vector2.Distance(parent.parentTransform.position, parent.transform.position) > parent.followRadius)
      {
        following = true;
        parent.movement.MoveToTarget(parent.parentTransform, 0f, 0f);
      }
      else if (following)
      {
        parent.movement.EndMovement();
      }
    }
  }



  public class AttackState : State<ProjectileFamiliar>
  {
    private bool inPosition;

    private bool projectileSpawned;
    private Projectile currentProjectile;

    private Vector3 targetPosition;
    private Vector3 targetVector;

    public AttackState(string stateName, FSM parentFSM, ProjectileFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

    public override void OnEnter()
    {
      inPosition = false;
      projectileSpawned = false;
      parent.anim.Play("Attack");

      // A tracked transform takes precedence over the stored point.
      targetPosition = parent.attackTargetTrans == null ? parent.attackTargetVector : parent.attackTargetTrans.position;
      parent.FaceTarget(targetPosition);
    }


    public override void Update()
    {
      // First check for a position, if not there yet, move towards it.
      if (!inPosition)
      {
        // MoveToTarget's result marks arrival; firing begins only on the frames after that.
        inPosition = parent.movement.MoveToTarget(parent.attackPositionVector, 0f, 0f, false, true);
      }


      else
      {
        parent.movement.EndMovement();

        // The familiar returns to Follow once FireProjectile reports completion.
        if (FireProjectile()) fsm.ChangeState(fsm.defaultStateName);
      }
    }


    public override void OnExit()
    {
      // A projectile still held here was never released, so leaving Attack early breaks it with a
      // particle burst.
      if (currentProjectile != null)
      {
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, currentProjectile.transform.position);
        currentProjectile.anim.Play("Break");
        currentProjectile = null;
      }

      // Clearing this makes a later attack without a transform aim at attackTargetVector.
      parent.attackTargetTrans = null;
    }


    // Fire the projectile and return bool to check for completion.
    public virtual bool FireProjectile()
    {
      if (currentProjectile == null)
      {
        // projectileSpawned stops a second projectile from spawning after the first is released in
        // the same attack.
        if (projectileSpawned) return true;

        targetPosition = parent.attackTargetTrans == null ? parent.attackTargetVector : parent.attackTargetTrans.position;
        // The projectile spawns 0.5 units from the hurtbox toward the target, which is re-read so
        // a moving transform is current.
        currentProjectile = GameObject.Instantiate(parent.projectilePrefab, (targetPosition - parent.hurtBoxTransform.position).normalized * 0.5f + parent.hurtBoxTransform.position, Quaternion.identity).GetComponent<Projectile>();
        currentProjectile.attackBox.SetAttackInfo(parent.projSkillCategory, parent.projSkillID, 1);
        projectileSpawned = true;

        parent.FaceTarget(targetPosition);
      }
      else if (currentProjectile.anim.AnimPlayed())
      {
        IceBall ib = currentProjectile as IceBall;
        // The launch direction runs from the projectile's current position to the target position
        // saved at spawn.
        targetVector = (targetPosition - currentProjectile.transform.position).normalized;
        ib.ReleaseIceBall(targetVector);

        currentProjectile = null;
        fsm.ChangeState(fsm.currentStateName);
        return true;
      }


      return false;
    }
  } // Class


  // FSM States ---------------------------------------------------------------------------------------------

  public void InitParams(Entity ent, Transform trans, GameObject projPrefab, string skillCat, string skillID)
  {
    parentEntity = ent;
    parentTransform = trans;
    projectilePrefab = projPrefab;
    projSkillCategory = skillCat;
    projSkillID = skillID;
  }


  public override void Start()
  {
    base.Start();

    InitFSM();

    attackPositionVector = Vector2.zero;
    attackTargetVector = Vector2.zero;


    // The hurtbox name takes the enemy or ally string depending on the owner's type.
    hurtBoxTransform.name = parentEntity is Enemy ? Globals.enemyHBStr : Globals.allyHBStr;
  }

  private void InitFSM()
  {
    // Follow is the default state, but the machine starts in Form so the summon animation plays
    // first.
    fsm = new FSM();
    fsm.defaultStateName = "Follow";

    fsm.AddState(new FormState("Form", fsm, this));
    fsm.AddState(new FollowState("Follow", fsm, this));
    fsm.AddState(new AttackState("Attack", fsm, this));
    fsm.AddState(new DeadState("Dead", fsm, this));

    fsm.ChangeState("Form");
  }

  public override void Update()
  {
    // The owner is checked before base.Update, so a lost owner stops all state logic that frame.
    if (parentTransform == null || parentEntity == null)
    {
      fsm.ChangeState("Dead");
      return;
    }

    base.Update();
  }
  
  public void QueueAttack(Vector2 moveLocation, Vector2 shootLocation, Transform shootTransform = null)
  {
    // Attack is queued rather than switched immediately, with the move point, aim point and
    // optional transform stored first.
    if (fsm.currentStateName == "Dead") return;

    attackPositionVector = moveLocation;
    attackTargetVector = shootLocation;
    attackTargetTrans = shootTransform;
    fsm.QueueChangeState("Attack");
  }
}
