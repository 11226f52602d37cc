/*
 * Fires current bursts as a projectile skill with a normal form and an ultimate form. Normally one
 * burst goes along the aim, with level and count set by SetEmpowered. As an ultimate, a fan of
 * nine bursts fires at level 4 with count 20. The ultimate form also blocks repeats and puts the
 * skill on a 99 cooldown.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class UseCurrentBurst : ProjectileAttackState
    {
        public static string staticID = "UseCurrentBurst";

        private CurrentBurst currentCB;
        private Vector2 currentPos;
        private int burstLv = 2;
        private int burstCount = 5;

        public UseCurrentBurst(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasSignatureVariant = true;
            allowSelfTransition = true;
            allowRepeating = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.55f, odPauseValue, 1);
            InitChargeSkillSettings(2, 0.25f, skillData, this);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered raises the normal burst from level 2, count 5 to level 3, count 6; the
            // ultimate ignores both fields.
            if(IsEmpowered) {
                burstLv = 3;
                burstCount = 6;
            }
            else {
                burstLv = 2;
                burstCount = 5;
            }
        }

        public override string OnEnterAnimStr {
            get {
                if(isUltimate) {
                    return parent.PBAoEAnimStr;
                }
                else {
                    return base.OnEnterAnimStr;
                }
            }
        }

        public override void OnEnter() {
            // These flags persist between entries, so each entry sets them for its form before
            // base.OnEnter runs.
            if(isUltimate) {
                allowSelfTransition = false;
                allowRepeating = false;
                StartCooldownTimer(99);
            }
            else {
                allowSelfTransition = true;
                allowRepeating = true;
            }
            base.OnEnter();
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentPos = parent.attackOriginTrans.position;
            CameraController.ShakeCamera(0.25f);
            if(isUltimate) {
                // i runs from -4 to 4, giving nine bursts spread around the aim by
                // GetRotatedCircleVector.
                for(int i = -4; i <= 4; i++) {
                    CreateCurrentBurst(currentPos, Globals.GetRotatedCircleVector(30, i, inputVector), 4, 20);
                }
            }
            else {
                CreateCurrentBurst(currentPos, inputVector, burstLv, burstCount);
            }
        }

        private void CreateCurrentBurst(Vector2 givenPos, Vector2 givenVec, int givenLv, int givenCount) {
            // The spawn point is one aim-vector length past givenPos.
            currentCB = (CurrentBurst)CreateProjectile(CurrentBurst.Prefab, givenPos + givenVec);
            currentCB.SetVars(parent.skillCategory, skillID, givenLv, isUltimate, givenCount);
            FireProjectile(currentCB, givenVec);
        }
    }
}
