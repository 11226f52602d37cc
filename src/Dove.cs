/*
 * Runs an ambient bird that has no attack: it idles and turns, hops in short chains, and flies off
 * once a target comes within 4.5 units. The Idle state chooses between fleeing, hopping and
 * turning, using two stopwatch IDs stored on the Dove. Roam works through hopCounter one hop clip
 * at a time and restarts the hop cooldown when the chain is done. Fly moves the bird away from the
 * target on an overlay sorting layer and destroys it after six seconds or at 18 units away. Start
 * takes it out of GameController.enemies, and it takes 1 damage when a player's floor contact or
 * an enemy enters its trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Chaos;

using Chaos.AnimatorExtensions;

public class Dove : Enemy {

    public class DoveIdleState : State<Dove> {
        public DoveIdleState(string stateName, FSM parentFSM, Dove parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter() {
            parent.anim.Play("Idle");
        }

        public override void Update() {
            // Fleeing comes first: any target in the group within 4.5 units switches the state to
            // Fly, and the found target is kept so Fly can pick its direction.
            parent.closestTargetInfo = GetClosestTarget(targetList: parent.targetGroup, range: 4.50F, originatorPosition: parent.transform.position);
            if (parent.closestTargetInfo != null) {
                parent.fsm.ChangeState("Fly");
                return;
            }

            // Once the hop cooldown has passed, each frame has a 25% chance to start a chain of 1
            // to 3 hops (Range with ints excludes the 4).
            if (!parent.disableRoam && ChaosStopwatch.Check(parent.hopStopwatchID) && UnityEngine.Random.value <= 0.25F) {
                parent.hopCounter = UnityEngine.Random.Range(1, 4);

                // The move vector is chosen only here, and every hop in the chain reuses it, so a
                // chain of 3 hops all go the same way.
                parent.movement.moveVector = parent.GetRandomMoveVector();
                parent.FaceTarget(parent.transform.position + (Vector3)parent.movement.moveVector, 2, false);

                parent.fsm.ChangeState("Roam");
                return;
            }

            // Each time the turn cooldown passes, the timer restarts and there is a 20% chance to
            // flip. Only Right becomes Left; any other facing becomes Right.
            if (!parent.disableRandomTurn && ChaosStopwatch.Check(parent.turnStopwatchID)) {
                parent.turnStopwatchID = ChaosStopwatch.Begin(parent.turnCooldown);
                if (UnityEngine.Random.value <= 0.2F) {
                    if (parent.facingDirection == FacingDirection.Right) {
                        parent.facingDirection = FacingDirection.Left;
                    } else {
                        parent.facingDirection = FacingDirection.Right;
                    }
                }
            }
        }
    }

    public class DoveRoamState : State<Dove> {
        /// <summary>
        /// Skips the first Update after entry, so AnimPlayed is not checked in the same frame the
        /// Hop clip restarted from 0.
        /// </summary>
        private bool firstFrame;

        public DoveRoamState(string stateName, FSM parentFSM, Dove parentEntity) : base(stateName, parentFSM, parentEntity) { }

        public override void OnEnter() {
            parent.anim.Play("Hop", -1, 0F);
            firstFrame = true;
        }

        public override void Update() {
            if (firstFrame) {
                firstFrame = false;
                return;
            }

            // Each finished hop clip counts hopCounter down. Starting at 3, Roam re-enters twice,
            // then the cooldown starts and Idle resumes.
            if (parent.anim.AnimPlayed()) {
                parent.hopCounter--;
                if (parent.hopCounter <= 0) {
                    parent.hopStopwatchID = ChaosStopwatch.Begin(parent.hopCooldown);
                    parent.fsm.ChangeState("Idle");
                } else {
                    // Changes to Roam while already in Roam, with true, to start the next hop from
                    // the beginning.
                    parent.fsm.ChangeState("Roam", true);
                }
            } else {
                parent.movement.MoveToMoveVector();
            }
        }

        /// <summary>
        /// Stops movement whenever the hop chain ends or is interrupted.
        /// </summary>
        public override void OnExit() {
            parent.movement.EndMovement();
        }
    }

    public class DoveFlyState : State<Dove> {
        public DoveFlyState(string stateName, FSM parentFSM, Dove parentEntity) : base(stateName, parentFSM, parentEntity) {
            // Rolls a multiplicative speed factor of 0.6 to 1.4 once per state object, so one
            // state keeps the same fly speed. Fly and Fall are separate objects and roll
            // separately.
            flyMoveSpeedMod = new NumVarStatMod("FlyMoveSpeed", UnityEngine.Random.Range(0.60F, 1.40F), 10, VarStatModType.Multiplicative, false);
        }

        NumVarStatMod flyMoveSpeedMod;

        ChaosQuickStopwatch flyTimer;
        float maxFlyTime = 6F;

        public override void OnEnter() {
            parent.anim.Play("Fly");
            // Turns off the sprite sorter and forces the sprite onto the overlay layer. Nothing in
            // this class restores these settings, and Update destroys the dove at the end of its
            // flight.
            parent.spriteSorter.enabled = false;
            parent.spriteRenderer.sortingLayerName = "OverlayDoodad";
            parent.spriteRenderer.sortingOrder = 10;

            float yMult = 1F;
            float xMult = 1F;
            // Flies away from the target: a dove below the target gets yMult -1 and heads down,
            // and one to its left heads left. With no target, both signs are random.
            if (parent.closestTargetInfo != null) {
                if (parent.transform.position.y < parent.closestTargetInfo.transform.position.y) {
                    yMult = -1F;
                }
                if (parent.transform.position.x < parent.closestTargetInfo.transform.position.x) {
                    xMult = -1F;
                }
            } else {
                yMult = UnityEngine.Random.value > 0.5F ? -1F : 1F;
                xMult = UnityEngine.Random.value > 0.5F ? -1F : 1F;
            }

            // The vector is not normalized. Its x is 0.75 to 1 and its y 0.25 to 0.66 in size,
            // e.g. (-0.9, 0.4), so flight is mostly sideways.
            parent.movement.moveVector = new Vector3(UnityEngine.Random.Range(0.75F, 1F) * xMult, UnityEngine.Random.Range(0.25F, 0.66F) * yMult);
            parent.movement.moveSpeedStat.AddMod(flyMoveSpeedMod);

            parent.FaceTarget(parent.transform.position + (Vector3)parent.movement.moveVector, 2, false);

            flyTimer = new ChaosQuickStopwatch(maxFlyTime);
            flyTimer.IsRunning = true;
        }

        public override void Update() {
            // 18 is the escape distance. With no target, the default already meets it, so the dove
            // is destroyed on its first Update.
            var dist = 18F;
            if (parent.closestTargetInfo != null) {
                // Uses the stored position when the target's transform is gone.
                if (parent.closestTargetInfo.transform != null) {
                    dist = Vector3.Distance(parent.closestTargetInfo.transform.position, parent.transform.position);
                } else {
                    dist = Vector3.Distance(parent.closestTargetInfo.position, parent.transform.position);
                }
            }
            // Flight ends by destroying the dove once the fly timer is no longer running or it is
            // at least 18 units from the target.
            if (!flyTimer.IsRunning || dist >= 18F) {
                Destroy(parent.gameObject);
            } else {
                parent.movement.MoveToMoveVector();
            }
        }

        public override void OnExit() {
            base.OnExit();

            // Removes the speed mod by ID, so the next entry adds it again instead of stacking it.
            parent.movement.moveSpeedStat.RemoveMod(flyMoveSpeedMod.ID);
        }
    }

    public bool disableRoam;
    public bool disableRandomTurn;
    /// <summary>
    /// Hops left in the current chain; Idle sets it and Roam counts it down.
    /// </summary>
    [HideInInspector] public int hopCounter;
    [HideInInspector] public SortSpriteLayer spriteSorter;

    public static GameObject Prefab {
        // Loads the prefab from the bundle on first access and caches it in prefab.
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/Dove.prefab")); }
    }

    private static GameObject prefab;

    float turnCooldown = 1F;
    float hopCooldown = 3F;

    /// <summary>
    /// Both IDs are -1 until their stopwatch is first begun, yet Idle passes them to Check before
    /// that happens.
    /// </summary>
    int turnStopwatchID = -1;
    int hopStopwatchID = -1;

    public override void Awake() {
        // Set before base.Awake, so the flag is already in place while the base setup runs.
        disablePreventFallCollider = true;

        base.Awake();

        // The turn logic only flips between Right and Left, starting here from Right.
        facingDirection = FacingDirection.Right;
    }

    public override void InitComponents() {
        base.InitComponents();
        spriteSorter = GetComponent<SortSpriteLayer>();
    }

    public override void InitAudio() {
        //skip init
    }

    public override void InitFSM() {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";
        fsm.AddState(new DoveRoamState("Roam", fsm, this));
        fsm.AddState(new DoveIdleState("Idle", fsm, this));
        fsm.AddState(new DoveFlyState("Fly", fsm, this));
        // Fall is mapped to a fly state, so entering Fall makes the dove fly off just as Fly does.
        fsm.AddState(new DoveFlyState("Fall", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Start() {
        base.Start();

        // Removed from GameController.enemies after base.Start, so code that walks that list skips
        // doves.
        GameController.enemies.Remove(gameObject);
    }

    public void OnTriggerEnter2D(Collider2D col) {
        // Treated as being stepped on: the player's FloorContact object or any collider tagged
        // Enemy deals 1 damage under skill ID Step.
        if ((col.gameObject.name.Contains("FloorContact") && col.gameObject.tag == "Player") || col.gameObject.tag == "Enemy") {
            var attack = new AttackInfo();
            attack.skillID = "Step";
            attack.damage = 1;
            health.TakeDamage(attack, null, false);
        }
    }

    public Vector2 GetRandomMoveVector() {
        // Picks a free nearby spot other than the current one and turns it into a unit direction.
        // It then jitters each axis by up to 0.2, so the result is only roughly length 1; for
        // example, (0.6, 0.8) could become (0.75, 0.65).
        var tempVec = (Vector3)GetAvailableNearbyLocation((Vector2)transform.position, excludeOrigin: true, randomize: true);
        var newMoveVector = (tempVec - transform.position).normalized;
        newMoveVector = new Vector2(newMoveVector.x + UnityEngine.Random.Range(-0.2F, 0.2F), newMoveVector.y + UnityEngine.Random.Range(-0.2F, 0.2F));

        // Also faces the new direction; Idle then calls FaceTarget again with extra arguments.
        FaceTarget(transform.position + newMoveVector);
        return newMoveVector;
    }
}
