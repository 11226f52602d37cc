// <summary> Chaos Wizard's hold projectile, charged arrow. </summary>
public partial class Player {
    /// <summary>
    /// Holds a ChargedArrow half a unit ahead of the attack origin and keeps it rotated to the
    /// input while held. Its charge counts from 5 to 10, one step per 0.2 s interval (0.1 s when
    /// empowered), and release sets its released flag. No charge sound plays, since chargeAudioID
    /// stays empty and PlayChargeEffects is emptied.
    /// </summary>
    public class ShootChargedArrowState : Player.ProjectileChargeAttackState {
        public static string staticID = "ShootChargedArrow";
        ChargedArrow currentCA;


        public ShootChargedArrowState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0f, 0.2f, 0.25f, 0.6f, 0.8f, 1f);
            projectilePrefab = ChargedArrow.Prefab;
            fireAudioID = "ChargedArrowShoot";
            holdRange = 0.5f;
            maxCharge = 10;
            minCharge = 5;
            chargeTime = 0.2f;
            updateRotation = true;
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            if (currentCA != null) {
                currentCA.released = true;
            }
        }

        public override Projectile CreateHoldProjectile() {
            currentCA = (ChargedArrow)base.CreateHoldProjectile();
            // The arrow starts at minCharge and is raised by AddProjectileCharge.
            currentCA.currentCharge = minCharge;
            currentCA.maxCharge = maxCharge;
            return currentCA;
        }

        public override void PlayChargeEffects() {
            // do nothing
        }

        public override void AddProjectileCharge() {
            if (currentCA != null) { currentCA.currentCharge++; }
        }
    }
}
