/*
 * Sets up a 2x2 floor grate decoration that spawns a lazily cached prefab. Its placement tests
 * reject tiles with the floor or any of the three floor doodad layers already set. Two auto-tilers
 * are built with markAsDoodad for the FloorDoodad2 and FloorDoodad layers.
 */
using UnityEngine;

public class FireFloorGrateDecoration : Decoration
{
    private static GameObject _prefab;

    public FireFloorGrateDecoration()
        : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        dimensions = new GridDimensions(2, 2, 2, 2);
        spawnChance = 0.01f;
        minDupeDistance = 12f;
        // The 4x4 circular grate sets the same "FireGrate" group string, so both variants share
        // one group name along with the same minDupeDistance of 12.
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
        // This FloorDoodad3 check is the only placement test this 2x2 grate adds over the 4x4
        // circular one.
        placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(PathTypeTest.None);

        // The two auto-tilers differ only in tileLayerName and are added in this order,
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
            if (_prefab == null)
            {
                _prefab =
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/FireFloorGrate.prefab");
            }

            return _prefab;
        }
    }
}
