/*
 * Void Shift works in two presses. The first cast throws one portal, or six fanned around the aim
 * for the ultimate. A later cast, while that portal is still live and not yet queued to detonate,
 * plays the AoE animation and detonates it instead. vsArray holds the portals in throw order;
 * ActiveVS returns the first live one and DetonateAvailable caches it in currentVS. The cooldown
 * waits until no detonation is available. Entering a survival room moves every portal and its exit
 * to the given point.
 */
using System.Collections;
using System.Collections.Generic;
using Chaos;
using UnityEngine;

public partial class Player
{
    public class UseVoidShift : ProjectileAttackState
    {
		public static string staticID = "UseVoidShift";
		/// <summary>
		/// This sets both the number of portals in an ultimate and the size of vsArray.
		/// </summary>
		private static int vsIndexMax = 6;
		private static float vsDelayIncrement = 0.125f;
		private static float openTime = 2f;

		private VoidShift currentVS;
		private int vsIndexCount = 0;
		bool useDetonate = false;
		Vector2 currentPosition;
		Vector2 attackPosition;
		Vector2 throwVector;
		private VoidShift[] vsArray = new VoidShift[vsIndexMax];

		/// <summary>
		/// Only the first vsIndexCount slots are searched, so after a normal cast only slot 0 can
		/// be returned.
		/// </summary>
		VoidShift ActiveVS {
			get {
				for (int i = 0; i < vsIndexCount; i++) {
					if (vsArray[i] != null) {
						return vsArray[i];
					}
				}
				return null; 
			}
		}

		bool DetonateAvailable {
			get {
				currentVS = ActiveVS;
				return currentVS != null && currentVS.detonateQueued == false;
			}
		}

		/// <summary>
		/// Empty override: outside calls to change empowerment do nothing here; the empowered stat
		/// only gets its initial true value in the constructor.
		/// </summary>
		public override void SetEmpowered(bool gs, BoolVarStatMod gm) {

		}

		public override string OnEnterAnimStr => useDetonate ? parent.PBAoEAnimStr : parent.BackhandAnimStr;

		public UseVoidShift(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) 
		{
			hasSignatureVariant = true;
			empoweredStat.SetInitialBaseValue(true);
			isProjectileSkill = false;
			disableStartCooldown = true;
			SetAnimTimes(0.25f,
					   0.2f,
					   0.3f,
					   0.5f,
					   0.55f,
					   1f);
			// Removing before adding keeps CleanUpVS registered at most once on the player.
			parent.onSurvivalRoomEnterHandlers -= CleanUpVS;
			parent.onSurvivalRoomEnterHandlers += CleanUpVS;
		}

		public override void OnEnter() {
			// The ultimate first detonates any portal left from an earlier cast, then throws all
			// six new ones, never the detonate animation.
			if (isUltimate) {
				vsIndexCount = vsIndexMax;
				useDetonate = false;
				DetonateVS();
			} else {
				vsIndexCount = 1;
				// This must be decided before base.OnEnter, because OnEnterAnimStr reads
				// useDetonate to pick the animation.
				useDetonate = DetonateAvailable;
			}
			base.OnEnter();
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			if (useDetonate) {
				parent.hud.castBar.EndCast();
				DetonateVS();
			} else {
				attackPosition = parent.attackOriginTrans.position;
				parent.hud.castBar.StartCast(ChaosStopwatch.Begin(openTime), false);
				PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, attackPosition + (inputVector * 0.5f));
				SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", attackPosition, 1f);
				CreateVoidShift();
				parent.StartCoroutine(HandleCooldown());
			}
		}

		void CreateVoidShift() {
			currentPosition = parent.transform.position;
			attackPosition = parent.attackOriginTrans.position;
			for (int i = 0; i < vsIndexCount; i++) {
				currentVS = this.ChaosInst<VoidShift>(VoidShift.Prefab, currentPosition);
				currentVS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
				currentVS.isMain = true;
				// Each later portal stays open 0.125 longer than the one before: i=0 gives 2.0 and
				// i=5 gives 2.625.
				currentVS.openTime = openTime + (i * vsDelayIncrement);
				throwVector = Globals.GetRotatedCircleVector(vsIndexCount - 1, i, inputVector);
				// The target is up to 7 units along the throw direction, cut short by the first
				// wall or obstacle the linecast meets.
				currentVS.targetPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (throwVector * 7f), ChaosCollisions.layerAllWallAndObst);
				currentVS.throwStartPos = attackPosition + (throwVector * 0.5f);
				// Only the last portal thrown spawns the pillar, which is the sole one in a normal
				// cast.
				currentVS.spawnChaosPillar = (i + 1) == vsIndexCount;
				currentVS.CreateExitVS();
				// The portals form a chain: the first follows the player, and each later one
				// follows the previous portal's exit and starts in the Hidden animation.
				if (i == 0) {
					currentVS.followTrans = parent.transform;
				} else {
					currentVS.followTrans = vsArray[i - 1].exitVS.transform;
					currentVS.anim.Play("Hidden");
				}
				vsArray[i] = currentVS;
			}
		}

		IEnumerator HandleCooldown() {
			while (DetonateAvailable) {
				yield return null;
			}
			// The cooldown starts only once the main portal is gone or already queued to detonate.
			StartCooldownTimer();
			yield break;
		}

		void CleanUpVS(Vector3 givenPosition) {
			for (int i = 0; i < vsIndexCount; i++) {
				currentVS = vsArray[i];
				if (currentVS == null) {
					continue;
				}
				currentVS.transform.position = givenPosition;
				if (currentVS.exitVS != null) {
					currentVS.exitVS.transform.position = givenPosition;
				}
			}
		}

		void DetonateVS() {
			// This does nothing without a main portal, or if it is already queued, so a repeated
			// call cannot detonate twice.
			if (vsArray[0] == null || vsArray[0].detonateQueued) {
				return;
			}
			vsArray[0].Detonate();
			// The loop runs to vsIndexMax rather than vsIndexCount, so it also reaches ultimate
			// portals. Each one opens i × 0.125 after the call and is then dropped from the array,
			// while slot 0 is kept.
			for (int i = 1; i < vsIndexMax; i++) {
				if (vsArray[i] == null) {
					continue;
				}
				vsArray[i].OpenStopwatchID = ChaosStopwatch.Begin(i * vsDelayIncrement);
				vsArray[i] = null;
			}
		}
	}
}
