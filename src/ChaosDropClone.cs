/*
 * Drives a clone that fires a volley of hado projectiles, teleports to dropPos, slams down there
 * and ends with a chaos pillar. Start optionally applies an outfit palette, builds the
 * Hado/Drop/Dead state machine and, unless forceDrop is set, caches the aim rotation and opens a
 * portal at atkTrans. CloneHadoState alternates forehand and backhand shots on an interval
 * stopwatch, then moves to CloneDropState after a short random pause. That state hides the clone
 * and reappears above dropPos. It optionally slams repeatedly to spawn ChaosDrop attacks, then
 * lerps the sprite down, spawns the pillar and enters Dead.
 */
using UnityEngine;

public class ChaosDropClone : ChaosClone {
    static GameObject prefab;
    public static GameObject Prefab => 
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosDropClone.prefab"));

    #region Attributes
    /// <summary>
    /// Stays true for the default outfit. Start clears it when a different outfitIndex is given,
    /// which also makes the teleport delay in CloneDropState a fixed 0.125 s.
    /// </summary>
    protected bool isClone = true;
    [HideInInspector] public bool isUltimate;
    public SpriteRenderer shadow;
    public Vector2 atkVector, dropPos;
    /// <summary>
    /// Rotation built from atkVector in Start and given to every hado projectile. It is not set
    /// when forceDrop is true, because the Hado state is skipped then.
    /// </summary>
    Quaternion roteQuat;

    /// <summary>
    /// 24 keeps the clone's default look; any other value is written to the material's palette
    /// index.
    /// </summary>
    [HideInInspector] public int outfitIndex = 24;
    public bool forceDrop;

    ChaosDrop curDrop;
    ChaosHado curHado;
    ChaosPillar curPillar;
    #endregion

    #region Main Logic
    protected override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Hado";

        fsm.AddState(new CloneHadoState("Hado", fsm, this));
        fsm.AddState(new CloneDropState("Drop", fsm, this));
        fsm.AddState(new CloneDeadState("Dead", fsm, this));

        // With forceDrop the machine starts directly in Drop, so no hado shots are fired.
        fsm.ChangeState(forceDrop ? "Drop" : "Hado");
    }

    protected override void Start() {
        // set sprite outfit
        if (outfitIndex != 24) {
            isClone = false;
            sprite.material.SetFloat("_PaletteIndex", outfitIndex);
            sprite.material.SetColor("_OutlineColor", Vector4.zero);
            sprite.material.SetColor("_FlashColor", Color.white);
            sprite.material.SetFloat("_FlashAmount", 0f);
        }

        // run FSM
        InitFSM();
        if (forceDrop) return;

        // save rotation quaternion
        roteQuat = Globals.GetRotationQuaternion(atkVector);

        // set portal around aim transform
        PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(
            atkTrans.position, "Depart"
        );
    }

    protected override void SetEventHandlers(bool gs) { }
    #endregion

    #region Projectile Utilities
    void CreateChaosDrop() {
        // do attack stuff
        curDrop = Globals.ChaosInst<ChaosDrop>(
            ChaosDrop.Prefab,
            null,
            (Vector2)transform.position + Random.insideUnitCircle * 0.5f
        );
        // The drop lands at a random point within 0.5 units of the clone and uses attack level 1.
        // An atkSize of 3.5 replaces the default 2 and is read later by ChaosDrop.EndAttack.
        curDrop.attack.SetAttackInfo(skillCat, skillID, 1, isUltimate);
        curDrop.atkSize = 3.5f;
    }

    void CreateChaosHado() {
        // Each shot spawns half a unit along atkVector from atkTrans, so with atkVector (1, 0) it
        // starts 0.5 units to the right.
        curHado = (ChaosHado)Projectile.CreateProjectile(
            parentPlayer,
            ChaosHado.Prefab,
            (Vector2)atkTrans.position + atkVector * 0.5f,
            roteQuat
        );
        curHado.attackBox.SetAttackInfo(skillCat, skillID, 2, true);
        AttackInfo.SetHurtTargets(curHado.attackBox.atkInfo.targetNames);
        curHado.attackBox.knockbackOverwriteVector = atkVector;
        curHado.moveVector = atkVector;

        SoundManager.PlayWithDistAndSPR(
            "ChaosWarble", transform.position
        );
        SoundManager.PlayAudioWithDistance(
            "ChaosBall", transform.position,
            null, 24f, 0.25f
        );
    }

    void CreateChaosPillar() {
        curPillar = Globals.ChaosInst<ChaosPillar>(
            ChaosPillar.Prefab,
            null,
            dropPos
        );
        curPillar.attack.SetAttackInfo(skillCat, skillID, 3, isUltimate);
        // The pillar starts at attack level 3 with 4 as its final level. It is set up for up to
        // six hits 0.125 s apart, with a near-instant ready time and no cast circle or charge
        // effect.
        curPillar.finalAttackLevel = 4;
        curPillar.readyTime = 0.03f;
        curPillar.maxHitCount = 6;
        curPillar.hitInterval = 0.125f;
        curPillar.useCastCircle = false;
        curPillar.useChargeEffect = false;
        curPillar.playSFXOnInterval = true;
    }
    #endregion

    #region Define States
    public class CloneHadoState : State<ChaosDropClone> {
        static string foreAnimStr = "Forehand";
        static string backAnimStr = "Backhand";

        int atkStopwatchID;
        bool atkFlip;
        int exitStopwatchID;
        bool exitQueued;

        public CloneHadoState(
            string newName, FSM newFSM, ChaosDropClone newClone
        ) : base(
            newName, newFSM, newClone
        ) { }

        public override void OnEnter() {
            parent.PlayAnim("PBAoE", true, 0.3f);
            // An interval stopwatch paces the shots; each Ready result in FixedUpdate fires one
            // hado.
            atkStopwatchID = ChaosStopwatch.Begin(0.1f, true, 0.125f, 5);
        }

        public override void FixedUpdate() {
            if (exitQueued) {
                // fire last shot and leave
                if (ChaosStopwatch.Check(exitStopwatchID)) {
                    fsm.ChangeState("Drop");
                }
                return;
            }

            // update stopwatches
            switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true)) {
                case StopwatchState.Ready:
                    // Flipping before playing alternates backhand and forehand, and the first shot
                    // uses backhand.
                    atkFlip = !atkFlip;
                    parent.PlayAnim(atkFlip ? backAnimStr : foreAnimStr, false, 0.3f);
                    parent.CreateChaosHado();
                    break;
                case StopwatchState.Done:
                    // After the last interval, a random pause of 0.1 to 0.25 s comes before the
                    // switch to Drop. exitQueued makes FixedUpdate wait only on that pause from
                    // here on.
                    exitStopwatchID = ChaosStopwatch.Begin(Random.Range(0.1f, 0.25f));
                    exitQueued = true;
                    break;
            }
        }
    }

    public class CloneDropState : State<ChaosDropClone> {
        Vector2 currentPos, dropStartPos;
        bool isFaceRight;
        int delayStopwatchID;
        bool delayCompleted;
        int shotStopwatchID;
        bool shotCompleted;
        int dropStopwatchID;
        bool dropCompleted;
        float dropLerpValue;

        public CloneDropState(
            string newName, FSM newFSM, ChaosDropClone newClone
        ) : base(
            newName, newFSM, newClone
        ) { }

        public override void OnEnter() {
            // toggle visuals off, set sprite to floor
            delayStopwatchID = ChaosStopwatch.Begin(
                parent.isClone ? Random.Range(0.15f, 0.25f) : 0.125f
            );
            delayCompleted = false;
            currentPos = parent.atkTrans.position;
            ToggleVisuals(false);
            parent.sprite.sortingLayerName = "UI";

            // create portal animation and burst
            PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Depart", 0.2f);

            // play burst and sfx
            ChaosBurst.Spawn(currentPos, 3);
            SoundManager.PlayWithDistAndSPR("Teleport", currentPos);

            // create a random true and false flag for the anim
            isFaceRight = Globals.RandBool;
        }

        public override void FixedUpdate() {
            // wait for anim to end
            if (!delayCompleted) {
                if (ChaosStopwatch.Check(delayStopwatchID)) {
                    delayCompleted = true;
                    // The clone's root moves to dropPos while the sprite sits 4 units above it, so
                    // the later crash moves only the sprite; with dropPos (0, 0) the sprite is at
                    // (0, 4).
                    parent.transform.position = parent.dropPos;
                    parent.sprite.transform.position = parent.dropPos + Vector2.up * 4f;
                    if (parent.forceDrop) {
                        // force drop scenario, skip hado shots
                        ToggleVisuals(true);
                        PlaySlamAnim();
                        parent.CreateChaosDrop();

                        // Forced drops keep slamming on an interval stopwatch. Each Ready result
                        // spawns another ChaosDrop, and Done starts the crash down.
                        shotStopwatchID = ChaosStopwatch.Begin(0.125f, true, 0.125f, 4);
                        shotCompleted = false;
                    } else {
                        // cannon fired, skip shots and drop quickly
                        InitCrashDown();
                    }

                    // The arrival portal opens one unit above the sprite, which is (0, 5) for
                    // dropPos (0, 0).
                    currentPos = parent.sprite.transform.position + Vector3.up;
                    PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Spawn", 0.3f, localEulerAngles: Globals.Vector3Angle90CW);
                    ChaosBurst.Spawn(currentPos, 3);
                }
                return;
            }

            if (!shotCompleted) {
                switch (ChaosStopwatch.CheckInterval(shotStopwatchID, true)) {
                    case StopwatchState.Ready:
                        PlaySlamAnim();
                        parent.CreateChaosDrop();
                        break;
                    case StopwatchState.Done:
                        InitCrashDown();
                        break;
                }
                return;
            }

            if (!dropCompleted) {
                // fall down and fire cannon
                dropLerpValue = ChaosStopwatch.GetTimePercentage(dropStopwatchID);
		        parent.sprite.transform.position = Vector2.Lerp(dropStartPos, parent.dropPos, dropLerpValue);
                if (dropLerpValue >= 1f) {
                    dropCompleted = true;
                    parent.CreateChaosPillar();
                    fsm.ChangeState("Dead");
                }
            }
        }

        void InitCrashDown() {
            // Setting shotCompleted here lets the non-forced path skip the slam loop and go
            // straight to the fall.
            shotCompleted = true;
            dropStartPos = parent.dropPos + Vector2.up * 4.5f;
            parent.sprite.transform.position = dropStartPos;
            dropStopwatchID = ChaosStopwatch.Begin(0.18f);
            dropCompleted = false;
            parent.anim.Play(parent.atkVector.y > 0f ? "FallUp" : "FallDown", -1, 0f);
            ToggleVisuals(true);
        }

        void PlaySlamAnim() {
            // Facing flips on every slam, so consecutive drops alternate sides, and playback
            // starts 30% into the clip.
            isFaceRight = !isFaceRight;
		    parent.anim.Play(parent.atkVector.y > 0f ? "GroundSlamUp" : "GroundSlamDown", -1, 0.3f);
            parent.transform.localScale = isFaceRight ? Vector3.one : Globals.ScaleVecFlipX;
        }

        void ToggleVisuals(bool givenStatus) {
            parent.sprite.gameObject.SetActive(givenStatus);
            parent.shadow.gameObject.SetActive(givenStatus);
        }
    }
    #endregion
}
