/*
 * Places a lava prefab on a top wall, sized to match the grid group's width. Three groups span 1,
 * 2 and 3 columns, and Place maps curWidth to the small, medium or large prefab before handing off
 * to base.Place. The prefabs load lazily from ChaosBundle into static caches. The placement tests
 * require top-wall overlay in row 0, walls to both sides in rows 1 to 3, no pit nearby, and none
 * of the wall or overlay doodads already present.
 */
using UnityEngine;

public class TopWallLavaDecoration : Decoration
{
    private static GameObject _wallLavaLargePrefab;
    private static GameObject _wallLavaMedPrefab;
    private static GameObject _wallLavaSmallPrefab;

    /// <summary>
    /// Loads lazily: a null cache triggers ChaosBundle.Get, and a null result is not kept, so the
    /// next read tries again. The other two properties work the same way.
    /// </summary>
    public static GameObject WallLavaLargePrefab
    {
        get
        {
            if(_wallLavaLargePrefab == null)
            {
                _wallLavaLargePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/WallLavaLarge.prefab");
            }
            return _wallLavaLargePrefab;
        }
    }

    public static GameObject WallLavaMedPrefab
    {
        get
        {
            if (_wallLavaMedPrefab == null)
            {
                _wallLavaMedPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/WallLavaMed.prefab");
            }
            return _wallLavaMedPrefab;
        }
    }

    public static GameObject WallLavaSmallPrefab
    {
        get
        {
            if (_wallLavaSmallPrefab == null)
            {
                _wallLavaSmallPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/WallLavaSmall.prefab");
            }
            return _wallLavaSmallPrefab;
        }
    }

    public TopWallLavaDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1.0f)
    {
        this.spawnPrefab = true;
        // A higher chance and a shorter duplicate distance (4) than the mine-track decorations
        // (12).
        this.spawnChance = 0.5f;
        this.minDupeDistance = 4.0f;
        // The groups differ only in width (1, 2 and 3 columns); only the width-3 group adds a
        // fifth row, of FloorDoodad.
        this.gridDecoGroups.Add("TopwallLava0", new HasDoodadGridDecorator(
            new bool[4, 1], string.Empty,
            new string[,]
            {
                { "OverlayDoodad" },
                { "WallDoodad" },
                { "WallDoodad" },
                { "WallDoodad" }
            }, true));

        this.gridDecoGroups.Add("TopwallLava1", new HasDoodadGridDecorator(
            new bool[4, 2], string.Empty,
            new string[,]
            {
                { "OverlayDoodad", "OverlayDoodad" },
                { "WallDoodad", "WallDoodad" },
                { "WallDoodad", "WallDoodad" },
                { "WallDoodad", "WallDoodad" }
            }, true));

        this.gridDecoGroups.Add("TopwallLava2", new HasDoodadGridDecorator(
            new bool[5, 3], string.Empty,
            new string[,]
            {
                { "OverlayDoodad", "OverlayDoodad", "OverlayDoodad" },
                { "WallDoodad", "WallDoodad", "WallDoodad" },
                { "WallDoodad", "WallDoodad", "WallDoodad" },
                { "WallDoodad", "WallDoodad", "WallDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad" }
            }, true));

        this.placementTests.Add(OverlayTypeTest.TopWallRow0);

        // Rows 1 to 3 need walls on both sides, whatever the group width.
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast,
            MapOrdinalDirections.Everything, null, null, false)
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest,
            MapOrdinalDirections.Everything, null, null, false)
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        // Every tile must have no pit within a magnitude of 2 in any direction.
        this.placementTests.Add(new AdjTileTest((Tile t) => { return t.terrain != Tile.TerrainType.Pit; },
            MapOrdinalDirections.Everything, new OrdinalMagnitude(2)));

        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3")
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2")
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad")
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new HasDoodadTest(false, null, "OverlayDoodad")
        {
            conditionalRow = 0
        });

        // Unlike the other doodad tests here, this one is tied to row -1 rather than to a row
        // inside the grids.
        this.placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad")
        {
            conditionalRow = -1
        });
    }

    /// <summary>
    /// The x offset is half the width: 3 gives 1.5 and 2 gives 1.0, and y stays 0. The prefab and
    /// offsets must be set before base.Place, which is handed the result.
    /// </summary>
    public override void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)
    {
        switch(this.curWidth)
        {
            case 3:
                this.prefab = WallLavaLargePrefab;
                this.prefabWorldOffsetX = 1.5f;
                this.prefabWorldOffsetY = 0.0f;
                break;
            case 2:
                this.prefab = WallLavaMedPrefab;
                this.prefabWorldOffsetX = 1.0f;
                this.prefabWorldOffsetY = 0.0f;
                break;
            // Covers width 1 and any other value, using the small prefab at 0.5.
            default:
                this.prefab = WallLavaSmallPrefab;
                this.prefabWorldOffsetX = 0.5f;
                this.prefabWorldOffsetY = 0.0f;
                break;
        }
        base.Place(tileGrid, rowOrigin, colOrigin, parentTrans, room);
    }
}
