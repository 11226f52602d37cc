/*
 * Builds a lancer enemy whose state machine adds three nested skills to the shared states: a
 * tremor lance aimed at the target, a drill dash, and a leap that ends in a series of ground
 * spikes. InitFSM registers all states before entering "Idle". The drill and spike skills override
 * ExitTransition to keep the state open until their own follow-up ends, and only then restart the
 * exit stopwatch or defer to the base. The tremor lance defers spawning from ExecuteSkill to the
 * next Update through a flag.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class EarthLancer : Lancer
{
    public EarthLancer()
    {
    }
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = ("Idle");
        attackSkillID = ("EarthLancerAttack");
        fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
        fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
        fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
        fsm.AddState(new Lancer.LancerAttackStateRotational("Attack", fsm, this)
        {
            multiAnimAttack = (true)
        });
        fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
        fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = (true),
            dashOverPits = (true),
            onlyDashOverPits = (true),
            castingAnimName = ("Dash")
        });
        // All three skills use alertRadius as their max range. Their mins are 1, 0 and 2, their
        // cooldowns 7, 8 and 7.5, their req values 0, 1 and 2, and all share priority 5.
        fsm.AddState(new EarthLancer.EarthLancerDrillChargeState("EarthLancerDrillCharge", fsm, this, 0, 5, 1f, alertRadius, 7f));
        fsm.AddState(new EarthLancer.EarthLancerTremorLanceState("EarthLancerTremorLance", fsm, this, 1, 5, 0f, alertRadius, 8f));
        fsm.AddState(new EarthLancer.EarthLancerSpearSpikeState("EarthLancerSpearSpike", fsm, this, 2, 5, 2f, alertRadius, 7.5f));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public class EarthLancerTremorLanceState : Enemy.SkillState
    {
        private TremorLance currentTL;
        private Vector2 throwPosition;
        private Vector3 pointVector;
        /// <summary>
        /// Set by ExecuteSkill and consumed by Update. OnEnter clears it so that a flag left over
        /// from an interrupted cast cannot spawn a lance.
        /// </summary>
        private bool lanceCreationQueued;

        public EarthLancerTremorLanceState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
        {
            this.useTargetHurtBox = (false);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.parent.movement.EndMovement();
            this.parent.anim.Play("PointUp", -1, 0.0f);
            // The windup is a quarter of the standard length, and the exit runs 1.25 times the
            // standard.
            this.windupTime = this.StdWindupTime * 0.25f;
            this.windupStopwatchID = ChaosStopwatch.Begin(this.windupTime);
            this.exitTime = this.StdExitTime * 1.25f;
            this.lanceCreationQueued = false;
        }
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            this.parent.anim.Play("PointUp", -1, 0.0f);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            this.parent.anim.Play("PointUp", -1, 1f);
            SoundManager.PlayWithDistAndSPR("StandardHeavySwing", (Vector2)parent.transform.position);
            SoundManager.PlayWithDistAndSPR("EarthExplosionShort", (Vector2)parent.transform.position);
            // The lance is not created here. The flag hands that job to Update.
            this.lanceCreationQueued = true;
        }
        public override void Update()
        {
            base.Update();
            if (!this.lanceCreationQueued)
                return;
            // Clearing the flag before spawning means each cast spawns exactly one lance.
            this.lanceCreationQueued = false;
            // The target position is read at this Update, not when ExecuteSkill ran.
            this.CreateTremorLance((Vector2) this.parent.closestTargetInfo.position);
        }
        private void CreateTremorLance(Vector2 givenPosition)
        {
            // Spawns half a targetVector ahead of the lancer; at (2,3) with targetVector (1,0) it
            // appears at (2.5,3). Its delay is 1.25 times the standard windup.
            this.currentTL = this.ChaosInst<TremorLance>(TremorLance.Prefab, new Vector2?((Vector2)parent.transform.position + this.targetVector * 0.5f));
            this.currentTL.SetSkillInfo(this.parent.skillCategory, this.skillID);
            this.currentTL.targetPosition = givenPosition;
            this.currentTL.delayTime = this.StdWindupTime * 1.25f;
        }
    }

    public class EarthLancerDrillChargeState : Enemy.SkillState
    {
        private EarthDrill currentED;
        private int durationStopwatchID;
        private bool skillComplete;
        private bool targetHit;
        /// <summary>
        /// Base dash speed. ExecuteSkill scales it by the dash duration stat and then by 5.
        /// </summary>
        private float dashVelocity = 60f;

        public EarthLancerDrillChargeState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.parent.movement.EndMovement();
            this.windupStopwatchID = ChaosStopwatch.Begin(this.StdWindupTime * 1.35f);
            this.exitTime = this.StdExitTime;
            this.skillComplete = false;
            this.targetHit = false;
            // Faces the point one targetVector away from the lancer before the directional attack
            // clip is chosen.
            this.parent.FaceTarget(parent.transform.position + (Vector3) this.targetVector, 4);
            this.parent.anim.PlayDirectional("Attack" + this.parent.facingDirection, -1, 0.0f);
            // The attack transform is turned to the aim angle, and the angle is negated when the
            // lancer is not facing right.
            parent.attack.transform.localEulerAngles = this.parent.isFacingRight ? Globals.GetRotationVector((Vector3) this.targetVector) : -Globals.GetRotationVector((Vector3) this.targetVector);
            // The drill exists from the start of the windup and follows the attack transform.
            this.CreateEarthDrill();
        }
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            this.parent.anim.PlayDirectional("Attack" + this.parent.facingDirection, -1, 0.25f);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            this.parent.anim.PlayDirectional("Attack" + this.parent.facingDirection, -1, 1f);
            // Dust bursts in the direction opposite to the dash.
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(30, Globals.GetRotationVector((Vector3)(-this.targetVector)).z, -1f, -1f, -1f, new Vector3?(parent.transform.position));
            // Floor contact is turned off for the dash and restored in OnExit.
            this.parent.ToggleFloorContact(false);
            // With a unit targetVector and a stat value of 1, the speed is 60 × 1 × 5 = 300 along
            // the aim.
            this.parent.rigidbody2D.velocity = targetVector * this.dashVelocity * this.parent.movement.dashDurationStat.CurrentValue * 5f;
            SoundManager.PlayAudioWithDistance("StandardHeavySwing", new Vector2?((Vector2)parent.transform.position), null, 24f, -1f, SoundManager.StandardPitchRange, false);
            if (this.currentED != null)
            {
                this.currentED.Activate();
                this.currentED.followOffset = (Vector3) this.targetVector;
                // The 0.5 s stopwatch limits a dash that hits nothing. It only starts when a drill
                // exists.
                this.durationStopwatchID = ChaosStopwatch.Begin(0.5f);
            }
            // Stops the exit stopwatch so that the exit cannot begin until ExitTransition restarts
            // it once the drill finishes.
            ChaosStopwatch.Stop(this.exitStopwatchID);
        }
        /// <summary>
        /// While the drill is active, its knockback follows the current speed: a speed of 10 gives
        /// 8. Because &amp;&amp; binds tighter than ||, the drill ends either after a hit once its
        /// hit interval stops, or with no hit once the 0.5 s stopwatch fires. It is then reset, and
        /// the exit stopwatch starts with exitTime. If no drill is active, the base handles the
        /// exit.
        /// </summary>
        public override void ExitTransition()
        {
            if (!this.skillComplete && this.currentED != null)
            {
                this.currentED.attack.atkInfo.knockbackMultiplier = this.parent.rigidbody2D.velocity.magnitude * 0.8f;
                if (this.targetHit && !this.currentED.hitIntervalRunning || !this.targetHit && ChaosStopwatch.Check(this.durationStopwatchID))
                {
                    this.DeactivatePowerUpEffect(false);
                    this.skillComplete = true;
                    this.currentED.Reset();
                    this.currentED = null;
                    this.exitStopwatchID = ChaosStopwatch.Begin(this.exitTime);
                }
            }
            else
                base.ExitTransition();
        }
        public override void OnExit()
        {
            base.OnExit();
            // Ends the dash movement and restores floor contact on every exit. A drill still
            // present here, because the state was interrupted before it finished, is reset.
            this.parent.movement.EndMovement();
            this.parent.ToggleFloorContact(true);
            if (this.currentED == null)
                return;
            this.currentED.Reset();
        }
        private void CreateEarthDrill()
        {
            this.currentED = this.ChaosInst<EarthDrill>(EarthDrill.Prefab, new Vector2?((Vector2)parent.attack.transform.position + this.targetVector * 0.5f), new Quaternion?(Globals.GetRotationQuaternion(this.targetVector)));
            this.currentED.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            this.currentED.attack.knockbackOverwriteVector = targetVector;
            // OnTargetHit receives each entity the drill collides with.
            this.currentED.attack.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(this.OnTargetHit);
            this.currentED.hitCount = 4;
            this.currentED.followTransform = parent.attack.transform;
            this.currentED.followOffset = (Vector3) (this.targetVector * 0.5f);
        }
        private void OnTargetHit(Entity givenEntity)
        {
            // Destructibles and null entities neither shorten the exit nor slow the dash.
            if (givenEntity == null || givenEntity is Destructible)
                return;
            // Any qualifying hit zeroes exitTime, so the exit stopwatch that starts after the
            // drill ends has no delay.
            this.exitTime = 0.0f;
            // Targets that ignore grabs cut the dash to a tenth of its speed, for example from 300
            // to 30.
            if (givenEntity.health.ignoreGrab)
                this.parent.rigidbody2D.velocity *= 0.1f;
            // Only the first hit starts the drill's hit interval. ExitTransition waits for that
            // interval to stop.
            if (this.targetHit || this.currentED == null)
                return;
            this.targetHit = true;
            this.currentED.StartInterval();
        }
    }

    public class EarthLancerSpearSpikeState : Lancer.LancerLeapAttackState
    {
        private EarthLance currentEL;
        private int spikeStopwatchID;
        private bool spikeStarted;
        private bool spikeCompleted;
        private int spikeCount = 3;
        private float spikeInterval = 0.15f;

        public EarthLancerSpearSpikeState(string newName, FSM newFSM, Lancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
        {
            this.requireLineOfSight = (false);
            this.useCastingCircle = (false);
            // Zero landing delay and zero jump offset.
            this.landingStopwatch.SetDelay(0.0f);
            this.jumpOffset = 0.0f;
        }

        /// <summary>
        /// Replaces the base strike without calling it, so its only effect is holding the end frame
        /// of JumpAlt.
        /// </summary>
        public override void CreateLanceStrike()
        {
            this.parent.anim.Play("JumpAlt", -1, 1f);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.windupStopwatchID = ChaosStopwatch.Begin(this.StdWindupTime * 0.25f);
            // The leap lands one targetVector away from the lancer's current position.
            this.jumpLocation = (Vector2)parent.transform.position + this.targetVector;
            this.spikeStarted = false;
            this.spikeCompleted = false;
        }
        public override void OnLanding()
        {
            base.OnLanding();
            CameraController.ShakeCamera(0.4f);
        }
        public override void ExitTransition()
        {
            if (!this.spikeStarted)
            {
                this.spikeStarted = true;
                // Starts once per cast as an interval stopwatch. Going by the field names, it
                // fires spikeCount (3) times, spikeInterval (0.15 s) apart.
                this.spikeStopwatchID = ChaosStopwatch.Begin(0.0f, true, this.spikeInterval, this.spikeCount, 0);
            }
            if (!this.spikeCompleted)
            {
                switch (ChaosStopwatch.CheckInterval(this.spikeStopwatchID, true))
                {
                    case StopwatchState.Ready:
                        // On a tick with no target transform, that tick spawns no spike.
                        if (this.parent.closestTargetInfo != null && this.parent.closestTargetInfo.transform != null)
                        {
                            // Each spike lands 0.5 units from the target in a random direction.
                            this.CreateSpearSpike((Vector2) this.parent.closestTargetInfo.transform.position + Random.insideUnitCircle.normalized * 0.5f);
                            break;
                        }
                        break;
                    case StopwatchState.Done:
                        this.spikeCompleted = true;
                        // After the last interval, the exit waits 1.25 times the standard exit
                        // time.
                        this.exitStopwatchID = ChaosStopwatch.Begin(this.StdExitTime * 1.25f);
                        break;
                }
            }
            else
            {
                // Only after that wait does the base exit handling run.
                if (!ChaosStopwatch.Check(this.exitStopwatchID))
                    return;
                base.ExitTransition();
            }
        }
        private void CreateSpearSpike(Vector2 givenPosition)
        {
            // currentEL is overwritten by each spike and holds only the latest one.
            this.currentEL = this.ChaosInst<EarthLance>(EarthLance.Prefab, new Vector2?(givenPosition));
            this.currentEL.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            // A floor rift trail runs from the lancer to each spike's position.
            PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit((Vector2)parent.transform.position, givenPosition);
        }
    }
}
