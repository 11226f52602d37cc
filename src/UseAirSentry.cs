/*
 * Fires one air-sentry projectile from half a unit ahead of the attack origin, along the input
 * vector. The sentry is first initialised with the player's summons list, the skill identity and a
 * sentry count, then launched and the camera shaken. SetEmpowered sets that count to 12, or 15
 * when empowered, before execution reads it.
 */
using UnityEngine;

public partial class Player
{
    public class UseAirSentry : ProjectileAttackState
    {
        public static string staticID = "UseAirSentry";

        /// <summary>
        /// Overwritten by SetEmpowered and passed to the sentry's Init on every cast.
        /// </summary>
        int sentryCount = 12;

        public UseAirSentry(FSM fsm, Player parentPlayer) :
            base(staticID, fsm, parentPlayer)
        {
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm)
        {
            base.SetEmpowered(gs, gm);
            sentryCount = IsEmpowered ? 15 : 12;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            AirSentry sentry = (AirSentry)CreateProjectile(
                prefab: AirSentry.Prefab,
                givenPosition: (Vector2)parent.attackOriginTrans.position + (inputVector * 0.5f));
            sentry.Init(
                givenList: parent.playerSummonsList,
                givenCat: parent.skillCategory,
                givenID: skillID,
                givenCount: sentryCount);
            FireProjectile(
                projectile: sentry,
                moveVector: inputVector,
                setKnockbackVector: true);
            CameraController.ShakeCamera(0.25f);
        }
    }
}
