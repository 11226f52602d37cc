using UnityEngine;
using Chaos.AnimatorExtensions;
using Rewired;

public partial class Player : Entity
{
    /// <summary>
    /// Resting state that hands off to a skill or to running.
    /// </summary>
    public class IdleState : State<Player>
    {
        public IdleState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            // Only Left flips the sprite; every other direction faces right.
            parent.isFacingRight = parent.facingDirection != FacingDirection.Left;
            parent.anim.PlayDirectional(name + parent.facingDirection);
        }

        public override void Update()
        {
            //Basically finally use the skills you cancelled before returning back to idle like a chump
            if (parent.HandleSkills())
            {
                return;
            }

            //Move on input
            if (GetInputDirection(parent.inputDevice) != FacingDirection.Neutral && parent.MovementEnabled)
            {
                fsm.ChangeState("Run");
            }
        }
    }
}
