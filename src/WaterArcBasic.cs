/*
 * Three-step basic ranged combo that fires curving water arc projectiles from the attack origin.
 * ExecuteAttack skips the base version: it runs the combo count, self-transition and execute event
 * itself, then spawns one arc curving to the side set by facing and forehand, plus a mirrored arc
 * on a DoubleShot step. Each arc gets its own sort offset and emits water drop and hit particles
 * beside its start.
 */
using UnityEngine;

public partial class Player : Entity
{
	public class WaterArcBasic : MeleeAttackState
	{
		public static string staticID = "WaterArcBasic";
		// Define class-exclusive variables

			WaterArcProjectile currentWA;

		public WaterArcBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			isBasic = true;

			isProjectileSkill = true;

			attackPrefab = WaterArcProjectile.Prefab;
			setParent = false;

			destroyAttackObjectOnExit = false;

			updateSkillLevel = false;

			maxComboCount = 3;

			animStartTime = 0.2f;
			animExecTime = 0.3f;

			baseCancelThreshold = 0.5f;
			finalCancelThreshold = 0.55f;

			baseRunThreshold = 0.7f;
			finalRunThreshold = 0.9f;

			baseExitThreshold = 1;
			finalExitThreshold = 1;

			flipObjectForBackhand = false;

			attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 1, 10,
				VarStatModType.OverrideWithMods);

			finalAttackMoveSpeedMod = attackMoveSpeedMod;

			// One sound name per combo step, all the same.
			sfxNames = new string[maxComboCount];

			for(int i = 0; i < maxComboCount; i++)
			{
				sfxNames[i] = "WaterArcBasic";
			}

			autoHoldStat.BaseValue = true;
		}

		/// <summary>
		/// With maxComboCount 3, the third step fires two arcs, and so does the second when
		/// repeatFinalHit is set.
		/// </summary>
		public bool DoubleShot => comboCounter == maxComboCount
			|| (repeatFinalHit && comboCounter == maxComboCount - 1);

		public override void PlayAnimation(int attackCount)
		{
			// attackCount isn't read; the last step plays the PBAoE animation, the others the next
			// hand animation, from animStartTime.
			parent.anim.PlayDirectional(comboCounter == maxComboCount ?
				parent.PBAoEAnimStr : parent.NextHandAnimStr, normalizedTime:animStartTime) ;
		}
		
		public override void ExecuteAttack()
		{
			// Note: Don't use attackScale with projectiles, it can throw off
			// hitbox illusion if the projectile is off centered

			HandleComboCount(comboCounter);
			HandleSelfTransition(comboCounter);
			AnnounceSkillExecuteEvent();

			// Facing right, a forehand gives a positive arc; facing left, a backhand does.
			bool positiveArc = parent.isFacingRight ?
				parent.forehandAnimPlayed : !parent.forehandAnimPlayed ;

			CreateWaterArc(positiveArc);

			if(DoubleShot)
			{
				CreateWaterArc(!positiveArc);
			}
		}

		
		void CreateWaterArc(bool givenArc)
		{
			currentWA = Instantiate(attackPrefab, parent.attackOriginTrans.position,
				Globals.GetRotationQuaternion(inputVector)).GetComponentInChildren<WaterArcProjectile>();

			currentWA.parentObject = parent.gameObject;
			currentWA.parentEntity = parent;
			currentWA.targetVector = inputVector;
			currentWA.flyTime = 0.25f;
			currentWA.arcRange = 5;
			currentWA.positiveApproach = givenArc;

			currentWA.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentWA.attackBox.knockbackOverwriteVector = inputVector;

			currentWA.spawnPos = parent.attackOriginTrans.position;

			// Facing right or down sets offset 0; otherwise -1 goes to the arc whose sign matches
			// the facing side, and any other arc keeps its instantiated offset.
			if(parent.facingDirection == FacingDirection.Right)
			{
				currentWA.sortSpriteLayer.yValueOffset = 0;
			}
			else if(parent.facingDirection == FacingDirection.Down)
			{
				currentWA.sortSpriteLayer.yValueOffset = 0;
			}
			else if (givenArc && parent.isFacingRight)
			{
				currentWA.sortSpriteLayer.yValueOffset = -1;
			}
			else if(!givenArc && !parent.isFacingRight)
			{
				currentWA.sortSpriteLayer.yValueOffset = -1;
			}

			currentWA.isEmpowered = IsEmpowered;

			// The splash sits half a unit ahead along the aim, 0.75 units to one side for a
			// positive arc or 1 unit to the other side otherwise.
			Vector3 dropPos = (Vector3)((Vector2)currentWA.transform.position + inputVector * 0.5f
				+ Globals.GetPerpendicular(inputVector) * (givenArc ? -0.75f : 1));

			PoolManager.GetPoolItem<WaterDropEmitter>().Emit(2, dropPos,
				WaterDropEmitter.MedWaterExplosionOverride, Vector3.zero, 0.1f);

			PoolManager.GetPoolItem<ParticleEffect>("WaterHitSmallEffect")
				.Emit(1, dropPos, null, Globals.GetRotationVector(inputVector), 0.1f);
		}
	}
}
