/*
 * A ground-slam skill that spawns a row of earth wheels across the aim direction, all rolling
 * along the aim. Empowerment raises spawnCount from 1 to 2, which gives 3 or 5 wheels. Ultimate
 * widens the spacing and makes the wheels larger, with more hits and a higher tier.
 */
using UnityEngine;

public partial class Player : Entity {
	public class UseEarthWheel : Player.SkillState {
		public static string staticID = "UseEarthWheel";
		Vector2 currentPosition;
		Vector2 perpendVec;
		EarthWheel currentEW;
		int spawnCount = 1;
		float spawnRange = 1f;

        public UseEarthWheel(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			hasSignatureVariant = true;
			SetAnimTimes(0.1f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);
		}
		
		public override string OnEnterAnimStr
		{
			get { return parent.GSlamAnimStr; }
		}

		public override void SetEmpowered (bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			spawnCount = IsEmpowered ? 2 : 1;
		}
	
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			currentPosition = parent.transform.position;
			perpendVec = Globals.GetPerpendicular(inputVector);
			spawnRange = isUltimate ? 1.25f : 1f;
			// Offsets run from -spawnCount to spawnCount; with empowered ultimate they are -2.5,
			// -1.25, 0, 1.25 and 2.5 along the perpendicular.
			for(int i = -spawnCount; i <= spawnCount; i++)
				CreateEarthWheel(currentPosition, perpendVec, spawnRange * i);

			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, emitPosition: currentPosition);
			SoundManager.PlayWithDistAndSPR("GroundSlam", currentPosition);
			CameraController.ShakeCamera(0.5f);
		}

		void CreateEarthWheel(Vector2 givenPosition, Vector2 givenOffset, float givenRange)
		{
			// Each wheel's position comes from GetSafeLinecastVector along the perpendicular by
			// its offset, checked against layerAll.
			currentEW = ChaosInst<EarthWheel>(EarthWheel.Prefab, 
				Globals.GetSafeLinecastVector(givenPosition, givenOffset, givenRange,
					ChaosCollisions.layerAll));			
			currentEW.targetVector = inputVector;
			currentEW.attack.knockbackOverwriteVector = inputVector;
			if(isUltimate) {
				currentEW.attack.SetAttackInfo(parent.skillCategory, skillID, 2, true);
				currentEW.maxHitCount = 12;
				currentEW.largeVersion = true;
			}
			else {
				currentEW.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
				currentEW.maxHitCount = 10;
			}
		}
	}
}
