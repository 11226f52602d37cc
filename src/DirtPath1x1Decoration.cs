/// <summary>
/// Scatters single Floor-layer tiles, each group holding one ID, onto path centres where the Floor
/// layer has nothing set, with copies at least 3 units apart. An auto-tiler then works on the same
/// Floor layer.
/// </summary>
public class DirtPath1x1Decoration : Decoration
{
  public DirtPath1x1Decoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    spawnChance = 0.25f;
    minDupeDistance = 3f;

    var tilesetID = new TileSetIDGridDecoTemplate(tileLayerName: "Floor");
    gridDecoGroups.Add("DirtPath1x1_0", tilesetID.Factory(new int[,] {{919}}));
    gridDecoGroups.Add("DirtPath1x1_1", tilesetID.Factory(new int[,] {{920}}));
    gridDecoGroups.Add("DirtPath1x1_2", tilesetID.Factory(new int[,] {{951}}));
    gridDecoGroups.Add("DirtPath1x1_3", tilesetID.Factory(new int[,] {{952}}));
    gridDecoGroups.Add("DirtPath1x1_4", tilesetID.Factory(new int[,] {{983}}));
    gridDecoGroups.Add("DirtPath1x1_5", tilesetID.Factory(new int[,] {{984}}));

    placementTests.Add(TerrainTypeTest.Floor);
    placementTests.Add(HasDoodadTest.NoFloorSetTest);
    placementTests.Add(PathTypeTest.Center);

    // Only the Floor layer name and the trailing values are set here; the hallway floor
    // decoration, by contrast, passes a list of IDs.
    autoTilers.Add(new AutoTiler(null, null, null, false, false, null, "Floor", false, string.Empty, true, false, 0.5f, 1f));
  }
}
