/*
 * Makes a cursed item that, while active, adds 0.15 to criticalHitChance across the player's skill
 * stat data and 0.3 across the global enemy skill category. Both mods are toggled together, so
 * deactivation removes both. The item info shows the player's bonus.
 */
using UnityEngine;

public class PlayerEnemyCritChanceUp : Item {
	public 				PlayerEnemyCritChanceUp		() { ID = staticID; category = Category.Offense; isCursed = true; playerCritMod = new NumVarStatMod(ID, 0.15f); enemyCritMod = new NumVarStatMod(ID, 0.3f); }
	protected override	string			ExtraInfo					{ get { return PercentToStr(playerCritMod, "+"); } }

	public override		void			Activate					() { SetModStatus(givenStatus: true); }
	public override		void			Deactivate					() { SetModStatus(givenStatus:  false); }
						/// <summary>
						/// Uses the same field name for both calls. Only the skill category and the
						/// mod differ.
						/// </summary>
						void			SetModStatus				(bool givenStatus) { StatManager.ModifyAllStatData(playerCritMod, parentSkillCategory, critFieldStr, IgnoreStatusConditional, givenStatus); StatManager.ModifyAllStatData(enemyCritMod, Enemy.globalEnemySkillCategory, critFieldStr, IgnoreStatusConditional, givenStatus); }

	private NumVarStatMod playerCritMod;
	private NumVarStatMod enemyCritMod;

	public static string staticID = "PlayerEnemyCritChanceUp";
	private static string critFieldStr = "criticalHitChance";
}
