/*
 * Halts the player on entry: movement ends and the idle animation plays for the current facing.
 * Left maps isFacingRight to false and every other direction maps it to true.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;
using Rewired;

public partial class Player : Entity
{
    public class PausedState : State<Player>
    {
        public PausedState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
        }

        public override void OnEnter()
        {
            //Stop anim and vars
            parent.movement.EndMovement();
            parent.isFacingRight = parent.facingDirection != FacingDirection.Left;
            parent.anim.PlayDirectional($"Idle{parent.facingDirection}");
        }
    }
}
