/*
 * Gives an enemy a charged laser beam skill on top of the usual idle, chase, hurt, fall, frozen
 * and death states. Start creates one Laser object, and the Cyclops keeps it for its whole
 * lifetime. The nested attack state reuses that laser on every cast: it configures and activates
 * the laser on entry, follows its charge and shoot phases each frame, and deactivates it on exit.
 * A stopwatch limits how long the beam runs, and laser hits shorten or end that window until a hit
 * budget set by difficulty is used up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Chaos;




public class Cyclops : Enemy {

    /// <summary>
    /// Drives one laser cast. OnEnter aims and arms the shared laser. Update mirrors the laser's
    /// phase in the Cyclops animation and leaves for the default state when the laser goes inactive
    /// or the timer fires. OnExit tears the cast down.
    /// </summary>
    public class CyclopsAttackState : SkillState {
        private Transform targetTrans;
        private int laserStopwatchID;
        /// <summary>
        /// Hits left before the beam is cut off. OnEnter resets it from difficulty on every cast,
        /// so the 6 here only applies before the first cast.
        /// </summary>
        private int maxHits = 6;

        private bool attackAnimPlayed;

        public Cyclops parent;
        ParticleEffect chargeEffect;
        ParticleEffect chargeEffect2;

        /// <summary>
        /// Muzzle offsets from the Cyclops position, keyed by facing direction. The first state
        /// constructed builds the table, and every Cyclops shares it; a facing value not in the
        /// table throws on lookup.
        /// </summary>
        private static Dictionary<FacingDirection, Vector3> shootPos;

        /// <summary>
        /// Throttles facing changes during the shoot phase: while this stopwatch is running, Update
        /// skips re-evaluating direction.
        /// </summary>
        private ChaosQuickStopwatch directionStopwatch = new ChaosQuickStopwatch(0.5f);

        public CyclopsAttackState(string newName, FSM newFSM, Cyclops newEnt, float newRange, float newCD) : base(newName, newFSM, newEnt, 0, 0, 0, newRange, newCD) {
            parent = newEnt;

            if (shootPos == null) {
                shootPos = new Dictionary<FacingDirection, Vector3>() {
                    { FacingDirection.Up, new Vector3(0, 1.75f, 0)},
                    { FacingDirection.Right, new Vector3(0.5f, 1.325f, 0)},
                    { FacingDirection.Down, new Vector3(0, 1.325f, 0)},
                    { FacingDirection.Left, new Vector3(-0.5f, 1.325f, 0)},
                };
            }
        }

        public override void OnEnter() {
            // With no target, the method returns before base.OnEnter and leaves targetTrans null,
            // so the next Update falls straight back to the default state.
            if (parent.closestTargetInfo == null) { 
                targetTrans = null;
                return;
            } else {
                targetTrans = parent.closestTargetInfo.hurtBoxTransform;
            }
            if (targetTrans == null) return;

            base.OnEnter();

            parent.FaceTarget(targetTrans.position, 4, true);

            parent.anim.PlayDirectional("Charge" + parent.facingDirection, -1, 0f);

            // Difficulty sets the hit budget. A currentDiffValue of 0.5 gives Lerp 8 and so 8
            // hits; 0.3 gives 7.2, which rounds up to 8. Mathf.Lerp clamps, so the budget stays
            // between 6 and 10.
            maxHits = Mathf.CeilToInt(Mathf.Lerp(6, 10, currentDiffValue));

            // The laser is retuned on every cast, so on harder difficulty it turns faster and
            // reaches full range sooner (0.5 s falling to 0.375 s).
            parent.currentLaser.chargeTime = StdWindupTime * 1.25F;
            parent.currentLaser.turnSpeed = Mathf.Lerp(28F, 36F, currentDiffValue);
            parent.currentLaser.timeTilMaxRange = Mathf.Lerp(0.5F, 0.375F, currentDiffValue);

            // Places the laser at the muzzle for the current facing before activation, the same
            // offset the charge effects follow.
            parent.currentLaser.transform.position = parent.transform.position + shootPos[parent.facingDirection];

            // Copies the skill ID and category onto the laser before Activate so its hits carry
            // this Cyclops' attack info.
            parent.SetLaserAttackInfo();
            parent.currentLaser.Activate(targetTrans);
            // Removing the handler before adding it keeps exactly one subscription, even if
            // OnEnter runs again without OnExit; removing a handler that is not attached does
            // nothing.
            parent.currentLaser.attack.entityCollisionEventHandlers -= OnLaserHit;
            parent.currentLaser.attack.entityCollisionEventHandlers += OnLaserHit;

            // Sets the beam's time limit, from 1.5 s to 2 s by difficulty (1.75 s at 0.5); Update
            // ends the state once Check reports it.
            laserStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(1.50F, 2F, currentDiffValue));

            parent.movement.EndMovement();
            attackAnimPlayed = false;

            chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
            chargeEffect.followTransform = parent.transform;
            chargeEffect.followOffset = shootPos[parent.facingDirection];
            chargeEffect.Play(6, null, ParticleEffectOverrides.StartLifeTime0p33);

            chargeEffect2 = PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect");
            chargeEffect2.followTransform = parent.transform;
            chargeEffect2.followOffset = shootPos[parent.facingDirection];
            chargeEffect2.Play(14);

            SoundManager.PlayAudioWithDistance("ChaosBeamStart", parent.transform.position, null, 24F);
        }

        public override void Update() {
            // Any one of these ends the cast: the target is lost, the laser is destroyed, the
            // laser is back in its Inactive state, or the time limit is reached.
            if (targetTrans == null || parent.currentLaser == null || parent.currentLaser.fsm.currentStateName == "Inactive" || ChaosStopwatch.Check(laserStopwatchID)) {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }

            // The laser's phase drives the animation. Once its state name contains Shoot, the
            // attack clip plays once and the charge effects stop; after that, only facing and
            // muzzle position follow the beam.
            if (parent.currentLaser.fsm.currentStateName.Contains("Shoot")) {
                if (!attackAnimPlayed) {
                    attackAnimPlayed = true;
                    parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 0f);

                    StopChargeEffects();
                } else {
                    if (!directionStopwatch.IsRunning) {
                        // Facing follows the beam's aim point rather than the target. The throttle
                        // starts only when the helper reports a change of direction.
                        if (parent.PlayAnimOnFaceDirChange("Attack", (parent.transform.position + (Vector3)parent.currentLaser.targetLine0.aimVector), 4, true)) {
                            directionStopwatch.IsRunning = true;
                        }
                    }

                    // Moves the laser origin each frame to the muzzle for what may be a new
                    // facing.
                    parent.currentLaser.transform.position = parent.transform.position + shootPos[parent.facingDirection];
                }
            } else {
                // Still charging, so keep turning toward the laser's target vector and keep the
                // charge clip playing for that facing.
                parent.FaceTarget(parent.currentLaser.targetVector, 4, true);
                parent.anim.PlayDirectional("Charge" + parent.facingDirection, -1, 0f);
            }
        }

        /// <summary>
        /// Also runs after OnEnter returned early. StopChargeEffects and the null check handle that
        /// case.
        /// </summary>
        public override void OnExit() {
            base.OnExit();

            StopChargeEffects();

            if (parent.currentLaser != null) {
                parent.currentLaser.Deactivate();
                parent.currentLaser.attack.entityCollisionEventHandlers -= OnLaserHit;
            }
        }

        /// <summary>
        /// Counts laser hits against the budget. With 8 hits, the first seven call Refresh with
        /// 0.15 on the beam stopwatch and the eighth calls Stop; once the count reaches 0, further
        /// hits are ignored.
        /// </summary>
        private void OnLaserHit(Entity entity) {
            if (maxHits < 1) return;

            maxHits--;
            if (maxHits > 0) {
                ChaosStopwatch.Refresh(laserStopwatchID, 0.15F);
            } else {
                ChaosStopwatch.Stop(laserStopwatchID);
            }
        }

        /// <summary>
        /// Nulls each reference after stopping it, so a second call (Update, then OnExit) does
        /// nothing.
        /// </summary>
        private void StopChargeEffects() {
            if (chargeEffect != null) {
                chargeEffect.Stop();
                chargeEffect = null;
            }
            if (chargeEffect2 != null) {
                chargeEffect2.Stop();
                chargeEffect2 = null;
            }
        }
    }

    /// <summary>
    /// One laser per Cyclops, created in Start and destroyed in OnDestroy.
    /// </summary>
    private Laser currentLaser;

    public override void InitFSM() {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this) {
            multiAnimIdle = true,
        });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        // Uses range 8 and a cooldown picked once per Cyclops between 3 and 3.5 seconds, so each
        // Cyclops has its own cooldown.
        fsm.AddState(new CyclopsAttackState("Laser", fsm, this, 8F, UnityEngine.Random.Range(3F, 3.5F)));

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Start() {
        base.Start();

        // Walls and obstacles block line of sight.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;

        InitLaser();
    }

    public void InitLaser() {
        currentLaser = Globals.ChaosInst<Laser>(Laser.Prefab, givenPosition: transform.position);
        currentLaser.maxRange = 20F;
        currentLaser.timeTilMaxRange = 1F;

        currentLaser.flashDuringCharge = true;
        currentLaser.flashThreshold = 0.5F;
        currentLaser.hitCooldownTime = 0.06F;
    }

    private static string attackID = "NeutralCyclopsLaser";
    public void SetLaserAttackInfo() {
        if (currentLaser != null) {
            currentLaser.skillCategory = this.skillCategory;
            currentLaser.skillID = attackID;
        }
    }

    /// <summary>
    /// The laser is made by ChaosInst in InitLaser, not as part of this object, so it is destroyed
    /// here along with the Cyclops.
    /// </summary>
    private void OnDestroy() {
        if (currentLaser != null && currentLaser.gameObject != null) {
            Destroy(currentLaser.gameObject);
        }
    }
}
