/*
 * Spawns a child copy of a prefab at this object's position and rotation each time a
 * ChaosStopwatch interval ends, and can schedule each copy for destruction. With
 * spawnOnlyOnDestroy set, a new copy appears only once the previous one is gone.
 */
using UnityEngine;

public class GameObjectRespawner : MonoBehaviour
{
    public float respawnTime = 5f;

    public GameObject respawnedObject;
    public bool queueDestroyObject;

    private int respawnStopwatchID = -1;
    private GameObject spawnedObject = null;
    public float destroyTime = 2f;
    public bool spawnOnlyOnDestroy = false;

    private void Update()
    {
        if (!ChaosStopwatch.Check(respawnStopwatchID))
        {
            return;
        }

        // The timer restarts on every elapsed interval, even when nothing spawns, so a replacement
        // waits for the next tick.
        respawnStopwatchID = ChaosStopwatch.Begin(respawnTime);

        if (respawnedObject != null)
        {
            // Unity's overloaded equality makes a destroyed spawn compare equal to null, which
            // lets a replacement be made.
            if ((spawnedObject == null || !spawnOnlyOnDestroy))
            {
                spawnedObject = Instantiate(respawnedObject, transform.position, transform.rotation, transform);

                if (queueDestroyObject)
                {
                    Destroy(spawnedObject, destroyTime);
                }
            }
        }
    }
}
