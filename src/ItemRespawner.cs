/*
 * Keeps one pickup of the configured pool type at this position, respawning it respawnTime seconds
 * after it disappears. Update runs as a two-step cycle: when the item is seen missing or inactive
 * while itemExists is true, it clears the flag and starts the stopwatch. On later frames, once the
 * stopwatch reports done, it spawns a new item through GameController.itemSpawner and sets the
 * flag again.
 */
using UnityEngine;

public class ItemRespawner : MonoBehaviour
{
    public bool randomizeMovement = true;

    public ItemSpawner.PoolType itemType;

    public float respawnTime;

    public bool useLifeTime;

    public bool disableActivationSFX;

    private PickupItem currentItem;

    private int respawnStopwatchID;

    private bool itemExists;

    private void Update()
    {
        if (currentItem == null || !currentItem.gameObject.activeSelf)
        {
            if (itemExists)
            {
                itemExists = false;
                respawnStopwatchID = ChaosStopwatch.Begin(respawnTime, false, 0f, 0, 0);
            }
            else if (ChaosStopwatch.Check(respawnStopwatchID))
            {
                currentItem = GameController.itemSpawner.SpawnItem(itemType, base.transform.position, false, 1.5f, string.Empty, false, false, randomizeMovement, disableActivationSFX);
                // The lifetime setting is applied after spawning, so it overrides whatever the
                // spawner set.
                currentItem.useLifeTime = useLifeTime;
                itemExists = true;
            }
        }
    }
}
