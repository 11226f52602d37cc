/*
 * Cursed, hub-only item that applies an Override stat mod of value 1 to damage taken, health and
 * shield for every active player and every enemy. Enemies present at activation are changed
 * directly, and later ones are changed through the enemy spawn event. The final boss has its chaos
 * shield mod set instead of its shield stat. The static SummonedEntity.useHealthOverride flag is
 * toggled too, and deactivation runs the same steps with false.
 */
using UnityEngine;

public class OneHPOneDamage : Item
{
	#region Constructor
	public OneHPOneDamage() : base()
	{
		ID = staticID;
		category = Item.Category.Offense;
		isCursed = true;
		hubOnly = true;

		overrideMod = new NumVarStatMod(ID, 1f, 0, VarStatModType.Override);
		// The same override plus a trailing true argument, used only for the final boss's chaos
		// shield state.
		finalBossMod = new NumVarStatMod(ID, 1f, 0, VarStatModType.Override, true);
	}
	#endregion

	public static string staticID = "OneHPOneDamage";

	#region Data
	private NumVarStatMod overrideMod;
	private NumVarStatMod finalBossMod;
	#endregion

	#region Activation Methods
	public override void Activate()
	{
		SetModStatus(true);
	}
	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		foreach(Player player in GameController.activePlayers)
		{
			if(player == null)
			{
				continue;
			}
			player.health.damageTakenStat.Modify(overrideMod, givenStatus);
			player.health.healthStat.Modify(overrideMod, givenStatus);
			player.health.shieldStat.Modify(overrideMod, givenStatus);
		}

		// Unsubscribing first keeps one subscription across repeated activations.
		Enemy.enemySpawnEventHandlers -= new Enemy.EnemySpawnEventHandler(OnEnemySpawn);
		if (givenStatus)
		{
			Enemy.enemySpawnEventHandlers += new Enemy.EnemySpawnEventHandler(OnEnemySpawn);
		}

		for(int index = 0; index < GameController.enemies.Count; index++)
		{
			if(GameController.enemies[index] != null)
			{
				// Each enemy list entry's Enemy component is fetched, and ApplyEnemyMods skips it
				// if the component or its health is missing.
				ApplyEnemyMods(GameController.enemies[index].GetComponent<Enemy>(), givenStatus);
			}
		}

		SummonedEntity.useHealthOverride = givenStatus;
	}

	/// <summary>
	/// Spawns only ever add the mods, and removal on deactivation comes from the loop over current
	/// enemies.
	/// </summary>
	private void OnEnemySpawn(Enemy givenEnemy)
	{
		ApplyEnemyMods(givenEnemy, true);
	}

	private void ApplyEnemyMods(Enemy givenEnemy, bool givenStatus)
	{
		if(givenEnemy != null && givenEnemy.health != null)
		{
			givenEnemy.health.damageTakenStat.Modify(overrideMod, givenStatus);
			givenEnemy.health.healthStat.Modify(overrideMod, givenStatus);

			// On deactivation the boss's shield mod is set to null rather than a stat mod being
			// removed.
			if (givenEnemy is FinalBoss)
			{
				(givenEnemy as FinalBoss).chaosShieldState.SetShieldMod(givenStatus ? finalBossMod : null);
			}
			else
			{
				givenEnemy.health.shieldStat.Modify(overrideMod, givenStatus);
			}
		}
	}
	#endregion
}
