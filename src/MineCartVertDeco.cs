/*
 * Sets up a 2x2 vertical mine cart decoration that spawns a lazily cached prefab and adds two
 * auto-tilers. Only row 1 is required to be floor, while the obstacle, pit, enemy, hallway and
 * connection tests carry no row restriction.
 */
using UnityEngine;

public class MineCartVertDeco : Decoration
{
    private static GameObject _prefab;

    public MineCartVertDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        dimensions = new GridDimensions(2, 2, 2, 2);
        prefab = Prefab;
        spawnChance = 0.5f;
        spawnPrefab = true;
        prefabWorldOffsetX = 1f;
        // Apart from the prefab, this Y offset is the only setting value that differs from the
        // horizontal cart, which uses 1.625.
        prefabWorldOffsetY = 2f;
        minDupeDistance = 0f;

        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor)
        {
            conditionalRow = 1
        });
        placementTests.Add(AdjTileTest.NoObstacleSurround3);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(AdjTileTest.NoPitSurround3);
        placementTests.Add(HasEnemyTest.NoEnemyTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(ConnectionTypeTest.None);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);

        autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
        autoTilers.Add(AutoTiler.MarkAsObstacle);
    }

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab =
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineCartVert.prefab");
            }

            return _prefab;
        }
    }
}
