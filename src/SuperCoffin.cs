/*
 * A coffin mini-boss that throws coffin blocks: a single aimed throw, a leaping slam that ends in
 * an explosion and a ring of blocks, and three bouncing blocks side by side. It also summons up to
 * two smaller coffins. InitFSM registers the skill states with a Ready state that each attack
 * returns to, and adds the laser summon only in the final room. Every block passes through
 * CreateCoffinBlock, which gives it the boss's attack info and palette and overwrites currentCB.
 * The jump state's exit and the dead state destroy whatever currentCB holds at that moment. Higher
 * currentDiffValue shortens throw and jump times through Lerp, which clamps it to 0–1.
 */
using UnityEngine;
using Rewired;
using System;

public class SuperCoffin : MiniBoss {
    public SpriteRenderer coffinRenderer;
    /// <summary>
    /// Holds only the most recently created block, whichever state created it.
    /// </summary>
    private ThrownCoffinBlock currentCB;
    /// <summary>
    /// Applied to the floor-crack emitter only; the crater uses the unshifted stomp position.
    /// </summary>
    private static Vector2 stompEffectOffset = new Vector2(-0.0625f, -0.625f);

    public SuperCoffin() {
    }

    public override void Awake() {
        bossDisplayName = TextManager.GetUIText("enemyName-minibossCoffin");
        base.Awake();
    }

    public override void Start() {
        base.Start();
        // The separate coffin renderer needs its own palette index, set to the mini-boss one.
        coffinRenderer.material.SetFloat("_PaletteIndex", MiniBoss.miniBossPaletteIndex);
    }

    public override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "SuperCoffinAttack";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new SuperCoffinAttackState("Attack", fsm, this));
        // Per the skill-state constructors, the numbers are requirement, priority, min, max and
        // cooldown. Here that is 0 and 5, with 0–30 and a 3.75 s cooldown. The bounce state gets
        // 1, 7, 0–30 and 6 s.
        fsm.AddState(new SuperCoffinJumpAttackState("SuperCoffinJumpAttack", fsm, this, 0, 5, 0f, 30f, 3.75f));
        fsm.AddState(new SuperCoffinBlockBounceState("SuperCoffinBlockBounce", fsm, this, 1, 7, 0f, 30f, 6f));
        // Summons two per wave up to two alive, each with 125 less health, tracked in the boss's
        // summonedEnemies list.
        fsm.AddState(new MiniBossSummonState("Summon", fsm, this, 2, 9, 0f, 50f, 20f, true) {
            castingAnimName = "Idle",
            enemyPrefabKey = "Coffin",
            maxMinionCount = 2,
            spawnCountPerWave = 2,
            healthAdded = -125,
            parentSummonsList = summonedEnemies
        });
        if (isFinalRoom) {
            fsm.AddState(new MiniBossLaserSummonState(fsm, this, "Idle"));
        }
        fsm.AddState(new MiniBossReadyState("Ready", fsm, this) { animName = "Ready" });
        fsm.AddState(new MiniBossHurtState("Hurt", fsm, this));
        fsm.AddState(new SuperCoffinDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void StartAura() {
        auraEmitter.Play(2f, transform.position, spriteRenderer.transform);
        auraEmitter.followOffset = Vector3.up;
    }

    /// <summary>
    /// Hurtbox, floor contact and fall-prevention collider always switch together. The jump turns
    /// them off in flight and back on at landing or exit; death turns them off.
    /// </summary>
    public void ToggleObjects(bool status) {
        hurtBoxTransform.gameObject.SetActive(status);
        floorContact.SetActive(status);
        TogglePreventFallCollider(status);
    }

    /// <summary>
    /// With initThrow false, only the target is stored. The caller can then change heights or
    /// flight settings before launching the block itself through InitThrow or ThrowToTargetVector.
    /// </summary>
    protected ThrownCoffinBlock CreateCoffinBlock(Vector2 givenStart, Vector2 givenEnd, bool initThrow = true, float givenTime = 0.5f, int givenLevel = 1) {
        currentCB = Globals.ChaosInst<ThrownCoffinBlock>(ThrownCoffinBlock.Prefab, null, givenStart);
        currentCB.attack.SetAttackInfo(skillCategory, attackSkillID, givenLevel);
        currentCB.baseFlightTime = givenTime;
        currentCB.paletteIndexOverride = MiniBoss.miniBossPaletteIndex;
        if (initThrow) {
            currentCB.ThrowToTargetVector(givenEnd);
        } else {
            currentCB.targetPosition = givenEnd;
        }
        return currentCB;
    }

    public void StompEffect() {
        // The point lies 0.25 below and 0.75 toward the facing side. Facing right at (0,0), it is
        // (0.75,−0.25), and the crack lands at (0.6875,−0.875).
        Vector2 stompPosition = transform.position + Vector3.down * 0.25f + (isFacingRight ? Vector3.right : Vector3.left) * 0.75f;
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, stompPosition + stompEffectOffset, ParticleEffectOverrides.StartLifeTime0p33);
        PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, stompPosition);
        SoundManager.PlayWithDistAndSPR("RockForm", stompPosition);
        SoundManager.PlayWithDistAndSPR("StandardJump", stompPosition);
    }

    public void CatchBlock() {
        // This only plays a windup sound at 0.8 pitch.
        SoundManager.PlayAudioWithDistance("LancerAttackWindup", transform.position, null, 24f, -1f, 0.8f);
    }

    /// <summary>
    /// A single block thrown at the nearest target, after which the boss returns to Ready.
    /// </summary>
    public class SuperCoffinAttackState : SkillState {
        private int delayStopwatchID;
        private bool atkCompleted;
        private float throwTime;
        private float delayTime = 0.25f;
        public SuperCoffin parent;
        public SuperCoffinAttackState(string newName, FSM newFSM, SuperCoffin newEnt)
                        : base(newName, newFSM, newEnt, 0, 0, 0f, 50f, 0f) {
            parent = newEnt;
            usePowerUpEffect = false;
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("ThrowRight");
            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 1.5f;
            // The block's flight time goes from 0.5 s at difficulty 0 to 0.4 s at 1; 0.5 gives
            // 0.45 s.
            throwTime = Mathf.Lerp(0.5f, 0.4f, currentDiffValue);
            atkCompleted = false;
        }

        public override void WindupUpdate() {
            base.WindupUpdate();
            // Has to be continuous and called AFTER the base classes (overwrite)
            parent.anim.Play("ThrowRight");
        }

        public override void ExecuteSkill() {
            // Only the first call throws and starts the 0.25 s delay. Later calls just wait for
            // that delay before finishing through the base. With no target, nothing is thrown, but
            // the animation skip and the finish still happen.
            if (!atkCompleted) {
                atkCompleted = true;
                delayStopwatchID = ChaosStopwatch.Begin(delayTime);
                if (parent.UpdateTargetInfo() != null) {
                    parent.CreateCoffinBlock(parent.transform.position, parent.closestTargetInfo.position, true, throwTime, 1);
                    SoundManager.PlayWithDistAndSPR("StandardHeavySwing", parent.transform.position);
                    parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                }
                // The clip jumps to its halfway point, whether or not a block was thrown.
                parent.anim.Play("ThrowRight", -1, 0.5f);
            }
            if (ChaosStopwatch.Check(delayStopwatchID)) {
                parent.AllowHurtState();
                base.ExecuteSkill();
            }
        }

        public override void ExitTransition() {
            fsm.ChangeState("Ready");
        }
    }

    /// <summary>
    /// The boss is itself launched as a projectile through its own ThrownItem component. After it
    /// starts falling, a block is dropped from overhead and the boss is relaunched down to the
    /// spot. On landing, an explosion and a ring of six blocks follow, and the state ends after
    /// exitTime.
    /// </summary>
    public class SuperCoffinJumpAttackState : SkillState {
        private ThrownItem jumpScript;
        private BoolVarStatMod airborneStatMod;
        private Vector2 jumpPosition;
        private float jumpHeight;
        private float jumpTime;
        private bool jumpStarted;
        private bool jumpCompleted;
        private int dropStopwatchID;
        private bool dropStarted;
        private bool dropCompleted;
        private int fallStopwatchID;
        private bool fallStarted;
        private bool fallCompleted;
        /// <summary>
        /// Checked only after OnLanding has started it.
        /// </summary>
        private int landStopwatchID = -1;
        private int blockCount = 6;
        private float blockRange = 3f;
        public SuperCoffin parent;

        public SuperCoffinJumpAttackState(string newName, FSM newFSM, SuperCoffin newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
                        : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) {
            parent = newEnt;
            usePowerUpEffect = false;
            // Applied at takeoff and removed at landing and again on exit.
            airborneStatMod = new BoolVarStatMod(skillID, true, 3);
            jumpScript = parent.GetComponent<ThrownItem>();
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("Jump");
            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 1.25f;
            // Difficulty 0 gives a 4.5 high, 0.35 s jump; difficulty 1 gives 3.5 high and 0.25 s.
            jumpHeight = Mathf.Lerp(4.5f, 3.5f, currentDiffValue);
            jumpTime = Mathf.Lerp(0.35f, 0.25f, currentDiffValue);

            // Script updates to the total jump attack
            jumpScript.throwHeight = jumpHeight;
            jumpScript.baseFlightTime = jumpTime;
            jumpScript.isFallingThreshold = 1f;
            // Added on every entry and removed in OnExit, so handlers do not pile up across uses.
            jumpScript.onLandingEventHandlers += OnLanding;
            // The ascent uses heights (0, jumpHeight); the descent later reverses them to
            // (jumpHeight, 0).
            jumpScript.ForceNewHeights(0f, jumpHeight);
            jumpStarted = false;
            jumpCompleted = false;
            dropStarted = false;
            dropCompleted = false;
            fallStarted = false;
            fallCompleted = false;
        }

        public override void WindupUpdate() {
            base.WindupUpdate();
            parent.anim.Play("Jump");
        }

        public override void ExecuteSkill() {
            // Phase one, jump immediately. Do the beginning effects and launch the enemy into the air.
            if (!jumpStarted) {
                jumpStarted = true;
                CameraController.ShakeCamera(0.4f);
                parent.anim.Play("Jump", -1, 0.4f);
                // Drawn on the UI layer while airborne. The landing sets it back to Actor.
                parent.spriteRenderer.sortingLayerName = "UI";
                jumpPosition = parent.transform.position;

                // If there is a target, take the target position and offset it by a radius amount.
                if (parent.UpdateTargetInfo() != null) {
                    targetVector = (Vector2)parent.closestTargetInfo.position - (Vector2)parent.transform.position;
                    // Beyond about 1.22 units (squared 1.5), the boss lands one unit short of the
                    // target along the line. A target at (5,0) away gives a (4,0) offset. Closer
                    // targets leave it jumping in place.
                    if (targetVector.sqrMagnitude > 1.5f) {
                        jumpPosition += targetVector - targetVector.normalized;
                    }
                }

                // We calculate the position ahead of time, and THEN launch the high-up script.
                jumpScript.ThrowToTargetVector(jumpPosition);

                // VFX
                SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position);
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, -1f, -1f, parent.transform.position);

                // Stun the boss.
                parent.ToggleObjects(false);
                parent.airborneStat.Modify(airborneStatMod);
            }

            // Phase two, wait to descend into the ground. This is caught after the jump momentarily.
            if (jumpScript.isFalling) {

                // This is phase 3, wait to descend into the ground, then launch a block instantly from a random location overhead
                if (!dropCompleted) {
                    if (!dropStarted) {
                        dropStarted = true;
                        // Waits a quarter of the jump time after falling starts, e.g. 0.0875 s at
                        // difficulty 0.
                        dropStopwatchID = ChaosStopwatch.Begin(jumpTime * 0.25f);
                    }
                    if (ChaosStopwatch.Check(dropStopwatchID)) {
                        parent.anim.Play("JumpThrow");
                        dropCompleted = true;

                        // Get the ground position!
                        jumpPosition = parent.transform.position;

                        // This block launches from the sky, and falls into the ground very quickly.
                        parent.currentCB = parent.CreateCoffinBlock(jumpPosition, jumpPosition, false, jumpTime * 0.2f, 2);
                        // Dropped from one unit above the jump height down to 0.75 onto the boss's
                        // current spot. Its flight lasts a fifth of the jump time, e.g. 0.07 s.
                        parent.currentCB.ForceNewHeights(jumpHeight + 1f, 0.75f);
                        parent.currentCB.throwHeight = jumpHeight + 1f;
                        parent.currentCB.isFallingThreshold = 0f;
                        parent.currentCB.InitThrow();

                    }

                } else if (!fallCompleted) {
                    if (!fallStarted) {
                        fallStarted = true;
                        // An eighth of the jump time, e.g. about 0.044 s, before the descent
                        // begins.
                        fallStopwatchID = ChaosStopwatch.Begin(jumpTime * 0.125f);
                    }
                    if (ChaosStopwatch.Check(fallStopwatchID)) {
                        fallCompleted = true;
                        // Now, set jump script back to the state it was in initially
                        jumpScript.throwHeight = jumpHeight;
                        jumpScript.baseFlightTime = jumpTime;
                        jumpScript.isFallingThreshold = 0.5f;
                        jumpScript.ForceNewHeights(jumpHeight, 0f);
                        jumpScript.ThrowToTargetVector(jumpPosition);
                    }

                }

                // CONSTANTLY play the falling animation. Must be after the others or they're overwritten!
                if (!jumpCompleted) {
                    parent.anim.Play("Fall");
                }
            }

            // Phase 4, wait for the jump to land and stuff explodes everywhere!
            if (jumpCompleted && ChaosStopwatch.Check(landStopwatchID)) {
                base.ExecuteSkill();
                parent.AllowHurtState();
            }
        }

        public override void OnExit() {
            // A landing is forced when leaving mid-flight. OnLanding still ignores it before the
            // overhead drop.
            if (jumpStarted && !jumpCompleted) {
                OnLanding();
            }
            base.OnExit();
            parent.ToggleObjects(true);
            parent.airborneStat.Modify(airborneStatMod, false);
            jumpScript.onLandingEventHandlers -= OnLanding;
            if (parent.currentCB != null) {
                Destroy(parent.currentCB.gameObject);
            }
        }

        public override void ExitTransition() {
            // Rotate into idle
            fsm.ChangeState("Ready");
        }

        // First delayed event, set the state and call the event
        public void OnLanding() {
            // Landing events before the overhead block has been dropped are ignored.
            if (!dropCompleted) {
                return;
            }
            jumpCompleted = true;
            // Restore the coffin stats because landing is better than being in the air
            parent.ToggleObjects(true);
            parent.airborneStat.Modify(airborneStatMod, false);

            // Wait a while after the block has landed (in the collider and STOPPED FALLING), then block bounce!
            landStopwatchID = ChaosStopwatch.Begin(exitTime);
            // The overhead block is removed before the ring blocks are created and overwrite
            // currentCB.
            Destroy(parent.currentCB.gameObject);
            jumpPosition = parent.transform.position;
            CreateJumpAttack(jumpPosition);
            CreateBlockRing();
            parent.spriteRenderer.sortingLayerName = "Actor";
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, jumpPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.25f, -1f, -1f, jumpPosition);
            SoundManager.PlayAudioWithDistance("GroundSlam", jumpPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
            CameraController.ShakeCamera(0.5f);
            parent.anim.Play("Land");
        }

        private void CreateJumpAttack(Vector2 givenPosition) {
            // The explosion has no warm-up, waves or spikes: one immediate hit of radius 2 at
            // level 1 under this skill's ID.
            EarthExplosion ee = this.ChaosInst<EarthExplosion>(EarthExplosion.Prefab, givenPosition);
            ee.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            ee.attackBox.collider.enabled = true;
            ee.warmUpTime = 0f;
            ee.waveCount = 0;
            ee.spikeCount = 0;
            ee.spawnRange = 1.75f;
            ee.attackRadius = 2f;
            ee.emitCountOverride = 4;
            ee.emitRadiusOverride = 1.75f;
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, givenPosition);
            SoundManager.PlayAudioWithDistance("GroundSlam", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        private void CreateBlockRing() {
            // First, get a starting position that's random. We don't want the ring to always start on the same position, that would be cheesable.
            Vector2 startDirection = UnityEngine.Random.insideUnitCircle.normalized;

            // Given an amount, create a ring of coffins that launch towards the middle and penetrate it
            for (int i = 0; i < blockCount; i++) {
                // The start direction is random each time, and the helper gives spot i of 6
                // relative to it.
                targetVector = Globals.GetRotatedCircleVector(blockCount, i, startDirection);

                // Create then up close (immediately explodes on everything in the way) and then let it fly a bit longer after penetrating the center point
                parent.CreateCoffinBlock(jumpPosition + targetVector, jumpPosition + (targetVector * blockRange), true, 0.5f, 2);
            }
        }
    }

    public class SuperCoffinDeadState : MiniBossDeadState {
        public SuperCoffin parent;
        public SuperCoffinDeadState(string newName, FSM newFSM, SuperCoffin newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
        }

        public override void OnEnter() {
            // Collisions are disabled and any tracked block is removed before base death handling
            // runs.
            parent.ToggleObjects(false);
            if (parent.currentCB != null) {
                Destroy(parent.currentCB.gameObject);
            }
            base.OnEnter();
        }
    }

    public class SuperCoffinBlockBounceState : SkillState {
        private int delayStopwatchID;
        private bool atkCompleted;
        private float delayTime = 0.5f;
        private int maxBounceCount = 10;
        private Vector2 perpendVec;
        private float throwTime;
        public SuperCoffin parent;
        public SuperCoffinBlockBounceState(string newName, FSM newFSM, SuperCoffin newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
                        : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) {
            parent = newEnt;
            usePowerUpEffect = false;
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("ScoopRight");
            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 2f;
            // The same 0.5 to 0.4 s difficulty scaling as the single throw, with double the
            // standard exit time.
            throwTime = Mathf.Lerp(0.5f, 0.4f, currentDiffValue);
            atkCompleted = false;
        }

        // Clone of the above
        public override void ExecuteSkill() {
            if (!atkCompleted) {
                atkCompleted = true;
                delayStopwatchID = ChaosStopwatch.Begin(delayTime);
                if (parent.UpdateTargetInfo() != null) {
                    ThrowBouncingBlocks(parent.transform.position, (parent.closestTargetInfo.position - parent.transform.position).normalized);
                    parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                }
                parent.anim.Play("ScoopRight", -1, 0.5f);
            }
            if (ChaosStopwatch.Check(delayStopwatchID)) {
                parent.AllowHurtState();
                base.ExecuteSkill();
            }
        }

        public override void ExitTransition() {
            fsm.ChangeState("Ready");
        }

        private void ThrowBouncingBlocks(Vector2 givenPosition, Vector2 givenVector) {
            // Side blocks sit 1.5 times the perpendicular to either side of the boss. They get
            // 0.0625 s longer first flights, so the fan trails behind its middle block.
            perpendVec = Globals.GetPerpendicular(givenVector) * 1.5f;
            CreateBouncingBlock(givenPosition, givenVector, throwTime);
            CreateBouncingBlock(givenPosition + perpendVec, givenVector, throwTime + 0.0625f);
            CreateBouncingBlock(givenPosition - perpendVec, givenVector, throwTime + 0.0625f);
        }

        private void CreateBouncingBlock(Vector2 givenPosition, Vector2 givenVector, float givenTime) {
            // The block is created without a throw so its spin can be set first.
            parent.currentCB = parent.CreateCoffinBlock(givenPosition, givenPosition, false);

            parent.currentCB.rotateSprite = true;
            parent.currentCB.rotationCount = 4f;

            // It'll first throw to the farthest end then it will drop and start the jumping
            parent.currentCB.baseFlightTime = givenTime;
            // The first throw reaches 1.5 units along the direction in the given time, spinning
            // four times.
            parent.currentCB.ThrowToTargetVector(givenPosition + (givenVector * 1.5f));

            // Now reconfigure it to the main block vector, which has a slower speed so it goes crazy
            parent.currentCB.baseFlightTime = 0.15f;
            parent.currentCB.throwHeight = 2.5f;
            parent.currentCB.rotateSprite = true;
            parent.currentCB.rotationCount = 0.5f;
            parent.currentCB.jumpCountMax = maxBounceCount;
            parent.currentCB.jumpVector = givenVector;
            parent.currentCB.jumpInterval = 0f;
            parent.currentCB.jumpRange = 2.5f;
        }
    }
}
