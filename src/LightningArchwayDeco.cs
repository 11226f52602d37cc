/*
 * Sets up a priority-10 decoration over a 5-row, 6-column grid that spawns one prefab at 0.5 odds.
 * Columns 0 and 5 get overlay names on rows 0–1 and wall names on rows 2–4, and columns 1–4 are
 * marked "Ignore". The placement tests check the same split.
 */
using System;
using static ContentBlock;

// Floor - Low priority - Archway out
public class LightningArchwayDeco : Decoration
{
    public LightningArchwayDeco() : base()
    {
        dimensions = new GridDimensions(5, 5, 6, 6);
        priority = 10;
        spawnChance = .5f;

        spawnPrefab = true;
        minDupeDistance = 1;
        globalSpawnGroup = "LightningPillars";

        // This loads the prefab on every construction, because the class has no static cache.
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningArchway.prefab");
        prefabWorldOffsetX = 3f;
        prefabWorldOffsetY = 5f;

        gridDecoGroups.Add("EarthArchwayDoodads", new HasDoodadGridDecorator(new bool[5, 6], string.Empty, new string[5, 6] {
            { "OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad"},
            { "OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad"},
            { "WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad"},
            { "WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad"},
            { "WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad"}
        }));

        // Wall is required only where rows 2–4 meet columns 0 and 5, which are the cells that get
        // WallDoodad. Floor is required in columns 1–4.
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 2, 3, 4 }, conditionalCols = new int[] { 0, 5 } });
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalCols = new int[] { 1, 2, 3, 4 } });
        placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = -1 });
        placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodadSetTest) { conditionalRows = new int[] { 2, 3, 4 }, conditionalCols = new int[] { 0, 5 } });
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
    }
}
