/// <summary>
/// Defines plaza stamp decorations that each pick from fixed tile-ID grids. Each class builds a
/// TileSetIDGridDecoTemplate for one tile set (FloorDoodad, Floor or Wall) and turns ID arrays into
/// named grid groups through its Factory. It then sets a spawn chance and adds placement tests. The
/// three floor classes share one test list covering floor terrain, floor surround, existing floor
/// sets, hallway and path type. The three wall classes differ only in their IDs and in what must
/// lie north and south.
/// </summary>
public class PlazaGrassTileDeco : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public PlazaGrassTileDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        // Spawn chances in this file run from 0.03 for the large floor tiles to 0.15 for the wall
        // pieces.
        spawnChance = 0.075f;

        decoTemplate = new TileSetIDGridDecoTemplate("FloorDoodad");
        // Grass0–2 are single tiles, while Grass3 and Grass4 are 2x2 blocks given row by row.
        gridDecoGroups.Add("Grass0", decoTemplate.Factory(new int[1, 1] { { 389 } }));
        gridDecoGroups.Add("Grass1", decoTemplate.Factory(new int[1, 1] { { 390 } }));
        gridDecoGroups.Add("Grass2", decoTemplate.Factory(new int[1, 1] { { 391 } }));
        gridDecoGroups.Add("Grass3", decoTemplate.Factory(new int[2, 2] { { 392, 393 }, { 424, 425 } }));
        gridDecoGroups.Add("Grass4", decoTemplate.Factory(new int[2, 2] { { 394, 395 }, { 426, 427 } }));

        // The same five tests appear in all three floor classes, so a rule change has to be made
        // in each.
        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.FloorSurround);
        placementTests.Add(HasDoodadTest.NoFloorSetTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(PathTypeTest.None);
    }
}

public class PlazaHorVertTileDecoration : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public PlazaHorVertTileDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        spawnChance = 0.1f;

        // Writes IDs into the Floor set rather than the FloorDoodad set that the grass uses.
        decoTemplate = new TileSetIDGridDecoTemplate("Floor");
        // The first array dimension is rows: a [2,1] array is two rows in one column (the Vert
        // groups), and the Hor groups use [1,2], one row of two columns.
        gridDecoGroups.Add("VertLargeFloorTile0", decoTemplate.Factory(new int[2, 1] { { 229 }, { 261 } }));
        gridDecoGroups.Add("VertLargeFloorTile1", decoTemplate.Factory(new int[2, 1] { { 230 }, { 262 } }));
        gridDecoGroups.Add("VertLargeFloorTile2", decoTemplate.Factory(new int[2, 1] { { 231 }, { 263 } }));
        gridDecoGroups.Add("HorLargeFloorTile0", decoTemplate.Factory(new int[1, 2] { { 293, 294 } }));
        gridDecoGroups.Add("HorLargeFloorTile1", decoTemplate.Factory(new int[1, 2] { { 295, 296 } }));
        gridDecoGroups.Add("HorLargeFloorTile2", decoTemplate.Factory(new int[1, 2] { { 297, 298 } }));

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.FloorSurround);
        placementTests.Add(HasDoodadTest.NoFloorSetTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(PathTypeTest.None);
    }
}

public class PlazaLargeFloorTileDecoration : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public PlazaLargeFloorTileDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        spawnChance = 0.03f;

        decoTemplate = new TileSetIDGridDecoTemplate("Floor");
        // The six vertical and horizontal groups copy PlazaHorVertTileDecoration's IDs. This class
        // adds four 2x2 groups after them and has a far lower spawn chance.
        gridDecoGroups.Add("VertLargeFloorTile0", decoTemplate.Factory(new int[2, 1] { { 229 }, { 261 } }));
        gridDecoGroups.Add("VertLargeFloorTile1", decoTemplate.Factory(new int[2, 1] { { 230 }, { 262 } }));
        gridDecoGroups.Add("VertLargeFloorTile2", decoTemplate.Factory(new int[2, 1] { { 231 }, { 263 } }));
        gridDecoGroups.Add("HorLargeFloorTile0", decoTemplate.Factory(new int[1, 2] { { 293, 294 } }));
        gridDecoGroups.Add("HorLargeFloorTile1", decoTemplate.Factory(new int[1, 2] { { 295, 296 } }));
        gridDecoGroups.Add("HorLargeFloorTile2", decoTemplate.Factory(new int[1, 2] { { 297, 298 } }));
        gridDecoGroups.Add("LargeFloorTile0", decoTemplate.Factory(new int[2, 2] { { 201, 202 }, { 233, 234 } }));
        gridDecoGroups.Add("LargeFloorTile1", decoTemplate.Factory(new int[2, 2] { { 203, 204 }, { 235, 236 } }));
        gridDecoGroups.Add("LargeFloorTile1", decoTemplate.Factory(new int[2, 2] { { 205, 206 }, { 237, 238 } }));
        gridDecoGroups.Add("LargeFloorTile1", decoTemplate.Factory(new int[2, 2] { { 207, 208 }, { 239, 240 } }));

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.FloorSurround);
        placementTests.Add(HasDoodadTest.NoFloorSetTest);
        placementTests.Add(RoomStubTest.NotHallway);
        placementTests.Add(PathTypeTest.None);
    }
}

public class PlazaTopWallLargeTileDeco : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public PlazaTopWallLargeTileDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        spawnChance = 0.15f;

        // Each wall piece is one row of two tiles, and this class picks between two of them.
        decoTemplate = new TileSetIDGridDecoTemplate("Wall");
        gridDecoGroups.Add("PlazaWallVar0", decoTemplate.Factory(new int[1, 2] { { 104, 105 } }));
        gridDecoGroups.Add("PlazaWallVar1", decoTemplate.Factory(new int[1, 2] { { 106, 107 } }));

        placementTests.Add(TerrainTypeTest.Wall);
        // The top, mid and bottom wall classes differ only in their north and south neighbour
        // tests: wall and wall here, overlay and wall for mid, wall and floor for bottom.
        placementTests.Add(AdjTileTest.WallNorth);
        placementTests.Add(AdjTileTest.WallSouth);
    }
}

public class PlazaMidWallLargeTileDeco : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public PlazaMidWallLargeTileDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        spawnChance = 0.15f;

        decoTemplate = new TileSetIDGridDecoTemplate("Wall");
        // A single variant, so every placement of this class uses the same two IDs.
        gridDecoGroups.Add("PlazaWallVar0", decoTemplate.Factory(new int[1, 2] { { 72, 73 } }));

        placementTests.Add(TerrainTypeTest.Wall);
        placementTests.Add(AdjTileTest.OverlayNorth);
        placementTests.Add(AdjTileTest.WallSouth);
    }
}

public class PlazaBotWallLargeTileDeco : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public PlazaBotWallLargeTileDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        spawnChance = 0.15f;

        decoTemplate = new TileSetIDGridDecoTemplate("Wall");
        // A single variant, used where floor lies to the south.
        gridDecoGroups.Add("PlazaWallVar0", decoTemplate.Factory(new int[1, 2] { { 136, 137 } }));

        placementTests.Add(TerrainTypeTest.Wall);
        placementTests.Add(AdjTileTest.WallNorth);
        placementTests.Add(AdjTileTest.FloorSouth);
    }
}
