/*
 * Sets up a prefab-spawning floor decoration in the constructor: spawn odds, offsets, a doodad
 * grid decorator and a list of placement tests.
 */
using UnityEngine;

public class ArmorDisplayDecoration : Decoration
{
    public ArmorDisplayDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        // Unlike the cached Prefab properties in the sibling decorations, this calls
        // ChaosBundle.Get on every construction.
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/ArmorDisplay.prefab");
        spawnChance = 0.07f;
        spawnPrefab = true;
        prefabWorldOffsetX = 0.5f;
        prefabWorldOffsetY = 1.5f;
        minDupeDistance = 2f;

        // The 2x1 bool grid matches the grid of layer names, which is two rows by one column, so
        // both describe the same two cells.
        gridDecoGroups.Add("ArmorDisplayDeco", new HasDoodadGridDecorator(
            new bool[2, 1],
            string.Empty,
            new[,]
            {
                { "FloorDoodad" },
                { "FloorDoodad" }
            }
        ));

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(ConnectionTypeTest.None);
        placementTests.Add(AdjTileTest.WallNorthRow0);
        placementTests.Add(AdjTileTest.NoPitSurround2);
        placementTests.Add(HasEnemyTest.NoEnemyTest);
    }
}
