/*
 * A ranged familiar that stops when it has a target, charges with a cyan outline, fires one
 * fireball along the aim fixed at the start of the charge, pauses, and then returns to its default
 * state. InitFSM registers the attack state under a name that Start also uses to enter it.
 * InitComponents caches the child "AttackOrigin" transform that the shot spawns from. Start goes
 * straight into the attack when a target is already within attackRadius. Leaving the attack
 * restarts the inherited attackStopwatch.
 */
using Chaos;
using UnityEngine;

public class OrbShootFamiliar : OrbFamiliar
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab on first read and caches it in the static field; later reads return
            // the cached object while it is non-null.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/OrbShootFamiliar.prefab"));
        }
    }

    protected Transform attackOriginTrans;

    public override void InitFSM()
    {
        // The name is set before the base call and is then used both to register the attack state
        // below and, in Start, to enter it.
        attackStateName = "Attack";
        base.InitFSM();
        attackSkillID = "OrbShootFamiliarAttack";
        fsm.AddState(new OrbShootAttackState(attackStateName, fsm, this));
    }
    public override void InitComponents()
    {
        base.InitComponents();
        attackOriginTrans = transform.Find("AttackOrigin");
    }
    public override void Start()
    {
        base.Start();
        // The attack is entered only when a target is returned, because OnEnter reads
        // closestTargetInfo.position with no null check.
        if (UpdateTargetInfo(attackRadius) != null)
        {
            fsm.ChangeState(attackStateName);
        }
    }
    public class OrbShootAttackState : State<OrbShootFamiliar>
    {
        private bool attackComplete;
        /// <summary>
        /// The charge stopwatch is built with 0.5 and the post-shot pause with 0.25; Update waits
        /// on the first before firing and on the second before leaving.
        /// </summary>
        private ChaosQuickStopwatch chargeStopwatch = new ChaosQuickStopwatch(0.5f);
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.25f);
        private Vector3 resetPosition;
        private Vector3 targetVector;
        public OrbShootAttackState(string newName, FSM newFSM, OrbShootFamiliar newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            parent.movement.EndMovement();
            chargeStopwatch.IsRunning = true;
            attackComplete = false;
            // Aim is taken once here, so a target that moves during the charge is not tracked; the
            // shot goes where the target was on entry.
            targetVector = (parent.closestTargetInfo.position - parent.transform.position).normalized;
            parent.movement.dashVector = targetVector;
            parent.anim.Play("Charging", -1, 0f);
            parent.spriteRenderer.material.SetColor("_OutlineColor", Color.cyan);
            SoundManager.PlayAudioWithDistance("LaserOrbWindup", parent.transform.position, null, 24, 0.1f, SoundManager.StandardPitchRange);
        }
        public override void Update()
        {
            if (chargeStopwatch.IsRunning)
            {
                return;
            }
            if (!attackComplete)
            {
                // Setting attackComplete fires the shot only once per entry; later frames only
                // wait for delayStopwatch and then leave.
                attackComplete = true;
                parent.anim.Play("Idle", -1, 0f);
                parent.spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
                ShootFireball();
                delayStopwatch.IsRunning = true;
            }
            else
            {
                if (!delayStopwatch.IsRunning)
                {
                    fsm.ChangeState(fsm.defaultStateName);
                }
            }
        }
        public override void OnExit()
        {
            parent.spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
            // Restarting the cooldown on every exit, including one forced by another state, keeps
            // a gap before the next attack.
            parent.attackStopwatch.IsRunning = true;
        }
        private void ShootFireball()
        {
            // Spawned under the familiar's parent rather than the familiar, so the fireball does
            // not follow the familiar's movement, and rotated to face targetVector.
            EnemyFireball fireball = Object.Instantiate(EnemyFireball.Prefab,
                parent.attackOriginTrans.position,
                Globals.GetRotationQuaternion(targetVector),
                parent.transform.parent).GetComponent<EnemyFireball>();

            fireball.attackBox.SetAttackInfo(parent.skillCategory, parent.attackSkillID);
            fireball.attackBox.collider.enabled = true;

            fireball.moveVector = targetVector;
            fireball.moveSpeed = 6f;
            fireball.flyTime = 2f;
            fireball.anim.Play("Spawn");
            fireball.SetColor(3);
            fireball.Show();
            SoundManager.PlayAudioWithDistance("MageFireballRelease", fireball.transform.position);
        }
    }
}
