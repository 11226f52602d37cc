/*
 * A random chest whose drop is CurrentValue skills from LootManager.DropSkill at the player's
 * position.
 */
using UnityEngine;

public class RandomArcanaChest : RandomChestItem
{
    public static string staticID = "RandomArcanaChest";

    public RandomArcanaChest() : base(staticID)
    {

    }

    public override void DropItem(Vector2 givenPosition, int givenAmount)
    {
        LootManager.DropSkill(givenPosition, givenAmount, string.Empty, 0, 0, null, false, true);
    }
}
