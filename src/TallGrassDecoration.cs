/*
 * Base tall grass setup with a 0.05 spawn chance and the TallGrass prefab spawned on every tile at
 * an x offset of 0.5. It carries a long list of floor, doodad, obstacle, connection, path and pit
 * tests, plus a FloorDoodad auto tiler that includes hallways. The horizontal, vertical and patch
 * variants add their grids and extra tests on top.
 */
using UnityEngine;

public class TallGrassDecoration : Decoration
{
	public TallGrassDecoration() : base()
    {
        spawnChance = .05f;
        minDupeDistance = 0;
        spawnPrefab = true;
        // Reading Prefab here loads the asset the first time any tall grass decoration is built.
        prefab = Prefab;
        prefabWorldOffsetX = .5f;
        prefabWorldOffsetY = 1;
        spawnPrefabOnEveryTile = true;

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(ConnectionTypeTest.None);
        placementTests.Add(PathTypeTest.None);
        placementTests.Add(TerrainTypeTest.NotPit);
        placementTests.Add(PathTypeTest.None);
        placementTests.Add(AdjTileTest.NoPitSurround2);

        autoTilers.Add(new AutoTiler(includeHallways: true, tileLayerName: "FloorDoodad"));
    }

    private static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            // Unity's overloaded == also treats a destroyed asset as null, so in that case the
            // prefab is fetched again from ChaosBundle.
            if(_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/TallGrass.prefab");
            }

            return _prefab;
        }
    }
}
