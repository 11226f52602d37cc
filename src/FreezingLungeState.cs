using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Defines properties and methods for the FreezingLungeState.
    /// </summary>
    public class FreezingLungeState : Player.SkillState
    {
        #region Private Fields

        /// <summary>The current FreezingLungeFist instance</summary>
        private FreezingLungeFist currentFL;

        /// <summary>Start position of the dash</summary>
        private Vector2 startPosition;

        /// <summary>Calculated velocity based on input vector</summary>
        private float calcVelocity;

        /// <summary>Base Knockback multiplier for the state.</summary>
        private float initKbMultiplier;

        /// <summary>Flag to check if the skill has executed</summary>
        private bool dashInitiated;

        /// <summary>Flag to check if the attack has activated</summary>
        private bool attackActivated;

        /// <summary>Flag to check if the attack is completed</summary>
        private bool attackCompleted;

        /// <summary>Counter used exclusively for ultimates</summary>
        private int ultCounter;

        /// <summary>Flag to check if the ultimate is completed</summary>
        private bool ultCompleted;

        /// <summary>Movement Flag</summary>
        private bool movementStopped;

        #endregion

        #region Static Fields

        /// <summary>Static ID used to identify the FreezingLungeState</summary>
        public static string staticID = "FreezingLunge";

        /// <summary>Movement vector magnitude</summary>
        private static float velocityMagnitude = 60f;

        /// <summary>Hit count required for the ultimate</summary>
        private static int ultHitCount = 3;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the FreezingLungeState class.
        /// </summary>
        /// <param name="parentFSM">The finite state machine controlling this state.</param>
        /// <param name="parentEntity">The player entity associated with this state.</param>
        public FreezingLungeState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // Hold skill that moves and hits; ultimate mode chains three stages through
            // ultCounter.
            hasSignatureVariant = true;
            isMovementSkill = true;
            isMeleeSkill = true;
            isHoldSkill = true;
            // Six animation thresholds for this skill; the cancel time used in ExecuteSkill comes
            // from these.
            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        #endregion

        #region Accessors & Mutators

        /// <summary>
        /// Gets the animation played on enter.
        /// </summary>
        public override string OnEnterAnimStr { get { return parent.ForehandAnimStr; } }

        #endregion

        #region Action Methods

        /// <summary>
        /// Called when entering the state, initializes the skill.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Ultimate progress resets on every enter; non-ultimate runs never read these fields.
            if (isUltimate)
            {
                ultCompleted = false;
                ultCounter = 0;
            }

            // The opening ultimate fist uses level 3, the normal lunge level 1.
            CreateFreezingLunge(isUltimate ? 3 : 1);

            // Sets player targetability to false to prevent being walked.
            parent.ToggleEnemyFloorCollisions(false);
            parent.TogglePreventFallCollider(false);

            // Clears the step flags so ExecuteSkill starts from the dash stage.
            SetInitVars(velocityMagnitude);
            parent.movement.moveVector = inputVector;
            parent.movement.dashVector = inputVector;
        }

        /// <summary>
        /// Overrides the behavior of the state when the button to execute it is held.
        /// </summary>
        public override void HandleHoldButton()
        {
            // Overwrites the cancel to allow dashes mid-skill activation.
            if (isUltimate && ultCounter > 0 && CancelToDash(true)) return;

            holdReleased = parent.anim.AnimPlayed(animExecTime);
        }

        /// <summary>
        /// Executes the skill, adjusting knockback and velocity based on animation progress.
        /// </summary>
        public override void ExecuteSkill()
        {
            // Initial start of the skill does the dash.
            if (!dashInitiated)
            {
                dashInitiated = true;
                // Velocity is magnitude × dash duration stat × 8; at 60 and a duration of 0.1 that
                // is 48 units per second.
                parent.rigidbody2D.velocity = inputVector * calcVelocity * parent.movement.dashDurationStat.CurrentValue * 8f;
                SoundManager.PlayWithDistAndSPR("IceDash", parent.transform.position);

                // The fist's charge effects stop when the dash starts.
                if (currentFL != null)
                    currentFL.StopEffects();
            }

            // Secondary mid-way through animStartTime to animCancelalTime which activates the damage box
            if (!attackActivated)
            {
                // Only the first pass activates the hitbox; later passes skip it until SetInitVars
                // clears the flag.
                attackActivated = true;
                if (currentFL != null)
                {
                    // Activate the SharpIceShard Fist.
                    currentFL.Execute();
                }
            }

            // Cancel to skill movement when the animation is at the cancel time.
            if (!attackCompleted)
            {
                // Before the cancel point knockback follows current speed; at it the fist is
                // removed and the trail drawn from the stage start.
                if (parent.anim.AnimPlayed(cancelThreshold))
                {
                    // Set attackCompleted to true once it reaches the cancel time.
                    attackCompleted = true;

                    // Cleanup the fist.
                    if (currentFL != null)
                    {
                        currentFL.Reset();
                        // Cleared without unsubscribing OnTargetHit; CleanupFist does that on the
                        // next lunge or on exit.
                        currentFL = null;
                    }

                    // Spawn the snow trail.
                    this.ChaosInst<SnowTrail>(SnowTrail.Prefab).EmitTrail(startPosition, parent.attackOriginTrans.position, 0);
                }
                else
                {
                    // Scale the kbMultiplier with the velocity to make it more usable for different uses and mechanics.
                    if (currentFL != null)
                        currentFL.attack.atkInfo.knockbackMultiplier = (initKbMultiplier * parent.rigidbody2D.velocity.magnitude) * 0.025f;
                }
            }
            // Ultimate Variant...
            else
            {
                // if (ultCounter == 0) handled by the user input condition... (See the HandleHoldButton override for more detail)
                if (isUltimate && !ultCompleted)
                {
                    // Each pass after a stage finishes moves the ultimate on: stage 1 kick, stage
                    // 2 strike, 3 ends the chain.
                    ultCounter++;
                    switch (ultCounter)
                    {
                        case 1:
                            // Default state animation skip, and set attack settings for DarkKick.
                            parent.anim.PlayDirectional(parent.KickAnimStr, -1, 0.2f);
                            CreateFreezingLunge(3);
                            // Later stages dash at half speed, 30 instead of 60.
                            SetInitVars(velocityMagnitude * 0.5f);
                            break;
                        case 2:
                            // Set animations and attack settings for Basic Strike.
                            parent.anim.PlayDirectional(OnEnterAnimStr, normalizedTime: animStartTime);
                            CreateFreezingLunge();
                            SetInitVars(velocityMagnitude * 0.5f);
                            // The strike stage multiplies the knockback from CreateFreezingLunge
                            // by 1.75.
                            initKbMultiplier *= 1.75f;
                            break;
                        case 3:
                            ultCompleted = true;
                            break;
                    }
                }
                // Default state animation and skill execution.
                else
                    base.ExecuteSkill();
            }
        }

        /// <summary>
        /// Concludes the skill, completing FSM state exit so long as moveVector reset has not completed, then it hijacks to another state.
        /// </summary>
        public override void ConcludeSkill()
        {
            // If a hit stopped movement the state ends normally; otherwise the player slides out
            // of the lunge.
            if (movementStopped)
                base.ConcludeSkill();
            else
                fsm.ChangeState(SlideState.staticID);
        }

        /// <summary>
        /// Called when exiting the state, cleans up temporary objects used for the skill.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            // Movement ends before collisions come back, so the player is no longer dashing when
            // they are restored.
            parent.movement.EndMovement();
            // Resets player targetability.
            parent.ToggleEnemyFloorCollisions(true);
            parent.TogglePreventFallCollider(true);

            CleanupFist();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cleans up the FreezingLungeFist skill.
        /// </summary>
        private void CleanupFist()
        {
            if (currentFL != null)
            {
                // Unsubscribing is harmless when the handler was never added.
                currentFL.attack.entityCollisionEventHandlers -= OnTargetHit;
                currentFL.Reset();
                currentFL = null;
            }
        }

        /// <summary>
        /// Sets initial variables for skill execution.
        /// </summary>
        /// <param name="givenVelocity">The magnitude of velocity for the dash</param>
        private void SetInitVars(float givenVelocity)
        {
            calcVelocity = givenVelocity;
            dashInitiated = false;
            attackActivated = false;
            attackCompleted = false;
            // holdReleased is reset too so each stage needs its own hold check.
            holdReleased = false;
        }

        /// <summary>
        /// Creates the FreezingLungeFist skill
        /// </summary>
        /// <param name="givenLevel">The level given for the skill.</param>
        private void CreateFreezingLunge(int givenLevel = 1)
        {
            // Resets the current FL / clamps it before instantiating a new one.
            CleanupFist();

            // Set start position used to spawn the other snow effect.
            startPosition = parent.attackOriginTrans.position;

            // Instantiate the SharpIceShard.
            currentFL = this.ChaosInst<FreezingLungeFist>(FreezingLungeFist.Prefab,
                startPosition - inputVector, Globals.GetRotationQuaternion(inputVector));
            // The fist follows the attack origin one input length behind it, matching its spawn
            // point.
            currentFL.parentObject = parent.gameObject;
            currentFL.parentEntity = parent;
            currentFL.followTrans = parent.attackOriginTrans;
            currentFL.followOffset = -inputVector;
            currentFL.SetSkillInfo(parent.skillCategory, skillID, givenLevel, isUltimate);
            currentFL.attackVec = inputVector;

            // Initializes skill tracking
            currentFL.isEmpowered = IsEmpowered;
            // The ice shard attack level is fixed at 2 for every stage.
            currentFL.iceShardAttackLevel = 2;

            // Sets the kbMultiplier to something that isn't 0.
            initKbMultiplier = Mathf.Max(1f, skillData.GetValue<float>(StatData.kbMultiStr, givenLevel));

            // Zombie edit for post Entity Collision event functionality by ignoring kb on enemies but resetting their velocity...
            if (isUltimate && givenLevel != 1)
            {
                // Removing before adding keeps a reused fist from getting a second handler; only
                // ultimate stages above level 1 take the hit stop.
                currentFL.attack.entityCollisionEventHandlers -= OnTargetHit;
                currentFL.attack.entityCollisionEventHandlers += OnTargetHit;
            }

            // Each new fist re-arms the hit stop.
            movementStopped = false;

            SoundManager.PlayAudioWithDistance("IceForm", parent.transform.position);
        }

        private void OnTargetHit(Entity entity)
        {
            // Return if the movement has stopped OR we reached ultHitCount OR the given entity is null OR we are checking it against a destructible
            if (movementStopped || ultCounter >= ultHitCount || entity == null || entity is Destructible) return;

            // Stop the user's movement & perform a small dash.
            movementStopped = true;
            parent.movement.EndMovement();
            // After stopping, a short 6 unit push keeps some follow-through.
            parent.movement.MoveToMoveVector(6f, false);
        }

        #endregion
    }
}
