using UnityEngine;

/// <summary>
/// Cursed relic: each enemy that spawns has a 25% chance to bring a copy of itself along.
/// </summary>
public class EnemyCountUp : Item
{
	public static string staticID = "EnemyCountUp";

	private static float extraEnemyChance = 0.25f;

	/// <summary>
	/// Copies made by this relic, so a copy's own spawn event does not roll again.
	/// </summary>
	private static System.Collections.Generic.HashSet<GameObject> copies = new System.Collections.Generic.HashSet<GameObject>();

	public EnemyCountUp()
	{
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
		hubOnly = true;
	}

	protected override string ExtraInfo { get { return PercentToStr(extraEnemyChance, "+"); } }

	public override void Activate() { SetEventHandlers(true); }
	public override void Deactivate() { SetEventHandlers(false); }

	private void SetEventHandlers(bool givenStatus)
	{
		Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
		if (givenStatus) { Enemy.enemySpawnEventHandlers += OnEnemySpawn; }
	}

	private void OnEnemySpawn(Enemy givenEnemy)
	{
		if (givenEnemy == null || copies.Remove(givenEnemy.gameObject) || givenEnemy is Boss || givenEnemy.summoned || givenEnemy.parentSummoner != null
			|| Random.value >= extraEnemyChance)
		{
			return;
		}

		copies.Add(Object.Instantiate(givenEnemy.gameObject, givenEnemy.transform.position, givenEnemy.transform.rotation, givenEnemy.transform.parent));
	}
}
