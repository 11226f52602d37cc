/*
 * Configures a wall painting on wall tiles that carry none of the three wall doodad flags. It
 * needs wall to the east and west and floor to the south at conditionalRow -1. After placement, an
 * autotiler marks the tiles under the "WallDoodad3" name. The painting's vertical spawn offset is
 * chosen on each spawn from the current level element.
 */
using System;
using UnityEngine;

public class PaintingDecoration : Decoration
{
    public PaintingDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(3, 3, 2, 2);
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/Painting.prefab");
        this.spawnChance = 0.05f;
        this.spawnPrefab = true;
        this.placementTests.Add(TerrainTypeTest.Wall);
        this.placementTests.Add(HasDoodadTest.NoWallDoodad3SetTest);
        this.placementTests.Add(HasDoodadTest.NoWallDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
        this.placementTests.Add(AdjTileTest.WallEast);
        this.placementTests.Add(AdjTileTest.WallWest);
        this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth)
        {
            conditionalRow = -1
        });
        // "WallDoodad3" matches the flag name in NoWallDoodad3SetTest, which this class and the
        // bench and shelf decorations test before placing.
        AutoTiler autoTiler = new AutoTiler(null, null, null, true, false, null, "WallDoodad3", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
        this.autoTilers.Add(autoTiler);
    }

    public override GameObject SpawnPrefab(TileGrid tileGrid, int rowOrigin, int colOrigin, int rowOffset = 0, int colOffset = 0, Transform parentTrans = null, Room room = null)
    {
        // Reset on every call because the field persists on the instance. Without the reset, an
        // Air-level offset of 0.25 would carry into later spawns on other elements.
        this.prefabWorldOffsetY = 0.0f;
        if (Level.element == ElementType.Air)
            this.prefabWorldOffsetY = 0.25f;
        return base.SpawnPrefab(tileGrid, rowOrigin, colOrigin, rowOffset, colOffset, parentTrans, room);
    }
}
