/*
 * A two-phase skill: a vine whip is spawned first, then, if targetPosition is set, the player
 * leaps there carrying a kick attack and lands into a slide. Update calls ExecuteSkill once the
 * animation reaches animExecTime, ConcludeSkill after execution, and the base jump update once the
 * jump has started. ExecuteSkill waits a one-second window after spawning the whip; a zero
 * targetPosition means no jump and the state just marks itself landed.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

///"Vine Whip"
public partial class Player : Entity
{
    public partial class UseVineJump : BaseJumpState
    {
        private VineJumpWhip currentVJ;
        /// <summary>
        /// ID of the one-second stopwatch that ends the whip phase.
        /// </summary>
        private int failStopwatchID;
        private bool atkStarted, atkCompleted, jumpStarted;
        private float jumpLerpVal;
        private Vector2 targetPosition;
        private RockBarrage currentRB;
        private Attack currentAtk;

        public UseVineJump(FSM fsm, Player parentPlayer) : 
            base(staticID, fsm, parentPlayer)
        {
            isMeleeSkill = true;
            // The cooldown instead starts in ExecuteSkill when the whip is spawned.
            startCooldownOnEnter = false;
            useSmartCD = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f);
            // Defaults only; ExecuteSkill recomputes height and time from the jump distance.
            jumpHeight = 1f;
            jumpTime = 0.25f;
            jumpBalance = odPauseValue;
        }
        
        public override string OnEnterAnimStr {get {return parent.ForehandAnimStr;}}

        public override void OnEnter()
        {
            BaseOnEnter();
            inputVector = GetInputVector(true, true, true);
            //Plays animation.
            parent.anim.PlayDirectional(OnEnterAnimStr, -1, animStartTime);
            holdStarted = false;
            holdReleased = false;
            skillExecuted = false;
            // Zero stands for no target and is reset on every entry.
            targetPosition = Vector2.zero;
            atkStarted = false;
            atkCompleted = false;
            jumpStarted = false;
            CameraController.ShakeCamera(0.25f);
        }

        public override void Update()
        {
            // Order matters: once the jump starts the base update owns the state, even though
            // skillExecuted is also set.
            if(jumpStarted) base.Update();
            else if(skillExecuted) ConcludeSkill();
            else if(parent.anim.AnimPlayed(animExecTime)) ExecuteSkill();
        }

        public override void ExecuteSkill()
        {
            if(!atkCompleted)
            {
                if(!atkStarted)
                {
                    atkStarted = true;
                    CreateVineJump();
                    failStopwatchID = ChaosStopwatch.Begin(1f);
                    StartCooldownTimer();
                }
                // Until the stopwatch finishes each call returns here, so the jump cannot start
                // within the first second.
                if(ChaosStopwatch.Check(failStopwatchID))
                {
                    atkCompleted = true;
                }
                return;
            }
            // A dash cancel leaves before the jump is set up.
            if(CancelToDash()) return;

            jumpStarted = true;
            if(targetPosition == Vector2.zero) hasLanded = true;
            else
            {
                //Lerp speed stuff.
                startPosition = parent.transform.position;
                parent.spriteRenderer.sortingLayerName = "UI";
                parent.anim.PlayDirectional(parent.KickAnimStr, normalizedTime: 0.1f);
                // Squared distance times 0.0275; Lerp clamps it, so squared distances above about
                // 36.4 give the full 0.25 s. Example: squared distance 20 gives 0.55 and jumpTime
                // 0.1825.
                jumpLerpVal = Vector2.SqrMagnitude(startPosition - targetPosition) * 0.0275f;
                jumpTime = Mathf.Lerp(0.1f, 0.25f, jumpLerpVal);
                jumpHeight = Mathf.Lerp(0.375f, odPauseValue, jumpLerpVal);
                SetThrowValues();
                parent.throwScript.ThrowToTargetVector(targetPosition);
                SoundManager.PlayAudioWithDistance("StandardJump", startPosition);
                hasLanded = false;
                collidersEnabled = false;
                ToggleObjects(false);
                // Removing first keeps a single OnLanding subscription across repeated entries.
                parentThrow.onLandingEventHandlers -= OnLanding;
                parentThrow.onLandingEventHandlers += OnLanding;
                landingStopwatch.SetDelay(0.08f);
                //Starts kick attack.
                currentAtk = this.ChaosInst<Attack>(Attack.CirclePrefab, null, null, parent.attackOriginTrans);
                currentAtk.SetAttackInfo(parent.skillCategory, skillID, 
                    (IsEmpowered)? 4 : 3);
                currentAtk.knockbackOverwriteVector = inputVector;
                Object.Destroy(currentAtk.GetComponent<Rigidbody2D>());
                currentAtk.attackCollisionEventHandlers -= OnKickHit;
                currentAtk.attackCollisionEventHandlers += OnKickHit;
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(
                    50, 0.25f, 
                    emitPosition: startPosition + Vector2.up * 0.5f
                );
                SoundManager.PlayAudioWithDistance("StandardJump", startPosition);
            }
            base.ExecuteSkill();
        }

        public override void OnLanding()
        {
            //Edits landing script for kick usage.
            if(!jumpStarted || hasLanded || fsm.nextStateName.Contains("Hurt") || fsm.nextStateName.Contains("Dead")) return;
            base.OnLanding();
            parent.anim.PlayDirectional(parent.SlideAnimStr, normalizedTime: 0f);
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(0);
            if(currentAtk != null)
            {
                // Unsubscribing and destroying the kick stops it from hitting after landing.
                currentAtk.attackCollisionEventHandlers -= OnKickHit;
                if(currentAtk.gameObject != null) Object.Destroy(currentAtk.gameObject);
                currentAtk = null;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // The fall and collision toggles from the jump are reverted here and in CleanUp.
            parent.ToggleEnemyFloorCollisions(true);
            CleanUp();
        }
    }
}
