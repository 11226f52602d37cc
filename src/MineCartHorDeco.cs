/*
 * Sets up a 2x2 mine cart decoration that spawns a lazily cached prefab and adds two auto-tilers.
 * Only row 1 is required to be floor, while the obstacle, pit, enemy, hallway and connection tests
 * carry no row restriction.
 */
using UnityEngine;

public class MineCartHorDeco : Decoration
{
    private static GameObject _prefab;

    public MineCartHorDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        dimensions = new GridDimensions(2, 2, 2, 2);
        prefab = Prefab;
        // A spawnChance of 0.5 together with minDupeDistance 0 matches the vertical cart, and
        // these are the highest spawn odds among these floor decorations.
        spawnChance = 0.5f;
        spawnPrefab = true;
        prefabWorldOffsetX = 1f;
        prefabWorldOffsetY = 1.625f;
        minDupeDistance = 0f;

        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor)
        {
            conditionalRow = 1
        });
        placementTests.Add(AdjTileTest.NoObstacleSurround3);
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
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineCartHor.prefab");
            }

            return _prefab;
        }
    }
}
