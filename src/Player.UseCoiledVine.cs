/*
 * Charges a hold skill and then fans lightning streams out from the attack origin. While the
 * button is held, HandleHoldButton tracks the aim, drives a repeating charge stopwatch and the
 * cast bar, and decides when a release may end the hold. ExecuteSkill closes the cast bar and
 * calls CreateCoiledVine, which picks the weak or full-charge volley from chargeCompleted. OnEnter
 * resets the charge flags for each use. OnEnter and OnExit together keep enemy floor collisions
 * off for the skill's duration.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class UseCoiledVine : SkillState
    {
        public static string staticID = "UseCoiledVine";

        private int chargeStopwatchID;
        private int maxChargeReq = 3;
        private float chargeTime = 0.125f;
        private ChaosQuickStopwatch effectStopwatch = new ChaosQuickStopwatch(0.1f);
        private float spawnOffsetInc = 0.1f;
        /// <summary>
        /// Volley settings; CreateCoiledVine overwrites all five on every cast, so these starting
        /// values matter only before the first one.
        /// </summary>
        private int spreadValue = 75;
        private int vineCount = 2;
        private float atkRange = 5f;
        private float atkWidth = 2f;
        private int atkLevel = 1;
        
        private bool chargeStarted;
        private bool chargeCompleted;
        /// <summary>
        /// holdReleaseBuffered remembers that the button was let go, and holdReleaseAllowed turns
        /// true once the first charge interval reports Ready.
        /// </summary>
        private bool holdReleaseBuffered;
        private bool holdReleaseAllowed;
        private Vector2 currentPosition;
        private Vector2 perpendVec;
        private Vector2 atkVector;

        private LightningStream currentLS;

        public UseCoiledVine(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isHoldSkill = true;
            SetAnimTimes(0, 0, 0.3f, 0.8f, 0.9f, 1);
        }

        public override string OnEnterAnimStr {
            get { return parent.ForehandAnimStr; }
        }

        public override string OnHoldAnimStr {
            get { return parent.ForehandAnimStr; }
        }
        
        public override void OnEnter() {
            base.OnEnter();
            parent.ToggleEnemyFloorCollisions(false);
            parent.hud.castBar.EndCast();

            chargeStarted = false;
            chargeCompleted = false;
            holdReleaseAllowed = false;
            holdReleaseBuffered = false;
        }

        public override void HandleHoldButton() {
            // Once a release is buffered, the aim stays where it was when the button went up.
            if(!holdReleaseBuffered) {
                inputVector = GetInputVector();
            }
            parent.anim.PlayDirectional(OnHoldAnimStr, -1, animHoldTime);
            holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);

            if(effectStopwatch.IsRunning == false) {
                effectStopwatch.IsRunning = true;
                PlayChargeVisual();
            }

            if(chargeStarted == false) {
                chargeStarted = true;
                chargeStopwatchID = ChaosStopwatch.Begin(chargeTime, true, chargeTime, maxChargeReq);
                // The cast bar gets its own timer of 0.125 * 3 + 0.025 = 0.4 s, slightly longer
                // than the three charge intervals.
                parent.hud.castBar.StartCast(ChaosStopwatch.Begin(chargeTime * maxChargeReq + 0.025f), true);
            }
            
            if(chargeCompleted == false){
                // Ready opens release after an interval, and Done marks full charge and stops
                // further polling.
                switch(ChaosStopwatch.CheckInterval(chargeStopwatchID)) {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        holdReleaseAllowed = true;
                        break;
                    case StopwatchState.Done:
                        chargeCompleted = true;
                        break;
                }
            }

            // An early release is remembered but held back until holdReleaseAllowed. If the button
            // is pressed again, the else branch still reports the buffered release.
            if(holdReleased) {
                holdReleaseBuffered = true;
                if(holdReleaseAllowed == false) {
                    holdReleased = false;
                }
            }
            else {
                holdReleased = holdReleaseBuffered;
            }
        }
        
        public override void ExecuteSkill() {
            base.ExecuteSkill();
            parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
            parent.hud.castBar.EndCast();
            CreateCoiledVine();
        }

        public override void OnExit() {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
            parent.hud.castBar.EndCast();
        }

        private void PlayChargeVisual() {

        }

        private void CreateCoiledVine() {
            currentPosition = parent.attackOriginTrans.position;
            perpendVec = Globals.GetPerpendicular(inputVector);
            // Full charge gives 3 streams per side (7 in total), range 7, width 2.5 and level 2.
            // Otherwise the volley is 2 per side (5 in total), range 5, width 2 and level 1.
            if(chargeCompleted) {
                spreadValue = 90;
                vineCount = 3;
                atkRange = 7f;
                atkWidth = 2.5f;
                atkLevel = 2;
            }
            else {
                spreadValue = 75;
                vineCount = 2;
                atkRange = 5f;
                atkWidth = 2f;
                atkLevel = 1;
            }
            for(int i = -vineCount; i <= vineCount; i++) {
                atkVector = Globals.GetRotatedCircleVector(spreadValue, i, inputVector) * atkRange;
                // Stream i starts i * spawnOffsetInc perpendicular steps from the origin, e.g.
                // from -0.2 to 0.2 for five streams. It targets atkRange along its rotated
                // direction.
                currentLS = this.ChaosInst<LightningStream>(LightningStream.Prefab, currentPosition + perpendVec * i * spawnOffsetInc);
                currentLS.targetLocation = currentPosition + atkVector;
                currentLS.hitCount = 1;
                // Only the center stream gets the width, attack info and knockback direction; the
                // side streams keep their instantiated settings.
                if(i == 0) {
                    currentLS.attackWidth = atkWidth;
                    currentLS.attack.SetAttackInfo(parent.skillCategory, skillID, atkLevel);
                    currentLS.attack.knockbackOverwriteVector = inputVector;
                }
            }
        }
    }
}
