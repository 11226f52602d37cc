/*
 * Runs a jump skill that lands onto a steerable surfboard attack and then hands over to the slide
 * state. OnEnter sets stats, creates the surfboard at the jump start and starts the base jump.
 * Until hasLanded is set, Update only runs the base jump logic. OnLanding calls StartDash, which
 * arms dashTimer, the hit handler and the snow emitter. While the timer runs, FixedUpdate steers
 * with damped input. When it stops, Update switches to SlideState, and OnExit with CleanUpObjects
 * tears down the surfboard, effects, audio and speed mod.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public partial class UseFrostSurf : Player.BaseJumpState
	{
		public static string staticID = "UseFrostSurf";

		private static float dashCancelThreshold = 0.25f;

		public override void OnEnter()
		{
			parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
			// Must run before Surfboard.Create below, which reads maxHitCount set here.
			InitSkillSettings();
			base.OnEnter();
			// Seeds the steering blend in FixedUpdate with the launch direction.
			lastInputVec = inputVector;
			hasLanded = false;
			curSurfboard = Surfboard.Create(startPosition, parent.skillCategory, skillID, 1, 0.1f, jumpTime, 2, maxHitCount, inputVector, parent.transform);
			curSurfboard.attack.knockbackOverwriteVector = inputVector;
			parent.anim.PlayDirectional("SpinReverse", -1, 0f);
			SoundManager.PlayAudioWithDistance("IceForm2", startPosition, null, 24f, -1f, 1f, false);
			CameraController.ShakeCamera(0.3f, false);
		}

		public override void Update()
		{
			if (!hasLanded)
			{
				base.Update();
				return;
			}
			inputVector = GetInputVector(false, false, true);
			parent.FaceTarget(parent.transform.position + (Vector3)parent.movement.moveVector, 4, false);
			parent.anim.PlayDirectional("Slide" + parent.facingDirection, -1, 0f);
			// The timer stops either when duration runs out or when OnTargetHit clears IsRunning;
			// in both cases the current move direction carries into the slide as its dash vector.
			if (!dashTimer.IsRunning)
			{
				parent.movement.dashVector = parent.movement.moveVector;
				fsm.ChangeState(SlideState.staticID, false);
			}
		}

		public override void FixedUpdate()
		{
			if (hasLanded && dashTimer.IsRunning)
			{
				// New input is weighted from 0.1 at dash start to 0.2 at the end, added to the
				// previous heading and normalized. Example: heading (1,0), input (0,1), halfway
				// weight 0.15 gives (1,0.15), normalized to about (0.989,0.148), so turns stay
				// gradual.
				inputVector = (Mathf.Lerp(0.1f, 0.2f, (float)dashTimer.TimePercentage) * inputVector + lastInputVec).normalized;
				parent.movement.moveVector = inputVector;
				parent.movement.MoveToMoveVector(0.0f, false);
				// Keeps the surfboard's attack direction in step with the steered heading.
				curSurfboard.atkVec = inputVector;
				lastInputVec = inputVector;
			}
		}

		public override void OnExit()
		{
			if (parent.skillExitEventHandlers != null)
			{
				parent.skillExitEventHandlers(this);
			}
			hasLanded = true;
			landingStopwatch.IsRunning = true;
			parent.spriteRenderer.sortingLayerName = "Actor";
			ToggleObjects(true);
			// Unhooking stops a later landing from calling back into this state after it has
			// exited.
			parentThrow.onLandingEventHandlers -= OnLanding;
			parent.movement.EndMovement();
			parent.ToggleEnemyFloorCollisions(true);
			CleanUpObjects();
			parent.hud.castBar.EndCast();
		}

		private void StartDash()
		{
			// Removing before adding leaves a single subscription even if StartDash runs more than
			// once.
			curSurfboard.attack.entityCollisionEventHandlers -= OnTargetHit;
			curSurfboard.attack.entityCollisionEventHandlers += OnTargetHit;
			curSurfboard.attack.ChangeAttackInfoLevel(2);
			curSurfboard.anim.Play("Idle", -1, 0f);
			// duration comes from InitSkillSettings: 1.25 s normally, 1.5 s when empowered.
			dashTimer.SetDelay(duration, false, true);
			parent.hud.castBar.StartCast(dashTimer.ID, false);
			ToggleObjects(false);
			parent.hurtBoxObj.SetActive(true);
			parent.floorContact.SetActive(true);
			parent.ToggleEnemyFloorCollisions(false);
			parent.movement.dashVector = inputVector;
			parent.movement.moveVector = inputVector;
			parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
			snowEmitter = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
			snowEmitter.followTransform = parent.hurtBoxTransform;
			snowEmitter.reqFollowTrans = true;
			snowEmitter.Play(new float?(20f), parent.hurtBoxTransform.position, null, null, null, null);
			SoundManager.PlayAudioWithDistance("IceDash", startPosition, null, 24f, -1f, 1f, false);
		}

		private void BurstAttack(Vector2 givenPos)
		{
			IceBurst.CreateBurst(givenPos, parent.skillCategory, skillID, 3, 3f);
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(100, givenPos, ParticleEffectOverrides.RadiusTwo, null, 0f, null, null);
			SoundManager.PlayWithDistAndSPR("IceBlast", givenPos, 1f);
		}

		public override void OnLanding()
		{
			base.OnLanding();
			iceSFX = SoundManager.PlayAudio("IceField", 1f, false, -1f, -1f);
			if (icicleFormEffect != null)
			{
				icicleFormEffect.Stop();
			}
			ToggleObjects(true);
			StartDash();
		}

		private void InitSkillSettings()
		{
			hitDelay = 0.01f;
			// Empowered casts get a 1.5 s dash and 15 hits; others get 1.25 s and 12 hits.
			if (IsEmpowered)
			{
				duration = 1.5f;
				maxHitCount = 15;
			}
			else
			{
				duration = 1.25f;
				maxHitCount = 12;
			}
		}

		private void CleanUpObjects()
		{
			parent.movement.moveSpeedStat.RemoveMod(skillID);
			if (icicleFormEffect != null)
			{
				icicleFormEffect.Stop();
			}
			if (snowEmitter != null)
			{
				snowEmitter.Stop();
			}
			if (curSurfboard != null)
			{
				curSurfboard.attack.entityCollisionEventHandlers -= OnTargetHit;
				curSurfboard.DestroySurfboard();
			}
			// iceSFX is only assigned on landing, so it is still null if the state exits mid-air.
			if (iceSFX != null && iceSFX.isPlaying)
			{
				iceSFX.Stop();
			}
		}

		private void OnTargetHit(Entity givenEntity)
		{
			// Only an entity that is not Destructible, has health and has ignoreGrab set triggers
			// the burst; null, destructible or health-less hits do nothing. The burst stops
			// dashTimer, and Update then hands over to SlideState on its next frame.
			if (!(givenEntity == null) && !(givenEntity is Destructible) && !(givenEntity.health == null) && givenEntity.health.ignoreGrab)
			{
				BurstAttack(parent.transform.position);
				curSurfboard.DestroySurfboard();
				dashTimer.IsRunning = false;
			}
		}
	}
}
