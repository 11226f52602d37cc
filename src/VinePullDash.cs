/*
 * Dash that, with its cooldown ready, gathers enemies within 4.25 units in line of sight and sends
 * out up to eight pooled vines from the attack origin. A vine attaches to an enemy's hurt box, and
 * a slot without a usable enemy gets a random target position instead. The target list is cleared
 * after each use.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public class VinePullDash : BaseDashState
	{
		public static string staticID = "VinePullDash";
		// Define class-exclusive variables
		List<GameObject> targetList = new List<GameObject>();

		Enemy currentEnemy;

		Vector2 currentPosition;

		Transform targetTrans;

		public VinePullDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			InitChargeSkillSettings(1, 0, skillData, this);
		}

		public override void OnEnter()
		{
			base.OnEnter();

			if(!cooldownReady)
				return;

			ApplyStopElement();

			targetList = GetAllTargetsInRange(GameController.enemies, parent.transform.position,
				4.25f, false, LOSLayerMask: ChaosCollisions.layerUpperWallAndObst);

			SoundManager.PlayWithDistAndSPR("VineSwing", parent.transform.position);

			// Random vines fill slots only up to index 4: with two enemies, slots 0 and 1 take
			// enemies, 2 to 4 are random and slot 5 ends the loop, giving five vines; with seven
			// enemies, slot 7 ends it, giving seven.
			for(int i = 0; i < 8; i++)
			{
				// Reset every pass so a previous slot's enemy or position never carries over.
				targetTrans = null;
				currentPosition = Vector3.zero;

				if(i < targetList.Count && targetList[i] != null
				&& (currentEnemy = targetList[i].GetComponentInParent<Enemy>()) != null
				&& currentEnemy.hurtBoxTransform != null)
				{
					targetTrans = currentEnemy.hurtBoxTransform;
				}
				else
				{
					if(i > 4)
						break;

					currentPosition = VinePull.GetRandVineTargetPos(parent.attackOriginTrans.position, inputVector);
				}

				CreateVine(parent.attackOriginTrans, targetTrans, currentPosition);
			}

			targetList.Clear();
		}

		void CreateVine(Transform parentTrans, Transform enemyTrans, Vector2 targetPos)
		{
			// Each vine starts half a unit behind the aim, shifted to a random side by 0.125 to
			// 0.2 units.
			PoolManager.GetPoolItem<VinePull>("VinePull").
				Initialize(parentTrans, enemyTrans, targetPos, -inputVector * 0.5f + Globals.GetPerpendicular(inputVector, Globals.RandBool) * Random.Range(0.125f,0.2f), inputVector, parent.skillCategory, skillID, currentLevel, IsEmpowered);
		}
	}
}
