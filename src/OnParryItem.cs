/*
 * Gives parry items a shared base that runs an effect when the owning player parries. Activate and
 * Deactivate both go through SetHandlers. SetHandlers turns a parry-check stat mod on or off on
 * the player and subscribes or unsubscribes OnParry from the player's parry event. Subclasses
 * override OnParry for the effect, and some override SetHandlers to merge with other items.
 */
using UnityEngine;

public class OnParryItem : Item {
	public 					OnParryItem	() {	}
	public override			void	Activate		() { SetHandlers(true); }
	public override			void	Deactivate		() { SetHandlers(false); }

	/// <summary>
	/// A parry counts as new only when the player's previous FSM state was not the parry state, so
	/// it triggers once per parry. It is false when there is no parent player.
	/// </summary>
	public					bool	IsNewParry		{	get { return parentPlayer != null && parentPlayer.fsm.previousStateName != Player.ParryState.staticID; }	}
	/// <summary>
	/// Uses squared distance, so 7 means about 2.65 units. For example, an attacker 2 units away
	/// gives 4 &lt; 7 and counts as melee. A null info is never melee.
	/// </summary>
	public					bool	IsMeleeParry	(AttackInfo givenInfo) { return givenInfo != null && (givenInfo.attackerPosition - givenInfo.targetPosition).SqrMagnitude() < 7; }

	public virtual			void	SetHandlers		(bool givenStatus) {
														// The mod is built lazily once per instance, keyed
														// by the item ID, so the same instance is added and
														// removed.
														if (parryMod == null)
														parryMod = new BoolVarStatMod(ID, true);
														if (SetParentAsPlayer()) {
														  parentPlayer.SetParryCheckStatus(parryMod, givenStatus);
														  // Removing the handler first keeps OnParry
														  // registered at most once, even if SetHandlers(true)
														  // runs twice.
														  parentPlayer.parryEventHandlers -= OnParry; if (givenStatus) parentPlayer.parryEventHandlers += OnParry;
														}
													}
	public virtual			void	OnParry			(AttackInfo givenInfo, Vector2 givenInputVec) {	}

	private BoolVarStatMod parryMod;
}
