/*
 * Defines player skill states nested in Player, each a SkillState or projectile-based state that
 * the player's FSM enters, updates and exits. Constructors set animation timings and behaviour
 * flags. SetEmpowered swaps numeric tunings, and OnEnter resets per-cast flags and spawns prefab
 * instances through ChaosInst or CreateProjectile. ExecuteSkill fires or advances the skill, and
 * OnExit releases whatever the state still references. Multi-phase states such as the shield
 * charge and spin return early from ExecuteSkill until a stopwatch or flag changes, so they depend
 * on ExecuteSkill being called again. Every state reads shared context from its base class: parent
 * (the Player), inputVector, IsEmpowered and isUltimate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using System.Collections.Generic;
using Rewired;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
	// ------------------------- SKILLS ------------------------- //
   public partial class UseShatterStone: SkillState
   {
      /// <summary>
      /// The new modifier hides the base static of the same name, so each state carries its own ID
      /// string.
      /// </summary>
      public static new String staticID = "UseShatterStone";

      /// <summary>
      /// StartSkillPrep compares ultCounter with this value: when they are equal, the cast uses the
      /// kick animation and burst level 3.
      /// </summary>
      private static new int ultShatterCount = 3;

      /// <summary>
      /// Resets the kick and summon flags, picks the animation and kick delay, then spawns one
      /// stone and configures its attack, burst and floor-crack effect.
      /// </summary>
      private void StartSkillPrep()
      {
         // The aim point is two units along inputVector, and Globals resolves the final spawn
         // point from a linecast against every collision layer.
         spawnPosition = Globals.GetLinecastVector(parent.transform.position, (Vector2)parent.transform.position + inputVector * 2, ChaosCollisions.layerAll);
         kickDelayComplete = false;
         // A non-ultimate cast always kicks. An ultimate kicks only when ultCounter equals
         // ultShatterCount (3), and otherwise uses the next-hand animation.
         animString = !isUltimate || ultShatterCount == ultCounter ? parent.KickAnimStr : parent.NextHandAnimStr;
         // The delay is 0.08s for an ultimate with ultCounter above 0. It is 0.0625s for a normal
         // cast or an ultimate at counter 0.
         kickStopwatch.SetDelay(isUltimate && ultCounter > 0 ? 0.08f : 0.0625f);
         summonComplete = false;

         currentSS = ChaosInst<ShatterStone>(ShatterStone.Prefab, spawnPosition);
         currentSS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
         // Knockback is forced along the cast direction rather than derived from where the stone
         // touches a target.
         currentSS.attack.knockbackOverwriteVector = inputVector;

         if (IsEmpowered)
         {
            currentSS.burstScale = 3.25f;
         }

         if (isUltimate)
         {
            // For an ultimate, counter 3 gives level 3 and any other counter gives level 4. A
            // normal cast gives 3 when empowered and 2 otherwise.
            currentSS.burstLevel = ultCounter == ultShatterCount ? 3 : 4;
         }
         else
         {
            currentSS.burstLevel = IsEmpowered ? 3 : 2;
         }

         PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, spawnPosition);
         SoundManager.PlayWithDistAndSPR("SummonRock", spawnPosition, 1);
      }
   }

   /// <summary>
   /// A dash attack in phases: the shield forms for 0.15s, then the dash runs for 0.1s, then an
   /// explode delay passes and the explosion finishes the skill. The player's shield value is
   /// raised for the duration and restored afterwards.
   /// </summary>
   public class UseShieldCharge: SkillState
   {
      public static new String staticID = "UseShieldCharge";

        private ShieldCharge currentSC;

        private bool dashStarted;
        private bool dashCompleted;

        /// <summary>
        /// Holds the shield value captured at entry. shieldOriValSet records that ExecuteSkill
        /// already restored it, so OnExit does not restore it a second time.
        /// </summary>
        private int shieldOriginalValue;
        private bool shieldOriValSet;
        /// <summary>
        /// Once this is true, ExecuteSkill stops offering CancelToDash, so the explosion can no
        /// longer be cancelled.
        /// </summary>
        private bool explodeStarted;
      /// <summary>
      /// Set by OnTargetHit. A hit lengthens the explode delay from 0.1s to 0.15s.
      /// </summary>
      private bool targetHit;

        /// <summary>
        /// ExecuteSkill does nothing while this 0.15s forming window runs.
        /// </summary>
        private ChaosQuickStopwatch formStopwatch = new ChaosQuickStopwatch(0.15f);
        private float dashVelocity = 75;
        /// <summary>
        /// At 75 units/s for 0.1s the dash covers roughly 7.5 units, or about 9 when empowered at
        /// 90. FixedUpdate stops movement when this timer ends.
        /// </summary>
        private ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(0.1f);

      /// <summary>
      /// These defaults match the non-empowered branch of SetEmpowered.
      /// </summary>
      private int shieldIncrease = 50;
      private int explodeAtkLevel = 3;
      private ChaosQuickStopwatch explodeStopwatch = new ChaosQuickStopwatch(0.125f);

      public UseShieldCharge(FSM parentFSM, Player parentEnt): base(staticID, parentFSM, parentEnt)
        {
            isMovementSkill = true;
            isMeleeSkill = true;

            SetAnimTimes(0.25f, 0.2f, 0.5f, 0.6f, odPauseValue);
        }

      /// <summary>
      /// Both branches assign all three values, so turning empowerment off restores the defaults
      /// exactly.
      /// </summary>
      public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
      {
         base.SetEmpowered(givenStatus, givenMod);

         if (IsEmpowered)
         {
            shieldIncrease = 75;
            dashVelocity = 90;
            explodeAtkLevel = 4;
         }
         else
         {
            shieldIncrease = 50;
            dashVelocity = 75;
            explodeAtkLevel = 3;
         }
      }

        public override String OnEnterAnimStr { get { return parent.BackhandAnimStr; } }
      public override void OnEnter() 
        {
            base.OnEnter();

            // Collisions with enemy floor layers stay off for the whole state. OnExit turns them
            // back on.
            parent.ToggleEnemyFloorCollisions(false);
            parent.movement.EndMovement();
            parent.movement.moveVector = inputVector;

            dashStarted = false;
            dashCompleted = false;

            // The original value must be captured before the increase of 50, or 75 when empowered,
            // so the exact prior value can be put back later.
            shieldOriginalValue = parent.health.CurrentShieldValue;
            parent.health.CurrentShieldValue += shieldIncrease;
            shieldOriValSet = false;

            // The shield spawns immediately but does not attack until the dash phase turns attack
            // status on.
            CreateShield();
            explodeStarted = false;
            targetHit = false;

            formStopwatch.IsRunning = true;
        }

        /// <summary>
        /// Each call runs exactly one branch, and the else-if order defines the phase sequence:
        /// forming, optional cancel, dash start, sliding, explode start, then explosion and base
        /// completion.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (formStopwatch.IsRunning)
            {
                return;
            }
            else if (!explodeStarted && CancelToDash())
            {
                return;
            }
            else if (!dashStarted)
            {
                dashStarted = true;
                dashStopwatch.IsRunning = true;
                // The velocity is set directly on the rigidbody. It is cleared when FixedUpdate
                // calls EndMovement after the dash timer.
                parent.rigidbody2D.velocity = inputVector * dashVelocity;
                if (currentSC != null)
                {
                    currentSC.SetAttackStatus(true);
                }

                SoundManager.PlayAudioWithDistance("EarthCrumble", (Vector2)parent.transform.position, null, 24.0f, -1.0f, 1.1f);
            }
            else if (!dashCompleted)
            {
                // The slide animation keeps playing until FixedUpdate sets dashCompleted.
                parent.anim.PlayDirectional(parent.SlideAnimStr);
            }
            else if (!explodeStarted)
            {
                explodeStarted = true;

                // The explode delay is 0.15s after a hit and 0.1s otherwise. The shield's attack
                // is switched off so it cannot hit during the wait.
                explodeStopwatch.SetDelay(targetHit ? 0.15f : 0.1f, false, true);
            if (currentSC != null)
            {
               currentSC.SetAttackStatus(false);
            }
         }
            else if (!explodeStopwatch.IsRunning)
            {
                // ResetShield with its default argument explodes the shield at explodeAtkLevel and
                // then drops the reference, which makes the later OnExit reset a no-op.
                ResetShield();
                PlayExplodeAnim();

                // The shield value is restored here, and the flag is set so OnExit does not repeat
                // it.
                parent.health.CurrentShieldValue = shieldOriginalValue;
                shieldOriValSet = true;

                base.ExecuteSkill();
            }
        }

        /// <summary>
        /// Detects the end of the dash timer in the physics step. The dashCompleted guard makes
        /// this fire once per cast.
        /// </summary>
        public override void FixedUpdate()
        {
            if(dashStarted && !dashCompleted && !dashStopwatch.IsRunning)
            {
                dashCompleted = true;
                parent.movement.EndMovement();
            }
        }

        public override void OnExit() 
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);

            // On exit the shield is reset without exploding. This does nothing if the explosion
            // already cleared currentSC.
            ResetShield(false);
            // The original shield value is restored unless ExecuteSkill already did so, or the
            // next state's name contains "Hurt" or "Dead". In those two cases the raised value is
            // left in place.
            if (!shieldOriValSet && !fsm.nextStateName.Contains("Hurt") && !fsm.nextStateName.Contains("Dead")) 
            {
                parent.health.CurrentShieldValue = shieldOriginalValue;
            }
         }

        /// <summary>
        /// Vertical facing uses the backhand animation and horizontal facing uses the PBAoE
        /// animation. Both start at normalized time givenTime (0.25 by default).
        /// </summary>
        private void PlayExplodeAnim(float givenTime = 0.25f) 
        {
            if (parent.facingDirection == FacingDirection.Up || parent.facingDirection == FacingDirection.Down)
            {
                parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, givenTime);
            }
            else
            {
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, givenTime);
            }
        }

      private void CreateShield()
      {
         // Spawns the shield one unit ahead of the attack origin and makes it follow that
         // transform, so it travels with the player during the dash.
         currentSC = ChaosInst<ShieldCharge>(ShieldCharge.Prefab, (Vector2)parent.attackOriginTrans.position + inputVector);
         currentSC.followTrans = parent.attackOriginTrans;
         currentSC.atkVector = inputVector;
         currentSC.SetAttackVars(parent.skillCategory, skillID);
         currentSC.attack.knockbackOverwriteVector = inputVector;
         // Removing the handler before adding it guarantees that OnTargetHit is subscribed exactly
         // once on this attack.
         currentSC.attack.entityCollisionEventHandlers -= OnTargetHit;
         currentSC.attack.entityCollisionEventHandlers += OnTargetHit;
      }

      private void ResetShield(bool explodeStatus = true)
      {
         if (currentSC == null)
         {
            return;
         }

         // The handler is unsubscribed first so no collision after the reset can reach
         // OnTargetHit.
         currentSC.attack.entityCollisionEventHandlers -= OnTargetHit;
         if (explodeStatus)
         {
            currentSC.ExplodeShield(explodeAtkLevel);
         }
         else
         {
            currentSC.Reset();
         }
         currentSC = null;
      }

      /// <summary>
      /// Reacts only to the first hit on a non-null entity that is not a Destructible. Later hits
      /// return early because targetHit is already set.
      /// </summary>
      private void OnTargetHit(Entity givenEnt)
      {
         if (targetHit || givenEnt == null || givenEnt is Destructible)
         {
            return;
         }
         targetHit = true;
         // Cancels the current dash movement and then calls MoveToMoveVector(1) along the
         // moveVector that OnEnter set.
         parent.movement.EndMovement();
         parent.movement.MoveToMoveVector(1);
      }
   }

   public class UseShockBoomerang: ProjectileAttackState
   {
      public static new String staticID = "UseShockBoomerang";

      private ShockBoomerang currentSB;

      public UseShockBoomerang(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
      {
            SetAnimTimes(0.1f, 0.2f, 0.25f, 0.55f, odPauseValue);
        }

      /// <summary>
      /// Calls base.ExecuteSkill first, then creates one boomerang bound to the attack origin and
      /// fires it along inputVector with the "StandardThrow" sound.
      /// </summary>
      public override void ExecuteSkill()
      {
            base.ExecuteSkill();

         currentSB = (ShockBoomerang)CreateProjectile(ShockBoomerang.Prefab, null, null, null);
            currentSB.Init(parent.attackOriginTrans, IsEmpowered);

         FireProjectile(currentSB, inputVector, true, 0, 0, "StandardThrow");
         CameraController.ShakeCamera(0.125f);
        }
    }

   public class UseShockDragon: ProjectileAttackState
   {
      public static new String staticID = "UseShockDragon";

      private Vector2 spawnPosition;
      private ShockDragon currentSD;

      public UseShockDragon(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
      {
         // These are only constructor defaults, because OnEnter sets both flags again on every
         // cast.
         hasSignatureVariant = true;
         allowSelfTransition = true;
         allowRepeating = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.55f, odPauseValue);
         InitChargeSkillSettings(2, 0, skillData, this);
        }

        public override String OnEnterAnimStr { get { return isUltimate ? parent.GSlamAnimStr: base.OnEnterAnimStr; } }
        public override void OnEnter()
        {
            base.OnEnter();
            if (isUltimate)
            {
                // An ultimate starts the cooldown with 99 and blocks repeating or self-transition.
                // Normal casts re-enable both flags, since the fields persist between casts.
                StartCooldownTimer(99);
                allowSelfTransition = false;
                allowRepeating = false;
            }
            else
            {
                allowSelfTransition = true;
                allowRepeating = true;
            }
        }

      public override void ExecuteSkill()
      {
         base.ExecuteSkill();

         CameraController.ShakeCamera(0.2f);
         // The origin is captured once so the forward dragon and all seven extra ultimate dragons
         // share the same centre.
         spawnPosition = parent.attackOriginTrans.position;
         CreateDragon(inputVector);
         if (isUltimate)
         {
            // An ultimate adds seven dragons (iter 1–7) to the forward one at index 0, for eight
            // in total. Each direction comes from GetRotatedCircleVector with count 8.
            for (int iter = 1; iter < 8; iter++)
            {
               CreateDragon(Globals.GetRotatedCircleVector(8, iter, inputVector), iter);
            }
         }
      }

      private void CreateDragon(Vector2 givenVector, int givenIndex = 0)
      {
         // Each dragon spawns one givenVector length from the shared origin. currentSD is
         // overwritten on every call, so it only references the last dragon.
         currentSD = (ShockDragon)CreateProjectile(ShockDragon.Prefab, spawnPosition + givenVector);
         currentSD.Init(givenVector, currentLevel, givenIndex, !parent.forehandAnimPlayed, IsEmpowered, isUltimate, parent.playerSummonsList);
      }
   }

   public class UseShockLace: SkillState
   {
      public static new string staticID = "UseShockLace";

      public UseShockLace(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
      {
            SetAnimTimes(0, 0.2f, 0.1f, 0.6f, 0.8f);
        }

      public override String OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }
      /// <summary>
      /// Spawns a lace at a linecast-limited point up to 3 units along inputVector, checked against
      /// walls and obstacles, then sizes it by empowerment.
      /// </summary>
      public override void ExecuteSkill()
      {
            base.ExecuteSkill();

         ShockLace curLace = ChaosInst<ShockLace>(ShockLace.Prefab, Globals.GetSafeLinecastVector((Vector2)parent.transform.position, inputVector, 3.0f, ChaosCollisions.layerAllWallAndObst));
         curLace.SetSkillInfo(parent.skillCategory, skillID, inputVector);
         if (IsEmpowered)
         {
            // Empowered uses 12 attacks at 0.2s intervals, giving 2.4s of intervals in total, over
            // 12 nodes with radius 4.5. Normal uses 8 at 0.25s, giving 2.0s, over 9 nodes with
            // radius 4.0.
            curLace.nodeCount = 12;
            curLace.atkRadius = 4.5f;
            curLace.atkCount = 12;
            curLace.atkInterval = 0.2f;
         }
         else
         {
            curLace.nodeCount = 9;
            curLace.atkRadius = 4.0f;
            curLace.atkCount = 8;
            curLace.atkInterval = 0.25f;
         }

         CameraController.ShakeCamera(0.25f);
      }

   }

   public class UseShockLine: ProjectileAttackState
   { 
      public static new string staticID = "UseShockLine";

      private ShockLine currentSL;
      private Vector2 perpendVec;

        public UseShockLine (FSM parentFSM, Player parentEntity) : base (staticID, parentFSM, parentEntity)
        {
            // The skill is marked as not a projectile skill even though it fires through
            // ProjectileAttackState helpers.
            isProjectileSkill = false;
            SetAnimTimes(0.15f, 0.2f, 0.25f, 0.6f, 0.8f);
      }

      public override void ExecuteSkill()
      {
            base.ExecuteSkill();

         // Fires one line along inputVector. When empowered, it also fires two lines along both
         // perpendiculars, making a T of three lines.
         CreateShockLine(inputVector);
         if (IsEmpowered)
         {
            perpendVec = Globals.GetPerpendicular(inputVector);
            CreateShockLine(perpendVec);
            CreateShockLine(-perpendVec);
         }

         // currentSL is the last line created: the forward line when normal, or the -perpendVec
         // line when empowered. The hit effect is placed at its position plus one unit along
         // inputVector.
         PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, currentSL.transform.position + (Vector3)inputVector, LightningAuraEffect.SmallLongAuraOverride);
         CameraController.ShakeCamera(0.2f);
      }

      private void CreateShockLine(Vector2 givenVector)
      {
            // Each line is rotated to face its direction and configured with the same speed,
            // expansion, width and flight time before it is fired.
            currentSL = (ShockLine)CreateProjectile(ShockLine.Prefab, null, Globals.GetRotationQuaternion(givenVector), null);
         currentSL.moveSpeed = 32.0f;
         currentSL.expandTime = 0.5f;
         currentSL.endWidth = 3.0f;
         currentSL.flyTime = 2.0f;
         FireProjectile(currentSL, givenVector, true, 0f, 0f, String.Empty);
      }
   }

   /// <summary>
   /// A hold-to-charge nova. A normal cast starts the nova at charge 3 and adds one charge per
   /// chargeTime until the maximum of 5, then detonates it on release. An ultimate instead spawns
   /// four pre-charged novas around the player.
   /// </summary>
   public class UseShockNova: SkillState
   {
      public static new String staticID = "UseShockNova";

      /// <summary>
      /// The gap between these two values, 2, sets the number of charge intervals and scales
      /// calcCastTime.
      /// </summary>
      private static int maxCharge = 5;
        private static int minCharge = 3;

        /// <summary>
        /// Holds the ID of the repeating interval stopwatch that HandleHoldButton polls for Ready
        /// ticks and the final Done state.
        /// </summary>
        private int chargeStopwatchID;
        private float chargeTime = 0.25f;
        private float calcCastTime;
        private bool fullyCharged;
        private String startAnimName;
        /// <summary>
        /// After full charge, this stopwatch paces extra AddCharge calls to one every 0.25s while
        /// the button is held.
        /// </summary>
        private ChaosQuickStopwatch afterChargeStopwatch = new ChaosQuickStopwatch(0.25f);

        private ShockNova currentSN;
        private Vector2 spawnPosition;
        /// <summary>
        /// The array length must match ultCount (4), because the ultimate loops index from 0 to
        /// ultCount - 1.
        /// </summary>
        private ShockNova[] ultNovaArray = new ShockNova[4];
        private const int ultCount = 4;
        private Vector2 ultSpawnOffset;

        public UseShockNova (FSM parentFSM, Player parentEntity) : base (staticID, parentFSM, parentEntity)
      {
            hasSignatureVariant = true;
            // The cooldown is not started on entry. ExecuteSkill starts it, or OnExit does if the
            // skill never executed.
            disableStartCooldown = true;
            isHoldSkill = true;
            SetAnimTimes(0f, 0f, 0.3f, 0.8f, 0.9f);
      }

      public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
      {
         base.SetEmpowered(givenStatus, givenMod);

            // The new charge time takes effect at the next OnEnter, where calcCastTime and the
            // charge stopwatch are built from it.
            chargeTime = IsEmpowered ? 0.15f : 0.25f;
      }

        public override String OnEnterAnimStr 
        { 
            get 
            { 
                return parent.GSlamAnimStr; 
            } 
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The entry animation name is cached so the hold and execute calls replay the same
            // clip.
            startAnimName = OnEnterAnimStr;
            parent.ToggleEnemyFloorCollisions(false);

            spawnPosition = parent.transform.position;

            if (isUltimate)
            {
               fullyCharged = true;

               for (int iter = 0; iter < ultCount; iter++)
               {
                  // For each of the four circle offsets, the nova spawns at 3.5× the offset,
                  // strikes at 2× the offset, and seeds its trail with the raw offset.
                  ultSpawnOffset = Globals.GetCirclePositionVector(ultCount, iter);
                  ultNovaArray[iter] = CreateShockNova(spawnPosition + ultSpawnOffset * 3.5f, false);
                  ultNovaArray[iter].trailSeedVec = ultSpawnOffset;
                  ultNovaArray[iter].centerStrikePosition = spawnPosition + ultSpawnOffset * 2;
               }
            }
            else
            {
               // For example, (5 - 3) × 0.25 gives a 0.5s cast, or 0.3s when empowered with 0.15.
               // The cast bar gets an extra 0.05s.
               calcCastTime = (maxCharge - minCharge) * chargeTime;
               parent.hud.castBar.StartCast(ChaosStopwatch.Begin(calcCastTime + 0.05f), true);

               fullyCharged = false;
               CreateShockNova(spawnPosition);
               // The interval stopwatch ticks every chargeTime for 2 intervals, matching the two
               // charges needed to go from 3 to 5.
               chargeStopwatchID = ChaosStopwatch.Begin(chargeTime, true, chargeTime, maxCharge - minCharge);
            }
        }

        public override void HandleHoldButton()
        {
            // holdReleased becomes true as soon as the skill slot's button is no longer held.
            holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);
            // Replaying the clip at animHoldTime keeps the player frozen in the hold pose.
            parent.anim.PlayDirectional(startAnimName, -1, animHoldTime);

            if(!fullyCharged)
            {
                switch (ChaosStopwatch.CheckInterval(chargeStopwatchID))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        AddCharge();
                        break;
                    case StopwatchState.Done:
                        fullyCharged = true;
                        afterChargeStopwatch.IsRunning = true;
                        break;
                }
            }
            else
            {
                // Once fully charged, the stopwatch restarts each time it stops, so a charge is
                // added every 0.25s for as long as the hold continues.
                if(!afterChargeStopwatch.IsRunning)
                {
                    afterChargeStopwatch.IsRunning = true;
                    AddCharge();
                }
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            StartCooldownTimer(-1);
            parent.anim.Play(startAnimName, -1, animExecTime);

            parent.hud.castBar.EndCast();
            // A normal cast detonates its single nova. In an ultimate the reference is only
            // cleared here, and the loop below detonates the array.
            if (currentSN != null)
            {
                if (!isUltimate)
                {
                    currentSN.Detonate();
                }
                currentSN = null;
            }
            if (isUltimate)
            {
               for (int iter = 0; iter < ultCount; iter++)
               {
                  if (ultNovaArray[iter] != null)
                  {
                     ultNovaArray[iter].Detonate();
                     ultNovaArray[iter] = null;
                  }
               }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);

            parent.hud.castBar.EndCast();
            // Any nova still referenced at exit is stopped instead of detonated. After a normal
            // execute all references are already null, so nothing is stopped.
            if (isUltimate)
            {
               for (int iter = 0; iter < ultCount; iter++)
               {
                  if (ultNovaArray[iter] == null)
                  {
                     continue;
                  }
                  ultNovaArray[iter].StopNova();
                  ultNovaArray[iter] = null;
               }
            }
            else if (currentSN != null)
            {
               currentSN.StopNova();
               currentSN = null;
            }

            // A cast that exits without executing, for example when interrupted, still starts its
            // cooldown.
            if (!skillExecuted)
            {
                StartCooldownTimer(-1);
            }
        }

        private ShockNova CreateShockNova(Vector2 givenPosition, bool useCastCircle = true)
        {
            // currentSN always points to the most recently created nova; in the ultimate that is
            // the last one in ultNovaArray, so it is detonated only through the array.
            currentSN = ChaosInst<ShockNova>(ShockNova.Prefab, givenPosition);
            currentSN.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
         currentSN.isEmpowered = IsEmpowered;

         if (isUltimate)
         {
            // Ultimate novas start full at twice maxCharge (10) with no cast time. A normal nova
            // starts at 3 of 5 and uses calcCastTime.
            currentSN.maxCharge = maxCharge * 2;
            currentSN.currentCharge = maxCharge * 2;
            currentSN.castTime = 0;
            currentSN.useCastingCircle = useCastCircle;
            currentSN.useSparseTrail = true;
         }
         else
         {
            currentSN.maxCharge = maxCharge;
            currentSN.currentCharge = minCharge;
            currentSN.castTime = calcCastTime;
         }
         return currentSN;
      }

        /// <summary>
        /// Does nothing when no nova is referenced, such as after execute or exit.
        /// </summary>
        public void AddCharge()
        {
            if (currentSN != null)
            {
                currentSN.AddCharge(1);
            }
        }
    }

   public class UseShockSpear: ProjectileHoldAttackState
   {
      public static new String staticID = "UseShockSpear";

      private int audioStopwatchID = -1;

      public UseShockSpear(FSM fsm, Player ent): base(staticID, fsm, ent)
      {
            SetAnimTimes(0.0f, 0.2f, 0.25f, 0.6f, 0.8f);
            projectilePrefab = ShockSpear.Prefab;
            holdRange = odPauseValue;
            updateRotation = true;
            recenterOnRelease = false;
        }

      /// <summary>
      /// Empowerment maps to skill level 3, and normal to level 1.
      /// </summary>
      public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
      {
         base.SetEmpowered(givenStatus, givenMod);
         SetSkillLevel(IsEmpowered ? 3 : 1);
      }

      /// <summary>
      /// Uses the projectile created by the base class, adds a burst of six lightning particles at
      /// it and switches on its light.
      /// </summary>
      public override Projectile CreateHoldProjectile()
      {
         base.CreateHoldProjectile();

         PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, currentProjectile.transform.position);
            currentProjectile.projectileLight.SetActive(true);
            return currentProjectile;
      }

      public override void HandleHoldButton()
      {
         // While a spear is held, a crackle sound plays at most once per 0.1s, each time with a
         // random pitch between 1 and 1.25.
         base.HandleHoldButton();
         if (currentProjectile == null)
         {
            return;
         }
         else if (ChaosStopwatch.Check(audioStopwatchID))
         {
            audioStopwatchID = ChaosStopwatch.Begin(0.1f);
            SoundManager.PlayAudioWithDistance("StaticCrackle", currentProjectile.transform.position, null, 24.0f, -1.0f, UnityEngine.Random.Range(1f, 1.25f));
         }
      }

      /// <summary>
      /// Switches the held spear to flying mode before base.ExecuteSkill runs. An empowered spear
      /// also gets 6 ricochets within radius 12. The camera shake happens even when no spear
      /// exists.
      /// </summary>
      public override void ExecuteSkill()
      {
         if (currentProjectile != null)
         {
            ((ShockSpear)currentProjectile).SetMode("Flying");
            if (IsEmpowered)
            {
               currentProjectile.ricochetAmount = 6;
               currentProjectile.ricochetRadius = 12;
            }

            SoundManager.PlayAudioWithDistance("BallLightningEnd", currentProjectile.transform.position, null, 24.0f, -1.0f, 1.2f);

            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(6, currentProjectile.transform.position + (Vector3)inputVector * 1.5f, LightningAuraEffect.SmallMedAuraOverride);
         }
         CameraController.ShakeCamera(0.25f);
         base.ExecuteSkill();
      }
   }

   public class UseShockSpin: SkillState
   {
      public static new string staticID = "UseShockSpin";

        private GameObject spinner;
        private bool spinStarted;
      private bool targetHit;
      /// <summary>
      /// The timer is created once in the constructor and restarted on each entry. ExecuteSkill
      /// waits for its 0.5s to pass.
      /// </summary>
      private ChaosQuickStopwatch skillTimer;
      private float skillTime = 0.5f;

      public UseShockSpin(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
      {
            isMeleeSkill = true;
         skillTimer = new ChaosQuickStopwatch(skillTime);
      }

      public override String OnEnterAnimStr { get { return parent.BackhandAnimStr; } }
      public override void OnEnter()
      {
            base.OnEnter();
            // Entry applies an impulse of 60 along inputVector to lunge the player forward.
            parent.rigidbody2D.AddForce(inputVector * 60, ForceMode2D.Impulse);
            
         targetHit = false;

         spinStarted = false;

         skillTimer.IsRunning = true;
         // The spinner spawns at the hurt box, is rotated to inputVector and follows the hurt box,
         // with its animator running at 1.5× speed.
         spinner = ChaosInst<Transform>(ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockSpin.prefab"), parent.hurtBoxTransform.position, Globals.GetRotationQuaternion(inputVector)).gameObject;
         spinner.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, 1);
         spinner.GetComponentInChildren<Attack>().entityCollisionEventHandlers += OnHit;
         spinner.GetComponent<Animator>().speed = 1.5f;
         spinner.GetComponent<FollowTransform>().followTransform = parent.hurtBoxTransform;
         spinner.GetComponent<Animator>().Play("Spin", -1, 0.1f);
         
         spinner.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, 2);
         spinner.GetComponentInChildren<Attack>().entityCollisionEventHandlers -= OnHit;
         targetHit = true;
         spinStarted = true;
         parent.anim.Play("SpinReverse", -1, 0f);
      }

      /// <summary>
      /// After the 0.5s timer, the skill completes once the spinner is gone or its animator reports
      /// the animation as played.
      /// </summary>
      public override void ExecuteSkill()
      {
         if (skillTimer.IsRunning)
         {
            return;
         }
         else if (spinStarted)
         {
                if (spinner == null || spinner.GetComponent<Animator>().AnimPlayed())
                {
                    base.ExecuteSkill();
                }
         }
         else if (!targetHit)
         {
                base.ExecuteSkill();
                return;
            }
      }

      /// <summary>
      /// The spinner is destroyed on exit so it never outlives the state.
      /// </summary>
      public override void OnExit()
      {
            base.OnExit();
            if (spinner != null)
            {
                Destroy(spinner);
            }
         }

      /// <summary>
      /// Acts only on the first Enemy hit. It lunges toward the enemy with MoveToMoveVector(8),
      /// replays the spin (SpinLarge for an ultimate), raises the attack to level 2 and
      /// unsubscribes itself.
      /// </summary>
      public void OnHit(Entity entity)
      {
         if (targetHit || !(entity is Enemy))
         {
            return;
         }

         parent.movement.EndMovement();
         parent.movement.moveVector = inputVector;
         parent.movement.MoveToMoveVector(8);
         if (isUltimate)
         {
            spinner.GetComponent<Animator>().Play("SpinLarge", -1, 0f);
         }
         else
         {
            spinner.GetComponent<Animator>().Play("Spin", -1, 0f);
         }
         spinner.GetComponentInChildren<Attack>().SetAttackInfo(parent.skillCategory, skillID, 2);
         spinner.GetComponentInChildren<Attack>().entityCollisionEventHandlers -= OnHit;
         targetHit = true;
         spinStarted = true;
         parent.anim.Play("SpinReverse", -1, 0f);
      }
   }

   /// <summary>
   /// Fires a burst of bouncing darts while pushing the player backwards on each shot. Empowerment
   /// shortens the shot delay and modifies the maximum charge count.
   /// </summary>
   public class UseShockVolley: ProjectileChainAttackState
   {
      public static new String staticID = "UseShockVolley";
      private NumVarStatMod empMod;

      public UseShockVolley(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity)
      {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, 0.7f);
         updateInput = false;
         shotDelay = 0.08f;

         // The modifier is created once and keyed by skillID, so SetEmpowered can apply it and
         // later remove it.
         empMod = new NumVarStatMod(skillID, 0.25f, 10, VarStatModType.Multiplicative);
        }

      public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
      {
         base.SetEmpowered(givenStatus, givenMod);
         if (IsEmpowered)
         {
            SetSkillLevel(2);
            shotDelay = 0.06f;
            // Applies the multiplier when empowered and removes it otherwise. chargeCount is then
            // clamped so it never exceeds a smaller new maximum, and the cooldown timer restarts.
            cooldownRef.maxChargeStat.Modify(empMod);
         }
         else
         {
            SetSkillLevel(1);
            shotDelay = 0.08f;
            cooldownRef.maxChargeStat.Modify(empMod, false);
         }
         cooldownRef.chargeCount = Mathf.Min(cooldownRef.MaxChargeCount, cooldownRef.chargeCount);
         StartCooldownTimer(-1, false);
      }

      public override bool IsReady()
      {
         // Requires more than 2 stored charges, so a cast needs at least 3.
         return cooldownRef.chargeCount > 2 && base.IsReady();
      }

      public override String OnHoldAnimStr { get { return parent.NextHandAnimStr; } }

      private ShockDart currentSD;
      private bool firstShot;

      public override void OnEnter()
      {
            base.OnEnter();
         // moveVector points opposite the aim, so each MoveToMoveVector(2) in FireChainProjectile
         // pushes the player back like recoil.
         parent.movement.moveVector = -inputVector;
         CameraController.ShakeCamera(0.25f);
            SoundManager.PlayWithDistAndSPR("StaticCrackle", parent.transform.position, 1);
            firstShot = true;
        }

        public override void FireChainProjectile()
        {
         parent.movement.MoveToMoveVector(2);
         if (firstShot)
            {
               firstShot = false;
            CreateShockDart(parent.attackOriginTrans.position, inputVector);
            }
            else
            {
            parent.anim.PlayDirectional(OnHoldAnimStr, -1, animExecTime);
            // Later shots spread: inputVector × 3 plus a random point in the unit disc,
            // normalized. Because the offset is at most 1 against a length of 3, the spread is at
            // most asin(1/3), about 19.5° from the aim.
            CreateShockDart(parent.attackOriginTrans.position, (inputVector * 3 + UnityEngine.Random.insideUnitCircle).normalized);
            }
      }

      private void CreateShockDart(Vector2 givenPosition, Vector2 givenVector)
      {
         // Each dart spawns one unit along its direction from the attack origin, facing that
         // direction.
         currentSD = (ShockDart)CreateProjectile(ShockDart.Prefab, givenPosition + givenVector, Globals.GetRotationQuaternion(givenVector));
         currentSD.InitBounce();
         FireProjectile(currentSD, givenVector, true, 0, 0, String.Empty);
      }
   }

   public partial class UseShockWhip: SkillState
   {
      private List<Transform> targetList = new List<Transform>();

      private ThunderBlast curBlast;
      private LightningStrike curStrike;
        private ShockWhip curWhip;
      private ParticleEffect auraEmitter;

        private int hitTimerID;
      private Vector3 whipOffset;
      private Vector3 startPos;
      private Vector3 targetPos;
      private bool targetHit;
      private bool targetExists;

      /// <summary>
      /// Holds space for four stream vectors.
      /// </summary>
      private Vector3[] streamVecs = new Vector3[4];
      private Vector3 streamVec;
      private Vector3 streamOffset;
      private float streamDist;
      private bool skillAnnounced;
      private bool slamStarted;
      private bool groundAtkStarted;
      private bool groundAtkDone;

      public UseShockWhip(FSM parentFSM, Player parentEnt): base(staticID, parentFSM, parentEnt)
        {
            isMeleeSkill = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, odPauseValue);
        }

        /// <summary>
        /// Sets cancelThreshold 0.5 and runThreshold 0.6 only for a non-empowered cast that hit a
        /// target. In every other case it uses 0.6 and odPauseValue.
        /// </summary>
        private void InitAnimTimes()
        {
            if (targetHit && !IsEmpowered)
            {
                cancelThreshold = 0.5f;
                runThreshold = 0.6f;
            }
            else
            {
                cancelThreshold = 0.6f;
                runThreshold = odPauseValue;
            }
        }

      /// <summary>
      /// Facing right uses the backhand animation, and facing left uses the forehand.
      /// </summary>
      public override String OnEnterAnimStr { get { return parent.isFacingRight ? parent.BackhandAnimStr : parent.ForehandAnimStr; } }
   }
}
