/*
 * A movement melee skill. OnEnter spawns seven water balls fanned behind the player, shuffles
 * their firing order and starts a stopwatch of seven 0.12 s intervals. Each ExecuteSkill call
 * first offers a dash cancel; each ready tick plays a hand animation, moves the player and
 * launches the next ball along the input with slight random spread. After the last tick one more
 * interval passes before a final step. If empowered at entry, a following water shield spawns and
 * the shield value rises by 50. A further lunge and shield blast then come before the base skill
 * finishes. The bonus shield is removed at the end or on exit, unless the next state is Hurt or
 * Dead.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.ListExtensions;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class UseAquaBlitz : SkillState
    {
        public static string staticID = "UseAquaBlitz";

        /// <summary>
        /// halfCount centres the seven balls on offset 0, giving indices -3 to 3 around the
        /// backward direction.
        /// </summary>
        static int atkCount = 7;
        static int halfCount = 3;
        static float atkInterval = 0.12f;

        static float atkMoveSpeed = 8f;

        int atkStopwatchID;

        /// <summary>
        /// comboCompleted marks that all ticks have fired; atkCompleted marks that the final step
        /// after them has run too.
        /// </summary>
        bool atkCompleted;
        bool comboCompleted;

        AquaBlitzBall currentAB;

        Vector2 spawnPosition;
        Vector2 offsetVec;

        Vector3 aimVector;

        WaterBlast shieldWB;

        /// <summary>
        /// Shield value recorded just before the +50 bonus; ResetShieldValue clamps back to it.
        /// </summary>
        int shieldOriginalValue;

        /// <summary>
        /// Makes ResetShieldValue act at most once per empowered cast.
        /// </summary>
        bool shieldValueReset;

        /// <summary>
        /// Snapshot of IsEmpowered at entry that drives the flow, though ResetShieldValue checks
        /// IsEmpowered live.
        /// </summary>
        bool useEmpowered;
        bool empStarted;

        List<AquaBlitzBall> abList = new List<AquaBlitzBall>();

        public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }

        public UseAquaBlitz (FSM parentFSM, Player parentEnt) :
            base(
                staticID,
                parentFSM,
                parentEnt)
        {
            isMovementSkill = true;
            isMeleeSkill = true;

            SetAnimTimes(0.25f, 0.2f, 0.25f, 0.45f, 0.65f, 1f);
        }

        #region StateMethods
        public override void OnEnter()
        {
            base.OnEnter();
            offsetVec = -inputVector *
                0.2f;
            parent.movement.moveVector = inputVector;

            atkCompleted = false;
            comboCompleted = false;

            abList.Clear();
            atkStopwatchID = ChaosStopwatch.Begin(0f, true, atkInterval, atkCount);
            for (int i = 0; i < atkCount; ++i)
            {
                CreateAquaBlitz(i);
            }
            // Firing takes balls from the front of the list, so the shuffle randomises which fan
            // position fires first.
            abList.Shuffle();

            // Empowered Settings
            useEmpowered = IsEmpowered;

            if (useEmpowered)
            {
                empStarted = false;
                shieldValueReset = false;

                CreateShield();
                
                // Read after the shield is created but before the +50, so the clamp later removes
                // only the bonus.
                shieldOriginalValue = parent.health.CurrentShieldValue;

                parent.health.CurrentShieldValue += 50;

                ApplyStopElement();

                // The empowered entry starts with a lunge at twice the attack move speed, 16.
                parent.movement.MoveToMoveVector(
                    atkMoveSpeed * 2f);
            }
        }

        public override void ExecuteSkill()
        {
            // Called every frame, so the player can dash out at any phase.
            CancelToDash(true);
            if (!atkCompleted)
            {
                if (!comboCompleted)
                {
                    switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
                    {
                        case StopwatchState.Running:
                            break;
                        case StopwatchState.Ready:
                            PlayAnimAndMove();
                            FireAquaBlitz();
                            break;
                        // When the ticks run out, the same ID is reused as a one-shot 0.12 s timer
                        // that gates the final step.
                        case StopwatchState.Done:
                            comboCompleted = true;
                            atkStopwatchID = ChaosStopwatch.Begin(atkInterval);
                            break;
                    }
                }

                if (ChaosStopwatch.Check(atkStopwatchID))
                {
                    atkCompleted = true;
                    PlayAnimAndMove();
                    
                    // Empowered casts start another interval to space the lunge that follows.
                    if (useEmpowered)
                    {
                        atkStopwatchID = ChaosStopwatch.Begin(atkInterval);
                    }
                }
            }
            else
            {
                // The empowered tail runs in order: wait one interval, lunge at 24 and wait again,
                // then stop moving, remove the bonus shield and blast. Only then does the base
                // ExecuteSkill run. Non-empowered casts go straight to the base.
                if (useEmpowered)
                {
                    if (!ChaosStopwatch.Check(atkStopwatchID))
                    {
                        return;
                    }
                    else if (!empStarted)
                    {
                        empStarted = true;

                        parent.anim.PlayDirectional(
                            parent.PBAoEAnimStr, -1, 0.2f);
                        parent.movement.MoveToMoveVector(24f);
                        atkStopwatchID = ChaosStopwatch.Begin(atkInterval);
                        return;
                    }
                    else
                    {
                        parent.movement.EndMovement();
                    }

                    ResetShieldValue();

                    if (shieldWB != null)
                    {
                        shieldWB.Blast();
                    }
                }

                base.ExecuteSkill();
            }
        }

        public override void OnExit()
        {
            // When leaving for a Hurt or Dead state, the bonus shield is kept, so it can still
            // absorb that hit.
            if (!fsm.nextStateName.Contains("Hurt") &&
                !fsm.nextStateName.Contains("Dead"))
            {
                ResetShieldValue();
            }

            base.OnExit();
            // Balls never fired (not activated) are reset; fired balls are left to finish on their
            // own.
            for (int i = abList.Count - 1; i >= 0; --i)
            {
                if (!abList[i].activated)
                {
                    abList[i].Reset();
                }
            }

            if (shieldWB != null)
            {
                shieldWB.Dissipate();
            }
        }
        #endregion

        #region StateMethods (Non-State)
        void CreateShield()
        {
            shieldWB = this.ChaosInst<WaterBlast>(
                WaterBlast.Prefab,
                parent.attackOriginTrans.position,
                Globals.GetRotationQuaternion(inputVector));
            shieldWB.attack.SetAttackInfo(
                parent.skillCategory,
                skillID,
                2);
            shieldWB.attack.knockbackOverwriteVector = inputVector;
            // The shield's hitbox is enlarged by half, and its later blast uses skill level 3.
            shieldWB.attack.transform.localScale *= 1.5f;
            shieldWB.blastSkillLevel = 3;

            // The shield stays on the attack origin as the player lunges.
            shieldWB.gameObject.AddComponent<FollowTransform>().followTransform =
                parent.attackOriginTrans;
        }

        void ResetShieldValue()
        {
            // The value only ever goes down. Example: original 20 plus 50 gives 70; after taking
            // 30 it is 40, which resets to 20. After taking 60 it is 10, which stays 10.
            if (!IsEmpowered || shieldValueReset)
            {
                return;
            }
            shieldValueReset = true;

            if (parent.health.CurrentShieldValue > shieldOriginalValue)
            {
                parent.health.CurrentShieldValue = shieldOriginalValue;
            }
        }
        
        void CreateAquaBlitz(int givenIndex)
        {
            // Offsets are centred on -inputVector, so the fan sits behind the player's aim.
            offsetVec = Globals.GetRotatedCircleVector(30, givenIndex - halfCount, -inputVector);

            spawnPosition = (Vector2)parent.attackOriginTrans.position + offsetVec;

            currentAB = this.ChaosInst<AquaBlitzBall>(
                AquaBlitzBall.Prefab,
                spawnPosition);
            currentAB.attack.SetAttackInfo(
                parent.skillCategory, skillID, 1);

            // Each ball idles 1.25 to 1.75 offsets further out than its spawn point, at a random
            // distance.
            currentAB.idlePosition = spawnPosition +
                (offsetVec * Random.Range(1.25f, 1.75f));
            currentAB.idleVector = offsetVec;

            abList.Add(currentAB);
        }

        void FireAquaBlitz()
        {
            // Stops quietly when no balls remain or the head entry is null.
            if (abList.Count <= 0 ||
                abList[0] == null)
            {
                return;
            }

            currentAB = abList[0];
            abList.RemoveAt(0);

            // Adds up to 0.2 units of random jitter to the input before normalising, so shots
            // scatter slightly.
            aimVector = (inputVector +
                Random.insideUnitCircle * 0.2f).normalized;

            // Passes a point one unit ahead of the origin, the aim direction, and the unit vector
            // from the ball back toward the origin.
            currentAB.Activate(
                parent.attackOriginTrans.position + aimVector,
                aimVector,
                (parent.attackOriginTrans.position - currentAB.transform.position).normalized);
        }

        void PlayAnimAndMove()
        {
            parent.anim.PlayDirectional(
                parent.NextHandAnimStr, -1, animExecTime);
            parent.movement.MoveToMoveVector(atkMoveSpeed);
        }
        #endregion
    }
}
