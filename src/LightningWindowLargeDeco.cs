/*
 * Spawns one prefab on a 3-by-3 wall patch at 0.7 odds with spacing 2, using the "LightningWindow"
 * group string it shares with LightningWindowDeco. One grid marks all nine cells true and writes
 * WallDoodad3 to each of them. The tests match the smaller window's: wall, no connection south,
 * wall to the east and west on rows 0–2, the no-pit checks, floor south of row 2, and an overlay
 * tile north of row 0.
 */
using System;
using static ContentBlock;

public class LightningWindowLargeDeco : Decoration
{
    public LightningWindowLargeDeco() : base()
    {
        // This loads the prefab on every construction, because the class has no static cache.
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningWindowLarge.prefab");
        spawnChance = .7f;

        spawnPrefab = true;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 0;

        minDupeDistance = 2f;
        globalSpawnGroup = "LightningWindow";
        // Like the smaller window's grid, the bool array is all true and a fourth argument of
        // false is passed.
        gridDecoGroups.Add("LightningWindowLarge", new HasDoodadGridDecorator(new bool[3, 3] { { true, true, true }, { true, true, true }, { true, true, true } }, string.Empty, new string[3, 3] { { "WallDoodad3", "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3", "WallDoodad3" } }, false));

        placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
        placementTests.Add(AdjTileTest.NoConnectionSouth);

        // These tests check the three wall names and carry no row filter.
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));

        placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(TerrainTypeTest.NotPit);
        placementTests.Add(AdjTileTest.NoPitSurround2);

        placementTests.Add(AdjTileTest.NoObstacleSouth3);
        // Floor is checked south of row 2, the last row of the grid.
        placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = 2 });
        // The lambda accepts any tile whose overlay is not None. The test looks north from row 0
        // with a magnitude of 3.
        placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(3), null, false)
        {
            conditionalRow = 0
        });

        // Adds one more AutoTiler, targeting "Wall".
        autoTilers.Add(new AutoTiler(new int[] { 1024 }, null, null, false, false, null, "Wall", false, string.Empty));
    }
}
