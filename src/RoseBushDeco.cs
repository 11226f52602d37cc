/*
 * Spawns the RoseBush prefab on a fixed 1-row, 2-column floor footprint that is against a wall and
 * has no floor doodad, with a 0.02 spawn chance. It marks the floor doodad through the shared auto
 * tiler.
 */
using UnityEngine;

public class RoseBushDeco : Decoration
{
    public RoseBushDeco() : base()
    {
        dimensions = new GridDimensions(1, 1, 2, 2);
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/RoseBush.prefab");
        spawnChance = .02f;
        spawnPrefab = true;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 1;
        minDupeDistance = 1;
        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(AdjTileTest.AgainstWall);
        // This composite holds only the row-0 WallNorth check, where the leafy shrub's holds two.
        CompositeTileGridTest wallTest = new CompositeTileGridTest();
        wallTest.Add(new AdjTileTest(AdjTileTest.WallNorth) { conditionalRow = 0 });
        placementTests.Add(wallTest);

        autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
    }
}
