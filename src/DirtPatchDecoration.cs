/// <summary>
/// Scatters dirt-patch tile grids on the FloorDoodad layer. The base class builds one shared
/// template and adds the placement tests, and the two subclasses add only their own ID grids,
/// chances and spacing. The base constructor runs before a subclass constructor, so decoTemplate
/// already exists when the subclass calls Factory on it.
/// </summary>
public class DirtPatchDecoration : Decoration
{
  protected TileSetIDGridDecoTemplate decoTemplate;

  public DirtPatchDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    decoTemplate = new TileSetIDGridDecoTemplate(tileLayerName: "FloorDoodad");
    // Together these tests need floor terrain with floor all around, no floor doodad yet, no
    // obstacle and no connection on the tile.
    placementTests.Add(TerrainTypeTest.Floor);
    placementTests.Add(AdjTileTest.FloorSurround);
    placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    placementTests.Add(ObstacleTest.IsNotObstacleTest);
    placementTests.Add(new ConnectionTypeTest(Tile.ConnectionType.None));
  }
}

public class SmallDirtPatchDecoration : DirtPatchDecoration
{
  public SmallDirtPatchDecoration()
  {
    // Small patches are ten times rarer than large ones (0.01 against 0.1), and both kinds keep
    // the same 5-unit minimum spacing.
    spawnChance = 0.01f;
    minDupeDistance = 5f;
    gridDecoGroups.Add("DirtPatch3", decoTemplate.Factory(new int[,] {{399, 400, 401}, {431, 432, 433}, {463, 464, 465}}));
    // This group is 3 rows by 4 columns; the group above is 3 by 3.
    gridDecoGroups.Add("DirtPatch4", decoTemplate.Factory(new int[,] {{402, 403, 404, 405}, {434, 435, 436, 437}, {466, 467, 468, 469}}));
  }
}

public class LargeDirtPatchDecoration : DirtPatchDecoration
{
  public LargeDirtPatchDecoration()
  {
    spawnChance = 0.1f;
    minDupeDistance = 5f;
    // The large groups are 4 rows by 5 columns here and 6 rows by 5 columns below.
    gridDecoGroups.Add("DirtPatch1", decoTemplate.Factory(new int[,] {
      {493, 494, 495, 496, 497}, {525, 526, 527, 528, 529}, {557, 558, 559, 560, 561},
      {589, 590, 591, 592, 593}}));
    gridDecoGroups.Add("DirtPatch2", decoTemplate.Factory(new int[,] {
      {621, 622, 623, 624, 625}, {653, 654, 655, 656, 657}, {685, 686, 687, 688, 689},
      {717, 718, 719, 720, 721}, {749, 750, 751, 752, 753}, {781, 782, 783, 784, 785}}));
  }
}
