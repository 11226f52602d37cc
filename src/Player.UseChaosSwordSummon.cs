/*
 * Fires a fan of chaos swords and lets the player detonate the ones that hit something.
 * ExecuteSkill spawns 3 swords, or 7 in the ultimate, and stores them in swordArr.
 * HandleDetonation then waits for them to land and offers a 1.75 second window to press the skill
 * button. If the button is pressed, each sword that hit has its flight time reset with a stagger.
 */
using System.Collections;
using UnityEngine;

public partial class Player : Entity
{
	public class UseChaosSwordSummon : ProjectileAttackState
	{
		public static string staticID = "UseChaosSwordSummon";
		public UseChaosSwordSummon(FSM parentFSM, Player parentEntity) :
			base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			empoweredStat.SetInitialBaseValue(true);
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.55f, odPauseValue, 1f);
		}
		ChaosSwordProjectile currentCS;
		Vector2 spawnPosition;
		int spawnCount;
		/// <summary>
		/// Seven slots fit the ultimate's largest fan, since spawnCount 3 covers indices -3 to 3.
		/// The array is cleared at the start of each cast.
		/// </summary>
		ChaosSwordProjectile[] swordArr = new ChaosSwordProjectile[7];
		static WaitForSeconds waitForFlyTime = new WaitForSeconds(0.375f);

		public override void SetEmpowered(bool gs, BoolVarStatMod gm) { }

		public override string OnEnterAnimStr { get { return parent.ForehandAnimStr; } }

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			spawnPosition = parent.attackOriginTrans.position;
			spawnCount = isUltimate ? 3 : 1;
			ChaosBurst.Spawn(spawnPosition, spawnCount + 1);
			SoundManager.PlayWithDistAndSPR("ChaosWarble", spawnPosition, 1.1f);
			SoundManager.PlayWithDistAndSPR("QuickSwing", spawnPosition);
			CameraController.ShakeCamera(0.2f);
			System.Array.Clear(swordArr, 0, swordArr.Length);
			for (int a = -spawnCount; a <= spawnCount; a++)
			{
				// Each sword is offset from the origin by, and fired along, a direction rotated by
				// step a on a 32-part circle. For example, a = -1 is one step to one side, and a +
				// spawnCount maps it to slot 0 for a normal cast.
				swordArr[a + spawnCount] = CreateChaosSword(spawnPosition, Globals.GetRotatedCircleVector(32, a, inputVector));
			}
			parent.StartCoroutine(HandleDetonation());
		}

		ChaosSwordProjectile CreateChaosSword(Vector2 givenPosition, Vector2 givenVector)
		{
			currentCS = (ChaosSwordProjectile)CreateProjectile(ChaosSwordProjectile.Prefab, givenPosition + givenVector, Globals.GetRotationQuaternion(givenVector));
			currentCS.isUltimate = isUltimate;
			AttackInfo.SetHurtTargets(currentCS.attackBox.atkInfo.targetNames);
			FireProjectile(currentCS, givenVector);
			return currentCS;
		}

		IEnumerator HandleDetonation()
		{
			yield return waitForFlyTime;
			// If no sword reports a hit after 0.375 seconds of flight, no prompt is shown and
			// detonation is skipped.
			bool allowDetonate = false;
			for (int a = 0; a < swordArr.Length; a++)
			{
				if (swordArr[a] != null && swordArr[a].targetHit)
				{
					allowDetonate = true;
					break;
				}
			}
			if (!allowDetonate)
				yield break;
			string holdStr = "Skill" + skillSlot;
			int delayStopwatchID = ChaosStopwatch.Begin(1.75f);
			allowDetonate = false;
			parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot, true, false);
			while (ChaosStopwatch.Check(delayStopwatchID) == false)
			{
				// Holding the skill's button at any point stops the stopwatch and allows
				// detonation, and the loop then exits on its next check.
				if (parent.inputDevice.GetButton(holdStr))
				{
					allowDetonate = true;
					ChaosStopwatch.Stop(delayStopwatchID);
				}
				yield return null;
			}
			parent.overheadPrompt.HidePrompt();
			if (!allowDetonate)
				yield break;
			for (int a = 0; a < swordArr.Length; a++)
			{
				ChaosSwordProjectile tempCS = swordArr[a];
				swordArr[a] = null;
				if (tempCS != null && tempCS.targetHit)
				{
					// Flight times are staggered by slot. Slot 0 gets 0 and slot 6 gets 0.75
					// seconds, so the detonations ripple across the fan. Every slot is nulled so
					// later casts start from empty references.
					tempCS.flyTime = 0.125f * a;
					tempCS.RefreshFlightTime(false);
				}
			}
		}
	}
}
