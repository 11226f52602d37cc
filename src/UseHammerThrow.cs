/*
 * Runs a projectile skill that spins an earth hammer around the player for a tier-based number of
 * turns, then throws it along the last input direction. OnEnter picks the turn count and rate and
 * sizes spinStopwatch. The first ExecuteSkill call starts the spin and calls CreateHammer.
 * FixedUpdate rotates the hammer by lerping its z angle and re-arms its attack each full turn.
 * When that phase ends, it times a short extra turn to line up with the throw direction. After
 * that turn, ThrowHammer fires the hammer and the player recoils. ExecuteSkill passes to the base
 * and starts the cooldown once the spin is done or the hammer is gone. It does the same when a
 * dash cancel succeeds after 0.5 s.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public class UseHammerThrow : Player.ProjectileAttackState
	{
		public static string staticID = "UseHammerThrow";

		/// <summary>
		/// Indexed 0 normal, 1 empowered, 2 ultimate, matching calcRoteIndex in OnEnter.
		/// </summary>
		private float[] roteCountArr = new float[3]
		{
			2.5f,
			3.5f,
			5.5f
		};

		private float[] rotePerSecArr = new float[3]
		{
			4f,
			5f,
			6f
		};

		private float hammerScale = 1f;

		private EarthHammer currentEH;

		private ChaosQuickStopwatch spinStopwatch = new ChaosQuickStopwatch(1f);

		private float spinLerpVal;

		private bool spinStarted;

		private bool spinCompleted;

		private Vector2 throwVector;

		private Vector3 startRoteVec;

		private Vector3 endRoteVec;

		private Vector3 currentRoteVec;

		private int calcRoteIndex;

		private float calcRoteCount;

		private float calcRotePerSec;

		private float currentRoteVal;

		private bool targetCompleted;

		private bool initialSwing;

		private ChaosQuickStopwatch cancelStopwatch = new ChaosQuickStopwatch(0.5f);

		public UseHammerThrow(FSM parentFSM, Player parentEntity)
			: base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			isMovementSkill = true;
			isMeleeSkill = true;
			isProjectileSkill = true;
			disableStartCooldown = true;
			SetAnimTimes(0f, 0.2f, 0.3f, 0.5f, 0.6f, 1f);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			// Applied to the hammer's scale when CreateHammer spawns it.
			hammerScale = ((!IsEmpowered) ? 1f : 1.25f);
		}

		public override string OnEnterAnimStr
		{
			get
			{
				return (!parent.isFacingRight) ? parent.BackhandAnimStr : parent.ForehandAnimStr;
			}
		}

		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.moveVector = inputVector;
			parent.movement.MoveToMoveVector(0f, false);
			calcRoteIndex = ((!isUltimate) ? (IsEmpowered ? 1 : 0) : 2);
			calcRoteCount = roteCountArr[calcRoteIndex];
			calcRotePerSec = rotePerSecArr[calcRoteIndex];
			// The spin phase lasts turns divided by rate: 2.5/4 = 0.625 s normal, 3.5/5 = 0.7 s
			// empowered, 5.5/6 ≈ 0.917 s ultimate.
			spinStopwatch.SetDelay(calcRoteCount / calcRotePerSec, false, false);
			spinStarted = false;
			spinCompleted = false;
			targetCompleted = false;
			initialSwing = true;
		}

		public override void ExecuteSkill()
		{
			if (!spinStarted)
			{
				spinStarted = true;
				spinStopwatch.IsRunning = true;
				parent.FaceTarget(parent.transform.position + Vector3.right, 4, false);
				parent.anim.Play("SpinReverse", -1, animExecTime);
				if (currentEH == null)
				{
					CreateHammer();
				}
				cancelStopwatch.IsRunning = true;
			}
			if (spinCompleted || currentEH == null || (!cancelStopwatch.IsRunning && CancelToDash(true)))
			{
				base.ExecuteSkill();
				StartCooldownTimer(-1f, true);
			}
		}

		public override void FixedUpdate()
		{
			if (!spinStarted || spinCompleted || !(currentEH != null))
			{
				return;
			}
			spinLerpVal = spinStopwatch.TimePercentage;
			currentRoteVec = Vector3.Lerp(startRoteVec, endRoteVec, spinLerpVal);
			currentEH.transform.localEulerAngles = currentRoteVec;
			currentEH.transform.position = parent.attackOriginTrans.position;
			// currentRoteVal marks the next crossing and advances 360 each time the angle passes
			// it. Over 2.5 turns that gives three crossings, and the attack is toggled off and on
			// at each. Only the first crossing plays no swing sound.
			if (currentRoteVal < currentRoteVec.z)
			{
				currentRoteVal += 360f;
				currentEH.ToggleAttack(false);
				currentEH.ToggleAttack(true);
				if (initialSwing)
				{
					initialSwing = false;
				}
				else
				{
					SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position, null, 24f, -1f, 1f, true);
				}
			}
			if (spinLerpVal < 1f)
			{
				if (!targetCompleted)
				{
					// Steering input is only read before the throw direction is locked; after that
					// the player keeps drifting at speed 3 along the last vector.
					inputVector = GetInputVector(true, true, true);
					parent.movement.moveVector = inputVector;
				}
				parent.movement.MoveToMoveVector(3f, false);
				if (!currentEH.trailEnabled && spinLerpVal > 0.2f)
				{
					currentEH.ToggleTrail(true);
				}
				return;
			}
			if (!targetCompleted)
			{
				targetCompleted = true;
				// The extra turn goes from the current angle to the throw angle, both taken mod
				// 360, adding 360 if needed so the hammer keeps turning forward. Example: 350 to
				// 90 becomes 350 to 450, 100 degrees at 4 turns per second, about 0.069 s.
				throwVector = inputVector;
				endRoteVec = Globals.GetRotationVector(throwVector);
				startRoteVec.z = Globals.TrueMod(currentEH.transform.localEulerAngles.z, 360f);
				endRoteVec.z = Globals.TrueMod(endRoteVec.z, 360f);
				if (startRoteVec.z > endRoteVec.z)
				{
					endRoteVec.z += 360f;
				}
				spinStopwatch.SetDelay((endRoteVec.z - startRoteVec.z) / (360f * calcRotePerSec), false, true);
			}
			else
			{
				currentEH.ToggleTrail(false);
				spinCompleted = true;
				parent.FaceTarget((Vector2)parent.transform.position + throwVector, 4, false);
				parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animExecTime);
				// Recoil pushes the player opposite the throw at speed 20.
				parent.movement.moveVector = -throwVector;
				parent.movement.MoveToMoveVector(20f, false);
				ThrowHammer();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			// A hammer that was never thrown is reset, and currentEH is cleared so the next cast
			// creates a new one.
			if (!spinCompleted && currentEH != null)
			{
				currentEH.ResetProjectile();
			}
			currentEH = null;
			if (!skillExecuted)
			{
				StartCooldownTimer(-1f, true);
			}
		}

		private void CreateHammer()
		{
			// Level 1, or 2 in the ultimate, while spinning; ThrowHammer raises it to 3.
			SetSkillLevel((!isUltimate) ? 1 : 2);
			currentEH = (EarthHammer)CreateProjectile(EarthHammer.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(-inputVector));
			throwVector = inputVector;
			currentEH.transform.localScale *= hammerScale;
			startRoteVec = currentEH.transform.localEulerAngles;
			endRoteVec = startRoteVec;
			endRoteVec.z += 360f * calcRoteCount;
			currentRoteVal = startRoteVec.z;
		}

		private void ThrowHammer()
		{
			SetSkillLevel(3);
			if (!(currentEH == null))
			{
				currentEH.transform.localEulerAngles = Globals.GetRotationVector(throwVector);
				currentEH.goThroughWalls = false;
				// Throw parameter is 4 normally and 5 in the ultimate.
				currentEH.InitThrow((!isUltimate) ? 4 : 5);
				FireProjectile(currentEH, throwVector, true);
			}
		}
	}
}
