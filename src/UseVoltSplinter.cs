/*
 * Volt Splinter summons its splinters and a lightning burst as soon as the state is entered,
 * rather than at the animation's execute time. Three splinters are spaced evenly on a circle
 * around the hurt box and follow it. The ultimate adds a second splinter at each point, orbiting
 * the opposite way at radius 3, and sets the first ring's radius to 2. Empowerment lengthens
 * flight time and adds ricochets.
 */
using Chaos;
using UnityEngine;

public partial class Player
{
	public class UseVoltSplinter : ProjectileAttackState
	{
		public static string staticID = "UseVoltSplinter";

		private VoltSplinterProjectile currentVS;
		private Transform spawnTrans;
		private Vector2 spawnPos;
		private Vector2 currentPos;
		private float flyTime = 3.75f;
		private int ricochetCount = 5;

		public UseVoltSplinter(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) 
		{
			hasSignatureVariant = true;
			SetAnimTimes(0.15f,
					   0.2f,
					   0.3f,
					   0.8f,
					   0.9f,
					   1f);
		}

		/// <summary>
		/// Both branches set the values explicitly, so removing empowerment restores 3.75 flight
		/// time and 5 ricochets instead of keeping 4.5 and 7.
		/// </summary>
		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			base.SetEmpowered(givenStatus, givenMod);
			if (IsEmpowered) {
				flyTime = 4.5f;
				ricochetCount = 7;
			} else {
				flyTime = 3.75f;
				ricochetCount = 5;
			}
		}

		public override string OnEnterAnimStr => parent.PBAoEAnimStr;

		public override void OnEnter() {
			base.OnEnter();
			// The base execute step is called directly from OnEnter, right after entering.
			base.ExecuteSkill();
			SummonAllSplinters();
			CameraController.ShakeCamera(0.25f);
			Vector3 burstCenter = parent.attackOriginTrans.position;
			// The ultimate passes 4 instead of 3 as the burst's timing argument.
			float burstDelay = isUltimate ? 4f : 3f;
			LightningBurst.CreateBurst(burstCenter, string.Empty, string.Empty, 1, burstDelay, false);
		}

		private void SummonAllSplinters() {
			spawnTrans = parent.hurtBoxTransform;
			currentPos = spawnTrans.position;
			// This produces three splinters normally and six for the ultimate, two per circle
			// point.
			for (int i = 0; i < 3; i++) {
				spawnPos = currentPos + Globals.GetCirclePositionVector(3, i);
				SummonSplinter(spawnPos);
				if (isUltimate) {
					SummonSplinter(spawnPos, true);
				}
			}
		}

		private void SummonSplinter(Vector2 givenPosition, bool useUltOffset = false) {
			currentVS = CreateProjectile(VoltSplinterProjectile.Prefab, givenPosition) as VoltSplinterProjectile;
			currentVS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
			currentVS.followTrans = spawnTrans;
			currentVS.flyTime = flyTime;
			currentVS.ricochetAmount = ricochetCount;
			if (useUltOffset) {
				currentVS.movement.orbitRadius = 3f;
				// The orbit direction is the inverse of whatever the new projectile had, which
				// sets the outer ring against the inner one.
				currentVS.clockwiseOrbit = !currentVS.clockwiseOrbit;
			} else if (isUltimate) {
				currentVS.movement.orbitRadius = 2f;
			}
		}
	}
}
