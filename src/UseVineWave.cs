/*
 * Ground-slam skill that spawns four vine waves in a fork ahead of the player. The first pair
 * starts one spacing ahead, offset 0.7 to each side, and travels outward in opposite perpendicular
 * directions. The second pair starts one further spacing ahead at a single shared point and runs
 * both ways along the perpendicular. Empowered casts add one wave to every line and give each wave
 * skill level 2 instead of 1.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player
{
	public class UseVineWave : SkillState
	{
		public static string staticID = "UseVineWave";

		private static float vineSpacing = 1.4f;
		private VineWave currentVW;
		private Vector2 spawnPosition;
		private Vector2 perpendVec;
		private int vineCount = 2;
		public override string OnEnterAnimStr => parent.GSlamAnimStr;

		public UseVineWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			SetAnimTimes(0.2f,
					   0.2f, 
					   0.3f, 
					   odPauseValue, 
					   0.9f,
					   1f);
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			spawnPosition = (Vector2)parent.transform.position + (inputVector * vineSpacing);
			perpendVec = Globals.GetPerpendicular(inputVector);
			vineCount = IsEmpowered ? 3 : 2;
			CreateVineWave(spawnPosition + (perpendVec * 0.7f), perpendVec, vineCount);
			CreateVineWave(spawnPosition - (perpendVec * 0.7f), -perpendVec, vineCount);
			spawnPosition += inputVector * vineSpacing;
			CreateVineWave(spawnPosition, perpendVec, vineCount);
			// The last line gets one fewer wave than the others (1 normally, 2 when empowered) and
			// passes false for spawnAtPosition, unlike the other three.
			CreateVineWave(spawnPosition, -perpendVec, vineCount - 1, false);
			CameraController.ShakeCamera(odPauseValue);

			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.25f, -1f, -1f, parent.transform.position, null);
			SoundManager.PlayAudioWithDistance("VineWaveEnd", parent.transform.position);
		}

		void CreateVineWave(Vector2 givenPosition, Vector2 givenVector, int givenCount, bool spawnAtPosition = true) {
			currentVW = this.ChaosInst<VineWave>(VineWave.Prefab, givenPosition);
			currentVW.SetSkillData(parent.skillCategory, skillID, IsEmpowered ? 2 : 1);
			currentVW.maxWaveCount = givenCount;
			// The pool is sized to exactly the number of waves each line will emit.
			currentVW.wavePoolSize = givenCount;
			currentVW.moveVector = givenVector;
			currentVW.spawnAtOrigin = spawnAtPosition;
			currentVW.spawnRate = 0.1f;
			currentVW.spacing = vineSpacing;
			currentVW.destroyDelay = 3.75f;
			currentVW.destroyInSequence = true;
		}
	}
}
