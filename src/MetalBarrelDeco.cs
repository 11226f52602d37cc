/*
 * Defines a decoration that spawns a metal barrel prefab over a band of one wall row and two floor
 * rows, and caches the prefab in a static field. The constructor sets the spawn odds, spacing and
 * spawn group, and registers three doodad-layer variants under one key. It then adds placement
 * tests whose row filters match the variant grids: row 0 must be wall, rows 1 and 2 must be floor,
 * and pit and obstacle checks apply around the placement.
 */
using UnityEngine;

public class MetalBarrelDeco : Decoration
{
    private static GameObject _prefab;

    public MetalBarrelDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        // Reading Prefab here loads the asset the first time any instance is built.
        spawnPrefab = true;
        spawnPrefabOnEveryTile = false;
        spawnChance = 0.18f;
        minDupeDistance = 6;
        globalSpawnGroup = "MetalBarrel";
        prefab = Prefab;
        prefabWorldOffsetX = 0;
        prefabWorldOffsetY = 1.0f;
        // Each variant is a 3-row by 2-column grid of layer names: row 0 uses a wall layer and
        // rows 1–2 the matching floor layer. The bool grid is all false because C# defaults it
        // that way.
        gridDecoGroups.Add("MetalBarrel", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad3", "WallDoodad3" }, { "FloorDoodad3", "FloorDoodad3" }, { "FloorDoodad3", "FloorDoodad3" } }));
        gridDecoGroups.Add("MetalBarrel", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad2", "WallDoodad2" }, { "FloorDoodad2", "FloorDoodad2" }, { "FloorDoodad2", "FloorDoodad2" } }));
        gridDecoGroups.Add("MetalBarrel", new HasDoodadGridDecorator(new bool[3, 2], string.Empty, new string[3, 2] { { "WallDoodad", "WallDoodad" }, { "FloorDoodad", "FloorDoodad" }, { "FloorDoodad", "FloorDoodad" } }));
        placementTests.Add(AdjTileTest.NoObstacleSurround2);
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 0 } });
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalRows = new int[] { 1, 2 } });
        placementTests.Add(TerrainTypeTest.NotPit);
        placementTests.Add(AdjTileTest.NoPitSurround2);
        // Each layer the variants write to gets its own HasDoodadTest, limited to the rows the
        // variant grids assign to that layer.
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
            // Unity's overloaded null check treats a destroyed asset as null, so the lookup runs
            // again then. It also runs again on every access while Get keeps returning null.
            if(_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/MetalBarrel.prefab");
            }
            return _prefab;
        }
    }
}
