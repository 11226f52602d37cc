/*
 * Spawns one prefab over a wall area with dimensions (3, 3, 2, 2), at 0.5 odds and spacing 6. It
 * writes three 3-row, 2-column doodad grids, one per wall doodad name. The tests require wall
 * terrain with wall to the east and west on rows 0–2, the no-pit checks, and an overlay tile north
 * of row 0.
 */
using System;
using static ContentBlock;

public class LightningWallArchDeco : Decoration
{
    public LightningWallArchDeco() : base()
    {
        dimensions = new GridDimensions(3, 3, 2, 2);

        spawnPrefab = true;
        spawnChance = .5f;
        minDupeDistance = 6f;
        globalSpawnGroup = "LightningWallArch";

        // This loads the prefab on every construction, because the class has no static cache.
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningWallArch.prefab");
        prefabWorldOffsetX = 0f;
        prefabWorldOffsetY = 0f;

        // The same key is added three times, with each grid filling all six cells with a single
        // wall doodad name.
        gridDecoGroups.Add("LightningWallArch", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad", "WallDoodad" }, { "WallDoodad", "WallDoodad" }, { "WallDoodad", "WallDoodad" } }));
        gridDecoGroups.Add("LightningWallArch", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad2", "WallDoodad2" }, { "WallDoodad2", "WallDoodad2" }, { "WallDoodad2", "WallDoodad2" } }));
        gridDecoGroups.Add("LightningWallArch", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" } }));

        // The east and west wall checks apply on all three rows.
        placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(TerrainTypeTest.Wall);
        placementTests.Add(TerrainTypeTest.NotPit);
        placementTests.Add(AdjTileTest.NoPitSurround2);

        // The lambda accepts any tile whose overlay is not None. The test looks north from row 0
        // with a magnitude of 3.
        placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(3), null, false)
        {
            conditionalRow = 0
        });

        // These tests check on rows 0–2 the same three names the grids write.
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 0, 1, 2 } });
    }
}
