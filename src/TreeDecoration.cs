/*
 * Spawns the Tree prefab over a 2x2 block, which is marked both as obstacle and as FloorDoodad
 * through two grids under the key "2x2". It uses a 0.2 spawn chance and a minimum duplicate
 * distance of 10. Placement requires floor clear of obstacles, doodads, hallways, enemies, paths
 * and connections.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class TreeDecoration : Decoration
{
    public TreeDecoration() : base()
    {
        spawnChance = .20f;
        spawnPrefab = true;
        minDupeDistance = 10;
        prefabRowOffset = 0;
        prefab = Tree.Prefab;
        prefabWorldOffsetX = 1;
        prefabWorldOffsetY = 1.5f;
        gridDecoGroups.Add("2x2", new ObstacleGridDecorator(
            new bool[,] { 
                { true, true }, 
                { true, true }
            }));
        gridDecoGroups.Add("2x2", new HasDoodadGridDecorator(
            new bool[,] {
                { true, true },
                { true, true }
            }, "FloorDoodad"));
        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(AdjTileTest.FloorSurround2);
        placementTests.Add(AdjTileTest.NoObstacleSurround2);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(HasEnemyTest.NoEnemyTest);
        placementTests.Add(PathTypeTest.None);
        placementTests.Add(new ConnectionTypeTest(Tile.ConnectionType.None));
    }
}
