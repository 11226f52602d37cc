/// <summary>
/// Lays a FloorDoodad rug whose GridDimensions run from 4 to 30 with useMaxDimensions set.
/// Placement needs floor terrain with floor around it, no floor doodad set and no obstacle, plus
/// two neighbour checks applied only at row 0, column 0. Nine auto-tilers fill the tiles: one
/// untested tiler, four edge tilers each filtered by a row or column test, and four corner tilers
/// that need both.
/// </summary>
public class RugDecoration : Decoration
{
    public RugDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        spawnChance = 0.4f;

        dimensions = new GridDimensions(4, 30, 4, 30);
        useMaxDimensions = true;

        // No other decoration in these files sets priority, so this is the only one that moves off
        // the base value.
        priority = 1;

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.FloorSurround2);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        // Both checks apply only at the top-left cell: the first needs wall to the north, and the
        // second needs terrain that is neither wall nor floor to the north-west.
        placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Wall, MapOrdinalDirections.North, OrdinalMagnitude.one, new OrdinalMagnitude { north = 2 }) { conditionalRow = 0, conditionalCol = 0 });
        placementTests.Add(new AdjTileTest(t => t.terrain != Tile.TerrainType.Wall && t.terrain != Tile.TerrainType.Floor, MapOrdinalDirections.NorthWest, OrdinalMagnitude.one, new OrdinalMagnitude { northWest = 2 }, true) { conditionalRow = 0, conditionalCol = 0 });

        // This tiler has no row or column test, unlike the eight that follow, which target edges
        // and corners.
        AutoTiler floorSurround = new AutoTiler(new int[] { 600, 601, 632, 633, 664, 665 }, tileSetName: "FloorDoodad");
        autoTilers.Add(floorSurround);

        AutoTiler floorSurround_west = new AutoTiler(new int[] { 599, 631, 663 }, tileSetName: "FloorDoodad");
        floorSurround_west.testGroup.Add(new TileGridColTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_west);

        AutoTiler floorSurround_east = new AutoTiler(new int[] { 602, 634, 666 }, tileSetName: "FloorDoodad");
        // Column -1 is paired here with column 0 on the west tiler to mark the opposite edge, and
        // row -1 below does the same for the south edge against row 0.
        floorSurround_east.testGroup.Add(new TileGridColTest(-1, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_east);

        AutoTiler floorSurround_north = new AutoTiler(new int[] { 568, 569 }, tileSetName: "FloorDoodad");
        floorSurround_north.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_north);

        AutoTiler floorSurround_south = new AutoTiler(new int[] { 696, 697 }, tileSetName: "FloorDoodad");
        floorSurround_south.testGroup.Add(new TileGridRowTest(-1, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_south);

        // Corner tilers stack a row test and a column test. For example, north-west needs row 0
        // and column 0 together, and south-east needs row -1 and column -1.
        AutoTiler floorSurround_northWest = new AutoTiler(new int[] { 567 }, tileSetName: "FloorDoodad");
        floorSurround_northWest.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        floorSurround_northWest.testGroup.Add(new TileGridColTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_northWest);

        AutoTiler floorSurround_northEast = new AutoTiler(new int[] { 570 }, tileSetName: "FloorDoodad");
        floorSurround_northEast.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        floorSurround_northEast.testGroup.Add(new TileGridColTest(-1, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_northEast);

        AutoTiler floorSurround_southEast = new AutoTiler(new int[] { 698 }, tileSetName: "FloorDoodad");
        floorSurround_southEast.testGroup.Add(new TileGridRowTest(-1, true, IntComparisonType.Equals));
        floorSurround_southEast.testGroup.Add(new TileGridColTest(-1, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_southEast);

        AutoTiler floorSurround_southWest = new AutoTiler(new int[] { 695 }, tileSetName: "FloorDoodad");
        floorSurround_southWest.testGroup.Add(new TileGridRowTest(-1, true, IntComparisonType.Equals));
        floorSurround_southWest.testGroup.Add(new TileGridColTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(floorSurround_southWest);
    }
}
