/*
 * Fires a vine-pull projectile and copies the skill's id, category, level and empowered flag onto
 * it. It then starts a coroutine on the player that shows a slot prompt. While that coroutine
 * runs, pressing the same skill slot's button resets the projectile before it activates. IsReady
 * refuses while currentProj is non-null, so a new cast waits until the coroutine clears the
 * reference or the projectile is gone.
 */
using System.Collections;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class UseVinePullProjectile : ProjectileAttackState
    {
		public static string staticID = "UseVinePullProjectile";

		VinePullProjectile currentProj;
		NumVarStatMod empoweredMod;
		string holdStr;
		float empSpeedMulti = 1.25f;

		public UseVinePullProjectile(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			SetAnimTimes(0f,
					   0.2f,
					   0.25f,
					   0.55f,
					   0.8f,
					   1f);
		}

		public override bool IsReady() {
			return currentProj == null && base.IsReady();
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			currentProj = CreateProjectile(VinePullProjectile.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector)) as VinePullProjectile;
			currentProj.moveVec = inputVector;
			currentProj.vineSkillID = skillID;
			currentProj.vineSkillCat = parent.skillCategory;
			currentProj.vineSkillLevel = currentLevel;
			currentProj.empowered = IsEmpowered;
			FireProjectile(currentProj, inputVector);
			CameraController.ShakeCamera(0.3f);
			parent.StartCoroutine(HandleDetonation());
		}

		IEnumerator HandleDetonation() {
			// The reset prompt only appears after this wait, and button presses made before it are
			// not checked.
			yield return Globals.waitForQuarter;
			parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot);
			holdStr = "Skill" + skillSlot;
			// The loop ends in three cases: the player resets the projectile here, the projectile
			// reference becomes null, or the projectile reports activated. In every case the
			// prompt is hidden afterward.
			while (currentProj != null && !currentProj.activated) {
				if (parent.inputDevice.GetButtonDown(holdStr)) {
					currentProj.ResetProjectile();
					currentProj = null;
				}
				yield return null;
			}
			parent.overheadPrompt.HidePrompt();
			yield break;
		}
	}
}
