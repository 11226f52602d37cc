/*
 * Mirrors the left-wall vertical bench for a wall on the east side. It loads the same BenchVert
 * prefab path into a separate static cache. SpawnPrefab delegates to the base and, only when an
 * object came back, forces its Destructible to face left.
 */
using UnityEngine;

public class BenchVertRightWallDecoration : VertRightWallDoodadLineDecoration
{
    private static GameObject _prefab;

    public BenchVertRightWallDecoration()
    {
        this.dimensions = new GridDimensions(3, 3, 1, 1);
        // Overrides the per-tile spawning that the base constructor switches on.
        this.spawnPrefabOnEveryTile = false;
        this.spawnChance = 0.02f;
        this.spawnPrefab = true;
        this.minDupeDistance = 3f;
        this.prefab = BenchVertRightWallDecoration.Prefab;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 3f;
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorNorth)
        {
            conditionalRow = 0
        });
        // Mirrors the left bench's west-side diagonal checks on the east side, again with
        // OrdinalMagnitude 2 at conditionalRow 0 and -1.
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthEast)
        {
            conditionalRow = 0,
            ordMag = new OrdinalMagnitude(2)
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthEast)
        {
            conditionalRow = -1,
            ordMag = new OrdinalMagnitude(2)
        });
    }

    public static GameObject Prefab
    {
        get
        {
            // The cache is separate from the left bench's, so the same asset path is fetched once
            // per class.
            if (_prefab == null)
            {
                BenchVertRightWallDecoration._prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/BenchVert.prefab");
            }
            return BenchVertRightWallDecoration._prefab;
        }
    }

    public override GameObject SpawnPrefab(TileGrid tileGrid, int rowOrigin, int colOrigin, int rowOffset = 0, int colOffset = 0, Transform parentTrans = null, Room room = null)
    {
        GameObject gameObject = base.SpawnPrefab(tileGrid, rowOrigin, colOrigin, rowOffset, colOffset, parentTrans, room);
        // Returns the base's null unchanged, so no component lookup runs when nothing was spawned.
        if (gameObject == null)
            return null;
        Destructible component = gameObject.GetComponent<Destructible>();
        // The override value and its enabling flag are set together on the spawned Destructible.
        component.facingDirOverride = FacingDirection.Left;
        component.useFacingDirOverride = true;
        return gameObject;
    }
}
