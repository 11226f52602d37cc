/*
 * Configures a 2,2,2,2 planter against a north wall, checked at conditionalRow 0, on floor with no
 * obstacle, enemy, connection or floor doodad flag. It spawns the Planter prefab with chance 0.2
 * at offset 1, 1.5 and then marks the first floor doodad flag, on top of whatever the
 * FloorDoodadAllDeco parent configures.
 */
using UnityEngine;

public class PlanterDecoration : FloorDoodadAllDeco
{
    public PlanterDecoration()
    {
        this.dimensions = new GridDimensions(2, 2, 2, 2);
        this.spawnChance = 0.2f;
        this.spawnPrefab = true;
        this.minDupeDistance = 4f;
        this.prefab = Planter.Prefab;
        this.prefabWorldOffsetX = 1f;
        this.prefabWorldOffsetY = 1.5f;
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallNorth)
        {
            conditionalRow = 0
        });
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(HasEnemyTest.NoEnemyTest);
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
    }
}
