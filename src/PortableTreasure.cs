/*
 * Records the loop, tier and stage counters when activated, and grows in value as the run advances
 * past them. The value is 9 per loop, 3 per tier and 1 per stage gained, kept between 0 and 20. On
 * deactivation with a living player, it shows a notice and plays a breaking sound. In a game scene
 * it also drops gold, platinum and health scaled by that value.
 */
using UnityEngine;

public class PortableTreasure : Item
{
    public static string staticID = "PortableTreasure";

    int currentValue;

    int initialLoop;
    int initialTier;
    int initialStage;

    int currentLoop;
    int currentTier;
    int currentStage;
    
    public PortableTreasure()
    {
        ID = staticID;
        category = Category.Misc;
        destroyOnDrop = true;
    }

    protected override string ExtraInfo
    {
        get
        {
            SetCurrentValue();
            return currentValue.ToString();
        }
    }

    public override void Activate()
    {
        initialLoop = GameController.loopCount;
        initialTier = GameController.tierCount;
        initialStage = GameController.stageCount;
    }

    public override void Deactivate()
    {
        if (!SetParentAsPlayer() || parentPlayer.IsDead)
        {
            return;
        }

        Vector2 playerPosition = parentPlayer.transform.position;
        parentPlayer.newItemNoticeUI.Display(
            TextManager.GetItemName(ID), IconManager.GetItemIcon(ID));
        SoundManager.PlayWithDistAndSPR("CeramicBreak", playerPosition);

        // The notice and sound play outside game scenes as well, but loot drops only inside one.
        if (!Globals.InGameScene())
        {
            return;
        }

        SetCurrentValue();

        // Example: a value of 4 drops 200 gold, 20 platinum and 4 health; platinum caps once the
        // value reaches 10 and health once it reaches 5.
        LootManager.DropGold(playerPosition, Mathf.Min(1000, currentValue * 50) );
        LootManager.DropPlat(playerPosition, Mathf.Min(50, currentValue * 5));
        LootManager.DropHealth(playerPosition, Mathf.Min(5, currentValue));
    }

    void SetCurrentValue()
    {
        currentLoop = GameController.loopCount - initialLoop;
        currentTier = GameController.tierCount - initialTier;
        currentStage = GameController.stageCount - initialStage;

        // Example: one tier and two stages later gives 3 + 2 = 5; a negative total becomes 0, and
        // any total is capped at 20.
        currentValue = Mathf.Max(0, (currentLoop * 9) + (currentTier * 3) + currentStage);
        currentValue = Mathf.Min(20, currentValue);
    }
}
