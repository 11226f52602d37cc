/*
 * Sets up a 3x3 floor decoration that spawns one shared prefab. The constructor sets its spawn
 * odds, world offset, duplicate spacing, placement tests and auto-tilers. The prefab is loaded
 * lazily into a static cache the first time it is accessed.
 */
using UnityEngine;

public class AnvilAndHammerDeco : Decoration
{
    private static GameObject _prefab;

    public AnvilAndHammerDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        dimensions = new GridDimensions(3, 3, 3, 3);
        // Reads the static property, so once a non-null prefab has been loaded, every later
        // instance reuses that same object.
        prefab = Prefab;
        spawnChance = 0.04f;
        spawnPrefab = true;
        prefabWorldOffsetX = 1.5f;
        prefabWorldOffsetY = 3f;
        minDupeDistance = 12f;
        globalSpawnGroup = "AnvilAndHammer";

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.NoObstacleSouth3);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        placementTests.Add(AdjTileTest.NoPitSurround3);
        placementTests.Add(HasEnemyTest.NoEnemyTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(ConnectionTypeTest.None);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(AdjTileTest.WallNorthRow0);

        autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
        autoTilers.Add(AutoTiler.MarkAsObstacle);
    }

    public static GameObject Prefab
    {
        get
        {
            // The null check covers both the first access and an earlier load that returned null,
            // so a failed lookup is retried on the next access.
            if (_prefab == null)
            {
                _prefab =
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/AnvilAndHammer.prefab");
            }

            return _prefab;
        }
    }
}
