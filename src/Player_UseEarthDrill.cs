/*
 * Builds the earth drill attacks and cleans them up. CreateEarthProjDrill launches a fast
 * projectile along drillVector, starting from a jittered point ahead of the attack origin, and
 * plays burst effects there. CreateEarthDrill builds a drill that follows the attack origin;
 * empowered and ultimate state decide its hit count, offset and size. CreateEarthDrill also hooks
 * OnTargetHit to the drill, and ResetCurrentDrill unhooks it before resetting the drill and
 * dropping the reference.
 */
using UnityEngine;

public partial class Player : Entity {
	public partial class UseEarthDrill : Player.SkillState {
		public static string staticID = "UseEarthDrill";
		void CreateEarthProjDrill(float givenDelay)
		{
			// Random.insideUnitCircle adds up to one unit of random offset to a point one
			// drillVector ahead of the attack origin.
			currentEDP = (EarthDrillProjectile)Projectile.CreateProjectile(parent, EarthDrillProjectile.Prefab, (Vector2)parent.attackOriginTrans.position + drillVector + Random.insideUnitCircle, Globals.GetRotationQuaternion(drillVector));
			currentEDP.attackBox.SetAttackInfo(parent.skillCategory, skillID, 3, true);
			currentEDP.attackBox.knockbackOverwriteVector = drillVector;
			currentEDP.moveVector = drillVector;
			currentEDP.speedTime = givenDelay;
			currentEDP.moveSpeed = 28;
			currentEDP.flyTime = 1.5f;
			currentEDP.lifeTime = 1.5f;
			PoolManager.GetPoolItem<DashAirBurst>().Burst(currentEDP.transform.position + (Vector3)drillVector, drillVector);
			PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect")
				.EmitSingle(RockDebrisType.Default, particleCount:3, position: parent.attackOriginTrans.position + (Vector3)drillVector * 0.25f, localEulerAngles: Globals.GetRotationVector(drillVector));
		}
		void CreateEarthDrill(bool givenEmp)
		{
            currentED = ChaosInst<EarthDrill>(EarthDrill.Prefab, (Vector2)parent.attackOriginTrans.position + drillVector, Globals.GetRotationQuaternion(drillVector));
			// Empowered drills use hit tier 2 and get 4 hits, normal ones tier 1 and 6 hits;
			// ultimate then overrides the count to 14.
			currentED.attack.SetAttackInfo(parent.skillCategory, skillID, givenEmp ? 2 : 1, isUltimate);
			currentED.attack.knockbackOverwriteVector = drillVector;
			currentED.attack.entityCollisionEventHandlers += OnTargetHit;
			currentED.hitCount = givenEmp ? 4 : 6;
			currentED.hitInterval = atkInterval;
			currentED.followTransform = parent.attackOriginTrans;
			currentED.followOffset = drillVector * odPauseValue;
			if(isUltimate) {
				currentED.isMega = true;
				currentED.hitCount = 14;
				currentED.followOffset = drillVector * 2.25f;
			}
		}
        void ResetCurrentDrill()
		{
			if(currentED == null)
				return;

			// Unsubscribing before Reset means later hits from this drill object no longer reach
			// this state.
			currentED.attack.entityCollisionEventHandlers -= OnTargetHit;
			currentED.Reset();
			currentED = null;
		}
		void OnTargetHit(Entity givenEntity)
		{
			if(givenEntity == null || givenEntity is Destructible)
				return;

			// Targets that ignore grab cut the player's velocity to one eighth, e.g. a speed of 8
			// drops to 1.
			if(givenEntity.health.ignoreGrab)
				parent.rigidbody2D.velocity *= 0.125f;

			// The targetHit latch lets only the first qualifying hit start the drill's interval;
			// destructibles and null entities never reach here.
			if(!targetHit && currentED != null) {
				targetHit = true;
				currentED.StartInterval();
			}
		}
	}
}
