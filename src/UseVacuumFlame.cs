/*
 * A charge-and-release projectile state: the constructor gives the base charge state its prefab,
 * audio IDs, hold range and charge limits. CreateHoldProjectile spawns the VacuumFlame and seeds
 * its charge, AddProjectileCharge raises it, and ExecuteSkill marks it released after the base
 * fire.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

///"Arts of the River - Vaporize"
public partial class Player : Entity
{
    public class UseVacuumFlame : ProjectileChargeAttackState
    {
        private VacuumFlame currentVF;

        public static string staticID = "UseVacuumFlame";
        public UseVacuumFlame(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0f, 0.2f, 0.25f, 0.8f, 0.9f);

            projectilePrefab = VacuumFlame.Prefab;
            chargeAudioID = "IgnitionOrbLoop";
            fireAudioID = "FireballCast";
            holdRange = 1f;
            minCharge = 5;
            maxCharge = 10;
            chargeTime = 0.2f;
        }

        public override void OnEnter()
        {
            //Goes straight to casting state when ultimate.
            animStartTime = (isUltimate) ? animExecTime : 0;
            // With isUltimate, animStartTime equals animExecTime, so the base entry starts the
            // animation at the execute point.
            base.OnEnter();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            if(currentVF != null)
            {
                currentVF.released = true;
                CameraController.ShakeCamera(0.25f);
            }
        }

        public override Projectile CreateHoldProjectile()
        {
            //Awakening damage setting.
            if(isUltimate)
            {
                // The ultimate pins charge at 12; otherwise it starts at 5 with a ceiling of 10.
                // Both limits are rewritten on every cast.
                minCharge = 12;
                maxCharge = 12;
            }
            else
            {
                minCharge = 5;
                maxCharge = 10;
            }
            currentVF = (VacuumFlame)base.CreateHoldProjectile();
            currentVF.isUltimate = isUltimate;
            currentVF.currentCharge = minCharge;
            currentVF.maxCharge = maxCharge;
            return currentVF;
        }

        public override void AddProjectileCharge()
        {
            // One unit per call, and nothing when no flame exists.
            if(currentVF != null) currentVF.currentCharge++;
        }
    }
}
