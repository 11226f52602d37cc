/*
 * Fires a chaos eraser projectile along the aim direction while knocking the player back the
 * opposite way. The ultimate version also fires a wider line of parallel erasers.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
	public partial class UseChaosEraser : ProjectileAttackState
	{
		public static string staticID = "UseChaosEraser";
		public override string OnEnterAnimStr { get { return parent.BackhandAnimStr; } }

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			parent.movement.moveVector = -inputVector;
			parent.movement.MoveToMoveVector(20);
			spawnPos = (Vector2)parent.attackOriginTrans.position + inputVector * 0.5f;
			CreateChaosEraser(spawnPos);
			if (isUltimate)
			{
				perpendVec = Globals.GetPerpendicular(inputVector) * 1.25f;
				// Three steps to each side plus the centre make seven erasers in all, spaced 1.25
				// units apart, and every one travels along inputVector.
				for (int a = 1; a < 4; a++)
				{
					CreateChaosEraser(spawnPos + perpendVec * a);
					CreateChaosEraser(spawnPos - perpendVec * a);
				}
			}
		}

		void CreateChaosEraser(Vector2 givenPosition)
		{
			FireProjectile(CreateProjectile(ChaosEraser.Prefab, givenPosition), inputVector);
		}
	}
}
