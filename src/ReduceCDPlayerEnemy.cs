/*
 * Trades faster player cooldowns (-0.75) for more damage taken (+0.25), while enemies get shorter
 * cooldowns, windups and exits (-0.3 each) and 30% faster movement. Player and static enemy stats
 * change once per toggle. Speed is applied to enemies already present, and while active, to each
 * new enemy through the spawn event.
 */
using UnityEngine;

public class ReduceCDPlayerEnemy : Item
{
    public static string staticID = "ReduceCDPlayerEnemy";

    private NumVarStatMod playerCDMod;
    private NumVarStatMod damageMod;
    private NumVarStatMod enemyCDMod;
    /// <summary>
    /// One instance is added to both the windup and exit multiplier stats, so one removal call per
    /// stat undoes both.
    /// </summary>
    private NumVarStatMod enemyCastMod;
    private NumVarStatMod enemySpeedMod;

    protected override string ExtraInfo { get { return PercentToStr(playerCDMod, "-") + " | " + PercentToStr(damageMod, "+"); } }

    public ReduceCDPlayerEnemy()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
        hubOnly = true;

        playerCDMod = new NumVarStatMod(ID, -0.75f, 10, VarStatModType.Multiplicative, false);
        damageMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Multiplicative, false);
        enemyCDMod = new NumVarStatMod(ID, -0.3f, 10, VarStatModType.Multiplicative, false);
        enemyCastMod = new NumVarStatMod(ID, -0.3f, 10, VarStatModType.Multiplicative, false);
        enemySpeedMod = new NumVarStatMod(ID, 0.3f, 10, VarStatModType.Multiplicative, false);
    }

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
        foreach (Player player in GameController.activePlayers)
        {
            StatManager.ModifyAllStatData(playerCDMod, player.skillCategory, "cooldown", IgnoreStatusConditional, givenStatus);
            player.health.damageTakenStat.Modify(damageMod, givenStatus);
        }

        // These stats are static, so they affect every enemy skill, not only enemies present now.
        Enemy.SkillState.CooldownMultiStat.Modify(enemyCDMod, givenStatus);
        Enemy.SkillState.WindupMultiStat.Modify(enemyCastMod, givenStatus);
        Enemy.SkillState.ExitMultiStat.Modify(enemyCastMod, givenStatus);

        Enemy.enemySpawnEventHandlers -= OnEnemySpawn;

        if (givenStatus == true)
            Enemy.enemySpawnEventHandlers += OnEnemySpawn;

        // The same loop applies or removes speed on current enemies. Entries with no Enemy
        // component are skipped inside ApplySpeedModToEnemy.
        for (int i = 0; i < GameController.enemies.Count; i++)
        {
            if (GameController.enemies[i] != null)
                ApplySpeedModToEnemy(GameController.enemies[i].GetComponent<Enemy>(), givenStatus);
        }
    }

    private void OnEnemySpawn(Enemy givenEnemy)
    {
        ApplySpeedModToEnemy(givenEnemy, true);
    }

    private void ApplySpeedModToEnemy(Enemy givenEnemy, bool givenStatus)
    {
        if (givenEnemy != null && givenEnemy.movement != null)
            givenEnemy.movement.moveSpeedStat.Modify(enemySpeedMod, givenStatus);
    }
}
