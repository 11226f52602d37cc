/*
 * A random chest whose drop is CurrentValue items from LootManager.DropItem at the player's
 * position.
 */
using UnityEngine;

public class RandomRelicChest : RandomChestItem
{
    public static string staticID = "RandomRelicChest";

    public RandomRelicChest() : base(staticID)
    {

    }

    public override void DropItem(Vector2 givenPosition, int givenAmount)
    {
        LootManager.DropItem(givenPosition, givenAmount, string.Empty, true, 0.1f);
    }
}
