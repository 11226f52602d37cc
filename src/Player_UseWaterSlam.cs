/*
 * Performs a jumping ground slam. Entry plays a kick, picks a landing point up to 6 units along
 * the aim against wall and obstacle layers, and lobs a vortex bomb there. While airborne, Update
 * waits for the jump to start falling, then re-aims the throw with a short 0.125 s flight at that
 * same point, so the player comes down where the bomb was aimed. OnLanding queues the attack,
 * which Update spreads over two frames: the slam animation first, then a water bomb at the
 * player's position plus, when empowered, four thrown bombs around the landing point. Until the
 * queued attack is finished, Update returns before base.Update, so the base landing logic only
 * resumes afterwards.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    #region Skill Class
    public class UseWaterSlam : BaseJumpState
    {
        public static string staticID = "UseWaterSlam";

        /// <summary>
        /// Guards the fall animation and throw retarget so they happen once per jump; reset in
        /// OnEnter.
        /// </summary>
        private bool fallAnimPlayed;
        /// <summary>
        /// Set by OnLanding and cleared once the bombs are out.
        /// </summary>
        private bool attackQueued;
        /// <summary>
        /// True on the first queued frame, which only starts the slam animation.
        /// </summary>
        private bool attackFirstFrame;

        private AquaVortexBomb currentAV;
        /// <summary>
        /// Holds only the most recent bomb; each throw or drop overwrites it.
        /// </summary>
        private WaterBomb currentWB;

        private Vector2 targetPosition;

        public UseWaterSlam(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isMeleeSkill = true;
            applyStopElementStatus = true;
            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);

            jumpRange = 0f;          // Ignore jumpRange calculations
            jumpTime = 0.875f;
            jumpHeight = 4.25f;
            jumpBalance = 0.5f;     // More emphasis on the falling anim correcting back to the ground / Close to 0
            landingDelay = 0.35f;   // How long after landing before you can move again
        }

        // Start is called before the first frame update
        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional(parent.KickAnimStr, -1, 1f);

            startPosition = parent.transform.position;

            SoundManager.PlayWithDistAndSPR("StandardJump", startPosition, 1f);

            #region Init stuff
            attackQueued = false;
            attackFirstFrame = true;
            fallAnimPlayed = false;
            #endregion

            // For example, aim (1, 0) from (0, 0) targets (6, 0) unless the linecast against wall
            // and obstacle layers shortens it.
            targetPosition = Globals.GetSafeLinecastVector(startPosition, inputVector, 6f, ChaosCollisions.layerAllWallAndObst);

            ThrowVortexBomb(targetPosition);

            CameraController.ShakeCamera(0.2f);
        }

        // Update is called once per frame
        public override void Update()
        {
            if (hasLanded)
            {
                if (attackQueued)
                {
                    #region Throwing attacks
                    if (attackFirstFrame)
                    {
                        attackFirstFrame = false;

                        parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);
                    }
                    else
                    {
                        attackQueued = false;

                        // Waterbomb
                        DropWaterBomb();

                        // Add ninety degree aimed waterbombs if empowered.  
                        if (IsEmpowered)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                // Each extra bomb is aimed 2.5 units from the landing point, in
                                // one of four directions rotated from the aim.
                                ThrowWaterBomb(targetPosition + (Globals.GetRotatedCircleVector(4, i, inputVector) * 2.5f));
                            }
                        }

                        CameraController.ShakeCamera(1f);
                    }
                    #endregion
                    return;
                }
                else if (landingStopwatch.IsRunning && parent.anim.AnimPlayed(cancelThreshold)) { parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, cancelThreshold); }

                base.Update();
                return;
            }
            else if (!fallAnimPlayed && parentThrow.isFalling)
            {
                fallAnimPlayed = true;

                parent.anim.PlayDirectional(parent.FallAnimStr, -1, 1f);
                // The short flight time makes the descent to targetPosition quick; height stays at
                // jumpHeight and the falling threshold at 0.
                SetThrowVars(0.125f, jumpHeight, 0f);

                parentThrow.ThrowToTargetVector(targetPosition);
            }
        }

        public override void OnLanding()
        {
            base.OnLanding();
            attackQueued = true;
            // Airborne status ends at touchdown, and the fall-prevention collider is switched back
            // on.
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
        }

        #region Init functions
        private void SetThrowVars(float givenTime, float givenHeight, float givenBalance)
        {
            parentThrow.baseFlightTime = givenTime;
            parentThrow.throwHeight = givenHeight;
            parentThrow.isFallingThreshold = givenBalance;
        }
        #endregion

        #region Attack casting functions
        private void ThrowVortexBomb(Vector2 givenLocation)
        {
            // A level 1 vortex bomb is lobbed from the player over 0.3 s with a throw height of 2.
            currentAV = ChaosInst<AquaVortexBomb>(AquaVortexBomb.Prefab, parent.transform.position);
            currentAV.SetSkillData(parent.skillCategory, skillID, 1);
            currentAV.baseFlightTime = 0.3f;
            currentAV.throwHeight = 2f;
            currentAV.ThrowToTargetVector(givenLocation);
        }

        private void ThrowWaterBomb(Vector2 givenLocation)
        {
            currentWB = ChaosInst<WaterBomb>(WaterBomb.Prefab, parent.transform.position);
            currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 3, false);
            currentWB.initiateOnStart = true;
            currentWB.baseFlightTime = 0.625f;
            currentWB.throwHeight = 4f;
            currentWB.useCastCircle = false;
            // Thrown bombs are scaled by odPauseValue in both object size and blast.
            currentWB.transform.localScale *= odPauseValue;
            currentWB.blastScale = odPauseValue;
            currentWB.ThrowToTargetVector(givenLocation);
        }

        private void DropWaterBomb()
        {
            currentWB = ChaosInst<WaterBomb>(WaterBomb.Prefab, parent.transform.position);
            // A level 2 bomb is created at the player's position with zero flight time and no
            // throw target, unlike the level 3 thrown bombs.
            currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 2, false);
            currentWB.initiateOnStart = true;
            currentWB.baseFlightTime = 0f;
        }
        #endregion
    }
    #endregion
}
