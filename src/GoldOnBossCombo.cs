/*
 * An item that drops 50 gold at its holder the first time a boss or mini-boss combo count reaches
 * 33. The drop then stays locked until a level load into a game scene clears the lock. Both combo
 * events feed one shared handler.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldOnBossCombo : Item
{
    public static string staticID = "GoldOnBossCombo";

    private bool lockDrop = false;

    private const int goldDropAmount = 50;
    private const int comboThreshold = 33;

    public GoldOnBossCombo()
    {
        ID = staticID;
        category = Category.Misc;
    }
    
    public override void Activate()
    {
        SetEventHandlers(true);
    }
    
    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        // Every handler is removed first, so repeated activation cannot leave duplicate
        // subscriptions.
        Boss.bossComboEventHandlers -= OnBossCombo;
        MiniBoss.miniBossComboEventHandlers -= OnMiniBossCombo;
        GameController.levelLoadEventHandlers -= OnLevelLoad;

        if (givenStatus)
        {
            Boss.bossComboEventHandlers += OnBossCombo;
            MiniBoss.miniBossComboEventHandlers += OnMiniBossCombo;
            GameController.levelLoadEventHandlers += OnLevelLoad;
        }
    }

    private void OnBossCombo(Boss boss, int comboCount)
    {
        OnEnemyCombo(boss, comboCount);
    }

    private void OnMiniBossCombo(MiniBoss miniBoss, int comboCount)
    {
        OnEnemyCombo(miniBoss, comboCount);
    }

    private void OnEnemyCombo(Enemy enemy, int comboCount)
    {
        // A combo count of 32 does nothing and 33 drops the gold. lockDrop then blocks further
        // drops in the same level.
        if (lockDrop || comboCount < comboThreshold || parentEntity == null || !Globals.InGameScene())
        {
            return;
        }

        LootManager.DropGold(parentEntity.transform.position, goldDropAmount);
        lockDrop = true;
    }

    /// <summary>
    /// Loading a scene that is not a game scene keeps drops locked.
    /// </summary>
    private void OnLevelLoad(string givenLevelName, string prevLevelName)
    {
        if (Globals.InGameScene(givenLevelName))
        {
            lockDrop = false;
        }
        else
        {
            lockDrop = true;
        }
    }
}
