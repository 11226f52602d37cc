/*
 * Defines an archer enemy whose basic attack is a purple poison arrow, with two area skills and a
 * dash away from targets. InitFSM registers the shared enemy states plus these skill states, with
 * the arrow state under Attack. The bomb state throws a PoisonBomb at the target's position after
 * a windup. The vine wave state marks seven spots in a line with casting circles during its
 * windup, then spawns a VineWave over those same spots. Each skill holds its clip's first frame
 * during windup and jumps forward when it fires.
 */
using UnityEngine;
using Chaos;



using Chaos.AnimatorExtensions;

public class EarthArcher : Archer {

    /// <summary>
    /// Reuses the archer attack flow and only swaps the projectile and its sound; every number
    /// passed to the base is 0 and auto is false.
    /// </summary>
    public class EarthArcherPoisonArrowState : ArcherAttackSkillState {
        public EarthArcherPoisonArrowState(string newName, FSM newFSM, Archer newEnt) : base(newName, newFSM, newEnt, 0, 0, 0, 0, 0, false) { }

        public override void SetVars() {
            projectilePrefab = PoisonArrow.Prefab;
            shootAudioID = "ArcherArrow";
        }

        /// <summary>
        /// PoisonArrow.Prefab must produce a PoisonArrow for the cast to work. The base call stores
        /// the projectile in currentProjectile, and the purple type is set before it is returned.
        /// </summary>
        public override Projectile CreateProjectile() {
            base.CreateProjectile();

            ((PoisonArrow)currentProjectile).poisonType = PoisonType.Purple;

            return currentProjectile;
        }
    }

    public class EarthArcherPoisonBombState : SkillState {
        public EarthArcherPoisonBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();

            parent.anim.Play("Throw", -1, 0F);
            // The windup lasts StdWindupTime, then ExecuteSkill fires.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);

            return;
        }

        public override void WindupUpdate() {
            // Replays Throw at time 0 on every windup frame, holding the first pose until release.
            parent.anim.Play("Throw", -1, 0F);
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();

            // Jumps to halfway through the Throw clip at release.
            parent.anim.Play("Throw", -1, 0.5F);

            var newPoisonBomb = this.ChaosInst<PoisonBomb>(PoisonBomb.Prefab);
            newPoisonBomb.spriteTrans.position = parent.hurtBoxTransform.position;
            newPoisonBomb.spriteStartPosition = parent.hurtBoxTransform.localPosition;
            // Reads the target's position at release, not at windup start.
            newPoisonBomb.targetPosition = parent.closestTargetInfo.position;
            newPoisonBomb.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            newPoisonBomb.poisonDuration = 2F;
            // The explosion delay is twice the windup; with a 0.5 s windup, for example, the bomb
            // explodes after 1 s.
            newPoisonBomb.explosionDelay = StdWindupTime * 2F;
            newPoisonBomb.poisonType = PoisonType.Purple;

            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);
        }
    }

    public class EarthArcherVineWaveState : SkillState {
        public EarthArcherVineWaveState(string newName, FSM newFSM, Enemy newParent, int newReq, int newPriority, float newMin, float newMax, float newCD, bool auto = true) : base(newName, newFSM, newParent, newReq, newPriority, newMin, newMax, newCD, auto) {
            // Aims at the target's position instead of its hurt box.
            useTargetHurtBox = false;
        }

        private Vector2 currentPosition;

        /// <summary>
        /// Count and spacing feed both the warning circles and the VineWave, so the two line up;
        /// duration applies only to the wave.
        /// </summary>
        private int vineCount = 7;
        private float vineSpacing = 1.25F;
        private float vineDuration = 1.5F;

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();

            parent.anim.Play("GroundSlam", -1, 0F);
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // The origin is captured here so the circles and the later wave share it.
            currentPosition = parent.transform.position;
            // Places circles at 1.25 × i along targetVector for i = 1 to 7, so from 1.25 to 8.75
            // units out and none on the archer. Each circle lives exactly as long as the windup.
            for (var i = 1; i <= vineCount; i++) {
                CastingCirclePool.Spawn("Spin", (currentPosition + (targetVector * vineSpacing * i)), true, parent.gameObject, overrideColor: true, overridePosition: false, lifeTime: windupTime, scaleX: 0.75F, enemyColor: CastingCircle.enemyColor);
            }
        }

        public override void WindupUpdate() {
            parent.anim.Play("GroundSlam", -1, 0F);
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();

            // Jumps to the end of GroundSlam and shakes the camera at impact.
            parent.anim.Play("GroundSlam", -1, 1F);
            CameraController.ShakeCamera(1F);

            // The wave mirrors the circles: same origin, direction, count and spacing.
            // spawnAtOrigin is off, matching circles that start one spacing out.
            var newVineWave = this.ChaosInst<VineWave>(VineWave.Prefab, currentPosition);
            newVineWave.SetSkillData(parent.skillCategory, skillID, -1);
            newVineWave.maxWaveCount = vineCount;
            newVineWave.wavePoolSize = vineCount;
            newVineWave.moveVector = targetVector;
            newVineWave.spawnAtOrigin = false;
            newVineWave.spacing = vineSpacing;
            // Each vine lasts 1.5 s, and destroyInSequence is set.
            newVineWave.destroyDelay = vineDuration;
            newVineWave.destroyInSequence = true;
        }
    }

    public override void InitFSM() {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        // The dash moves away from the target, may cross pits and gets a random offset of 1.
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5F, 3F, true) {
            dashAway = true,
            dashOverPits = true,
            randomOffSet = 1.0F,
            castingAnimName = "Dash",
        });

        /* Must set */
        attackSkillID = "EarthArcherPoisonArrow";
        fsm.AddState(new EarthArcherPoisonArrowState("Attack", fsm, this));
        /* /Must set */

        fsm.AddState(new EarthArcherPoisonBombState("EarthArcherPoisonBomb", fsm, this, 1, 5, 0, attackRadius + 2F, 7F, true));
        // By SkillState's parameter order, the vine wave gets requirement 2, priority 7, max range
        // attackRadius and an 8 s cooldown. The bomb above gets priority 5, max range attackRadius
        // + 2 and a 7 s cooldown.
        fsm.AddState(new EarthArcherVineWaveState("EarthArcherVineWave", fsm, this, 2, 7, 0, attackRadius, 8F, true));

        fsm.ChangeState(fsm.defaultStateName);
    }
}
