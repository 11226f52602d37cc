/*
 * Spawns one prefab on a 3-row, 2-column wall patch at 0.8 odds with spacing 2, using the group
 * string it shares with LightningWindowLargeDeco. One grid marks all six cells true and writes
 * WallDoodad3 to each of them. The tests require wall, no connection south, wall to the east and
 * west on rows 0–2, the no-pit checks, floor south of row 2, and an overlay tile north of row 0.
 * An added AutoTiler targets "Wall".
 */
using System;
using static ContentBlock;

public class LightningWindowDeco : Decoration
{
    public LightningWindowDeco() : base()
    {
        // This loads the prefab on every construction, because the class has no static cache.
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningWindow.prefab");
        spawnChance = .8f;

        spawnPrefab = true;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 0;

        minDupeDistance = 2f;
        globalSpawnGroup = "LightningWindow";
        // Unlike the other grids here, the bool array is all true and a fourth argument of false
        // is passed.
        gridDecoGroups.Add("LightningWindow", new HasDoodadGridDecorator(new bool[3, 2] { { true, true }, { true, true }, { true, true } }, string.Empty, new string[3, 2] { { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" } }, false));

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
        // Floor is checked south of row 2, the last row of the 3-row grid.
        placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = 2 });
        // The lambda accepts any tile whose overlay is not None. The test looks north from row 0
        // with a magnitude of 3.
        placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(3), null, false)
        {
            conditionalRow = 0
        });

        autoTilers.Add(new AutoTiler(new int[] { 1024 }, null, null, false, false, null, "Wall", false, string.Empty));
    }
}
