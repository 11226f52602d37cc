/*
 * A projectile skill state that fires lightning projectiles in two volleys, or a single ball
 * projectile when isUltimate is set. OnEnter starts the player moving along inputVector. The first
 * ExecuteSkill call throws a three-projectile fan; later calls wait until the animation passes
 * cancelThreshold, then restart the hand animation and resume movement, and the next call throws a
 * four-projectile volley aimed around the opposite direction. Every projectile in a volley
 * receives the ID of one shared speed stopwatch, which is restarted at each throw.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

///"Lightning Seal - Fan"
public partial class Player : Entity
{
    public class UseThunderFan : ProjectileAttackState
    {
        /// <summary>
        /// Speed passed to MoveToMoveVector at entry and again when the second fan animation
        /// starts; ThrowFan ends that movement before each volley.
        /// </summary>
        private static float parentMoveSpeed = 12f;
        /// <summary>
        /// Circle step count: the first volley divides the circle into totalPosCount + 2 = 17
        /// steps, the second into 15.
        /// </summary>
        private static int totalPosCount = 15;

        /// <summary>
        /// Set in ThrowFan to CeilToInt(15 * 0.5) + 2 = 8 + 2 = 10, so the second-volley loop uses
        /// indices 6 to 9.
        /// </summary>
        private int halfPosCount;
        private Vector2 attackPosition;
        /// <summary>
        /// isFirstFan selects which volley ExecuteSkill fires; throwCompleted keeps the first
        /// volley from firing again while ExecuteSkill waits for the animation.
        /// </summary>
        private bool isFirstFan, throwCompleted;
        private ThunderFanProjectile currentFP;
        private ThunderFanBall currentTB;
        /// <summary>
        /// Half-second stopwatch restarted by every ThrowFan; its ID is handed to each fan
        /// projectile.
        /// </summary>
        private ChaosQuickStopwatch speedStopwatch = new ChaosQuickStopwatch(0.5f);

        public static string staticID = "UseThunderFan";
        public UseThunderFan(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, newRun: odPauseValue);
        }

        public override void OnEnter()
        {
            //Stuff on projectile attack state.
            base.OnEnter();
            isFirstFan = true;
            throwCompleted = false;
            // moveVector must be set before MoveToMoveVector, so the player drifts along the aim
            // until ThrowFan calls EndMovement.
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(parentMoveSpeed);
        }

        public override void ExecuteSkill()
        {
            //If isUltimate is true, use ball projectiles instead.
            if(isUltimate)
            {
                // Ultimate path: one ball, then the base ExecuteSkill at once, skipping both fans.
                ThrowThunderFanBall();
                base.ExecuteSkill();
                return;
            }
            //If on the first throw.
            if (isFirstFan)
            {
                //Shoots 3 projectiles in different vectors.
                if (!throwCompleted)
                {
                    // Set before throwing so the repeated calls made while waiting on the
                    // animation do not throw the first fan twice.
                    throwCompleted = true;
                    ThrowFan();
                }
                //Whe the next fan anim is ready,
                if (parent.anim.AnimPlayed(cancelThreshold))
                {
                    //Change "isFirst" to false.
                    isFirstFan = false;
                    // Restarting the hand animation at animStartTime opens the window in which the
                    // next call fires the second volley.
                    parent.anim.PlayDirectional(
                        parent.NextHandAnimStr, normalizedTime: animStartTime
                    );
                    parent.movement.MoveToMoveVector(parentMoveSpeed);
                }
            }
            //If not the first throw.
            else
            {
                //Executes the second volley of projectiles.
                ThrowFan();
                // The base ExecuteSkill runs only after the second volley, never after the first.
                base.ExecuteSkill();
            }
        }

        private void ThrowThunderFanBall()
        {
            currentTB = (ThunderFanBall)CreateProjectile(ThunderFanBall.Prefab);
            currentTB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            FireProjectile(currentTB, inputVector, true);
        }

        private void ThrowFan()
        {
            //No more movement during throws.
            parent.movement.EndMovement();
            //Gets attack origin.
            attackPosition = parent.attackOriginTrans.position;
            SoundManager.PlayWithDistAndSPR("BoltClaymore", attackPosition, 1f);
            SoundManager.PlayAudioWithDistance("BallLightningEnd", attackPosition,
                null, 24, -1, 1.25f);

            speedStopwatch.IsRunning = true;
            //Build projectile positions depending on which fan it is.
            if(isFirstFan)
            {
                // Indices -1, 0 and 1 of a 17-step circle, rotated relative to inputVector, give
                // three projectiles.
                for(int i = -1; i <= 1; i++)
                {
                    ThrowFanProjectile(attackPosition, Globals.GetRotatedCircleVector(totalPosCount + 2, i, inputVector));
                }   
            }
            else
            {
                halfPosCount = Mathf.CeilToInt(totalPosCount * 0.5f) + 2;
                // Four projectiles at indices 6 to 9 of a 15-step circle, rotated relative to
                // -inputVector.
                for(int i = halfPosCount - 4; i < halfPosCount; i++)
                {
                    ThrowFanProjectile(attackPosition, Globals.GetRotatedCircleVector(totalPosCount, i, -inputVector));
                }
            }
        }

        private void ThrowFanProjectile(Vector2 givenPosition, Vector2 givenVector)
        {
            // Spawns one givenVector away from the origin and rotated to face along it; the same
            // point places the start particle.
            currentFP = (ThunderFanProjectile)CreateProjectile(ThunderFanProjectile.Prefab, 
                givenPosition: givenPosition + givenVector, givenQuaternion: Globals.GetRotationQuaternion(givenVector));
            currentFP.speedStopwatchID = speedStopwatch.ID;
            currentFP.isEmpowered = IsEmpowered;
            currentFP.empTrans = parent.attackOriginTrans;
            FireProjectile(currentFP, givenVector, true);
            PoolManager.GetPoolItem<ParticleEffect>("LightningStart").Emit(
                1, givenPosition + givenVector, localEulerAngles: Globals.GetRotationVector(givenVector));
        }
    }
}
