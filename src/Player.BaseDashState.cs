using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Base of the dash skills. A dash always moves the player along the aim for the movement's
    /// dash time, even without a charge; cooldownReady records whether a charge was available on
    /// entry, and the skill's own effects are gated on it. The charge is spent on exit (dashes do
    /// not start their cooldown on enter), and only if cooldownReady held.
    /// </summary>
    public class BaseDashState : SkillState
    {
        /// <summary>
        /// Set on entry from the cooldown; an item may set it afterwards (from the skill enter
        /// event) to let a dash count as charged.
        /// </summary>
        public bool cooldownReady;
        public bool finishedDashing;
        /// <summary>
        /// Dash time in seconds; 0 or less uses the movement's dash duration stat.
        /// </summary>
        public float dashDuration = -1f;
        /// <summary>
        /// Holds the dash time of the current dash (modValue, set on entry), for the objects a dash
        /// spawns that last as long as the dash.
        /// </summary>
        public NumVarStatMod dashDurationMod;
        public bool showEffects = true;
        public bool playSFX = true;

        public BaseDashState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer)
        {
            isDash = true;
            isMovementSkill = true;
            startCooldownOnEnter = false;
            dashDurationMod = new NumVarStatMod(newName, dashDuration, 10, VarStatModType.OverrideWithMods);
        }

        /// <summary>
        /// A dash may be taken without a charge; only disabled movement blocks it, and a
        /// self-transitioning dash waits for its button to be released.
        /// </summary>
        public override bool IsReady()
        {
            if (isMovementSkill && !parent.MovementEnabled) return false;
            if (allowSelfTransition && !allowRepeating && repeatLock) return false;
            return true;
        }

        public override void OnEnter()
        {
            cooldownReady = cooldownRef != null && cooldownRef.Ready;
            // A dash without a charge spends nothing on exit.
            disableStartCooldown = !cooldownReady;
            base.OnEnter();

            finishedDashing = false;
            parent.movement.EndMovement();
            // With mouse dash off, a keyboard dash goes the way the movement keys point.
            if (parent.inputDevice != null && parent.inputDevice.IsMouseAim && !ChaosInputDevice.allowMouseDash) inputVector = GetInputVector(true, false);
            parent.movement.dashVector = inputVector;
            parent.movement.dashTimer = dashDuration > 0 ? dashDuration : parent.movement.dashDurationStat.CurrentValue;
            dashDurationMod.modValue = parent.movement.dashTimer;
            parent.TogglePreventFallCollider(false);

            if (showEffects)
            {
                PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, parent.movement.dashVector, true);
            }
            if (playSFX)
            {
                SoundManager.PlayAudioWithDistance("Dash", parent.transform.position);
            }
            AnnounceSkillExecuteEvent();
        }

        public override void Update()
        {
            UpdateRepeatLock();
            if (!finishedDashing) return;
            ExitTransition();
        }

        public override void FixedUpdate()
        {
            if (finishedDashing) return;
            if (MovementCheck() && !parent.movement.DashToTarget()) return;
            finishedDashing = true;
            DashFinished();
        }

        /// <summary>
        /// Whether the dash movement runs this step; movement disabled ends the dash.
        /// </summary>
        public virtual bool MovementCheck()
        {
            return parent.MovementEnabled;
        }

        /// <summary>
        /// Called once, on the step the dash movement ends.
        /// </summary>
        public virtual void DashFinished()
        {
            parent.TogglePreventFallCollider(true);
        }

        /// <summary>
        /// After the dash: a skill press cancels into that skill, otherwise the player slides out.
        /// </summary>
        public virtual void ExitTransition()
        {
            if (parent.HandleSkills(true)) return;
            fsm.ChangeState(SlideState.staticID);
        }

        public override void OnExit()
        {
            if (!finishedDashing)
            {
                finishedDashing = true;
                parent.TogglePreventFallCollider(true);
            }
            base.OnExit();
            disableStartCooldown = false;
        }
    }
}
