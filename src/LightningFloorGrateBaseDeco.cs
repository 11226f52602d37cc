/*
 * Base for floor-grate decorations. It sets a 0.02 spawn chance with spacing 12, then adds floor,
 * doodad, obstacle, path and connection tests and two AutoTilers for the floor doodad layers. It
 * sets no prefab or dimensions, so the subclasses supply them.
 */
using static ContentBlock;

public class LightningFloorGrateBaseDeco : Decoration
{
    public LightningFloorGrateBaseDeco() : base()
    {
        spawnChance = 0.02f;
        minDupeDistance = 12;
        globalSpawnGroup= "LightningFloorGrate";

        spawnPrefab = true;
        prefabRowOffset = 0;
        prefabWorldOffsetX = 0f;
        prefabWorldOffsetY = 0f;

        placementTests.Add(TerrainTypeTest.Floor);

        placementTests.Add(AdjTileTest.FloorSurround2);

        // Subclasses remove NoFloorSetTest and FloorSurround2 by reference, so these must stay the
        // shared static instances.
        placementTests.Add(HasDoodadTest.NoFloorSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);

        placementTests.Add(ObstacleTest.IsNotObstacleTest);

        placementTests.Add(PathTypeTest.None);
        placementTests.Add(ConnectionTypeTest.None);
        placementTests.Add(AdjTileTest.NoObstacleSurround2);

        AutoTiler floor2 = new AutoTiler(null, null, null, true, false, null, "FloorDoodad2", false, string.Empty);
        AutoTiler floor = new AutoTiler(null, null, null, true, false, null, "FloorDoodad", false, string.Empty);
        autoTilers.Add(floor2);
        autoTilers.Add(floor);
    }
}
