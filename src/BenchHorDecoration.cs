/*
 * Configures a bench whose footprint spans a wall row and a floor row. Row 0 must be wall, with
 * walls at its north-west and north-east sides at conditionalCol 0 and -1. Row 1 must be floor,
 * with floor to the west and east at the same columns. The tiles must also be free of doodad
 * flags, connections and obstacles. Placing it marks all three floor doodad flags, and the prefab
 * comes from a lazily filled static cache.
 */
using UnityEngine;

public class BenchHorDecoration : Decoration
{
    /// <summary>
    /// Static, so every bench instance reuses the one asset loaded through Prefab.
    /// </summary>
    private static GameObject _prefab;

    public BenchHorDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(2, 2, 3, 3);
        this.spawnChance = 0.03f;
        this.spawnPrefab = true;
        this.minDupeDistance = 3f;
        // The first bench ever constructed triggers the asset load through this read.
        this.prefab = BenchHorDecoration.Prefab;
        this.prefabWorldOffsetX = 1.5f;
        this.prefabWorldOffsetY = 2f;
        this.placementTests.Add(HasDoodadTest.NoWallDoodad3SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        // The object initializer sets conditionalRow on a new test instance, so the floor
        // requirement binds to row 1 and the wall requirement to row 0.
        this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor)
        {
            conditionalRow = 1
        });
        this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall)
        {
            conditionalRow = 0
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallNorthWest)
        {
            conditionalRow = 0,
            conditionalCol = 0
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallNorthEast)
        {
            conditionalRow = 0,
            conditionalCol = -1
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorWest)
        {
            conditionalRow = 1,
            conditionalCol = 0
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorEast)
        {
            conditionalRow = 1,
            conditionalCol = -1
        });
        // The three markers set the flags whose names the NoFloorDoodad, NoFloorDoodad2 and
        // NoFloorDoodad3 placement tests check.
        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodad2AsHasDoodad);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodad3AsHasDoodad);
    }

    public static GameObject Prefab
    {
        get
        {
            // UnityEngine.Object equality treats a destroyed object as null, so a destroyed or
            // never-loaded prefab is fetched again. A null result from ChaosBundle.Get is also
            // retried on the next read.
            if (_prefab == null)
            {
                BenchHorDecoration._prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/BenchHor.prefab");
            }
            return BenchHorDecoration._prefab;
        }
    }
}
