/*
 * Dash skill that, on entering with its cooldown ready, fans earth drill projectiles out from half
 * a unit ahead of the attack origin along the aim, giving each its attack info, knockback, flight
 * settings and a debris burst. SetEmpowered switches between three drills and five.
 */
using UnityEngine;

public partial class Player : Entity
{
	public class VineDash : BaseDashState
	{
		public static string staticID = "VineDash";
		// Define class-exclusive variables

		int spawnCount = 3, spawnOffset = 1;

		Vector2 spawnPos;

		EarthDrillProjectile currentDP;

		RockBurstDirectionalEffect currentFX;

		public VineDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			isProjectileSkill = true;

			InitChargeSkillSettings(1, 0, skillData, this);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);

			if(IsEmpowered)
			{
				spawnCount = 5;
				spawnOffset = 2;
			}
			else
			{
				spawnCount = 3;
				spawnOffset = 1;
			}
		}

		public override void OnEnter()
		{
			base.OnEnter();

			// base.OnEnter still runs when the cooldown isn't ready, but no drills are spawned.
			if(!cooldownReady)
				return;

			spawnPos = (Vector2)parent.attackOriginTrans.position + inputVector * 0.5f;

			// One pooled effect item serves every drill of this dash.
			currentFX = PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect");

			for(int i = 0; i < spawnCount; i++)
			{
				SpawnDrill(spawnPos + Globals.GetRotatedCircleVector(8, i - spawnOffset, inputVector));
			}
		}

		void SpawnDrill(Vector2 givenPos)
		{
			currentDP = Projectile.CreateProjectile(parent, EarthDrillProjectile.Prefab,
				givenPos, Globals.GetRotationQuaternion(inputVector)) as EarthDrillProjectile;

			currentDP.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentDP.attackBox.knockbackOverwriteVector = inputVector;

			currentDP.moveVector = inputVector;

			currentDP.lifeTime = 1;
			currentDP.flyTime = 0.6f;
			currentDP.wallCollider.offset = Vector2.zero;

			currentDP.projectileCollisionModifier = 7;

			currentDP.atkCount = 7;
			currentDP.speedTime = 0.2f;

			currentDP.isEmpowered = IsEmpowered;

			// Debris is thrown opposite the aim.
			currentFX.EmitSingle(RockDebrisType.Default, 2, givenPos, null, Globals.GetRotationVector(-inputVector));
		}
	}
}
