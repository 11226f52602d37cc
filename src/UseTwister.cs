/*
 * A projectile state that, after the base ExecuteSkill, fires one Twister half an inputVector
 * ahead of the attack origin, passing on the empowered flag, then plays a wind effect, a dust ring
 * and a light camera shake. The effect's z-angle is a random integer from -30 to 29, plus 180 when
 * Globals.RandBool is false.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class UseTwister : ProjectileAttackState
    {
        private Twister currentTW;
        private Vector2 atkPosition;

        public static string staticID = "UseTwister";
        public UseTwister(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.25f, 0.55f, odPauseValue);
        }

        public override string OnEnterAnimStr {get {return parent.PBAoEAnimStr;}}

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            atkPosition = parent.attackOriginTrans.position;
            //Creates projectile.
            currentTW = (Twister)
                CreateProjectile(Twister.Prefab, atkPosition + inputVector * 0.5f);
            currentTW.isEmpowered = IsEmpowered;
            FireProjectile(currentTW, inputVector, true);
            //Spawns particles.
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(
                1, atkPosition, ParticleEffectOverrides.FlipX,
                new Vector3(0, 0, Random.Range(-30, 30) + (Globals.RandBool ? 0 : 180)));
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, emitPosition: parent.transform.position);
            CameraController.ShakeCamera(0.4f);
        }
    }
}
