/*
 * Sends one vortex wave from half a unit ahead of the player along the aim. Walls and obstacles
 * stop it, and empowered casts raise hitCount from 12 to 14 and the wave count from 5 to 6.
 */
using Chaos;
using UnityEngine;

public partial class Player
{
    public class UseVortexWave : SkillState
    {
		public static string staticID = "UseVortexWave";

		public override string OnEnterAnimStr => parent.ForehandAnimStr;

		public UseVortexWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			SetAnimTimes(0.1f,
					   0.2f,
					   0.3f,
					   0.6f,
					   0.8f,
					   1f);
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			VortexWave vortexWave = this.ChaosInst<VortexWave>(VortexWave.Prefab, (Vector2)parent.transform.position + (inputVector * 0.5f));
			vortexWave.SetSkillData(parent.skillCategory, skillID, -1);
			vortexWave.moveVector = inputVector;
			vortexWave.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
			if (IsEmpowered) {
				vortexWave.hitCount = 14;
				vortexWave.maxWaveCount = 6;
			} else {
				vortexWave.hitCount = 12;
				vortexWave.maxWaveCount = 5;
			}
			// This is set after the branch so the pool matches whichever wave count was chosen.
			vortexWave.wavePoolSize = vortexWave.maxWaveCount;
		}
	}
}
