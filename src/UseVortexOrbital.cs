/*
 * Vortex Orbital spawns four orbitals, or five when empowered, evenly around the player. They
 * start from a diagonal made of the aim plus its perpendicular, and each orbits the player's
 * transform. A recast first stops every orbital still stored. The cooldown is deferred:
 * HandleCooldown clears skillReady, then polls the stored orbitals until the scan marks the skill
 * ready and starts the cooldown timer.
 */
using System.Collections;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class UseVortexOrbital : SkillState
    {
		public static string staticID = "UseVortexOrbital";
		const int MaxCount = 5;
		private VortexOrbital currentVO;
		private Vector2 spawnPosition;
		private Vector2 atkVector;
		private int spawnCount = 4;
		private VortexOrbital[] voArray = new VortexOrbital[MaxCount];
		/// <summary>
		/// This gates IsReady and stays false while HandleCooldown is still waiting on the
		/// orbitals.
		/// </summary>
		bool skillReady = true;

		public UseVortexOrbital(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) 
		{
			disableStartCooldown = true;
			SetAnimTimes(0f,
					   0.2f,
					   0.1f,
					   0.5f,
					   0.7f,
					   1f);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			base.SetEmpowered(givenStatus, givenMod);
			spawnCount = IsEmpowered ? 5 : 4;
		}

		public override bool IsReady() {
			return skillReady && base.IsReady();
		}

		public override string OnEnterAnimStr => parent.PBAoEAnimStr;

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			spawnPosition = parent.transform.position;
			atkVector = (Globals.GetPerpendicular(inputVector, false) + inputVector).normalized;
			// All five slots are visited so leftovers are stopped even when only four are
			// respawned. In that case slot 4 keeps its stopped orbital.
			for (int i = 0; i < MaxCount; i++) {
				if (voArray[i] != null) {
					voArray[i].Stop();
				}
				if (i < spawnCount) {
					voArray[i] = CreateVortexOrbital(spawnPosition, Globals.GetRotatedCircleVector(spawnCount, i, atkVector));
				}
			}
			SoundManager.PlayWithDistAndSPR("WindBlastSharp", spawnPosition, 1f);
			CameraController.ShakeCamera(0.3f);
			parent.StartCoroutine(HandleCooldown());
		}

		public override void OnExit() {
			base.OnExit();
			// Leaving before execution never starts HandleCooldown, and the start cooldown is
			// disabled, so the timer is started here instead.
			if (skillExecuted == false) {
				StartCooldownTimer();
			}
		}

		private VortexOrbital CreateVortexOrbital(Vector2 givenPos, Vector2 givenVec) {
			// Each orbital spawns at the player's position plus its offset, and that same offset
			// is its starting orbit vector.
			currentVO = this.ChaosInst<VortexOrbital>(VortexOrbital.Prefab, givenPos + givenVec);
			currentVO.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentVO.orbitTrans = parent.transform;
			currentVO.orbitInitVec = givenVec; 
			return currentVO;
		}

		IEnumerator HandleCooldown() {
			skillReady = false;
			int iter = 0;
			while (!skillReady) {
				// The scan stops at the first slot still orbiting. Each slot before it that is
				// empty or no longer orbiting sets skillReady and starts the cooldown timer.
				for (iter = 0; iter < MaxCount; iter++) {
					if (voArray[iter] != null && voArray[iter].useOrbit) {
						break;
					} else {
						skillReady = true;
						StartCooldownTimer();
					}
				}
				yield return Globals.waitFor0p15;
			}

			yield break;
		}
	}
}
