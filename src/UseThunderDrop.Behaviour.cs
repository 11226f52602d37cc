using System.Collections;
using UnityEngine;
using Chaos.ArrayExtensions;
using Chaos.AnimatorExtensions;

///"Molten Strike"
public partial class Player : Entity
{
    public partial class UseThunderDrop : BaseJumpState
    {
        public static string staticID = "UseThunderDrop";

        public override void OnEnter()
        {
            //Store Player's position on entering attack state.
            BaseOnEnter();
            base.ExecuteSkill();
            //Sets jump direction.
            inputVector = GetInputVector(true, true, false);
            //If set jump direction is zero, set it to random.
            if(inputVector == Vector2.zero || (parent.inputDevice.IsMouseAim && parent.inputDevice.GetSqMouseDist < 5))
            {
                // No usable aim (no input, or the mouse within a squared distance of 5) picks a
                // random direction but with zero range, so the drop lands on the start position.
                inputVector = Random.insideUnitCircle.normalized;
                jumpRange = 0;
            }
            //Else, set jump range.
            else jumpRange = 5.5f;
            //Sets start position.
            startPosition = parent.transform.position;
            //Sets drop position.
            dropPosition = Globals.GetSafeLinecastVector(startPosition, inputVector, jumpRange, ChaosCollisions.layerAllWallAndObst);
            //Changes rendering.
            parent.spriteRenderer.sortingLayerName = "UI";
            //Sets landing status.
            hasLanded = false;
            //Prevents player from colliding with anything.
            collidersEnabled = false;
            //Listens to events calls for object landing.
            parentThrow.onLandingEventHandlers -= OnLanding;
            // Removing before adding keeps exactly one OnLanding subscription when the state is
            // re-entered, so landing logic never runs twice per drop.
            parentThrow.onLandingEventHandlers += OnLanding;
            //Sets drop waiting time on delay time.
            landingStopwatch.SetDelay(landingDelay);

            //Plays animation.
            PlayAnim(0.5f);
            //Starts move stopwatch.
            moveStopwatch.IsRunning = true;
            // These flags drive the phase order: move lerp, then throw and fall, then landing,
            // then a two-frame attack. They must be reset on every entry.
            moveCompleted = false;
            dropStarted = false;
            attackQueued = false;
            attackFirstFrame = true;
            SetThrowValues();
            //Plays lightning field effect at drop position.
            lightningField = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
            // The field marks the drop point for the whole approach and is stopped in OnLanding
            // once the player lands.
            lightningField.Play(30, dropPosition, new ParticleSystemOverride {radius = 1.5f});

            //Hides object and attaches it on parent.
            ToggleObjects(false);

            // A strike is also spawned at the start point, so the leap visibly leaves from where
            // the player stood.
            Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition: startPosition);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, parent.attackOriginTrans.position);
        }

        public override void Update()
        {
            //If entering stuff is not completed, return.
            if (!moveCompleted) return;
            //If not landed.
            if (!hasLanded)
            {
                //If haven't dropped, set drop position to current position.
                //Filter for double "OnLanding" call.
                if (!dropStarted)
                {
                    // The hero stays hidden while rising and reappears only once the throw starts
                    // falling. dropStarted makes this happen once per jump.
                    if (parentThrow.isFalling)
                    {
                        dropStarted = true;
                        ToggleVisuals(true);
                        PlayAnim(0.2f);
                        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(
                            10, parent.spriteRenderer.transform.position, sortYOffset: -jumpHeight);
                    }
                }
            }
            //Checks if landing script is completed.
            else if(attackQueued)
            {
                // The burst is deferred by one frame after landing. The first frame only restarts
                // the animation at 0.375, and the next frame creates the damage.
                if (attackFirstFrame)
                {
                    attackFirstFrame = false;
                    PlayAnim(0.375f);
                }
                else
                {
                    attackQueued = false;
                    // Damage is centred on dropPosition rather than the current transform, so it
                    // always matches the marked field.
                    LightningBurst.CreateBurst(dropPosition, parent.skillCategory, skillID, 1, 3, isUltimate);
                    //Instantiate visual stuff.
                    CameraController.ShakeCamera(1f);
                    SoundManager.PlayAudioWithDistance("ThunderClap", dropPosition, null, 24, -1, 1);
                    Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition: dropPosition);
                    if (IsEmpowered)
                    {
                        // Powered-up forms add a second, delayed blast on the same spot, using
                        // attack index 2.
                        currentTB = this.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, givenPosition: dropPosition);
                        currentTB.SetSkillData(parent.skillCategory, skillID, 2, isUltimate);
                        currentTB.delayTime = odPauseValue;
                    }
                }
            }
            //Check animations.
            else
            {
                base.Update();
                //Slightly changes again after landing animation is completed.
                if (landingStopwatch.IsRunning)
                {
                    // Once the landing delay is running, the animation is held at 0.6 so it does
                    // not play past the landing pose.
                    if (parent.anim.AnimPlayed(0.6f)) PlayAnim(0.6f);
                }
            }
        }

        public override void FixedUpdate()
        {
            //If player entering stuff is not completed.
            if (!moveCompleted)
            {
                //Lerp on moving.
                moveLerpValue = moveStopwatch.TimePercentage;
                // The approach is driven by position, not physics, so it takes exactly
                // moveStopwatch's duration whatever the distance. A zero range simply stays in
                // place.
                parent.rigidbody2D.MovePosition(Vector2.Lerp(
                    startPosition, dropPosition, moveLerpValue));
                //Check if lerping is completed.
                if (moveLerpValue >= 1)
                {
                    //Stop setting position and init throw.
                    moveCompleted = true;
                    InitThunderDrop();
                }
                // After the approach, movement belongs to the throw script, so this state no
                // longer sets the position.
                return;
            }
        }

        public override void OnLanding()
        {
            //Similar to other "UseJump" states, but validates "Empowered" state first.
            base.OnLanding();
            attackQueued = true;
            // The airborne modifier and the fall-prevention collider are restored here, which is
            // why landing must always fire this handler.
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
            if(lightningField != null)
            {
                lightningField.Stop();
                lightningField = null;
            }
        }

        public override void ToggleObjects(bool givenStatus)
        {
            base.ToggleObjects(givenStatus);
            ToggleVisuals(givenStatus);
        }

        private void ToggleVisuals(bool givenStatus)
        {
            parent.spriteRenderer.gameObject.SetActive(givenStatus);
            parent.shadowSprite.gameObject.SetActive(givenStatus);
            parent.spriteTrail.Toggle(givenStatus && parent.overdriveReady);
        }

        #region Thunder Drop
        /// <summary>
        /// The throw starts and ends at dropPosition, so the jump is purely vertical after the
        /// horizontal lerp.
        /// </summary>
        private void InitThunderDrop()
        {
            //Set position back on fixed, so player doesn't slides into the ground.
            parent.transform.position = dropPosition;
            //Apply throw method.
            parentThrow.ThrowToTargetVector(dropPosition);

            //Coroutine for ultimate effect.
            //Starts a coroutine to build the javelin attacks.
            if (isUltimate) parent.StartCoroutine(CreateThunderField(dropPosition));
        }

        private void PlayAnim(float givenTime)
        {
            parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: givenTime);
        }

        private IEnumerator CreateThunderField(Vector2 givenPosition)
        {
            // 12 intervals of 0.0625s give twelve javelins over about 0.75s.
            int ultStopwatchID = ChaosStopwatch.Begin(0f, true, 0.0625f, 12);
            int ultCounter = 0;
            bool ultInProgress = true;
            int[] ultArr = new int[]{0, 1, 2, 3, 4, 5};
            ultArr.Shuffle();
            while(ultInProgress)
            {
                switch(ChaosStopwatch.CheckInterval(ultStopwatchID))
                {
                    case StopwatchState.Ready:
                        // The first six javelins use the odd slots of a 12-point circle at radius
                        // 2, in shuffled order. The last six use a 6-point circle at radius 3,
                        // reusing the same shuffle through modulo 6. That gives two rings whose
                        // angles interleave.
                        if(ultCounter < 6)
                        {
                            CreateThunderJavelin(Globals.GetSafeLinecastVector(givenPosition,
                                Globals.GetCirclePositionVector(12, ultArr[ultCounter] * 2 + 1), 2f, ChaosCollisions.layerAllWallAndObst));
                        }
                        else
                        {
                            CreateThunderJavelin(Globals.GetSafeLinecastVector(givenPosition,
                                Globals.GetCirclePositionVector(6, ultArr[ultCounter % 6]), 3f, ChaosCollisions.layerAllWallAndObst));
                        }
                        ultCounter++;
                        break;
                    case StopwatchState.Done:
                        ultInProgress = false;
                        break;
                }
                yield return null;
            }
        }

        private void CreateThunderJavelin(Vector2 givenPosition)
        {
            currentTJ = this.ChaosInst<ThunderJavelin>(ThunderJavelin.Prefab, givenPosition: givenPosition);
            currentTJ.baseFlightTime = 0.0625f;
            currentTJ.delayTime = 0.25f;
            currentTJ.landRadius = 3;
            currentTJ.useSecondaryBurst = false;
            currentTJ.playAudio = false;
            // The landing target is jittered by up to one unit, so javelins from the same slot
            // never stack exactly.
            currentTJ.InitJavelin(parent.skillCategory, skillID, 3, isUltimate, parent.throwScript.throwHeight,
                0, givenPosition + Random.insideUnitCircle);
        }
        #endregion
    }
}
