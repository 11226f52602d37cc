/*
 * Frost spider that, on first entering Chase, starts a countdown coroutine. While it runs, the
 * spider speeds up and its light flashes at shrinking intervals. When the countdown ends, it stops
 * and enters Pause, ignoring hurts for explosionPauseTime. It then spawns an ice bomb explosion on
 * itself, enters Attack, and kills itself when that animation finishes. Dying or falling at any
 * point cancels the explosion and turns the light off.
 */
using System;
using System.Collections;
using Chaos.AnimatorExtensions;
using UnityEngine;

[AddComponentMenu("Chaos/Enemies/Spider")]
public class Spider : Enemy
{
    public float explosionTime;
    public float explosionPauseTime;
    private float timeUntilFlash;
    private int explosionStopwatchID;
    private int pauseStopwatchID;
    private int flashStopwatchID;
    public float speedRamp;
    private NumVarStatMod spiderSpeedUpMod;
    internal Light spiderLight;
    private CastingCircle castingCircle;
    private GameObject iceBombPrefab;
    private float explosionScale;
    internal bool timerStarted;

    public override void Awake()
    {
        base.Awake();
        // These are private methods rather than overrides, so Awake calls them directly.
        this.InitFSM();
        this.InitAudio();
        // Fixed here at 3.5 seconds; explosionPauseTime and speedRamp are not set in this class.
        this.explosionTime = 3.5f;
        this.explosionScale = 1.5f;
        this.iceBombPrefab = ChaosBundle.Get("Assets/Prefabs/Items/IceBomb.prefab");
        // The mod starts at the spider's speed as of Awake, and ExplosionTimer overwrites its
        // value every frame.
        this.spiderSpeedUpMod = new NumVarStatMod("SpiderSpeedUpMod", this.movement.moveSpeedStat.CurrentValue, 10, VarStatModType.OverrideWithMods, false);
    }

    private void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";
        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this){ multiAnimIdle = true });
        this.fsm.AddState(new Spider.AttackState("Attack", this.fsm, this));
        this.fsm.AddState(new Spider.ChaseState("Chase", this.fsm, this));
        this.fsm.AddState(new Spider.PauseState("Pause", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
        this.fsm.ChangeState(this.fsm.defaultStateName, false);
    }

    public override void InitComponents()
    {
        base.InitComponents();
        // Requires a child transform named SpiderLight that has a Light component.
        this.spiderLight = this.transform.Find("SpiderLight").GetComponent<Light>();
    }

    private void InitAudio()
    {
        this.hurtAudioIDs = new string[]{"SpiderHurt"};
        this.minPitch = 0.9f;
        this.maxPitch = 1.3f;
    }

    public IEnumerator ExplosionTimer()
    {
        // The first flash interval is 8 percent of the countdown: 3.5 × 0.08 = 0.28 seconds.
        this.timeUntilFlash = this.explosionTime * 0.08f;
        this.explosionStopwatchID = ChaosStopwatch.Begin(this.explosionTime, false, 0, 0, 0);
        this.flashStopwatchID = ChaosStopwatch.Begin(this.timeUntilFlash, false, 0, 0, 0);
        this.spiderLight.intensity = 1.6f;
        bool redPhase = true;
        float currentSpeed = this.movement.moveSpeedStat.CurrentValue;
        // The circle radius is the attack collider's radius scaled by the x scale, so the attack
        // collider must be a CircleCollider2D. The circle lasts through both the countdown and the
        // pause.
        this.castingCircle = CastingCirclePool.Spawn("DrawInsideOut", this.transform.position, true, gameObject, true, false, 0f,
            ((CircleCollider2D)this.attack.collider).radius * this.transform.localScale.x, 0f, CastingCircle.enemyColor, this.explosionPauseTime + this.explosionTime);

        while (!ChaosStopwatch.Check(this.explosionStopwatchID) && !this.fsm.currentStateName.Contains("Dead") && !this.fsm.currentStateName.Contains("Fall"))
        {
            // Speed grows by speedRamp per second of frame time, and the mod is re-added each
            // frame with the new value.
            currentSpeed += this.speedRamp * Time.deltaTime;
            this.spiderSpeedUpMod.modValue = currentSpeed;
            this.movement.moveSpeedStat.AddMod(this.spiderSpeedUpMod);

            if (ChaosStopwatch.Check(this.flashStopwatchID))
            {
                // Each flash shrinks the remaining time, so the intervals fall by a factor of
                // 0.92: 0.28, 0.2576, about 0.237. The explosion stopwatch keeps its original 3.5
                // seconds.
                this.explosionTime -= this.timeUntilFlash;
                this.timeUntilFlash = this.explosionTime * 0.08f;
                this.flashStopwatchID = ChaosStopwatch.Begin(this.timeUntilFlash, false, 0, 0, 0);
                // redPhase starts true, so the first flash turns the light off and the next
                // restores 1.6.
                this.spiderLight.intensity = (redPhase ? 0.0f : 1.6f);
                redPhase = !redPhase;
            }
            yield return null;
        }

        this.movement.moveSpeedStat.RemoveMod(this.spiderSpeedUpMod.ID);
        this.movement.EndMovement();
        // The light stays at full brightness through the pause.
        this.spiderLight.intensity = 3f;
        
        // A dead or falling spider is not sent to Pause, so the wait below exits at once.
        if (!this.fsm.currentStateName.Contains("Dead") && !this.fsm.currentStateName.Contains("Fall"))
            this.fsm.ChangeState("Pause");

        // Started even when dead or falling; the loop below then exits on its state check.
        this.pauseStopwatchID = ChaosStopwatch.Begin(this.explosionPauseTime, false, 0, 0, 0);

        while (!ChaosStopwatch.Check(this.pauseStopwatchID) && !this.fsm.currentStateName.Contains("Dead") && !this.fsm.currentStateName.Contains("Fall"))
            yield return null;

        if(fsm.currentStateName.Contains("Dead") || fsm.currentStateName.Contains("Fall"))
        {
            redPhase = false;
            this.spiderLight.intensity = 0f;
        }
        else
        {
            // Queued rather than immediate; the explosion below is spawned in the same frame.
            this.fsm.QueueChangeState("Attack", false);
            GameObject newExplosion = Instantiate<GameObject>(this.iceBombPrefab, this.transform.position, Quaternion.Euler(0f, 0f, 0f));
            IceBomb newIceBomb = newExplosion.GetComponent<IceBomb>();
            // Zero fuse and a hidden start, so the bomb goes off on the spot as an explosion under
            // "FrostSpiderExplosion". It can hit allies and is parented to the spider.
            newIceBomb.fuseDuration = 0f;
            newIceBomb.startHidden = true;
            newIceBomb.attackBox.SetAttackInfo(this.skillCategory, "FrostSpiderExplosion", 1, false);
            newIceBomb.attackAllies = true;
            newExplosion.transform.SetParent(this.transform);
            redPhase = false;
            this.spiderLight.intensity = 0f;
            this.castingCircle.Reset(false);
            CameraController.ShakeCamera(2f, false);
        }
    }

    public class PauseState : State<Spider>
    {
        public PauseState(string stateName, FSM parentFSM, Spider parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            // Makes the spider ignore hurts during the pause; AttackState removes the mod when it
            // kills the spider.
            this.parent.health.ignoreHurtVarStat.AddMod(Health.baseIgnoreMod);
            this.parent.anim.PlayDirectional("Idle" + this.parent.facingDirection, -1, 0.0f);
            this.parent.movement.EndMovement();
        }
    }

    public class ChaseState : State<Spider>
    {
        public ChaseState(string stateName, FSM parentFSM, Spider parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            // FaceTarget returns the new facing direction, which completes the Run animation name.
            this.parent.anim.PlayDirectional("Run" + this.parent.FaceTarget(this.parent.closestTargetInfo.position, 2, false), -1, 0.0f);
            // The flag keeps the coroutine to one start per spider, even if Chase is entered
            // again.
            if (!this.parent.timerStarted)
            {
                this.parent.StartCoroutine(this.parent.ExplosionTimer());
                this.parent.timerStarted = true;
            }
        }

        public override void Update()
        {
            // Re-finds the closest target every frame with no range limit.
            this.parent.closestTargetInfo = Entity.GetClosestTarget(this.parent.targetGroup, this.parent.transform.position, float.MaxValue);
            if (this.parent.closestTargetInfo != null)
            {
                FacingDirection prevFacingDir = this.parent.facingDirection;
                this.parent.FaceTarget(this.parent.closestTargetInfo.position, 2, false);
                // Restarts the Run animation only when the facing direction changes, not every
                // frame.
                if (prevFacingDir != this.parent.facingDirection)
                    this.parent.anim.PlayDirectional("Run" + this.parent.facingDirection, -1, 0.0f);
                this.parent.movement.MoveToTarget(this.parent.closestTargetInfo.transform, this.parent.attackRadius, 0f);
            }
        }
    }

    public class AttackState : State<Spider>
    {
        public AttackState(string stateName, FSM parentFSM, Spider parentEntity) : base(stateName, parentFSM, parentEntity)
        {

        }

        public override void OnEnter()
        {
            this.parent.anim.PlayDirectional(this.name, -1, 0.0f);
            this.parent.movement.EndMovement();
        }
        public override void Update()
        {
            // Once the attack animation has fully played, the spider sets its health to zero,
            // enters Dead and drops the ignore-hurt mod added in Pause.
            if (this.parent.anim.AnimPlayed(1f))
            {
                this.parent.health.healthStat.CurrentValue = 0f;
                this.fsm.ChangeState("Dead");
                this.parent.health.ignoreHurtVarStat.RemoveMod(Health.baseIgnoreMod);
                return;
            }
        }
    }
}
