/*
 * Runs an enemy that chases targets, slashes at close range, casts a tornado, sword throw and
 * fireball on separate cooldowns, and dashes using a charge system. It can also be switched to
 * fight on the allies' side. The Contestant class holds the shared state: ready flags, dash
 * charges and stopwatch IDs. Update polls these every frame through HandleCooldowns, and the
 * nested state classes read and write them through their parent reference. Chase picks a skill or
 * a dash by distance and falls back to pathfinding when the target is out of sight. It hands off
 * to GoBack when no target is found, and GoBack walks to destinationVector and then idles. Each of
 * the three skill states restarts its own cooldown in OnExit and leaves through
 * HandleExitTransitions once its animation passes 0.9.
 */
using Chaos.AnimatorExtensions;
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only the Chase, Attack, Hurt and Fall states choose the next action. The skill and dash states
/// just play out and return control through HandleExitTransitions.
/// </summary>
public class Contestant : Enemy {
    /// <summary>
    /// Created as a separate scene object in Awake, so it is hidden on death and destroyed
    /// explicitly in DestroyContestant instead of going away with this object.
    /// </summary>
    [HideInInspector] public HealthBar healthBar;

    /// <summary>
    /// When true, Start moves this object from GameController.enemies to GameController.allies and
    /// makes the enemies list its target group. InitFSM also uses it to pick the blizzard casting
    /// circle colour.
    /// </summary>
    public bool targetEnemyGroup = false;
    /// <summary>
    /// When true, GoBack never switches to Idle on arrival or on a failed path. It stays in GoBack
    /// and replays the IdleDown animation instead.
    /// </summary>
    public bool forceChaseState = false;

    /// <summary>
    /// Chase casts the tornado when the target is closer than this and tornadoReady is set. A
    /// hostile projectile nearby also triggers it, whatever the distance.
    /// </summary>
    private float useTornadoRange = 2.5f;
    private float tornadoCooldown = 6;
    /// <summary>
    /// Becomes true once HandleCooldowns sees the tornado stopwatch finish. TornadoState.OnExit
    /// clears it again and restarts the stopwatch.
    /// </summary>
    private bool tornadoReady = false;
    private int tornadoStopwatchID = -1;

    /// <summary>
    /// Sword throw uses an exclusive band: a target at exactly 5 or exactly 8 units does not
    /// qualify. Only 5 &lt; distance &lt; 8 does.
    /// </summary>
    private float useSwordThrowMinRange = 5;
    private float useSwordThrowMaxRange = 8;
    private float swordThrowCooldown = 5;
    private bool swordThrowReady = false;
    private int swordThrowStopwatchID = -1;

    /// <summary>
    /// Chase checks this only after the tornado range. A target at 2 units with both skills ready
    /// therefore gets the tornado.
    /// </summary>
    private float useFireBallMaxRange = 6;
    private float fireballCooldown = 8;
    private bool fireballReady = false;
    private int fireballStopwatchID = -1;

    /// <summary>
    /// Cleared on every entry to DashState. HandleCooldowns sets it back only when at least one
    /// charge remains and the post-dash pause has run out.
    /// </summary>
    private bool dashAvailable = true;
    /// <summary>
    /// Charges start at 4, but HandleCooldowns regenerates only while dashCharges is below
    /// maxDashCharges - 1. After the first dashes the count refills to at most 3, one per
    /// dashCooldown.
    /// </summary>
    private int maxDashCharges = 4;
    private int dashCharges = 4;
    private float dashPause = 0.5f;
    private float dashCooldown = 1.2f;
    /// <summary>
    /// Limits how often DashOverPits may try a pit crossing: at most one attempt every 0.2 seconds,
    /// whether or not the attempt is taken.
    /// </summary>
    private float pitDashCooldown = 0.2f;
    private int dashPauseStopwatchID = -1;
    private int dashStopwatchID = -1;
    private int pitDashStopwatchID = -1;

    //reusable "physics cast" arrays to prevent memory allocation errors
    RaycastHit2D[] castResults = new RaycastHit2D[1];
    private Material spriteMaterial;
    /// <summary>
    /// Parented to this object's parent rather than to this object, so DestroyContestant has to
    /// destroy it separately.
    /// </summary>
    private DustEmitter dustEmitter;
    /// <summary>
    /// Where GoBack walks to. It starts at myOrigin and TrackFollowTransform overwrites it with the
    /// follow target's position.
    /// </summary>
    [HideInInspector] public Vector2 destinationVector;
    /// <summary>
    /// When set, Idle and GoBack pull the contestant back to this transform whenever it drifts more
    /// than 3 units away.
    /// </summary>
    [HideInInspector] public Transform followTransform;

    public override void Awake() {
        base.Awake();

        multiAnimHurt = true;
        animFacingDirections = 4;

        // Instantiated without a parent, so the bar follows through parentTrans and reads health
        // through parentHealth rather than through the hierarchy.
        healthBar = UnityEngine.Object.Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/HealthBar.prefab")).GetComponent<HealthBar>();
        healthBar.parentTrans = this.transform;
        healthBar.parentHealth = this.health;
        healthBar.SetBarDimensions(0.45f, 0.46f, 0.1f, 0.01f);

        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform.parent);
        dustEmitter.Initialize(this.transform);
        dustEmitter.gameObject.name = this.gameObject.name + "DustEmitter";

        // All pathfinding in Chase and GoBack runs on this shared connected node map.
        traversableNodeMap = Pathfinder.connectedNodeMap;

        minNodeDist = 1;

        // With no follow target, GoBack returns the contestant to the position it started at.
        destinationVector = myOrigin;
        chestLootTableID = "TreasureChestMiniBoss";
    }

    public override void InitElement() {
        spriteRenderer.material.SetFloat("_PaletteIndex", 24);
    }

    /// <summary>
    /// The strings registered here are the names every ChangeState and QueueChangeState call in
    /// this file relies on. Renaming a state means changing those calls too.
    /// </summary>
    public override void InitFSM() {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";
        fsm.AddState(new ContestantIdleState("Idle", fsm, this));
        fsm.AddState(new ContestantGoBackState("GoBack", fsm, this));
        fsm.AddState(new ContestantChaseState("Chase", fsm, this));
        attackSkillID = "ContestantWindSlashBasic";
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new ContestantHurtState("Hurt", fsm, this));
        fsm.AddState(new ContestantDeadState("Dead", fsm, this));
        fsm.AddState(new ContestantFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this));
        fsm.AddState(new TornadoState("Tornado", fsm, this));
        fsm.AddState(new SwordThrowState("SwordThrow", fsm, this));
        fsm.AddState(new FireballState("Fireball", fsm, this));
        // The casting circle colour is fixed from targetEnemyGroup when the FSM is built and is
        // not re-read later.
        fsm.AddState(new BlizzardState("FrostMageSummonBlizzard", fsm, this, 0, 10, 3f, 10f, 10f, true) {
                disablePowerUpEffect = true,
                windupTime = 0,
                maxHits = 10,
                castingCircleColor = (targetEnemyGroup ? CastingCircle.defaultColor : CastingCircle.enemyColor)
        });

        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void Start() {
        base.Start();

        lineOfSightLayerMask = ChaosCollisions.layerAllWall;

        // Renaming the hurt box and floor contact children and moving layers from Enemy to Player
        // lets the other side's attacks and floor logic treat this object as an ally.
        if (targetEnemyGroup) {
            transform.Find("EnemyHurtBox").gameObject.name = "AllyHurtBox";
            transform.Find("EnemyFloorContact").gameObject.name = "AllyFloorContact";
            skillCategory = "EnemyOnly";
            // Only direct children are visited; deeper descendants keep their original layers.
            foreach (Transform child in transform) {
                if (child.gameObject.layer == LayerMask.NameToLayer("Enemy")) child.gameObject.layer = LayerMask.NameToLayer("Player");
                if (child.gameObject.layer == LayerMask.NameToLayer("EnemyFloorContact")) child.gameObject.layer = LayerMask.NameToLayer("AllyFloorContact");
            }

            // targetGroup now refers to the live enemies list, so targets added to or removed from
            // that list are seen at once.
            targetGroup = GameController.enemies;
            GameController.enemies.Remove(this.gameObject);
            GameController.allies.Add(this.gameObject);
            dropLoot = false;
        }
    }

    public override void Update() {
        base.Update();
        // Runs after base.Update, so any state change made this frame sees cooldown flags that are
        // at most one frame old.
        HandleCooldowns();
    }

    /// <summary>
    /// Polls all stopwatches once per frame. Ready flags only ever turn true here; the skill states
    /// turn them false.
    /// </summary>
    void HandleCooldowns() {
        if (!tornadoReady) {
            tornadoReady = ChaosStopwatch.Check(tornadoStopwatchID);
        }
        if (!swordThrowReady) {
            swordThrowReady = ChaosStopwatch.Check(swordThrowStopwatchID);
        }
        if (!fireballReady) {
            fireballReady = ChaosStopwatch.Check(fireballStopwatchID);
        }
        // When the regeneration stopwatch finishes, it is restarted and one charge is added. For
        // example, with 1 charge left the count goes to 2 after 1.2 s and to 3 after 2.4 s, then
        // stops.
        if (dashCharges < maxDashCharges - 1 && ChaosStopwatch.Check(dashStopwatchID)) {
            dashStopwatchID = ChaosStopwatch.Begin(dashCooldown, false);
            dashCharges++;
        }
        // Both conditions are needed: a dash pause that has run out does not re-enable dashing at
        // zero charges, and a charge regained mid-pause waits for the pause to end.
        if (!dashAvailable && dashCharges > 0 && ChaosStopwatch.Check(dashPauseStopwatchID)) {
            dashAvailable = true;
        }
    }

    /// <summary>
    /// Sets movement.dashVector toward or away from a target and returns whether the landing
    /// stretch passes the pit line-of-sight test. Callers dash only on a true result.
    /// </summary>
    bool CalculateDashVector(bool dashingTowards = true, Transform targetTransform = null) {
        // Random jitter keeps repeated dashes from taking the same line: x is in [-1, 1] and y in
        // [-0.75, 0.75].
        Vector2 randomAdjustment = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.75f, 0.75f));
        Transform t;
        if (targetTransform == null) {
            if (closestTargetInfo != null && closestTargetInfo.transform != null) {
                t = closestTargetInfo.transform;
            } else {
                // With no target at all, the raw jitter becomes the dash vector without
                // normalizing, and true is returned without any pit check.
                movement.dashVector = randomAdjustment;
                return true;
            }
        } else {
            t = targetTransform;
        }
        if (dashingTowards) {
            // Example: target 3 units to the right and jitter (0.5, -0.3) give (3.5, -0.3), which
            // normalizes to about (0.996, -0.085). The jitter matters less the farther the target
            // is.
            movement.dashVector = ((Vector2)(t.position - transform.position + (Vector3)(randomAdjustment))).normalized;
        } else {
            movement.dashVector = ((Vector2)(transform.position - t.position + (Vector3)(randomAdjustment))).normalized;
        }
        // Tests the segment from 4.8 to 6.3 units out along the dash against the pit layer, with a
        // limit of 8. This is the stretch where the dash ends.
        return HasLineOfSight(movement.dashVector * 4.8f + (Vector2)transform.position, movement.dashVector * 6.3f + (Vector2)transform.position, 8, ChaosCollisions.layerPit);
    }

    /// <summary>
    /// Called each frame by Chase and GoBack while moving without a direct line. It does not check
    /// dashAvailable or charges, so a pit crossing can happen even when normal dashes are spent.
    /// </summary>
    bool DashOverPits() {
        // Looks only one unit ahead along the current movement direction for a pit collider.
        if (Physics2D.LinecastNonAlloc(transform.position, transform.position + (Vector3)movement.moveVector.normalized, castResults, ChaosCollisions.layerPit) > 0 && ChaosStopwatch.Check(pitDashStopwatchID)) {
            // Restarted before the landing test, so a blocked landing is not retried for another
            // 0.2 seconds.
            pitDashStopwatchID = ChaosStopwatch.Begin(pitDashCooldown, false);
            // When standing still, the facing direction stands in for the movement direction.
            movement.dashVector = movement.moveVector == Vector2.zero ? Entity.GetFacingDirectionVector(facingDirection) : movement.moveVector.normalized;
            if (HasLineOfSight(movement.dashVector * 4.8f + (Vector2)transform.position, movement.dashVector * 6.3f + (Vector2)transform.position, 8, ChaosCollisions.layerPit)) {
                // Dropping the path-request timer discards the pending pathfinding schedule, since
                // the dash moves the contestant off its path.
                requestPathStopwatchID = -1;
                fsm.QueueChangeState("Dash", false);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sends the contestant back toward followTransform once the gap exceeds 3 units. Idle and
    /// GoBack call it every frame, which keeps destinationVector updated while following.
    /// </summary>
    void TrackFollowTransform() {
        if (this.followTransform != null &&
            UnityEngine.Vector2.Distance(this.transform.position, this.followTransform.position) > 3) {
            this.destinationVector = this.followTransform.position;
            this.fsm.ChangeState("GoBack");
        }
    }

    /// <summary>
    /// The dust emitter and health bar are not children of this object, so each is destroyed on its
    /// own before the contestant itself.
    /// </summary>
    void DestroyContestant() {
        Destroy(dustEmitter.gameObject);
        Destroy(healthBar.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Behaves like the base idle state but also checks the follow distance every frame, so a
    /// moving follow target can pull the contestant out of Idle.
    /// </summary>
    public class ContestantIdleState : IdleState {
        public Contestant parent;
        public ContestantIdleState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            parent = parentEntity;
            this.multiAnimIdle = true;
        }
        public override void Update() {
            base.Update();
            parent.TrackFollowTransform();
        }
    }

    /// <summary>
    /// Runs the fight loop in a fixed order. It first looks for a target and tries extra skills.
    /// With a direct view it then dodges hostile projectiles, picks a skill by range, dash-closes,
    /// deviates or moves to attack. Without a view it pathfinds.
    /// </summary>
    public class ContestantChaseState : ChaseState {
        public Contestant parent;

        /// <summary>
        /// How long the contestant may fail to reach attack range before it picks a short random
        /// detour.
        /// </summary>
        private float maxChaseTime = 1;
        private int chaseStopwatchID = -1;

        //Private variables
        private float distanceToTarget;
        private bool deviatePath = false;
        private float deviateTime = 0.3f;
        private int deviateStopwatchID;
        private Vector2 deviationDirection;
        private Vector2 deviationOffset;
        /// <summary>
        /// Reused buffer, so at most 10 overlapping colliders are checked for projectiles per
        /// frame.
        /// </summary>
        private Collider2D[] projectileCheck;
        private Projectile otherProjectile;

        private float calculatedAvoidance;
        /// <summary>
        /// calculatedAvoidance is compared with this. A draw above 0.3, about 70% of entries, makes
        /// gap-closing dashes head toward the target; otherwise they head away.
        /// </summary>
        private float avoidPercentage = 0.3f;
        private bool avoid;

        public ContestantChaseState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            parent = parentEntity;
            projectileCheck = new Collider2D[10];
        }

        public override void OnEnter() {
            parent.alerted = true;
            parent.anim.PlayDirectional("Run" + parent.facingDirection);
            // Drawn once per entry into Chase, so every dash decision during one chase goes the
            // same way.
            calculatedAvoidance = UnityEngine.Random.Range(0, 1f);
            deviatePath = false;
            // The chase timer starts on entry, so the first detour can begin only after 1 second
            // of not reaching the target.
            chaseStopwatchID = ChaosStopwatch.Begin(maxChaseTime, false);
        }

        public override void Update() {
            //GET NEAREST TARGET
            parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetGroup, parent.transform.position, parent.escapeRadius, parent.onlyTargetPlayers);
            //If there is no nearest target, then they're both dead, stop moving.
            if (parent.closestTargetInfo == null || parent.closestTargetInfo.hurtBoxTransform == null) {
                // escapeRadius sets how far a target may get before the chase is abandoned. GoBack
                // searches only within alertRadius before coming back.
                fsm.ChangeState("GoBack");
                return;
            }
            //Handle Extra Skill
            if (parent.HandleExtraSkills(true, false, false)) {
                return;
            }
            //If in alert status, and has line of sight, do this:
            if (Vector2.Distance(parent.closestTargetInfo.position, parent.transform.position) < parent.alertRadius &&
                    HasLineOfSight(parent.transform.position, parent.closestTargetInfo.transform.position, parent.maxAlertDistance, parent.lineOfSightLayerMask)) {
                //Stop pathfinding if line of sight
                parent.requestPathStopwatchID = -1;

                //avoid dangerous projectiles
                int projectileCount = Physics2D.OverlapCircleNonAlloc(parent.transform.position, parent.alertRadius * 0.5f, projectileCheck);
                // Only colliders whose parent carries a Projectile with a skill category
                // containing "Player" count as a threat. The tornado is preferred, then a dash
                // directly away from the projectile.
                for (int i = 0; i < projectileCount; i++) {
                    if (projectileCheck[i] != null && projectileCheck[i].transform.parent != null) {
                        otherProjectile = projectileCheck[i].transform.parent.gameObject.GetComponent<Projectile>();
                        if (otherProjectile != null && otherProjectile.attackBox.atkInfo.skillCategory.Contains("Player")) {
                            if (parent.tornadoReady) {
                                fsm.ChangeState("Tornado");
                                return;
                            }
                            if (parent.dashAvailable) {
                                if (parent.CalculateDashVector(false, otherProjectile.transform)) {
                                    fsm.ChangeState("Dash");
                                    return;
                                }
                            }
                        }
                    }
                }

                // While detouring, the facing animation follows the detour point further down
                // rather than the target.
                if (!deviatePath) {
                    parent.PlayAnimOnFaceDirChange("Run", parent.closestTargetInfo.position);
                }

                distanceToTarget = parent.closestTargetInfo.distance;
                
                // Skill priority by distance. At 5.5 units the tornado is skipped, the fireball is
                // used if ready, and otherwise the sword throw fires because 5.5 is inside 5 to 8.
                // At 7 units only the sword throw qualifies.
                if (distanceToTarget < parent.useTornadoRange && parent.tornadoReady) {
                    fsm.ChangeState("Tornado");
                    return;
                } else if (distanceToTarget < parent.useFireBallMaxRange && parent.fireballReady) {
                    fsm.ChangeState("Fireball");
                    return;
                } else if (distanceToTarget > parent.useSwordThrowMinRange && distanceToTarget < parent.useSwordThrowMaxRange && parent.swordThrowReady) {
                    fsm.ChangeState("SwordThrow");
                    return;
                }
                // Dashing to close the gap is considered only when the target is more than twice
                // the attack radius away. The dash is taken only when the landing test passes.
                if (distanceToTarget > 2 * parent.attackRadius && parent.dashAvailable) {
                    avoid = calculatedAvoidance > avoidPercentage;
                    if (parent.CalculateDashVector(avoid)) {
                        fsm.ChangeState("Dash");
                        return;
                    }
                }

                if (deviatePath) {
                    if (!ChaosStopwatch.Check(deviateStopwatchID)) {
                        // The offset is added to the current position each frame, so the detour
                        // point moves with the contestant and keeps pulling it the same way for
                        // 0.3 seconds.
                        deviationDirection = parent.transform.position + (Vector3)deviationOffset;
                        parent.PlayAnimOnFaceDirChange("Run", deviationDirection);
                        parent.movement.MoveToTarget(deviationDirection);
                        return;
                    } else {
                        deviatePath = false;
                        // Once the detour ends, the contestant gets a fresh 1-second window to
                        // reach the target before another detour.
                        chaseStopwatchID = ChaosStopwatch.Begin(maxChaseTime, false);
                    }
                }

                // A true result means attack range was reached and switches to Attack. Otherwise
                // the chase timer decides whether to start a detour.
                if (parent.movement.MoveToTarget(parent.closestTargetInfo.transform.position, parent.attackRadius)) {
                    fsm.ChangeState("Attack");
                } else {
                    //If unable to reach target
                    if (ChaosStopwatch.Check(chaseStopwatchID)) {
                        deviatePath = true;
                        deviateStopwatchID = ChaosStopwatch.Begin(deviateTime, false);
                        // The integer Random.Range overload excludes 2, so each component is -1, 0
                        // or 1. An offset of (0, 0) is possible and makes the detour point the
                        // current position.
                        deviationOffset = new Vector2(UnityEngine.Random.Range(-1, 2), UnityEngine.Random.Range(-1, 2));
                        parent.movement.EndMovement();
                    }
                    return;
                }
            } else {
                // Without a view of the target, the contestant first tries to dash across a pit in
                // its way before pathfinding.
                if (parent.DashOverPits()) {
                    parent.requestPathStopwatchID = -1;
                    return;
                }
                // A new path is requested only once per requestPathTime. Between requests the
                // existing path keeps being traversed further down.
                if (ChaosStopwatch.Check(parent.requestPathStopwatchID)) {
                    parent.requestPathStopwatchID = ChaosStopwatch.Begin(parent.requestPathTime, false);
                    parent.followingPath = false;
                    // A result of -1 means no path was found, and the contestant gives up and
                    // returns via GoBack.
                    if (parent.FindAndTraversePath(parent.traversableNodeMap,
                        parent.transform.position,
                        parent.closestTargetInfo.position,
                        parent.minNodeDist,
                        "Run", true, parent.animFacingDirections) == -1) {
                        //STILL COULDNT GET THERE
                        fsm.ChangeState("GoBack");
                        return;
                    } else {
                        parent.followingPath = true;
                    }
                } else {
                    if (parent.followingPath) {

                        int result = parent.FindAndTraversePath(parent.traversableNodeMap,
                            parent.transform.position,
                            parent.closestTargetInfo.position,
                            parent.minNodeDist,
                            "Run",
                            true,
                            parent.animFacingDirections);

                        // A result of 0 means traversal is still under way. Any other non-negative
                        // result ends path following and lets HandleExitTransitions choose the
                        // next state.
                        if (result == 0) {
                            //NOT DONE TRAVERSING, DO NOTHING
                        } else { //CONDITION: reached target directly or traversed a path but not close enough to target                        
                            parent.followingPath = false;                            
                            parent.HandleExitTransitions(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns to destinationVector by direct movement when it is visible and by pathfinding when
    /// it is not. It leaves as soon as a target comes within alertRadius.
    /// </summary>
    public class ContestantGoBackState : GoBackState {
        public Contestant parent;
        public ContestantGoBackState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            parent = parentEntity;
        }

        public override void OnEnter() {
            parent.anim.PlayDirectional("Run" + parent.facingDirection);
            // Clears any path-request timer left over from Chase so GoBack schedules its own.
            parent.requestPathStopwatchID = -1;
        }

        public override void Update() {
            // Runs before the target search, so a distant follow target takes priority and resets
            // the destination even while returning.
            parent.TrackFollowTransform();
            parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetGroup,
                    parent.transform.position,
                    parent.alertRadius,
                    parent.onlyTargetPlayers);
            if (parent.closestTargetInfo == null) {
                //If it can see the destinationVector go to it, otherwise, try again
                if (!HasLineOfSight(parent.transform.position, parent.destinationVector, 999, parent.lineOfSightLayerMask)) {
                    if (parent.DashOverPits()) return;
                    if (ChaosStopwatch.Check(parent.requestPathStopwatchID)) {
                        parent.followingPath = false;
                        parent.requestPathStopwatchID = ChaosStopwatch.Begin(parent.requestPathTime, false);
                        // On a failed path the contestant stops where it is rather than continuing
                        // to try.
                        if (parent.FindAndTraversePath(parent.traversableNodeMap, parent.transform.position, parent.destinationVector, parent.minNodeDist, "Run", true, parent.animFacingDirections) == -1) {
                            parent.movement.EndMovement();
                            if (!parent.forceChaseState) {
                                fsm.ChangeState("Idle");
                            } else {
                                parent.anim.Play("IdleDown");
                            }
                        } else {
                            parent.followingPath = true;
                        }
                    } else {
                        if (parent.followingPath) {
                            int result = parent.FindAndTraversePath(parent.traversableNodeMap,
                                parent.transform.position,
                                parent.destinationVector,
                                parent.minNodeDist,
                                "Run", true, parent.animFacingDirections);
                            if (result == 0) {
                                //NOT DONE TRAVERSING, DO NOTHING
                            } else {
                                parent.followingPath = false;
                                parent.movement.EndMovement();
                                if (!parent.forceChaseState) {
                                    fsm.ChangeState("Idle");
                                } else {
                                    parent.anim.Play("IdleDown");
                                }
                            }
                        }
                    }
                } else {
                    if (parent.DashOverPits()) {
                        return;
                    }
                    parent.requestPathStopwatchID = -1;
                    // Arrival stops movement and ends the return. Otherwise the run animation is
                    // kept pointing at the destination with four facing directions.
                    if (parent.movement.MoveToTarget(parent.destinationVector)) {
                        parent.movement.EndMovement();
                        if (!parent.forceChaseState) {
                            fsm.ChangeState("Idle");
                        } else {
                            parent.anim.Play("IdleDown");
                        }
                    } else {
                        parent.PlayAnimOnFaceDirChange("Run", parent.destinationVector, parent.animFacingDirections);
                    }
                }
            } else {
                // A target within alertRadius ends the return, and HandleExitTransitions picks the
                // next state.
                parent.HandleExitTransitions(false);
            }
        }
    }

    /// <summary>
    /// Two-hit combo. Slash1 deals level 2, Slash2 deals level 3, and a ready skill may cancel the
    /// end of Slash2.
    /// </summary>
    public class AttackState : State<Contestant> {
        //Private variables
        private float distanceToTarget;
        private bool slash1;

        public AttackState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
        }

        public override void OnEnter() {
            // Uses escapeRadius, so a target that is still around but outside the attack range can
            // still start the combo.
            parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetGroup, parent.transform.position, parent.escapeRadius, parent.onlyTargetPlayers);
            if (parent.closestTargetInfo == null) {
                fsm.ChangeState("GoBack");
                return;
            }
            slash1 = false;
            parent.FaceTarget(parent.closestTargetInfo.position);
            parent.anim.PlayDirectional("Slash1" + parent.facingDirection);
            SoundManager.PlayAudioWithDistance("LightSlash", parent.transform.position);
            // Level 2 here, raised to 3 when Slash2 starts.
            parent.attack.SetAttackInfo("Player", "WindSlashBasic", 2);
            parent.movement.EndMovement();
        }

        public override void Update() {
            float time = parent.anim.GetAnimTime();
            // At 0.6 animation time of Slash1 the second swing begins.
            if (!slash1 && time >= 0.6f) {
                slash1 = true;
                parent.anim.PlayDirectional("Slash2" + parent.facingDirection);
                parent.attack.ChangeAttackInfoLevel(3);
                SoundManager.PlayAudioWithDistance("HeavySlash", parent.transform.position);
                // Returns at once so the time read from Slash1 on this frame is not applied to
                // Slash2's checks below.
                return;
            }

            if (slash1) {
                // Between 0.6 and 0.9 of Slash2 the contestant re-aims at the closest target and
                // may cancel into a skill.
                if (time >= 0.6f && time < 0.9f) {
                    parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetGroup, parent.transform.position, parent.escapeRadius, parent.onlyTargetPlayers);
                    if (parent.closestTargetInfo == null) {
                        fsm.ChangeState("GoBack");
                        return;
                    }
                    parent.FaceTarget(parent.closestTargetInfo.position);
                    // Here the order is sword throw, fireball, tornado, and distance is not
                    // checked, unlike the range-based order in Chase.
                    if (parent.swordThrowReady) {
                        fsm.ChangeState("SwordThrow");
                        return;
                    }else if(parent.fireballReady) {
                        fsm.ChangeState("Fireball");
                        return;
                    } else if (parent.tornadoReady) {
                        fsm.ChangeState("Tornado");
                        return;
                    }
                }
                // At 0.9 of Slash2 the combo ends without waiting for the animation to finish.
                if (time >= 0.9f) {
                    parent.HandleExitTransitions(false);
                    return;
                }
            }
        }

        public override void OnExit() {
            parent.movement.EndMovement();
        }
    }

    /// <summary>
    /// Moves along movement.dashVector until DashToTarget reports completion. The vector must
    /// already be set by CalculateDashVector or DashOverPits before entry.
    /// </summary>
    public class DashState : State<Contestant> {
        //Private variables
        private bool dashCompleted;

        public DashState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
        }

        public override void OnEnter() {
            dashCompleted = false;
            parent.dashAvailable = false;
            // A charge is spent on every entry, including pit crossings that bypassed the
            // availability check, so the count can reach zero through those.
            parent.dashCharges--;
            parent.FaceTarget(parent.movement.dashVector + (Vector2)parent.transform.position);
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            SoundManager.PlayAudioWithDistance("Dash", parent.transform.position);

            // The y component is negated before the angle is taken, so the dust burst angle
            // matches the dash direction in the emitter's convention.
            float angle = Globals.Vector3AngleWithPivot(Vector3.up, Vector3.zero, new Vector3(parent.movement.dashVector.x, -parent.movement.dashVector.y, 0f));
            parent.dustEmitter.EmitDirBurst(15, angle);

            Vector3 dir = Entity.GetFacingDirectionVector(parent.facingDirection);
            // The air burst is told whether a wall lies within one unit in the facing direction.
            PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.hurtBoxTransform.position, dir,
                HasLineOfSight(parent.hurtBoxTransform.position, parent.hurtBoxTransform.position + dir, 2, ChaosCollisions.layerAllWall)
                );

            // The fall-prevention collider is off during the dash so it can carry the contestant
            // over pits. OnExit turns it back on.
            parent.TogglePreventFallCollider(false);
        }

        public override void Update() {
            if (dashCompleted) {
                parent.HandleExitTransitions(false);
            }
        }

        /// <summary>
        /// The dash runs in FixedUpdate alongside physics. Update only reads the completion flag,
        /// so the state change waits until the next Update after the dash finishes.
        /// </summary>
        public override void FixedUpdate() {
            if (parent.movement.DashToTarget()) {
                dashCompleted = true;
            }
        }

        public override void OnExit() {
            parent.movement.EndMovement();
            // Starts the pause that HandleCooldowns must see finish before dashAvailable is set
            // again.
            parent.dashPauseStopwatchID = ChaosStopwatch.Begin(parent.dashPause, false);
            parent.TogglePreventFallCollider(true);
        }
    }

    /// <summary>
    /// Spawns one tornado as soon as the cast starts and holds still until the cast animation is
    /// 90% played.
    /// </summary>
    public class TornadoState : State<Contestant> {
        //Private variables
        private GameObject tornadoPrefab;
        private Tornado tornadoScript;

        public TornadoState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            // The prefab is fetched once when the FSM is built, not on each cast.
            tornadoPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Tornado.prefab");
        }

        public override void OnEnter() {
            parent.movement.EndMovement();
            parent.anim.PlayDirectional("Cast" + parent.facingDirection);
            // The tornado is placed at the hurt box position with no parent, so it does not move
            // with the contestant.
            tornadoScript = UnityEngine.Object.Instantiate(tornadoPrefab, parent.hurtBoxTransform.position, Quaternion.identity).GetComponent<Tornado>();

            tornadoScript.attackBox.SetAttackInfo("Player", "SummonTornado", 1);
        }

        public override void Update() {
            if (parent.anim.AnimPlayed(0.9f)) {
                parent.HandleExitTransitions(false);
                return;
            }
        }

        public override void OnExit() {
            parent.tornadoReady = false;
            // The 6-second cooldown counts from leaving the state, so the time spent casting is
            // not part of it.
            parent.tornadoStopwatchID = ChaosStopwatch.Begin(parent.tornadoCooldown, false);
        }
    }

    /// <summary>
    /// Aims once on entry and launches a single projectile at 20% of the cast animation. It relies
    /// on closestTargetInfo having been set by the state that switched here.
    /// </summary>
    public class SwordThrowState : State<Contestant> {
        //Private variables
        private GameObject swordThrowPrefab;
        private SwordThrowProjectile swordThrowScript;
        private bool swordThrown;
        private Vector2 targetVector;

        public SwordThrowState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            swordThrowPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/SwordThrow.prefab");
        }

        public override void OnEnter() {
            parent.movement.EndMovement();
            parent.anim.PlayDirectional("Cast" + parent.facingDirection);
            swordThrown = false;
            // The direction is fixed on entry, so a target that moves during the wind-up is not
            // tracked.
            targetVector = ((Vector2)parent.closestTargetInfo.hurtBoxPosition - (Vector2)parent.hurtBoxTransform.position).normalized;
        }

        public override void Update() {
            // The swordThrown flag makes sure only one projectile spawns, even though
            // AnimPlayed(0.2f) stays true for the rest of the animation.
            if (parent.anim.AnimPlayed(0.2f) && !swordThrown) {
                swordThrown = true;

                swordThrowScript = UnityEngine.Object.Instantiate(swordThrowPrefab, parent.hurtBoxTransform.position, Quaternion.identity).GetComponent<SwordThrowProjectile>();
                swordThrowScript.parentObject = parent.gameObject;
                swordThrowScript.moveVector = targetVector;
                swordThrowScript.destroyOnDisable = true;
                swordThrowScript.attackBox.SetAttackInfo("Player", "SwordThrow", 1);
                SoundManager.PlayAudioWithDistance("WindBoomerang", parent.hurtBoxTransform.position);
            } else if (parent.anim.AnimPlayed(0.9f)) {
                parent.HandleExitTransitions(false);
                return;
            }
        }

        /// <summary>
        /// Starts the 5-second cooldown on exit, including when the state is left through a cancel
        /// from Attack.
        /// </summary>
        public override void OnExit() {
            parent.swordThrowReady = false;
            parent.swordThrowStopwatchID = ChaosStopwatch.Begin(parent.swordThrowCooldown, false);
        }
    }

    /// <summary>
    /// Same flow as the sword throw: aim on entry, spawn one projectile at 20% of the cast, exit at
    /// 90%, start the cooldown on exit.
    /// </summary>
    public class FireballState : State<Contestant> {
        //Private variables
        private GameObject fireballPrefab;
        private Projectile fireballScript;
        private bool fireballCreated;
        private Vector2 targetVector;

        public FireballState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            fireballPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/Fireball.prefab");
        }

        public override void OnEnter() {
            fireballCreated = false;
            parent.movement.EndMovement();
            parent.anim.PlayDirectional("Cast" + parent.facingDirection);
            targetVector = ((Vector2)parent.closestTargetInfo.hurtBoxPosition - (Vector2)parent.hurtBoxTransform.position).normalized;
        }

        public override void Update() {
            if (parent.anim.AnimPlayed(0.2f) && !fireballCreated) {
                // The projectile is rotated to match targetVector as well as moving along it.
                fireballScript = UnityEngine.Object.Instantiate(fireballPrefab,
                        parent.hurtBoxTransform.position,
                        Globals.GetRotationQuaternion(targetVector)).GetComponent<Fireball>();
                // Prefixing with skillCategory gives a fireball cast after the ally switch in
                // Start a name beginning "EnemyOnly".
                fireballScript.gameObject.name =  parent.skillCategory + "Fireball";
                fireballScript.parentObject = parent.gameObject;
                fireballScript.moveVector = targetVector;
                fireballScript.attackBox.SetAttackInfo("Player", "ShootFireball", 1);
                fireballCreated = true;
            } else if (parent.anim.AnimPlayed(0.9f)) {
                parent.HandleExitTransitions(false);
                return;
            }
        }

        public override void OnExit() {
            parent.fireballReady = false;
            parent.fireballStopwatchID = ChaosStopwatch.Begin(parent.fireballCooldown, false);
        }
    }


    /// <summary>
    /// Adds a dodge after being hit: if possible, the contestant dashes away from its closest
    /// target instead of taking the base exit.
    /// </summary>
    public class ContestantHurtState : EnemyHurtState {
        public Contestant parent;
        public ContestantHurtState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            parent = parentEntity;
        }

        public override void ExitTransition() {
            // If the next queued state is Hurt again, the contestant stays in it and neither
            // dashes nor takes the base transition.
            if(fsm.nextStateName == this.name) return;

            // The dash needs dashAvailable, a known target and a landing that passes the pit
            // check. If any of these fails, the base exit runs.
            if(parent.dashAvailable && parent.closestTargetInfo != null && parent.CalculateDashVector(false)) {
                fsm.ChangeState("Dash");                
            } else {
                base.ExitTransition();
            }
        }
    }

    public class ContestantFallState : FallState {
        public Contestant parent;
        public ContestantFallState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            parent = parentEntity;
        }

        public override void OnEnter() {
            base.OnEnter();
        }

        public override void Update() { 
            base.Update();
            // After a fall the contestant is placed back at myOrigin and resumes chasing.
            if (finishedFalling) {
                parent.transform.position = parent.myOrigin;
                parent.fsm.ChangeState("Chase");
                return;
            }
        }
    }

    /// <summary>
    /// Hides the health bar, plays the death animation and removes the contestant 10 seconds after
    /// death.
    /// </summary>
    public class ContestantDeadState : EnemyDeadState {

        public Contestant parent;
        private float destroyTime = 10; //corpse remains 10 seconds
        private int destroyStopwatchID;

        public ContestantDeadState(string stateName, FSM parentFSM, Contestant parentEntity) : base(stateName, parentFSM, parentEntity) {
            parent = parentEntity;
        }

        public override void OnEnter() {
            parent.healthBar.gameObject.SetActive(false);
            if (parent.targetEnemyGroup) {
                // An allied contestant is removed from the allies list right away, so it stops
                // counting as an ally while the corpse remains.
                GameController.allies.Remove(parent.gameObject);
            }
            // The 10 seconds count from entering this state, so the death animation's length is
            // part of that time, not added to it.
            destroyStopwatchID = ChaosStopwatch.Begin(destroyTime, false);
            base.OnEnter();
        }

        public override void Update() {
            // Nothing happens until the death animation has fully played, even if the timer has
            // already run out.
            if (!parent.anim.AnimPlayed(1f)) {
                return;
            }
            if (ChaosStopwatch.Check(destroyStopwatchID)) {
                base.Update();
                // Tears down the health bar, dust emitter and contestant only after base.Update
                // has run for this frame.
                parent.DestroyContestant();
            }        
        }
    }
}
