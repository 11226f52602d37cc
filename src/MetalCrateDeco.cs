/*
 * Defines the metal crate counterpart of the barrel decoration, with the same odds, spacing and
 * tests but its own prefab, spawn group and group key. It places a wall row over two floor rows
 * and picks one of three doodad-layer variants. The prefab is loaded on first use and kept in a
 * static field shared by all instances.
 */
using UnityEngine;

public class MetalCrateDeco : Decoration
{
    private static GameObject _prefab;

    public MetalCrateDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        // spawnChance 0.18 and minDupeDistance 6 match the barrel decoration, so any change to the
        // balance between the two must be made in both files.
        spawnPrefab = true;
        spawnPrefabOnEveryTile = false;
        spawnChance = 0.18f;
        minDupeDistance = 6;
        globalSpawnGroup = "MetalCrate";
        prefab = Prefab;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 1.0f;
        // Row 0 of each 3x2 grid is a wall layer and rows 1–2 are floor layers, the same split the
        // conditionalRows tests below enforce.
        gridDecoGroups.Add("MetalCrate", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad3", "WallDoodad3" }, { "FloorDoodad3", "FloorDoodad3" }, { "FloorDoodad3", "FloorDoodad3" } }));
        gridDecoGroups.Add("MetalCrate", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad2", "WallDoodad2" }, { "FloorDoodad2", "FloorDoodad2" }, { "FloorDoodad2", "FloorDoodad2" } }));
        gridDecoGroups.Add("MetalCrate", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad", "WallDoodad" }, { "FloorDoodad", "FloorDoodad" }, { "FloorDoodad", "FloorDoodad" } }));
        placementTests.Add(AdjTileTest.NoObstacleSurround2);
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 0 } });
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalRows = new int[] { 1, 2 } });
        placementTests.Add(TerrainTypeTest.NotPit);
        placementTests.Add(AdjTileTest.NoPitSurround2);
        // The wall-layer tests are limited to row 0 and the floor-layer tests to rows 1 and 2,
        // matching the layers each row of the grids uses.
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 0 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 0 } });
        placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 0 } });
        placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad") { conditionalRows = new int[] { 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad2") { conditionalRows = new int[] { 1, 2 } });
        placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad3") { conditionalRows = new int[] { 1, 2 } });
    }

    public static GameObject Prefab
    {
        get
        {
            // When Get returns null the cache stays null, so the load is retried on the next
            // access.
            if(_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/MetalCrate.prefab");
            }
            return _prefab;
        }
    }
}
