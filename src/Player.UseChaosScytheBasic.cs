/*
 * Runs the chaos scythe basic attack as a combo of up to two swings. When it is charged, it
 * becomes a spin that negates attacks and ends in a large finishing swing. ExecuteAttack sets up
 * the spin, and FixedUpdate drives it through an interval stopwatch, then a short one-shot delay,
 * then the final hit. The attack object is kept alive past exit.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
	public class UseChaosScytheBasic : NegMeleeState
	{
		public static string staticID = "UseChaosScytheBasic";
		public UseChaosScytheBasic(FSM parentFSM, Player parentEntity) :
			base(staticID, parentFSM, parentEntity)
		{
			empoweredStat.SetInitialBaseValue(true);
			isBasic = true;
			isMeleeSkill = true;
			attackPrefab = ChaosScytheObject.Prefab;
			// The scythe object outlives the state because the final swing sets its own lifetime
			// in FixedUpdate.
			destroyAttackObjectOnExit = false;
			updateSkillLevel = false;
			maxComboCount = 2;
			animStartTime = 0.2f;
			animExecTime = 0.3f;
			baseCancelThreshold = 0.55f;
			finalCancelThreshold = odPauseValue;
			baseRunThreshold = 0.8f;
			finalRunThreshold = 0.9f;
			attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 8, 10, VarStatModType.OverrideWithMods, false);
			finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 16, 10, VarStatModType.OverrideWithMods, false);
			chargeAtkMoveSpeed = 24;
			autoHoldStat.BaseValue = true;
		}
		int atkStopwatchID;
		bool atkStarted, atkCompleted, queueFinalSpin;
		string spinAnimStr;

		public override void SetEmpowered(bool gs, BoolVarStatMod ms) { }

		public override void OnEnter()
		{
			base.OnEnter();
			atkStarted = false;
			atkCompleted = false;
			queueFinalSpin = false;
		}

		public override void ExecuteAttack()
		{
			// Base execution runs only on the first call of a use. After the charged spin starts,
			// later calls just mirror atkCompleted, so the attack counts as executed only once the
			// final swing lands.
			if (atkStarted == false)
			{
				base.ExecuteAttack();
				if (useBaseMAS)
				{
					CameraController.ShakeCamera(0.12f);
					return;
				}
				else
				{
					if (isCharged == false)
					{
						currentAttackObject.attack.ChangeAttackInfoLevel(2);
						PlayAttackObjAnim("SwingLarge");
						CameraController.ShakeCamera(0.18f);
						return;
					}
					else
					{
						// The spin direction matches whichever hand animation played last. Attack
						// level 3 and the negate script are active for the whole spin, and the
						// object stops following animation time.
						spinAnimStr = parent.forehandAnimPlayed ? "SpinReverse" : "Spin";
						currentAttackObject.attack.ChangeAttackInfoLevel(3);
						currentAttackObject.negateScript.enabled = true;
						currentAttackObject.negateScript.skillCategory = parent.skillCategory;
						currentAttackObject.useAnimTime = false;
						atkStarted = true;
						atkStopwatchID = ChaosStopwatch.Begin(0, true, 0.15f, 2);
					}
				}
			}
			attackExecuted = atkCompleted;
		}

		public override void FixedUpdate()
		{
			// FixedUpdate only acts during a charged spin that has not yet finished.
			if (atkStarted == false || atkCompleted)
				return;
			if (queueFinalSpin == false)
			{
				// On each Ready tick, the player is stopped and the spin animations replay. On
				// Done, a 0.15 second stopwatch is queued before the finishing swing.
				switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
				{
					case StopwatchState.Ready:
						parent.movement.MoveToMoveVector(0);
						parent.anim.Play(spinAnimStr);
						PlayAttackObjAnim("SpinFront");
						break;
					case StopwatchState.Done:
						queueFinalSpin = true;
						atkStopwatchID = ChaosStopwatch.Begin(0.15f);
						break;
				}
				return;
			}
			CancelToDash();
			if (ChaosStopwatch.Check(atkStopwatchID))
			{
				atkCompleted = true;
				parent.movement.MoveToMoveVector(0);
				// The finishing swing plays the last hand animation at the execute time, raises
				// the attack to level 4 and gives the object half a second of life.
				parent.anim.PlayDirectional(parent.LastHandAnimStr, -1, animExecTime);
				PlayAttackObjAnim("SwingLarge");
				if (currentAttackObject != null)
				{
					currentAttackObject.useLifeTime = true;
					currentAttackObject.lifeStopwatchID = ChaosStopwatch.Begin(0.5f);
					currentAttackObject.attack.ChangeAttackInfoLevel(4);
					(currentAttackObject as ChaosScytheObject).EmitRing();
				}
				if (repeatFinalHit)
					cancelThreshold = baseCancelThreshold;
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			// If the spin never completed, the attack object returns to animation-driven timing.
			if (attackExecuted == false)
				if (currentAttackObject != null)
					currentAttackObject.useAnimTime = true;
		}

		void PlayAttackObjAnim(string givenStr)
		{
			if (currentAttackObject != null)
				currentAttackObject.anim.Play(givenStr);
		}
	}
}
