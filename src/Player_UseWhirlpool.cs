/*
 * Jumps up, spins in the air dealing repeated circle attacks around the player, then slams down
 * for a final hit. SetThrowValues chooses jump and attack numbers for the ultimate, empowered and
 * base tiers; OnEnter hits the start point and plays water effects. Once the throw is falling and
 * at least 60% complete, Update pauses it, starts an interval stopwatch, and spawns a water ball
 * with colliders off that LateUpdate keeps above the player. FixedUpdate deals a hit on each
 * stopwatch tick and resumes the fall when the stopwatch is done. Landing queues a two-frame slam,
 * and OnExit undoes the pause, effects, audio, speed mod and collision change.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    #region Skill Class
    public class UseWhirlpool : BaseJumpState
    {
        public static string staticID = "UseWhirlpool";
        /// <summary>
        /// Fraction of the throw's PercentComplete after which the spin begins; it also times the
        /// form effect.
        /// </summary>
        private static float atkStartThreshold = 0.6f;
        /// <summary>
        /// Interval handed to the spin stopwatch between hits.
        /// </summary>
        private static float atkInterval = 0.08f;

        private WaterBallProjectile currentWB;

        private ParticleEffect waterFormEffect;
        private ParticleSystemOverride waterFormEffectOverride;
        private ParticleSystemOverride waterRingEffectOverride;

        private int atkCount;
        private bool atkStarted;
        private bool atkDone;
        private float atkRadius;
        private float initialAtkRadius;
        private bool slamQueued;
        private bool slamFirstFrame;
        private bool skipAnimRefresh;
        private bool throwPaused;
        /// <summary>
        /// Stays -1 until Update starts the spin stopwatch.
        /// </summary>
        private int atkStopwatchID = -1;

        /// <summary>
        /// Attack level for spin hits: 4 in ultimate, 2 otherwise.
        /// </summary>
        private int atkLevel = 2;

        private Vector2 curPos;

        private AudioSource spinAudio;

        private GameObject tempFloorContact;
        private NumVarStatMod moveSpeedMod;

        /// <summary>
        /// Water ball sprite scale and its offset above the attack origin, both set per tier in
        /// SetThrowValues.
        /// </summary>
        private Vector3 spriteScale = Vector3.one;
        private Vector3 holdOffset = Vector3.up;

        public UseWhirlpool(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true; // Gives melee attack boost
            applyStopElementStatus = true;
            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
            jumpRange = 0f;          // Ignore jumpRange calculations
            landingDelay = 0.15f;   // How long after landing before you can move again

            // Only speed and lifetime are fixed here; the radius is filled in per tier by
            // SetThrowValues.
            waterFormEffectOverride = new ParticleSystemOverride()
            {
                startSpeed = -40f,
                startLifetime = 0.15f,
            };

            // Ultimate-only move speed override, added in SetThrowValues and removed in OnExit.
            moveSpeedMod = new NumVarStatMod(skillID, 6f, 10, VarStatModType.Override);
            waterRingEffectOverride = new ParticleSystemOverride();
        }

        public override string OnEnterAnimStr
        {
            get
            {
                return isUltimate ? "JumpSpin" : parent.JumpAnimStr;
            }
        }

        public override void SetThrowValues()
        {
            if (isUltimate)
            {
                // Used while FixedUpdate moves the player along the aim during the ultimate spin.
                parent.movement.moveSpeedStat.AddMod(moveSpeedMod);

                jumpHeight = 4.75f;
                jumpTime = 0.5f;
                atkLevel = 4;
                atkCount = 20;
                atkRadius = 4f;

                spriteScale = Vector3.one;
                holdOffset = Vector3.up * 1.25f;
            }
            else if (IsEmpowered)
            {
                jumpHeight = 3.625f;
                jumpTime = 0.45f;
                atkLevel = 2;
                atkCount = 12;
                atkRadius = 3f;

                spriteScale = Globals.ScaleVec0p75;
                holdOffset = Vector3.up * odPauseValue;
            }
            else
            {
                jumpHeight = 3f;
                jumpTime = 0.35f;
                atkLevel = 2;
                atkCount = 10;
                atkRadius = 2.5f;

                spriteScale = Globals.ScaleVec0p75;
                holdOffset = Vector3.up * 0.5f;
            }

            base.SetThrowValues();
            // The opening hit and form-effect radius is 1.325 × atkRadius: base 2.5 gives 3.3125,
            // empowered 3 gives 3.975, ultimate 4 gives 5.3. The ring effect uses 90% of that.
            initialAtkRadius = atkRadius * 1.325f;
            waterFormEffectOverride.radius = initialAtkRadius;
            waterRingEffectOverride.radius = initialAtkRadius * 0.9f;
        }

        // Player update is called when it's running this function
        public override void LateUpdate()
        {
            // Does anything only while a water ball exists, that is, during the spin.
            if (currentWB == null) { return; }

            // The ball follows the player's attack origin plus the tier's holdOffset.
            currentWB.transform.position = parent.attackOriginTrans.position + holdOffset;
            parentThrow.targetPosition = parent.transform.position; // Prevent early scolling on the collider
        }

        public override void ToggleObjects(bool status)
        {
            base.ToggleObjects(status);

            // The floor contact swap happens only in ultimate, and only when the player has a
            // floor contact.
            if (!isUltimate || parent.floorContact == null) { return; }
            if (!status)
            {
                // While objects are hidden, a clone of the floor contact stays active on the
                // IgnoreEnemyAllyFloorContact layer, and the throw stops updating the real contact
                // and line-lerping its position.
                tempFloorContact = Instantiate(parent.floorContact.gameObject, parent.floorContact.transform.position, Quaternion.identity, parent.floorContact.transform.parent);
                tempFloorContact.name = "TempFloorContact";
                tempFloorContact.SetActive(true); // Override the setactive to true from LateUpdate in Player.cs
                tempFloorContact.layer = LayerMask.NameToLayer("IgnoreEnemyAllyFloorContact");

                parentThrow.ignoreLineLerpPosition = true;
                parentThrow.updateFloorContact = false;
            }
            else if (tempFloorContact != null)
            {
                // Restoring objects destroys the clone and hands floor contact updates and line
                // lerp back to the throw.
                Destroy(tempFloorContact);
                parentThrow.ignoreLineLerpPosition = false;
                parentThrow.updateFloorContact = true;
            }
        }

        // Start is called before the first frame update
        public override void OnEnter()
        {
            base.OnEnter();

            #region Init Vars
            curPos = parent.transform.position;

            // Ignore enemy colliders when doing this state. Players may throw through enemies and avoid being hit.
            parent.ToggleEnemyFloorCollisions(false);

            // Opening level 1 circle hit at the start point, using the wider initialAtkRadius.
            PoolManager.GetPoolItem<AttackGeneric>().CircleAttack(curPos, parent.skillCategory, skillID, 1, isUltimate, initialAtkRadius);

            atkStarted = false;
            atkDone = false;
            throwPaused = false;
            skipAnimRefresh = false;
            slamQueued = false;
            slamFirstFrame = false;

            #endregion

            parent.anim.PlayDirectional(OnEnterAnimStr, -1, animStartTime);

            SoundManager.PlayWithDistAndSPR("StandardJump", startPosition, 1f);
            SoundManager.PlayWithDistAndSPR("AquaBeamStart", startPosition, 0.9f);

            // Emit effect
            waterFormEffect = PoolManager.GetPoolItem<ParticleEffect>("WaterFormEffect");
            waterFormEffect.Emit((isUltimate ? 80 : 40), curPos, waterFormEffectOverride);
            // Play is given atkStartThreshold × jumpTime (0.6 × 0.35 = 0.21 in the base tier)
            // along with its count and override; Update clears the effect when the spin starts.
            waterFormEffect.Play(80, curPos, waterFormEffectOverride, atkStartThreshold * jumpTime);

            PoolManager.GetPoolItem<ParticleEffect>("WaterRingEffect").Emit(100, curPos, waterRingEffectOverride);
            PoolManager.GetPoolItem<ParticleEffect>("WaterTwirlFormEffect").Emit(1, curPos); //Waterburst
        }

        public override void FixedUpdate()
        {
            // Works only during the spin: the throw is falling, a ball is present, and the final
            // tick has not been reached.
            if (!parentThrow.isFalling || currentWB == null || atkDone) { return; }

            // In ultimate, the player drifts along the aim that Update re-reads each frame of the
            // spin.
            if (isUltimate && currentWB.movement != null)
            {
                parent.movement.moveVector = inputVector;
                parent.movement.MoveToMoveVector(0f);
            }

            StopwatchState checkState = ChaosStopwatch.CheckInterval(atkStopwatchID, true);
            switch (checkState)
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // skipAnimRefresh flips every tick, so the slam animation restarts on every
                    // other hit.
                    skipAnimRefresh = !skipAnimRefresh;
                    if (skipAnimRefresh) { parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, 0.35f); }
                    // Each tick hits around the player's current position at the tier's atkLevel
                    // and atkRadius.
                    PoolManager.GetPoolItem<AttackGeneric>().CircleAttack(parent.transform.position, parent.skillCategory, skillID, atkLevel, isUltimate, atkRadius);
                    break;
                case StopwatchState.Done:
                    if (isUltimate) { GetInputVector(true, false, true); } // Prevent geo drag when ult mode starts
                    // Resuming the throw starts the descent; clearing throwPaused keeps OnExit
                    // from resuming it a second time.
                    parentThrow.ResumeThrow();
                    throwPaused = false; // Needed here in order to start the falling phase of the throw.

                    parent.anim.PlayDirectional(parent.FallAnimStr, -1, animStartTime);
                    atkDone = true;

                    // The explosion is emitted at the ball before it is destroyed. Afterwards the
                    // ball compares equal to null, which ends LateUpdate's tracking.
                    PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, currentWB.transform.position);

                    if (currentWB != null) { Destroy(currentWB.gameObject); }
                    if (spinAudio != null) { spinAudio.Stop(); }
                    break;
            }
        }
        
        // Update is called once per frame
        public override void Update()
        {
            curPos = parent.transform.position; //Alternative to not have to update every attack frame.

            if (!hasLanded)
            {
                // In ultimate, the aim is re-read every frame of the spin and feeds FixedUpdate's
                // movement.
                if (isUltimate && atkStarted) { inputVector = GetInputVector(); }

                // The spin starts once, when the falling throw is at least 60% complete.
                if (!atkStarted && parentThrow.isFalling && parentThrow.PercentComplete >= atkStartThreshold)
                {
                    #region Init
                    atkStarted = true;
                    // The stopwatch is given atkInterval and atkCount (0.08 and 10 in the base
                    // tier); FixedUpdate polls it by this ID.
                    atkStopwatchID = ChaosStopwatch.Begin(0f, true, atkInterval, atkCount);
                    parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);
                    // Pausing the throw holds the jump for the spin; throwPaused tells OnExit to
                    // resume it if the state ends early.
                    parentThrow.PauseThrow();
                    throwPaused = true;
                    #endregion

                    #region Init Water Ball
                    currentWB = ChaosInst<WaterBallProjectile>(WaterBallProjectile.Prefab, parent.attackOriginTrans.position + holdOffset);
                    // Colliders and the component are disabled, so the ball is only a visual that
                    // LateUpdate positions.
                    currentWB.EnableColliders(false);
                    currentWB.enabled = false;
                    currentWB.projectileSprite.transform.localScale = spriteScale;
                    currentWB.projectileSpriteRenderer.enabled = true;
                    currentWB.InitParticleSystem();
                    currentWB.partSysShapeMod.radius = atkRadius;
                    // After starting the idle animation, the ball is mirrored on X when facing
                    // right, except when facing down.
                    currentWB.anim.Play("IdleLarge", -1, 0f);

                    if (parent.isFacingRight && parent.facingDirection != FacingDirection.Down)
                        currentWB.transform.localScale = Globals.Vector3NegativeX;
                    #endregion

                    #region Stop / empty water ring
                    // The form effect started in OnEnter is cleared as the ball appears.
                    waterFormEffect.ClearAll();
                    waterFormEffect.Stop();
                    #endregion

                    PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, curPos + Vector2.up * jumpHeight * .725f, null, Globals.GetRotationVector(Vector3.up));
                    PoolManager.GetPoolItem<WaterDropEmitter>().Emit(30, curPos + Vector2.up * jumpHeight * .8f, WaterDropEmitter.LargeWaterExplosionOverride);
                    SoundManager.PlayAudioWithDistance("AquaVortex", startPosition);
                    // The looping spin sound is kept so FixedUpdate or OnExit can stop it.
                    spinAudio = SoundManager.PlayAudioWithDistance("WaterLoop", curPos, null, 24f, -1f, Random.Range(0.85f, 0.95f));
                    CameraController.ShakeCamera(0.3f);
                }

                // While airborne, Update never reaches base.Update.
                return;
            }
            else if (slamQueued)
            {
                // The landing slam spans two frames: the animation first, the hit on the next
                // frame.
                if (slamFirstFrame)
                {
                    slamFirstFrame = false;

                    parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);
                }
                else
                {
                    slamQueued = false;

                    // Final level 3 circle hit at the landing point with the tier's atkRadius.
                    PoolManager.GetPoolItem<AttackGeneric>().CircleAttack(curPos, parent.skillCategory, skillID, 3, isUltimate, atkRadius);

                    CameraController.ShakeCamera(0.4f);
                    PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(
                        parent.attackOriginTrans.position, 
                        string.Empty, 
                        0f, 
                        default, 
                        1f, 
                        atkRadius * 0.25f, 
                        Vector3.up);

                    SoundManager.PlayWithDistAndSPR("DelugeBomb", curPos, 1f);
                }
            }
            else
            {
                // base.Update runs only once the slam has been dealt.
                base.Update();
                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            // Cleans up after an exit before the spin ended: ball, paused throw, effect and audio.
            if (currentWB != null) { Destroy(currentWB.gameObject); }
            if (throwPaused) { parentThrow.ResumeThrow(); }
            if (waterFormEffect != null) { waterFormEffect.Stop(); }
            if (spinAudio != null) { spinAudio.Stop(); }

            // Matches the ultimate-only AddMod in SetThrowValues; the enemy floor collisions
            // disabled in OnEnter come back for every tier.
            if (isUltimate) { parent.movement.moveSpeedStat.RemoveMod(moveSpeedMod); }
            parent.ToggleEnemyFloorCollisions(true);
        }

        public override void OnLanding()
        {
            base.OnLanding();

            slamQueued = true;
            slamFirstFrame = true;
            // Airborne status ends at touchdown, and slamQueued makes the next Update frames run
            // the slam.
            parent.airborneStat.RemoveMod(airborneStatMod);
        }
    }
    #endregion
}
