/*
 * While active, enables overheal on the parent's health and listens for its heal events. Each heal
 * that overflows drops gold worth a fifth of the overheal at the entity's position. Heals on a
 * dead or zero-health entity are skipped, as are heals in a boss scene while the player is
 * invulnerable and in a pause state.
 */
using Rewired;
using System;
using UnityEngine;

public class OverhealGivesGold : Item {
	public 					OverhealGivesGold				() { ID = staticID; category = Category.Misc; overhealMod = new BoolVarStatMod(ID, true); }
	public override			void				Activate		() { SetModStatus(givenStatus: true); }
	public override			void				Deactivate		() { SetModStatus(givenStatus:  false); }
			/// <summary>
			/// Removing the handler before adding it keeps at most one registration. Without a
			/// parent entity, nothing is toggled.
			/// </summary>
			private			void				SetModStatus	(bool givenStatus) { if (parentEntity == null) return; parentEntity.health.allowOverheal.Modify(overhealMod, givenStatus); parentEntity.health.healEventHandlers -= OnHealEvent; if (givenStatus) parentEntity.health.healEventHandlers += OnHealEvent; }
	/// <summary>
	/// Gold is truncated: 12 overheal gives (int)2.4 = 2 gold, and anything under 5 overheal gives
	/// 0. Heals with no overflow return at once.
	/// </summary>
	private					void				OnHealEvent		(int healVal, int overhealVal = 0) { if (overhealVal <= 0 || parentEntity == null || parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.health.CurrentHealthValue <= 0) return; if (NextLevelLoader.InBossScene() && parentPlayer.health.invulnerable && parentPlayer.fsm.currentStateName.Contains("Pause")) return; LootManager.DropGold(parentEntity.transform.position, (int)(overhealVal * 0.2f)); }

	private BoolVarStatMod overhealMod;


	public static string staticID = "OverhealGivesGold";
}
