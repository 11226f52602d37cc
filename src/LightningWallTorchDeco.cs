/*
 * Spawns one prefab on a 3-row, 1-column wall strip at 0.25 odds with spacing 6 and no world
 * offset. Three grids write WallDoodad3, WallDoodad2 and WallDoodad down the rows. The tests
 * require wall on rows 0–2, obstacle and pit checks around the tile, and a check for each of those
 * names on the same rows. The prefab is loaded lazily into a static field shared by all instances.
 */
using System;
using static ContentBlock;

public class LightningWallTorchDeco : Decoration
{
    private static UnityEngine.GameObject _prefab;

    public LightningWallTorchDeco() : base()
    {
        spawnPrefab = true;
        spawnPrefabOnEveryTile = false;
        spawnChance = .25f;
        minDupeDistance = 6f;
        globalSpawnGroup = "LightningWallTorch";
        // Reading Prefab triggers the load on the first construction only.
        prefab = Prefab;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 0;

        // Each grid fills its three cells with one doodad name, and the three grids together cover
        // all three wall names.
        gridDecoGroups.Add("LightningWallTorch", new HasDoodadGridDecorator(new bool[3, 1], string.Empty, new string[3, 1] { { "WallDoodad3" }, { "WallDoodad3" }, { "WallDoodad3" } }));
        gridDecoGroups.Add("ArmorKnightSpear", new HasDoodadGridDecorator(new bool[3, 1], string.Empty, new string[3, 1] { { "WallDoodad2" }, { "WallDoodad2" }, { "WallDoodad2" } }));
        gridDecoGroups.Add("ArmorKnightSpear", new HasDoodadGridDecorator(new bool[3, 1], string.Empty, new string[3, 1] { { "WallDoodad" }, { "WallDoodad" }, { "WallDoodad" } }));

        placementTests.Add(AdjTileTest.NoObstacleSurround2);

        // Wall is required on all three rows.
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 0, 1, 2 } });

        placementTests.Add(TerrainTypeTest.NotPit);

        placementTests.Add(AdjTileTest.NoPitSurround2);

        // These tests check on rows 0–2 the same three names the grids write.
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 0, 1, 2 } });
    }

    #region Assets
    public static UnityEngine.GameObject Prefab
    {
        get
        {
            // Only a null field causes a load, so a null result is tried again on the next access.
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningWallTorch.prefab");
            }
            return _prefab;
        }
    }
    #endregion
}
