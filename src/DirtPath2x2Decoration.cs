/// <summary>
/// Places 2-by-2 Floor-layer tile grids at path centres. It uses the same three tests as the 1x1
/// path decoration, with a lower chance (0.2), wider spacing (8) and no auto-tiler.
/// </summary>
public class DirtPath2x2Decoration : Decoration
{
  public DirtPath2x2Decoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    spawnChance = 0.2f;
    minDupeDistance = 8f;

    var tilesetID = new TileSetIDGridDecoTemplate(tileLayerName: "Floor");
    gridDecoGroups.Add("DirtPath2x2_0", tilesetID.Factory(new int[,] {{917, 918}, {949, 950}}));
    gridDecoGroups.Add("DirtPath2x2_1", tilesetID.Factory(new int[,] {{981, 982}, {1013, 1014}}));

    placementTests.Add(TerrainTypeTest.Floor);
    placementTests.Add(HasDoodadTest.NoFloorSetTest);
    placementTests.Add(PathTypeTest.Center);
  }
}
