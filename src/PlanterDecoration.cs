using UnityEngine;

/// <summary>
/// A two-by-two planter at the foot of a north wall on empty floor.
/// </summary>
public class PlanterDecoration : FloorDoodadAllDeco
{
    public PlanterDecoration()
    {
        this.dimensions = new GridDimensions(2, 2, 2, 2);
        // A chance of 0.2 is high next to the other props, so planters turn up often wherever they
        // fit.
        this.spawnChance = 0.2f;
        this.spawnPrefab = true;
        this.minDupeDistance = 4f;
        this.prefab = Planter.Prefab;
        this.prefabWorldOffsetX = 1f;
        this.prefabWorldOffsetY = 1.5f;
        this.placementTests.Add((TileGridTest)new AdjTileTest(AdjTileTest.WallNorth)
        {
            conditionalRow = 0
        });
        this.placementTests.Add((TileGridTest)TerrainTypeTest.Floor);
        this.placementTests.Add((TileGridTest)ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add((TileGridTest)HasEnemyTest.NoEnemyTest);
        this.placementTests.Add((TileGridTest)ConnectionTypeTest.None);
        this.placementTests.Add((TileGridTest)HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add((TileGridTest)HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add((TileGridTest)HasDoodadTest.NoFloorDoodad3SetTest);
        // Only the first floor doodad layer is marked, so tests on the second and third layers
        // still pass beside a planter.
        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
    }
}
