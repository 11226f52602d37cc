/*
 * Places a mine-track entrance whose track turns left. base.Place spawns the shared entrance
 * prefab at offset (4, 5); then a bottom-right corner and two horizontal pieces are spawned to its
 * left, and each one goes to MineTrackDeco.HandleMineCartSpawn for a possible cart. There is only
 * one grid group, so unlike MineTrackDeco.Place it never reads the matched group name. All prefabs
 * come from MineTrackDeco's cached static properties.
 */
using UnityEngine;

public class MineTrackTopLeftDeco : Decoration
{
    public MineTrackTopLeftDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1.0f)
    {
        this.spawnPrefab = true;
        this.spawnChance = 0.25f;
        // Same spacing as the other mine-track decorations; the spawn chance is higher than the
        // 0.1 of MineTrackDeco.
        this.minDupeDistance = 12.0f;
        // Mirror of the MineTrackTopRight grid. Columns 0 and 1 are Ignore in the wall rows, so
        // the wall stretch sits in columns 2 to 5, with floor below it and to its left; the last
        // two rows drop cells at the right edge.
        this.gridDecoGroups.Add("MineTrackTopLeft", new HasDoodadGridDecorator(
            new bool[8, 6], string.Empty,
            new string[,]
            {
                { "Ignore", "Ignore", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad" },
                { "Ignore", "Ignore", "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "Ignore", "Ignore", "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "Ignore", "Ignore", "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "Ignore" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "Ignore", "Ignore" }
            }, true));

        this.placementTests.Add(OverlayTypeTest.TopWallRow0);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(PathTypeTest.None);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);

        // Only an east wall is required in rows 1 to 3; the west side is tested separately, on
        // column 0 alone.
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast,
            MapOrdinalDirections.Everything, null, null, false)
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        // Applies only to column 0, the left edge of the footprint.
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest,
            MapOrdinalDirections.Everything, null, null, false)
        {
            conditionalCol = 0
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

        this.placementTests.Add(new AdjTileTest((Tile t) => { return t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None; },
            MapOrdinalDirections.North, new OrdinalMagnitude(4))
        {
            conditionalRow = 0
        });

        // Together with the north check on row 0, this requires wall terrain or an overlay beyond
        // both the top and the left edge, up to a magnitude of 4.
        this.placementTests.Add(new AdjTileTest((Tile t) => { return t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None; },
            MapOrdinalDirections.West, new OrdinalMagnitude(4))
        {
            conditionalCol = 0
        });
    }

    /// <summary>
    /// Traced from the (4, 5) entrance: bottom-right corner at (4, 8), then horizontal pieces at
    /// (1.5, 8) and (0.5, 8). The negative x offsets run the track to the left.
    /// </summary>
    public override void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)
    {
        this.prefab = MineTrackDeco.EntrancePrefab;
        this.prefabWorldOffsetX = 4.0f;
        this.prefabWorldOffsetY = 5.0f;
        base.Place(tileGrid, rowOrigin, colOrigin, parentTrans, room);

        GameObject[] prefabs = null;
        float[] xOffsets = null;
        float[] yOffsets = null;

        prefabs = new GameObject[]
        {
            MineTrackDeco.BotRightSectionPrefab,
            MineTrackDeco.HorSectionPrefab,
            MineTrackDeco.HorSectionPrefab
        };
        xOffsets = new float[] { 0.0f, -2.5f, -3.5f };
        yOffsets = new float[] { 3.0f, 3.0f, 3.0f };

        float initialXOffset = this.prefabWorldOffsetX;
        float initialYOffset = this.prefabWorldOffsetY;
        for (int i = 0; i < prefabs.Length; i++)
        {
            this.prefab = prefabs[i];
            this.prefabWorldOffsetX = initialXOffset + xOffsets[i];
            this.prefabWorldOffsetY = initialYOffset + yOffsets[i];
            // SpawnPrefab reads the overwritten prefab and offset fields; the next call sets them
            // again in its first lines.
            this.SpawnPrefab(tileGrid, rowOrigin, colOrigin, 0, 0, parentTrans, room);
            MineTrackDeco.HandleMineCartSpawn(this.prefab, tileGrid, rowOrigin, colOrigin, this.prefabWorldOffsetX, this.prefabWorldOffsetY, parentTrans, room);
        }
    }
}
