/*
 * Configures a vertical bench against a wall on its west side. It reuses the left-wall line base
 * but replaces its dimensions with 3,3,1,1 and spawns one prefab instead of one per tile. The
 * BenchVert prefab is loaded lazily into this class's own static cache.
 */
using UnityEngine;

public class BenchVertLeftWallDecoration : VertLeftWallDoodadLineDecoration
{
    private static GameObject _prefab;

    public BenchVertLeftWallDecoration()
    {
        this.dimensions = new GridDimensions(3, 3, 1, 1);
        // Overrides the true that the base constructor sets for per-tile spawning.
        this.spawnPrefabOnEveryTile = false;
        this.spawnChance = 0.02f;
        this.spawnPrefab = true;
        this.minDupeDistance = 3f;
        this.prefab = BenchVertLeftWallDecoration.Prefab;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 3f;
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorNorth)
        {
            conditionalRow = 0
        });
        // The diagonal west-side wall checks pass an OrdinalMagnitude of 2 and are tied to
        // conditionalRow 0 and -1 respectively.
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthWest)
        {
            conditionalRow = 0,
            ordMag = new OrdinalMagnitude(2)
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthWest)
        {
            conditionalRow = -1,
            ordMag = new OrdinalMagnitude(2)
        });
    }

    public static GameObject Prefab
    {
        get
        {
            // A destroyed or never-loaded prefab compares equal to null under Unity's equality, so
            // it is fetched again here.
            if (_prefab == null)
            {
                BenchVertLeftWallDecoration._prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/BenchVert.prefab");
            }
            return BenchVertLeftWallDecoration._prefab;
        }
    }
}
