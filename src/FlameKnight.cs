/*
 * Builds the state machine for a fire-based knight enemy and defines its three skill states. The
 * flame-shield skill starts a coroutine on the knight that spawns a shield following its hurtbox,
 * slows its movement, waits 3.5 seconds, then starts the cooldown and removes the slow; IsReady
 * refuses the skill in the meantime. The combustion-wave skill spawns a line of warning explosions
 * on its first update, then launches a wave object with the same count and spacing on execute. The
 * fire-wall skill marks both sides perpendicular to its aim with casting circles during windup,
 * fires a wall in each direction on execute, and resets the circles on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlameKnight : Knight
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "FlameKnightAttack";
        fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
        fsm.AddState(new FlameKnightFlameShieldState("FlameKnightFlameShield", fsm, this, 0, 7, 0f, 10f, 10f));
        fsm.AddState(new FlameKnightCombustionWaveState("FlameKnightCombustionWave", fsm, this, 1, 6, 0f, 5f, 6f));
        fsm.AddState(new FlameKnightFireWallState("FlameKnightFireWall", fsm, this, 2, 5, 0f, 4.5f, 8f));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    #region States
    public class FlameKnightFlameShieldState : SkillState
    {
        #region Variables
        /// <summary>
        /// This is true from shield creation until the wait ends. Because the cooldown only starts
        /// afterwards, IsReady needs this flag to block a second cast while the shield is up.
        /// </summary>
        private bool shieldActive;
        private const float shieldDuration = 3.5f;
        private NumVarStatMod slowMoveMod;
        private FlameShield currentFS;

        /// <summary>
        /// One WaitForSeconds is cached and reused for every cast. It is built from the same
        /// constant passed to the shield, so the shield's duration and the slow's length agree.
        /// </summary>
        private WaitForSeconds waitForShieldDuration = new WaitForSeconds(shieldDuration);
        #endregion

        public FlameKnightFlameShieldState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            // A single modifier instance is created once, so the removal at the end of the
            // coroutine passes the same object that was applied.
            slowMoveMod = new NumVarStatMod(skillID, -0.125f, 10, VarStatModType.Multiplicative);
        }

        public override bool IsReady()
        {
            return shieldActive ? false : base.IsReady();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("ChargeAlt");

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("ChargeAlt");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            DeactivatePowerUpEffect();
            parent.anim.Play("ChargeAlt", -1, 0.5f);
            // The coroutine runs on the parent, not in this state, so the slow, the cooldown and
            // the flag reset happen even after the state machine has moved on.
            parent.StartCoroutine(CreateFlameShield());

            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, parent.transform.position, ParticleEffectOverrides.StartLifeTimeTwo);
            CameraController.ShakeCamera(0.6f);
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
        }

        public IEnumerator CreateFlameShield()
        {
            PoolManager.GetPoolItem<SmallFireballExplosion>().EmitSingle(position: parent.hurtBoxTransform.position, element: ElementType.Neutral);
            // The shield is parented to the knight's parent transform rather than to the knight,
            // and tracks it through followTrans instead.
            currentFS = Globals.ChaosInst<FlameShield>(FlameShield.Prefab, parent.transform.parent, parent.hurtBoxTransform.position);
            currentFS.attack.SetAttackInfo(parent.skillCategory, skillID, newSkillLevel: 1, newIsUltimate: false);
            currentFS.followTrans = parent.hurtBoxTransform;
            currentFS.duration = shieldDuration;
            currentFS.parentEntity = parent;

            shieldActive = true;
            parent.movement.moveSpeedStat.Modify(slowMoveMod, true);

            yield return waitForShieldDuration;

            // The cooldown begins only after the shield's 3.5 seconds have passed, so the full
            // cooldown counts from the end of the shield.
            StartCooldown();
            shieldActive = false;
            parent.movement.moveSpeedStat.Modify(slowMoveMod, false);
        }
    }

    public class FlameKnightCombustionWaveState : SkillState
    {
        #region Variables
        private CombustionWave currentCW;
        private bool warningSpawned;
        private Vector2 warningPosition;
        private int waveCount = 5;
        private float waveSpacing = 1.25f;
        #endregion

        public FlameKnightCombustionWaveState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool auto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, auto) { }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("SwordPlant");

            // The windup for this skill is 1.25 times the standard windup.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);

            // This is reset on every entry so that each cast shows its warning exactly once.
            warningSpawned = false;
        }

        public override void Update()
        {
            // The warning is spawned on the first Update of the state, before the base update runs
            // in that frame, and therefore before the windup can finish.
            if (!warningSpawned)
            {
                warningSpawned = true;
                CreateWarning();
            }
            base.Update();
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("SwordPlant");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            parent.anim.Play("SwordPlant", -1, 0.5f);
            CreateCombustionWave(targetVector);

            DeactivatePowerUpEffect();
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.5f, emitPosition: parent.transform.position);
        }

        private void CreateWarning()
        {
            warningPosition = parent.transform.position;

            // Each step adds targetVector * 1.25 before spawning, so the knight's own spot is
            // never marked. With targetVector (1,0), the five warnings land at 1.25, 2.5, 3.75,
            // 5.0 and 6.25 along x.
            for (int i = 0; i < waveCount; i++)
            {
                warningPosition += targetVector * waveSpacing;
                FireExplosion.SpawnExplosion(warningPosition, 0.5f, 0.5f, 10, 5);

                PoolManager.GetPoolItem<ParticleEffect>("BurnMarkSmallEmitter").Emit(1, warningPosition, ParticleEffectOverrides.StartLifeTimeOne);
            }

            SoundManager.PlayAudioWithDistance("FireArcEnd", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        private void CreateCombustionWave(Vector2 givenVector)
        {
            // The wave is given the same waveCount, waveSpacing and targetVector as the warnings,
            // so its pieces are meant to follow the marked line.
            currentCW = Globals.ChaosInst<CombustionWave>(CombustionWave.Prefab, parent.transform.parent, parent.transform.position);
            currentCW.SetSkillData(parent.skillCategory, skillID);
            currentCW.moveVector = targetVector;
            currentCW.maxWaveCount = waveCount;
            currentCW.spacing = waveSpacing;
            currentCW.spawnRate = 0.125f;
        }
    }

    public class FlameKnightFireWallState : SkillState
    {
        #region Variables
        private FireWall currentFW;
        private Vector2 currentPosition;
        private Vector2 perpendVector;
        private int wallLength = 3;
        private List<CastingCircle> ccList = new List<CastingCircle>();
        #endregion

        public FlameKnightFireWallState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Charge");
            // windupTime is set before the stopwatch and before the casting circles, which receive
            // it as their duration.
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            currentPosition = parent.transform.position;
            // The wall runs across the aim direction, so both perpendicular sides of the knight
            // are covered.
            perpendVector = Globals.GetPerpendicular(targetVector);

            // The list is cleared so that OnExit resets only the circles from this cast.
            ccList.Clear();
            CreateCastingCircles(currentPosition, perpendVector);
            CreateCastingCircles(currentPosition, -perpendVector);
        }

        public override void OnExit()
        {
            base.OnExit();

            // Any circle still present is reset whether the skill executed or the state was
            // interrupted during windup. Null entries are skipped.
            foreach (CastingCircle cc in ccList)
            {
                if (cc != null)
                {
                    cc.Reset();
                }
            }
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Charge");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            DeactivatePowerUpEffect();
            parent.anim.Play("Charge", -1, 0.5f);
            // Both walls start from the position stored on entry, not from where the knight is
            // now.
            CreateFireWall(currentPosition, perpendVector);
            CreateFireWall(currentPosition, -perpendVector);
            CameraController.ShakeCamera(0.75f);
        }
        private void CreateCastingCircles(Vector2 givenPosition, Vector2 givenVector)
        {
            // The loop runs from 1 to wallLength, so circles sit 1, 2 and 3 units out and none
            // sits on the knight. Two calls give six circles: for a perpendicular of (0,1), they
            // land at (0,±1), (0,±2) and (0,±3).
            for (int i = 1; i <= wallLength; i++)
            {
                ccList.Add(CastingCirclePool.Spawn("Spin", givenPosition + givenVector * i, true, parent.gameObject, false, true, windupTime, 0.5f, 0f, CastingCircle.enemyColor));
            }
        }

        private void CreateFireWall(Vector2 givenPosition, Vector2 givenVector)
        {
            currentFW = this.ChaosInst<FireWall>(FireWall.Prefab, givenPosition);
            currentFW.SetSkillData(parent.skillCategory, skillID);
            currentFW.moveVector = givenVector;
            // The pool size and wave count both equal wallLength, and the spacing of 1 equals the
            // casting-circle step, so each wall matches the count and spacing of its marked
            // circles.
            currentFW.wavePoolSize = wallLength;
            currentFW.maxWaveCount = wallLength;
            currentFW.spacing = 1;
            currentFW.destroyDelay = 3;
            currentFW.spawnAtOrigin = false;
            currentFW.spawnWaveThroughStopLayermask = true;
            currentFW.ignoreWaveCollisions = false;
            currentFW.loseDamageOnCollisions = true;
        }
    }
    #endregion
}
