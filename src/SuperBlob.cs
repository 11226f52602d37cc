/*
 * A large blob enemy that attacks with a chain of up to three leaping slams and, on death, bursts
 * into fifteen smaller blobs, announcing victory once all of them are gone. InitFSM builds a
 * four-state machine that starts in Idle. Awake creates a multiplicative animation-speed modifier,
 * Start applies it, and the attack and dead states toggle it. Start also creates a container
 * object beside the boss. The dead state parents every spawned blob into it and polls its child
 * count. The attack state chains slams by re-entering itself, keeping its combo counter across
 * entries.
 */
using UnityEngine;
using System;
using Chaos.AnimatorExtensions;
using Rewired;

public class SuperBlob : Blob {
    /// <summary>
    /// Created in Start under the boss's own parent, so it is a sibling and not a child of the
    /// boss. The dead state treats an empty container as every spawned blob being gone, then
    /// destroys it.
    /// </summary>
    private Transform childBlobContainer;
    private HealthBar healthBar;
    /// <summary>
    /// Shared with both nested states: Modify(…, true) runs in Start and on each landing, and
    /// Modify(…, false) runs when a leap begins and on death.
    /// </summary>
    private NumVarStatMod animSpeedMod;

    /// <summary>
    /// One slam per entry. After landing it either re-enters itself through ChangeState(name, true)
    /// to chain the next slam, or winds down to idle and hands off through HandleExitTransitions.
    /// </summary>
    public class SuperBlobAttackState : BlobAttackState {
        private bool landed = false;
        private int originalFloorContactLayer;
        private float attackEnableDelay = 0.125f;
        private int attackEnableStopwatchID;
        /// <summary>
        /// Lives on the state object, so it survives the re-entries used for chaining. It is reset
        /// to 0 only when the state finally hands off.
        /// </summary>
        private int attackComboCount = 0;
        private int maxAttackComboCount = 3;
        public SuperBlob parent;
        public SuperBlobAttackState(string newName, FSM newFSM, SuperBlob newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            randomAttackDelay = false;
            AttackDelay = 2.5f;
            collisionWaitTime = 2f;
            // Subscribed once per state object. A hit raises the combo to its maximum, so the
            // chain ends at the next landing instead of leaping again.
            parent.attack.entityCollisionEventHandlers += OnTargetHit;
        }

        public override void OnEnter() {
            base.OnEnter();
            landed = false;
            jumpInitiated = false;
            // Saved on every entry and restored at wind-down and in OnExit, undoing the layer swap
            // made during the leap.
            originalFloorContactLayer = parent.floorContact.layer;
            if (attackComboCount > 0) {
                // Follow-up slams in a chain start the clip 30% in rather than from its beginning.
                parent.anim.Play("Attack", -1, 0.3f);
            }
        }

        public override void Update() {
            // The animator time is read only from the second Update after entry on.
            if (firstFrame) {
                firstFrame = false;
                return;
            }
            // audio
            PlayAttackAudio();

            if (!landed) {
                curAnimTime = parent.anim.GetAnimTime();
                // The leap is defined purely by the animation's normalized time lying strictly
                // between the inherited begin and end marks.
                isJumping = curAnimTime > beginJumpAnimTime && curAnimTime < endJumpAnimTime;

                if (isJumping) {
                    // Called every frame inside the window, so the body moves only while the clip
                    // is in its airborne section.
                    parent.movement.DashToTarget(null, false, false, true);
                    if (!jumpInitiated) {
                        jumpInitiated = true;
                        parent.animSpeedHandler.Modify(parent.animSpeedMod, false);
                        // Swapped once per leap. The original layer comes back at wind-down or on
                        // exit.
                        parent.floorContact.layer = LayerMask.NameToLayer("IgnoreEnemyAllyFloorContact");
                    }
                } else if (jumpInitiated) {
                    landed = true;
                    parent.animSpeedHandler.Modify(parent.animSpeedMod, true);
                    parent.movement.EndMovement();
                    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(200, 1f, -1f, -1f, parent.transform.position);
                    CameraController.ShakeCamera(1f);
                    SoundManager.PlayAudioWithDistance("Rumble", parent.transform.position, null, 24f, -1f, 1f);
                    parent.attack.gameObject.SetActive(true);
                    // The hitbox must stay active for at least this 0.125 s before the final
                    // wind-down may disable it.
                    attackEnableStopwatchID = ChaosStopwatch.Begin(attackEnableDelay);
                }
            } else {
                // Runs on every frame after landing. With a maximum of 3, the first two landings
                // give counts 1 and 2 and re-enter; the third reaches 3 and winds down. After a
                // hit, the count goes from 3 to 4, which also winds down.
                attackComboCount++;
                if (attackComboCount < maxAttackComboCount) {
                    parent.UpdateTargetInfo();
                    fsm.ChangeState(name, true);
                } else {
                    if (!idleAnimPlayed) {
                        if (!ChaosStopwatch.Check(attackEnableStopwatchID)) {
                            return;
                        }
                        idleAnimPlayed = true;
                        parent.anim.Play("IdleDown");
                        parent.attack.gameObject.SetActive(false);
                        parent.floorContact.layer = originalFloorContactLayer;
                        attackDelayStopwatchID = ChaosStopwatch.Begin(AttackDelay);
                    } else if (ChaosStopwatch.Check(attackDelayStopwatchID) && ChaosStopwatch.Check(collisionStopwatchID)) {
                        attackComboCount = 0;
                        parent.HandleExitTransitions(false);
                    }
                }
            }
        }

        private void OnTargetHit(Entity hitEntity) {
            attackComboCount = maxAttackComboCount;
        }

        public override void OnExit() {
            base.OnExit();
            // Covers leaving mid-leap, where the wind-down restore never ran.
            parent.floorContact.layer = originalFloorContactLayer;
        }
    }

    public class SuperBlobDeadState : BlobDeadState {
        private float deathDelay = 1f;
        private bool blobsDead = false;
        private Vector2 lastBlobLocation;
        private int deathStopwatchID;
        private bool childBlobsSpawned;
        public SuperBlob parent;
        public SuperBlobDeadState(string newName, FSM newFSM, SuperBlob newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            // Fifteen blobs replace the usual split. The boss itself neither divides nor drops
            // loot.
            blobSpawnCount = 15;
            divideMini = false;
        }

        public override void OnEnter() {
            deathStopwatchID = ChaosStopwatch.Begin(deathDelay);
            lastBlobLocation = parent.transform.position;
            parent.floorContact.SetActive(false);
            parent.animSpeedHandler.Modify(parent.animSpeedMod, false);
            parent.dropLoot = false;
            parent.childrenDropLoot = false;
            parent.divide = false;
            base.OnEnter();
            Vector2 targetVec;
            Blob newBlob;
            for (int i = 0; i < blobSpawnCount; i++) {
                // Spot i of 15 from the circle helper, pushed out by a random factor between 2 and
                // 5, so the ring is ragged.
                targetVec = UnityEngine.Random.Range(2f, 5f) * Globals.GetCirclePositionVector(blobSpawnCount, i);
                newBlob = SpawnBlob(parent.transform.position, true, targetVec, 10f);
                // Parented into the shared container, which Update counts. The children keep
                // division enabled while the boss's own is off.
                newBlob.transform.SetParent(parent.childBlobContainer);
                newBlob.divide = true;
                newBlob.parentSummoner = parent.gameObject;
                newBlob.summoned = true;
            }

        }

        public override void Update() {
            if (blobsDead == false) {
                // For the first second after death, nothing is checked.
                if (!ChaosStopwatch.Check(deathStopwatchID)) {
                    return;
                }
                // Checked every frame after the delay. When empty, the container is destroyed and
                // victory announced in this one pass. From then on blobsDead stays true, and
                // base.Update runs from the next frame.
                blobsDead = parent.childBlobContainer.childCount == 0;
                if (!blobsDead) {
                    lastBlobLocation = parent.childBlobContainer.GetChild(0).position;
                } else {
                    if (parent.childBlobContainer != null) {
                        Destroy(parent.childBlobContainer.gameObject);
                        GameController.stageTitleUI.AnnounceVictory();
                        SoundManager.PlayAudio("StageVictory");
                    }
                }
                return;
            }
            base.Update();
        }
    }

    public SuperBlob() {
    }

    public override void Awake() {
        base.Awake();
        // A −0.25 multiplicative modifier, kept off until Start applies it.
        animSpeedMod = new NumVarStatMod("SuperBlob", -0.25f, 10, VarStatModType.Multiplicative);
    }

    public override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new SuperBlobAttackState("Attack", fsm, this));
        fsm.AddState(new SuperBlobDeadState("Dead", fsm, this));
        fsm.AddState(new Blob.BlobIdleState("Idle", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitAudio() {
        base.InitAudio();
        // A narrow, low pitch range compared with the base setting.
        minPitch = 0.5f;
        maxPitch = 0.6f;
    }

    public override void Start() {
        base.Start();

        animSpeedHandler.Modify(animSpeedMod, true);
        childBlobContainer = new GameObject("SuperBlobChildren").transform;
        childBlobContainer.transform.SetParent(transform.parent);
        chestLootTableID = "TreasureChestMiniBoss";
        attackSkillID = "SuperBlobAttack";
        if (Application.loadedLevelName == "Tutorial") {
            // In the Tutorial level only, health is overridden to 125.
            health.healthStat.AddMod(new NumVarStatMod("Tutorial", 125f, 10, VarStatModType.Override, true));
        }

        healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab);
        healthBar.parentTrans = transform;
        healthBar.parentHealth = health;
        healthBar.SetBarDimensions(0.4f, 0.46f, 0.2f, 0.02f);
        if (spriteRenderer.material.HasProperty("_PaletteCount")) {
            int count = (int)spriteRenderer.material.GetFloat("_PaletteCount");
            // The mini-boss palette is used only if the material has more palettes than the
            // element palettes plus one. For example, with 4 elements, a count of 6 or more
            // switches it.
            if (count > (EnemyElementCount + 1)) {
                spriteRenderer.material.SetFloat("_PaletteIndex", MiniBoss.miniBossPaletteIndex);
                paletteIndex = MiniBoss.miniBossPaletteIndex;
            }
        }
    }
}
