/*
 * Sets up a decoration that spawns one prefab over a 4-row, 2-column patch whose rows 0–2 sit on
 * wall and row 3 on floor. The constructor sets spawn odds, spacing and a Y offset of 3, records
 * wall and floor doodad names in grids, and adds placement tests that check the same rows. The
 * prefab comes from the static Prefab property, which loads it once and shares it with every
 * instance.
 */
using System;
using static ContentBlock;

public class ArmorKnightSpearDeco : Decoration
{
    private static UnityEngine.GameObject _prefab;

    public ArmorKnightSpearDeco() : base()
    {
        spawnPrefab = true;
        spawnPrefabOnEveryTile = false;
        spawnChance = .25f;
        minDupeDistance = 6f;
        globalSpawnGroup = "ArmorKnightSpear";
        // Reading Prefab here triggers the load on the first construction, and later instances get
        // the cached object.
        prefab = Prefab;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 3;

        // The same key is added three times, once per doodad name. Each 4-by-2 grid writes the
        // wall name on rows 0–2 and the matching floor name on row 3.
        gridDecoGroups.Add("ArmorKnightSpear", new HasDoodadGridDecorator(new bool[4, 2], string.Empty, new string[4, 2] { { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" }, { "FloorDoodad3", "FloorDoodad3" } }));
        gridDecoGroups.Add("ArmorKnightSpear", new HasDoodadGridDecorator(new bool[4, 2], string.Empty, new string[4, 2] { { "WallDoodad2", "WallDoodad2" }, { "WallDoodad2", "WallDoodad2" }, { "WallDoodad2", "WallDoodad2" }, { "FloorDoodad2", "FloorDoodad2" } }));
        gridDecoGroups.Add("ArmorKnightSpear", new HasDoodadGridDecorator(new bool[4, 2], string.Empty, new string[4, 2] { { "WallDoodad", "WallDoodad" }, { "WallDoodad", "WallDoodad" }, { "WallDoodad", "WallDoodad" }, { "FloorDoodad", "FloorDoodad" } }));

        placementTests.Add(AdjTileTest.NoObstacleSurround2);

        // Wall is required on rows 0–2 and floor on row 3, the same split the grids above write
        // their names into.
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalRows = new int[] { 3 } });

        placementTests.Add(TerrainTypeTest.NotPit);

        placementTests.Add(AdjTileTest.NoPitSurround2);

        // Six tests cover the six names the grids write: wall names on rows 0–2 and floor names on
        // row 3.
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 0, 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad") { conditionalRows = new int[] { 3 } });
        placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad2") { conditionalRows = new int[] { 3 } });
        placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad3") { conditionalRows = new int[] { 3 } });


        // Looks south from row 3 with a magnitude of 3.
        placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { ordMag = new OrdinalMagnitude(3), conditionalRow = 3 });
    }

    #region Assets
    public static UnityEngine.GameObject Prefab
    {
        get
        {
            // Only a null field causes a load, so a null result from ChaosBundle.Get is tried
            // again on the next access.
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/ArmorKnightSpear.prefab");
            }
            return _prefab;
        }
    }
    #endregion
}
