/*
 * A stationary turret entity driven by a four-state machine. Spawn plays its animation and hands
 * off to Idle. Idle aims the iris at the nearest visible target in range and enters Attack once
 * there is a target and the barrage-delay stopwatch reports done. Attack waits out a warning
 * period, then fires a fixed number of timed shots before returning to Idle; leaving Attack
 * restarts the barrage delay. Start sets the alignment, which chooses the property set, tags,
 * layers and global list membership. Ally turrets also get a duration bar and a lifetime, after
 * which Update queues Dead, and Dead unregisters and destroys the turret.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using Chaos.ArrayExtensions;
using UnityEngine.UI;

public class Turret : Entity
{
	/// <summary>
	/// Per-alignment tuning. InitAlignment takes entry 0 for enemy turrets and entry 1 for ally
	/// turrets, so the array needs at least two entries.
	/// </summary>
	[Serializable]
	public class TurretProperties
	{
		public string propType;
		public float attackRange;
		public int shotsPerBarrage;
		public float barrageDelayTime;
		public float attackWarningTime;
		public float shotDelayTime;
		public float barrageAccuracy;
        public float lifeTime;
	}
    public class SpawnState : State<Turret>
    {
        public SpawnState(string stateName, FSM parentFSM, Turret parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.anim.Play("Spawn");

            if (!parent.isEnemy)
                SoundManager.PlayAudioWithDistance("Thud", parent.transform.position);
        }

        public override void Update()
        {
            // Control passes to Idle only once the spawn animation has finished, so targeting
            // never starts mid-spawn.
            if (parent.anim.AnimPlayed())
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }
        }
    }
    public class IdleState : State<Turret>
    {
        public IdleState(string stateName, FSM parentFSM, Turret parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            // The animation starts at a random normalized time in [0, 0.5), so turrets spawned
            // together do not idle in lockstep.
            parent.anim.Play("Idle", -1, UnityEngine.Random.Range(0f, 0.5f));
        }

        public override void Update()
        {
            parent.TrackClosestTarget();
            // With no target, Vector3.zero is passed, which LookAtTarget treats as "recentre the
            // iris".
            parent.LookAtTarget(parent.closestTargetInfo == null ? Vector3.zero : parent.closestTargetInfo.hurtBoxPosition);

            // Both conditions are required: a visible target, and a finished barrage delay from
            // the previous Attack exit.
            if (parent.closestTargetInfo != null && ChaosStopwatch.Check(parent.barrageDelayStopwatchID))
            {
                parent.fsm.ChangeState("Attack");
                return;
            }
        }
    }
    public class AttackState : State<Turret>
    {
        private Vector2 shootVector;
        /// <summary>
        /// The last target that had a live transform. It lets the turret keep aiming and firing for
        /// the rest of the barrage after tracking loses the target, as long as that target's hurt
        /// box still exists.
        /// </summary>
        private TargetInfo lastValidTargetInfo;
        private bool useLastValidTargetInfo;
        /// <summary>
        /// Guards so the shot stopwatch is started only once per entry into Attack, on the first
        /// frame after the warning expires.
        /// </summary>
        private bool barrageTimerStarted;

        public AttackState(string stateName, FSM parentFSM, Turret parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.attackWarningStopwatchID = ChaosStopwatch.Begin(parent.curTurretProp.attackWarningTime);
            parent.anim.Play("Alert");
            if (parent.isEnemy) parent.eyeLight.color = parent.redLightColor;

            lastValidTargetInfo = null;
            useLastValidTargetInfo = false;
            barrageTimerStarted = false;
        }

        public override void Update()
        {
            parent.TrackClosestTarget();

            // When tracking yields nothing, the turret falls back to the last valid target. It
            // returns to Idle only when that one is gone too.
            if (parent.closestTargetInfo == null || parent.closestTargetInfo.transform == null)
            {
                if (lastValidTargetInfo == null || lastValidTargetInfo.hurtBoxTransform == null)
                {
                    parent.fsm.ChangeState("Idle");
                    return;
                }
                else
                {
                    useLastValidTargetInfo = true;
                }
            }
            else
            {
                useLastValidTargetInfo = false;
                lastValidTargetInfo = parent.closestTargetInfo;
            }

            if (useLastValidTargetInfo)
            {
                parent.LookAtTarget(lastValidTargetInfo.hurtBoxPosition);
                shootVector = (lastValidTargetInfo.hurtBoxPosition - parent.turretIris.position).normalized;
            }
            else
            {
                parent.LookAtTarget(parent.closestTargetInfo.hurtBoxPosition);
                shootVector = (parent.closestTargetInfo.hurtBoxPosition - parent.turretIris.position).normalized;
            }
                    

            // Aiming continues during the warning period; shots start only after the
            // attackWarningTime stopwatch finishes.
            if (ChaosStopwatch.Check(parent.attackWarningStopwatchID))
            {
                if (!barrageTimerStarted)
                {
                    barrageTimerStarted = true;
                    // An interval stopwatch ticking every shotDelayTime for shotsPerBarrage
                    // intervals. Each Ready result below fires one bolt, so with 3 shots and a 0.2
                    // delay a barrage fires three bolts roughly 0.2 apart.
                    parent.shotDelayStopwatchID = ChaosStopwatch.Begin(0f, true, parent.curTurretProp.shotDelayTime, parent.curTurretProp.shotsPerBarrage);
                }

                switch (ChaosStopwatch.CheckInterval(parent.shotDelayStopwatchID, true))
                {
                    case StopwatchState.Ready:
                        // Jitter: each axis of the unit aim vector gets an independent offset in
                        // [-barrageAccuracy, barrageAccuracy]. With 0.1, (1, 0) can become
                        // anything from (0.9, -0.1) to (1.1, 0.1). The sum is not renormalized.
                        shootVector += new Vector2(UnityEngine.Random.Range(-parent.curTurretProp.barrageAccuracy, parent.curTurretProp.barrageAccuracy),
                                                   UnityEngine.Random.Range(-parent.curTurretProp.barrageAccuracy, parent.curTurretProp.barrageAccuracy));

                        Projectile lbl = UnityEngine.Object.Instantiate(parent.laserBoltPrefab, parent.turretIris.position,
                                                                                 Quaternion.identity).GetComponent<Projectile>();
                        // parentObject and the attack info tie the bolt's hits back to this
                        // turret's skill category and skill ID.
                        lbl.parentObject = parent.gameObject;
                        lbl.moveVector = shootVector;
                        lbl.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID);

                        parent.anim.Play("Attack");
                        SoundManager.PlayAudioWithDistance("LaserBolt", parent.transform.position);
                        break;

                    case StopwatchState.Running:
                        break;

                    case StopwatchState.Done:
                        // After the last interval, the turret waits for the final Attack animation
                        // to finish before idling.
                        if (parent.anim.AnimPlayed())
                            parent.fsm.ChangeState("Idle");
                        break;
                }
            }
        }

        public override void OnExit()
        {
            // Every exit from Attack, including losing the target, starts the cooldown that Idle
            // checks before the next barrage.
            parent.barrageDelayStopwatchID = ChaosStopwatch.Begin(parent.curTurretProp.barrageDelayTime);
            parent.eyeLight.color = parent.ogLightColor;
        }
    }
    public class TurretDeadState : State<Turret>
    {
        public TurretDeadState(string stateName, FSM parentFSM, Turret parentEntity) : base (stateName, parentFSM, parentEntity) { }

        public override void OnEnter()
        {
            parent.anim.Play("Dead");

            // The turret is removed from whichever global list InitAlignment put it in, so other
            // entities stop targeting it.
            if (parent.isEnemy)
                GameController.enemies.Remove(parent.gameObject);
            else
                GameController.allies.Remove(parent.gameObject);

            // Only ally turrets own a duration bar. It is a separate instantiated object, so it is
            // ended and destroyed explicitly.
            if (!parent.isEnemy && parent.durationBar != null)
            {
                parent.durationBar.EndCast();
                Destroy(parent.durationBar.gameObject);
            }

            if (parent.gameObject != null)
                Destroy(parent.gameObject);
        }
    }

    public TurretProperties[] turretProperties;
    internal TurretProperties curTurretProp;
    [HideInInspector] public int attackWarningStopwatchID;
    [HideInInspector] public int barrageDelayStopwatchID;
    [HideInInspector] public int shotDelayStopwatchID;
    /// <summary>
    /// Used only for ally turrets; Update checks it to expire them.
    /// </summary>
    int lifeTimeStopwatchID;
    [HideInInspector] public CastBar durationBar;
    [HideInInspector] public Player parentPlayer;
    public bool isEnemy;
    public string skillID;
    [HideInInspector] public TargetInfo closestTargetInfo;
    [HideInInspector] public GameObject laserBoltPrefab;
    [HideInInspector] public Transform turretIris;
    [HideInInspector] public GameObject hurtBox;
    [HideInInspector] public Light eyeLight;
    /// <summary>
    /// Eye light colours. The red one is set on entering Attack for enemy turrets, and the blue one
    /// is restored on every Attack exit.
    /// </summary>
    [HideInInspector] public Color ogLightColor = new Color32(56, 87, 139, 255);
    [HideInInspector] public Color redLightColor = new Color32(112, 22, 22, 255);

    public override void Awake()
	{
		base.Awake();
		// The machine is built and put into Spawn in Awake, before Start has chosen curTurretProp.
		// No state reads the properties until Spawn hands off to Idle.
		InitFSM();
        laserBoltPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/LaserBoltFriend.prefab");
    }

	public override void Start()
	{
		base.Start();
        // InitAlignment must run first because it assigns curTurretProp, which the lifetime line
        // below reads.
        InitAlignment();
        lineOfSightLayerMask = ChaosCollisions.layerUpperWall;

        if (!isEnemy)
            lifeTimeStopwatchID = ChaosStopwatch.Begin(curTurretProp.lifeTime);
	}

    public override void Update()
    {
        base.Update();

        // Only ally turrets expire. The change is queued rather than applied inside this Update.
        if (!isEnemy && ChaosStopwatch.Check(lifeTimeStopwatchID))
        {
            fsm.QueueChangeState("Dead");
            return;
        }
    }

    void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new SpawnState("Spawn", fsm, this));
        fsm.AddState(new TurretDeadState("Dead", fsm, this));
		fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.ChangeState("Spawn");
    }

    public override void InitComponents()
    {
        base.InitComponents();

        // These child paths must exist in the prefab. Alignment later renames the hurt box found
        // here.
        turretIris = transform.Find("TurretEye/TurretIrisSprite");
        hurtBox = transform.Find("AllyHurtBox").gameObject;
        eyeLight = transform.Find("TurretEye/Point light").GetComponent<Light>();
    }

    void InitAlignment()
    {
        if (isEnemy)
        {
            // Enemy setup: enemy names and layer, registration through Enemy.AddEnemy, removal
            // from the ally list, the shared enemy skill category, and property set 0.
            hurtBox.name = "EnemyHurtBox";
            floorContact.name = "EnemyFloorContact";
            hurtBox.tag = "Untagged";
            hurtBox.layer = LayerMask.NameToLayer("Enemy");
            gameObject.tag = "Untagged";
            gameObject.layer = LayerMask.NameToLayer("Enemy");
            Enemy.AddEnemy(gameObject);
            GameController.allies.Remove(gameObject);
            skillCategory = Enemy.globalEnemySkillCategory;
            skillID = "LaserBolt";
            curTurretProp = turretProperties[0];
        }
        else
        {
            // Ally setup: "Ally" tag, default layer, the ally list, property set 1, and a cast bar
            // counting down lifeTime.
            hurtBox.name = "AllyHurtBox";
            floorContact.name = "AllyFloorContact";
            hurtBox.tag = "Ally";
            hurtBox.layer = LayerMask.NameToLayer("Default");
            gameObject.tag = "Ally";
            gameObject.layer = LayerMask.NameToLayer("Default");
            GameController.allies.Add(gameObject);
            GameController.enemies.Remove(gameObject);
            curTurretProp = turretProperties[1];
            durationBar = Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/CastBar.prefab")).GetComponent<CastBar>();
            durationBar.parentTrans = transform;
            durationBar.SetBarDimensions(0.44f, 0.56f, 0.45f, 0.46f);
            // The bar runs on its own stopwatch of the same length as lifeTimeStopwatchID, started
            // in the same Start call, so the bar and the expiry track each other.
            durationBar.StartCast(ChaosStopwatch.Begin(curTurretProp.lifeTime), false);
        }

        // No barrage-delay stopwatch has been started yet; the first real delay is started when
        // Attack exits.
        barrageDelayStopwatchID = -1;
    }

    public void TrackClosestTarget(Transform targetTrans = null)
    {
        List<GameObject> givenTargetList = null;
        List<GameObject> givenAlliesList = null;
        List<GameObject> allTargetsInRange = null;

        // Enemy turrets hunt allies. Ally turrets hunt enemies and pass the owning player's
        // summons as the allies list to the targeting helpers.
        if (isEnemy)
        {
            givenTargetList = GameController.allies;
        }
        else
        {
            givenTargetList = GameController.enemies;
            if (parentPlayer != null)
                givenAlliesList = parentPlayer.playerSummonsList;
        }

        allTargetsInRange = GetAllTargetsInRange(givenTargetList, transform.position, curTurretProp.attackRange, false, givenAlliesList);
        closestTargetInfo = null;

        // Returns the nearest in-range target with line of sight. It repeatedly takes the closest
        // candidate and drops it if a wall on lineOfSightLayerMask blocks it. Example: A at 3
        // units behind a wall and B at 5 units in the open gives A rejected, then B chosen. If
        // every candidate is blocked, the result is null.
        while (allTargetsInRange.Count > 0)
        {
            closestTargetInfo = GetClosestTarget(allTargetsInRange, transform.position, curTurretProp.attackRange, false, givenAlliesList);

            if (closestTargetInfo != null && HasLineOfSight(transform.position, closestTargetInfo.position, curTurretProp.attackRange, lineOfSightLayerMask))
                break;
            else
            {
                allTargetsInRange.Remove(closestTargetInfo.gameObject);
                closestTargetInfo = null;
            }
        }
    }

    void LookAtTarget(Vector3 targetPos)
    {
        // A zero position recentres the iris. Otherwise the iris is offset one ninth of a unit
        // toward the target; a target straight to the right gives a local position of about
        // (0.111, 0, 0).
        turretIris.localPosition = targetPos == Vector3.zero ? targetPos : ((targetPos - turretIris.position).normalized / 9);
    }
}
