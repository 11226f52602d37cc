/*
 * A melee attack state with a hold-to-charge mode. While the button is held, a stopwatch decides
 * when the charge is complete. At that point OnCharged and any subscribed handlers run and the
 * hold counts as released. On execution, a charged attack moves the player along the input vector
 * at chargeAtkMoveSpeed, and an uncharged one stands still. When useBaseMAS is set, most overrides
 * defer to the MeleeAttackState behaviour.
 */
using UnityEngine;

public partial class Player {
    public partial class NegMeleeState : Player.MeleeAttackState {
        public delegate void ChargeEventHandler(Player player, NegMeleeState negMeleeState);

        public override void HandleHoldButton() {
            if (isCharged) {
				OnCharged();
                chargeEventHandlers?.Invoke(parent, this);
                holdReleased = true;
            } else { isCharged = ChaosStopwatch.Check(chargeStopwatchID); }
            // Once holdReleased is true it stays true here; only letting go of the "Skill"+slot
            // button sets it.
            if (!holdReleased) { holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot); }
			// The held animation plays from animStartTime after release and from animHoldTime
			// while still held.
			parent.anim.PlayDirectional(OnHoldAnimStr, -1, holdReleased ? animStartTime : animHoldTime);
        }

        public override void ExecuteAttack() {
            if (useBaseMAS) { base.ExecuteAttack(); return; }
            if (isCharged) {
                movementVector = inputVector;
                parent.movement.moveVector = movementVector;
                parent.movement.MoveToMoveVector(chargeAtkMoveSpeed, false);
            } else { parent.movement.MoveToMoveVector(0f, false); }
            parent.hud.castBar.EndCast();
            holdReleased = true;
            attackExecuted = true;
            base.ExecuteAttack();
        }

        public override void OnExit() {
            base.OnExit();
            if (!useBaseMAS && useCastBar) { parent.hud.castBar.EndCast(); }
        }

        public override bool ExitToSkillOrRunOrIdle() {
            if (useBaseMAS) {
                return base.ExitToSkillOrRunOrIdle();
            }
            currentAnimTime = parent.anim.GetAnimTime();
            // The order sets priority: a skill cancel is tried first, then Run when there is
            // movement input, then the default state once exitThreshold is reached. Below
            // cancelThreshold nothing happens and the state stays.
            if (currentAnimTime >= cancelThreshold && parent.HandleSkills()) { return true; }
            if (currentAnimTime >= runThreshold && GetInputVector(false, false, false) != Vector2.zero) {
                fsm.ChangeState("Run", false);
                return true;
            } else if (currentAnimTime >= exitThreshold) {
                fsm.ChangeState(fsm.defaultStateName, false);
                return true;
            }
            return false;
        }

        public override void PlayAnimation(int attackCount) {
            // After release, the base animation is skipped, so the hold animation chosen in
            // HandleHoldButton keeps playing.
            if (useBaseMAS || !holdReleased) { base.PlayAnimation(attackCount); }
        }

		public virtual void OnCharged() { }
    }
}
