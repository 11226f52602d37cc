/*
 * While active, enables overheal on the parent's health and turns half of every overheal into
 * shield. It uses the same heal-event wiring and the same skip rules as the gold variant. The item
 * info shows the entity's current shield value.
 */
using Rewired;
using System;
using UnityEngine;

public class OverhealGrantsShield : Item  {
	public 					OverhealGrantsShield				() { ID = staticID; category = Category.Defense; overhealMod = new BoolVarStatMod(ID, true); }
	public override			void				Activate		() { SetModStatus(givenStatus: true); }
	public override			void				Deactivate		() { SetModStatus(givenStatus:  false); }
	/// <summary>
	/// Returns an empty string when there is no entity or health component, so the info text never
	/// dereferences null.
	/// </summary>
	protected override		string				ExtraInfo		{ get { return parentEntity == null || parentEntity.health == null ? string.Empty : parentEntity.health.shieldStat.CurrentValue.ToString(); } }
			/// <summary>
			/// The handler is removed and then re-added only when enabling, so repeated activation
			/// never stacks subscriptions.
			/// </summary>
			private			void				SetModStatus	(bool givenStatus) { if (parentEntity == null) return; parentEntity.health.allowOverheal.Modify(overhealMod, givenStatus); parentEntity.health.healEventHandlers -= OnHealEvent; if (givenStatus) parentEntity.health.healEventHandlers += OnHealEvent; }
	/// <summary>
	/// Shield gain is truncated: overheal 7 gives (int)3.5 = 3 shield, and overheal 1 gives 0.
	/// Dead, zero-health and paused-invulnerable boss-scene heals are ignored.
	/// </summary>
	private					void				OnHealEvent		(int healVal, int overhealVal = 0) { if (overhealVal <= 0 || parentEntity == null || parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.health.CurrentHealthValue <= 0) return; if (NextLevelLoader.InBossScene() && parentEntity.health.invulnerable && parentEntity.fsm.currentStateName.Contains("Pause")) return; parentEntity.health.CurrentShieldValue += (int)(overhealVal * 0.5f); }

	private BoolVarStatMod overhealMod;


	public static string staticID = "OverhealGrantsShield";
}
