/*
 * Plays a backhand parry that keeps running momentum. On entry the player turns against the dash
 * vector and moves along it with a move-speed override of 7. After a 0.25 s stopwatch, the state
 * hands off to a skill, Run or the default state. The speed mod is removed and movement ended on
 * exit.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class ParryState : State<Player>
    {
        public static readonly string staticID = "PlayerParry";
        private NumVarStatMod parryMoveSpeedMod;
        private ChaosQuickStopwatch parryStopwatch = new ChaosQuickStopwatch(0.25f);

        public ParryState(FSM fsm, Player ent) : base(staticID, fsm, ent)
        {
            parryMoveSpeedMod = new NumVarStatMod(staticID, 7f, 10, VarStatModType.OverrideWithMods);
        }

        public override void OnEnter()
        {
            //Face against direction of input on parry
            parent.FaceTarget(parent.transform.position - (Vector3)parent.movement.dashVector, 4);
            parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, 0.27f);
            //Keep momentum similar to running for parry movement
            parent.movement.moveVector = parent.movement.dashVector;
            parent.movement.moveSpeedStat.AddMod(parryMoveSpeedMod);
            parent.movement.MoveToMoveVector(0f);

            parryStopwatch.IsRunning = true;
        }

        public override void FixedUpdate()
        {
            //Revert back to running after parry but after dash cancel
            if (parryStopwatch.IsRunning)
            {
                return;
            }

            // HandleSkills gets the dash skill's name, or an empty string when there is none. Only
            // if it takes no skill does the state fall back to Run when there is movement input,
            // or else to the default state.
            if (!parent.HandleSkills(true, parent.GetDashSkill()?.name ?? string.Empty))
            {
                if (parent.MovementEnabled && parent.inputDevice.GetMoveVector() != Vector2.zero)
                {
                    fsm.ChangeState("Run");
                }
                else
                {
                    fsm.ChangeState(fsm.defaultStateName);
                }
            }
        }

        public override void OnExit()
        {
            parent.movement.moveSpeedStat.RemoveMod(parryMoveSpeedMod);
            parent.movement.EndMovement();
        }
    }
}
