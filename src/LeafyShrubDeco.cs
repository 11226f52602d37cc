/*
 * Spawns the LeafyShrub prefab over a fixed 1-row, 2-column footprint on floor that has none of
 * the three floor doodad layers set and sits against a wall. It then marks the floor doodad
 * through the shared auto tiler.
 */
using UnityEngine;

public class LeafyShrubDeco : Decoration
{
    public LeafyShrubDeco() : base()
    {
        dimensions = new GridDimensions(1, 1, 2, 2);
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/LeafyShrub.prefab");
        spawnChance = .03f;
        spawnPrefab = true;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 1;
        minDupeDistance = 1;
        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        placementTests.Add(AdjTileTest.AgainstWall);
        // Both row-0 adjacency checks, wall to the north and wall or overlay to the south, go into
        // this composite and so enter placementTests as one entry.
        CompositeTileGridTest wallTest = new CompositeTileGridTest();
        wallTest.Add(new AdjTileTest(AdjTileTest.WallNorth) { conditionalRow = 0 });
        wallTest.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouth) { conditionalRow = 0 });
        placementTests.Add(wallTest);

        autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
    }
}
