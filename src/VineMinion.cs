/*
 * A rooted vine minion whose state machine runs Spawn, then Idle, then Attack and back to Idle,
 * with the shared minion Hurt and Dead states. Idle does nothing until the minion has a parent
 * transform. It then looks up the closest target within attackRadius and switches to Attack once
 * one is found. Attack relies on that stored target to face it, set up the attack hitbox and
 * rotate it toward the target's hurt box, then returns to Idle when the animation ends. The prefab
 * is loaded on first access and cached in a static field.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;


public class VineMinion : BasicMinion
{
    static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/VineMinion.prefab")); } }

    [HideInInspector] public string attackSkillID;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        fsm.AddState(new VineSpawnState("Spawn", fsm, this));
        fsm.AddState(new VineIdleState("Idle", fsm, this));
        fsm.AddState(new VineAttackState("Attack", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this));
        fsm.ChangeState("Spawn");
    }

    public override void SetAffiliation()
    {
        base.SetAffiliation();
        string aString = isEnemy ? "Enemy" : "Ally";
        // The current names get an "Enemy" or "Ally" prefix, the same naming scheme other code
        // matches on, such as "AllyFloorContact". Calling this again prepends the prefix again.
        hurtBoxTransform.name = aString + hurtBoxTransform.name;
        floorContact.name = aString + floorContact.name;
    }

    public class VineSpawnState : State<VineMinion>
    {
        public VineSpawnState (string stName, FSM givenFSM, VineMinion givenEntity) : base (stName, givenFSM, givenEntity) { }

        public override void OnEnter()
        {
            parent.anim.Play("Spawn", -1, 0f);
        }

        public override void Update()
        {
            if (parent.anim.AnimPlayed())
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }
    }

    public class VineIdleState : State<VineMinion>
    {
        public VineIdleState(string stName, FSM givenFSM, VineMinion givenEntity) : base (stName, givenFSM, givenEntity) { }

        public override void OnEnter()
        {
            // isIdle is true only while in this state; OnExit clears it.
            parent.isIdle = true;
            parent.anim.Play("Idle", -1, 0f);
        }

        public override void Update()
        {
            if (parent.parentTrans == null)
                return;

            // No line-of-sight check is made here; any target in the list within attackRadius
            // qualifies.
            parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetList, parent.transform.position, parent.attackRadius, false, parent.parentSummonList);

            if (parent.closestTargetInfo != null)
            {
                parent.fsm.ChangeState("Attack");
                return;
            }
        }

        public override void OnExit()
        {
            parent.isIdle = false;
        }
    }
    
    public class VineAttackState : State<VineMinion>
    {
        public VineAttackState(string stName, FSM givenFSM, VineMinion givenEntity) : base (stName, givenFSM, givenEntity) { }

        public override void OnEnter()
        {
            // closestTargetInfo is the target Idle found just before switching, so this state
            // expects it to be non-null on entry.
            parent.FaceTarget(parent.closestTargetInfo.position);
            parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);
            parent.anim.Play("Attack", -1, 0f);
            // The hitbox is rotated toward the direction from this minion's hurt box to the
            // target's hurt box. The angle is negated when the minion is not facing right.
            parent.attack.transform.localEulerAngles = Globals.GetRotationVector((parent.closestTargetInfo.hurtBoxTransform.position - parent.hurtBoxTransform.position).normalized) * (parent.isFacingRight ? 1f : -1f);
        }

        public override void Update()
        {
            if (parent.anim.AnimPlayed())
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }
    }
}
