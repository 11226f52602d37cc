/*
 * Sets up a decoration three cells square, with two wall rows above one floor row, that spawns a
 * lazily cached prefab once. A doodad grid decorator pairs rows 0 and 1 with WallDoodad and row 2
 * with FloorDoodad. The placement tests are split the same way through conditionalRows and
 * conditionalRow, so the wall, side-wall and wall-doodad checks target the top two rows and the
 * floor checks target the bottom row.
 */
using UnityEngine;

public class LowerWallFurnaceDecoration : Decoration
{
    private static GameObject _prefab;

    public LowerWallFurnaceDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        spawnPrefab = true;
        spawnPrefabOnEveryTile = false;
        spawnChance = 0.07f;
        minDupeDistance = 6f;
        prefab = Prefab;
        prefabWorldOffsetX = 1.5f;
        prefabWorldOffsetY = 0f;

        // The row order here matches the row indices used by the tests below: 0 and 1 for wall and
        // 2 for floor. Changing one without the other would misalign them.
        gridDecoGroups.Add("TopwallLava0", new HasDoodadGridDecorator(
            new bool[3, 3],
            string.Empty,
            new[,]
            {
                { "WallDoodad", "WallDoodad", "WallDoodad" },
                { "WallDoodad", "WallDoodad", "WallDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad" }
            }
        ));

        placementTests.Add(
            new TerrainTypeTest(TerrainTypeTest.Wall)
            {
                conditionalRows = new[] {0, 1}
            }
        );

        placementTests.Add(
            new TerrainTypeTest(TerrainTypeTest.Floor)
            {
                conditionalRow = 2
            }
        );

        placementTests.Add(
            new AdjTileTest(AdjTileTest.WallEast)
            {
                conditionalRows = new[] {0, 1}
            }
        );

        placementTests.Add(
            new AdjTileTest(AdjTileTest.WallWest)
            {
                conditionalRows = new[] {0, 1}
            }
        );

        // This test has no row restriction. No tile within magnitude 2 in any direction may be a
        // pit.
        placementTests.Add(
            new AdjTileTest(t => t.terrain != Tile.TerrainType.Pit,
                MapOrdinalDirections.Everything,
                new OrdinalMagnitude(2))
        );

        // Three separate tests cover WallDoodad, WallDoodad2 and WallDoodad3 on the wall rows,
        // while the floor row checks only FloorDoodad.
        placementTests.Add(
            new HasDoodadTest(false, null, "WallDoodad")
            {
                conditionalRows = new[] {0, 1}
            }
        );

        placementTests.Add(
            new HasDoodadTest(false, null, "WallDoodad2")
            {
                conditionalRows = new[] {0, 1}
            }
        );

        placementTests.Add(
            new HasDoodadTest(false, null, "WallDoodad3")
            {
                conditionalRows = new[] {0, 1}
            }
        );

        placementTests.Add(
            new HasDoodadTest(false, null, "FloorDoodad")
            {
                conditionalRow = 2
            }
        );
    }

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab =
                    ChaosBundle.Get("Assets/Prefabs/Environment/Fire/LowerWallFurnace.prefab");
            }

            return _prefab;
        }
    }
}
