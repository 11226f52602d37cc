/*
 * A cursed item that speeds up active players by 0.4 and enemies by 0.5, and applies -0.3 to the
 * enemy windup and exit multipliers. The two Enemy.SkillState multipliers are static, so each call
 * modifies them once. Enemy movement is modified on each current enemy directly, and on later
 * spawns through the handler.
 */
using UnityEngine;

public class EnemyPlayerMoveSpeedUp : Item
{
    public EnemyPlayerMoveSpeedUp()
    {
        ID = staticID;
        category = Item.Category.Defense;
        isCursed = true;
        hubOnly = true;

        playerSpeedMod = new NumVarStatMod(ID, 0.4f);
        enemySpeedMod = new NumVarStatMod(ID, 0.5f);
        enemyCastMod = new NumVarStatMod(ID, -0.3f);
    }
    public static string staticID = "EnemyPlayerMoveSpeedUp";
    NumVarStatMod enemySpeedMod;
    NumVarStatMod playerSpeedMod;
    NumVarStatMod enemyCastMod;

    protected override string ExtraInfo
    {
        // Only the player speed gain is listed; the enemy changes are not shown here.
        get { return PercentToStr(playerSpeedMod, "+"); }
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        foreach (Player player in GameController.activePlayers)
            player.movement.moveSpeedStat.Modify(playerSpeedMod, givenStatus);

        Enemy.SkillState.WindupMultiStat.Modify(enemyCastMod, givenStatus);
        Enemy.SkillState.ExitMultiStat.Modify(enemyCastMod, givenStatus);

        // Unsubscribing before subscribing keeps a single handler and removes it when givenStatus
        // is false.
        Enemy.enemySpawnEventHandlers -= OnEnemySpawn;
        if (givenStatus)
            Enemy.enemySpawnEventHandlers += OnEnemySpawn;

        for (int i = 0; i < GameController.enemies.Count; i++)
        {
            if (GameController.enemies[i] != null)
                ApplySpeedModToEnemy(GameController.enemies[i].GetComponent<Enemy>(), givenStatus);
        }
    }

    void OnEnemySpawn(Enemy givenEnemy)
    {
        ApplySpeedModToEnemy(givenEnemy, true);
    }

    void ApplySpeedModToEnemy(Enemy givenEnemy, bool givenStatus)
    {
        // Enemies with no movement component get no speed change.
        if (givenEnemy != null && givenEnemy.movement != null)
            givenEnemy.movement.moveSpeedStat.Modify(enemySpeedMod, givenStatus);
    }
}
