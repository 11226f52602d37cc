/*
 * Three-step basic melee combo that, after the base attack spawns its object, plays a large,
 * medium or small slash animation on it by combo step. When empowered, each step also launches a
 * WindSlashProjectile along the aim, faster and bigger on earlier steps.
 */
using UnityEngine;

public partial class Player : Entity
{
	public class WindSlashBasic : MeleeAttackState
	{
		public static string staticID = "WindSlashBasic";
		/// <summary>
		/// The projectile's attack info uses this ID rather than staticID.
		/// </summary>
		static string projSkillID = "WindSlashProjectile";

		static Vector3 smallScale = new Vector3(0.5f, 0.5f, 1),
		medScale = new Vector3(0.625f, 0.625f, 1),
		largeScale = new Vector3(0.75f, 0.75f, 1);

		// Define class-exclusive variables

		public Projectile currentWS;

		public WindSlashBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			isBasic = true;

			isMeleeSkill = true;

			attackPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/WindSlashBasic.prefab");

			destroyAttackObjectOnExit = false;

			maxComboCount = 3;

			animStartTime = 0.15f;
			animExecTime = 0.3f;

			baseCancelThreshold = 0.5f;
			finalCancelThreshold = 0.5f;

			baseRunThreshold = 0.8f;
			finalRunThreshold = 0.9f;

			baseExitThreshold = 1;
			finalExitThreshold = 1;

			sfxNames = new string[maxComboCount];

			for(int i = 0; i < maxComboCount; i++)
			{
				sfxNames[i] = "WindSlashBasic";
			}

			autoHoldStat.BaseValue = true;
		}
		
		public override void ExecuteAttack()
		{
			base.ExecuteAttack();

			// Step 0 gets speed 26 and scale 0.75, step 1 gets 25 and 0.625, and any later step 24
			// and 0.5.
			switch(calcComboCounter)
			{
				case 0:
					currentAttackObject.anim.Play("LargeSlashAlt", -1, 0);

					if(IsEmpowered)
					{
						CreateEmpoweredProjectile(26, largeScale);
					}
				break;

				case 1:
					currentAttackObject.anim.Play("MedSlashAlt", -1, 0);

					if(IsEmpowered)
					{
						CreateEmpoweredProjectile(25, medScale);
					}
				break;

				default:
					currentAttackObject.anim.Play("SmallSlashAlt", -1, 0);

					if(IsEmpowered)
					{
						CreateEmpoweredProjectile(24, smallScale);
					}
				break;
			}
		}

		void CreateEmpoweredProjectile(float givenSpeed, Vector3 givenScale)
		{
			// The projectile is placed under the player's parent transform, so it isn't a child of
			// the player.
			currentWS = Projectile.CreateProjectile(parent, WindSlashProjectile.Prefab,
				parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector),
				parent.transform.parent);

			currentWS.attackBox.SetAttackInfo(parent.skillCategory, projSkillID, currentLevel);
			currentWS.moveVector = inputVector;
			currentWS.moveSpeed = givenSpeed;
			currentWS.projectileCollisionModifier = 5;
			currentWS.transform.localScale = givenScale;
		}
	}
}
