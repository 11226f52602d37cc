/// <summary>
/// Places one of five vine tile patches on the OverlayDoodad layer of the EarthTileSet. A spot
/// qualifies only where no overlay doodad is set yet and row 1 of the patch lies on a bottom-wall
/// overlay. spawnChance is raised to 1 here.
/// </summary>
public class BotWallVineDecoration : Decoration
{
  public BotWallVineDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    spawnChance = 1f;
    var tilesetID = new TileSetIDGridDecoTemplate("OverlayDoodad", "EarthTileSet", null, true);
    gridDecoGroups.Add("Vine_0", tilesetID.Factory(new int[,] { {968, 901, 906}, {1000, 933, 938}}));
    gridDecoGroups.Add("Vine_1", tilesetID.Factory(new int[,] { {968, 902, 903, 906}, {1000, 934, 935, 938}}));
    gridDecoGroups.Add("Vine_2", tilesetID.Factory(new int[,] { {968, 903, 905, 906}, {1000, 936, 937, 938}}));
    gridDecoGroups.Add("Vine_3", tilesetID.Factory(new int[,] { {968, 903, 905, 906}, {1000, 936, 937, 938}}));
    // Vine_4 is a single column, but like every group here it has two rows, so row 1 is always its
    // last row.
    gridDecoGroups.Add("Vine_4", tilesetID.Factory(new int[,] { {901}, {933}}));

    placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
    // conditionalRow = 1 limits the bottom-wall check to the second row of each patch, not the
    // whole grid.
    placementTests.Add(new OverlayTypeTest(OverlayTypeTest.BottomWall) { conditionalRow = 1});
  }
}
