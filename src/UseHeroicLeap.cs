/*
 * Runs a movement skill that dashes forward with an attack, then jumps through the throw script
 * and lands for a final hit. Update steps through stages using flags. It waits for
 * finishedDashing, which FixedUpdate sets when DashToTarget returns true. It then calls InitJump
 * once, picks the falling animation while airborne and, on the first falling frame, re-throws the
 * player toward a point just ahead with a short flight. Once hasLanded is set, it calls
 * FinalHitEnemy once and exits on the next frame. Throughout, FixedUpdate keeps the dash attack
 * ahead of the player and moves the target entity beside the sprite. OnEnter resets every per-cast
 * flag.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public partial class UseHeroicLeap : Player.SkillState
	{
		private bool finishedDashing;

		private NumVarStatMod dashDurMod;

		private GameObject currentAtkObj;

		private Attack currentAtk;

		private Entity targetEntity;

		private bool targetHit;

		private bool targetGrabbed;

		private bool targetReleased;

		private ThrownItem parentThrow;

		private bool hasJumped;

		private bool hasLanded;

		private Vector2 preDashPos;

		private BoolVarStatMod airborneStatMod;

		private Transform spriteTrans;

		private Tornado currentTO;

		private bool fallJumpStarted;

		public UseHeroicLeap(FSM parentFSM, Player parentEnt)
			: base(staticID, parentFSM, parentEnt)
		{
			isMovementSkill = true;
			isJumpSkill = true;
			isMeleeSkill = true;
			applyStopElementStatus = true;
			SetAnimTimes(0f, 0.2f, 0.3f, 0.7f, 1f);
			parentThrow = parent.throwScript;
			// The 0.125 s override is also copied into dashTimer in OnEnter, so the dash length
			// matches the stat mod.
			dashDurMod = new NumVarStatMod(staticID, 0.125f, 10, VarStatModType.OverrideWithMods, false);
			airborneStatMod = new BoolVarStatMod(staticID, true, 3);
		}

		public override void OnEnter()
		{
			BaseOnEnter();
			// The skill executes on entry, with no wind-up before the dash starts.
			base.ExecuteSkill();
			parent.movement.EndMovement();
			inputVector = GetInputVector(true, true, true);
			preDashPos = parent.attackOriginTrans.position;
			parent.movement.dashDurationStat.AddMod(dashDurMod);
			parent.movement.dashTimer = dashDurMod.modValue;
			parent.movement.dashVector = inputVector;
			parent.anim.PlayDirectional(parent.SlideAnimStr, -1, animStartTime);
			SoundManager.PlayAudioWithDistance("VacuumShot", parent.transform.position, null, 24f, -1f, 0.85f, false);
			PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, inputVector, true);
			parent.TogglePreventFallCollider(false);
			parent.ToggleEnemyFloorCollisions(false);
			CreateDashAttack();
			spriteTrans = parent.spriteRenderer.transform;
			finishedDashing = false;
			targetHit = false;
			targetGrabbed = false;
			targetReleased = false;
			hasJumped = false;
			hasLanded = false;
			fallJumpStarted = false;
		}

		public override void Update()
		{
			if (!finishedDashing)
			{
				return;
			}
			if (!hasJumped)
			{
				hasJumped = true;
				InitJump();
				return;
			}
			if (!hasLanded)
			{
				if (parentThrow.isFalling)
				{
					if (targetGrabbed)
					{
						parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animStartTime);
					}
					else
					{
						parent.anim.PlayDirectional(parent.FallAnimStr, -1, 1f);
					}
					if (!fallJumpStarted)
					{
						fallJumpStarted = true;
						// A 0.125 s flight toward a point 0.25 input-lengths ahead, with a zero
						// falling threshold, turns the fall into a short final hop.
						parentThrow.baseFlightTime = 0.125f;
						parentThrow.isFallingThreshold = 0f;
						parentThrow.ThrowToTargetVector((Vector2)parent.transform.position + inputVector * 0.25f);
					}
				}
			}
			else if (!targetReleased)
			{
				targetReleased = true;
				FinalHitEnemy();
				parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, 0.5f);
			}
			else
			{
				ExitToSkillOrRunOrIdle();
			}
		}

		public override void FixedUpdate()
		{
			if (!finishedDashing)
			{
				if (parent.movement.DashToTarget(null, false))
				{
					finishedDashing = true;
					// The trail runs from one input step behind the dash start to the current
					// attack origin.
					PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(preDashPos - inputVector, parent.attackOriginTrans.position, 2, false, -1f, true, -1f, 0f, null, true);
				}
				if (currentAtk != null)
				{
					// The dash attack's body is kept offset by inputVector from the attack origin
					// while dashing.
					currentAtk.rigidbody2D.MovePosition((Vector2)parent.attackOriginTrans.position + inputVector);
				}
			}
			if (!hasLanded)
			{
				// Runs every physics step until landing, placing the target at the sprite position
				// offset by inputVector scaled by odPauseValue.
				MoveTargetEntity((Vector2)spriteTrans.position + inputVector * odPauseValue);
			}
		}
	}
}
