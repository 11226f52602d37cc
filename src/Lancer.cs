/*
 * Defines a lance-wielding enemy with a rotational melee attack, a pit-crossing dash, a diagonal
 * dash and a leaping attack. The melee state shifts the lance sprite's sorting offset when facing
 * down and clears it on exit. The leap state winds up, then throws the lancer along a ThrownItem
 * arc toward the closest target. While airborne it turns off its ground presence, and it spawns a
 * LanceStrike when the arc starts to fall. It leaves once the ThrownItem landing event has fired
 * and a short stopwatch has ended. Both states read throwScript and lanceSorter, which
 * InitComponents looks up.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lancer : Enemy
{
    [HideInInspector]
    public ThrownItem throwScript;
    /// <summary>
    /// The rotational attack state changes this component's yValueOffset.
    /// </summary>
    private SortSpriteLayer lanceSorter;

    #region INIT
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        // Declare skillIDs
        attackSkillID = "NeutralLancerAttack";

        // Init FSM
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new LancerAttackStateRotational("Attack", fsm, this)
        {
            multiAnimAttack = true,
        });
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        // Attacks
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = true,
            dashOverPits = true,
            onlyDashOverPits = true,
            castingAnimName = "Dash",
        });
        fsm.AddState(new LancerLeapAttackState("NeutralLancerLeapAttack", fsm, this, 1, 5, 
            attackRadius - 1f, 10f, 8f, true));
        fsm.AddState(new DiagonalDashState("DiagonalDash", fsm, this, 2, 9, 0f, 10f, 6f, true)
        {
            castingAnimName = "Dash",
        });

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitComponents()
    {
        base.InitComponents();
        throwScript = GetComponent<ThrownItem>();
        // Found by child path, so renaming EnemyAttackBox/LanceSprite in the prefab breaks this
        // lookup.
        lanceSorter = transform.Find("EnemyAttackBox/LanceSprite").GetComponent<SortSpriteLayer>();
    }

    public override void InitAudio()
    {
        base.InitAudio();
        attackAnimAudioPlayTime = 0.55f;
        attackAudioID = "KnightAttack";

        minPitch = 0.85f;
        maxPitch = 0.95f;
    }

    public override void InitElement()
    {
        base.InitElement();
        // Collects the lance and attack sprites so the InitElement overload also covers these
        // child renderers.
        List<SpriteRenderer> newList = new List<SpriteRenderer>();
        newList.Add(transform.Find("EnemyAttackBox/LanceSprite").GetComponent<SpriteRenderer>());
        newList.Add(transform.Find("EnemyAttackBox/AttackSprite").GetComponent<SpriteRenderer>());

        InitElement(newList);
    }
    #endregion

    #region FSM STATES
    public class LancerAttackStateRotational : AttackStateRotational
    {
        /// <summary>
        /// Hides the base parent field with the Lancer type; the constructor sets it so lanceSorter
        /// is reachable.
        /// </summary>
        public new Lancer parent;

        public LancerAttackStateRotational(string newName, FSM newFSM, Lancer newEnt) :
            base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Facing down, the lance is sorted with a -1.5 y offset during the attack; every other
            // direction uses 0.
            if (parent.facingDirection == FacingDirection.Down)
            {
                parent.lanceSorter.yValueOffset = -1.5f;
            }
            else
            {
                parent.lanceSorter.yValueOffset = 0f;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            // Clears the offset so later states start from 0, whatever direction the attack used.
            parent.lanceSorter.yValueOffset = 0f;
        }
    }

    public class LancerLeapAttackState : SkillState
    {
        /// <summary>
        /// The throw target is shifted by this multiple of targetVector, so it lands a quarter of
        /// targetVector back from jumpLocation.
        /// </summary>
        protected float jumpOffset = -0.25f;

        protected ThrownItem throwScript;
        protected Vector2 jumpLocation;

        /// <summary>
        /// Started in OnLanding; Update exits only once it is no longer running.
        /// </summary>
        protected ChaosQuickStopwatch landingStopwatch = new ChaosQuickStopwatch(0.5f);

        protected bool hasJumped = false;
        protected bool hasLanded = false;
        protected bool attackCreated = false;
        protected bool useCastingCircle = true;
        protected float lanceAtkRadius = 2f;
        protected bool emitFloorCrater = true;
        protected bool useAltJumpAnim = true;

        protected BoolVarStatMod airborneStatMod;

        protected CastingCircle castingCircle;
        protected LanceStrike currentLS;

        public new Lancer parent;

        public LancerLeapAttackState(string newName, FSM newFSM, Lancer newEnt, int newReq,
            int newPriority, float newMin, float newMax, float newCD,
            bool newAuto = true) :
            base(newName, newFSM, newEnt, newReq,
                newPriority, newMin, newMax, newCD,
                newAuto)
        {
            parent = newEnt;
            useTargetHurtBox = false;

            // This single modifier, keyed by skillID, is applied and removed through
            // ToggleObjects.
            airborneStatMod = new BoolVarStatMod(skillID, true);
        }

        public override bool IsReady()
        {
            // The leap is offered only while the lancer can move.
            return parent.MovementEnabled && base.IsReady();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();

            parent.anim.Play("JumpWindup");


            // The target position is fixed at entry; with no closest target, the lancer jumps in
            // place.
            jumpLocation = (Vector2)(parent.closestTargetInfo == null ?
                parent.transform.position :
                parent.closestTargetInfo.position);

            // Subscribed on each entry and removed in OnExit, so one handler is attached per leap.
            parent.throwScript.onLandingEventHandlers += OnLanding;

            if (useCastingCircle)
            {
                castingCircle = CastingCirclePool.Spawn
                    ("Spin", parent.transform.position, true, parent.gameObject,
                    true, false, 0f, lanceAtkRadius, 0f, CastingCircle.enemyColor);
            }


            // The windup lasts 1.25 times the standard windup.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);

            // These flags are reset on each entry because the same state object is reused.
            hasJumped = false;
            hasLanded = false;
            attackCreated = false;
        }

        public override void Update()
        {

            if (!hasJumped)
            {
                if (ChaosStopwatch.Check(windupStopwatchID))
                {
                    hasJumped = true;

                    if (useAltJumpAnim)
                    {
                        parent.anim.Play("JumpAlt");
                    }
                    else
                    {
                        parent.anim.Play("Jump");
                    }

                    // Moves the sprite to the UI sorting layer for the jump; OnLanding puts it
                    // back on Actor.
                    parent.spriteRenderer.sortingLayerName = "UI";

                    parent.throwScript.ThrowToTargetVector(jumpLocation + targetVector * jumpOffset);
                    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50,
                        0.25f, -1f, -1f, parent.transform.position);

                    SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position);

                    // Marks the lancer airborne and disables its hurtbox, floor contact and
                    // fall-prevention collider for the flight.
                    ToggleObjects(false);
                }
            }
            else
            {
                if (!attackCreated)
                {
                    // The strike is created once, on the first frame the throw reports falling.
                    if (parent.throwScript.isFalling)
                    {
                        attackCreated = true;
                        CreateLanceStrike();
                    }
                }

                // Exiting needs both the landing event and the finished landing stopwatch.
                if (hasLanded && !landingStopwatch.IsRunning)
                {
                    ExitTransition();
                }
            }
        }

        public override void OnExit()
        {
            // When the state is left mid-air, this runs the landing logic so the layer, stat and
            // objects are restored.
            if (hasJumped && !hasLanded)
            {
                OnLanding();
            }
            base.OnExit();

            // Also covers exits before the jump, when OnLanding never ran.
            ToggleObjects(true);

            // Unsubscribes so landings from later throws do not call into this state.
            parent.throwScript.onLandingEventHandlers -= OnLanding;

            if (castingCircle != null)
            {
                castingCircle.Reset();
            }
        }

        public virtual void OnLanding()
        {
            hasLanded = true;
            ToggleObjects(true);
            landingStopwatch.IsRunning = true;

            parent.spriteRenderer.sortingLayerName = "Actor";

            DeactivatePowerUpEffect();

            // Replaces the aimed point with the actual landing point for the effects below.
            jumpLocation = parent.transform.position;

            if (emitFloorCrater)
            {
                PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, jumpLocation);
            }
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100,
                0.25f, -1f, -1f, jumpLocation);

            SoundManager.PlayAudioWithDistance("GroundSlam", jumpLocation);
        }

        public virtual void ToggleObjects(bool status)
        {
            // A status of true means grounded: the airborne modifier is on when status is false,
            // and the other three objects follow status directly.
            parent.airborneStat.Modify(airborneStatMod, !status);
            parent.hurtBoxTransform.gameObject.SetActive(status);
            parent.floorContact.SetActive(status);
            parent.TogglePreventFallCollider(status);
        }

        public virtual void CreateLanceStrike()
        {
            // Spawned one targetVector ahead of the lancer's current position. It uses level 1 and
            // the same lanceAtkRadius that sized the casting circle.
            currentLS = ChaosInst<LanceStrike>(LanceStrike.Prefab,
                (Vector2)parent.transform.position + targetVector);
            currentLS.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentLS.attackRadius = lanceAtkRadius;

            currentLS.SetPaletteIndex(parent.paletteIndex);

            // Removes the warning circle once the strike itself exists.
            if (castingCircle != null)
            {
                castingCircle.Reset();
            }
        }
    }
    #endregion
}
