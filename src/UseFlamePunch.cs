/*
 * Runs a three-hit fire punch combo during a forward dash, then jumps backward. OnEnter fixes the
 * aim and installs dash speed and duration overrides, and FixedUpdate dashes until the move
 * reports done. Update calls ExecuteSkill once the animation passes its execute point, and a
 * stopwatch spaces the hits. Each hit replaces the previous FlamePunch, and the third is larger
 * and stronger and starts the jump. If a punch hits an enemy flagged ignoreGrab during the dash,
 * the dash is cut short and the jump range grows. The landing ends with a slam and a backward
 * slide.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFlamePunch : BaseJumpState
    {
        public static string staticID = "UseFlamePunch";

        Vector2 currentPosition;
        Quaternion currentQuat;
        FlamePunch currentFP;
        float baseScale, finalScale;
        int hitStopwatchID, hitCounter, maxHitCount;
        float hitDelay;

        NumVarStatMod dashSpdMod, dashDurMod;
        bool movementStopped;

        bool jumpStarted;
        bool spinAnimPlayed;

        public UseFlamePunch(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            // The cooldown is started in ExecuteSkill on each hit instead.
            startCooldownOnEnter = false;
            useSmartCD = true;

            SetAnimTimes(.25f, .2f, .35f, .55f, odPauseValue, 1f);

            dashSpdMod = new NumVarStatMod(staticID, 16f, 10, VarStatModType.OverrideWithMods, false);
            dashDurMod = new NumVarStatMod(staticID, .4f, 10, VarStatModType.OverrideWithMods, false);

            jumpTime = 0.3f;
            jumpRange = 2.5f;
            jumpHeight = 1.5f;
            jumpBalance = .7f;

            useCalcValues = false;
        }

        public override string OnEnterAnimStr
        {
            get { return parent.KickAnimStr; }
        }

        public override void OnEnter()
        {
            // BaseOnEnter is used rather than base.OnEnter, so the hold and execution flags are
            // reset here by hand.
            BaseOnEnter();

            dashSpdMod.modValue = 16f;
            holdStarted = false;
            holdReleased = false;
            skillExecuted = false;

            spinAnimPlayed = false;
            jumpStarted = false;
            movementStopped = false;
            // Restored on each entry because OnTargetHit raises it to 4 when a hit stops the dash.
            jumpRange = 2.5f;

            hitCounter = 0;
            maxHitCount = 3;
            hitDelay = .15f;

            if (IsEmpowered)
            {
                baseScale = 1.75f;
                finalScale = 3f;
            }
            else
            {
                baseScale = 1f;
                finalScale = 2.25f;
            }

            inputVector = parent.GetInputVector();
            // The aim and rotation stay fixed for the whole combo; every punch and the jump use
            // them.
            currentQuat = Globals.GetRotationQuaternion(inputVector);

            parent.movement.moveVector = inputVector;
            parent.movement.dashVector = inputVector;
            parent.movement.dashSpeedStat.AddMod(dashSpdMod);
            parent.movement.dashDurationStat.AddMod(dashDurMod);
            // dashTimer is seeded with the 0.4 duration override.
            parent.movement.dashTimer = dashDurMod.modValue;

            // Turned back on in OnExit.
            parent.ToggleEnemyFloorCollisions(false);
            parent.anim.PlayDirectional(OnEnterAnimStr, normalizedTime: animStartTime);
        }

        public override void Update()
        {
            // Until the jump begins, hits run through ExecuteSkill; base.Update runs only once the
            // jump has started.
            if (jumpStarted)
            {
                // The spin animation starts once, when the throw is past 40 percent of its travel.
                if (!spinAnimPlayed && parentThrow.PercentComplete > 0.4f)
                {
                    parent.anim.Play("SpinReverse");
                    spinAnimPlayed = true;
                }

                base.Update();
            }
            else if (skillExecuted)
            {
                ConcludeSkill();
            }
            else if (parent.anim.AnimPlayed(animExecTime))
            {
                ExecuteSkill();
            }
        }

        public override void FixedUpdate()
        {
            if (!movementStopped)
            {
                // The result is latched, so once DashToTarget returns true the dash is not run
                // again in this use.
                movementStopped = parent.movement.DashToTarget();
            }
        }

        public override void ExecuteSkill()
        {
            // Hits are gated by the stopwatch from the previous hit, so calls in between return at
            // once.
            if (!ChaosStopwatch.Check(hitStopwatchID))
            {
                return;
            }

            StartCooldownTimer();

            hitStopwatchID = ChaosStopwatch.Begin(hitDelay);

            // The stopwatch is started before hitDelay is lowered. So the gaps after the first and
            // second hits are both 0.15, and 0.125 first applies to the stopwatch begun on the
            // third hit.
            if (hitCounter >= 1)
            {
                hitDelay = .125f;
            }

            PlayAnim();

            // With maxHitCount 3, this is the third hit (counter 2). It is level 3 when empowered,
            // else 2, and is drawn at finalScale.
            if (hitCounter == maxHitCount - 1)
            {
                CreateFlamePunch(IsEmpowered ? 3 : 2);
            }
            else
            {
                CreateFlamePunch();
            }

            CameraController.ShakeCamera(.25f);

            hitCounter++;
            // After the final hit, the base execution runs and the backward jump begins, which
            // hands Update over to the jump branch.
            if (hitCounter >= maxHitCount)
            {
                base.ExecuteSkill();
                InitJump();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Both mods are removed by staticID, the key they were created with.
            parent.movement.dashSpeedStat.RemoveMod(staticID);
            parent.movement.dashDurationStat.RemoveMod(staticID);
            parent.ToggleEnemyFloorCollisions(true);
            CleanUpEventHandler();
        }

        void PlayAnim()
        {
            // The first hit keeps the kick animation started on entry. Later hits alternate: odd
            // counts play forehand and even counts play kick.
            if (hitCounter == 0)
            {
                return;
            }

            if (hitCounter % 2 == 0)
            {
                parent.anim.PlayDirectional(parent.KickAnimStr, normalizedTime: .25f);
            }
            else
            {
                parent.anim.PlayDirectional(parent.ForehandAnimStr, normalizedTime: .25f);
            }
        }

        void CreateFlamePunch(int givenLevel = 1)
        {
            // Unhooks the previous punch and schedules it for destruction after 0.25, so only one
            // is tracked at a time.
            CleanUpEventHandler();

            // Spawned one aim length ahead of the attack origin.
            currentPosition = (Vector2)parent.attackOriginTrans.position + inputVector;
            currentFP = this.ChaosInst<FlamePunch>(FlamePunch.Prefab, currentPosition, currentQuat);
            currentFP.SetScale(givenLevel > 1 ? finalScale : baseScale);
            currentFP.attack.SetAttackInfo(parent.skillCategory, skillID, givenLevel, false);
            currentFP.attack.knockbackOverwriteVector = inputVector;
            currentFP.isFinalHit = givenLevel > 1;

            if (!movementStopped)
            {
                // Removing before adding keeps one subscription. The handler is attached only
                // while the dash is still moving.
                currentFP.attack.entityCollisionEventHandlers -= OnTargetHit;
                currentFP.attack.entityCollisionEventHandlers += OnTargetHit;
            }

            SoundManager.PlayWithDistAndSPR("BlazingBlitzEnd", currentPosition);
            SoundManager.PlayWithDistAndSPR("FireballCast", currentPosition, .9f);
        }

        void OnTargetHit(Entity givenEntity)
        {
            if (movementStopped)
            {
                return;
            }

            // Only an Enemy whose health has ignoreGrab set stops the dash; other hits leave it
            // running.
            if (givenEntity != null && givenEntity is Enemy &&
                givenEntity.health != null && givenEntity.health.ignoreGrab)
            {
                movementStopped = true;
                parent.movement.EndMovement();
                parent.movement.MoveToMoveVector(8f);
                // Passing false detaches the handler but keeps the punch object alive.
                CleanUpEventHandler(false);
                jumpRange = 4f;
            }
        }

        void CleanUpEventHandler(bool removeRef = true)
        {
            if (currentFP != null && currentFP.attack != null)
            {
                currentFP.attack.entityCollisionEventHandlers -= OnTargetHit;
                if (removeRef)
                {
                    Destroy(currentFP.gameObject, .25f);
                    currentFP = null;
                }
            }
        }

        public override void OnLanding()
        {
            // Ignored if the landing has already happened or the FSM is heading to a Hurt or Dead
            // state, so the slam and slide don't override those.
            if (hasLanded || fsm.nextStateName.Contains("Hurt") ||
                fsm.nextStateName.Contains("Dead"))
            {
                return;
            }

            base.OnLanding();
            parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: .4f);
            // Slides back against the aim at speed 6.
            parent.movement.moveVector = -inputVector;
            parent.movement.MoveToMoveVector(6f);
        }

        void InitJump()
        {
            jumpStarted = true;
            startPosition = parent.transform.position;
            parent.spriteRenderer.sortingLayerName = "UI";
            SetThrowValues();
            // The target lies behind the player. With aim (1,0), start (0,0) and range 2.5, the
            // linecast end is (-2.5,0) if nothing blocks it, and adding half the aim gives (-2,0).
            // Walls and obstacles cut the linecast short.
            parent.throwScript.ThrowToTargetVector(Globals.GetLinecastVector(startPosition, startPosition - inputVector * jumpRange,
                layerMask: ChaosCollisions.layerAllWallAndObst) + inputVector * .5f);
            SoundManager.PlayAudioWithDistance("StandardJump", startPosition, maxDistFromListener: 24f);

            DustEmitter particleEmitter = PoolManager.GetPoolItem<DustEmitter>();
            particleEmitter.EmitCircle(50, scale: .25f, emitPosition: startPosition + Vector2.up * .5f);

            hasLanded = false;
            collidersEnabled = false;
            ToggleObjects(false);

            // Removed and then added, so repeated jumps don't stack landing handlers.
            parentThrow.onLandingEventHandlers -= OnLanding;
            parentThrow.onLandingEventHandlers += OnLanding;
            landingStopwatch.SetDelay(.1f);
        }
    }
}
