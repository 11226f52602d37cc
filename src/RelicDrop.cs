/*
 * Spawns an item drop at this object's position on Start. Once the 0.5 second stopwatch is no
 * longer running, it configures the drop exactly once and destroys this spawner on the next
 * Update. The drop gets itemID when that is set, otherwise a loot-manager pick using cursedChance.
 * It has no lifetime and is marked as finished moving.
 */
using UnityEngine;

public class RelicDrop : MonoBehaviour
{
    private ItemDrop currentItem;
    private bool spawnCompleted;
    private ChaosQuickStopwatch spawnStopwatch = new ChaosQuickStopwatch(0.5f);

    public string itemID = string.Empty;
    public float cursedChance = 0.1f;

    private void Start()
    {
        currentItem = Globals.ChaosInst<ItemDrop>(ItemDrop.Prefab, transform.parent, transform.position);
    }

    private void Update()
    {
        if (spawnCompleted == false)
        {
            if (spawnStopwatch.IsRunning == false)
            {
                // The flag is set before configuring, so setup happens only once and the next
                // frame takes the destroy branch.
                spawnCompleted = true;
                if (currentItem != null)
                {
                    currentItem.Reset();
                    currentItem.itemID = itemID != string.Empty ? itemID : LootManager.GetAvailableItemID(cursedChance);
                    currentItem.useLifeTime = false;
                    currentItem.finishedMoving = true;
                    currentItem.Activate(true);
                    currentItem.transform.position = transform.position;
                }
            }
        }
        else
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
