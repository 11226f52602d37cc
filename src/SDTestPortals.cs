/*
 * Holds fixed world positions, offsets and sizes for a portal test, plus two helpers. One places a
 * Portal prefab under this object with a target location and color. The other instantiates an
 * enemy prefab at a point.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SDTestPortals : MonoBehaviour
{
    Vector2 remoteEnemySpawnPosition;

    float offsetValue = 30f;
    Vector2 offsetVector;

    Vector2 portalEntrySpawnPosition;
    Vector2 portalExitSpawnPosition;

    int entryWidth = 5;
    int entryHeight = 2;
    Vector2 entryVector;

    int maxPortalCount = 7;
    List<GameObject> enemyList;
    bool spawnEnemy;
    int countIndex;

    void Awake()
    {
        offsetVector = Vector2.zero;
        // All spawn positions are fixed world coordinates set before Start.
        remoteEnemySpawnPosition = new Vector2(62, -21f);
        portalEntrySpawnPosition = new Vector2(10f, -25f);
        portalExitSpawnPosition = new Vector2(64f, -14f);
        // The Vector3 is converted to Vector2 on assignment, dropping the z component.
        entryVector = new Vector3(3, 0);
    }

    void Start ()
    {
    }

    void CreatePortal(Vector2 givenStart, Vector2 givenEnd, Color givenColor)
    {
        // The portal is created as a child of this object at givenStart, and givenEnd becomes its
        // target.
        Portal portal = Globals.ChaosInst<Portal>(Portal.Prefab, transform, givenStart);
        portal.targetLocation = givenEnd;
        portal.color = givenColor;
    }

    void CreateEnemy(Vector2 givenLocation, GameObject givenEnemyObj)
    {
        // Quaternion.identity places the enemy with no rotation.
        Instantiate(givenEnemyObj, givenLocation, Quaternion.identity);
    }
}
