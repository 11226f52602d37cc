/*
 * Keeps a player frozen until the freeze stopwatch finishes, then returns to the default state.
 * Each change of input direction while frozen replays the frozen sound and cuts 0.05 from the
 * remaining time, and a shake prompt shows throughout.
 */
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class PlayerFrozenState : FrozenState
    {
        public Player parent;
        FacingDirection lastInputDir;
        FacingDirection curInputDir;

        public PlayerFrozenState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity) { parent = parentEntity; }
        public override void OnEnter()
        {
            //different duration of Freeze in pvp
            durationMultiplier = GameController.pvpOn ? 0.375f : 1;
            // The multiplier is set before calling the base, so the value for this freeze is in
            // place when the base OnEnter runs.
            base.OnEnter();
            lastInputDir = GetInputDirection(parent.inputDevice);
            parent.overheadPrompt.PlayShakeAnalog(2f);
            SoundManager.PlayAudio("Frozen", 1, false);
        }

        public override void Update()
        {
            if (!ChaosStopwatch.Check(freezeStopwatchID))
            {
                curInputDir = GetInputDirection(parent.inputDevice);
                //reduce duration if input changes direction
                if (curInputDir != lastInputDir)
                {
                    SoundManager.PlayAudio("Frozen", 1, false);
                    ChaosStopwatch.ReduceTimeRemaining(freezeStopwatchID, 0.05f);
                }
                // Updating this every frame means only a new direction counts, so holding one
                // direction does not keep shortening the freeze.
                lastInputDir = curInputDir;
                return;
            }

            fsm.ChangeState(fsm.defaultStateName);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.overheadPrompt.HidePrompt("ShakeAnalog");
        }
    }
}
