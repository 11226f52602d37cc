/*
 * A fire-element minion that shoots one projectile per attack. InitFSM registers the shared minion
 * states plus FireMinionAttackState. Start tunes cooldown, damage level and projectile speed
 * depending on whether the minion is an enemy, empowered or plain, and the attack state reads
 * those fields when it fires. Destruction stops the looping emitters and plays smoke, an explosion
 * and a sound before handing off to the base class.
 */
using UnityEngine;
using Chaos;

public class FireMinion : BasicMinion
{
    private static GameObject prefab;
    public ParticleSystem idleEmitter0;
    public ParticleSystem idleEmitter1;
    public ParticleSystem fgIdleEmitter;
    private float atkCD = 0.4f;
    private int atkLevel = 1;
    private float atkSpeed = 20f;
    private float atkTime = 0.35f;

    public static GameObject Prefab
    {
        // Loads the prefab from the bundle on first access and caches it in the static field for
        // every later call.
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/FireMinion.prefab"));
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new MinionIdleState("Idle", fsm, this)
        {
            animName = "Idle"
        });
        fsm.AddState(new FollowParentState("FollowParent", fsm, this)
        {
            animName = "Run"
        });
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this)
        {
            animName = "Run"
        });
        // The attack state later switches to "MoveToEnemy" by name, so these names must match the
        // ones registered here.
        fsm.AddState(new FireMinionAttackState("Attack", fsm, this));
        fsm.AddState(new FrozenState("Frozen", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this));
        // The first state change runs only after all states are added, so "Idle" is already
        // registered.
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        FlameBurst.CreateBurst(givenPosition + Vector2.up, string.Empty, string.Empty, 1, 1f, true);
        SoundManager.PlayAudioWithDistance("FireArcEnd", givenPosition);
        moveAudioID = "FlameLight";
        SoundManager.PlayAudioWithDistance(moveAudioID, givenPosition);
    }

    public override void Start()
    {
        base.Start();
        if (isEnemy)
        {
            // The enemy branch leaves atkLevel at its field value of 1. It fires a slower,
            // longer-lived projectile (speed 8, flyTime 1) and uses an attack radius of 8.
            atkCD = 1.5f;
            atkSpeed = 8f;
            atkTime = 1f;
            attackRadius = 8f;
        }
        else if (isEmpowered)
        {
            // Empowered keeps atkTime at 0.35 and raises only fire rate, level and speed. A plain
            // minion fires every 0.4 s at speed 16.
            atkCD = 0.25f;
            atkLevel = 2;
            atkSpeed = 20f;
        }
        else
        {
            atkCD = 0.4f;
            atkLevel = 1;
            atkSpeed = 16f;
        }
    }

    public override void DestroyMinion()
    {
        idleEmitter0.Stop(false);
        idleEmitter1.Stop(false);
        fgIdleEmitter.Stop(false);
        // Adding Vector3.up and assigning the result to a Vector2 drops z, so every effect here is
        // placed one unit above the minion.
        Vector2 currentPosition = transform.position + Vector3.up;
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6, currentPosition, SmokeEmitter.SmokeSmallOverride);
        FireExplosion.SpawnExplosion(currentPosition, 0.15f, 1f, 2, 3);
        SoundManager.PlayAudioWithDistance("CombustionWave", currentPosition);
        base.DestroyMinion();
    }

    public class FireMinionAttackState : State<FireMinion>
    {
        private Vector2 targetPosition;
        private Vector2 attackPosition;
        private Projectile currentProj;
        private int atkStopwatchID;
        private bool attackCompleted;
        public FireMinionAttackState(string newName, FSM newFSM, FireMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            // The target is sampled once on entry, so the shot aims where the hurt box was then,
            // not where it moves afterwards.
            targetPosition = (Vector2)parent.closestTargetInfo.hurtBoxTransform.position;
            attackCompleted = false;
        }

        public override void Update()
        {
            // attackCompleted makes the shot fire on the first Update only. Later Updates just
            // wait for the atkCD stopwatch, so the cooldown is spent inside this state before it
            // returns to MoveToEnemy.
            if (!attackCompleted)
            {
                attackCompleted = true;
                atkStopwatchID = ChaosStopwatch.Begin(parent.atkCD);
                parent.anim.Play("Attack", -1, 0f);
                attackPosition = (Vector2)parent.hurtBoxTransform.position;
                FireProjectile(attackPosition, (targetPosition - attackPosition).normalized);
            }
            else if (ChaosStopwatch.Check(atkStopwatchID))
            {
                fsm.ChangeState("MoveToEnemy");
            }
        }

        private void FireProjectile(Vector2 givenPosition, Vector2 givenVector)
        {
            // The projectile is parented to the minion's own parent rather than to the minion, so
            // it does not move with the minion's transform.
            currentProj = Globals.ChaosInst<Projectile>(FireMinionProjectile.Prefab, parent.transform.parent,
                givenPosition: givenPosition, givenQuaternion: Globals.GetRotationQuaternion(givenVector));
            currentProj.parentEntity = parent;
            currentProj.parentObject = parent.gameObject;
            // Uses the minion's atkLevel, so empowered shots carry level 2.
            currentProj.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID, parent.atkLevel, false);
            currentProj.attackBox.knockbackOverwriteVector = givenVector;
            currentProj.flyTime = parent.atkTime;
            currentProj.moveVector = givenVector;
            currentProj.moveSpeed = parent.atkSpeed;
            currentProj.Show();
            // The burst sits 0.4 units behind the spawn point, along the shot direction.
            PoolManager.GetPoolItem<FireBurst>().EmitSingle(2, givenPosition - (givenVector * 0.4f), null, Globals.GetRotationVector(givenVector));
        }
    }
}
