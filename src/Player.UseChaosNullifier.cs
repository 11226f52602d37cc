/*
 * Spawns a chaos nullifier object at the player's feet during the ground-slam animation and gives
 * its attack the player's skill category, this skill's ID and level 1.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
	public class UseChaosNullifier : SkillState
	{
		public static string staticID = "UseChaosNullifier";
		public UseChaosNullifier(FSM parentFSM, Player parentEntity) :
			base(staticID, parentFSM, parentEntity)
		{
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.65f, odPauseValue, 1f);
		}
		ChaosNullifier currentCN;
		public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			currentCN = ChaosInst<ChaosNullifier>(ChaosNullifier.Prefab, parent.transform.position);
			currentCN.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
		}
	}
}
