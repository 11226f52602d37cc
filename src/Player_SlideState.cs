/*
 * Plays a short slide after a fast run. For 0.25 s the player keeps moving along the dash vector
 * at a speed easing from slideSpeed to half of it, shedding dust, then hands off to a skill, Run
 * or the default state. With ignoreDashSlide, holding the dash skill's button skips the slide; the
 * player is marked airborne and the fall-prevention collider is lifted until exit. A counter kept
 * across entries caps consecutive skips.
 */
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class SlideState : State<Player>
    {
        public static readonly string staticID = "PlayerSlide";
        public float slideSpeed = 5;

        private ChaosQuickStopwatch slideStopwatch = new ChaosQuickStopwatch(0.25f);
        private bool finishedSliding = false;
        private bool ignoreSlide;
        private int currentIgnoreCount;
        /// <summary>
        /// At most two slides in a row can be skipped by dashing; on the third entry the player
        /// slides normally.
        /// </summary>
        private int maxIgnoreCount = 2;
        private SkillState dashSkill;
        private NumVarStatMod slideMoveSpeedMod;
        private float dustAngle;
        private BoolVarStatMod airborneMod;

        public SlideState(FSM fsm, Player ent) : base(staticID, fsm, ent)
        {
            slideMoveSpeedMod = new NumVarStatMod(staticID, 0f, 10, VarStatModType.OverrideWithMods);
            airborneMod = new BoolVarStatMod(staticID, true);
        }

        public override void OnEnter()
        {
            parent.anim.PlayDirectional(parent.SlideAnimStr);
            parent.movement.moveVector = parent.movement.dashVector;
            parent.dashSlideIgnored = false;
            ignoreSlide = parent.ignoreDashSlide.CurrentValue && currentIgnoreCount < maxIgnoreCount;
            if (ignoreSlide)
            {
                parent.airborneStat.AddMod(airborneMod);
                parent.TogglePreventFallCollider(false);
            }

            dashSkill = parent.GetDashSkill();

            dustAngle = Globals.GetRotationVector(parent.movement.dashVector).z;
            slideStopwatch.IsRunning = true;
            finishedSliding = false;
        }

        public override void Update()
        {
            if (finishedSliding)
            {
                if (!parent.HandleSkills(true, dashSkill?.skillID ?? string.Empty))
                {
                    if (parent.MovementEnabled && parent.inputDevice.GetMoveVector() != UnityEngine.Vector2.zero)
                    {
                        fsm.ChangeState("Run");
                    }
                    else
                    {
                        fsm.ChangeState(fsm.defaultStateName);
                    }
                }
            }
            else if (ignoreSlide && dashSkill != null && parent.inputDevice.GetButton("Skill" + dashSkill.skillSlot))
            {
                parent.dashSlideIgnored = true;
                dashSkill.Transition();
            }
        }

        public override void FixedUpdate()
        {
            if (finishedSliding)
            {
                return;
            }

            // This is computed before the step below moves the player, so the tick that first sees
            // the stopwatch stopped still performs one last slide step.
            finishedSliding = !slideStopwatch.IsRunning;

            // With slideSpeed 5, the override runs from 5 at the start to 2.5 as the stopwatch
            // finishes.
            slideMoveSpeedMod.modValue = UnityEngine.Mathf.Lerp(slideSpeed, slideSpeed * 0.5f, slideStopwatch.TimePercentage);
            parent.movement.moveSpeedStat.AddMod(slideMoveSpeedMod);
            parent.movement.MoveToMoveVector();

            // Dust is aimed against the dash direction computed in OnEnter.
            parent.dustEmitter.EmitDirBurst(1, -dustAngle, 10f, -1f, odPauseValue);
        }

        public override void OnExit()
        {
            //Check if you moved to dash cancel out of this swiftly, so that you can ignore the next slide as well
            if (dashSkill != null && fsm.nextState == dashSkill)
            {
                currentIgnoreCount++;
            }
            else
            {
                // Any other exit resets the chain, so the next ignoreDashSlide skip is allowed
                // again.
                currentIgnoreCount = 0;
            }

            parent.airborneStat.RemoveMod(airborneMod);
            parent.TogglePreventFallCollider(true);
            parent.movement.moveSpeedStat.RemoveMod(slideMoveSpeedMod);
            parent.movement.EndMovement();
        }
    }
}
