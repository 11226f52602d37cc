/*
 * Defines a floating orb enemy that drifts in a roam state and, after its cooldown, fires four
 * laser beams. On entering the attack, it stops, charges with particle effects and creates the
 * beams on the second windup frame. It then blasts every beam when the skill executes and resets
 * beams and effects on exit. Both states check queueDead in ExitTransition and go to Dead instead
 * of their usual next state. Knockback comes straight from the health damage event, while global
 * stats and audio setup are overridden to do nothing.
 */
using UnityEngine;

public class LaserOrb : Enemy
{
    private Transform attackOriginTrans;

    [HideInInspector]
    public bool queueDead;

    private ParticleSystem auraEmitter;

    public float attackTime = 0.75f;
    public float attackCD = 5f;
    public bool allowRoam = true;

    #region INIT
    public override void Awake()
    {
        // Set before base.Awake so the base setup already sees the fall collider disabled.
        disablePreventFallCollider = true;
        base.Awake();
    }

    public override void InitComponents()
    {
        base.InitComponents();
        attackOriginTrans = transform.Find("EnemySprite/AttackOrigin");
        // Each damage event applies knockback through the adapter below, whose signature matches
        // the handler.
        health.takeDamageEventHandlers += IndependentApplyKnockback;

        auraEmitter = transform.Find("AuraEmitter").GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Left empty so none of the base audio setup runs.
    /// </summary>
    public override void InitAudio()
    {
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";


        fsm.AddState(new LaserOrbRoamState("Idle", fsm, this));
        // The cooldown is randomized once per orb: an attackCD of 5 gives a value from 4 to 6, so
        // orbs do not attack in step.
        fsm.AddState(new LaserOrbAttackState("Attack", fsm, this, 0, 5, 0f, 16f,
            attackCD + Random.Range(-1f, 1f), true));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));

        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        fsm.ChangeState(fsm.defaultStateName);
        
    }

    /// <summary>
    /// Empty override, so global stat changes are not applied to this enemy.
    /// </summary>
    public override void ApplyGlobalStats() { }

    public override void Start()
    {
        base.Start();

        SoundManager.PlayAudioWithDistance("ChaosFormLong", transform.position);
    }
    #endregion

    #region OTHER METHODS
    void IndependentApplyKnockback(AttackInfo atkInfo, Entity ent = null)
    {
        // Adapts the damage handler signature; the entity argument is ignored.
        ApplyKnockback(atkInfo);
    }
    #endregion

    #region FSM STATES
    public class LaserOrbRoamState : RoamState
    {
        public new LaserOrb parent;

        public LaserOrbRoamState(string newName, FSM newFSM, LaserOrb newEnt) : 
            base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            animName = "Idle";
            updateFacingDirection = false;
            // Line of sight while roaming is blocked by both walls and obstacles.
            losLayerMask = ChaosCollisions.layerAllWallAndObst;
        }

        public override void Update()
        {
            // Extra skills get the first chance each frame; when one is handled, roaming is
            // skipped.
            if (parent.HandleExtraSkills(true, true, false)) { return; }

            // With allowRoam false the orb stays put, but extra skills are still checked.
            if (parent.allowRoam)
            {
                base.Update();
            }
        }

        public override void ExitTransition()
        {
            if (parent.queueDead)
            {
                fsm.ChangeState("Dead");
            }
            else
            {
                // Otherwise it changes to this same state by name, passing true as the second
                // argument.
                fsm.ChangeState(name, true);
            }
        }
    }

    public class LaserOrbAttackState : SkillState
    {
        public new LaserOrb parent;

        private int initDirection;
        /// <summary>
        /// Also sizes lbArray. CreateLasers steps by 2 through maxDirections, so 4 shots use every
        /// second of the 8 directions.
        /// </summary>
        private int numberOfShots = 4;
        private LaserBeam[] lbArray;

        private Vector2 currentPosition;

        private int maxDirections = 8;

        public string attackAnimName = "Attack";

        private ParticleEffect chargeEffect;
        private ParticleEffect blobChargeEffect;

        private bool firstFrame = false;
        private bool lasersCreated = false;

        public LaserOrbAttackState(string newName, FSM newFSM, LaserOrb newEnt, int newReq,
           int newPriority, float newMin, float newMax, float newCD,
           bool newAuto = true) :
           base(newName, newFSM, newEnt, newReq,
               newPriority, newMin, newMax, newCD,
               newAuto)
        {
            parent = newEnt;
            // The orb can attack without a clear line to its target.
            requireLineOfSight = false;
            castingAnimName = "Chargeup";
            lbArray = new LaserBeam[numberOfShots];
        }

        // OnEnter is called when the state is transitioned to
        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();

            // Start animation
            parent.anim.Play(castingAnimName);

            // Create windup stopwatch
            windupStopwatchID = ChaosStopwatch.Begin(parent.attackTime);

            exitTime = StdExitTime;

            // Create effect
            chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
            // Charge effect timings derive from StdWindupTime, while the windup itself lasts
            // parent.attackTime.
            chargeEffect.Play(3f, parent.attackOriginTrans.position, null,
                StdWindupTime * 0.75f);


            blobChargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect");
            blobChargeEffect.Play(30, parent.attackOriginTrans.position, null,
                StdWindupTime * 0.50f);

            // The aura stops while charging; OnExit restarts it.
            parent.auraEmitter.Stop();

            lasersCreated = false;
            firstFrame = true;
        }

        // Windup updates each frame
        public override void WindupUpdate()
        {
            // The first windup frame only clears the flag, so the lasers appear on the following
            // frame.
            if (firstFrame) 
            { 
                firstFrame = false; 
                return; 
            }

            if (!lasersCreated)
            {
                // The flag is set first, so only one set of beams is made per attack.
                lasersCreated = true;
                // Create lasers in alternating directions
                CreateLasers(parent.attackOriginTrans.position);
            }
        }


        public override void ExecuteSkill()
        {

            base.ExecuteSkill();

            parent.anim.Play(attackAnimName);

            for (int i = 0; i < numberOfShots; i++)
            {
                // Fires every beam that CreateLasers stored.
                lbArray[i].Blast();
            }
        }


        public override void OnExit()
        {
            base.OnExit();

            for (int i = 0; i < numberOfShots; i++)
            {
                // The null check covers leaving the state before the beams were created.
                if (lbArray[i] != null)
                {
                    lbArray[i].Reset();
                }
            }

            parent.auraEmitter.Play();

            chargeEffect.Stop();
            chargeEffect.effectEmitter.Clear();


            blobChargeEffect.Stop();
            blobChargeEffect.effectEmitter.Clear();
        }

        public override void ExitTransition()
        {
            if (parent.queueDead)
            {
                fsm.ChangeState("Dead");
            }
            else
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }

        private void CreateLasers(Vector2 givenPosition)
        {
            // The integer Random.Range excludes the upper bound, so the start index is 0 to 7.
            initDirection = Random.Range(0, maxDirections);

            for (int i = 0; i < numberOfShots; i++)
            {
                // Indices are (start + 2i) % 8, so a start of 5 gives 5, 7, 1, 3; targetVector is
                // left holding the last beam's direction.
                targetVector = Globals.GetCirclePositionVector(maxDirections, (initDirection + i * 2) % maxDirections);
                // Each beam is parented to the orb and rotated toward its direction.
                lbArray[i] = Globals.ChaosInst<LaserBeam>(LaserBeam.Prefab, parent.transform,
                    givenPosition, Globals.GetRotationQuaternion(targetVector));

                lbArray[i].attack.SetAttackInfo(parent.skillCategory,"NeutralLaserOrbAttack" , 1);

                // Set position to be attached to attackOrigin
                lbArray[i].parentTrans = parent.attackOriginTrans;
            }
        }
    }
    #endregion
}
