/*
 * A melee combo of up to 3 earth strikes, or 4 when empowered, that can end in a backward leap.
 * Each strike spawns an EarthRebound that follows the attack origin, then lunges the player and
 * waits on attackStopwatch. When the stopwatch stops, the state either plays the next hand or kick
 * animation for the next strike, or, after the final strike, leaps back if that strike hit.
 * OnTargetHit stops movement and sets targetHit only during the final strike. OnLanding detonates
 * every tracked rebound, and OnExit crumbles any that remain.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
	public class UseEarthRebound : Player.BaseJumpState {
		public static string staticID = "UseEarthRebound";
		int comboCounter;
		bool atkPrimed;
		bool targetHit;
		bool jumpStarted;
		int maxComboCount = 3;
		EarthRebound currentER;
		List<EarthRebound> erList = new List<EarthRebound>();
        /// <summary>
        /// The same stopwatch is handed to each rebound as its lerpStopwatch, so one timer drives
        /// both the lunge window and the rebound's motion.
        /// </summary>
        ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.0625f);

        public UseEarthRebound(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
		{
			isMeleeSkill = true;
			startCooldownOnEnter = false;
			useSmartCD = true;			
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f, 1f);

			useCalcValues = false;
			jumpTime = 0.3f;
			jumpHeight = 1.25f;
			jumpBalance = 0.5f;
			jumpRange = 4f;
		}

		public override void SetEmpowered (bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			// Combo length is recalculated whenever the empowered state changes.
			maxComboCount = IsEmpowered ? 4 : 3;
		}

		public override string OnEnterAnimStr
		{
			get { return parent.ForehandAnimStr; }
		}		
        
		public override void OnEnter()
		{
			BaseOnEnter();

			inputVector = parent.GetInputVector(true, true, true);
			parent.anim.PlayDirectional(OnEnterAnimStr, normalizedTime: animStartTime);
            	
			holdStarted = false;
			holdReleased = false;
			skillExecuted = false;
			comboCounter = 0;
			atkPrimed = false;
			targetHit = false;
			jumpStarted = false;
			erList.Clear();
		}
		public override void Update()
		{
			// Once the leap has started, the base jump logic handles every frame until landing.
			if(jumpStarted) {
				base.Update();
				return;
			}

			if(skillExecuted) {
				ConcludeSkill();
				return;
			}

            if(parent.anim.AnimPlayed(animExecTime))
				ExecuteSkill();
		}
		public override void ExecuteSkill()
		{
			if(!atkPrimed) {
				atkPrimed = true;				
				comboCounter++;
				CreateEarthRebound();

				parent.movement.moveVector = inputVector;
				// The first and final strikes start the cooldown, lunge at 35 and wait 0.1 s;
				// middle strikes lunge at 28 and wait 0.0625 s. With a max of 3, strikes 1 and 3
				// are strong and strike 2 is light.
				if(comboCounter == 1 || comboCounter >= maxComboCount) {
					StartCooldownTimer();
					attackStopwatch.SetDelay(0.1f, false, true);
					parent.movement.MoveToMoveVector(35f);
				}
				else {
					attackStopwatch.SetDelay(0.0625f, false, true);
					parent.movement.MoveToMoveVector(28f);
				}
			}

			// A dash cancel or a still-running stopwatch ends this pass, and the strike finishes
			// on a later call.
			if(CancelToDash(true) || attackStopwatch.IsRunning)
				return;

			parent.movement.EndMovement();
			// Below the max, the state unprimes so the next pass spawns another strike; at the max
			// it stays primed and falls through to finish.
			if(comboCounter < maxComboCount)
				atkPrimed = false;

			if(!atkPrimed) {
				// With a max of 3, after strike 1 (1 < 2) the next hand plays, and after strike 2
				// (2 is not < 2) the kick plays for the last strike.
				parent.anim.PlayDirectional(comboCounter < maxComboCount - 1 ? 
					parent.NextHandAnimStr : parent.KickAnimStr, normalizedTime: 0.25f);
				return;
			}

			// The leap happens only if the final strike connected; otherwise the skill just
			// finishes through the base execute.
			if(targetHit)
				InitJump();

			base.ExecuteSkill();
		}
		public override void OnLanding ()
		{
			// Reacts only to the landing of a leap triggered by a hit, only once, and not when the
			// next state is a hurt or dead state.
			if(!targetHit || hasLanded || fsm.nextStateName.Contains("Hurt") || 
				fsm.nextStateName.Contains("Dead"))
				return;
			
			base.OnLanding();
            parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: 0.3f);
			PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, parent.transform.position);
			SoundManager.PlayWithDistAndSPR("GroundSlam", parent.transform.position);
			parent.movement.moveVector = -inputVector;
			parent.movement.MoveToMoveVector(0f);

			// Each rebound's handler is removed before it detonates; null entries are skipped and
			// the list is emptied afterwards.
			for(int i = erList.Count - 1; i >= 0; --i) {
				if(erList[i] == null)
					continue;

				erList[i].attack.entityCollisionEventHandlers -= OnTargetHit;
				erList[i].Detonate();
			}
			erList.Clear();
		}
		public override void OnExit ()
		{
			base.OnExit();
			for(int i = erList.Count - 1; i >= 0; --i) {
				if(erList[i] == null)
					continue;

				erList[i].attack.entityCollisionEventHandlers -= OnTargetHit;
				// Leaving without a leap landing crumbles the rebounds instead of detonating them.
				erList[i].Crumble();
			}
			erList.Clear();
		}
		void CreateEarthRebound()
		{
            currentER = ChaosInst<EarthRebound>(EarthRebound.Prefab, parent.attackOriginTrans.position + (Vector3)inputVector);
			currentER.attack.SetAttackInfo(parent.skillCategory, skillID);
			currentER.attack.knockbackOverwriteVector = inputVector;
			currentER.followTrans = parent.attackOriginTrans;
			currentER.followOffset = inputVector;
			currentER.lerpStopwatch = attackStopwatch;
			// Removing before adding prevents a double subscription.
			currentER.attack.entityCollisionEventHandlers -= OnTargetHit;
			currentER.attack.entityCollisionEventHandlers += OnTargetHit;
			erList.Add(currentER);
		}
		void OnTargetHit(Entity givenEntity)
		{
			parent.movement.EndMovement();
			if(comboCounter >= maxComboCount)
				targetHit = true;
		}
		void InitJump()
		{
			jumpStarted = true;

			// The throw target lies jumpRange (4) behind the player, opposite inputVector and
			// clipped by a linecast against walls and obstacles, then nudged 0.5 back toward
			// inputVector.
			startPosition = parent.transform.position;
			parent.spriteRenderer.sortingLayerName = "UI";
			SetThrowValues();

			// Throws player
			parent.throwScript.ThrowToTargetVector(Globals.GetLinecastVector(startPosition,
				startPosition - inputVector * jumpRange, ChaosCollisions.layerAllWallAndObst) + inputVector * 0.5f);
			SoundManager.PlayAudioWithDistance("StandardJump", startPosition, maxDistFromListener: 24f);
			PoolManager.GetPoolItem<DustEmitter>()
				.EmitCircle(50, 0.25f, emitPosition: startPosition + Vector2.up * 0.5f);

			// Set throw sim states
			hasLanded = false;
			collidersEnabled = false;
			ToggleObjects(false);

			// Re-subscribing this way keeps OnLanding attached exactly once across repeated leaps.
			parentThrow.onLandingEventHandlers -= OnLanding;
			parentThrow.onLandingEventHandlers += OnLanding;
			landingStopwatch.SetDelay(0.1f, false, false);
		}
	}
}
