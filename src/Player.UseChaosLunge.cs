/*
 * Dashes the player along the aim direction while carrying a chaos lunge attack object held just
 * in front of them. When the dash ends, the player and the lunge are both pushed forward and the
 * skill's normal execution is allowed. In the ultimate, OnEnter also spawns four lunge clones
 * around the player, each with its own three-step dash pattern. OnExit undoes the collision toggle
 * and the dash-duration mod that OnEnter applied.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
	public class UseChaosLunge : SkillState
	{
		public static string staticID = "UseChaosLunge";

		public UseChaosLunge(FSM parentFSM, Player parentEntity) :
			base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			empoweredStat.SetInitialBaseValue(true);
			isMovementSkill = true;
			isMeleeSkill = true;
			allowSelfTransition = true;
			SetAnimTimes(0.3f, 0.2f, 0.3f, 0.45f, 0.6f, 0.7f);
			InitChargeSkillSettings(2, 0, skillData, this);
			// The mod is keyed by skillID, which lets OnExit remove it with RemoveMod(skillID).
			// Its 0.125 value also seeds the dash timer in OnEnter.
			dashMod = new NumVarStatMod(skillID, 0.125f, 10, VarStatModType.OverrideWithMods, false);
		}

		NumVarStatMod dashMod;
		bool dashCompleted;
		ChaosLunge currentCL;
		Vector3 holdOffset;
		ChaosLungeClone ultCLC;
		Vector2 currentPos, spawnPos;

		public override void SetEmpowered(bool gs, BoolVarStatMod gm) { }

		public override string OnEnterAnimStr { get { return parent.ForehandAnimStr; } }

		public override void OnEnter()
		{
			// This is set before base.OnEnter so it applies to the current entry: an ultimate cast
			// can't chain into itself, and a normal cast can.
			allowSelfTransition = !isUltimate;
			base.OnEnter();
			if (isUltimate)
			{
				StartCooldownTimer(99, true);
				CreateCloneArmy();
			}
			parent.anim.PlayDirectional(parent.SlideAnimStr);
			parent.movement.dashVector = inputVector;
			parent.movement.dashDurationStat.AddMod(dashMod);
			parent.movement.dashTimer = dashMod.modValue;
			parent.ToggleEnemyFloorCollisions(false);
			dashCompleted = false;
			// The held lunge sits this far ahead of the attack origin along the aim direction for
			// as long as the dash lasts.
			holdOffset = inputVector * odPauseValue;
			CreateChaosLunge();
			CameraController.ShakeCamera(0.25f);
		}

		public override void ExecuteSkill()
		{
			// Base execution is held back until FixedUpdate reports the dash finished, so the
			// skill only fires at the end of the lunge.
			if (dashCompleted)
				base.ExecuteSkill();
		}

		public override void FixedUpdate()
		{
			if (dashCompleted == false)
			{
				// When the dash completes, the state switches to the forehand animation and moves
				// at speed 8. The lunge object gets the same velocity, so it leaves together with
				// the player. Until then, the lunge is repositioned every physics step to follow
				// the player.
				if (parent.movement.DashToTarget())
				{
					dashCompleted = true;
					parent.movement.EndMovement();
					parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
					parent.movement.moveVector = inputVector;
					parent.movement.MoveToMoveVector(8);
					if (currentCL != null)
						currentCL.rigidbody2D.velocity = inputVector * 8;
				}
				else
				{
					if (currentCL != null)
					{
						currentCL.transform.position = parent.attackOriginTrans.position + holdOffset;
					}
				}
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			parent.ToggleEnemyFloorCollisions(true);
			parent.movement.dashDurationStat.RemoveMod(skillID);
		}

		void CreateChaosLunge()
		{
			currentCL = ChaosInst<ChaosLunge>(ChaosLunge.Prefab);
			currentCL.parentObject = parent.gameObject;
			currentCL.parentEntity = parent;
			currentCL.SetVars(parent.skillCategory, skillID, 1, isUltimate, inputVector);
		}

		void CreateCloneArmy()
		{
			currentPos = parent.transform.position;
			// The first two clones go two units out along directions rotated to either side of the
			// backward vector. Each runs forward, sweeps across, then runs forward again, and the
			// two sweep in mirrored directions.
			CreateLungeClone(Globals.GetSafeLinecastVector(currentPos, Globals.GetRotatedCircleVector(6, -1, -inputVector), 2, ChaosCollisions.layerAllWallAndObst),
				new Vector2[] { inputVector, Globals.GetRotatedCircleVector(16, 1, -inputVector), inputVector });
			CreateLungeClone(Globals.GetSafeLinecastVector(currentPos, Globals.GetRotatedCircleVector(6, 1, -inputVector), 2, ChaosCollisions.layerAllWallAndObst),
				new Vector2[] { inputVector, Globals.GetRotatedCircleVector(16, -1, -inputVector), inputVector });
			Vector2 a = Globals.GetPerpendicular(inputVector);
			Vector2 b = Globals.GetRotatedCircleVector(8, -1, inputVector);
			Vector2 c = Globals.GetRotatedCircleVector(8, 1, inputVector);
			// The two side clones start 2.5 units out along each perpendicular and run diagonal,
			// backward, diagonal, with the diagonals swapped between them. All four positions go
			// through GetSafeLinecastVector against the wall and obstacle layer.
			CreateLungeClone(Globals.GetSafeLinecastVector(currentPos, a, 2.5f, ChaosCollisions.layerAllWallAndObst),
				new Vector2[] { b, -inputVector, c });
			CreateLungeClone(Globals.GetSafeLinecastVector(currentPos, -a, 2.5f, ChaosCollisions.layerAllWallAndObst),
				new Vector2[] { c, -inputVector, b });
			SoundManager.PlayWithDistAndSPR("Teleport", currentPos);
		}

		void CreateLungeClone(Vector2 givenPos, Vector2[] givenArray)
		{
			ultCLC = ChaosInst<ChaosLungeClone>(ChaosLungeClone.Prefab, givenPos);
			ultCLC.Initialize(parent, skillID, inputVector, parent.facingDirection);
			ultCLC.dashVecArray = givenArray;
		}
	}
}
