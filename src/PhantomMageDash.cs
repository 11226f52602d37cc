/*
 * A dash state that, on entry with its cooldown ready, spawns two PhantomMage objects on either
 * side of the player and plays a start sound. Each side point lies up to 1.5 units along the
 * perpendicular of the input vector, or its negative, and is clamped by a linecast against walls
 * and obstacles. Empowering does nothing here: the empowered stat starts true and SetEmpowered
 * ignores every change.
 */
using UnityEngine;

// <summary> Base Phantom Mage Dash </summary>
public partial class Player {
    public class PhantomMageDash : BaseDashState {
        public static string staticID = "PhantomMageDash";

        public PhantomMageDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
            empoweredStat.SetInitialBaseValue(true);
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm) { /* Empower nothing */ }

        public override void OnEnter() {
            base.OnEnter();
            if (cooldownReady) {
                Vector2 parentPosition = parent.transform.position;
                Vector2 perpVector = Globals.GetPerpendicular(inputVector, true);
                bool isFacingUp = parent.facingDirection == FacingDirection.Up;
                bool isFacingDown = parent.facingDirection == FacingDirection.Down;
                // usePerpVec is true only when facing up or down. The last argument is isFacingUp
                // for the first mage and isFacingDown for the second, so at most one of the pair
                // receives true.
                bool usePerpVec = isFacingUp || isFacingDown;
                PhantomMage.Create(parent,
                    parentPosition.GetSafeLinecastVector(perpVector, 1.5f, ChaosCollisions.layerAllWallAndObst),
                    inputVector, parent.skillCategory, skillID, usePerpVec, isFacingUp);
                PhantomMage.Create(parent,
                    parentPosition.GetSafeLinecastVector(-perpVector, 1.5f, ChaosCollisions.layerAllWallAndObst),
                    inputVector, parent.skillCategory, skillID, usePerpVec, isFacingDown);
                "ChaosBeamStart".PlayWithDistAndSPR(parentPosition);
            }
        }
    }
}
