/*
 * A boss-fight companion character driven by a finite-state machine. Awake registers the Idle,
 * Move, Takeoff, Land, Ready, Float, Dash and Drum states and enters Idle, and Update and
 * FixedUpdate forward to whichever state is current. Outside callers steer it through
 * MoveAndAnimate and QueueMode, which store a target position, move settings or queued attacks
 * before changing state. The states read targetPosition back when they are entered. Land and a
 * finished dash call HandleAttacks, which fires the queued bursts, streams and orb, sending
 * streams through the partner boss.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Chaos.AnimatorExtensions;

public class LightningGirl: MonoBehaviour {
    public static Vector3 javelinOffset = new Vector3(-0.3875f, 0.4375f, 0f);

    private static GameObject prefab = null;
    public static GameObject Prefab {
        get {
            // The prefab is loaded on first access and cached in a static field, so every instance
            // shares it; a null result is retried on the next access.
            if(prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/LightningGirl.prefab");
            }
            return(prefab);
        }
    }

    public Animator anim;
    public SpriteRenderer sprite;
    public SpriteRenderer blurSprite;
    public Transform spriteTrans;

    public ThrownItem throwComp;
    public Transform attackTrans;
    public ParticleEffect lightningAuraEmitter;
    public Transform leftHandTrans;
    public Transform parentTrans;
    public SpriteRenderer chainHandleRenderer;

    [HideInInspector]
    public string skillCategory = string.Empty;

    public HealthProxy health;
    public GameObject hurtBoxObj;
    public GameObject floorContactObj;

    [HideInInspector]
    public LightningBoss partner;
    [HideInInspector]
    public Transform bossObjTrans;

    /// <summary>
    /// The nested state classes reach this through parent; DashState.OnExit reads its nextStateName
    /// to decide whether the chain handle stays visible.
    /// </summary>
    private FSM fsm;
    [HideInInspector]
    public ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(0.05f);

    /// <summary>
    /// These flags are set by QueueMode (attack index 1 or 2) and consumed once each by
    /// HandleAttacks. They stay set across state changes until an attack handler runs.
    /// </summary>
    private bool queueBurst;
    private bool queueStream;
    /// <summary>
    /// Assigned from outside; HandleAttacks bursts the orb and clears the reference, so each orb
    /// bursts at most once here.
    /// </summary>
    [HideInInspector]
    public ShockBurstOrb currentBO;

    /// <summary>
    /// Skill ID and level are stored by QueueMode and passed unchanged to every burst and stream
    /// that follows.
    /// </summary>
    private string skillID = string.Empty;
    private int skillLevel = 1;

    /// <summary>
    /// Shared hand-off point between the public entry points and the states. DashState overwrites
    /// it with the dash start point when a dash finishes.
    /// </summary>
    private Vector2 targetPosition = Vector2.zero;

    /// <summary>
    /// Two teleport animators are alternated so that the departure and arrival effects from one
    /// Teleport call play on separate objects, and the second does not restart the first.
    /// </summary>
    protected Animator tpEffectAnimator0;
    protected Animator tpEffectAnimator1;
    protected Animator curTPEffect;

    private bool useFirstTPEffect = true;

    /// <summary>
    /// Local positions for the blur sprite, chosen by dash facing in SetDashSprite.
    /// </summary>
    private Vector3 blurSpriteLeftOffset = new Vector3(-0.325f, 0.625f, 0f);
    private Vector3 blurSpriteRightOffset = new Vector3(0.325f, 0.5f, 0f);
    private Vector3 blurSpriteUpOffset = new Vector3(-0.0625f, 0.5f, 0f);
    private Vector3 blurSpriteDownOffset = new Vector3(-0.0625f, 0.5f, 0f);

    /// <summary>
    /// World offsets from this transform where EmitDrumSpark places its sparks.
    /// </summary>
    private Vector3 drumRightOffset = new Vector3(0.875f, 0.3125f, 0f);
    private Vector3 drumLeftOffset = new Vector3(-0.875f, 0.3125f, 0f);
    private Vector3 drumUpOffset = new Vector3(1f, 2.25f, 0f);

    /// <summary>
    /// The state objects are kept in fields so callers can set their public fields (for example
    /// jumpTime or isPull) before switching to them.
    /// </summary>
    public FloatState floatState;
    public MoveState moveState;
    public DashState dashState;
    public DrumState drumState;
    public TakeoffState takeoffState;

    protected void Awake() {
        // Each instance creates its own pair of teleport effect objects; OnDestroy removes them.
        tpEffectAnimator0 = Globals.ChaosInst<Animator>(ChaosBundle.Get("Assets/Prefabs/Effects/Lightning/LightningTeleportEffect.prefab"));
        tpEffectAnimator1 = Globals.ChaosInst<Animator>(ChaosBundle.Get("Assets/Prefabs/Effects/Lightning/LightningTeleportEffect.prefab"));

        fsm = new FSM();
        // The default name must match a registered state, because ChangeState at the end of Awake
        // enters it and Update relies on currentState being set.
        fsm.defaultStateName = "Idle";

        fsm.AddState(new IdleState("Idle", fsm, this));

        fsm.AddState(moveState = new MoveState("Move", fsm, this));
        fsm.AddState(takeoffState = new TakeoffState("Takeoff", fsm, this));
        fsm.AddState(new LandState("Land", fsm, this));

        fsm.AddState(new ReadyState("Ready", fsm, this));

        fsm.AddState(floatState = new FloatState("Float", fsm, this));

        fsm.AddState(dashState = new DashState("Dash", fsm, this));

        fsm.AddState(drumState = new DrumState("Drum", fsm, this));

        fsm.ChangeState(fsm.defaultStateName, false);
    }

    protected void Start() {
        health.entityElement = ElementType.Lightning;
        // Reading sprite.material gives this renderer its own material instance, so the outline
        // colour change affects only this character.
        sprite.material.SetColor("_OutlineColor", Enemy.armorCastColor);
        SoundManager.PlayAudioWithDistance("ThunderClap", transform.position);
    }

    protected void Update() {
        fsm.currentState.Update();
    }

    protected void FixedUpdate() {
        fsm.currentState.FixedUpdate();
    }

    /// <summary>
    /// The hurt box and floor contact are always switched together, so the character is either
    /// fully collidable or not at all.
    /// </summary>
    public void SetColliderStatus(bool givenStatus) {
        hurtBoxObj.SetActive(givenStatus);
        floorContactObj.SetActive(givenStatus);
    }

    /// <summary>
    /// Every move setting is written to moveState before the state change, because
    /// MoveState.OnEnter reads them at once. A null animation name plays Idle.
    /// </summary>
    public void MoveAndAnimate(Vector2 givenPosition, string givenAnimStr = null, bool givenHoldAnim = false, float givenAnimTime = 0f, bool skipAfterImage = false, bool skipLanding = false, bool skipLandingStrike = false) {
        targetPosition = givenPosition;
        moveState.animStr = givenAnimStr;
        moveState.holdAnim = givenHoldAnim;
        moveState.animTime = givenAnimTime;
        moveState.skipAfterImage = skipAfterImage;
        moveState.skipLandingStrike = skipLandingStrike;
        moveState.skipLanding = skipLanding;

        fsm.ChangeState("Move", true);
    }

    /// <summary>
    /// Attack index 1 queues a burst and 2 queues a stream; any other value queues nothing. Skill
    /// data and the target are stored even when no state named givenName exists, in which case the
    /// state stays the same. For example, QueueMode("Land", p, 1) teleports to p and bursts there
    /// through LandState.
    /// </summary>
    public void QueueMode(string givenName, Vector2 givenPosition, int givenAtkIndex = -1, string givenID = "", int givenLevel = 1) {
        switch(givenAtkIndex) {
        case 1:
            queueBurst = true;
            break;
        case 2:
            queueStream = true;
            break;
        }
        skillID = givenID;
        skillLevel = givenLevel;

        targetPosition = givenPosition;

        if(fsm.HasState(givenName)) {
            fsm.ChangeState(givenName, true);
        }
    }

    /// <summary>
    /// Queued attacks fire in a fixed order: burst, then stream, then the pending orb. When a dash
    /// finishes, targetPosition already holds the dash start, so the stream runs from one unit
    /// above that point to attackTrans.
    /// </summary>
    protected void HandleAttacks() {
        if(queueBurst) {
            queueBurst = false;
            CreateBurst(transform.position);
        }
        if(queueStream) {
            queueStream = false;
            CreateStream(targetPosition + Vector2.up, attackTrans.position);
        }
        if(currentBO != null) {
            currentBO.Burst();
            currentBO = null;
        }
    }

    private void CreateBurst(Vector2 givenPosition) {
        // The burst is centred one unit above the given position, here the character's own
        // position.
        LightningBurst.CreateBurst(givenPosition + Vector2.up, skillCategory, skillID, skillLevel);
        SoundManager.PlayWithDistAndSPR("ThunderClap", givenPosition, 1f);
    }

    private void CreateStream(Vector2 givenStart, Vector2 givenEnd) {
        partner.CreateStream(skillID, givenStart, givenEnd, 1, 0.1f, 1f, skillLevel);
    }

    /// <summary>
    /// The departure effect uses the sprite's position. If the sprite's local y is above 1 it
    /// counts as airborne and uses the air variant. The arrival effect and optional strike play at
    /// the new position only after the move.
    /// </summary>
    public void Teleport(Vector3 telePos, bool skipAfterImage = false, bool skipLanding = false, bool skipLandingStrike = false) {
        if(!skipAfterImage) {
            Vector3 effectPos = spriteTrans.position;
            Vector3 effectTransPos = spriteTrans.localPosition;
            bool airborne = effectTransPos.y > 1f;
            SpawnTeleportEffect(effectPos, false, false, airborne);
        }

        transform.position = telePos;

        if(!skipLanding) {
            SpawnTeleportEffect(telePos, true, skipLandingStrike);
        }
    }

    public bool AnimPlayed(float animTime = 1f) {
        return(anim.AnimPlayed(animTime));
    }

    /// <summary>
    /// Clearing holdAnim stops MoveState.Update from replaying its held animation every frame,
    /// which would otherwise override this one.
    /// </summary>
    public void PlayAnim(string givenAnimStr, float animTime = 0f) {
        moveState.holdAnim = false;
        anim.Play(givenAnimStr, -1, animTime);
    }

    /// <summary>
    /// Emits two hit and aura pairs, 0.75 and 1.5 units above spawnPos, with the upper pair delayed
    /// 0.15. It then plays one of the two teleport animators: Land (with a strike and thunder
    /// unless skipped), TeleportAir, or Teleport.
    /// </summary>
    public void SpawnTeleportEffect(Vector3 spawnPos, bool isLanding = false, bool skipLandingStrike = false, bool airborne = false) {
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, spawnPos + Vector3.up * 0.75f);
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, spawnPos + Vector3.up * 1.5f, null, null, 0.15f);
        PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(1, spawnPos + Vector3.up * 0.75f);
        PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(1, spawnPos + Vector3.up * 1.5f, null, null, 0.15f);

        if(useFirstTPEffect) {
            curTPEffect = tpEffectAnimator0;
        } else {
            curTPEffect = tpEffectAnimator1;
        }

        // Toggling after each use means consecutive calls alternate between the two animators.
        useFirstTPEffect = !useFirstTPEffect;

        curTPEffect.transform.position = spawnPos;

        if(isLanding) {
            if(!skipLandingStrike) {
                Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition: spawnPos);
                SoundManager.PlayWithDistAndSPR("ThunderClap", spawnPos, 1f);
            }
            curTPEffect.Play("Land", -1, 0f);
        } else if(airborne) {
            curTPEffect.Play("TeleportAir", -1, 0f);
        } else {
            curTPEffect.Play("Teleport", -1, 0f);
        }
    }

    /// <summary>
    /// Spark type 0 emits small sparks above, 1 a large spark to the right turned clockwise, and 2
    /// a large spark to the left turned counter-clockwise. Any other type emits nothing but the
    /// camera still shakes.
    /// </summary>
    public void EmitDrumSpark(int sparkType = 0) {
        switch(sparkType) {
        case 0:
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, transform.position + drumUpOffset);
            break;
        case 1:
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffectLarge").Emit(1, transform.position + drumRightOffset, null, Globals.Vector3Angle90CW);
            break;
        case 2:
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffectLarge").Emit(1, transform.position + drumLeftOffset, null, Globals.Vector3Angle90CCW);
            break;
        }
        CameraController.ShakeCamera(0.18f);
    }

    /// <summary>
    /// Only a horizontally flipped scale (negative x, as set by a leftward slide) is reset; other
    /// scales are left unchanged.
    /// </summary>
    public void ResetScale() {
        if(transform.localScale.x < 0f) {
            transform.localScale = Vector3.one;
        }
    }

    private void OnDestroy() {
        // Destroys the teleport effect objects created in Awake; the null checks skip any that are
        // already gone.
        if(tpEffectAnimator0 != null) {
            Destroy(tpEffectAnimator0.gameObject);
        }
        if(tpEffectAnimator1 != null) {
            Destroy(tpEffectAnimator1.gameObject);
        }
    }

    public class IdleState: State<LightningGirl> {
        public IdleState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            parent.anim.Play("Idle", -1, 0f);
        }
    }

    /// <summary>
    /// Set jumpTime before entering this state: the wind-up holds the Takeoff animation until
    /// jumpTimer runs out, then the jump effects fire once.
    /// </summary>
    public class TakeoffState: State<LightningGirl> {
        private bool jumpInitiated;
        private ChaosQuickStopwatch jumpTimer;
        public float jumpTime;

        public TakeoffState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
            jumpTimer = new ChaosQuickStopwatch(1f);
        }

        public override void OnEnter() {
            jumpTimer.SetDelay(jumpTime, false, false);
            jumpInitiated = false;
            parent.anim.Play("Takeoff");

            parent.lightningAuraEmitter.followTransform = null;
            parent.lightningAuraEmitter.followOffset = Vector3.one;
            // A null followTransform leaves the aura fixed 1.5 units above the start point, and it
            // plays for half of jumpTime.
            parent.lightningAuraEmitter.Play(20f, parent.transform.position + Vector3.up * 1.5f, null, jumpTime * 0.5f, null, null, 0f, true);
        }

        public override void Update() {
            base.Update();

            if(jumpInitiated) {
                return;
            }

            // While the timer runs, Takeoff is re-requested each frame. When it ends, the clip
            // jumps to its midpoint, and jumpInitiated keeps the effects and shake from repeating.
            if(jumpTimer.IsRunning) {
                parent.anim.Play("Takeoff");
            } else {
                parent.anim.Play("Takeoff", -1, 0.5f);
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, parent.transform.position);
                
                parent.lightningAuraEmitter.Stop();
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1f, -1f, parent.transform.position);
                CameraController.ShakeCamera(0.3f);

                jumpInitiated = true;
            }
        }
    }

    /// <summary>
    /// Its fields are filled by MoveAndAnimate before each entry.
    /// </summary>
    public class MoveState: State<LightningGirl> {
        public string animStr;
        public bool holdAnim;
        public float animTime;
        public bool skipAfterImage;
        public bool skipLanding;
        public bool skipLandingStrike;

        public MoveState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            parent.Teleport(parent.targetPosition, skipAfterImage, skipLanding, skipLandingStrike);
            if(animStr == null) {
                // A null name is replaced in the field itself, so it stays "Idle" until
                // MoveAndAnimate sets a new value.
                animStr = "Idle";
            }
            parent.anim.Play(animStr, -1, animTime);
        }

        public override void Update() {
            if(holdAnim) {
                // Replaying at the same normalized time each frame freezes the pose at animTime
                // until PlayAnim clears holdAnim.
                parent.anim.Play(animStr, -1, animTime);
            }
        }
    }

    public class LandState: State<LightningGirl> {
        public LandState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            // Order on entry: teleport with the default landing effects, landing animation and
            // shake, queued attacks, then a lightning strike at the target.
            parent.Teleport(parent.targetPosition);
            parent.anim.Play("Land", -1, 0f);
            CameraController.ShakeCamera(0.25f);
            parent.HandleAttacks();
            Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition: parent.targetPosition);
        }
    }

    public class DrumState: State<LightningGirl> {
        public DrumState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            // The drum position comes from LightningBoss rather than targetPosition.
            parent.Teleport(LightningBoss.DrumGirlPos);
            parent.anim.Play("DrumWindup", -1, 0f);
        }

        public void EndDrum() {
            parent.anim.Play("DrumEnd", -1, 0f);
        }

        public void HitDrum(bool isRight = true, bool isWindup = true, bool isFinal = false) {
            // A left hit plays the flipped clip; a windup hit starts the clip from the beginning,
            // otherwise from its midpoint.
            parent.anim.Play("DrumHit" + (isRight ? "" : "Flipped"), -1, (isWindup ? 0f : 0.5f));
        }
    }

    /// <summary>
    /// Glides from the current position to targetPosition over moveStopwatch's delay. The sprite is
    /// drawn on the Overlay layer until the state exits.
    /// </summary>
    public class FloatState: State<LightningGirl> {
        private Vector2 startPosition;
        private Vector2 movePosition;
        private float moveLerpValue;
        private bool moveCompleted;
        private bool spawnAnimPlayed;
        private bool frameSkipped;

        private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.125f);

        public bool lastJavelinThrown;

        public Vector3 nextTargetPos;

        public FloatState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            parent.sprite.sortingLayerName = "Overlay";

            parent.anim.Play("JavelinSpawn", -1, 0f);

            startPosition = parent.transform.position;
            movePosition = parent.targetPosition;

            moveStopwatch.IsRunning = true;
            moveLerpValue = 0f;

            moveCompleted = false;
            spawnAnimPlayed = false;
            frameSkipped = false;

            lastJavelinThrown = false;
        }

        public override void FixedUpdate() {
            if(!moveCompleted) {
                moveLerpValue = moveStopwatch.TimePercentage;
                moveCompleted = moveLerpValue >= 1f;
                // TimePercentage drives the lerp directly. At 0.5 the character is halfway between
                // the two points, and Vector2.Lerp clamps values past 1 to the end point.
                parent.transform.position = Vector2.Lerp(startPosition, movePosition, moveLerpValue);
            }
        }

        public override void Update() {
            base.Update();

            // lastJavelinThrown is set from outside after a throw; once that clip has finished,
            // the character returns to Float.
            if(lastJavelinThrown && parent.anim.AnimPlayed()) {
                lastJavelinThrown = false;
                parent.anim.Play("Float", -1, 0f);
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.sprite.sortingLayerName = "Actor";
        }

        public void PlayThrow() {
            parent.anim.Play("JavelinThrow", -1, 0f);
        }
    }

    public class ReadyState: State<LightningGirl> {
        public ReadyState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            // Snaps straight to the target without teleport effects.
            parent.transform.position = parent.targetPosition;
            parent.anim.Play("ReadyEnd", -1, 0f);
            parent.sprite.sortingLayerName = "Overlay";
        }

        public override void OnExit() {
            base.OnExit();
            parent.sprite.sortingLayerName = "Actor";
        }
    }

    public class DashState: State<LightningGirl> {
        private Vector2 startPosition;
        private Vector2 endPosition;

        private Vector2 dashVector;

        private bool dashCompleted;
        private float dashLerpValue;

        public bool isPull;
        public bool startsLeft;
        private bool dashStartPlayed;

        public bool showChainHandle;
        private FacingDirection facingDir;

        public DashState(string newName, FSM newFSM, LightningGirl newEnt): base(newName, newFSM, newEnt) {
        }

        /// <summary>
        /// ResetScale clears any left flip from an earlier slide so the dash clips and blur offsets
        /// start unflipped. facingDir is the primary direction of the dash vector.
        /// </summary>
        public override void OnEnter() {
            dashStartPlayed = false;
            parent.ResetScale();

            startPosition = parent.transform.position;
            endPosition = parent.targetPosition;
            dashVector = (endPosition - startPosition).normalized;
            facingDir = Globals.GetPrimaryDirection((endPosition - startPosition).normalized);

            // A pull dash plays only its start clip and skips the blur sprite, spark and sound;
            // the ChainDash clip follows in Update after the move completes.
            if(isPull) {
                parent.anim.Play("PullDash" + (startsLeft ? "Left" : "Right"));
            } else {
                parent.anim.Play("ChainDash" + facingDir, -1, 0f);
                SetDashSprite(true);
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, parent.transform.position);
                SoundManager.PlayWithDistAndSPR("TeleStrike", parent.transform.position, 1f);
            }

            parent.dashStopwatch.IsRunning = true;
            dashLerpValue = 0f;

            dashCompleted = false;
            
            if(showChainHandle) {
                parent.chainHandleRenderer.enabled = true;
            }
        }

        public override void FixedUpdate() {
            if(!dashCompleted) {
                // The move uses the shared dashStopwatch, started in OnEnter.
                dashLerpValue = parent.dashStopwatch.TimePercentage;
                parent.transform.position = Vector2.Lerp(startPosition, endPosition, dashLerpValue);

                if(dashLerpValue >= 1f) {
                    dashCompleted = true;
                    // Resetting the target to the dash start before HandleAttacks makes a queued
                    // stream run back toward where the dash began.
                    parent.targetPosition = startPosition;
                    parent.HandleAttacks();
                    SetDashSprite(false);
                    PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, parent.transform.position);
                    // Without the chain handle, a finished dash ends in a Slide animation, flipped
                    // on x only when the dash faced left.
                    if(!showChainHandle) {
                        if(facingDir != FacingDirection.Left) {
                            parent.transform.localScale = Vector3.one;
                        } else {
                            parent.transform.localScale = Globals.ScaleVecFlipX;
                        }
                        parent.anim.Play("Slide", -1, 0f);
                    }
                }
            }
        }

        public override void Update() {
            // dashStartPlayed makes the pull dash's follow-up clip play once per dash.
            if(isPull && dashCompleted && !dashStartPlayed) {
                parent.anim.Play("ChainDash" + (startsLeft ? "Left" : "Right"));
                dashStartPlayed = true;
            }

            if(!dashCompleted) {
                // During the dash the left hand is rotated to point at parentTrans.
                parent.leftHandTrans.localEulerAngles = Globals.GetRotationVector((parent.parentTrans.position - parent.leftHandTrans.position).normalized);
            }
        }

        public override void OnExit() {
            if(isPull) {
                // isPull is cleared on every exit, so it must be set again before each pull dash.
                isPull = false;
            }
            base.OnExit();
            // Among the registered states only Dash contains "Dash" in its name, so the chain
            // handle stays visible only when the next state is another dash.
            if(!parent.fsm.nextStateName.Contains("Dash")) {
                parent.chainHandleRenderer.enabled = false;
                showChainHandle = false;
            }
        }

        /// <summary>
        /// Swaps the normal sprite for the blur sprite during a dash, turning the blur along the
        /// dash vector, placing it by facing, and attaching the aura to the character; turning it
        /// off stops the aura.
        /// </summary>
        private void SetDashSprite(bool givenStatus) {
            parent.blurSprite.enabled = givenStatus;
            parent.sprite.enabled = !givenStatus;
            
            if(givenStatus) {
                parent.blurSprite.transform.localEulerAngles = Globals.GetRotationVector(dashVector);
                switch(facingDir) {
                case FacingDirection.Up:
                    parent.blurSprite.transform.localPosition = parent.blurSpriteUpOffset;
                    break;
                case FacingDirection.Right:
                    parent.blurSprite.transform.localPosition = parent.blurSpriteRightOffset;
                    break;
                case FacingDirection.Down:
                    parent.blurSprite.transform.localPosition = parent.blurSpriteDownOffset;
                    break;
                case FacingDirection.Left:
                    parent.blurSprite.transform.localPosition = parent.blurSpriteLeftOffset;
                    break;
                }

                parent.lightningAuraEmitter.followTransform = parent.transform;
                parent.lightningAuraEmitter.Play(20f);
            } else {
                parent.lightningAuraEmitter.Stop();
            }
        }
    }
}
