/*
 * Sets up a single-tile floor decoration that spawns a lazily cached prefab once rather than on
 * every tile. It is guarded by floor, obstacle, pit, enemy, hallway, connection and north-wall
 * tests, and it adds auto-tilers for the three floor doodad layers.
 */
using UnityEngine;

public class ForgeToolsWallDeco : Decoration
{
    private static GameObject _prefab;

    public ForgeToolsWallDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        dimensions = new GridDimensions(1, 1, 1, 1);
        spawnPrefab = true;
        spawnPrefabOnEveryTile = false;
        spawnChance = 0.02f;
        minDupeDistance = 1f;
        globalSpawnGroup = "ForgeToolsWall";
        prefab = Prefab;
        prefabWorldOffsetX = 0.5f;
        prefabWorldOffsetY = 1f;

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.NoObstacleSouth2);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        placementTests.Add(AdjTileTest.NoPitSurround3);
        placementTests.Add(HasEnemyTest.NoEnemyTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(ConnectionTypeTest.None);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(AdjTileTest.WallNorthRow0);

        // Registers one auto-tiler for each floor doodad layer, from FloorDoodad through
        // FloorDoodad3, in that order.
        autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
        autoTilers.Add(AutoTiler.MarkFloorDoodad2AsHasDoodad);
        autoTilers.Add(AutoTiler.MarkFloorDoodad3AsHasDoodad);
    }

    public static GameObject Prefab
    {
        get
        {
            // The lookup runs only while the static cache is null, so the first constructor call
            // triggers the bundle load.
            if (_prefab == null)
            {
                _prefab =
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/ForgeToolsWall.prefab");
            }

            return _prefab;
        }
    }
}
