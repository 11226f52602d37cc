/*
 * Fires a bouncing water projectile at enemies. On entry it keeps the last aim when the skill is
 * chained into itself without new aim input. On execution it spawns the projectile ahead of the
 * attack origin, sets its speed and ricochet count by empowerment, launches it, and plays splash,
 * particle and sound effects at the spawn point.
 */
using UnityEngine;

public partial class Player
{
    #region Skill Class
    public partial class UseWaterBounce : ProjectileAttackState
    {
        public static string staticID = "UseWaterBounce";

        // Start is called before the first frame update
        public override void OnEnter()
        {
            // Saved before base.OnEnter so a chained recast can fall back to it.
            checkAimVec = inputVector;
            base.OnEnter();

            // The camera shakes only when entering from another state.
            if (fsm.previousStateName != skillID) { CameraController.ShakeCamera(0.25f); }
            else
            {
                // On a recast from this same state, a zero aim reading restores the saved aim.
                if (GetInputVector(false, true, false) == Vector2.zero) { inputVector = checkAimVec; }
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The spawn point is half a unit along the aim: origin (3, 2) with aim (1, 0) gives
            // (3.5, 2).
            spawnPosition = (Vector2)parent.attackOriginTrans.position + (inputVector * 0.5f);

            currentWB = (WaterBounceProjectile)CreateProjectile(WaterBounceProjectile.Prefab, spawnPosition, null);
            currentWB.targetGroup = GameController.enemies;
            // Empowered casts get speed 22 and 7 ricochets; otherwise speed 18 and 5.
            if (IsEmpowered)
            {
                currentWB.moveSpeed = 22f;
                currentWB.ricochetAmount = 7;
            }
            else
            {
                currentWB.moveSpeed = 18f;
                currentWB.ricochetAmount = 5;
            }

            FireProjectile(currentWB, inputVector, true);

            // Use this for effect
            PoolManager.GetPoolItem<WaterDropEmitter>().Emit(null, spawnPosition, WaterDropEmitter.MedWaterExplosionOverride);
            ParticleEffect waterEffect = PoolManager.GetPoolItem<ParticleEffect>("WaterHitSmallEffect");
            waterEffect.Emit(1, spawnPosition, null, currentWB.transform.localEulerAngles);

            SoundManager.PlayAudioWithDistance("AquaPrisonImpact", spawnPosition);
        }
    }
    #endregion
}
