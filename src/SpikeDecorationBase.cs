/*
 * Configures a floor spike field that spawns the FloorSpike prefab on every tile, with chance
 * 0.005 and duplicate distance 20. Place draws Random.value and, above 0.5, raises autoSpikes
 * before delegating to the base. SpawnPrefab reads that flag and switches the spawned FloorSpike
 * to Auto mode.
 */
using System;
using UnityEngine;

public class SpikeDecorationBase : ObstacleDecoration
{
    /// <summary>
    /// Written in Place and read in SpawnPrefab.
    /// </summary>
    private bool autoSpikes;

    public SpikeDecorationBase() : base()
    {
        this.dimensions = new GridDimensions(4, 40, 4, 40);
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/FloorSpike.prefab");
        this.spawnChance = 0.005f;
        this.spawnPrefab = true;
        this.spawnPrefabOnEveryTile = true;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 1f;
        this.minDupeDistance = 20f;
        this.placementTests.Add(AdjTileTest.NoObstacleSurround2);
    }

    public override void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)
    {
        // Random.value lies between 0 and 1 inclusive, so a draw of 0.73 sets the flag and a draw
        // of exactly 0.5 does not.
        if ((double)UnityEngine.Random.value > 0.5)
            this.autoSpikes = true;
        base.Place(tileGrid, rowOrigin, colOrigin, parentTrans, room);
    }

    public override GameObject SpawnPrefab(TileGrid tileGrid, int rowOrigin, int colOrigin, int rowOffset = 0, int colOffset = 0, Transform parentTrans = null, Room room = null)
    {
        GameObject gameObject = base.SpawnPrefab(tileGrid, rowOrigin, colOrigin, rowOffset, colOffset, parentTrans, room);
        FloorSpike component = gameObject.GetComponent<FloorSpike>();
        if (this.autoSpikes)
            component.mode = FloorSpike.FloorSpikeMode.Auto;
        return gameObject;
    }
}
