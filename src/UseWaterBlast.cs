/*
 * Water Blast is a melee skill in two phases. OnEnter raises move speed, turns off enemy floor
 * collisions and starts summoning blasts: 3 normally or 12 for the ultimate. Empowered casts also
 * place a larger blast ahead and add 50 shield. ExecuteSkill returns until summoning ends, then
 * starts the kick dash. After the execute time, it fires the blasts in stopwatch-paced waves and
 * finishes the skill. OnExit undoes the movement changes, dissipates the blasts and removes the
 * shield bonus unless the next state is hurt or dead.
 */
using System.Collections;
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseWaterBlast : SkillState
    {
		public static string staticID = "UseWaterBlast";

		private int maxBlastCount = 3;
		private int maxWaveCount = 1;
		private NumVarStatMod attackMoveSpeedMod;
		private WaterBlast currentWB;
		/// <summary>
		/// Twelve slots cover the ultimate: indices 0–2 are the front fan, 3–6 the second ring and
		/// 7–11 the outer ring.
		/// </summary>
		private WaterBlast[] waterBlasts = new WaterBlast[12];
		private bool summonComplete = false;
		private bool kickStarted = false;
		private Vector2 currentPosition;
		private WaterBlast empoweredWB;
		private int shieldOriginalValue = 0;
		private bool shieldValueReset;
		private int waveCounter;
		private int waveStopwatchID;
		private bool waveStarted;
		private int minIndex;
		private int maxIndex;
		private WaitForSeconds waitForSummonDelay = new WaitForSeconds(0.0625f);
		public override string OnEnterAnimStr => isUltimate ? parent.KickAnimStr : parent.ForehandAnimStr;

		public UseWaterBlast(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) 
		{
			hasSignatureVariant = true;
			isMeleeSkill = true;
			SetAnimTimes(0.1f,
					   0.2f,
					   0.3f,
					   0.8f,
					   0.9f,
					   1f);
			attackMoveSpeedMod = new NumVarStatMod(staticID, 12f, 10, VarStatModType.OverrideWithMods, false);
		}

		public override void OnEnter() {
			base.OnEnter();
			parent.ToggleEnemyFloorCollisions(false);
			parent.movement.moveSpeedStat.AddMod(attackMoveSpeedMod);
			summonComplete = false;
			kickStarted = false;
			if (IsEmpowered) {
				empoweredWB = CreateWaterBlast(parent.attackOriginTrans.position + ((Vector3)inputVector * 0.5f), inputVector, 2, false);
				empoweredWB.transform.localScale *= 1.25f;
				// The shield value before the +50 is recorded so ResetShieldValue can later take
				// back the bonus.
				shieldOriginalValue = parent.health.CurrentShieldValue;
				parent.health.CurrentShieldValue += 50;
				shieldValueReset = false;
				ApplyStopElement();
			}
			maxBlastCount = isUltimate ? 12 : 3;
			maxWaveCount = isUltimate ? 3 : 1;
			waveCounter = 0;
			waveStarted = false;
			parent.StartCoroutine(SummonWaterBlasts());
		}

		public override void ExecuteSkill() {
			// A dash cancel sets summonComplete, which makes the summoning coroutine stop creating
			// blasts.
			if (CancelToDash(false)) { 
				summonComplete = true;
				return;
			}

			// Until summoning finishes, each call just returns. The kick is started once; the
			// ultimate skips the kick animation because it already entered with the kick
			// animation.
			if (kickStarted == false) {
				if (summonComplete) {
					kickStarted = true;
					if (!isUltimate) {
						parent.anim.PlayDirectional(parent.KickAnimStr, -1, 0.1f);
					}
					parent.movement.moveVector = inputVector;
					parent.movement.MoveToMoveVector(0f);
				}
				return;
			}

			if (parent.anim.AnimPlayed(animExecTime)) {
				if (!waveStarted) {
					waveStarted = true;
					// The stopwatch is started only once, and its Ready states then pace the
					// waves.
					waveStopwatchID = ChaosStopwatch.Begin(0f, true, 0.1f, maxWaveCount);
					if (IsEmpowered && empoweredWB != null) {
						empoweredWB.Blast();
						PoolManager.GetPoolItem<WaterDropEmitter>().Emit(8, empoweredWB.transform.position, overrides: WaterDropEmitter.LargeWaterExplosionOverride);
					}
				}

				switch (ChaosStopwatch.CheckInterval(waveStopwatchID, true)) {
					case StopwatchState.Running:
						break;
					case StopwatchState.Ready:
						// Each Ready fires the next slot range. The ultimate fires 3, then 4, then
						// 5 blasts; a normal cast has maxWaveCount 1, so only slots 0–2 are used.
						switch (waveCounter) {
							case 0:
								minIndex = 0;
								maxIndex = 3;
								break;
							case 1:
								minIndex = 3;
								maxIndex = 7;
								break;
							case 2:
								minIndex = 7;
								maxIndex = 12;
								break;
						}
						for (int i = minIndex; i < maxIndex; i++) {
							if (waterBlasts[i] != null) {
								waterBlasts[i].Blast();
							}
						}
						waveCounter++;
						break;
					case StopwatchState.Done:
						CameraController.ShakeCamera(odPauseValue);
						// The base execute and the shield reset only run once the stopwatch
						// reports Done, after every wave.
						base.ExecuteSkill();
						ResetShieldValue();
						break;
				}
			}
		}

		public override void OnExit() {
			// When leaving for a hurt or dead state, the shield bonus is left in place.
			if (!fsm.nextStateName.Contains("Hurt") && !fsm.nextStateName.Contains("Dead")) { 
				ResetShieldValue();
			}
			parent.ToggleEnemyFloorCollisions(true);
			parent.movement.moveSpeedStat.RemoveMod(attackMoveSpeedMod);
			summonComplete = true;
			// The loop is bounded by maxBlastCount, so it only visits the slots this cast type
			// fills.
			for (int i = 0; i < maxBlastCount; i++) {
				if (waterBlasts[i] != null) {
					waterBlasts[i].Dissipate();
				}
			}
			if (IsEmpowered && empoweredWB != null) {
				empoweredWB.Dissipate();
			}
			base.OnExit();
		}

		private void ResetShieldValue() {
			if (!IsEmpowered || shieldValueReset) {
				return;
			}
			shieldValueReset = true;
			// This only lowers the shield back to the recorded value and never raises it. If
			// damage already took it below that value, it is left unchanged.
			if (parent.health.CurrentShieldValue > shieldOriginalValue) {
				parent.health.CurrentShieldValue = shieldOriginalValue;
			}
		}

		IEnumerator SummonWaterBlasts() {
			// Normal casts wait between summons; the ultimate creates all twelve in the same
			// frame.
			if (!isUltimate) {
				yield return waitForSummonDelay;
			}

			currentPosition = parent.attackOriginTrans.position;
			for (int i = 0; i < 3; i++) {
				if (summonComplete) {
					yield break;
				}
				// The three front blasts sit at steps -1, 0 and 1 of a 12-part circle around the
				// aim.
				waterBlasts[i] = CreateWaterBlast(currentPosition, Globals.GetRotatedCircleVector(3 * 4, i - 1, inputVector), 2);
				if (!isUltimate) {
					yield return waitForSummonDelay;
				}
			}

			if (isUltimate) {
				for (int i = 3; i < 7; i ++) {
					// This ring uses the negated rotated vector scaled by 1.875 and skill level 3.
					// The outer ring below uses a scale of 2.75 and level 4.
					waterBlasts[i] = CreateWaterBlast(currentPosition, -Globals.GetRotatedCircleVector(17, i + 4, inputVector) * 1.875f, 3);
				}

				for (int i = 7; i < 12; i ++) {
					waterBlasts[i] = CreateWaterBlast(currentPosition, Globals.GetRotatedCircleVector(22, i - 9, inputVector) * 2.75f, 4);
				}
			}

			summonComplete = true;
			CameraController.ShakeCamera(0.3f);
		}

		private WaterBlast CreateWaterBlast(Vector2 givenPosition, Vector2 givenVector, int givenLevel, bool useLineCast = true) {
			if (useLineCast) {
				// The linecast pulls the spawn point short of upper walls and obstacles within
				// 2.75 times givenVector, so scaled vectors reach farther. The empowered blast
				// skips this step.
				givenPosition = Globals.GetLinecastVector(givenPosition, givenPosition + (givenVector * 2.75f), ChaosCollisions.layerUpperWallAndObst);
			}
			currentWB = this.ChaosInst<WaterBlast>(WaterBlast.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
			currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
			currentWB.attack.knockbackOverwriteVector = givenVector;
			currentWB.blastSkillLevel = givenLevel;
			PoolManager.GetPoolItem<WaterDropEmitter>().Emit(10, givenPosition, overrides: WaterDropEmitter.MedWaterExplosionOverride);
			return currentWB;
		}
	}
}
