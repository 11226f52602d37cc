/*
 * A cursed item that lowers enemy health with a -0.25 mod and raises enemy skill damage with a 0.5
 * mod. SetModStatus applies or removes the damage mod on the global enemy skill category, skipping
 * status-effect stats. It also applies the health mod to every non-null enemy already in
 * GameController.enemies. While the item is active, a spawn handler adds the health mod to each
 * new enemy.
 */
using UnityEngine;

public class EnemyHealthDownEnemyDamageUp : Item
{
    public EnemyHealthDownEnemyDamageUp()
    {
        ID = staticID;
        category = Item.Category.Offense;
        isCursed = true;
        hubOnly = true;

        healthMod = new NumVarStatMod(ID, -0.25f);
        damageMod = new NumVarStatMod(ID, 0.5f);
    }
    public static string staticID = "EnemyHealthDownEnemyDamageUp";
    NumVarStatMod damageMod;
    NumVarStatMod healthMod;

    protected override string ExtraInfo
    {
        get { return PercentToStr(healthMod, "-") + " | " + PercentToStr(damageMod, "+"); }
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

        // Unsubscribing first means repeated activation still leaves exactly one subscription, and
        // deactivation leaves none.
        Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
        if (givenStatus)
            Enemy.enemySpawnEventHandlers += OnEnemySpawn;
    }

    void OnEnemySpawn(Enemy givenEnemy)
    {
        // A freshly spawned enemy only ever needs the mod added, never removed.
        ApplyHealthModToEnemy(givenEnemy, true);
    }

    void SetModStatus(bool givenStatus)
    {
        StatManager.ModifyAllStatData(damageMod, Enemy.globalEnemySkillCategory, "damage",
            IgnoreStatusAndHazard, givenStatus);

        for (int i = 0; i < GameController.enemies.Count; i++)
        {
            if (GameController.enemies[i] != null)
                ApplyHealthModToEnemy(GameController.enemies[i].GetComponent<Enemy>(), givenStatus);
        }
    }

    bool IgnoreStatusAndHazard(StatData givenSD)
    {
        // Null stat data and any stat flagged isStatusEffect are excluded from the damage change.
        return givenSD != null && !givenSD.GetValue<bool>("isStatusEffect");
    }

    void ApplyHealthModToEnemy(Enemy givenEnemy, bool givenStatus)
    {
        if (givenEnemy != null)
            givenEnemy.health.healthStat.Modify(healthMod, givenStatus);
    }
}
