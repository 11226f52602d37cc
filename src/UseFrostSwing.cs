/*
 * Runs a melee skill that fires a timed series of frost swings, lunging along the attack direction
 * on each one. SetAtkVars sets swingCount and swingInterval by tier. ExecuteSkill starts an
 * interval stopwatch with those values, and FixedUpdate polls it. Each Ready tick turns, moves and
 * spawns a swing through CreateFrostSwing, and Done sets atkCompleted so the next ExecuteSkill
 * call passes to the base. FixedUpdate and CreateFrostSwing share atkCount, isFinal, flipCounter
 * and flippedDirection to pick attack level, knockback and sprite orientation. Empowered casts
 * detach the camera lock transform and reattach it on the final swing or on exit.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
	public class UseFrostSwing : Player.SkillState
	{
		public static string staticID = "UseFrostSwing";

		/// <summary>
		/// In ultimate mode the direction reverses once flipCounter exceeds this. Traced over 9
		/// swings, swings 1 to 4 go one way, 5 to 8 the other, and the final swing flips back.
		/// </summary>
		private static int flipThreshold = 3;

		private int swingStopwatchID;

		private int swingCount;

		private float swingInterval = 0.25f;

		private ChaosQuickStopwatch moveStopwatch;

		private bool moveCompleted;

		private int flipCounter;

		private bool flippedDirection;

		private Vector3 camStartPos = Vector3.up;

		private Vector3 atkVector;

		private int atkCount;

		private bool atkStarted;

		private bool atkCompleted;

		private bool isFirst;

		private bool isFinal;

		private bool isVertAnim;

		private bool useEmpowered;

		private float moveSpeed;

		private int AtkLevel
		{
			get
			{
				// Normal swings are level 1 and empowered swings level 3, plus 1 on the final
				// swing; an empowered final swing is level 4.
				return ((!useEmpowered) ? 1 : 3) + (isFinal ? 1 : 0);
			}
		}

		public override string OnEnterAnimStr
		{
			get
			{
				return (!parent.isFacingRight) ? parent.BackhandAnimStr : parent.ForehandAnimStr;
			}
		}

		public UseFrostSwing(FSM parentFSM, Player parentEnt)
			: base(staticID, parentFSM, parentEnt)
		{
			hasSignatureVariant = true;
			isMovementSkill = true;
			isMeleeSkill = true;
			SetAnimTimes(0.15f, 0.2f, 0.25f, 0.55f, odPauseValue);
			// Caps the normal-mode lunge: FixedUpdate ends movement once this 0.1 s stopwatch
			// stops.
			moveStopwatch = new ChaosQuickStopwatch(0.1f);
		}

		private void SetAtkVars()
		{
			// Ultimate is checked first, so it wins over empowered: 9 swings every 0.12 s.
			// Empowered gets 3 every 0.2 s and normal 2 every 0.25 s.
			if (isUltimate)
			{
				swingCount = 9;
				swingInterval = 0.12f;
			}
			else if (IsEmpowered)
			{
				swingCount = 3;
				swingInterval = 0.2f;
			}
			else
			{
				swingCount = 2;
				swingInterval = 0.25f;
			}
		}

		public override void OnEnter()
		{
			base.OnEnter();
			flippedDirection = false;
			flipCounter = 0;
			// Cached so the camera lock taken here is released in OnExit even if the empowered
			// status changes mid-skill.
			useEmpowered = IsEmpowered;
			if (useEmpowered)
			{
				SetCameraLock(true);
			}
			SetAtkVars();
			// Captured once at entry; it later picks the forehand animation for empowered vertical
			// swings.
			isVertAnim = (parent.facingDirection == FacingDirection.Up || parent.facingDirection == FacingDirection.Down);
			parent.ToggleEnemyFloorCollisions(false);
			atkVector = inputVector;
			atkStarted = false;
			atkCompleted = false;
		}

		public override void ExecuteSkill()
		{
			if (!atkStarted)
			{
				atkStarted = true;
				swingStopwatchID = ChaosStopwatch.Begin(0f, true, swingInterval, swingCount);
				atkCount = 0;
				flipCounter = 0;
				isFirst = true;
				// Starts true when empowered, so the Running branch never ends movement; normal
				// mode clears it on each swing.
				moveCompleted = useEmpowered;
			}
			if (atkCompleted)
			{
				base.ExecuteSkill();
			}
		}

		public override void FixedUpdate()
		{
			if (atkCompleted || !atkStarted)
			{
				return;
			}
			switch (ChaosStopwatch.CheckInterval(swingStopwatchID))
			{
			case StopwatchState.Running:
				if (!moveCompleted && !moveStopwatch.IsRunning)
				{
					moveCompleted = true;
					parent.movement.EndMovement();
				}
				break;
			case StopwatchState.Ready:
				// The first tick keeps the entry animation and skips the dash-cancel check and
				// turning.
				if (isFirst)
				{
					isFirst = false;
				}
				else
				{
					// When the dash cancel succeeds, this tick spawns no swing and does not count
					// toward swingCount.
					if (CancelToDash(true))
					{
						break;
					}
					if (useEmpowered)
					{
						if (isUltimate)
						{
							if (flipCounter > flipThreshold)
							{
								atkVector = -atkVector;
								flipCounter = 0;
								flippedDirection = !flippedDirection;
							}
						}
						else
						{
							// Non-ultimate empowered swings reverse direction on every tick after
							// the first.
							atkVector = -atkVector;
						}
						parent.FaceTarget(parent.transform.position + atkVector, 4, false);
					}
					if (isUltimate)
					{
						parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
					}
					else
					{
						parent.anim.PlayDirectional((!useEmpowered || !isVertAnim) ? parent.NextHandAnimStr : parent.ForehandAnimStr, -1, animExecTime);
					}
				}
				// isFinal becomes true on the swingCount-th tick; for example, the 3rd tick for
				// empowered.
				isFinal = (++atkCount == swingCount);
				flipCounter++;
				parent.movement.moveVector = atkVector;
				if (isUltimate)
				{
					if (isFinal)
					{
						// The final swing lunges harder (45 instead of 14) and returns the camera
						// lock to the player.
						parent.movement.MoveToMoveVector(45f, false);
						SetCameraLock(false);
					}
					else
					{
						parent.movement.MoveToMoveVector(14f, false);
					}
				}
				else if (useEmpowered)
				{
					if (isFinal)
					{
						parent.movement.MoveToMoveVector(45f, false);
						SetCameraLock(false);
					}
					else
					{
						parent.movement.MoveToMoveVector(30f, false);
					}
				}
				else
				{
					parent.movement.MoveToMoveVector(30f, false);
					moveStopwatch.IsRunning = true;
					moveCompleted = false;
				}
				CreateFrostSwing();
				break;
			case StopwatchState.Done:
				atkCompleted = true;
				break;
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			parent.ToggleEnemyFloorCollisions(true);
			if (useEmpowered)
			{
				SetCameraLock(false);
			}
		}

		private void SetCameraLock(bool givenStatus)
		{
			if (givenStatus)
			{
				// Saves the local offset so reattaching restores the camera lock to its original
				// place under the player.
				camStartPos = parent.cameraLockTransform.localPosition;
				parent.cameraLockTransform.SetParent(null);
			}
			else
			{
				parent.cameraLockTransform.SetParent(parent.transform);
				parent.cameraLockTransform.localPosition = camStartPos;
			}
		}

		private void CreateFrostSwing()
		{
			FrostSwing frostSwing = this.ChaosInst<FrostSwing>(FrostSwing.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(atkVector), null);
			// The mirroring flag is the XOR of facing right and whether the forehand animation
			// played.
			frostSwing.Init(parent.attackOriginTrans, parent.isFacingRight ^ parent.forehandAnimPlayed, isFinal);
			frostSwing.attack.SetAttackInfo(parent.skillCategory, skillID, AtkLevel, isUltimate);
			frostSwing.attack.knockbackOverwriteVector = atkVector;
			if (isUltimate && !isFinal)
			{
				// In the ultimate, the fourth swing of each run has flipCounter 4 and gets -40
				// instead of 10.
				frostSwing.attack.atkInfo.knockbackMultiplier = ((flipCounter <= flipThreshold) ? 10 : (-40));
			}
			if (isUltimate)
			{
				// Ultimate swings alternate mirroring by atkCount parity, with the parity swapped
				// while flippedDirection is set. They are scaled 1.25, or 1.65 on the final swing,
				// and non-final swings tilt 30 degrees alternately.
				frostSwing.transform.localScale = (((atkCount % 2 == 0 && flippedDirection) || (atkCount % 2 != 0 && !flippedDirection)) ? Vector3.one : Globals.ScaleVecFlipX) * ((!isFinal) ? 1.25f : 1.65f);
				if (!isFinal)
				{
					frostSwing.transform.Rotate((atkCount % 2 == 0) ? Globals.Vector3Angle30CCW : Globals.Vector3Angle30CW);
				}
			}
			CameraController.ShakeCamera(0.25f, false);
		}
	}
}
