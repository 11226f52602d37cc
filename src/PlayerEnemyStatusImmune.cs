/*
 * Makes a hub-only cursed item that makes players and enemies ignore burn, slow, poison, shock and
 * freeze. It also applies a 0.2 multiplicative damage mod to players' skill damage and to enemy
 * damage. SetStatus covers current active players and existing enemies. While the item is active,
 * a spawn handler gives the immunity to new enemies. Deactivation removes the mods from current
 * entities and unsubscribes the handler.
 */
using UnityEngine;

public class PlayerEnemyStatusImmune : Item {
	/// <summary>
	/// One BoolVarStatMod instance is shared by all five ignore flags on every entity, so adding
	/// and removing it stays symmetric.
	/// </summary>
	public 				PlayerEnemyStatusImmune		() { ID = staticID; category = Category.Defense; isCursed = true; hubOnly = true;  ignoreMod = new BoolVarStatMod(ID, true, 5); damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative); }
	protected override	string			ExtraInfo					{ get { return PercentToStr(damageMod, "+"); } }

	public override		void			Activate					() { SetStatus(givenStatus: true); }
	public override		void			Deactivate					() { SetStatus(givenStatus:  false); }
						void			SetStatus					(bool givenStatus) {
																	  // Only players in the active list at the moment of
																	  // toggling are affected.
																	  foreach (Player player in GameController.activePlayers) {
																		if (player == null) continue;
																		player.health.ignoreBurn.Modify(ignoreMod, givenStatus);			player.health.ignoreSlow.Modify(ignoreMod, givenStatus);			player.health.ignorePoison.Modify(ignoreMod, givenStatus);
																		player.health.ignoreShock.Modify(ignoreMod, givenStatus);			player.health.ignoreFreeze.Modify(ignoreMod, givenStatus);
																		StatManager.ModifyAllStatData(damageMod, player.skillCategory, "damage", IgnoreStatusConditional, givenStatus);			}
																	  // The handler is removed before it is re-added, so
																	  // it stays registered at most once. It is left
																	  // unsubscribed when the item is disabled.
																	  Enemy.enemySpawnEventHandlers -= OnEnemySpawn; if (givenStatus) Enemy.enemySpawnEventHandlers += OnEnemySpawn;
																	  // The enemy damage mod uses IgnoreStatusAndHazard as
																	  // its filter instead of the player's
																	  // IgnoreStatusConditional.
																	  StatManager.ModifyAllStatData(damageMod, Enemy.globalEnemySkillCategory, "damage", this.IgnoreStatusAndHazard, givenStatus);
																	  for (int i = 0; i < GameController.enemies.Count; ++i)
																	  if (GameController.enemies[i] != null) ApplyModToEnemy(GameController.enemies[i].GetComponent<Enemy>(), givenStatus);
																	}
						/// <summary>
						/// New spawns only ever receive the mod, because the subscription exists
						/// only while the item is active.
						/// </summary>
						void			OnEnemySpawn				(Enemy givenEnemy) { ApplyModToEnemy(givenEnemy, givenStatus: true); }
						void			ApplyModToEnemy				(Enemy givenEnemy, bool givenStatus) {
																	  if (givenEnemy != null && givenEnemy.health != null) {
																		givenEnemy.health.ignoreBurn.Modify(ignoreMod, givenStatus);		givenEnemy.health.ignoreSlow.Modify(ignoreMod, givenStatus);		givenEnemy.health.ignorePoison.Modify(ignoreMod, givenStatus);
																		givenEnemy.health.ignoreShock.Modify(ignoreMod, givenStatus);		givenEnemy.health.ignoreFreeze.Modify(ignoreMod, givenStatus); }
																	}
	/// <summary>
	/// True only for non-null stat data whose isStatusEffect flag is false.
	/// </summary>
	private				bool			IgnoreStatusAndHazard		(StatData givenSD) { return givenSD != null && givenSD.GetValue<bool>("isStatusEffect") == false; }

	private BoolVarStatMod ignoreMod;
	private NumVarStatMod damageMod;

	public static string staticID = "PlayerEnemyStatusImmune";
}
