/*
 * Runs a two-stage fire projectile skill. Entering adds a movement-speed override and starts the
 * hold stopwatch. ExecuteSkill fires the primary shot, and ConcludeSkill then waits for the skill
 * button to be released or the stopwatch to stop before it fires a follow-up with a kick
 * animation. primaryFired is the shared switch: ShootBuster reads it to pick the skill level and
 * effects, and ConcludeSkill reads it to leave the state after the second shot.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFlameBuster : ProjectileAttackState
    {
        public static string staticID = "UseFlameBuster";

        FlameBuster currentFB;
        GameObject primaryAtkObj;
        Vector2 atkPosition;
        Vector2 checkAimVec;
        /// <summary>
        /// Created once with 1f. OnEnter sets it running, and ConcludeSkill treats it no longer
        /// running as the end of the hold window.
        /// </summary>
        ChaosQuickStopwatch holdStopwatch = new ChaosQuickStopwatch(1f);
        bool primaryFired;
        NumVarStatMod speedMod;

        public UseFlameBuster(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // The cooldown is started by ConcludeSkill once the follow-up is committed, not on
            // entry.
            startCooldownOnEnter = false;
            useSmartCD = true;

            SetAnimVars();

            speedMod = new NumVarStatMod(staticID, 12f, 10, VarStatModType.OverrideWithMods, false);
        }

        public override string OnEnterAnimStr
        {
            get { return parent.ForehandAnimStr; }
        }

        /// <summary>
        /// The primary and follow-up stages use different timings. The follow-up set is applied
        /// just before the kick animation plays.
        /// </summary>
        void SetAnimVars(bool isPrimary = true)
        {
            if (isPrimary)
            {
                SetAnimTimes(0.1f, 0.2f, 0.3f, 0.4f, 0.6f, 1f);
            }
            else
            {
                SetAnimTimes(0.1f, 0.2f, 0.25f, 0.6f, 0.8f, 1f);
            }
        }

        public override void OnEnter()
        {
            // Restores the primary timings, because a previous use may have left the follow-up set
            // applied.
            SetAnimVars();
            base.OnEnter();
            primaryFired = false;

            parent.movement.moveSpeedStat.AddMod(speedMod);
            holdStopwatch.IsRunning = true;
        }

        public override void Update()
        {
            // After a shot, CancelToSkills may switch state, and then the base update is skipped
            // for this frame.
            if (skillExecuted && CancelToSkills())
            {
                return;
            }

            base.Update();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            ShootBuster(!primaryFired);
            CameraController.ShakeCamera(.25f);
        }

        public override void ConcludeSkill()
        {
            if (primaryFired)
            {
                ExitToSkillOrRunOrIdle();
                return;
            }

            if (parent.anim.AnimPlayed(runThreshold))
            {
                if (!parent.inputDevice.GetButton("Skill" + skillSlot) || !holdStopwatch.IsRunning)
                {
                    primaryFired = true;
                    // Clearing skillExecuted lets ExecuteSkill run again in this use. With
                    // primaryFired now true, that run fires the follow-up.
                    skillExecuted = false;

                    checkAimVec = GetInputVector(false, true, false);
                    // The aim is replaced only when the fresh input reading is non-zero, so with
                    // no input the previous direction is kept.
                    if (checkAimVec != Vector2.zero)
                    {
                        inputVector = GetInputVector();
                    }

                    parent.movement.moveVector = inputVector;
                    parent.movement.MoveToMoveVector(0f);
                    SetAnimVars(false);

                    parent.anim.PlayDirectional(parent.KickAnimStr, normalizedTime: animStartTime);
                    CameraController.ShakeCamera(.25f);
                    StartCooldownTimer();
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Pairs with the AddMod in OnEnter; without it the speed override would outlive the
            // state.
            parent.movement.moveSpeedStat.RemoveMod(speedMod);
        }

        void ShootBuster(bool isPrimary = true)
        {
            SetSkillLevel(isPrimary ? 1 : 2);
            atkPosition = parent.attackOriginTrans.position;
            currentFB = CreateProjectile(FlameBuster.Prefab, atkPosition) as FlameBuster;
            currentFB.isEmpowered = IsEmpowered;
            currentFB.isPrimary = isPrimary;

            if (isPrimary)
            {
                // Kept so the follow-up projectile can be given it as primaryAtkObj.
                primaryAtkObj = currentFB.attackBox.gameObject;
                currentFB.transform.position += (inputVector * 0.5f).ToVector3();

                FireBurst fireEmitter = PoolManager.GetPoolItem<FireBurst>();
                // The primary emits ten particles behind the attack origin along the aim; the
                // follow-up emits five at the origin itself.
                fireEmitter.EmitSingle(10, (atkPosition - inputVector * odPauseValue).ToVector3(), localEulerAngles: Globals.GetRotationVector(inputVector));
            }
            else
            {
                currentFB.primaryAtkObj = primaryAtkObj;
                FireBurst fireEmitter = PoolManager.GetPoolItem<FireBurst>();
                fireEmitter.EmitSingle(5, atkPosition.ToVector3(), localEulerAngles: Globals.GetRotationVector(inputVector));
            }

            FireProjectile(currentFB, inputVector);
        }
    }
}
