/*
 * Cursed relic that raises player damage by 0.2 and lowers move speed by 0.2 while making enemies
 * ignore knockback. A single BoolVarStatMod is shared by every enemy's ignore-knockback stat.
 * Living enemies gain or lose it when the relic toggles, and enemies spawned while it is active
 * get it through the static spawn event.
 */
using UnityEngine;

public class DamageUpNoEnemyKnockback : Item {
	public static string staticID = "DamageUpNoEnemyKnockback";

	private NumVarStatMod damageMod, playerSpeedMod;
	private BoolVarStatMod kbMod;
	
	/// <summary>
	/// Scratch reference for the enemy loop; it carries no state between calls.
	/// </summary>
	private Enemy curEnemy;
	
	public DamageUpNoEnemyKnockback () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		
		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
		playerSpeedMod = new NumVarStatMod(ID, -0.2f, 10, VarStatModType.Multiplicative);
		kbMod = new BoolVarStatMod(ID, true, 1);
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(damageMod, "+") + " | " + PercentToStr(playerSpeedMod, "-");
		}
	}

	public override void Activate () {
		SetModStatus(true);
	}
	public override void Deactivate () {
		SetModStatus(false);
	}
	
	private void SetModStatus (bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, givenStatus);
		parentPlayer.movement.moveSpeedStat.Modify(playerSpeedMod, givenStatus);
		
		// Removing first keeps the static spawn event from holding the handler twice.
		Enemy.enemySpawnEventHandlers -= OnEnemySpawn;

		if (givenStatus) {
			Enemy.enemySpawnEventHandlers += OnEnemySpawn;
		}
		
		// Enemies already alive receive or lose the mod here; later ones get it through OnEnemySpawn.
		foreach (GameObject enemyObject in GameController.enemies) {
			if (enemyObject == null) {
				continue;
			}
			
			curEnemy = enemyObject.GetComponent<Enemy>();
			
			if (curEnemy == null || curEnemy.health == null) {
				continue;
			}
			
			curEnemy.health.ignoreKnockbackVarStat.Modify(kbMod, givenStatus);
		}
	}
	
	private void OnEnemySpawn (Enemy newEnemy) {
		if (newEnemy == null || newEnemy.health == null) {
			return;
		}

		newEnemy.health.ignoreKnockbackVarStat.AddMod(kbMod);
	}
}
