/*
 * A stationary plant enemy that plays a spawn animation, then alternates between idle and firing
 * poison balls at the nearest target. A shared attackStopwatch, built with 2, sets the pace: it
 * restarts when the spawn animation ends, on every attack exit, and on hurt exit. While it runs,
 * the idle state skips its base update entirely. The attack state aims once on entry, picks left
 * or right facing and a directional shoot animation from that aim, releases the projectile halfway
 * through the animation, and returns to idle when it ends.
 */
using UnityEngine;
using Chaos;

public class PoisonPlant : Enemy
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            // The prefab is loaded on first use and cached; later reads reuse the cached object
            // while it is non-null.
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/PoisonPlant.prefab");
            }
            return _prefab;
        }
    }

    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(2f);
    public override void InitComponents()
    {
        base.InitComponents();
        // This is assigned after the base call, so it replaces whatever the base set; the target
        // search in UpdateAndFaceTarget passes it as the line-of-sight mask.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new PoisonPlantSpawnState("Spawn", fsm, this));
        fsm.AddState(new PoisonPlantIdleState("Idle", fsm, this));
        fsm.AddState(new PoisonPlantAttackState("Attack", fsm, this));
        fsm.AddState(new PoisonPlantHurtState("Hurt", fsm, this));
        fsm.AddState(new PoisonPlantDeadState("Dead", fsm, this));
        fsm.ChangeState("Spawn");
    }

    public override void InitAudio()
    {
        // The attack state also plays attackAudioID directly when the projectile is released.
        attackAnimAudioPlayTime = 0.4f;
        attackAudioID = "TurretAttack";
        deadAudioIDs = new string[] { "TurretDead" };
    }
    public override void Start()
    {
        base.Start();
        SoundManager.PlayAudioWithDistance("TurretSpawn", base.transform.position, null, 24);
    }
    public class PoisonPlantSpawnState : State<PoisonPlant>
    {
        public PoisonPlantSpawnState(string stateName, FSM parentFSM, PoisonPlant parentEntity) : base(stateName, parentFSM, parentEntity)
        {
        }

        public override void OnEnter()
        {
            parent.anim.Play("Spawn", -1, 0f);
        }

        public override void Update()
        {
            if (parent.anim.AnimPlayed())
            {
                // The cooldown starts only once the spawn animation finishes, so the plant stays
                // idle for at least one cooldown before its first attack.
                parent.attackStopwatch.IsRunning = true;
                parent.fsm.ChangeState(fsm.defaultStateName);
            }
        }
    }

    public class PoisonPlantIdleState : Enemy.IdleState
    {
        public PoisonPlant parent;
        public PoisonPlantIdleState(string stateName, FSM parentFSM, PoisonPlant parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
            multiAnimIdle = true;
        }

        public override void Update()
        {
            // While the cooldown runs, the whole base idle update is skipped, not just the attack
            // decision.
            if (parent.attackStopwatch.IsRunning)
            {
                return;
            }
            base.Update();
        }
        public void UpdateAndFaceTarget()
        {
            // The search is limited to attackRadius and to targets seen past walls and obstacles.
            // A missing target or hurtbox leaves the facing unchanged.
            parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetGroup,
                                                                parent.transform.position,
                                                                parent.attackRadius,
                                                                LOSLayerMask: parent.lineOfSightLayerMask);
            if (parent.closestTargetInfo != null &&
                parent.closestTargetInfo.hurtBoxTransform != null)
            {
                parent.FaceTarget(parent.closestTargetInfo.hurtBoxTransform.position, 2, false);
            }
        }
    }
    public class PoisonPlantAttackState : State<PoisonPlant>
    {
        private Vector2 shootVector;
        private bool projReleased;
        public PoisonPlantAttackState(string newName, FSM newFSM, PoisonPlant newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            projReleased = false;
            // Targets are refreshed on entry. If none is found, or it has no hurtbox, the state
            // drops straight back to the default state.
            parent.UpdateTargetInfo(parent.attackRadius);
            if (parent.closestTargetInfo == null ||
                parent.closestTargetInfo.hurtBoxTransform == null)
            {
                parent.fsm.ChangeState(fsm.defaultStateName);
                return;
            }
            // The aim runs from a point one unit above the plant's pivot to the target's hurtbox,
            // matching the raised spawn point used in CreateProjectile.
            shootVector = (parent.closestTargetInfo.hurtBoxPosition - (parent.transform.position + Vector3.up)).normalized;
            string targetAnimDir = Globals.DirToAnimDir(Globals.GetDirFromAngle(Globals.GetRotationVector(shootVector).z));

            // Any direction name containing "Left" faces left; every other name, including those
            // naming neither side, faces right.
            if (targetAnimDir.Contains("Left"))
            {
                parent.isFacingRight = false;
                parent.facingDirection = FacingDirection.Left;
            }
            else
            {
                parent.isFacingRight = true;
                parent.facingDirection = FacingDirection.Right;
            }
            string animName = "Shoot" + targetAnimDir;
            parent.anim.PlayDirectional(animName);
        }
        public override void Update()
        {
            // This runs in three phases across frames: wait until half the animation has played,
            // release one projectile, then wait for the animation to finish before going idle.
            if (!projReleased &&
                !parent.anim.AnimPlayed(0.5f))
            {
                return;
            }
            else if (!projReleased)
            {
                Projectile newProj = CreateProjectile();
                newProj.moveVector = shootVector;
                newProj.attackBox.collider.enabled = true;
                SoundManager.PlayAudioWithDistance(parent.attackAudioID, (Vector2)parent.transform.position, null, 24);
                projReleased = true;
            }
            else if (parent.anim.AnimPlayed())
            {
                parent.fsm.ChangeState(fsm.defaultStateName);
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Every exit restarts the cooldown, so idle cannot start the next attack until it
            // stops.
            parent.attackStopwatch.IsRunning = true;
        }
        private Projectile CreateProjectile()
        {
            // The projectile spawns one unit along shootVector from the raised point, so it starts
            // ahead of the plant, and it is not rotated; Update sets its moveVector afterward.
            Projectile poisonBall = Object.Instantiate(PoisonBall.Prefab,
                                                    parent.transform.position + (Vector3)shootVector + Vector3.up,
                                                    Quaternion.identity).GetComponent<Projectile>();
            poisonBall.parentObject = parent.gameObject;
            poisonBall.attackBox.SetAttackInfo(parent.skillCategory, "PoisonBall");
            poisonBall.projectileSpriteRenderer.enabled = true;
            poisonBall.projectileSpriteRenderer.material.SetFloat("_PaletteIndex", 3f);
            return poisonBall;
        }
    }
    public class PoisonPlantHurtState : Enemy.EnemyHurtState
    {
        public PoisonPlant parent;
        public PoisonPlantHurtState(string stateName, FSM parentFSM, PoisonPlant parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }
        public override void OnEnter()
        {
            base.OnEnter();
            PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(1,
                                                                                        parent.hurtBoxTransform.position + Vector3.up * .5f,
                                                                                        null,
                                                                                        null,
                                                                                        0,
                                                                                        null,
                                                                                        LeafEmitter.LeafColor.Green);
        }
        public override void ExitTransition()
        {
            // This replaces the base exit: it restarts the cooldown so the plant does not fire
            // right after being hit, then returns to idle.
            parent.attackStopwatch.IsRunning = true;
            fsm.ChangeState(fsm.defaultStateName);
        }
    }
    public class PoisonPlantDeadState : Enemy.EnemyDeadState
    {
        public PoisonPlant parent;
        public PoisonPlantDeadState(string stateName, FSM parentFSM, PoisonPlant parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            // If the plant is already dead, a repeat entry returns before the leaf burst, the
            // sound and base.OnEnter, so none of them play twice.
            if (this.isDead)
            {
                return;
            }
            // The death burst emits 6 leaves, against 1 per hit in the hurt state, and plays
            // before the base death handling runs.
            PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(6,
                                                                                        parent.hurtBoxTransform.position + Vector3.up * .5f,
                                                                                        null,
                                                                                        null,
                                                                                        0,
                                                                                        null,
                                                                                        LeafEmitter.LeafColor.Green);
            SoundManager.PlayAudioWithDistance("VineWaveEnd", (Vector2)parent.transform.position, null, 24, -1f, SoundManager.StandardPitchRange);
            base.OnEnter();
        }
    }
}
