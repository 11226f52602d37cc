/*
 * Sets up a 4x4 floor grate decoration that spawns a lazily cached prefab. The placement tests
 * require floor with no floor or doodad layers set, and two auto-tilers are built with
 * markAsDoodad for the FloorDoodad2 and FloorDoodad layers.
 */
using UnityEngine;

public class FireFloorGrateCircularDecoration : Decoration
{
    private static GameObject _prefab;

    public FireFloorGrateCircularDecoration()
        : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        dimensions = new GridDimensions(4, 4, 4, 4);
        spawnChance = 0.01f;
        minDupeDistance = 12f;
        // The 2x2 FireFloorGrateDecoration sets the same "FireGrate" group string, which ties both
        // grate variants to one group name.
        globalSpawnGroup = "FireGrate";
        spawnPrefab = true;
        prefabRowOffset = 0;
        prefab = Prefab;
        prefabWorldOffsetX = 0f;
        prefabWorldOffsetY = 0f;

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.FloorSurround);
        placementTests.Add(HasDoodadTest.NoFloorSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(PathTypeTest.None);

        // The two auto-tilers differ only in tileLayerName, and they are appended with
        // FloorDoodad2 first.
        AutoTiler dirtWestHole = new AutoTiler(
            markAsDoodad: true,
            tileLayerName: "FloorDoodad2");
        AutoTiler dirtLowerHole = new AutoTiler(
            markAsDoodad: true,
            tileLayerName: "FloorDoodad");
        
        autoTilers.Add(dirtWestHole);
        autoTilers.Add(dirtLowerHole);
    }

    public static GameObject Prefab
    {
        get
        {
            // The bundle lookup runs only while the static cache is null, so a null result is
            // looked up again on the next access.
            if (_prefab == null)
            {
                _prefab =
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/FireFloorGrateCircular.prefab");
            }

            return _prefab;
        }
    }
}
