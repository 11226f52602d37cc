/*
 * Base class for chests that are destroyed when dropped. On deactivation in a game scene with a
 * living player, it calls DropItem, which subclasses override, and shows a notice.
 */
using UnityEngine;

public class RandomChestItem : Item
{
    public RandomChestItem(string givenID)
    {
        ID = givenID;
        category = Category.Misc;
        notForSale = true;
        destroyOnDrop = true;
    }

    int CurrentValue
    {
        get
        {
            // Example: loop 0 and tier 1 give 3, loop 1 and tier 0 give 4, and anything higher is
            // clamped to 5.
            return Mathf.Clamp(GameController.loopCount * 3 + GameController.tierCount * 2 + 1, 1, 5);
        }
    }

    protected override string ExtraInfo
    {
        get
        {
            return CurrentValue.ToString();
        }
    }

    public override void Activate()
    {
        // Records the player parent, which Deactivate needs for the drop position.
        SetParentAsPlayer();
    }

    public override void Deactivate()
    {
        if (Globals.InGameScene() && parentPlayer != null &&
            !parentPlayer.IsDead)
        {
            DropItem(parentPlayer.transform.position, CurrentValue);
            parentPlayer.newItemNoticeUI.Display(
                TextManager.GetItemName(ID), IconManager.GetItemIcon(ID));
        }
    }

    public virtual void DropItem(Vector2 givenPosition, int givenAmount)
    {

    }
}
