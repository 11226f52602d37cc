/*
 * Drives running from input. Each Update first offers skills, then either leaves on neutral input
 * or moves and turns the player. Once the speedup stopwatch finishes it applies a 0.4
 * late-multiplicative speed mod, but only when a dash skill exists. Every 0.25 s it scales
 * animation speed to the move-speed ratio. When parry is available, it is active on entry and
 * again whenever the move direction turns past overdriveMaxValue, each time for parryActiveTime.
 * Leaving removes the mods and ends parry.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;
using Rewired;

public partial class Player : Entity
{
    public class RunState : State<Player>
    {
        /// <summary>
        /// Stays -1 until OnEnter begins a stopwatch timed by runSpeedupStat, which Update then
        /// checks to grant the speed boost.
        /// </summary>
        private int speedupStopwatchID = -1;
        private static string modStrID = "PlayerRunState";

        private ChaosQuickStopwatch animStopwatch = new ChaosQuickStopwatch(0.25f);

        private float currentMSPercentage;

        private Vector2 currMoveVec = Vector2.zero;
        private Vector2 lastMoveVec = Vector2.zero;
        private NumVarStatMod animSpeedMod;
        private FacingDirection inputDir;
        private ChaosQuickStopwatch parryStopwatch;

        private static GameObject fxPrefab;
        private GameObject fxObj;
        private bool moveSpeedApplied;
        private NumVarStatMod moveSpeedMod;
        private SkillState dashSkill;


        public RunState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            moveSpeedMod = new NumVarStatMod(modStrID, 0.4f, 10, VarStatModType.LateMultiplicative);
            animSpeedMod = new NumVarStatMod(modStrID, 1f, 1, VarStatModType.Override);
            // Its duration is parryActiveTime as read when the state is built.
            parryStopwatch = new ChaosQuickStopwatch(parent.parryActiveTime);
        }

        public static GameObject FXPrefab
        {
            get
            {
                // Loaded on first use, then cached in the static field shared by all run states.
                return fxPrefab ?? (fxPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/AirRunEffect.prefab"));
            }
        }

        public override void OnEnter()
        {
            parent.anim.PlayDirectional(name + parent.facingDirection);
            speedupStopwatchID = ChaosStopwatch.Begin(parent.runSpeedupStat.CurrentValue, false, 0f, 0, 0);
            moveSpeedApplied = false;

            dashSkill = parent.GetDashSkill();

            //Parry activates on run
            if (parent.parryAvailStat.CurrentValue)
            {
                parent.parryActive = true;
                parryStopwatch.IsRunning = true;
            }
        }

        public override void FixedUpdate()
        {
            //PARRY
            //If Can Parry, check if direction change is enough to activate parry
            if (parent.parryAvailStat.CurrentValue)
            {
                if (parent.parryActive)
                {
                    // Parry stays active only while the stopwatch runs.
                    parent.parryActive = parryStopwatch.IsRunning;
                }
                else if (currMoveVec != Vector2.zero && Vector2.Angle(currMoveVec, lastMoveVec) > overdriveMaxValue)
                {
                    // A sharp enough turn between the last two move vectors recorded by Update
                    // re-arms parry; zero movement never triggers it.
                    parent.parryActive = true;
                    parryStopwatch.IsRunning = true;
                }
            }
        }

        public override void Update()
        {
            if (parent.HandleSkills())
            {
                return;
            }

            inputDir = GetInputDirection(parent.inputDevice);
            if (inputDir == FacingDirection.Neutral)
            {
                //Slide if input neutral and running fast
                if (moveSpeedApplied)
                {
                    // Only a boosted run slides, carrying its current move vector into the slide
                    // as the dash vector; an unboosted run stops at the default state.
                    parent.movement.dashVector = parent.movement.moveVector;
                    fsm.ChangeState(SlideState.staticID);
                }
                else
                {
                    fsm.ChangeState(fsm.defaultStateName);
                }

                return;
            }

            if (parent.facingDirection != inputDir)
            {
                parent.facingDirection = inputDir;
                parent.anim.PlayDirectional(name + parent.facingDirection);
            }

            parent.movement.MoveOnInput(parent.inputDevice);

            // These are shifted after moving, so FixedUpdate compares this frame's move vector
            // with the previous one.
            lastMoveVec = currMoveVec;
            currMoveVec = parent.movement.moveVector;

            // Granted at most once per run and only to players with a dash skill, together with an
            // air burst and a sound.
            if (dashSkill != null && !moveSpeedApplied && ChaosStopwatch.Check(speedupStopwatchID))
            {
                moveSpeedApplied = true;
                parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
                PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, parent.GetInputVector(), true);
                SoundManager.PlayWithDistAndSPR("RunSpeed", parent.transform.position);
            }
            //If speed gain is enough then enable move speed mod

            HandleAnimSpeed();
        }

        public override void OnExit()
        {
            parent.movement.EndMovement();
            //Reset move speed on exiting
            parent.movement.moveSpeedStat.RemoveMod(moveSpeedMod);
            parent.animSpeedHandler.Modify(animSpeedMod, false);

            //PARRY
            //stop parry
            parent.parryActive = false;
        }

        private void HandleAnimSpeed()
        {
            if (animStopwatch.IsRunning)
            {
                return;
            }

            // Restarting the stopwatch first limits this recalculation to once per 0.25 s.
            animStopwatch.IsRunning = true;

            // Animation speed follows current over base move speed; for example, a base of 5
            // raised to 7 gives 1.4.
            currentMSPercentage = parent.movement.moveSpeedStat.CurrentValue / parent.movement.moveSpeedStat.BaseValue;
            animSpeedMod.modValue = currentMSPercentage;
            parent.animSpeedHandler.Modify(animSpeedMod, true);
        }
    }
}
