/*
 * Makes the final combined parry item. Each new parry heals 20 with an effect, spawns a stun burst
 * and an ice burst with a sound at the attack origin, and adds 30 overdrive. It does not override
 * SetHandlers, so it uses the base wiring with no further combining.
 */
using System;
using UnityEngine;

public class ParryTrio : OnParryItem {
	public ParryTrio() { ID = staticID; category = Category.Defense; combineOnly = true; }

	public override void OnParry(AttackInfo givenInfo, Vector2 givenInputVec) {
		if (!IsNewParry) return;

		parentPlayer.health.RestoreHealth(20, showDisplayText: true, playSound: true, fullyRestoreHealth: false, useHealEnterEvent: true);
		UnityEngine.Object.Instantiate(HealthPowerup.EffectPrefab, parentPlayer.transform.position, Quaternion.identity, parentPlayer.transform);
		// The origin is flattened to 2D once, so the stun burst, ice burst and sound all share the
		// same point.
		Vector2 burstPos = (Vector2)parentPlayer.attackOriginTrans.position;
		StunBurst burst = Globals.ChaosInst<StunBurst>(StunBurst.Prefab, null, (Vector3)burstPos);
		burst.attack.SetAttackInfo(parentPlayer.skillCategory, ID, 1, false);
		IceBurst.CreateBurst(burstPos, string.Empty, string.Empty, 1, 2f);
		SoundManager.PlayWithDistAndSPR("IceFormQuick", burstPos, 1f);
		parentPlayer.OverdriveProgress += 30f;
	}


	public static string staticID = "ParryTrio";
}
