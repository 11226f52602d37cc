/*
 * Sets up a melee statue enemy with idle, chase, return, frozen, fall, death and attack states. It
 * also sets the attack skill ID, a dust emitter, and heavy swing and roar audio. The dust emitter
 * is created in InitComponents and repositioned on each footstep call. The attack state adds a
 * roar when it starts.
 */
using UnityEngine;
using Chaos;
public class MovingStatue : Enemy
{
    internal  DustEmitter dustEmitter;
    public MovingStatue() { }

    // Methods
    public override void InitFSM()
    {
        fsm = new FSM()
        {
            defaultStateName = "Idle"
        };

        attackSkillID = "NeutralGolemAttack";

        fsm.AddState(new IdleState("Idle", fsm, this)
        {
            multiAnimIdle = true
        });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new MovingStatueAttackState("Attack", fsm, this));


        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitComponents()
    {
        base.InitComponents();
        // Created under the statue's parent rather than the statue itself, then initialised with
        // the statue's transform.
        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform.parent, transform.position);
        dustEmitter.Initialize(transform);
    }

    public override void InitAudio()
    {
        attackAnimAudioPlayTime = 0.5f;

        attackAudioID = "StandardHeavySwing";

        minPitch = 0.8f;
        maxPitch = 1f;

        deadAudioIDs = new string[1] { "MovingStatueDead" };
    }

    public void EmitFootstepDust()
    {
        // Offsets the emitter by a fraction of velocity: at velocity (2, 1) it sits 0.6 units
        // right and 0.1 up from the statue.
        dustEmitter.transform.position = new Vector3(transform.position.x + 0.3f * rigidbody2D.velocity.x, transform.position.y + 0.1f * rigidbody2D.velocity.y, transform.position.z);
        dustEmitter.EmitCircle(20, 0.3f);
    }

    public class MovingStatueAttackState : AttackState
    {
        public MovingStatueAttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Played right after base.OnEnter, once per attack entry.
            SoundManager.PlayAudioWithDistance("MovingStatueRoar", this.parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }
}
