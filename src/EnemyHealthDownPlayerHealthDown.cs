/*
 * A cursed item that applies a -0.4 health mod to every active player and to every non-null listed
 * enemy. While the item is active, a spawn handler applies the same mod to each new enemy.
 * Deactivation removes the mod from the current players and enemies and drops the handler.
 */
using UnityEngine;

public class EnemyHealthDownPlayerHealthDown : Item
{
    public EnemyHealthDownPlayerHealthDown()
    {
        ID = staticID;
        category = Item.Category.Offense;
        isCursed = true;
        hubOnly = true;

        healthMod = new NumVarStatMod(ID, -0.4f);
    }
    public static string staticID = "EnemyHealthDownPlayerHealthDown";
    NumVarStatMod healthMod;

    protected override string ExtraInfo
    {
        get { return PercentToStr(healthMod, "-"); }
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    void SetEventHandlers(bool givenStatus)
    {
        SetModStatus(givenStatus);

        // Removing before adding keeps at most one subscription, whatever the call order.
        Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
        if (givenStatus)
            Enemy.enemySpawnEventHandlers += OnEnemySpawn;
    }

    void OnEnemySpawn(Enemy givenEnemy)
    {
        ApplyHealthModToEntity(givenEnemy, true);
    }

    void SetModStatus(bool givenStatus)
    {
        foreach (Player player in GameController.activePlayers)
            ApplyHealthModToEntity(player, givenStatus);

        for (int i = 0; i < GameController.enemies.Count; i++)
        {
            if (GameController.enemies[i] != null)
                ApplyHealthModToEntity(GameController.enemies[i].GetComponent<Enemy>(), givenStatus);
        }
    }

    /// <summary>
    /// The parameter is an Entity, so players and enemies share this path; null entries are
    /// skipped.
    /// </summary>
    void ApplyHealthModToEntity(Entity givenEntity, bool givenStatus)
    {
        if (givenEntity != null)
            givenEntity.health.healthStat.Modify(healthMod, givenStatus);
    }
}
