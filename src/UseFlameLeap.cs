/*
 * Performs a fire jump. On entry it sets off an explosion, sounds and a camera shake at the start
 * point, spawns two fire walls that travel along the aim from either side of the player, and
 * attaches a rapid-fire effect to the sprite. While airborne, Update only swaps to the fall
 * animation. OnLanding queues the attack, and the next Update plays the slam, spawns the landing
 * FlameLeap and, when empowered, a fire pillar. Later frames fall through to the base jump update.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFlameLeap : BaseJumpState
    {
        public static string staticID = "UseFlameLeap";

        FlameLeap currentFL;
        FireWall currentFW;
        Vector2 currentPosition;
        Vector2 perpendVec;
        FireRapidEffect frEffect;

        bool fallAnimPlayed;
        bool attackQueued;

        public UseFlameLeap(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isMeleeSkill = true;
            applyStopElementStatus = true;

            SetAnimTimes(0, .2f, .3f, .6f, .8f, 1);
            jumpRange = 6f;
            jumpTime = 0.4f;
            jumpHeight = 2.25f;
            jumpBalance = .625f;
            landingDelay = 0.25f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            fallAnimPlayed = false;
            attackQueued = false;
            parent.anim.PlayDirectional(parent.JumpAnimStr, normalizedTime: animStartTime);

            currentPosition = parent.transform.position;
            FireExplosion.SpawnExplosion(currentPosition.ToVector3(), newScale: 1f, particleSizeMod: 1f, firstEmitCount: 30);
            SoundManager.PlayWithDistAndSPR("StandardJump", currentPosition);
            SoundManager.PlayAudioWithDistance("FireBlast", currentPosition, maxDistFromListener: 24f);
            CameraController.ShakeCamera(.2f);

            // Scaled to 0.35, so the two walls start 0.7 apart, one on each side of the jump line.
            perpendVec = Globals.GetPerpendicular(inputVector) * .35f;
            CreateFireWall(currentPosition + perpendVec, inputVector);
            CreateFireWall(currentPosition - perpendVec, inputVector);

            // Parented to the sprite renderer's transform, so the effect moves with the player
            // through the jump.
            frEffect = this.ChaosInst<FireRapidEffect>(FireRapidEffect.Prefab, (Vector2)parent.attackOriginTrans.position,
                Quaternion.identity, parent.spriteRenderer.transform);
        }

        public override void Update()
        {
            // The early return while airborne keeps base.Update from running until landing.
            if (!hasLanded)
            {
                // fallAnimPlayed makes the fall animation start only once, on the first frame the
                // throw reports falling.
                if (!fallAnimPlayed && parentThrow.isFalling)
                {
                    fallAnimPlayed = true;
                    parent.anim.PlayDirectional(parent.FallAnimStr, normalizedTime: animStartTime);
                }

                return;
            }

            // Set by OnLanding and handled on the first Update after landing; that frame skips
            // base.Update.
            if (attackQueued)
            {
                attackQueued = false;
                parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: animExecTime);
                currentPosition = parent.transform.position;

                CreateFlameLeap(currentPosition);

                if (IsEmpowered)
                {
                    CreateFlamePillar(currentPosition);
                }

                SoundManager.PlayWithDistAndSPR("GroundSlam", currentPosition);
                CameraController.ShakeCamera(1f);

                return;
            }

            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
            ResetEffect();
        }

        public override void OnLanding()
        {
            base.OnLanding();
            attackQueued = true;
            // The airborne modifier is removed and the fall-prevention collider restored at
            // touchdown, not at state exit.
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
            ResetEffect();
        }

        /// <summary>
        /// Null-checked and cleared so that both OnLanding and OnExit can call it; the second call
        /// does nothing.
        /// </summary>
        void ResetEffect()
        {
            if (frEffect != null)
            {
                frEffect.Reset();
                frEffect = null;
            }
        }

        void CreateFlameLeap(Vector2 givenPosition)
        {
            currentFL = this.ChaosInst<FlameLeap>(FlameLeap.Prefab, givenPosition);
            // The landing blast is level 2 and knocks targets along the aim. The walls use level 1
            // and the pillar level 3.
            currentFL.attack.SetAttackInfo(parent.skillCategory, skillID, 2, isUltimate);
            currentFL.attack.knockbackOverwriteVector = inputVector;
            currentFL.atkVector = inputVector;
        }

        void CreateFireWall(Vector2 givenPosition, Vector2 givenDirection)
        {
            currentFW = this.ChaosInst<FireWall>(FireWall.Prefab, givenPosition);
            currentFW.spawnAtOrigin = true;
            currentFW.wavePoolSize = 7;
            currentFW.maxWaveCount = 7;
            currentFW.moveVector = givenDirection;
            currentFW.SetSkillData(parent.skillCategory, skillID, 1, isUltimate);
            currentFW.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
            currentFW.ignoreSoundTimeRestriction = false;
            currentFW.destroyDelay = 0f;

            currentFW.lowParticleMode = true;
        }

        void CreateFlamePillar(Vector2 givenPosition)
        {
            FirePillar currentFirePillar = this.ChaosInst<FirePillar>(FirePillar.Prefab, givenPosition);
            currentFirePillar.attack.SetAttackInfo(parent.skillCategory, skillID, 3, false);
            // 1f / 32 is 0.03125.
            currentFirePillar.delay = 1f / 32;
            currentFirePillar.duration = 0.25f;
            currentFirePillar.useCastingCircle = false;
            currentFirePillar.attackRadius = 2.75f;
        }
    }
}
