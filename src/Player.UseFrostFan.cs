/*
 * Fires a fan of icicle projectiles. OnEnter builds five directions around the input vector and
 * pushes the player backwards. ExecuteSkill starts an interval stopwatch, and FixedUpdate throws
 * one projectile per tick in list order until the stopwatch reports done. The ultimate repeats the
 * volley with the list reversed, then fires a final double volley from two points offset to either
 * side of the aim. Only after that does ExecuteSkill hand over to the base implementation.
 */
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFrostFan : ProjectileAttackState
    {
        public static string staticID = nameof(UseFrostFan);

        private static int projectileCount = 5;
        private static float moveSpeed = 12f;

        private int shotCounter;
        private int shotStopwatchID;
        private bool shotStarted;
        private bool shotFinished;
        private Vector2 perpendOffset;
        private Vector2 attackPosition;
        private FrostFanProjectile currentFP;
        private int ultCounter;
        private bool ultFinalShot;
        private List<Vector2> targetVecList = new();

        public UseFrostFan(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, odPauseValue, 1f);
        }

        public override string OnEnterAnimStr => parent.isFacingRight ? parent.BackhandAnimStr : parent.ForehandAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();

            targetVecList.Clear();
            // With projectileCount 5, i runs 2, 1, 0, -1, -2 on a circle of 5 * 4 + 4 = 24 steps
            // relative to inputVector, so the five directions are symmetric around index 0.
            for (int i = (int)(projectileCount * 0.5f); i >= -(int)(projectileCount * 0.5f); i--)
                targetVecList.Add(Globals.GetRotatedCircleVector(projectileCount * 4 + 4, i, inputVector));

            shotStarted = false;
            shotFinished = false;
            shotCounter = 0;
            
            if (isUltimate)
            {
                ultCounter = 2;
                ultFinalShot = false;
                // A half-unit perpendicular offset separates the two parallel volleys of the
                // ultimate's final shot.
                perpendOffset = Globals.GetPerpendicular(inputVector) * 0.5f;
                // The ultimate uses skill level 3; otherwise the level is 2 when empowered and 1
                // when not.
                SetSkillLevel(3);
            }
            else
                SetSkillLevel(IsEmpowered ? 2 : 1);

            // The player recoils opposite the aim at speed 12 until the volley starts and
            // EndMovement stops it.
            parent.movement.moveVector = -inputVector;
            parent.movement.MoveToMoveVector(moveSpeed);
        }

        public override void ExecuteSkill()
        {
            if (!shotStarted)
            {
                shotStarted = true;
                // The stopwatch is started with a 0.025 interval and projectileCount as its count;
                // FixedUpdate reads it through CheckInterval.
                shotStopwatchID = ChaosStopwatch.Begin(0f, true, 0.025f, projectileCount);

                parent.movement.EndMovement();

                SoundManager.PlayWithDistAndSPR("StandardThrow", this.parent.transform.position);
                SoundManager.PlayWithDistAndSPR("IceDash", this.parent.transform.position);

                CameraController.ShakeCamera(0.3f);
            }

            if (shotFinished)
            {
                // Ultimate trace: ultCounter going 2 to 1 restarts a second, reversed volley;
                // going 1 to 0 arms the 0.15 s final double shot. Only once it has reached 0 does
                // the base ExecuteSkill run.
                if (isUltimate && ultCounter > 0)
                {
                    ultCounter--;
                    shotFinished = false;

                    if (ultCounter == 0)
                    {
                        ultFinalShot = true;
                        shotStopwatchID = ChaosStopwatch.Begin(0.15f);
                        parent.anim.PlayDirectional(parent.PBAoEAnimStr);
                    }
                    else
                    {
                        // Clearing shotStarted lets the next ExecuteSkill call restart the
                        // interval stopwatch.
                        shotStarted = false;
                        shotCounter = 0;
                        targetVecList.Reverse();
                        parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animStartTime);
                    }

                    parent.movement.MoveToMoveVector(moveSpeed);
                    return;
                }

                base.ExecuteSkill();
            }
        }

        public override void FixedUpdate()
        {
            // Nothing fires before ExecuteSkill starts a volley or after the volley has finished.
            if (!shotStarted || shotFinished)
                return;

            if (isUltimate && ultFinalShot)
            {
                if (ChaosStopwatch.Check(shotStopwatchID))
                {
                    shotFinished = true;
                    attackPosition = parent.attackOriginTrans.position;

                    SoundManager.PlayWithDistAndSPR("StandardThrow", attackPosition);

                    for (int i = 0; i < projectileCount; i++)
                    {
                        // The plus-offset copy uses index i and the minus-offset copy uses index 4
                        // - i, so each point throws all five directions, in opposite orders.
                        ThrowFrostFanProjectile(attackPosition + perpendOffset, targetVecList[i]);
                        ThrowFrostFanProjectile(attackPosition - perpendOffset, targetVecList[projectileCount - 1 - i]);
                    }
                }
            }
            else
            {
                switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
                {
                    case StopwatchState.Ready:
                        // shotCounter indexes targetVecList and is reset to 0 before each ultimate
                        // repeat.
                        ThrowFrostFanProjectile(parent.attackOriginTrans.position, targetVecList[shotCounter]);
                        shotCounter++;
                        break;
                    case StopwatchState.Done:
                        shotFinished = true;
                        break;
                    default:
                        break;
                }
            }
        }

        private void ThrowFrostFanProjectile(Vector2 givenPosition, Vector2 givenVector)
        {
            // The projectile spawns one unit out from the origin along its own direction.
            currentFP = (FrostFanProjectile)CreateProjectile(FrostFanProjectile.Prefab, 
                givenPosition + givenVector, Globals.GetRotationQuaternion(givenVector), setAtkInfo: true);

            // Empowered icicles are not disabled on hit and fly 25% longer.
            if (IsEmpowered)
            {
                currentFP.disableOnHit = false;
                currentFP.flyTime *= 1.25f;
            }
            
            FireProjectile(currentFP, givenVector);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(2, givenPosition + givenVector);
        }
    }
}
