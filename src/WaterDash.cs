/*
 * Dash that, with its cooldown ready, raises the player's shield and wraps them in a spinning
 * water ball projectile whose attack box records every entity it touches. Each physics step pins
 * the ball to the attack origin and gives recorded entities the player's velocity, carrying them
 * along the dash. OnExit removes what is left of the shield bonus, then resets the ball if the
 * next state is Hurt or Dead, or else launches it along the aim at attack level 2 and releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public class WaterDash : BaseDashState
	{
		public static string staticID = "WaterDash";
		// Define class-exclusive variables

		static int hitCount = 8;

		int shieldIncrease = 25;

		WaterBallProjectile currentWB;

		List<Entity> hitEntList = new List<Entity>();

		Entity currentEnt;

		int shieldOriginalValue;

		int shieldCurrentValue;

		NumVarStatMod shieldMod;

		bool shieldApplied;

		public WaterDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			InitChargeSkillSettings(1, 0, skillData, this);

			shieldMod = new NumVarStatMod(staticID, shieldIncrease, 10,
				VarStatModType.Additive);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);

			// The shield bonus is 50 when empowered, 25 otherwise.
			shieldMod.modValue = IsEmpowered ? 50 : 25;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			if(cooldownReady)
			{
				ApplyStopElement();

				SetShieldStatus(true);
				shieldApplied = true;

				hitEntList.Clear();

				CreateWaterBall();

				SoundManager.PlayWithDistAndSPR("AquaPrisonImpact",
					parent.transform.position);
			}
		}
		
		public override void FixedUpdate()
		{
			if(currentWB != null)
			{
				currentWB.transform.position = parent.attackOriginTrans.position;

				// Iterates backwards so destroyed entries can be removed in place; entities
				// without a rigidbody or health, or that ignore grabs or knockback, are left
				// alone.
				for(int i = hitEntList.Count - 1; i >= 0; i--)
				{
					if(hitEntList[i] == null)
					{
						hitEntList.RemoveAt(i);
					}
					else
					{
						if((currentEnt = hitEntList[i]).rigidbody2D == null
							|| currentEnt.health == null || currentEnt.health.ignoreGrab
							|| currentEnt.health.IgnoreKnockback)
						{
							continue;
						}

						currentEnt.rigidbody2D.velocity = parent.rigidbody2D.velocity;
					}
				}
			}

			base.FixedUpdate();
		}

		public override void OnExit()
		{
			base.OnExit();

			if(shieldApplied)
			{
				shieldApplied = false;
				SetShieldStatus(false);
			}

			if(currentWB != null)
			{
				if(fsm.nextStateName.Contains("Hurt") || fsm.nextStateName.Contains("Dead"))
				{
					currentWB.ResetProjectile();
				}
				else
				{
					currentWB.moveVector = inputVector;
					currentWB.attackBox.ChangeAttackInfoLevel(2);
					// Unsubscribing and clearing currentWB stop the released ball from adding to
					// hitEntList or being pinned in FixedUpdate.
					currentWB.attackBox.entityCollisionEventHandlers -= OnHitTarget;
					currentWB.ignoreProjectileCollisions = false;

					currentWB = null;

					SoundManager.PlayAudioWithDistance("AquaVortex",
						parent.transform.position, null, 24, -1,
						Random.Range(0.85f, 0.95f));
				}
			}
		}

		void SetShieldStatus(bool givenStatus)
		{
			// Removal takes back only what remains of the bonus. With original 10 and increase 25,
			// raised to 35: a shield above 35, say 40, loses 25 to 15; anything from 11 to 35
			// drops to 10; 10 or less stays.
			shieldCurrentValue = parent.health.CurrentShieldValue;

			if(givenStatus)
			{
				parent.health.shieldStat.AddMod(shieldMod);

				shieldOriginalValue = shieldCurrentValue;
				// shieldIncrease is copied from the mod so removal subtracts the same amount that
				// was added.
				shieldIncrease = (int)shieldMod.modValue;
				parent.health.CurrentShieldValue += shieldIncrease;
			}
			else
			{
				if(shieldCurrentValue > shieldOriginalValue)
				{
					if(shieldCurrentValue > shieldOriginalValue + shieldIncrease)
					{
						parent.health.CurrentShieldValue -= shieldIncrease;
					}
					else if(shieldCurrentValue > shieldOriginalValue)
					{
						parent.health.CurrentShieldValue = shieldOriginalValue;
					}
				}

				parent.health.shieldStat.RemoveMod(shieldMod);
			}
		}

		void CreateWaterBall()
		{
			currentWB = this.ChaosInst<WaterBallProjectile>(WaterBallProjectile.Prefab,
				(Vector2)parent.attackOriginTrans.position);

			currentWB.parentObject = parent.gameObject;
			currentWB.parentEntity = parent;

			currentWB.UpdateCalculatedDamage(true);

			currentWB.attackBox.knockbackOverwriteVector = inputVector;
			currentWB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);

			currentWB.released = true;
			currentWB.targetHit = true;
			currentWB.maxCharge = hitCount;
			currentWB.currentCharge = hitCount;
			currentWB.disableBlast = true;
			currentWB.hitStopwatchID = ChaosStopwatch.Begin(0, true, 0.0625f, hitCount);

			currentWB.rotation = true;
			// Spin and sprite mirroring follow the aim's horizontal sign; a purely vertical aim
			// counts as left.
			currentWB.rotationsPerSecond = inputVector.x > 0 ? -5 : 5 ;

			currentWB.projectileSprite.transform.localScale = inputVector.x > 0 ?
				Vector3.one :
				new Vector3(-1, 1, 1) ;

			currentWB.attackBox.transform.localScale = Vector3.one * 1.5f;

			// Disable further collisions
			currentWB.ignoreProjectileCollisions = true;

			currentWB.Show();

			// Removing before adding keeps OnHitTarget subscribed once.
			currentWB.attackBox.entityCollisionEventHandlers -= OnHitTarget;
			currentWB.attackBox.entityCollisionEventHandlers += OnHitTarget;
			PoolManager.GetPoolItem<WaterDropEmitter>().Emit(10, currentWB.transform.position,
				WaterDropEmitter.MedWaterExplosionOverride);
		}

		void OnHitTarget(Entity hitEnt)
		{
			// Each entity is held once however often it is hit.
			if(!hitEntList.Contains(hitEnt))
			{
				hitEntList.Add(hitEnt);
			}
		}
	}
}
