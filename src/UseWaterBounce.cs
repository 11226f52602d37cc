/*
 * Constructs the Water Bounce state so it may transition into itself and repeat. It registers
 * charge settings through InitChargeSkillSettings with 4 and 0f.
 */
using Chaos;
using UnityEngine;

public partial class Player
{
    public partial class UseWaterBounce : ProjectileAttackState
    {
		private WaterBounceProjectile currentWB;
		private Vector2 checkAimVec;
		private Vector2 spawnPosition;

		public UseWaterBounce(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) 
		{
			allowSelfTransition = true;
			allowRepeating = true;
			SetAnimTimes(0.25f,
					   0.2f,
					   0.3f,
					   0.4f,
					   0.6f,
					   1f);
			InitChargeSkillSettings(4, 0f, skillData, this);
		}
	}
}
